// Stands in for the maker's colour library: the named colours the game draws with, colour arithmetic
// and packing, and the small textures it builds by layering one texture's pixels into another
// (pixel rows run from the bottom, as in the engine). Colour values are chosen here; the callers fix
// only their names and roles. Written from its callers.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>The border drawn around a far-zoom icon; 14 values, Border first.</summary>
public enum BorderColor
{
    Border,
    BorderBuildingInner,
    AlmostWhite,
    Black,
    SemiBlack,
    DarkRed,
    DarkViolet,
    HotPink,
    LightBlue,
    PowderBlue,
    Red,
    Turquoise,
    YellowFull,
    YellowGreen
}

/// <summary>How LayerTextureIntoTexture puts the source's pixels onto the target.</summary>
public enum TextureLayerType
{
    /// <summary>The source is drawn over the target, blended by the source's alpha.</summary>
    CopyOver,
    /// <summary>Like CopyOver, with the source tinted by the mask colour first.</summary>
    CopyOverColorMask,
    /// <summary>The target's colour is multiplied by the source's where the source is opaque.</summary>
    Diffuse
}

public static class ColorMath
{
    public static Color FromRGB( int R, int G, int B ) { return FromARGB( 255, R, G, B ); }
    public static Color FromARGB( int A, int R, int G, int B ) { return new Color( R / 255f, G / 255f, B / 255f, A / 255f ); }
    public static Color FromARGB( int A, Color C ) { return new Color( C.r, C.g, C.b, A / 255f ); }
    public static Color FromAlphaAndColor( Color C, float Alpha ) { return new Color( C.r, C.g, C.b, Alpha ); }
    public static Color CreateColor( float R, float G, float B, float A ) { return new Color( R, G, B, A ); }

    public static readonly Color Transparent = FromARGB( 0, 0, 0, 0 );
    public static readonly Color White = FromRGB( 255, 255, 255 );
    public static readonly Color AlmostWhite = FromRGB( 240, 240, 240 );
    public static readonly Color Black = FromRGB( 0, 0, 0 );
    public static readonly Color Red = FromRGB( 255, 0, 0 );
    public static readonly Color Green = FromRGB( 0, 128, 0 );
    public static readonly Color Blue = FromRGB( 0, 0, 255 );
    public static readonly Color Yellow = FromRGB( 255, 255, 100 );
    public static readonly Color YellowFull = FromRGB( 255, 255, 0 );
    public static readonly Color Gold = FromRGB( 255, 215, 0 );
    public static readonly Color Orange = FromRGB( 255, 165, 0 );
    public static readonly Color DarkOrange = FromRGB( 255, 140, 0 );
    public static readonly Color OrangeRed = FromRGB( 255, 69, 0 );
    public static readonly Color LightOrange = FromRGB( 255, 190, 110 );
    public static readonly Color LightGreen = FromRGB( 144, 238, 144 );
    public static readonly Color LightRed = FromRGB( 255, 110, 110 );
    public static readonly Color LightYellow = FromRGB( 255, 255, 170 );
    public static readonly Color LightBlue = FromRGB( 173, 216, 230 );
    public static readonly Color LightSkyBlue = FromRGB( 135, 206, 250 );
    public static readonly Color LightSalmon = FromRGB( 255, 160, 122 );
    public static readonly Color LightViolet = FromRGB( 210, 160, 255 );
    public static readonly Color LightGray = FromRGB( 211, 211, 211 );
    public static readonly Color LightestGray = FromRGB( 230, 230, 230 );
    public static readonly Color Gray = FromRGB( 128, 128, 128 );
    public static readonly Color DarkerGray = FromRGB( 64, 64, 64 );
    public static readonly Color SlateGray = FromRGB( 112, 128, 144 );
    public static readonly Color DarkSlateGray = FromRGB( 47, 79, 79 );
    public static readonly Color DarkSlateBlue = FromRGB( 72, 61, 139 );
    public static readonly Color Salmon = FromRGB( 250, 128, 114 );
    public static readonly Color Maroon = FromRGB( 128, 0, 0 );
    public static readonly Color DarkRed = FromRGB( 139, 0, 0 );
    public static readonly Color Crimson = FromRGB( 220, 20, 60 );
    public static readonly Color Firebrick = FromRGB( 178, 34, 34 );
    public static readonly Color IndianRed = FromRGB( 205, 92, 92 );
    public static readonly Color Brown = FromRGB( 165, 42, 42 );
    public static readonly Color Beige = FromRGB( 245, 245, 220 );
    public static readonly Color SkyBlue = FromRGB( 135, 206, 235 );
    public static readonly Color RoyalBlue = FromRGB( 65, 105, 225 );
    public static readonly Color Cyan = FromRGB( 0, 255, 255 );
    public static readonly Color Lime = FromRGB( 0, 255, 0 );
    public static readonly Color LimeGreen = FromRGB( 50, 205, 50 );
    public static readonly Color DarkOliveGreen = FromRGB( 85, 107, 47 );
    public static readonly Color Purple = FromRGB( 128, 0, 128 );
    public static readonly Color DarkMagenta = FromRGB( 139, 0, 139 );
    public static readonly Color HotPink = FromRGB( 255, 105, 180 );

    public static readonly Color A80Gray = FromARGB( 80, 128, 128, 128 );
    public static readonly Color A100Gray = FromARGB( 100, 128, 128, 128 );
    public static readonly Color A140Gray = FromARGB( 140, 128, 128, 128 );
    public static readonly Color A180Gray160 = FromARGB( 180, 160, 160, 160 );
    public static readonly Color A120White = FromARGB( 120, 255, 255, 255 );
    public static readonly Color A140White = FromARGB( 140, 255, 255, 255 );

    // players and sides
    public static readonly Color YouBlue = FromRGB( 90, 170, 255 );
    public static readonly Color AlliesYellow = FromRGB( 255, 225, 70 );
    public static readonly Color EnemyRed = FromRGB( 255, 70, 70 );

    // resources and resource bars
    public static readonly Color MetalInner = FromRGB( 205, 210, 220 );
    public static readonly Color MetalOuter = FromRGB( 120, 125, 135 );
    public static readonly Color EnergyInner = FromRGB( 255, 220, 90 );
    public static readonly Color EnergyOuter = FromRGB( 160, 125, 35 );
    public static readonly Color KnowledgeInner = FromRGB( 110, 190, 255 );
    public static readonly Color KnowledgeOuter = FromRGB( 40, 95, 160 );
    public static readonly Color CrystalInner = FromRGB( 200, 130, 255 );
    public static readonly Color RechargeInner = FromRGB( 120, 255, 160 );
    public static readonly Color RechargeOuter = FromRGB( 40, 140, 70 );
    public static readonly Color ShipBasedForcefieldStrengthInner = FromRGB( 120, 220, 255 );
    public static readonly Color ShipBasedForcefieldStrengthOuter = FromRGB( 30, 110, 160 );
    public static readonly Color ChampionShieldResourceBarText = FromRGB( 220, 240, 255 );
    public static readonly Color Adamantite = FromRGB( 140, 150, 165 );
    public static readonly Color Ebonite = FromRGB( 90, 70, 110 );
    public static readonly Color Pysite = FromRGB( 255, 150, 60 );
    public static readonly Color Reptite = FromRGB( 110, 200, 90 );
    public static readonly Color Titanite = FromRGB( 190, 200, 215 );
    public static readonly Color Xampite = FromRGB( 230, 90, 200 );

    // tooltip and detail text
    public static readonly Color DescriptionF = FromRGB( 220, 220, 220 );
    public static readonly Color AbilitiesF = FromRGB( 150, 230, 150 );
    public static readonly Color ImmunitiesF = FromRGB( 255, 200, 120 );
    public static readonly Color HullBonusesF = FromRGB( 255, 170, 170 );
    public static readonly Color ResourcesF = FromRGB( 170, 210, 255 );
    public static readonly Color ExtraTextF = FromRGB( 200, 200, 160 );
    public static readonly Color HitChanceGT70 = FromRGB( 120, 255, 120 );

    // hardpoint buy buttons
    public static readonly Color LIGHT_HARDPOINT_BUY_COLOR = FromRGB( 170, 230, 255 );
    public static readonly Color ADVANCED_LIGHT_HARDPOINT_BUY_COLOR = FromRGB( 120, 200, 255 );
    public static readonly Color MEDIUM_HARDPOINT_BUY_COLOR = FromRGB( 255, 220, 120 );
    public static readonly Color HEAVY_HARDPOINT_BUY_COLOR = FromRGB( 255, 140, 110 );

    // map and placement overlays
    public static readonly Color PlanetarySummaryBorder = FromRGB( 90, 120, 150 );
    public static readonly Color ZoomIndicator = FromARGB( 160, 255, 255, 255 );
    public static readonly Color TemplateColor = FromARGB( 160, 120, 200, 255 );
    public static readonly Color SelectionBox = FromARGB( 200, 120, 255, 120 );
    public static readonly Color FogOfWar = FromARGB( 150, 0, 0, 0 );
    public static readonly Color HoverPlanetPath = FromARGB( 200, 255, 255, 120 );
    public static readonly Color HoverPlanetSelectedPath = FromARGB( 220, 120, 255, 120 );
    public static readonly Color HoverPlanetAdjacent = FromARGB( 200, 120, 200, 255 );
    public static readonly Color PlacementIconGreen = FromARGB( 200, 60, 255, 60 );
    public static readonly Color PlacementIconRed = FromARGB( 200, 255, 60, 60 );
    public static readonly Color PlacementBorderGreen = FromARGB( 120, 60, 255, 60 );
    public static readonly Color PlacementBorderRed = FromARGB( 120, 255, 60, 60 );
    public static readonly Color MainDisplayCanBuildCircle = FromARGB( 90, 120, 255, 120 );
    public static readonly Color MainDisplayCanMoveWithoutPenaltyCircle = FromARGB( 90, 120, 180, 255 );

    /// <summary>Colours far enough apart to tell list entries apart.</summary>
    public static readonly Color[] DistinctListColors = new Color[]
    {
        Red, Lime, Blue, YellowFull, Cyan, HotPink, Orange, LightViolet, LimeGreen, SkyBlue, Gold, Salmon, White, Brown, RoyalBlue, Gray
    };

    public static Color GetColorFromBorderColor( BorderColor Border )
    {
        switch ( Border )
        {
            case BorderColor.BorderBuildingInner: return LightGray;
            case BorderColor.AlmostWhite: return AlmostWhite;
            case BorderColor.Black: return Black;
            case BorderColor.SemiBlack: return FromARGB( 128, 0, 0, 0 );
            case BorderColor.DarkRed: return DarkRed;
            case BorderColor.DarkViolet: return FromRGB( 148, 0, 211 );
            case BorderColor.HotPink: return HotPink;
            case BorderColor.LightBlue: return LightBlue;
            case BorderColor.PowderBlue: return FromRGB( 176, 224, 230 );
            case BorderColor.Red: return Red;
            case BorderColor.Turquoise: return FromRGB( 64, 224, 208 );
            case BorderColor.YellowFull: return YellowFull;
            case BorderColor.YellowGreen: return FromRGB( 154, 205, 50 );
            default: return Gray;
        }
    }

    /// <summary>The colour's channels as 0-255 bytes in one int: alpha, red, green, blue from the high byte down.</summary>
    public static int SerializeToInt( Color C )
    {
        return ( ToByte( C.a ) << 24 ) | ( ToByte( C.r ) << 16 ) | ( ToByte( C.g ) << 8 ) | ToByte( C.b );
    }
    public static Color DeserializeFromInt( int Value )
    {
        return FromARGB( ( Value >> 24 ) & 255, ( Value >> 16 ) & 255, ( Value >> 8 ) & 255, Value & 255 );
    }
    private static int ToByte( float Channel ) { return (int)Math.Round( Mathf01( Channel ) * 255 ); }
    private static float Mathf01( float Value ) { return Value < 0 ? 0 : Value > 1 ? 1 : Value; }

    /// <summary>A minus B per colour channel, clamped at 0; A's alpha is kept.</summary>
    public static Color SubtractColors( Color A, Color B )
    {
        return new Color( Mathf01( A.r - B.r ), Mathf01( A.g - B.g ), Mathf01( A.b - B.b ), A.a );
    }

    /// <summary>Moves each channel Amount/255 of the way toward the colour's grey (its channel average).</summary>
    public static Color ReduceStaturation( Color C, int Amount )
    {
        float grey = ( C.r + C.g + C.b ) / 3f, t = Mathf01( Amount / 255f );
        return new Color( C.r + ( grey - C.r ) * t, C.g + ( grey - C.g ) * t, C.b + ( grey - C.b ) * t, C.a );
    }

    /// <summary>A colour whose brightest channel is below MinimumBrightness (0-255) is scaled up to reach it,
    /// so dark player colours stay readable as text; brighter colours are returned as they are.</summary>
    public static Color ConditionallyAdjustBrightness( Color C, int MinimumBrightness )
    {
        float brightest = Math.Max( C.r, Math.Max( C.g, C.b ) ), wanted = MinimumBrightness / 255f;
        if ( brightest >= wanted ) return C;
        if ( brightest <= 0 ) return new Color( wanted, wanted, wanted, C.a );
        float scale = wanted / brightest;
        return new Color( C.r * scale, C.g * scale, C.b * scale, C.a );
    }

    public static Texture2D CreateColoredTexture( int Width, int Height, Color C ) { return CreateColoredTexture( Width, Height, C, true ); }
    /// <summary>ApplyToTexture: upload the pixels at once (Texture2D.Apply).</summary>
    public static Texture2D CreateColoredTexture( int Width, int Height, Color C, bool ApplyToTexture )
    {
        Texture2D texture = new Texture2D( Width, Height );
        Color[] pixels = new Color[Width * Height];
        for ( int i = 0; i < pixels.Length; i++ ) pixels[i] = C;
        texture.SetPixels( pixels );
        if ( ApplyToTexture ) texture.Apply();
        return texture;
    }

    public static Texture2D CreateTextureColorMask( Texture2D Source, Color C ) { return CreateTextureColorMask( Source, C, true ); }
    /// <summary>A texture of Source's size in colour C, with Source's alpha (times C's): Source's shape, coloured.</summary>
    public static Texture2D CreateTextureColorMask( Texture2D Source, Color C, bool ApplyToTexture )
    {
        if ( Source == null ) return null;
        Color[] pixels = Source.GetPixels();
        for ( int i = 0; i < pixels.Length; i++ ) pixels[i] = new Color( C.r, C.g, C.b, pixels[i].a * C.a );
        Texture2D texture = new Texture2D( Source.width, Source.height );
        texture.SetPixels( pixels );
        if ( ApplyToTexture ) texture.Apply();
        return texture;
    }

    private static readonly Dictionary<int, Texture2D> solidTextures = new Dictionary<int, Texture2D>();
    /// <summary>A 16x16 texture of the colour at full alpha, made once per colour.</summary>
    public static Texture2D GetSolidColorTexture_SideLength16_Alpha1( Color C )
    {
        int key = SerializeToInt( new Color( C.r, C.g, C.b, 1 ) );
        Texture2D texture;
        if ( !solidTextures.TryGetValue( key, out texture ) )
            solidTextures[key] = texture = CreateColoredTexture( 16, 16, DeserializeFromInt( key ) );
        return texture;
    }

    private const int HealthBarBlocks = 20, HealthBarHeight = 4;
    private static readonly Dictionary<int, Texture2D> healthBarTextures = new Dictionary<int, Texture2D>();
    /// <summary>A Width x 4 bar of 20 blocks, the first BlocksOn green and the rest dark red; made once per size and count.</summary>
    public static Texture2D GetHealthBarTexture( int Width, int BlocksOn )
    {
        if ( Width < 1 ) Width = 1;
        int key = Width * ( HealthBarBlocks + 1 ) + Math.Max( 0, Math.Min( HealthBarBlocks, BlocksOn ) );
        Texture2D texture;
        if ( healthBarTextures.TryGetValue( key, out texture ) ) return texture;
        Color[] pixels = new Color[Width * HealthBarHeight];
        for ( int x = 0; x < Width; x++ )
        {
            Color c = x * HealthBarBlocks < ( key % ( HealthBarBlocks + 1 ) ) * Width ? LimeGreen : DarkRed;
            for ( int y = 0; y < HealthBarHeight; y++ ) pixels[y * Width + x] = c;
        }
        texture = new Texture2D( Width, HealthBarHeight );
        texture.SetPixels( pixels );
        texture.Apply();
        healthBarTextures[key] = texture;
        return texture;
    }

    public static void LayerTextureIntoTexture( Texture2D Source, Texture2D Target, TextureLayerType Type, float Factor )
    {
        LayerTextureIntoTexture( Source, Target, Type, Factor, true, 0, 0, White, true );
    }
    public static void LayerTextureIntoTexture( Texture2D Source, Texture2D Target, TextureLayerType Type, float Factor, bool UseSourceAlpha, int OffsetX, int OffsetY )
    {
        LayerTextureIntoTexture( Source, Target, Type, Factor, UseSourceAlpha, OffsetX, OffsetY, White, true );
    }
    public static void LayerTextureIntoTexture( Texture2D Source, Texture2D Target, TextureLayerType Type, float Factor, bool UseSourceAlpha, bool ApplyToTexture )
    {
        LayerTextureIntoTexture( Source, Target, Type, Factor, UseSourceAlpha, 0, 0, White, ApplyToTexture );
    }
    public static void LayerTextureIntoTexture( Texture2D Source, Texture2D Target, TextureLayerType Type, float Factor, bool UseSourceAlpha, Color MaskColor, bool ApplyToTexture )
    {
        LayerTextureIntoTexture( Source, Target, Type, Factor, UseSourceAlpha, 0, 0, MaskColor, ApplyToTexture );
    }
    public static void LayerTextureIntoTexture( Texture2D Source, Texture2D Target, TextureLayerType Type, float Factor, bool UseSourceAlpha, int OffsetX, int OffsetY, bool ApplyToTexture )
    {
        LayerTextureIntoTexture( Source, Target, Type, Factor, UseSourceAlpha, OffsetX, OffsetY, White, ApplyToTexture );
    }
    /// <summary>Puts Source's pixels onto Target with Source's lower-left corner at (OffsetX, OffsetY); pixels
    /// outside Target are dropped. UseSourceAlpha: blend by the source's alpha, else the source replaces the
    /// target. Factor (Diffuse only): how much of the target's own colour is kept, 0 = fully multiplied.</summary>
    public static void LayerTextureIntoTexture( Texture2D Source, Texture2D Target, TextureLayerType Type, float Factor, bool UseSourceAlpha, int OffsetX, int OffsetY, Color MaskColor, bool ApplyToTexture )
    {
        if ( Source == null || Target == null ) return;
        Color[] source = Source.GetPixels(), target = Target.GetPixels();
        for ( int y = 0; y < Source.height; y++ )
        {
            int ty = y + OffsetY;
            if ( ty < 0 || ty >= Target.height ) continue;
            for ( int x = 0; x < Source.width; x++ )
            {
                int tx = x + OffsetX;
                if ( tx < 0 || tx >= Target.width ) continue;
                Color s = source[y * Source.width + x], t = target[ty * Target.width + tx];
                if ( Type == TextureLayerType.CopyOverColorMask ) s = new Color( s.r * MaskColor.r, s.g * MaskColor.g, s.b * MaskColor.b, s.a * MaskColor.a );
                Color result;
                if ( Type == TextureLayerType.Diffuse )
                {
                    float w = ( 1 - Mathf01( Factor ) ) * ( UseSourceAlpha ? s.a : 1 );
                    result = new Color( t.r + ( t.r * s.r - t.r ) * w, t.g + ( t.g * s.g - t.g ) * w, t.b + ( t.b * s.b - t.b ) * w, t.a );
                }
                else if ( UseSourceAlpha )
                    result = new Color( t.r + ( s.r - t.r ) * s.a, t.g + ( s.g - t.g ) * s.a, t.b + ( s.b - t.b ) * s.a, s.a + t.a * ( 1 - s.a ) );
                else
                    result = s;
                target[ty * Target.width + tx] = result;
            }
        }
        Target.SetPixels( target );
        if ( ApplyToTexture ) Target.Apply();
    }
}
