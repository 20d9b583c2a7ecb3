/*
 * Loads and draws the space backdrops: the tiled, framed galaxy-map background with a sweeping
 * scanline and scattered flavor sprites, and a per-seed skybox of star tiles, asteroids, nebulae
 * and one planet. Initialize must run first; it fills the static image arrays and then sets
 * HasInitialized, which the update and render methods check before doing anything.
 * PopulateGalaxyFlavorImages places sprites once from the map seed, and RenderGalaxyView draws
 * them with the background. RenderStarfield reseeds a shared generator on every call, so a given
 * seed rebuilds the same scene, while UpdateNonSim advances the scanline and the drift offsets
 * that RenderStarfield sets up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Starfield
{
    /// <summary>
    /// Galaxy-view frame pieces, null until Initialize loads them. RenderGalaxyView chooses one of
    /// them for each edge or corner cell of its background grid.
    /// </summary>
    private static GameImage GalaxyViewBorderN = null;
    private static GameImage GalaxyViewBorderS = null;
    private static GameImage GalaxyViewBorderE = null;
    private static GameImage GalaxyViewBorderW = null;
    private static GameImage GalaxyViewCornerNE = null;
    private static GameImage GalaxyViewCornerNW = null;
    private static GameImage GalaxyViewCornerSE = null;
    private static GameImage GalaxyViewCornerSW = null;
    /// <summary>
    /// Panel pieces drawn over the galaxy view's outer edge when it is not the lobby. The left
    /// column is built from the metal and vent strips below.
    /// </summary>
    private static GameImage PanelBorderN = null;
    private static GameImage PanelBorderS = null;
    private static GameImage PanelBorderE = null;
    private static GameImage PanelCornerNE = null;
    private static GameImage PanelCornerNW = null;
    private static GameImage PanelCornerSE = null;
    private static GameImage PanelCornerSW = null;
    /// <summary>
    /// Metal strip made of a top cap, a repeating middle and a bottom cap. It fills the left column
    /// from y=64 down to the row below the small-button window.
    /// </summary>
    private static GameImage PanelBorderMetalN = null;
    private static GameImage PanelBorderMetalCenter = null;
    private static GameImage PanelBorderMetalS = null;
    /// <summary>
    /// Vent strip made of the same three kinds of piece. It fills the rest of the left column, down
    /// to 74 pixels above the screen bottom.
    /// </summary>
    private static GameImage PanelBorderVentN = null;
    private static GameImage PanelBorderVentCenter = null;
    private static GameImage PanelBorderVentS = null;

    /// <summary>
    /// Sized in Initialize, where each array's length sets how many numbered files its load loop
    /// asks for.
    /// </summary>
    private static GameImage[] StarfieldImages = null;
    private static GameImage[] NebulaImages = null;
    private static GameImage[] PlanetImages = null;
    private static GameImage[] AsteroidImages = null;
    private static GameImage[] NebulaCloseImages = null;
    private static GameImage[] GalaxyViewCenters = null;
    public const int MAX_STARFIELD_INDEX = 14000000;
    public const int STAR_IMAGE_SIZE = 512;
    public const int NEBULA_IMAGE_SIZE = 512;

    /// <summary>
    /// One placed decoration on the galaxy map. Its LocationCenter is in galaxy coordinates, which
    /// RenderGalaxyView scales to screen pixels.
    /// </summary>
    public class GalaxyFlavorImage
    {
        public ZenmevelPoint LocationCenter;
        public int Radius = 0;
        public ShaderType Shader;
        public GameImage Image;
        public GalaxyFlavorImage(GameImage Image, ZenmevelPoint LocationCenter, ShaderType Shader)
        {
            this.Image = Image;
            // Radius is the image's DesiredImageSize. PopulateGalaxyFlavorImages uses it as this
            // sprite's clearance when testing later candidates.
            this.Radius = Image.DesiredImageSize;
            this.LocationCenter = LocationCenter;
            this.Shader = Shader;
        }
    }

    /// <summary>
    /// GalaxyFlavorImages is the pool of loaded candidates. CurrentGalaxyFlavorImages holds the
    /// instances placed for the current map.
    /// </summary>
    public static List<GameImage> GalaxyFlavorImages = new List<GameImage>();
    public static List<GalaxyFlavorImage> CurrentGalaxyFlavorImages = new List<GalaxyFlavorImage>();

    /// <summary>
    /// Shared by every RenderStarfield call and reseeded at the start of each one. Each visual
    /// choice is therefore fixed by its position in the sequence of draws, and adding or removing
    /// any Next call shifts every choice after it.
    /// </summary>
    static private MersenneTwister starfieldRand = new MersenneTwister(0);

    /// <summary>
    /// Set only at the end of Initialize, so the update and render methods do nothing until all
    /// arrays are filled.
    /// </summary>
    static public bool HasInitialized = false;

    /// <summary>
    /// Added to the viewport offsets of the asteroid, nebula and planet layers when IsForGameStart
    /// is true. The star tile layer uses a zero offset instead.
    /// </summary>
    static public float GameStartX = 0;
    static public float GameStartY = 0;
    /// <summary>
    /// Accumulated drift of the star tile layer's UV offset, advanced in UpdateNonSim and added to
    /// it in RenderStarfield.
    /// </summary>
    static public float Starfall2X = 0;
    static public float Starfall2Y = 0;
    static public float Starfall3X = 0;
    static public float Starfall3Y = 0;
    /// <summary>
    /// Drift speeds per unit of GameDeltaTime, picked from the seed in RenderStarfield. Starfall3
    /// is always given a different axis direction from Starfall2.
    /// </summary>
    static public float Starfall2OffsetXAmount = 0;
    static public float Starfall2OffsetYAmount = 0;
    static public float Starfall3OffsetXAmount = 0;
    static public float Starfall3OffsetYAmount = 0;

    /// <summary>
    /// Vertical pixel position of the scanline. UpdateNonSim advances it, and RenderGalaxyView
    /// draws it.
    /// </summary>
    static public float GalaxyViewLineY = 0;
    /// <summary>
    /// The four scanline colors share one RGB value and fall in alpha, so the lines trailing above
    /// the lead line fade out.
    /// </summary>
    static public Color GalaxyViewLineColor1 = ColorMath.FromARGB(180, 44, 74, 80);
    static public Color GalaxyViewLineColor2 = ColorMath.FromARGB(120, 44, 74, 80);
    static public Color GalaxyViewLineColor3 = ColorMath.FromARGB(100, 44, 74, 80);
    static public Color GalaxyViewLineColor4 = ColorMath.FromARGB(80, 44, 74, 80);

    static public int LastStarfieldSeed = 0;
    static public GameImage ExplodedPlanetImage = null;
    static public GameImage CloakedPlanetImage = null;
    /// <summary>
    /// Pulse amount subtracted from each RGB channel to darken the cloaked or exploded planet. It
    /// is shared by both cases and steps once per RenderStarfield call that draws one of them.
    /// IsDestroyedOffsetCountingUp holds the pulse direction.
    /// </summary>
    static public int DestroyedOffset = 0;
    static public bool IsDestroyedOffsetCountingUp = true;


    /// <summary>
    /// Loads every image this class draws and must run before the other methods do any work.
    /// Calling it again reloads the arrays and appends the flavor images to the pool a second time.
    /// </summary>
    static public void Initialize()
    {
        StarfieldImages = new GameImage[8];
        NebulaImages = new GameImage[33];
        PlanetImages = new GameImage[37];
        AsteroidImages = new GameImage[21];
        NebulaCloseImages = new GameImage[2];
        GalaxyViewCenters = new GameImage[8];

        string DecorationFolder = "Menu/GalaxyView/";
        // StarsCenter files are numbered 1 to 8. Repeat wrapping lets the lobby stretch one of
        // them across the whole screen with ExtendedTiled UVs.
        for (int i = 0; i < 8; i++)
            GalaxyViewCenters[i] = Game.Instance.LoadImage(DecorationFolder + "StarsCenter" + (i + 1), Configuration.BaseImagePartSize, CompressionType.AlwaysCompressed, TextureWrapMode.Repeat);

        GalaxyViewBorderN = Game.Instance.LoadImage(DecorationFolder + "StarsBorderN", Configuration.BaseImagePartSize, CompressionType.None, TextureWrapMode.Clamp);
        GalaxyViewBorderS = Game.Instance.LoadImage(DecorationFolder + "StarsBorderS", Configuration.BaseImagePartSize, CompressionType.None, TextureWrapMode.Clamp);
        GalaxyViewBorderE = Game.Instance.LoadImage(DecorationFolder + "StarsBorderE", Configuration.BaseImagePartSize, CompressionType.None, TextureWrapMode.Clamp);
        GalaxyViewBorderW = Game.Instance.LoadImage(DecorationFolder + "StarsBorderW", Configuration.BaseImagePartSize, CompressionType.None, TextureWrapMode.Clamp);
        GalaxyViewCornerNE = Game.Instance.LoadImage(DecorationFolder + "StarsCornerNE", Configuration.BaseImagePartSize, CompressionType.None, TextureWrapMode.Clamp);
        GalaxyViewCornerNW = Game.Instance.LoadImage(DecorationFolder + "StarsCornerNW", Configuration.BaseImagePartSize, CompressionType.None, TextureWrapMode.Clamp);
        GalaxyViewCornerSE = Game.Instance.LoadImage(DecorationFolder + "StarsCornerSE", Configuration.BaseImagePartSize, CompressionType.None, TextureWrapMode.Clamp);
        GalaxyViewCornerSW = Game.Instance.LoadImage(DecorationFolder + "StarsCornerSW", Configuration.BaseImagePartSize, CompressionType.None, TextureWrapMode.Clamp);

        // Panel pieces are loaded at fixed sizes of 64 or 128. The south border and south corners
        // use 128.
        PanelBorderN = Game.Instance.LoadImage(DecorationFolder + "TopBorderCenterN", 64, CompressionType.None, TextureWrapMode.Clamp);
        PanelBorderS = Game.Instance.LoadImage(DecorationFolder + "TopBorderCenterS", 128, CompressionType.None, TextureWrapMode.Clamp);
        PanelBorderE = Game.Instance.LoadImage(DecorationFolder + "TopBorderCenterE", 64, CompressionType.None, TextureWrapMode.Clamp);
        PanelCornerNE = Game.Instance.LoadImage(DecorationFolder + "TopBorderCornerNE", 64, CompressionType.None, TextureWrapMode.Clamp);
        PanelCornerNW = Game.Instance.LoadImage(DecorationFolder + "TopBorderCornerNW", 64, CompressionType.None, TextureWrapMode.Clamp);
        PanelCornerSE = Game.Instance.LoadImage(DecorationFolder + "TopBorderCornerSE", 128, CompressionType.None, TextureWrapMode.Clamp);
        PanelCornerSW = Game.Instance.LoadImage(DecorationFolder + "TopBorderCornerSW", 128, CompressionType.None, TextureWrapMode.Clamp);
        PanelBorderMetalN = Game.Instance.LoadImage(DecorationFolder + "TopBorderMetalN", 64, CompressionType.None, TextureWrapMode.Clamp);
        PanelBorderMetalCenter = Game.Instance.LoadImage(DecorationFolder + "TopBorderMetalCenter", 64, CompressionType.None, TextureWrapMode.Clamp);
        PanelBorderMetalS = Game.Instance.LoadImage(DecorationFolder + "TopBorderMetalS", 64, CompressionType.None, TextureWrapMode.Clamp);
        PanelBorderVentN = Game.Instance.LoadImage(DecorationFolder + "TopBorderVentN", Configuration.BaseImagePartSize, CompressionType.None, TextureWrapMode.Clamp);
        PanelBorderVentCenter = Game.Instance.LoadImage(DecorationFolder + "TopBorderVentCenter", Configuration.BaseImagePartSize, CompressionType.None, TextureWrapMode.Clamp);
        PanelBorderVentS = Game.Instance.LoadImage(DecorationFolder + "TopBorderVentS", Configuration.BaseImagePartSize, CompressionType.None, TextureWrapMode.Clamp);

        // The number is the size passed to LoadImage. Any image that comes back null is left out
        // of the pool, so the pool can hold fewer than nine entries.
        AddGalaxyFlavorImage("GalaxyView/Star", 5, ShaderType.AdditiveDouble);
        AddGalaxyFlavorImage("GalaxyView/AsteroidSmall/1", 16, ShaderType.Normal);
        AddGalaxyFlavorImage("GalaxyView/AsteroidSmall/2", 10, ShaderType.Normal);
        AddGalaxyFlavorImage("GalaxyView/AsteroidSmall/3", 10, ShaderType.Normal);
        AddGalaxyFlavorImage("GalaxyView/AsteroidSmall/4", 29, ShaderType.Normal);
        AddGalaxyFlavorImage("GalaxyView/AsteroidSmall/5", 16, ShaderType.Normal);
        AddGalaxyFlavorImage("GalaxyView/AsteroidSmall/6", 4, ShaderType.Normal);
        AddGalaxyFlavorImage("GalaxyView/AsteroidSmall/7", 4, ShaderType.Normal);
        AddGalaxyFlavorImage("GalaxyView/AsteroidSmall/8", 7, ShaderType.Normal);

        // Star tiles use Repeat wrapping because they are drawn as a scrolling tiled layer. The
        // other skybox layers use Clamp.
        for (int i = 0; i < StarfieldImages.Length; i++)
            StarfieldImages[i] = Game.Instance.LoadImage("Starfield/" + i, true, CompressionType.AlwaysCompressed, TextureWrapMode.Repeat);
        for (int i = 0; i < NebulaImages.Length; i++)
            NebulaImages[i] = Game.Instance.LoadImage("Starfield/Nebula/" + i, false, CompressionType.AlwaysCompressed, TextureWrapMode.Clamp);
        // Planet files are numbered from 1, unlike the other skybox folders, which start at 0.
        for (int i = 0; i < PlanetImages.Length; i++)
            PlanetImages[i] = Game.Instance.LoadImage("Starfield/Planets/" + (i + 1), false, CompressionType.AlwaysCompressed, TextureWrapMode.Clamp);
        for (int i = 0; i < AsteroidImages.Length; i++)
            AsteroidImages[i] = Game.Instance.LoadImage("Starfield/Asteroids/" + i, false, CompressionType.AlwaysCompressed, TextureWrapMode.Clamp);
        for (int i = 0; i < NebulaCloseImages.Length; i++)
            NebulaCloseImages[i] = Game.Instance.LoadImage("Starfield/NebulaClose/" + i, false, CompressionType.AlwaysCompressed, TextureWrapMode.Clamp);

        HasInitialized = true;
    }
    /// <summary>
    /// Loads one flavor sprite and stores its shader on the image itself.
    /// PopulateGalaxyFlavorImages later copies it from PreferredShader into each placed instance.
    /// </summary>
    static private void AddGalaxyFlavorImage(string ImageName, int SizeWidthHeight, ShaderType Shader)
    {
        GameImage Image = Game.Instance.LoadImage(ImageName, SizeWidthHeight, CompressionType.None, TextureWrapMode.Clamp);
        if (Image != null)
        {
            Image.PreferredShader = Shader;
            GalaxyFlavorImages.Add(Image);
        }
    }
    /// <summary>
    /// Scatters flavor sprites by rejection sampling. It draws a random center and sprite, rejects
    /// the candidate if it comes too close to a placed sprite or a planet or touches a planet link
    /// line, and otherwise adds it. Because the generator is seeded with the map seed, the same
    /// seed and planet layout give the same result.
    /// </summary>
    static public void PopulateGalaxyFlavorImages()
    {
        // With an empty pool the method returns before Clear, so any earlier placements stay in
        // the list.
        if (GalaxyFlavorImages.Count < 1)
            return;
        CurrentGalaxyFlavorImages.Clear();
        MersenneTwister rand = new MersenneTwister(Game.Instance.MapRandomSeed);
        int Tries = 0;
        GameImage eImage = null;
        ZenmevelPoint LocationCenter;
        bool IsConflict = false;

        // Target count, from 40 to 119 given the exclusive upper bound that index draws such as
        // Next(0, Count) rely on.
        int GalaxyFlavorImageMaximum = rand.Next(40, 120);

        // Tries counts only rejections. The 40000 cap ends the loop when the map is too crowded,
        // leaving fewer sprites than the target.
        while (CurrentGalaxyFlavorImages.Count < GalaxyFlavorImageMaximum && Tries < 40000)
        {
            IsConflict = false;
            // Candidate center in galaxy coordinates, kept 64 units inside the left and top edges.
            LocationCenter = ZenmevelPoint.Create(rand.Next(64, 1014), rand.Next(64, 694));
            eImage = GalaxyFlavorImages[rand.Next(0, GalaxyFlavorImages.Count)];
            foreach (GalaxyFlavorImage image in CurrentGalaxyFlavorImages)
            {
                // Required gap between centers: the placed sprite's Radius plus the candidate's
                // width. For example, a placed radius of 16 and a candidate width of 10 give a
                // TotalRadius of 26, and the candidate survives only if the measured distance is
                // greater than 26.
                int TotalRadius = image.Radius + eImage.ImageWidth;
                if (Mat.ApproxDistanceBetweenPointsFast(image.LocationCenter, LocationCenter, TotalRadius) > TotalRadius)
                    continue;
                Tries++;
                IsConflict = true;
                break;
            }
            if (IsConflict)
                continue;
            Planet ePlanet = null;
            for (int i = 0; i < Game.Instance.planets.Count; i++)
            {
                ePlanet = Game.Instance.planets[i];
                // The same test against each planet, using the planet's GalaxyPlacementRadius as
                // its clearance.
                int TotalRadius = ePlanet.GalaxyPlacementRadius + eImage.ImageWidth;
                if (Mat.ApproxDistanceBetweenPointsFast(ePlanet.GalaxyLocationOriginalCenter, LocationCenter, TotalRadius) > TotalRadius)
                    continue;
                Tries++;
                IsConflict = true;
                break;
            }
            if (IsConflict)
                continue;

            // Third test: the candidate is rejected if a circle of its DesiredImageSize intersects
            // the line between any planet and one of its LinkedPlanets.
            ePlanet = null;
            for (int i = 0; i < Game.Instance.planets.Count; i++)
            {
                ePlanet = Game.Instance.planets[i];
                foreach (Planet lp in ePlanet.LinkedPlanets)
                {
                    if(Mat.LineIntersectsCircle(ePlanet.GalaxyLocationOriginalCenter, lp.GalaxyLocationOriginalCenter, LocationCenter, eImage.DesiredImageSize))
                    {
                        Tries++;
                        IsConflict = true;
                        break;
                    }
                }
                // Breaks out of the outer planet loop as well once a link conflict is found.
                if (IsConflict)
                    break;
            }
            if (IsConflict)
                continue;

            CurrentGalaxyFlavorImages.Add(new GalaxyFlavorImage(eImage, LocationCenter, eImage.PreferredShader));
        }
    }


    /// <summary>
    /// Advances the per-frame animation state, scaled by GameDeltaTime. It does not depend on the
    /// simulation.
    /// </summary>
    static public void UpdateNonSim()
    {
        if (!HasInitialized)
            return;

        // Moves 580 pixels per unit of delta time. The line is drawn only while it is within 8
        // pixels below the screen, so the extra 1500 pixels of travel act as a pause. On a
        // 1080-pixel screen it is hidden from 1088 to 2580, about 2.6 seconds at that speed,
        // before it restarts at the top.
        GalaxyViewLineY += (640f - 60f) * Game.Instance.GameDeltaTime;
        if (GalaxyViewLineY > Game.Instance.ActualHeight + 1500)
            GalaxyViewLineY = 0;

        Starfall2X += Starfall2OffsetXAmount * Game.Instance.GameDeltaTime;
        Starfall2Y += Starfall2OffsetYAmount * Game.Instance.GameDeltaTime;
        // Resets to zero before the magnitude grows so large that float precision would absorb the
        // small per-frame steps.
        if (Starfall2X > 2000000000f || Starfall2X < -2000000000f)
            Starfall2X = 0;
        if (Starfall2Y > 2000000000f || Starfall2Y < -2000000000f)
            Starfall2Y = 0;

        Starfall3X += Starfall3OffsetXAmount * Game.Instance.GameDeltaTime;
        Starfall3Y += Starfall3OffsetYAmount * Game.Instance.GameDeltaTime;
        if (Starfall3X > 2000000000f || Starfall3X < -2000000000f)
            Starfall3X = 0;
        if (Starfall3Y > 2000000000f || Starfall3Y < -2000000000f)
            Starfall3Y = 0;
    }

    /// <summary>
    /// Draws the galaxy-map background, the scanline and the flavor sprites. Outside the lobby it
    /// also draws the panel frame over the edges.
    /// </summary>
    static public void RenderGalaxyView(UnityRenderer R, bool IsForLobby)
    {
        if (!HasInitialized)
            return;

        // A fresh generator seeded with the map seed is made on every call, so the random center
        // tiles come out the same each frame and do not flicker.
        MersenneTwister rand = new MersenneTwister(Game.Instance.MapRandomSeed);
        int Size = Configuration.BaseImagePartSize;
        if (IsForLobby)
        {
            // The lobby uses one center image tiled across the whole screen, with no border
            // pieces.
            GameImage Image = GalaxyViewCenters[rand.Next(0, GalaxyViewCenters.Length)];
            R.DrawImage(Image, 0, 0, ColorMath.White, ShaderType.Normal, 0, false, false, 0, 0, Game.Instance.ActualWidth, Game.Instance.ActualHeight, false, UVUseType.ExtendedTiled, DrawFrom.UpperLeftScreen, DrawLayer.SkyboxUnsorted);
        }
        else
        {
            bool isTop = false, isBottom = false, isRight = false, isLeft = false;
            GameImage Image = null;
            // Walks a grid of BaseImagePartSize cells. Edge cells get border pieces, corner cells
            // get corner pieces, and top or bottom tests are checked before left or right. Only
            // interior cells draw from rand, so the interior pattern depends on the screen size.
            for (int y = 0; y < Game.Instance.ActualHeight; y += Size)
            {
                for (int x = 0; x < Game.Instance.ActualWidth; x += Size)
                {
                    isTop = y == 0;
                    isBottom = y + Size >= Game.Instance.ActualHeight;
                    isRight = (x + Size >= Game.Instance.ActualWidth);
                    isLeft = (x == 0);
                    if (isTop)
                    {
                        if (isRight)
                            Image = GalaxyViewCornerNE;
                        else if (isLeft)
                            Image = GalaxyViewCornerNW;
                        else
                            Image = GalaxyViewBorderN;
                    }
                    else if (isBottom)
                    {
                        if (isRight)
                            Image = GalaxyViewCornerSE;
                        else if (isLeft)
                            Image = GalaxyViewCornerSW;
                        else
                            Image = GalaxyViewBorderS;
                    }
                    else if (isRight)
                        Image = GalaxyViewBorderE;
                    else if (isLeft)
                        Image = GalaxyViewBorderW;
                    else
                        Image = GalaxyViewCenters[rand.Next(0, GalaxyViewCenters.Length)];

                    int UseX = x;
                    int UseY = y;
                    // The last column and row are moved so their right and bottom edges meet the
                    // screen edge. For example, with a width of 1000 and a Size of 256, the cell
                    // at x=768 counts as right and is drawn at 744, overlapping its neighbor by 24
                    // pixels.
                    if (isRight)
                        UseX = Game.Instance.ActualWidth - Size;
                    if (isBottom)
                        UseY = Game.Instance.ActualHeight - Size;

                    R.DrawImage(Image, UseX, UseY, ColorMath.White, ShaderType.Normal, 0, DrawFrom.UpperLeftScreen, DrawLayer.SkyboxUnsorted);
                }
            }
        }

        // The scanline is left out when the ReduceVisualStimulation setting is on.
        if (!Game.Instance.GameSettings.ReduceVisualStimulation)
        {
            if (GalaxyViewLineY <= Game.Instance.ActualHeight + 8)
            {
                // Lead line plus three trailing lines at 2, 4 and 6 pixels above it, each fainter
                // than the one before.
                R.DrawLineHorizontal(0, Game.Instance.ActualWidth, Mathf.RoundToInt(GalaxyViewLineY), 0.5f, GalaxyViewLineColor1, DrawIn.ScreenUnits, DrawLayer.GalaxyViewScanlineBySeries);
                R.DrawLineHorizontal(0, Game.Instance.ActualWidth, Mathf.RoundToInt(GalaxyViewLineY - 2f), 0.5f, GalaxyViewLineColor2, DrawIn.ScreenUnits, DrawLayer.GalaxyViewScanlineBySeries);
                R.DrawLineHorizontal(0, Game.Instance.ActualWidth, Mathf.RoundToInt(GalaxyViewLineY - 4f), 0.5f, GalaxyViewLineColor3, DrawIn.ScreenUnits, DrawLayer.GalaxyViewScanlineBySeries);
                R.DrawLineHorizontal(0, Game.Instance.ActualWidth, Mathf.RoundToInt(GalaxyViewLineY - 6f), 0.5f, GalaxyViewLineColor4, DrawIn.ScreenUnits, DrawLayer.GalaxyViewScanlineBySeries);
            }
        }

        ZenmevelPoint p;
        foreach (GalaxyFlavorImage add in CurrentGalaxyFlavorImages)
        {
            // Galaxy coordinates are divided by the galaxy scale factors to get screen pixels, and
            // the sprite is drawn centered there.
            p = ZenmevelPoint.Create((add.LocationCenter.X / Game.Instance.WidthScaleFGalaxy).IntValue, (add.LocationCenter.Y / Game.Instance.HeightScaleFGalaxy).IntValue);
            R.DrawImage(add.Image, p.X, p.Y, add.Shader, 0, DrawFrom.CenterScreen, DrawLayer.GalaxyViewFlavorImagesBySeries);
        }

        if (!IsForLobby)
        {
			// Top and bottom strips run in 64-pixel steps and leave 64 pixels at each end for the
			// corners. The east strip stops 74 pixels above the bottom, where the southeast corner
			// starts.
			for (int x = 64; x < Game.Instance.ActualWidth - 64; x += 64)
				R.DrawImage(Starfield.PanelBorderN, x, 0, DrawFrom.UpperLeftScreen, DrawLayer.GalaxyViewBorderUnsorted);
			for (int x = 64; x < Game.Instance.ActualWidth - 64; x += 64)
				R.DrawImage(Starfield.PanelBorderS, x, Game.Instance.ActualHeight - 64, DrawFrom.UpperLeftScreen, DrawLayer.GalaxyViewBorderUnsorted);
			for (int y = 64; y < Game.Instance.ActualHeight - 74; y += 64)
				R.DrawImage(Starfield.PanelBorderE, Game.Instance.ActualWidth - 64, y, DrawFrom.UpperLeftScreen, DrawLayer.GalaxyViewBorderUnsorted);

			// The left column is laid out from the top down. MetalBottom tracks the next free y.
			// Metal fills the span from 64 to 25 pixels below the small-button window, and vent
			// fills the rest.
			int MetalTop = 0;
			int MetalBottom = 64;
			if (Game.Instance.GalaxySmallButtons.Count > 0)
				MetalTop = Mathf.RoundToInt(GameSmallButtonWindow.Instance.Bounds.yMax) + 25;
			// MetalTop stays 0 when there are no small buttons. The metal strip is then skipped,
			// and the vent strip starts at y=64.
			if (MetalTop > 0)
			{
				R.DrawImage(Starfield.PanelBorderMetalN, 0, MetalBottom, DrawFrom.UpperLeftScreen, DrawLayer.GalaxyViewBorderUnsorted);
				MetalBottom += 64;
				// Middle pieces are added while a whole tile still fits above MetalTop. The bottom
				// cap is then pinned to MetalTop minus 64 and may overlap the last middle piece.
				// For MetalTop=300, the cap is at 64, middles at 128 and 192, and the bottom cap
				// at 236.
				while (MetalBottom + 64 < MetalTop)
				{
					R.DrawImage(Starfield.PanelBorderMetalCenter, 0, MetalBottom, DrawFrom.UpperLeftScreen, DrawLayer.GalaxyViewBorderUnsorted);
					MetalBottom += 64;
				}
				MetalBottom = MetalTop - 64;
				R.DrawImage(Starfield.PanelBorderMetalS, 0, MetalBottom, DrawFrom.UpperLeftScreen, DrawLayer.GalaxyViewBorderUnsorted);
				MetalBottom = MetalTop;
			}

			// The vent strip follows the same cap, middle and pinned-cap pattern, ending so that
			// its cap finishes at ActualHeight minus 74.
			R.DrawImage(Starfield.PanelBorderVentN, 0, MetalBottom, DrawFrom.UpperLeftScreen, DrawLayer.GalaxyViewBorderUnsorted);
			MetalBottom += 64;
			while (MetalBottom + 64 < Game.Instance.ActualHeight - 74)
			{
				R.DrawImage(Starfield.PanelBorderVentCenter, 0, MetalBottom, DrawFrom.UpperLeftScreen, DrawLayer.GalaxyViewBorderUnsorted);
				MetalBottom += 64;
			}
			MetalBottom = Game.Instance.ActualHeight - 74 - 64;
			R.DrawImage(Starfield.PanelBorderVentS, 0, MetalBottom, DrawFrom.UpperLeftScreen, DrawLayer.GalaxyViewBorderUnsorted);

			// Corners sit at the four extremes. The bottom pair starts at ActualHeight minus 74 to
			// match where the side strips stop.
			R.DrawImage(Starfield.PanelCornerNW, 0, 0, DrawFrom.UpperLeftScreen, DrawLayer.GalaxyViewBorderUnsorted);
			R.DrawImage(Starfield.PanelCornerNE, Game.Instance.ActualWidth - 64, 0, DrawFrom.UpperLeftScreen, DrawLayer.GalaxyViewBorderUnsorted);
			R.DrawImage(Starfield.PanelCornerSW, 0, Game.Instance.ActualHeight - 74, DrawFrom.UpperLeftScreen, DrawLayer.GalaxyViewBorderUnsorted);
			R.DrawImage(Starfield.PanelCornerSE, Game.Instance.ActualWidth - 64, Game.Instance.ActualHeight - 74, DrawFrom.UpperLeftScreen, DrawLayer.GalaxyViewBorderUnsorted);
		}
    }

    /// <summary>
    /// Draws the background for one seed, layer by layer: a star tile or a close nebula, asteroids
    /// when offroad, nebulae, and one planet. The generator is reseeded first, so the same seed
    /// gives the same layout on every call. Only viewport offsets, drift and the planet pulse
    /// change between calls.
    /// </summary>
    static public void RenderStarfield(UnityRenderer R, int Seed, bool IsForGameStart, bool IsCloaked, bool IsExploded, float PlanetRotationDegreesNonSim, bool IsOffroad)
    {
        if (!HasInitialized)
            return;

        LastStarfieldSeed = Seed;

        starfieldRand.ReinitializeWithSeed(Seed);

        // When starfields are disabled, the random draws in this branch are skipped as well. The
        // asteroid, nebula and planet picks that follow then come out differently than with
        // starfields enabled.
        if (!Game.Instance.GameSettings.DisableStarfields)
        {
            if (IsOffroad)
            {
                // Offroad uses one close-nebula image with random horizontal and vertical flips,
                // stretched over the screen.
                GameImage Image = NebulaCloseImages[starfieldRand.Next(0, NebulaCloseImages.Length)];
                R.DrawImage(Image, 0, 0, ColorMath.White, ShaderType.Normal, 0, starfieldRand.NextBool(), starfieldRand.NextBool(), 0, 0, Game.Instance.ActualWidth, Game.Instance.ActualHeight, false, UVUseType.ExtendedTiled, DrawFrom.UpperLeftScreen, DrawLayer.SkyboxUnsorted);
            }
            else
            {
                // The star layer's offset follows the negative viewport center. For the game start
                // it is zero and does not use GameStartX or GameStartY.
                float uxoff = -Game.Instance.ViewportCenterX;
                float uyoff = -Game.Instance.ViewportCenterY;
                if (IsForGameStart)
                {
                    uxoff = 0f;
                    uyoff = 0f;
                }

                // Chooses one of four axis directions for the star drift at a speed of 1.2.
                int Phase2Shift = starfieldRand.Next(0, 4);
                switch (Phase2Shift)
                {
                    case 0: Starfall2OffsetXAmount = -1.2f; Starfall2OffsetYAmount = 0; break;
                    case 1: Starfall2OffsetXAmount = 1.2f; Starfall2OffsetYAmount = 0; break;
                    case 2: Starfall2OffsetXAmount = 0; Starfall2OffsetYAmount = -1.2f; break;
                    case 3: Starfall2OffsetXAmount = 0; Starfall2OffsetYAmount = 1.2f; break;
                }
                // Rerolls until the third drift layer gets a different direction from the second.
                int Phase3Shift = starfieldRand.Next(0, 4);
                while (Phase3Shift == Phase2Shift)
                    Phase3Shift = starfieldRand.Next(0, 4);

                switch (Phase3Shift)
                {
                    case 0: Starfall3OffsetXAmount = -1.4f; Starfall3OffsetYAmount = 0; break;
                    case 1: Starfall3OffsetXAmount = 1.4f; Starfall3OffsetYAmount = 0; break;
                    case 2: Starfall3OffsetXAmount = 0; Starfall3OffsetYAmount = -1.4f; break;
                    case 3: Starfall3OffsetXAmount = 0; Starfall3OffsetYAmount = 1.4f; break;
                }

                float x1 = starfieldRand.Next(10, 500);
                float y1 = starfieldRand.Next(10, 500);

                int BackgroundStarInt = starfieldRand.Next(0, StarfieldImages.Length);
                GameImage backgroundStar = StarfieldImages[BackgroundStarInt];
                // Parallax: the star tile shifts 1 unit for every 230 units the viewport moves.
                x1 = uxoff / 230f;
                y1 = uyoff / 230f;

                // The offset is wrapped by the image size so it stays within one tile. For
                // example, 700 with a width of 512 gives 188. The C# % operator keeps the sign of
                // the left operand, so negative sums stay negative.
                float drawX = (x1 + Starfall2X + starfieldRand.Next(10, 500)) % backgroundStar.ImageWidth;
                float drawY = (y1 + Starfall2Y + starfieldRand.Next(10, 500)) % backgroundStar.ImageHeight;

                R.DrawImage(backgroundStar, 0, 0, ColorMath.White, ShaderType.Normal, 0, false, false, drawX, drawY, Game.Instance.ActualWidth, Game.Instance.ActualHeight, false, UVUseType.ExtendedTiled, DrawFrom.UpperLeftScreen, DrawLayer.SkyboxUnsorted);
            }
        }
        // Asteroids appear only offroad and are not controlled by the DisableStarfields setting.
        if (IsOffroad)
        {
            float x3off = -Game.Instance.ViewportCenterX;
            float y3off = -Game.Instance.ViewportCenterY;
            if (IsForGameStart)
            {
                x3off += GameStartX;
                y3off += GameStartY;
            }

            // Dividing by 580 makes this layer move less with the viewport than the star tile,
            // which divides by 230, or the planet, which divides by 180.
            x3off /= 580f;
            y3off /= 580f;

            // Between 10 and 18 asteroids, each kept at least 128 pixels inside the screen before
            // the parallax offset and given a random rotation.
            int AsteroidLayers = starfieldRand.Next(10, 19);
            int x3 = 0, y3 = 0;
            for (int i = 0; i < AsteroidLayers; i++)
            {
                x3 = Mathf.RoundToInt(x3off + starfieldRand.Next(128, Game.Instance.ActualWidth - 128));
                y3 = Mathf.RoundToInt(y3off + starfieldRand.Next(128, Game.Instance.ActualHeight - 128));

                R.DrawImage(AsteroidImages[starfieldRand.Next(0, AsteroidImages.Length)], x3, y3, ColorMath.White, ShaderType.Normal, starfieldRand.Next(0, 360), DrawFrom.CenterScreen, DrawLayer.SkyboxAsteroidsBySeries);
            }
        }

        if (!Game.Instance.GameSettings.DisableNebulae)
        {
            float x2off = -Game.Instance.ViewportCenterX;
            float y2off = -Game.Instance.ViewportCenterY;
            if (IsForGameStart)
            {
                x2off += GameStartX;
                y2off += GameStartY;
            }

            x2off /= 580f;
            y2off /= 580f;

            Color[] colorsToUse = new Color[2];
            // Base nebula color with each channel drawn from 60 to 255, so no channel is very
            // dark.
            Color baseColor = ColorMath.FromRGB(starfieldRand.Next(60, 256), starfieldRand.Next(60, 256), starfieldRand.Next(60, 256));
            colorsToUse[0] = baseColor;
            // Picks the second nebula color. Cases 0 to 3 reorder the base channels. Cases 4 and 5
            // shift only the channels below the highest one, so base (1.0, 0.5, 0.3) with a change
            // of +0.2 becomes (1.0, 0.7, 0.5). Cases 6 and 7 shift all three channels by the same
            // amount. Every shifted channel is clamped to the range 0 to 1.
            switch (starfieldRand.Next(0, 8))
            {
                case 1:
                    colorsToUse[1] = ColorMath.CreateColor(baseColor.b, baseColor.g, baseColor.r, 1);
                    break;
                case 2:
                    colorsToUse[1] = ColorMath.CreateColor(baseColor.b, baseColor.r, baseColor.g, 1);
                    break;
                case 3:
                    colorsToUse[1] = ColorMath.CreateColor(baseColor.g, baseColor.r, baseColor.b, 1);
                    break;
                case 4:
                case 5:
                    float HighestColor = baseColor.r;
                    if (baseColor.g > HighestColor)
                        HighestColor = baseColor.g;
                    if (baseColor.b > HighestColor)
                        HighestColor = baseColor.b;

                    // The shift runs from -80 to 79 in 0-255 terms and is converted to Color's
                    // 0-to-1 scale.
                    float colorChange = ((float)starfieldRand.Next(-80, 80)) / 255f;
                    float baseColorR = baseColor.r;
                    if (baseColorR < HighestColor)
                    {
                        baseColorR += colorChange;
                        if (baseColorR < 0f) baseColorR = 0f;
                        if (baseColorR > 1f) baseColorR = 1f;
                    }
                    float baseColorG = baseColor.g;
                    if (baseColorG < HighestColor)
                    {
                        baseColorG += colorChange;
                        if (baseColorG < 0f) baseColorG = 0f;
                        if (baseColorG > 1f) baseColorG = 1f;
                    }
                    float baseColorB = baseColor.b;
                    if (baseColorB < HighestColor)
                    {
                        baseColorB += colorChange;
                        if (baseColorB < 0f) baseColorB = 0f;
                        if (baseColorB > 1f) baseColorB = 1f;
                    }
                    colorsToUse[1] = ColorMath.CreateColor(baseColorR, baseColorG, baseColorB, 1);
                    break;
                case 6:
                case 7:
                    float colorChangeToo = ((float)starfieldRand.Next(-80, 80)) / 255f;
                    float baseColorRToo = baseColor.r;
                    baseColorRToo += colorChangeToo;
                    if (baseColorRToo < 0f) baseColorRToo = 0f;
                    if (baseColorRToo > 1f) baseColorRToo = 1f;
                    float baseColorGToo = baseColor.g;
                    baseColorGToo += colorChangeToo;
                    if (baseColorGToo < 0f) baseColorGToo = 0f;
                    if (baseColorGToo > 1f) baseColorGToo = 1f;
                    float baseColorBToo = baseColor.b;
                    baseColorBToo += colorChangeToo;
                    if (baseColorBToo < 0f) baseColorBToo = 0f;
                    if (baseColorBToo > 1f) baseColorBToo = 1f;
                    colorsToUse[1] = ColorMath.CreateColor(baseColorRToo, baseColorGToo, baseColorBToo, 1);
                    break;
                default:
                    colorsToUse[1] = ColorMath.CreateColor(baseColor.g, baseColor.b, baseColor.r, 1);
                    break;
            }
            colorsToUse[0] = ColorMath.ReduceStaturation(colorsToUse[0], 100);
            colorsToUse[1] = ColorMath.ReduceStaturation(colorsToUse[1], 100);

            // Between 4 and 10 nebula layers, each at a random spot offset by parallax and given a
            // random rotation.
            int NebulaLayersHere = starfieldRand.Next(4, 11);
            int x2 = 0, y2 = 0;
            int Type = 0;
            ShaderType NebulaShader = ShaderType.Additive;
            Color colorToUse2 = Color.white;
            int NoiseImage = 0;
            for (int i = 0; i < NebulaLayersHere; i++)
            {
                // About one layer in five, those with Type below 200 out of 0 to 999, uses
                // AdditiveDouble blending.
                Type = starfieldRand.Next(0, 1000);
                if (Type < 200)
                    NebulaShader = ShaderType.AdditiveDouble;
                else
                    NebulaShader = ShaderType.Additive;
                x2 = Mathf.RoundToInt(x2off + starfieldRand.Next(0, Game.Instance.ActualWidth));
                y2 = Mathf.RoundToInt(y2off + starfieldRand.Next(0, Game.Instance.ActualHeight));
                colorToUse2 = colorsToUse[starfieldRand.Next(0, colorsToUse.Length)];
                // Alpha is replaced only when the NebulaAlpha setting is below 100. Otherwise the
                // color keeps the alpha it was created with.
                if (Game.Instance.GameSettings.NebulaAlpha < 100)
                    colorToUse2 = ColorMath.FromAlphaAndColor(colorToUse2, Game.Instance.GameSettings.EffectiveNebulaAlpha);

                NoiseImage = starfieldRand.Next(0, NebulaImages.Length);
                // Nebula image 32 is always drawn white. This replaces the chosen tint and any
                // alpha applied just above.
                switch (NoiseImage)
                {
                    case 32:
                        colorToUse2 = ColorMath.White;
                        break;
                }
                R.DrawImage(NebulaImages[NoiseImage], x2, y2, colorToUse2, NebulaShader, starfieldRand.Next(0, 360), DrawFrom.CenterScreen, DrawLayer.SkyboxNebulaeBySeries);

                // Throws away 0 to 2 extra numbers after each layer, so the draws for the
                // following layers shift by an uneven amount.
                NoiseImage = starfieldRand.Next(0, 3);
                for (int j = 0; j < NoiseImage; j++)
                    starfieldRand.Next();
            }
        }

        // The planet is drawn only when its display is enabled and the scene is not offroad.
        if (!Game.Instance.GameSettings.DisablePlanetDisplay && !IsOffroad)
        {

            float x1off = -Game.Instance.ViewportCenterX;
            float y1off = -Game.Instance.ViewportCenterY;
            if (IsForGameStart)
            {
                x1off += GameStartX;
                y1off += GameStartY;
            }

            x1off /= 180f;
            y1off /= 180f;

            int x = 0, y = 0;
            // Bounds the random x to 200 pixels in from both edges. The floor of 201 keeps the
            // range valid on small screens: with a width of 500, xadd becomes 201 and x is always
            // 200 before parallax. The same variable is reused for the height.
            int xadd = Game.Instance.ActualWidth - 400;
            if (xadd < 201)
                xadd = 201;
            x = Mathf.RoundToInt(x1off + starfieldRand.Next(200, xadd));
            xadd = Game.Instance.ActualHeight - 400;
            if (xadd < 201)
                xadd = 201;
            y = Mathf.RoundToInt(y1off + starfieldRand.Next(200, xadd));

            // Cloaked takes priority over exploded. Both draw a fixed image instead of drawing a
            // random planet, so the planet-index number is not consumed.
            if (IsCloaked)
            {
                // Loaded on first use rather than in Initialize.
                if (CloakedPlanetImage == null)
                    CloakedPlanetImage = Game.Instance.GetGameImage("Starfield/Planets/Cloaked", TextureWrapMode.Clamp);
                // Pulse steps once per call, not by time: up by 4 until it passes 70, then down by
                // 3 to 0. Starting from 0 it peaks at 72, giving a darkest gray of 183.
                if (IsDestroyedOffsetCountingUp)
                {
                    DestroyedOffset += 4;
                    if (DestroyedOffset > 70)
                        IsDestroyedOffsetCountingUp = false;
                }
                else
                {
                    DestroyedOffset -= 3;
                    if (DestroyedOffset <= 0)
                    {
                        DestroyedOffset = 0;
                        IsDestroyedOffsetCountingUp = true;
                    }
                }
                Color colorToUse = ColorMath.FromRGB((255 - DestroyedOffset), (255 - DestroyedOffset), (255 - DestroyedOffset));
                R.DrawImage(CloakedPlanetImage, x, y, colorToUse, ShaderType.Normal, PlanetRotationDegreesNonSim, DrawFrom.CenterScreen, DrawLayer.SkyboxPlanets);
            }
            else if (IsExploded)
            {
                if (ExplodedPlanetImage == null)
                    ExplodedPlanetImage = Game.Instance.GetGameImage("Starfield/Planets/Exploded", TextureWrapMode.Clamp);
                // Exploded pulse: up by 4 until it passes 100, then down by 4. It peaks at 104
                // from 0, giving a darkest gray of 151. Because the offset is shared, switching
                // between cloaked and exploded continues from the current value.
                if (IsDestroyedOffsetCountingUp)
                {
                    DestroyedOffset += 4;
                    if (DestroyedOffset > 100)
                        IsDestroyedOffsetCountingUp = false;
                }
                else
                {
                    DestroyedOffset -= 4;
                    if (DestroyedOffset <= 0)
                    {
                        DestroyedOffset = 0;
                        IsDestroyedOffsetCountingUp = true;
                    }
                }
                Color colorToUse = ColorMath.FromRGB((255 - DestroyedOffset), (255 - DestroyedOffset), (255 - DestroyedOffset));
                R.DrawImage(ExplodedPlanetImage, x, y, colorToUse, ShaderType.Normal, PlanetRotationDegreesNonSim, DrawFrom.CenterScreen, DrawLayer.SkyboxPlanets);
            }
            else
            {
                // Normal planet image chosen from the seed, so the same seed shows the same
                // planet.
                int PlanetImageInt = starfieldRand.Next(0, PlanetImages.Length);
                R.DrawImage(PlanetImages[PlanetImageInt], x, y, ColorMath.White, ShaderType.Normal, PlanetRotationDegreesNonSim, DrawFrom.CenterScreen, DrawLayer.SkyboxPlanets);
            }
        }
    }
}
