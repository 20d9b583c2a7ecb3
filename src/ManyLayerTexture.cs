using UnityEngine;

/*With these quad-layer textures, we can build up a final texture based on various asset configurations
 * */
public class ManyLayerTexture
{
	#region Helper Properties
	/// <summary>
	/// When you call this, if the final texture is not already compiled, it will check to make sure all is loaded
	/// </summary>
	public UnityEngine.Texture2D FinalTexture
	{
		// Compilation is lazy and may need several calls. This returns null until Image0 is set
		// and every assigned image is loaded.
		get
		{
			if ( this.finalTexture == null )
				TryCompile();
			return this.finalTexture;
		}
	}
	#endregion
	#region Private Data Members
	private UnityEngine.Texture2D finalTexture = null;
	#endregion

	#region Public Data Members
	/// <summary>
	/// The order of these image layers is important. Image0 is the background, and each highter image number will 
	/// be layered on top.  Because of how some of the layering works, there may be some things that work oddly
	/// if you fill in the *4* image but not the *3*.
	/// </summary>
	public IGameImage Image0 = null, Image1 = null, Image2 = null, Image3 = null;
	/// <summary>
	/// The color to mask the source image with for the layer.  So, Image2 will be colored with Image2Color
	/// </summary>
	public UnityEngine.Color Image0Color = ColorMath.White, Image1Color = ColorMath.White, Image2Color = ColorMath.White, Image3Color = ColorMath.White;
	/// <summary>
	/// How to layer this image on top of the bottom layer.
	/// NOTE: Some types (e.g. BlackOriginOverlay) will screw up everything behind them.  Generally, you can use such a
	/// type to true-up some additional layering options for this particular layer, but you probably don't want that behavior
	/// on layer0 at all.
	/// </summary>
	public TextureLayerType Image0LayerType = TextureLayerType.CopyOver, Image1LayerType = TextureLayerType.CopyOver, Image2LayerType = TextureLayerType.CopyOver, Image3LayerType = TextureLayerType.CopyOver;
	/// <summary>
	/// Only used for types of layering that require a factor; ignored otherwise
	/// </summary>
	public float Image0LayerFactor = 0.0f, Image1LayerFactor = 0.0f, Image2LayerFactor = 0.0f, Image3LayerFactor = 0.0f;
	/// <summary>
	/// Each image layer above the bottom is normally composed of a background and a foreground, and this is normal.
	/// When that's the case, set this below to false.  When there is no background at all, set this to true and there 
	/// will be no background component for this layer.
	/// </summary>
	public bool Image1LayerOnly = false, Image2LayerOnly = false, Image3LayerOnly = false;
	/// <summary>
	/// If the 4th image is to be offset on the textures, this is the positive-only horizontal offset
	/// </summary>
	public int Layer3OffsetFromLeft = 0;
	/// <summary>
	/// If the 4th image is to be offset on the textures, this is the positive-only bottom offset
	/// </summary>
	public int Layer3OffsetFromBottom = 0;
    #endregion

    #region Static Methods
    /// <summary>
    /// Creates a new set of layering, using type IGameImage
    /// </summary>
    public static ManyLayerTexture CreateTriLayer(GameImage Image0, GameImage Image1, GameImage Image2, 
        UnityEngine.Color Image0Color, UnityEngine.Color Image1Color, UnityEngine.Color Image2Color, 
        TextureLayerType Image0LayerType, TextureLayerType Image1LayerType, TextureLayerType Image2LayerType, 
        float Image0LayerFactor, float Image1LayerFactor, float Image2LayerFactor, 
        bool Image1LayerOnly, bool Image2LayerOnly)
	{
		ManyLayerTexture result = new ManyLayerTexture();
		result.Image0 = Image0;
		result.Image1 = Image1;
		result.Image2 = Image2;
		result.Image0Color = Image0Color;
		result.Image1Color = Image1Color;
		result.Image2Color = Image2Color;
		result.Image0LayerType = Image0LayerType;
		result.Image1LayerType = Image1LayerType;
		result.Image2LayerType = Image2LayerType;
		result.Image0LayerFactor = Image0LayerFactor;
		result.Image1LayerFactor = Image1LayerFactor;
		result.Image2LayerFactor = Image2LayerFactor;
		result.Image1LayerOnly = Image1LayerOnly;
		result.Image2LayerOnly = Image2LayerOnly;
		return result;
	}
    /// <summary>
    /// Creates a new set of layering, using type IGameImage
    /// </summary>
    public static ManyLayerTexture CreateTriLayerMinusZero(GameImage Image0, GameImage Image1, GameImage Image2, 
        UnityEngine.Color Image1Color, UnityEngine.Color Image2Color,
        TextureLayerType Image1LayerType, TextureLayerType Image2LayerType,
        float Image1LayerFactor, float Image2LayerFactor, 
        bool Image1LayerOnly, bool Image2LayerOnly)
	{
		ManyLayerTexture result = new ManyLayerTexture();
		result.Image0 = Image0;
		result.Image1 = Image1;
		result.Image2 = Image2;
		result.Image1Color = Image1Color;
		result.Image2Color = Image2Color;
		result.Image1LayerType = Image1LayerType;
		result.Image2LayerType = Image2LayerType;
		result.Image1LayerFactor = Image1LayerFactor;
		result.Image2LayerFactor = Image2LayerFactor;
		result.Image1LayerOnly = Image1LayerOnly;
		result.Image2LayerOnly = Image2LayerOnly;
		return result;
	}
	/// <summary>
	/// Creates a new set of layering, using type IGameImage
	/// </summary>
	public static ManyLayerTexture CreateQuadLayer(GameImage Image0, GameImage Image1, GameImage Image2, GameImage Image3,
		UnityEngine.Color Image0Color, UnityEngine.Color Image1Color, UnityEngine.Color Image2Color, UnityEngine.Color Image3Color,
		TextureLayerType Image0LayerType, TextureLayerType Image1LayerType, TextureLayerType Image2LayerType, TextureLayerType Image3LayerType,
		float Image0LayerFactor, float Image1LayerFactor, float Image2LayerFactor, float Image3LayerFactor,
		bool Image1LayerOnly, bool Image2LayerOnly, bool Image3LayerOnly,
		int Layer3OffsetFromLeft, int Layer3OffsetFromBottom)
	{
		ManyLayerTexture result = new ManyLayerTexture();
		result.Image0 = Image0;
		result.Image1 = Image1;
		result.Image2 = Image2;
		result.Image3 = Image3;
		result.Image0Color = Image0Color;
		result.Image1Color = Image1Color;
		result.Image2Color = Image2Color;
		result.Image3Color = Image3Color;
		result.Image0LayerType = Image0LayerType;
		result.Image1LayerType = Image1LayerType;
		result.Image2LayerType = Image2LayerType;
		result.Image3LayerType = Image3LayerType;
		result.Image0LayerFactor = Image0LayerFactor;
		result.Image1LayerFactor = Image1LayerFactor;
		result.Image2LayerFactor = Image2LayerFactor;
		result.Image3LayerFactor = Image3LayerFactor;
		result.Image1LayerOnly = Image1LayerOnly;
		result.Image2LayerOnly = Image2LayerOnly;
		result.Image3LayerOnly = Image3LayerOnly;
		result.Layer3OffsetFromLeft = Layer3OffsetFromLeft;
		result.Layer3OffsetFromBottom = Layer3OffsetFromBottom;
		return result;
	}

	/// <summary>
	/// Creates a new set of layering, using type IGameImage
	/// </summary>
	public static ManyLayerTexture CreateQuadLayerMinusZero(IGameImage Image0, IGameImage Image1, IGameImage Image2, IGameImage Image3,
		UnityEngine.Color Image1Color, UnityEngine.Color Image2Color, UnityEngine.Color Image3Color,
		TextureLayerType Image1LayerType, TextureLayerType Image2LayerType, TextureLayerType Image3LayerType,
		float Image1LayerFactor, float Image2LayerFactor, float Image3LayerFactor,
		bool Image1LayerOnly, bool Image2LayerOnly, bool Image3LayerOnly,
		int Layer3OffsetFromLeft, int Layer3OffsetFromBottom)
	{
		ManyLayerTexture result = new ManyLayerTexture();
		result.Image0 = Image0;
		result.Image1 = Image1;
		result.Image2 = Image2;
		result.Image3 = Image3;
		result.Image1Color = Image1Color;
		result.Image2Color = Image2Color;
		result.Image3Color = Image3Color;
		result.Image1LayerType = Image1LayerType;
		result.Image2LayerType = Image2LayerType;
		result.Image3LayerType = Image3LayerType;
		result.Image1LayerFactor = Image1LayerFactor;
		result.Image2LayerFactor = Image2LayerFactor;
		result.Image3LayerFactor = Image3LayerFactor;
		result.Image1LayerOnly = Image1LayerOnly;
		result.Image2LayerOnly = Image2LayerOnly;
		result.Image3LayerOnly = Image3LayerOnly;
		result.Layer3OffsetFromLeft = Layer3OffsetFromLeft;
		result.Layer3OffsetFromBottom = Layer3OffsetFromBottom;
		return result;
	}
	#endregion

	#region Helper Methods
	/// <summary>
	/// Does nothing once a texture exists, so later changes to the layer fields are never applied
	/// to an already compiled texture.
	/// </summary>
	private void TryCompile()
	{
		if (this.finalTexture != null ||
			this.Image0 == null )
			return;

		// Every unloaded image is asked to load in the same pass, not just the first one found.
		// This lets the loads proceed together before a later call retries.
		bool allImagesAreReady = true;
		if ( !this.Image0.IsTextureReady )
		{
			allImagesAreReady = false;
			this.Image0.CheckIfNeedsToLoad();
		}
		if ( this.Image1 != null && !this.Image1.IsTextureReady )
		{
			allImagesAreReady = false;
			this.Image1.CheckIfNeedsToLoad();
		}
		if ( this.Image2 != null && !this.Image2.IsTextureReady )
		{
			allImagesAreReady = false;
			this.Image2.CheckIfNeedsToLoad();
		}
		if ( this.Image3 != null && !this.Image3.IsTextureReady )
		{
			allImagesAreReady = false;
			this.Image3.CheckIfNeedsToLoad();
		}
		if ( !allImagesAreReady )
			return;

		// The output size comes from Image0 alone. Higher layers are drawn into a canvas of this
		// width and height, which starts fully transparent.
		this.finalTexture = ColorMath.CreateColoredTexture(this.Image0.GetTexture().width, this.Image0.GetTexture().height, new Color(0.0f, 0.0f, 0.0f, 0.0f));
		// Image0 is always copied in plainly first. Image0LayerType and Image0LayerFactor only
		// apply to the tinted mask that follows.
		ColorMath.LayerTextureIntoTexture(this.Image0.GetTexture(), this.finalTexture, TextureLayerType.CopyOver, 0.0f);
		// A white tint skips the mask pass entirely, which saves creating and destroying a
		// temporary texture.
		if ( this.Image0Color != ColorMath.White )
		{
			Texture2D tempTexture = ColorMath.CreateTextureColorMask(this.Image0.GetTexture(), this.Image0Color);
			if ( tempTexture != null )
			{
				ColorMath.LayerTextureIntoTexture(tempTexture, finalTexture, this.Image0LayerType, this.Image0LayerFactor);
				// Temporary mask textures are Unity objects and are not freed by garbage
				// collection, so each one is destroyed right after use.
				GameObject.Destroy(tempTexture);
			}
		}

		if ( this.Image1 != null )
		{
			// With LayerOnly set, the plain copy is skipped, and the mask pass below runs even
			// when the tint is white. In that case the layer exists only in its chosen layer type.
			if ( !this.Image1LayerOnly  )
				ColorMath.LayerTextureIntoTexture(this.Image1.GetTexture(), finalTexture, TextureLayerType.CopyOver, 0.0f);
			if ( this.Image1Color != ColorMath.White || this.Image1LayerOnly )
			{
				Texture2D tempTexture = ColorMath.CreateTextureColorMask(this.Image1.GetTexture(), Image1Color);
				if (tempTexture != null)
				{
					ColorMath.LayerTextureIntoTexture(tempTexture, finalTexture, this.Image1LayerType, this.Image1LayerFactor);
					GameObject.Destroy(tempTexture);
				}
			}
		}

		if ( this.Image2 != null )
		{
			if ( !this.Image2LayerOnly )
				ColorMath.LayerTextureIntoTexture(this.Image2.GetTexture(), finalTexture, TextureLayerType.CopyOver, 0.0f);
			if (this.Image2Color != ColorMath.White || this.Image2LayerOnly)
			{
				Texture2D tempTexture = ColorMath.CreateTextureColorMask(this.Image2.GetTexture(), Image2Color);
				if (tempTexture != null)
				{
					ColorMath.LayerTextureIntoTexture(tempTexture, finalTexture, this.Image2LayerType, this.Image2LayerFactor);
					GameObject.Destroy(tempTexture);
				}
			}
		}

		if ( this.Image3 != null )
		{
			if ( !this.Image3LayerOnly )
				ColorMath.LayerTextureIntoTexture(this.Image3.GetTexture(), finalTexture, TextureLayerType.CopyOver, 0.0f, true, this.Layer3OffsetFromLeft, this.Layer3OffsetFromBottom );
			if (this.Image3Color != ColorMath.White || this.Image3LayerOnly)
			{
				Texture2D tempTexture = ColorMath.CreateTextureColorMask(this.Image3.GetTexture(), Image3Color);
				if (tempTexture != null)
				{
					// The mask uses the same offset as the plain copy, so the two parts of layer 3
					// stay aligned.
					ColorMath.LayerTextureIntoTexture(tempTexture, finalTexture, this.Image3LayerType, this.Image3LayerFactor, true, this.Layer3OffsetFromLeft, this.Layer3OffsetFromBottom );
					GameObject.Destroy(tempTexture);
				}
			}
		}
	}
	#endregion
}
