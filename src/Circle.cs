/*
 * Keeps a registry of range-ring sprites keyed by radius, plus shared animation state that every
 * ring draws with. Initialize fills Sizes once at startup, and each Circle constructor loads its
 * textures only when a size is given and the game is not UI-less. UpdateCircleRotationNonSim is
 * called once per frame to advance the shared rotation angles, the 0–40 bouncing offset, the four
 * offset counters and the alternate-color flag. The Render methods then draw a ring's chosen
 * texture at a point, rotated by the shared angle, so all rings spin in step.
 */
using UnityEngine;
using System.Collections.Generic;

public class Circle {

    /// <summary>
    /// Point at the radius-512 outline and fill textures; Initialize sets them only when not
    /// UI-less, so otherwise they stay null.
    /// </summary>
    public static GameImage RangeImage;
    public static GameImage RangeImageFilled;

	public int Radius;
    public int ImageSize;

    /// <summary>
    /// IsUILess is set before any Circle is built because the constructor reads it to decide
    /// whether to load textures. Radii passed an image size of -1 get no textures at all, and the
    /// Sizes[512] lookup at the end relies on that entry being added above.
    /// </summary>
    public static void Initialize( bool UILess ) {
        IsUILess = UILess;

        Sizes[ 4 ] = new Circle(4, -1, false, 1);
        Sizes[ 5 ] = new Circle(5, -1, false, 1);
        Sizes[ 7 ] = new Circle(7, -1, false, 2);
        Sizes[ 10 ] = new Circle(10, 32, true, 2);
        Sizes[ 16 ] = new Circle(16, -1, false, 4);
        Sizes[ 20 ] = new Circle(20, 64, true, 6);
        Sizes[ 25 ] = new Circle(25, -1, false, 4);
        Sizes[ 29 ] = new Circle(29, -1, false, 3);
        Sizes[ 30 ] = new Circle(30, 64, true, 3);
        Sizes[ 34 ] = new Circle(34, -1, false, 5);
        Sizes[ 40 ] = new Circle(40, 128, true, 6);
        Sizes[ 60 ] = new Circle(60, 128, true, 10);
        Sizes[ 70 ] = new Circle(70, -1, false, 11);
        Sizes[ 80 ] = new Circle(80, 256, true, 12);
        Sizes[ 100 ] = new Circle(100, 256, true, 16);
        Sizes[ 110 ] = new Circle(110, -1, false, 18);
        Sizes[ 120 ] = new Circle(120, 256, true, 20);
        Sizes[ 130 ] = new Circle(130, -1, false, 22);
        Sizes[ 256 ] = new Circle(256, 512, true, 47);
        Sizes[ 384 ] = new Circle(384, 1024, true, 60);
        Sizes[ 512 ] = new Circle(512, 1024, true, 78);

        if ( IsUILess == false ) {
            RangeImageFilled = Sizes[512].ImageFill;
            RangeImage = Sizes[512].Image;
        }
    }
    
	/// <summary>
	/// These stay null unless the constructor loaded them, and ImageStealth and ImageForce load
	/// only for circles built with HasStealth.
	/// </summary>
	public GameImage Image = null;
    public GameImage ImageFill = null;
    public GameImage ImageStealth = null;
    public GameImage ImageForce = null;


    public bool CanDrawLobby = false;


    public int InscriptionOffset = 0;
    public int InscriptionOffsetFromCenter = 0;
    public int InscriptionDoubleOffset = 0;

    /// <summary>
    /// The offsets are derived from the radius, e.g. radius 20 with offset 6 gives
    /// InscriptionOffsetFromCenter 14 and InscriptionDoubleOffset 12.
    /// </summary>
    public Circle(int Radius, int ImageSize, bool HasStealth, int InscriptionOffset) {
        this.Radius = Radius;
        this.InscriptionOffset = InscriptionOffset;

        InscriptionOffsetFromCenter = Radius - InscriptionOffset;
        InscriptionDoubleOffset = this.InscriptionOffset + this.InscriptionOffset;
        
        // When loading is skipped, the ImageSize field is left at 0 rather than taking the passed
        // -1.
        if ( ImageSize > 0 && IsUILess == false ) {
            this.ImageSize = ImageSize;
            // Texture paths are built from the radius, e.g. radius 40 loads "Circles/40",
            // "Circles/40Fill" and, with HasStealth, "Circles/40Stealth" and "Circles/40Force".
            Image = Game.Instance.LoadImage("Circles/" + Radius, ImageSize,
                CompressionType.AlwaysCompressed, TextureWrapMode.Clamp);
            ImageFill = Game.Instance.LoadImage("Circles/" + Radius + "Fill", ImageSize,
                CompressionType.AlwaysCompressed, TextureWrapMode.Clamp);
            if ( HasStealth )
                ImageStealth = Game.Instance.LoadImage("Circles/" + Radius + "Stealth", ImageSize,
                    CompressionType.AlwaysCompressed, TextureWrapMode.Clamp);
            if ( HasStealth )
                ImageForce = Game.Instance.LoadImage("Circles/" + Radius + "Force", ImageSize,
                    CompressionType.AlwaysCompressed, TextureWrapMode.Clamp);
        }
    }

    public static Dictionary<int, Circle> Sizes = new Dictionary<int, Circle>();
    public static Dictionary<int, Circle> NonStandardSizes = new Dictionary<int, Circle>();

    public static bool IsUILess = false;

    public static FInt Offset50NonSim = Mat.Zero;
    public static bool IsOffset50NonSimUp = true;
    private static FInt rotationDegreesNonSim = Mat.Zero;
    private static FInt oneEighthRotationDegreesNonSim = Mat.Zero;
    private static FInt inverseRotationDegreesNonSim = Mat.Zero;
    private static FInt inverseRotationDegreesNonSim2 = Mat.Zero;
    public static float RotationDegreesFloatNonSim = 0f;
    public static float OneEighthRotationDegreesFloatNonSim = 0f;
    public static float InverseRotationDegreesFloatNonSim = 0f;
    public static float InverseRotationDegreesFloatNonSim2 = 0f;

    /// <summary>
    /// Each of these is advanced exactly once per UpdateCircleRotationNonSim call.
    /// </summary>
    public static Counter Offset64FastNonSim = 
        new Counter( 256, 1, 64, false, false );
    public static Counter Offset32MediumNonSim = 
        new Counter( 128, 1, 32, false, false );
    public static Counter Offset32SlowNonSim = 
        new Counter( 90, 1, 32, false, false );
    public static Counter Offset8SlowNonSim = 
        new Counter( 16, 1, 8, false, false );

    public static bool UseAltColorForBuilding = false;
    private static Counter useAltCounter = new Counter( 3, 0, 2, false, true );

    public static void UpdateCircleRotationNonSim() {
        // Every speed is scaled by the frame's real delta time, so the animation rate follows
        // wall-clock time rather than frame rate, e.g. a delta of 0.02 adds 0.114 to the main
        // angle.
        FInt rotationSpeed = FInt.CreateFromDoubleNonSim( 5.7f * Game.Instance.RealFullDeltaTime );
        FInt oneEighthRotationSpeed = rotationSpeed / 8;
        FInt rotationSpeed2 = FInt.CreateFromDoubleNonSim( 1.1f * Game.Instance.RealFullDeltaTime );
        FInt offsetSpeed = FInt.CreateFromDoubleNonSim( 100f * Game.Instance.RealFullDeltaTime );
        rotationDegreesNonSim += rotationSpeed;
        // Past 360 the angle restarts at 0 instead of subtracting 360, so any overshoot beyond 360
        // is dropped.
        if ( rotationDegreesNonSim > 360 )
            rotationDegreesNonSim = Mat.Zero;
        // Turns at one eighth of the main speed, wrapping the same way.
        oneEighthRotationDegreesNonSim += oneEighthRotationSpeed;
        if ( oneEighthRotationDegreesNonSim > 360 )
            oneEighthRotationDegreesNonSim = Mat.Zero;

        // The inverse angles count down and jump back to 360 once below zero. The second one uses
        // the slower 1.1 rate.
        inverseRotationDegreesNonSim -= rotationSpeed;
        if ( inverseRotationDegreesNonSim < Mat.Zero )
            inverseRotationDegreesNonSim = (FInt)360;
        inverseRotationDegreesNonSim2 -= rotationSpeed2;
        if ( inverseRotationDegreesNonSim2 < Mat.Zero )
            inverseRotationDegreesNonSim2 = (FInt)360;

        // Float copies are published for the renderers, which read RotationDegreesFloatNonSim each
        // draw.
        RotationDegreesFloatNonSim = rotationDegreesNonSim.ToFloatNonSim();
        OneEighthRotationDegreesFloatNonSim = oneEighthRotationDegreesNonSim.ToFloatNonSim();
        InverseRotationDegreesFloatNonSim = inverseRotationDegreesNonSim.ToFloatNonSim();
        InverseRotationDegreesFloatNonSim2 = inverseRotationDegreesNonSim2.ToFloatNonSim();

        // Ping-pongs between 0 and 40, clamping at each end and flipping direction, e.g. at 100
        // per second and a delta of 0.1 it moves 10 per frame, taking four frames per leg.
        if ( IsOffset50NonSimUp ) {
            Offset50NonSim += offsetSpeed;
            if ( Offset50NonSim > (FInt)40 ) {
                Offset50NonSim = (FInt)40;
                IsOffset50NonSimUp = false;
            }
        } else {
            Offset50NonSim -= offsetSpeed;
            if ( Offset50NonSim < 0 ) {
                Offset50NonSim = Mat.Zero;
                IsOffset50NonSimUp = true;
            }
        }

        Offset64FastNonSim.Update();
        Offset32MediumNonSim.Update();
        Offset32SlowNonSim.Update();
        Offset8SlowNonSim.Update();

        // The flag is true whenever the counter's Update returns 1 or more, otherwise false.
        if ( !( useAltCounter.Update() < 1 ) )
            UseAltColorForBuilding = true;
        else
            UseAltColorForBuilding = false;
    }

    public void RenderForce( UnityRenderer R, ZenmevelPoint Center, Color Diffuse, DrawFrom DrawFrom, DrawLayer Layer ) {
        R.DrawImage( ImageForce, Center.X, Center.Y, Diffuse, ShaderType.Normal, 
            RotationDegreesFloatNonSim, DrawFrom, Layer );
    }
    public void RenderStealth( UnityRenderer R, ZenmevelPoint Center, Color Diffuse, DrawFrom DrawFrom, DrawLayer Layer ) {
        R.DrawImage( ImageStealth, Center.X, Center.Y, Diffuse, ShaderType.Normal, 
            RotationDegreesFloatNonSim, DrawFrom, Layer );
    }
    public void Render( UnityRenderer R, ZenmevelPoint Center, Color Diffuse, bool IsFilled, DrawFrom DrawFrom, DrawLayer Layer) {
        R.DrawImage(IsFilled ? ImageFill : Image, Center.X, Center.Y, Diffuse, ShaderType.Normal, 
                            RotationDegreesFloatNonSim, DrawFrom, Layer);
    }
    public void RenderScaled( UnityRenderer R, ZenmevelPoint Center, Color Diffuse, bool IsFilled, float Scale, DrawFrom DrawFrom, DrawLayer Layer ) {
        R.DrawImageScaled(IsFilled ? ImageFill : Image, Center.X, Center.Y, Diffuse, ShaderType.Normal, 
                            RotationDegreesFloatNonSim, Scale, DrawFrom, Layer);
    }
}
