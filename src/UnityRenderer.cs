/*
 * Turns draw requests into sprite records and hands each one to a drawer taken from a draw layer
 * that DelayedRenderer supplies. It also draws GUI text, boxes and textures directly through
 * Unity's immediate-mode GUI. The sprite and line paths share one order of steps. They reject
 * images that are missing or not ready, subtract the viewport for game-unit input, apply the
 * diffuse offset, apply the render scale and cull against the screen. They then flip Y into
 * bottom-up space using ActualHeight, add the platform half-pixel offset and rotate about the
 * sprite centre. The delayed text methods measure, anchor and cull text, then fill a pooled
 * DelayedGUIText for a later GUI pass. ActualHeight and IsFarZoom are only refreshed by Reset,
 * while NextSkipIfSmallerThan and NextHueShift are read by whichever draw call comes next.
 */
using UnityEngine;
using System;
using System.IO;

//see GameImage.cs for details - most of the code is far over there.
//If you don't know about pixel-exact rendering, you'll be quite lost.
public class UnityRenderer
{
    #region DiffuseColor
    //we use this to lower the viewport alpha when people are rabbitting around in menus and such
    public Color DiffuseOffsets = Color.black;
    /// <summary>
    /// When true, DrawImage, DrawImageScaled, the three line methods and the two direct GUI text
    /// methods pass their colour through ColorMath.SubtractColors with DiffuseOffsets before using
    /// it. The GUI image and texture methods and the delayed text methods ignore it.
    /// </summary>
    public bool UseDiffuseOffset = false;
    #endregion
    #region Flags
    /// <summary>
    /// When false, the sprite and line methods return false and the GUI image and texture methods
    /// return without drawing. The GUI text methods do not check it.
    /// </summary>
    public bool ActuallyDrawImages = true; //set to false when doing capturescreenshot calls
    #endregion
    #region ViewportInformation
    /// <summary>
    /// Cached screen height, set only by Reset. Every sprite position is computed as ActualHeight
    /// minus a top-down Y, so a stale value shifts everything vertically.
    /// </summary>
    public int ActualHeight = 0;
    #endregion


    //see below
    private float platformPixelOffset = 0.0f;

    //used to change the hue of an object - currently only used on mouse-over actions
    public float NextHueShift = 0.0f;

    #region RenderScaling
    /// <summary>
    /// When on, sprite positions, half sizes, drawer scale and line thickness are all multiplied by
    /// RenderScale, with the screen's top-left corner as the fixed point.
    /// </summary>
    public bool UseRenderScale = false;
    public float RenderScale = 1.0f;
    /// <summary>
    /// Read only by DrawImage, and only when UseRenderScale is also on.
    /// </summary>
    public bool UseRenderScaleMultiplier = false;
    /// <summary>
    /// Scales how far the effective scale sits from 1, not the scale itself. RenderScale 0.6 with
    /// multiplier 0.5 gives 1 - (0.4 * 0.5) = 0.8.
    /// </summary>
    public float RenderScaleMMultiplier = 1.0f;
    /// <summary>
    /// One-shot threshold in pixels that DrawImage compares against the scaled half width and half
    /// height. DrawImage sets it back to 1 on almost every exit, so a value set before a call
    /// affects only that call. DrawImageScaled and the line methods neither read nor reset it.
    /// </summary>
    public float NextSkipIfSmallerThan = 1.0f; //how small has to be to not draw
    #endregion

    //used when measuring text, this is a brand-new one each time this is instantiated because we do get called from different threads.
    private GUIContent measurementContent = new GUIContent();

    //if this is completely on full zoom out, it is a special case
    //to make sure that effects are drawn ok etc. Imperfect system, but
    //we don't have time to better.
    public bool IsFarZoom = false;

    /// <summary>
    /// On the three Windows runtime platforms every sprite and line position is moved half a pixel
    /// right and up. On any other platform the offset stays 0.
    /// </summary>
    public UnityRenderer()
    {
        switch (Application.platform)
        {
            //I'm not sure why these are the ones based on trial-and-error,
            //but these seem to be the platforms where the drawing is normally misaligned
            case RuntimePlatform.WindowsPlayer:
            case RuntimePlatform.WindowsWebPlayer:
            case RuntimePlatform.WindowsEditor:
            {
                platformPixelOffset = 0.5f;
            } break;
        }
    }



    /// <summary>
    /// Copies the current screen height and far-zoom state from Game.Instance. These cached values
    /// change nowhere else, so drawing after a resize or zoom change without calling this uses the
    /// old values.
    /// </summary>
    public void Reset()
    {
        ActualHeight = Game.Instance.ActualHeight;
        IsFarZoom = Game.Instance.GetIsFarZoom();
    }
    /// <summary>
    /// Wraps the raw texture in a new GameImage on every call and draws it with default colour,
    /// shader, rotation and UV settings.
    /// </summary>
    public bool DrawImage(Texture2D Texture, int X, int Y, DrawFrom DrawFrom, DrawLayer Layer)
    {
        return DrawImage(new GameImage(Texture), X, Y, DrawFrom, Layer);
    }
    /// <summary>
    /// The float coordinates are truncated toward zero by the int cast, so 10.9 becomes 10 and -0.5
    /// becomes 0.
    /// </summary>
    public bool DrawImage(IGameImage Img, float X, float Y, DrawFrom DrawFrom, DrawLayer Layer)
    {
        return DrawImage(Img, (int)X, (int)Y, Color.white, ShaderType.Normal, 0.0f, false, false, 0.0f, 0.0f, 0.0f, 0.0f, false, UVUseType.None, DrawFrom, Layer);
    }
    public bool DrawImage(IGameImage Img, int X, int Y, ShaderType ShaderType, float RotationDegrees, DrawFrom DrawFrom, DrawLayer Layer)
    {
        return DrawImage(Img, X, Y, Color.white, ShaderType, RotationDegrees, false, false, 0.0f, 0.0f, 0.0f, 0.0f, false, UVUseType.None, DrawFrom, Layer);
    }
    public bool DrawImage(IGameImage Img, float X, float Y, Color DiffuseColor, ShaderType ShaderType, float RotationDegrees, DrawFrom DrawFrom, DrawLayer Layer)
    {
        return DrawImage(Img, (int)X, (int)Y, DiffuseColor, ShaderType, RotationDegrees, false, false, 0.0f, 0.0f, 0.0f, 0.0f, false, UVUseType.None, DrawFrom, Layer);
    }
    public bool DrawImage(IGameImage Img, int X, int Y, Color DiffuseColor, ShaderType ShaderType, float RotationDegrees, bool FlipX, bool FlipY, bool SkipEffectivePositioning, DrawFrom DrawFrom, DrawLayer Layer)
    {
        return DrawImage(Img, X, Y, DiffuseColor, ShaderType, RotationDegrees, FlipX, FlipY, 0.0f, 0.0f, 0.0f, 0.0f, SkipEffectivePositioning, UVUseType.None, DrawFrom, Layer);
    }
    /// <summary>
    /// Full sprite path. It returns true when the sprite was handed to a drawer or was deliberately
    /// suppressed by its shader type. It returns false when the sprite was skipped: no image, image
    /// not ready, drawing off, colour nearly transparent, too small, or off screen.
    /// </summary>
    public bool DrawImage(IGameImage Img, int X, int Y, Color DiffuseColor, ShaderType ShaderType, float RotationDegrees, bool FlipX, bool FlipY, float UVX, float UVY, float DrawWidth, float DrawHeight, bool SkipEffectivePositioning, UVUseType UVUseType, DrawFrom DrawFrom, DrawLayer Layer)
    {
        #region BasicErrorChecks
        // Each early exit also restores the one-shot size threshold, so a skipped call does not
        // leave a custom threshold behind for the next sprite.
        if (Img == null) {
          NextSkipIfSmallerThan = 1.0f;
          return false;
        }
        // An image that reports it still needs loading is skipped for this call and gets no
        // placeholder.
        if (Img.CheckIfNeedsToLoad()) {
          NextSkipIfSmallerThan = 1.0f;
          return false;
        }
        if (!ActuallyDrawImages) {
          NextSkipIfSmallerThan = 1.0f;
          return false;
        }
        #endregion

        #region CalculateShaderType
        // The shader type is resolved before any geometry work. DontDrawAtAll counts as handled
        // and returns true, so callers do not treat it as a failure.
        FinalShaderType FinalShaderType = GameImage.GetFinalShaderType(ShaderType);
        if (FinalShaderType == FinalShaderType.DontDrawAtAll)
        {
            if (Debug_DrawImage)
                ZenmevelDebugging.ZenmevelDebugLog("DrawImage:1g", Verbosity.Silent);

            NextSkipIfSmallerThan = 1.0f;
            return true;
        }
        #endregion

        #region EarlyExitIfMostLikelyOffscreen
        //switch to screencoordinates
        switch (DrawFrom)
        {
            // Game-unit input becomes screen pixels by subtracting the viewport origin. For
            // example, X 1200 with ViewportX 1000 becomes 200. Screen-unit modes are left
            // unchanged.
            case DrawFrom.UpperLeftGameUnits:
            case DrawFrom.CenterGameUnits:
            {
                X -= Game.Instance.ViewportX;
                Y -= Game.Instance.ViewportY;
            }
            break;
        }
        #endregion

        #region DiffuseColor
        if (UseDiffuseOffset)
            DiffuseColor = ColorMath.SubtractColors(DiffuseColor, DiffuseOffsets);
        // Alpha is tested after the diffuse offset is applied, so an offset can push an otherwise
        // visible sprite below the 0.01 cut-off.
        if (DiffuseColor.a <= 0.01f)
            return false;
        #endregion
        
        #region NormalizeDegreesBetween0And360
        // One wrap in each direction: 370 becomes 10 and -30 becomes 330.
        if (RotationDegrees > 360.0f)
            RotationDegrees -= 360.0f;
        if (RotationDegrees < 0.0f)
            RotationDegrees += 360.0f;
        #endregion

        Vector3 Scale = Vector3.zero;
        float renderScale = 1.0f;
        #region RenderScale
        if ( UseRenderScale )
        {
            renderScale = RenderScale;
            // With the multiplier on, RenderScale 0.6 and multiplier 0.5 give an effective scale
            // of 0.8 instead of 0.6.
            if (UseRenderScaleMultiplier)
                renderScale = 1 - ((1 - renderScale) * RenderScaleMMultiplier);

            // Scaling happens after the viewport subtraction, so screen positions shrink toward
            // the top-left corner and are rounded to whole pixels. For example, X 333 at scale 0.6
            // gives RoundToInt(199.8) = 200.
            X = Mathf.RoundToInt(X * renderScale);
            Y = Mathf.RoundToInt(Y * renderScale);

            // The drawer gets the scale separately from the half sizes below. Z stays 1 so depth
            // is not scaled.
            Scale = new Vector3(renderScale, renderScale, 1.0f );
        }
        else
        {
            Scale = new Vector3( 1.0f, 1.0f, 1.0f );
        }
        #endregion

        #region HalfWidthHeight
        // Half sizes are scaled too, so the size threshold, the culling and the centring below all
        // work with the on-screen size rather than the texture size.
        float HalfHeight = Img.SpriteHalfHeight;
        float HalfWidth = Img.SpriteHalfWidth;
        if ( UseRenderScale )
        {
            HalfHeight *= renderScale;
            HalfWidth *= renderScale;
        }
        #endregion

        #region SkipTooSmall
        //many like nebula textures need one pixel under a certain size. if we know they are too small, just skip.
        if (HalfHeight < NextSkipIfSmallerThan || HalfWidth < NextSkipIfSmallerThan)
        {
            // Reached when either scaled half size is under the threshold. With the default of 1,
            // anything under 2 pixels in either direction is dropped. For example, a 10x10 sprite
            // at render scale 0.15 has half sizes of 0.75 and is skipped.
            NextSkipIfSmallerThan = 1.0f;
            return false;
        }
        #endregion

        #region UVUseType
        //if it's a tiled extended draw, use provided height, not image height
        if (UVUseType == UVUseType.ExtendedTiled) {
            // Tiled extended draws take their height from DrawHeight rather than the sprite. The
            // width still comes from the sprite, and the size threshold above was already tested
            // on the sprite height.
            HalfHeight = DrawHeight / 2;
            if (UseRenderScale)
                HalfHeight *= renderScale;
        }
        #endregion

        #region EarlyExitIfCompletelyOffscreen
        // Culling works on the top-left corner of the unrotated box in top-down screen pixels.
        float screenX = 0.0f;
        float screenY = 0.0f;
        switch (DrawFrom)
        {
          case DrawFrom.CenterScreen:
          case DrawFrom.CenterGameUnits:
              // The centre modes treat X and Y as the sprite centre, so half sizes are subtracted
              // to reach the top-left corner.
              screenX = X - HalfWidth;
              screenY = Y - HalfHeight;
            break;
          default:
              screenX = X;
              screenY = Y;
            break;
        }
        // Skips the sprite when its box ends left of or above the screen, or starts past the right
        // or bottom edge. For example, a top-left x of -50 with half width 20 gives -50 + 40 = -10
        // < 0, so it is culled. Rotation is not considered, so a rotated sprite is tested with its
        // unrotated box.
        if (screenX + HalfWidth + HalfWidth < 0
          || screenY + HalfHeight + HalfHeight < 0
          || screenX > Game.Instance.ActualWidth
          || screenY > Game.Instance.ActualHeight)
        {
          //note that we may be jumping the gun and checking offscreenness on this too early and that'd we actually do better to do this on the depthsorted pass. but the performance is good enough.

          NextSkipIfSmallerThan = 1.0f;
          return false;
        }
        #endregion

        #region PositionAndRotation
        Vector3 ThisPosition;
        switch (DrawFrom)
        {
            case DrawFrom.CenterScreen:
            case DrawFrom.CenterGameUnits:
            {
                // The position is the sprite's lower-left corner in bottom-up space. With
                // ActualHeight 768, a centre Y of 100 and HalfHeight 16, the bottom edge is at
                // top-down 116, giving 768 - 100 - 16 = 652.
                ThisPosition = new Vector3((float)X - HalfWidth, (float)ActualHeight - (float)Y - HalfHeight, 1.0f );
            }
            break;
            default:
            {
                // For the top-left modes, Y is the top edge, so the full height is subtracted to
                // reach the bottom edge in bottom-up space.
                ThisPosition = new Vector3((float)X, (float)ActualHeight - (float)Y - (HalfHeight + HalfHeight), 1.0f);
            }
            break;
        }

        // Applied after culling and before rotation, so the pivot computed below includes the
        // half-pixel shift.
        ThisPosition.x += platformPixelOffset;
        ThisPosition.y += platformPixelOffset;

        #region DrawLayer
        // The layer decides below whether it draws as one series or hands out a pooled drawer per
        // sprite.
        DrawLayerData LayerData = DelayedRenderer.GetDrawLayer(Layer);
        #endregion

        Quaternion Rotation = Quaternion.identity;
        // Only positive angles rotate, so 0 keeps the identity rotation. The angle is negated
        // because a positive angle about +z turns counter-clockwise in the bottom-up frame, so the
        // negation makes positive degrees turn clockwise on screen. The pivot is the lower-left
        // corner plus the half sizes, which is the sprite centre, so the corner swings around the
        // centre.
        if (RotationDegrees > 0.0f)
        {
            RotationDegrees = -RotationDegrees;
            Rotation = this.RotateAround(new Vector3(ThisPosition.x + HalfWidth, ThisPosition.y + HalfHeight, ThisPosition.z),
                ref ThisPosition, new Vector3(0.0f, 0.0f, 1.0f), ref RotationDegrees); //'rotate' the object
        }
        #endregion

        #region SpriteDrawerRetrieval
        // For a series layer, the layer itself receives the sprite. Otherwise a free pooled drawer
        // is taken from the layer for this single sprite.
        ISpriteDrawer sprite = LayerData;
        if (!LayerData.BySeries)
            sprite = LayerData.GetNextFreeDelayedRenderer();
        #endregion 

        #region SelectWhichTypeOfDrawCall
        // None sends only the transform. Basic adds the flip flags. The two extended modes also
        // pass the draw size and UV offsets, and differ only in passing TileType.XY for tiled and
        // TileType.None for stretched.
        switch (UVUseType)
        {
            case UVUseType.None:
                {
                    sprite.SetUVUseTypeNone(Img.ID, Img, FinalShaderType, ThisPosition, Rotation, Scale, DiffuseColor, NextHueShift);
                }
                break;
            case UVUseType.Basic:
                {
                    sprite.SetUVUseTypeBasic(Img.ID, Img, FinalShaderType, ThisPosition, Rotation, Scale, DiffuseColor, FlipX, FlipY, null, NextHueShift);
                }
                break;
            case UVUseType.ExtendedTiled:
                {
                    sprite.SetUVUseTypeExtended(Img.ID, Img, FinalShaderType, ThisPosition, Rotation, Scale, DiffuseColor, FlipX, FlipY, null, DrawWidth, DrawHeight, UVX, UVY, NextHueShift, TileType.XY);
                }
                break;
            case UVUseType.ExtendedStretched:
                {
                    sprite.SetUVUseTypeExtended(Img.ID, Img, FinalShaderType, ThisPosition, Rotation, Scale, DiffuseColor, FlipX, FlipY, null, DrawWidth, DrawHeight, UVX, UVY, NextHueShift, TileType.None);
                }
                break;
        }
        #endregion

        // The threshold is restored after a successful hand-off too, so it never carries over to
        // the next call.
        NextSkipIfSmallerThan = 1.0f;
        return true;
    }

    //I pulled this routine out
    //of memory from my Unity 2 days. It works so far
    //so not editing it. :)
    private Quaternion RotateAround(Vector3 point, 
        ref Vector3 position, Vector3 axis, ref float angle )
    {
        // Rotates position about point by angle degrees around axis, writes the moved position
        // back through the ref, and returns the rotation for the drawer. For example, point
        // (10,10), position (0,0) and angle -90 about z give v = (-10,-10), which rotates to
        // (-10,10), so the position becomes (0,20). The angle is passed by ref but never changed.
        Quaternion q = Quaternion.AngleAxis(angle, axis);
        Vector3 v = position - point;
        v = q * v;
        position =  point + v;
        return q;
    }

    /// <summary>
    /// Forwards with SkipEffectivePositioning set to false.
    /// </summary>
    public bool DrawImageScaled(IGameImage Img, float X, float Y, Color DiffuseColor, ShaderType ShaderType, float Rotation, float Scale, DrawFrom DrawFrom, DrawLayer Layer)
    {
        return DrawImageScaled(Img, X, Y, DiffuseColor, ShaderType, Rotation, Scale, false, DrawFrom, Layer);
    }
    /// <summary>
    /// Same order of steps as DrawImage, but a per-call uniform Scale multiplies both the half
    /// sizes and the drawer scale. There are no UV modes, no size threshold and no render-scale
    /// multiplier, and the one-shot threshold is never reset here.
    /// </summary>
    public bool DrawImageScaled(IGameImage Img, float X, float Y, Color DiffuseColor, ShaderType ShaderType, float RotationDegrees, float Scale, bool SkipEffectivePositioning, DrawFrom DrawFrom, DrawLayer Layer)
    {
        #region BasicErrorChecks
        if (ChatPopup.Instance.ShouldBeDrawnNextGUIFrame) { }
        if (Img == null)
            return false;
        if (Img.CheckIfNeedsToLoad())
            return false;
        if (!ActuallyDrawImages)
            return false;
        #endregion

        #region CalculateShaderType
        FinalShaderType FinalShaderType = GameImage.GetFinalShaderType(ShaderType);
        if ( FinalShaderType == FinalShaderType.DontDrawAtAll )
        {
            if (Debug_DrawImage)
                ZenmevelDebugging.ZenmevelDebugLog("DrawImage:1g", Verbosity.Silent);
            // Suppression by shader type returns true here as well, matching DrawImage.
            return true; //yes, say we drew it
        }
        #endregion
        
        #region EarlyExitIfMostLikelyOffscreen
        //switch to screencoordinates
        switch (DrawFrom)
        {
            case DrawFrom.UpperLeftGameUnits:
            case DrawFrom.CenterGameUnits:
            {
                // X and Y are floats here, so game-unit positions keep their fractions until the
                // render-scale rounding below.
                X -= Game.Instance.ViewportX;
                Y -= Game.Instance.ViewportY;
            }
            break;
        }
        #endregion
        
        #region DiffuseColor
        if (UseDiffuseOffset)
            DiffuseColor = ColorMath.SubtractColors(DiffuseColor, DiffuseOffsets);
        // Same 0.01 alpha cut-off as DrawImage, applied after the diffuse offset.
        if (DiffuseColor.a <= 0.01f)
            return false;
        #endregion

        #region NormalizeDegreesBetween0And360
        if (RotationDegrees > 360.0f)
            RotationDegrees -= 360.0f;
        if (RotationDegrees < 0.0f)
            RotationDegrees += 360.0f;
        #endregion

        #region HalfWidthHeight
        // For example, a 32x32 sprite (half size 16) at Scale 1.5 with RenderScale 0.5 gets half
        // sizes of 16 * 1.5 * 0.5 = 12 and a drawer scale of 0.75.
        float HalfWidth = Img.SpriteHalfWidth * Scale;
        float HalfHeight = Img.SpriteHalfHeight * Scale;

        Vector3 Scale2;
        if ( UseRenderScale )
        {
            HalfWidth *= RenderScale;
            HalfHeight *= RenderScale;
            // The rounded result goes back into a float, so with render scaling on the position
            // still lands on whole pixels.
            X = Mathf.RoundToInt(X * RenderScale);
            Y = Mathf.RoundToInt(Y * RenderScale);

            Scale2 = new Vector3(RenderScale * Scale, RenderScale * Scale, 1.0f);
        }
        else
        {
            Scale2 = new Vector3( Scale, Scale, 1.0f );
        }
        #endregion

        #region EarlyExitIfCompletelyOffscreen
        float screenX = 0.0f;
        float screenY = 0.0f;
        switch (DrawFrom)
        {
          case DrawFrom.CenterScreen:
          case DrawFrom.CenterGameUnits:
              screenX = X - HalfWidth;
              screenY = Y - HalfHeight;
            break;
          default:
              screenX = X;
              screenY = Y;
            break;
        }
        // Same unrotated-box cull as DrawImage, using the half sizes that already include both
        // scales.
        if (screenX + HalfWidth + HalfWidth < 0
          || screenY + HalfHeight + HalfHeight < 0
          || screenX > Game.Instance.ActualWidth
          || screenY > Game.Instance.ActualHeight)
        {
          //note that we may be jumping the gun and checking offscreenness on this too early and that'd we actually do better to do this on the depthsorted pass. but the performance is good enough.

          return false;
        }
        #endregion

        #region PositionAndRotation
        Vector3 ThisPosition;
        switch (DrawFrom)
        {
            case DrawFrom.CenterScreen:
            case DrawFrom.CenterGameUnits:
            {
                // Same lower-left, bottom-up corner as DrawImage, and likewise the pivot of the
                // rotation below.
                ThisPosition = new Vector3((float)X - HalfWidth, (float)ActualHeight - (float)Y - HalfHeight, 1.0f);
            }
            break;
            default:
            {
                ThisPosition = new Vector3((float)X, (float)ActualHeight - (float)Y - (HalfHeight + HalfHeight), 1.0f);
            }
            break;
        }

        ThisPosition.x += platformPixelOffset;
        ThisPosition.y += platformPixelOffset;

        Quaternion Rotation = Quaternion.identity;
        if (RotationDegrees > 0.0f)
        {
            RotationDegrees = -RotationDegrees;
            Rotation = this.RotateAround(new Vector3(ThisPosition.x + HalfWidth, ThisPosition.y + HalfHeight, ThisPosition.z),
                ref ThisPosition, new Vector3(0.0f, 0.0f, 1.0f), ref RotationDegrees); //'rotate' the object
        }
        #endregion

        #region DrawLayer
        DrawLayerData LayerData = DelayedRenderer.GetDrawLayer(Layer);
        #endregion

        #region SpriteDrawerRetrieval
        ISpriteDrawer sprite = LayerData;
        if (!LayerData.BySeries)
            sprite = LayerData.GetNextFreeDelayedRenderer();
        #endregion 

        #region ActualRenderCalls
        // Always uses the plain UV call, with the combined Scale and RenderScale vector.
        sprite.SetUVUseTypeNone(Img.ID, Img, FinalShaderType, ThisPosition, Rotation, Scale2, DiffuseColor, NextHueShift);
        #endregion

        return true;
    }

    //note : instead of willy-nilly drawing of random GUI text around
    //we really want to batch the GUI calls together and fire off all of the text
    //labels at once. Actually that doesn't matter at all, and has absolutely zero
    //performance benefits even.  It's doing bookkeeping that causes any issues,
    //and the actual text drawing is mostly unaffected by how often you switch to it.

    public int DrawGUIText(string Text, int X, int Y, float Width, float Height, Color C, FontType Type)
    {
        // Draws immediately with GUI.Label and always returns 0. The label rectangle is one pixel
        // larger than Width and Height in each direction.
        if (!Game.IsLastOnGUICallBeforeActualRepaint) return 0; //ignore all non-last calls, only draw on the last one, because it actually redraws "the last frame" while in the middle of a frame. It's weird
        #region DiffuseColor
            if (UseDiffuseOffset)
                C = ColorMath.SubtractColors(C, DiffuseOffsets);
        #endregion

        #region TextStyle
        GUIStyle TextStyle = GetGUIStyle(Type);
        #endregion
        // The style comes back as the shared instance from MainCameraLogic, so this colour stays
        // on that style for later users until it is set again.
        TextStyle.normal.textColor = C;
        GUI.Label(new Rect((float)X, (float)Y, Width + 1, Height + 1), Text, TextStyle);
        
        return 0;
    }
    public int DrawGUITextWithBox(string Text, int X, int Y, int MaxWidth, Color C, FontType Type, int GUIStyleIndex)
    {
        // Always returns 0. It measures the text wrapped at MaxWidth, draws a box from the current
        // skin's custom style at GUIStyleIndex, and then draws the label over it.
        if (!Game.IsLastOnGUICallBeforeActualRepaint) return 0; //ignore all non-last calls, only draw on the last one, because it actually redraws "the last frame" while in the middle of a frame. It's weird
        #region DiffuseColor
        if (UseDiffuseOffset)
            C = ColorMath.SubtractColors(C, DiffuseOffsets);
        #endregion

        #region TextStyle
        ZenmevelSize Size = MeasureGUIText(Text, MaxWidth, Type);
        
        // The box is padded 4 pixels left and right and 2 pixels above. Text measuring 100x20 at
        // (50,30) gets a box of (46,28,108,22) and a label of (50,30,101,21).
        GUI.Box(new Rect((float)(X - 4), (float)(Y - 2), (float)(Size.Width + 8), (float)(Size.Height + 2)), "", MainCameraLogic.Instance.CurrentSkin.customStyles[GUIStyleIndex]);
        GUIStyle TextStyle = GetGUIStyle(Type);
        #endregion
        TextStyle.normal.textColor = C;
        GUI.Label(new Rect((float)X, (float)Y, (float)(Size.Width + 1), (float)( Size.Height + 1)), Text, TextStyle);
        return 0;
    }

    /// <summary>
    /// Draws at the texture's native pixel size with its top-left corner at X,Y. The diffuse offset
    /// is not applied.
    /// </summary>
    public void DrawGUIImage(GameImage Image, float X, float Y)
    {
        if (!Game.IsLastOnGUICallBeforeActualRepaint) return;
        if (Image == null)
            return;
        // A missing texture queues a load unless an earlier load failed, and nothing is drawn this
        // frame. A later call draws it once the texture exists.
        if ( Image.Texture == null )
        {
            if ( !Image.FailedToLoad )
                Image.QueueForLoading();
            return;
        }
        if (!ActuallyDrawImages)
            return; //skip all drawn scenery items if we're not drawing them

        if (Image.Texture.width <= 0
            || Image.Texture.height <= 0 )
            return;

        GUI.DrawTexture(new Rect(X, Y, Image.Texture.width, Image.Texture.height), Image.Texture);
    }
    /// <summary>
    /// Stretches the texture to R. A zero or negative rectangle size draws nothing.
    /// </summary>
    public void DrawGUIImage(GameImage Image, Rect R)
    {
        if (!Game.IsLastOnGUICallBeforeActualRepaint) return;
        if (Image == null)
            return;
        if (Image.Texture == null)
        {
            if (!Image.FailedToLoad)
                Image.QueueForLoading();
            return;
        }
        if (!ActuallyDrawImages)
            return; //skip all drawn scenery items if we're not drawing them

        if (R.width <= 0
            || R.height <= 0)
            return;

        GUI.DrawTexture(R, Image.Texture);
    }

    /// <summary>
    /// Passes the scale mode and alpha-blend flag straight to GUI.DrawTexture. The same guards
    /// apply as in the other image overloads.
    /// </summary>
    public void DrawGUIImage(GameImage Image, Rect R, ScaleMode Scale, bool AlphaBlend)
    {
        if (!Game.IsLastOnGUICallBeforeActualRepaint) return;
        if (Image == null)
            return;
        if (Image.Texture == null)
        {
            if (!Image.FailedToLoad)
                Image.QueueForLoading();
            return;
        }
        if (!ActuallyDrawImages)
            return; //skip all drawn scenery items if we're not drawing them

        if (R.width <= 0
            || R.height <= 0)
            return;

        GUI.DrawTexture(R, Image.Texture, Scale, AlphaBlend);
    }

    /// <summary>
    /// Raw-texture variant with no loading step: a null texture simply draws nothing.
    /// </summary>
    public void DrawGUITexture(Texture2D Texture, float X, float Y)
    {
        if (!Game.IsLastOnGUICallBeforeActualRepaint) return;
        if (Texture == null)
            return;
        if (!ActuallyDrawImages)
            return; //skip all drawn scenery items if we're not drawing them

        if (Texture.width <= 0
            || Texture.height <= 0)
            return;

        GUI.DrawTexture(new Rect(X, Y, Texture.width, Texture.height), Texture);
    }
    /// <summary>
    /// Stretches the raw texture into R and skips empty or negative rectangles.
    /// </summary>
    public void DrawGUITexture(Texture2D Texture, Rect R)
    {
        if (!Game.IsLastOnGUICallBeforeActualRepaint) return;
        if (Texture == null)
            return;
        if (!ActuallyDrawImages)
            return; //skip all drawn scenery items if we're not drawing them

        if (R.width <= 0
            || R.height <= 0)
            return;

        GUI.DrawTexture(R, Texture);
    }

    /// <summary>
    /// Raw-texture variant that forwards the scale mode and alpha blending.
    /// </summary>
    public void DrawGUITexture(Texture2D Texture, Rect R, ScaleMode Scale, bool AlphaBlend)
    {
        if (!Game.IsLastOnGUICallBeforeActualRepaint) return;
        if (Texture == null)
            return;
        if (!ActuallyDrawImages)
            return; //skip all drawn scenery items if we're not drawing them

        if (R.width <= 0
            || R.height <= 0)
            return;

        GUI.DrawTexture(R, Texture, Scale, AlphaBlend);
    }

    /// <summary>
    /// Maps a font type to one of the styles held on MainCameraLogic.Instance and returns that same
    /// object rather than a copy. A type not listed in the switch returns null, which the measuring
    /// methods turn into a 0x0 size.
    /// </summary>
    public static GUIStyle GetGUIStyle(FontType Type)
    {
        GUIStyle TextStyle = null;
        switch (Type)
        {
            case FontType.LightNormal:
                TextStyle = MainCameraLogic.Instance.StyleLightNormal;
                break;
            case FontType.LightNormalNowrap:
                TextStyle = MainCameraLogic.Instance.StyleLightNormalNowrap;
                break;
            case FontType.LightSmall:
                TextStyle = MainCameraLogic.Instance.StyleLightSmall;
                break;
            case FontType.BlackSemiSmall:
                TextStyle = MainCameraLogic.Instance.StyleBlackSemiSmall;
                break;
            case FontType.BlackSmall:
                TextStyle = MainCameraLogic.Instance.StyleBlackSmall;
                break;
            case FontType.BlackBig:
                TextStyle = MainCameraLogic.Instance.StyleBlackBig;
                break;
            case FontType.ChatText:
                TextStyle = MainCameraLogic.Instance.StyleChatText;
                break;
            case FontType.MediumBold:
                TextStyle = MainCameraLogic.Instance.StyleMediumBold;
                break;
            case FontType.MediumInfo:
                TextStyle = MainCameraLogic.Instance.StyleMediumInfo;
                break;
            case FontType.MediumSmallerInfo:
                TextStyle = MainCameraLogic.Instance.StyleMediumSmallerInfo;
                break;
            case FontType.MediumTooltip:
                TextStyle = MainCameraLogic.Instance.StyleMediumTooltip;
                break;
            case FontType.Normal:
                TextStyle = MainCameraLogic.Instance.StyleNormal;
                break;
            case FontType.NormalSmaller:
                TextStyle = MainCameraLogic.Instance.StyleNormalSmaller;
                break;
            case FontType.SemiMiniscule:
                TextStyle = MainCameraLogic.Instance.StyleSemiMiniscule;
                break;
            case FontType.SmallBold:
                TextStyle = MainCameraLogic.Instance.StyleSmallBold;
                break;
            case FontType.SmallInfo:
                TextStyle = MainCameraLogic.Instance.StyleSmallInfo;
                break;
            case FontType.TinyBold:
                TextStyle = MainCameraLogic.Instance.StyleTinyBold;
                break;
            case FontType.IngameOverlay:
                TextStyle = MainCameraLogic.Instance.StyleIngameOverlay;
                break;
            case FontType.WinLossGiant:
                TextStyle = MainCameraLogic.Instance.StyleWinLossGiant;
                break;
            case FontType.TinyTiny:
                TextStyle = MainCameraLogic.Instance.StyleTinyTiny;
                break;
        }
        return TextStyle;
    }
    /// <summary>
    /// Measures the text on a single line with CalcSize and rounds up to whole pixels, so 87.2 x
    /// 15.1 becomes 88 x 16. A font type with no style gives 0x0.
    /// </summary>
    public ZenmevelSize MeasureGUIText(string Text, FontType Type)
    {
        GUIStyle TextStyle = GetGUIStyle(Type);

        if (TextStyle != null)
        {
            // The shared GUIContent field is reused for every measurement instead of allocating
            // one per call.
            measurementContent.text = Text;
            Vector2 Size = TextStyle.CalcSize(measurementContent);

            return ZenmevelSize.Create((int)Mathf.CeilToInt(Size.x), (int)Mathf.CeilToInt(Size.y));
        }
        return ZenmevelSize.Create(0, 0);
    }
    /// <summary>
    /// When the unwrapped width exceeds a positive MaxWidth, the width is clamped to MaxWidth and
    /// the height comes from CalcHeight at that width, so it is the wrapped height. For example,
    /// text 300 wide with MaxWidth 200 becomes 200 wide and as tall as its wrapped lines. A
    /// MaxWidth of 0 or less means no limit.
    /// </summary>
    public ZenmevelSize MeasureGUIText(string Text, int MaxWidth, FontType Type)
    {
        GUIStyle TextStyle = GetGUIStyle(Type);

        if (TextStyle != null)
        {
            measurementContent.text = Text;
            Vector2 Size = TextStyle.CalcSize(measurementContent);

            if (Size.x > MaxWidth && MaxWidth > 0)
            {
                Size.x = MaxWidth;
                Size.y = TextStyle.CalcHeight(measurementContent, MaxWidth);
            }

            return ZenmevelSize.Create((int)Mathf.CeilToInt(Size.x), (int)Mathf.CeilToInt(Size.y));
        }
        return ZenmevelSize.Create(0, 0);
    }

    /// <summary>
    /// Uses the current skin's button style and returns the unrounded size. If that style is null
    /// it returns 0x0.
    /// </summary>
    public Vector2 MeasureButtonText(string Text)
    {
        GUIStyle TextStyle = GUI.skin.button;
        Vector2 Size;
        if (TextStyle != null)
        {
            measurementContent.text = Text;
            Size = TextStyle.CalcSize(measurementContent);
            return Size;
        }
        Size.x = 0;
        Size.y = 0;
        return Size;
    }
    /// <summary>
    /// Queues text for the later GUI pass instead of drawing now. Game-unit points go through
    /// PointToCursor first. The text is culled with fixed margins of 100 pixels left and 40 above,
    /// and stored with a 10000x10000 box and style index -1.
    /// </summary>
    public void DrawDelayedGUIText(string Text, int X, int Y, Color DiffuseColor, FontType Type, DrawIn DrawIn)
    {
        if (DrawIn == DrawIn.GameUnits)
        {
            ZenmevelPoint Pt = Game.Instance.PointToCursor(X, Y);
            X = Pt.X; Y = Pt.Y;
        }

        if (X > Game.Instance.ActualWidth || Y > Game.Instance.ActualHeight || X < -100 || Y < -40)
            return; 
        DelayedGUIText Obj = DelayedGUIText.GetNextFree();
        Obj.SetTextToDisplay(Text, X, Y, 10000f, 10000f, DiffuseColor, Type, -1, false);
    }
    //Width and Height are floats rather than ints to deal with a problem
    //with situation texts being thrown all over the place
    public void DrawDelayedGUIText(string Text, int X, int Y, float Width, float Height, Color DiffuseColor, FontType Type, DrawIn DrawIn)
    {
        DrawDelayedGUIText(Text, X, Y, Width, Height, DiffuseColor, Type, DrawIn, -1);
    }
    /// <summary>
    /// The cull margins here are the given Width and Height. Text is kept while any part of that
    /// box could still reach the screen from the left or top.
    /// </summary>
    public void DrawDelayedGUIText(string Text, int X, int Y, float Width, float Height, Color DiffuseColor, FontType Type, DrawIn DrawIn, int GUIStyleIndex)
    {
        if (DrawIn == DrawIn.GameUnits)
        {
            ZenmevelPoint Pt = Game.Instance.PointToCursor(X, Y);
            X = Pt.X;
            Y = Pt.Y;
        }

        if (X > Game.Instance.ActualWidth || Y > Game.Instance.ActualHeight || X < -Width || Y < -Height)
            return; 
        DelayedGUIText Obj = DelayedGUIText.GetNextFree();
        Obj.SetTextToDisplay(Text, X, Y, Width, Height, DiffuseColor, Type, GUIStyleIndex, false);
    }
    /// <summary>
    /// Forwards with SuppressDrawingUnderMouse set to false.
    /// </summary>
    public void DrawDelayedGUITextAutosized(string Text, int X, int Y, int MaxWidth, AnchorLocation Anchor, Color DiffuseColor, FontType Type, DrawIn DrawIn, int GUIStyleIndex = -1)
    {
        DrawDelayedGUITextAutosized(Text, X, Y, MaxWidth, Anchor, DiffuseColor, Type, DrawIn, GUIStyleIndex, false);
    }
    /// <summary>
    /// Measures the text wrapped at MaxWidth, then moves the point so the text box sits on the
    /// chosen side of it. The measured size is used both for culling and as the stored box.
    /// </summary>
    public void DrawDelayedGUITextAutosized(string Text, int X, int Y, int MaxWidth, AnchorLocation Anchor, Color DiffuseColor, FontType Type, DrawIn DrawIn, int GUIStyleIndex, bool SuppressDrawingUnderMouse)
    {
        if (DrawIn == DrawIn.GameUnits)
        {
            ZenmevelPoint Pt = Game.Instance.PointToCursor(X, Y);
            X = Pt.X;
            Y = Pt.Y;
        }

        ZenmevelSize Size = MeasureGUIText(Text, MaxWidth, Type);

        // Up anchors place the text fully above the point. Centre, Left and Right centre it
        // vertically. The Down anchors leave Y as the top edge. For example, text 30 high with a
        // Centre anchor at Y 300 moves to 285.
        switch ( Anchor )
        {
            case AnchorLocation.Up:
            case AnchorLocation.UpLeft:
            case AnchorLocation.UpRight:
                {
                    Y -= Size.Height;
                }
                break;
            case AnchorLocation.Center:
            case AnchorLocation.Left:
            case AnchorLocation.Right:
                {
                    Y -= Size.Height / 2;
                }
                break;
        }
        // Centre, Up and Down centre the text horizontally. The Right anchors end the text at the
        // point. The Left anchors start it there. Halving is integer division, so a width of 121
        // moves X by 60.
        switch (Anchor)
        {
            case AnchorLocation.Center:
            case AnchorLocation.Up:
            case AnchorLocation.Down:
                {
                    X -= Size.Width / 2;
                }
                break;
            case AnchorLocation.Right:
            case AnchorLocation.UpRight:
            case AnchorLocation.DownRight:
                {
                    X -= Size.Width;
                }
                break;
        }

        // Culling uses the measured size as the margin, so partly visible text at the left or top
        // edge is still queued.
        if (X > Game.Instance.ActualWidth || Y > Game.Instance.ActualHeight || X < -Size.Width || Y < -Size.Height)
            return; 
        DelayedGUIText Obj = DelayedGUIText.GetNextFree();
        Obj.SetTextToDisplay(Text, X, Y, Size.Width, Size.Height, DiffuseColor, Type, GUIStyleIndex, SuppressDrawingUnderMouse);
    }

    /// <summary>
    /// Static, so every renderer shares one lazily fetched "Line" image with repeat wrapping.
    /// </summary>
    public static IGameImage lineImage = null;

    public bool DrawLineAngled(float P1X, float P1Y, float P2X, float P2Y, float FullThickness, Color DiffuseColor, DrawIn DrawIn, DrawLayer Layer)
    {
        return DrawLineAngled(P1X, P1Y, P2X, P2Y, FullThickness, DiffuseColor, ShaderType.Normal, null, 0.0f, 0.0f, UVUseType.None, DrawIn, false, Layer);
    }
    public bool DrawLineAngled(float P1X, float P1Y, float P2X, float P2Y, float FullThickness, Color DiffuseColor, ShaderType ShaderType, GameImage OverridingImage, DrawIn DrawIn, DrawLayer Layer)
    {
        return DrawLineAngled(P1X, P1Y, P2X, P2Y, FullThickness, DiffuseColor, ShaderType, OverridingImage, 0.0f, 0.0f, UVUseType.None, DrawIn, false, Layer);
    }
    /// <summary>
    /// Draws a rotated line quad from P1 to P2. It returns true when the line was handed to a
    /// drawer or suppressed by its shader type. It returns false when there is no image, the image
    /// is not ready, drawing is off, the line is thinner than half a pixel, or it is shorter than 5
    /// pixels.
    /// </summary>
    public bool DrawLineAngled(float P1X, float P1Y, float P2X, float P2Y, float FullThickness, Color DiffuseColor, ShaderType ShaderType, IGameImage OverridingImage, float UVX, float UVY, UVUseType UVUseType, DrawIn DrawIn, bool DisallowPointFlipping, DrawLayer Layer)
    {
        IGameImage Img;
        // An overriding image replaces the shared line image for this call only. The shared image
        // is fetched on first use and then kept.
        if (OverridingImage != null)
            Img = OverridingImage;
        else
        {
            if (lineImage == null)
                lineImage = Game.Instance.GetGameImage("Line", TextureWrapMode.Repeat);

            Img = lineImage;
        }

        if (Img == null)
            return false;
        if (Img.CheckIfNeedsToLoad())
            return false;
        if (!ActuallyDrawImages)
            return false;
        
        FinalShaderType FinalShaderType = GameImage.GetFinalShaderType(ShaderType);
        
        //switch to screencoordinates
        if (DrawIn == DrawIn.GameUnits)
        {
            P1X -= Game.Instance.ViewportX;
            P1Y -= Game.Instance.ViewportY;
            P2X -= Game.Instance.ViewportX;
            P2Y -= Game.Instance.ViewportY;
        }
        // Endpoints and thickness scale about the screen's top-left corner and are not rounded,
        // unlike DrawImage. For example, an endpoint at 400 with RenderScale 0.5 becomes 200, and
        // a thickness of 4 becomes 2.
        if (UseRenderScale)
        {
            FullThickness *= RenderScale;
            P1X *= RenderScale;
            P1Y *= RenderScale;
            P2X *= RenderScale;
            P2Y *= RenderScale;
        }
        else if (DrawIn == DrawIn.GameUnits)
        {
            P1X *= RenderScale;
            P1Y *= RenderScale;
            P2X *= RenderScale;
            P2Y *= RenderScale;
        }

        // Tested after scaling, so a thick line can still drop out at a small render scale.
        if (FullThickness < 0.5)
            return false;

        #region DiffuseColor
        if (UseDiffuseOffset)
            DiffuseColor = ColorMath.SubtractColors(DiffuseColor, DiffuseOffsets);
        #endregion



        //This next part is about rotating the lines by adding half thickness to X and Y ends
        //to do this we remove the "head" of a line normally, this is a bit of handling for
        //a point that is in the upper left corner of the viewport - that was giving really wrong angles
        if (!DisallowPointFlipping)
        {
            #region FlipPoints
            // Swaps the ends once if P1 is left of or above P2 on either axis. For example, P1
            // (0,10) and P2 (10,0) become P1 (10,0) and P2 (0,10). The segment covered stays the
            // same and only its direction changes.
            if (P1X < P2X || P1Y < P2Y)
            {
                float Flip;
                Flip = P2X;
                P2X = P1X;
                P1X = Flip;

                Flip = P2Y;
                P2Y = P1Y;
                P1Y = Flip;
            }
            #endregion
        }

        #region TransposeByHalfForLinesToDrawCentered
        // Length is measured after scaling and swapping. Lines shorter than 5 pixels are dropped.
        float Distance = (float)Mat.DistanceBetweenPointsD(P1X, P1Y, P2X, P2Y);
        if (Distance < 5)
            return false; // too close!
        float HalfFullThickness = FullThickness / 2f;

        
        #region FormulaBasedFlipping
        // Builds an offset of half the thickness along the line's normal (-dy, dx) / length. For
        // example, P1 (30,40) and P2 (0,0) with half thickness 2 give offset (1.6,-1.2). A
        // vertical line uses (half,0) and a horizontal one uses (0,half). Both ends move by the
        // same amount, so length and angle are unchanged.
        float xDelta = P2X - P1X;
        float yDelta = P2Y - P1Y;
        float xOffset;
        float yOffset;
        if ( xDelta == 0.0f )
        {
          xOffset = HalfFullThickness;
          yOffset = 0.0f;
        }
        else if ( yDelta == 0.0f )
        {
          xOffset = 0.0f;
          yOffset = HalfFullThickness;
        }
        else //normal case
        {
          //instead of using our other rather limited and weird formula for vertical/horizontal chains, we're using the actual normals to calculate the HalfFullThickness spike
          float opu = -( yDelta / Distance );
          float add = xDelta / Distance;
          xOffset = HalfFullThickness * opu;
          yOffset = HalfFullThickness * add;
        }
        #endregion

        P1X += xOffset;
        P1Y += yOffset;

        P2X += xOffset;
        P2Y += yOffset;
        #endregion

        #region CalculateFlipping180Degrees
        // The angle in degrees is taken from the shifted points and drives the rotation below.
        float Angle = (float)Mat.AngleBetweenPointsDegreesDouble(P1X, P1Y, P2X, P2Y);
        #endregion

        #region EarlyExitNotDrawingOnProperShader
        // The shader check comes after all the geometry work. Suppression still reports true.
        if ( FinalShaderType == FinalShaderType.DontDrawAtAll )
        {
            if (Debug_DrawImage)
                ZenmevelDebugging.ZenmevelDebugLog("DrawImage:1g", Verbosity.Silent);
            return true; //yes, we handled this, no need to draw regular lines if we don't know what's going on
        }
        #endregion

        #region PositionAndRotation
        // The lower-left anchor is P1 flipped into bottom-up space with the platform offset added.
        Vector3 ThisPosition = new Vector3(P1X, ActualHeight - P1Y, 1f);
        ThisPosition.x += platformPixelOffset;
        ThisPosition.y += platformPixelOffset;

        Quaternion Rotation = Quaternion.identity;
        Angle = -Angle;
        // The pivot equals the position, so the position does not move. The call only produces the
        // rotation quaternion, with the angle negated so it turns clockwise on screen.
        Rotation = this.RotateAround(new Vector3(ThisPosition.x, ThisPosition.y, ThisPosition.z),
            ref ThisPosition, new Vector3(0.0f, 0.0f, 1.0f), ref Angle); //'rotate' the object

        #region DrawLayer
        DrawLayerData LayerData = DelayedRenderer.GetDrawLayer(Layer);
        #endregion

        #region SpriteDrawerRetrieval
        ISpriteDrawer sprite = LayerData;
        if (!LayerData.BySeries)
            sprite = LayerData.GetNextFreeDelayedRenderer();
        #endregion 

        #region SelectWhichTypeOfDrawCall
        // None stretches the sprite to the line: length 200 with a 4x4 line sprite and thickness 2
        // gives scale (50,0.5). Tiled keeps an x scale of 1 and passes the length as draw width,
        // so the texture repeats along the line. Stretched scales both axes and passes the
        // sprite's own size.
        switch (UVUseType)
        {
            case UVUseType.None:
                {
                    float The_scaleX = Distance / Img.SpriteWidth;
                    float The_scaleY = FullThickness / Img.SpriteHeight;
                    sprite.SetUVUseTypeNone(Img.ID, Img, FinalShaderType, ThisPosition, Rotation, new Vector3(The_scaleX, The_scaleY, 1.0f), DiffuseColor, NextHueShift);
                }
                break;
            case UVUseType.ExtendedTiled:
                {
                    float The_scaleY = FullThickness / Img.SpriteHeight;
                    sprite.SetUVUseTypeExtended(Img.ID, Img, FinalShaderType, ThisPosition, Rotation, new Vector3(1.0f, The_scaleY, 1.0f), DiffuseColor, false, false, null, Distance, Img.SpriteHeight, UVX, UVY, NextHueShift, TileType.XY);
                }
                break;
            case UVUseType.ExtendedStretched:
                {
                    float The_scaleX = Distance / Img.SpriteWidth;
                    float The_scaleY = FullThickness / Img.SpriteHeight;
                    sprite.SetUVUseTypeExtended(Img.ID, Img, FinalShaderType, ThisPosition, Rotation, new Vector3(The_scaleX, The_scaleY, 1.0f), DiffuseColor, false, false, null, Img.SpriteWidth, Img.SpriteHeight, UVX, UVY, NextHueShift, TileType.XY);
                }
                break;
        }
        #endregion
        #endregion

        return true;
    }

    public bool DrawLineHorizontal(int X1, int X2, int Y, float HalfThickness, Color DiffuseColor, DrawIn DrawIn, DrawLayer Layer)
    {
        return DrawLineHorizontal(X1, X2, Y, HalfThickness, DiffuseColor, ShaderType.Normal, DrawIn, Layer);
    }
    /// <summary>
    /// Draws an unrotated horizontal line from X1 to X2 at centre height Y. Culling uses
    /// Game.Instance.ViewportWidth and ViewportHeight, and the test assumes X1 is the left end.
    /// </summary>
    public bool DrawLineHorizontal(int X1, int X2, int Y, float HalfThickness, Color DiffuseColor, ShaderType ShaderType, DrawIn DrawIn, DrawLayer Layer)
    {
        if (lineImage == null)
            lineImage = Game.Instance.GetGameImage("Line", TextureWrapMode.Repeat);

        IGameImage Img = lineImage;
        
        if (Img == null)
            return false;
        if (Img.CheckIfNeedsToLoad())
            return false;
        if (!ActuallyDrawImages)
            return false;

        //switch to screencoordinates
        if (DrawIn == DrawIn.GameUnits)
        {
            X1 -= Game.Instance.ViewportX;
            X2 -= Game.Instance.ViewportX;
            Y -= Game.Instance.ViewportY;
        }         
        // Unlike DrawImage, the half thickness is scaled but left unrounded, while the coordinates
        // are rounded to whole pixels.
        if (UseRenderScale)
        {    
            HalfThickness *= RenderScale;
            X1 = Mathf.RoundToInt(X1 * RenderScale);
            X2 = Mathf.RoundToInt(X2 * RenderScale);
            Y = Mathf.RoundToInt(Y * RenderScale);
        }
        else if (DrawIn == DrawIn.GameUnits)
        {
            X1 = Mathf.RoundToInt(X1 * RenderScale);
            X2 = Mathf.RoundToInt(X2 * RenderScale);
            Y = Mathf.RoundToInt(Y * RenderScale);
        }

        // Drops the line when it ends left of the screen, lies fully above it, starts past the
        // right edge, or lies fully below it.
        if (X2 < 0
          || Y + HalfThickness < 0
          || X1 > Game.Instance.ViewportWidth
          || Y - HalfThickness > Game.Instance.ViewportHeight)
        {
            return false; //culling, don't show
        }

        FinalShaderType FinalShaderType = GameImage.GetFinalShaderType(ShaderType);
        #region DiffuseColor
        if (UseDiffuseOffset)
            DiffuseColor = ColorMath.SubtractColors(DiffuseColor, DiffuseOffsets);
        #endregion

        // The lower-left corner is in bottom-up space: with ActualHeight 768, Y 100 and half
        // thickness 2, the y value is 768 - 100 - 2 = 666.
        Vector3 ThisPosition = new Vector3((float)X1, (float)ActualHeight - (float)Y - HalfThickness, 1f );
        ThisPosition.x += platformPixelOffset;
        ThisPosition.y += platformPixelOffset;

        // The shader check comes after the position is built and reports true when the line is
        // suppressed.
        if ( FinalShaderType == FinalShaderType.DontDrawAtAll )
        {
                if (Debug_DrawImage)
                    ZenmevelDebugging.ZenmevelDebugLog("DrawImage:1g", Verbosity.Silent);
            return true; //yes, we handled this, no need to draw
        }

        #region DrawLayer
        DrawLayerData LayerData = DelayedRenderer.GetDrawLayer(Layer);
        #endregion 

        #region SpriteDrawerRetrieval
        ISpriteDrawer sprite = LayerData;
        if (!LayerData.BySeries)
            sprite = LayerData.GetNextFreeDelayedRenderer();
        #endregion 

        // The x scale is half the length by an arithmetic shift: X1 10 and X2 111 give 101 >> 1 =
        // 50. A negative difference rounds toward negative infinity, so -101 >> 1 gives -51.
        sprite.SetUVUseTypeNone(Img.ID, Img, FinalShaderType, 
                ThisPosition, Quaternion.identity, 
                new Vector3((float)((X2 - X1) >> 1), HalfThickness, 1f), 
                DiffuseColor, NextHueShift);

        return true;
    }

    public bool DrawLineVertical(int X, int Y1, int Y2, float HalfThickness, Color DiffuseColor, DrawIn DrawIn, DrawLayer Layer)
    {
        return DrawLineVertical(X, Y1, Y2, HalfThickness, DiffuseColor, ShaderType.Normal, DrawIn, Layer);
    }
    /// <summary>
    /// Draws an unrotated vertical line at X from Y1 to Y2, with Y1 treated as the top end for
    /// culling.
    /// </summary>
    public bool DrawLineVertical(int X, int Y1, int Y2, float HalfThickness, Color DiffuseColor, ShaderType ShaderType, DrawIn DrawIn, DrawLayer Layer)
    {
        if (lineImage == null)
            lineImage = Game.Instance.GetGameImage("Line", TextureWrapMode.Repeat);

        IGameImage Img = lineImage;
        
        if (Img == null)
            return false;
        if (Img.CheckIfNeedsToLoad())
            return false;
        if (!ActuallyDrawImages)
            return false;

        //switch to screencoordinates
        if (DrawIn == DrawIn.GameUnits)
        {
            X -= Game.Instance.ViewportX;
            Y1 -= Game.Instance.ViewportY;
            Y2 -= Game.Instance.ViewportY;
        }

        if (UseRenderScale)
        {    
            HalfThickness *= RenderScale;
            X = Mathf.RoundToInt(X * RenderScale);
            Y1 = Mathf.RoundToInt(Y1 * RenderScale);
            Y2 = Mathf.RoundToInt(Y2 * RenderScale);
        }
        else if (DrawIn == DrawIn.GameUnits)
        {
            X = Mathf.RoundToInt(X * RenderScale);
            Y1 = Mathf.RoundToInt(Y1 * RenderScale);
            Y2 = Mathf.RoundToInt(Y2 * RenderScale);
        }

        // Drops the line when it lies fully left of or right of the screen, ends above it, or
        // starts below it.
        if (X + HalfThickness < 0
          || Y2 < 0
          || X - HalfThickness > Game.Instance.ViewportWidth
          || Y1 > Game.Instance.ViewportHeight)
        {
          return false; //culling, don't show
        }

        FinalShaderType FinalShaderType = GameImage.GetFinalShaderType(ShaderType);
        #region DiffuseColor
        if (UseDiffuseOffset)
            DiffuseColor = ColorMath.SubtractColors(DiffuseColor, DiffuseOffsets);
        #endregion

        // The lower-left corner comes from the Y2 end: X minus the half thickness, and
        // ActualHeight - Y2 in bottom-up space.
        Vector3 ThisPosition = new Vector3(X - HalfThickness, ActualHeight - Y2, 1f );
        ThisPosition.x += platformPixelOffset;
        ThisPosition.y += platformPixelOffset;

        if (FinalShaderType == FinalShaderType.DontDrawAtAll)
        {
            if (Debug_DrawImage)
                ZenmevelDebugging.ZenmevelDebugLog("DrawImage:1g", Verbosity.Silent);
            return true; //yes, we handled this, no need to draw
        }


        #region DrawLayer
        DrawLayerData LayerData = DelayedRenderer.GetDrawLayer(Layer);
        #endregion

        #region SpriteDrawerRetrieval
        ISpriteDrawer sprite = LayerData;
        if (!LayerData.BySeries)
            sprite = LayerData.GetNextFreeDelayedRenderer();
        #endregion 

        // The y scale is half the length by an arithmetic shift, the mirror of the horizontal
        // case. For example, Y1 20 and Y2 81 give 61 >> 1 = 30.
        sprite.SetUVUseTypeNone(Img.ID, Img, FinalShaderType, 
                ThisPosition, Quaternion.identity, 
                new Vector3(HalfThickness, (float)((Y2 - Y1) >> 1), 1f), DiffuseColor, NextHueShift);
        return true;
    }

    //always false in non-dev release
    public static bool Debug_DrawImage = false;
    public static bool Debug_DrawImage_DebugTextOnly = false;
    public static int Debug_NumberOfDrawImageCallsLastCycle = 0;
    public static int Debug_NumberOfDrawImageCallsToHonorThisCycle = 0;
    public static int Debug_NumberOfDrawImageCallsHonoredThisCycle = 0;

    public static bool Debug_DisableCulling = false;

    //Used for the dev action to go to the next object
    public static int Debug_LastDebugDrawnIndex = -1; 
}
