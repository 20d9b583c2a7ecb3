/*
 * Loads the frames and far-zoom icons for one object type and then steps its animation.
 * InitializeImages fills Images either by cutting one or more sprite-sheet textures into equal
 * tiles through AddImagesFromDictionary, or by loading standalone images numbered from 1. It then
 * resolves the icon and border images, with fallbacks, and gives each distinct far-zoom name a
 * small shared index. It also builds the Counter that UpdateNonSim later uses to choose the
 * current frame, so InitializeImages must run before UpdateNonSim. ForegroundObjectAnimatorDisplay
 * pairs a FarZoomIcon with a short name and a count that starts at 1.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ForegroundObjectAnimator {

	public ForegroundObjectType Type;
	public string BaseImageName = "";
	public IGameImage[] Images;
	public IGameImage Image = null;
	public IGameImage ColorMaskImage = null;
	public string FarZoomImageName = "";
	public int FarZoomImageNameIndex = -1;//just an int for easy networking (we don't actually want to send strings)
	public IGameImage FarZoomImage = null, FarZoomBorderImage = null;
	public FInt FarZoomImageRotationOffsetDegrees = Mat.Zero, FarZoomImageRotationOffsetRadians = Mat.Zero;
	public bool FarZoomImageRotates = false;
	public bool IsTypeBasedAnimator = true;
	public IGameImage FarZoomImageSmall = null, FarZoomBorderImageSmall = null;
	public int SkipIfSmallerThan = 0;
	/// <summary>
	/// Frame count; it sizes Images in every sprite-sheet mode and in the numbered standalone mode.
	/// </summary>
	public int MaxAnimationIndex = 0;
	public int MaxAnimationSkipCount = 0;
	public bool IsAnimationLooping = false;
	/// <summary>
	/// Chooses the sheet layout. Each value's name lists its sheet sizes in order, and each size
	/// becomes one AddImagesFromDictionary call.
	/// </summary>
	public SpriteDict SpriteDict = global::SpriteDict.None;
	public int SpriteDictImageSize = 0;
	public TextureWrapMode WrapMode = TextureWrapMode.Clamp;

	public Counter counter;
	public int LastAnimation = 0;

	/// <summary>
	/// Static, so all animators share it; a name's position in this list becomes
	/// FarZoomImageNameIndex, and entries are only ever appended.
	/// </summary>
	private static List<string> FarZoomImageNameIndexes = new List<string>();
	/// <summary>
	/// Starts at 1 and rises by one per sheet loaded. The first sheet has no number suffix, and
	/// later sheets get "2", "3" and so on. It is never reset, so a second InitializeImages call
	/// continues the numbering.
	/// </summary>
	private int dictionaryAddCallNumber = 1;

	public ForegroundObjectAnimator( ForegroundObjectType Type ) {
		this.Type = Type;
		
	}



	/// <summary>
	/// In UI-less mode this returns at once, leaving Images, Image and counter unset.
	/// </summary>
	public void InitializeImages( bool LoadColorMask, bool LoadImmediately, bool UsesRealtime ) {
		if (Game.IsUILess) return;
		// Passed by ref so that consecutive sheets fill consecutive slots of Images.
		int currentIndex = 0;
		switch ( SpriteDict ) {
			case global::SpriteDict.d64:
				Images = new IGameImage[MaxAnimationIndex];
				AddImagesFromDictionary( 64, SpriteDictImageSize, WrapMode, ref currentIndex, LoadImmediately );
				break;
			case global::SpriteDict.d128:
				Images = new IGameImage[MaxAnimationIndex];
				AddImagesFromDictionary( 128, SpriteDictImageSize, WrapMode, ref currentIndex, LoadImmediately );
				break;
			// Example: with SpriteDictImageSize 64, each 128 sheet holds 2 x 2 = 4 tiles. A
			// MaxAnimationIndex of 8 fills slots 0-3 from the first sheet and 4-7 from the second,
			// while 6 stops the second sheet after two tiles.
			case global::SpriteDict.d128_128:
				Images = new IGameImage[MaxAnimationIndex];
				AddImagesFromDictionary( 128, SpriteDictImageSize, WrapMode, ref currentIndex, LoadImmediately );
				AddImagesFromDictionary( 128, SpriteDictImageSize, WrapMode, ref currentIndex, LoadImmediately );
				break;
			case global::SpriteDict.d512:
				Images = new IGameImage[MaxAnimationIndex];
				AddImagesFromDictionary( 512, SpriteDictImageSize, WrapMode, ref currentIndex, LoadImmediately );
				break;
			case global::SpriteDict.d512_512:
				Images = new IGameImage[MaxAnimationIndex];
				AddImagesFromDictionary( 512, SpriteDictImageSize, WrapMode, ref currentIndex, LoadImmediately );
				AddImagesFromDictionary( 512, SpriteDictImageSize, WrapMode, ref currentIndex, LoadImmediately );
				break;
			case global::SpriteDict.d1024:
				Images = new IGameImage[MaxAnimationIndex];
				AddImagesFromDictionary( 1024, SpriteDictImageSize, WrapMode, ref currentIndex, LoadImmediately );
				break;
			case global::SpriteDict.d1024_1024:
				Images = new IGameImage[MaxAnimationIndex];
				AddImagesFromDictionary( 1024, SpriteDictImageSize, WrapMode, ref currentIndex, LoadImmediately );
				AddImagesFromDictionary( 1024, SpriteDictImageSize, WrapMode, ref currentIndex, LoadImmediately );
				break;
			case global::SpriteDict.d1024_1024_1024:
				Images = new IGameImage[MaxAnimationIndex];
				AddImagesFromDictionary( 1024, SpriteDictImageSize, WrapMode, ref currentIndex, LoadImmediately );
				AddImagesFromDictionary( 1024, SpriteDictImageSize, WrapMode, ref currentIndex, LoadImmediately );
				AddImagesFromDictionary( 1024, SpriteDictImageSize, WrapMode, ref currentIndex, LoadImmediately );
				break;
			case global::SpriteDict.d1024_1024_512:
				Images = new IGameImage[MaxAnimationIndex];
				AddImagesFromDictionary( 1024, SpriteDictImageSize, WrapMode, ref currentIndex, LoadImmediately );
				AddImagesFromDictionary( 1024, SpriteDictImageSize, WrapMode, ref currentIndex, LoadImmediately );
				AddImagesFromDictionary( 512, SpriteDictImageSize, WrapMode, ref currentIndex, LoadImmediately );
				break;
			case global::SpriteDict.d1024_1024_256:
				Images = new IGameImage[MaxAnimationIndex];
				AddImagesFromDictionary( 1024, SpriteDictImageSize, WrapMode, ref currentIndex, LoadImmediately );
				AddImagesFromDictionary( 1024, SpriteDictImageSize, WrapMode, ref currentIndex, LoadImmediately );
				AddImagesFromDictionary( 256, SpriteDictImageSize, WrapMode, ref currentIndex, LoadImmediately );
				break;
			case global::SpriteDict.d1024_512:
				Images = new IGameImage[MaxAnimationIndex];
				AddImagesFromDictionary( 1024, SpriteDictImageSize, WrapMode, ref currentIndex, LoadImmediately );
				AddImagesFromDictionary( 512, SpriteDictImageSize, WrapMode, ref currentIndex, LoadImmediately );
				break;
			case global::SpriteDict.d1024_1024_1024_1024:
				Images = new IGameImage[MaxAnimationIndex];
				AddImagesFromDictionary( 1024, SpriteDictImageSize, WrapMode, ref currentIndex, LoadImmediately );
				AddImagesFromDictionary( 1024, SpriteDictImageSize, WrapMode, ref currentIndex, LoadImmediately );
				AddImagesFromDictionary( 1024, SpriteDictImageSize, WrapMode, ref currentIndex, LoadImmediately );
				AddImagesFromDictionary( 1024, SpriteDictImageSize, WrapMode, ref currentIndex, LoadImmediately );
				break;
			case global::SpriteDict.None:
				//no dictionary, just standalone images
				if ( BaseImageName != "" ) {
					// Numbered mode: with BaseImageName "Ship" and MaxAnimationIndex 3, it loads
					// Ship1, Ship2 and Ship3, and any missing frame throws.
					if ( MaxAnimationIndex >= 1 ) {
						//animation mode
						Images = new GameImage[ MaxAnimationIndex ];
						GameImage evaluatedImage;
						for ( int i = 0; i < Images.Length; i++ ) {
							evaluatedImage = (GameImage)Game.Instance.GetGameImage( BaseImageName + (i+1), LoadImmediately, WrapMode );
							if ( evaluatedImage == null ) throw new Exception( Language.Current.GetValue("CouldNotLoadImage") + " " + BaseImageName + ( i + 1 ) );
							Images[ i ] = evaluatedImage;
						}
					} else {
						//single image
						Images = new GameImage[ 1 ];
						GameImage evaluatedImage = (GameImage)Game.Instance.GetGameImage( BaseImageName, LoadImmediately, WrapMode );
						if ( evaluatedImage == null ) throw new Exception( Language.Current.GetValue("CouldNotLoadImage") + " " + BaseImageName );
						Images[ 0 ] = evaluatedImage;
					}
					Image = Images[ 0 ];
					// The color mask is loaded only for standalone images; the sprite-sheet cases
					// ignore LoadColorMask.
					if ( LoadColorMask ) {
						GameImage evaluatedImage = (GameImage)Game.Instance.GetGameImage( BaseImageName + "ColorMask", LoadImmediately, WrapMode );
						if ( evaluatedImage == null ) throw new Exception( Language.Current.GetValue("CouldNotLoadImage") + " " + BaseImageName + "ColorMask" );
						ColorMaskImage = evaluatedImage;
					}
				}
				break;
		}
		// Sets the first frame for the sprite-sheet cases too. When no images were built, Image
		// keeps its earlier value.
		if ( Images != null && Images.Length > 0 ) Image = Images[ 0 ];
		if ( FarZoomImageName != "" ) {
			// Tries the Icon and Border sub-paths first. Only the icon falls back to the bare
			// name, so the border can stay null.
			FarZoomImage =  (GameImage)Game.Instance.GetGameImage( FarZoomImageName + "/Icon", LoadImmediately, WrapMode );
			FarZoomBorderImage =  (GameImage)Game.Instance.GetGameImage( FarZoomImageName + "/Border", LoadImmediately, WrapMode );
			if ( FarZoomImage == null )
				FarZoomImage =  (GameImage)Game.Instance.GetGameImage( FarZoomImageName, LoadImmediately, WrapMode );
				
			// If the small icon exists, its small border is loaded and may be null; if not, both
			// small slots reuse the full-size pair.
			FarZoomImageSmall = (GameImage)Game.Instance.GetGameImage( FarZoomImageName + "/Icon32", LoadImmediately, WrapMode );
			if ( FarZoomImageSmall != null ){
				FarZoomBorderImageSmall =  (GameImage)Game.Instance.GetGameImage( FarZoomImageName + "/Border32", LoadImmediately, WrapMode );
			} else {
				FarZoomImageSmall = FarZoomImage;
				FarZoomBorderImageSmall = FarZoomBorderImage;
			}
			
			// Linear search: the first animator with a given name appends it, and later animators
			// with the same name reuse that position.
			int index = FarZoomImageNameIndexes.IndexOf( FarZoomImageName );
			if ( index >= 0 ) {
				FarZoomImageNameIndex = index;
			} else {
				FarZoomImageNameIndexes.Add( FarZoomImageName );
				FarZoomImageNameIndex = FarZoomImageNameIndexes.Count - 1;
			}
		}
		// The division is integer division before the float conversion. A skip count of 0 gives
		// 20, 2 gives 6 rather than 6.67, and 20 or more gives 0; a skip count of -1 would divide
		// by zero.
		float aps = ( 20 / ( MaxAnimationSkipCount + 1 ) );
		// Images is only assigned when a sprite sheet is set or BaseImageName is non-empty, so a
		// type with neither gets no frames; a non-looping animation is marked to play once.
		counter = new Counter( aps, 0, Images != null ? Images.Length : 0, !IsAnimationLooping, UsesRealtime );
	}

	/// <summary>
	/// Splits one square sheet into tiles of spriteDictImageSize. For example, 1024 / 128 = 8 tiles
	/// per side gives 64 tiles, each wrapped in a GameImageIndexer that holds its tile index. It
	/// stops early once Images is full, and a tile size of 0 divides by zero.
	/// </summary>
	private void AddImagesFromDictionary( int dictionaryImageSize, int spriteDictImageSize, TextureWrapMode wrapMode, ref int currentIndex, bool LoadImmediately ) {
		int imagesPerDictOneSide = ( dictionaryImageSize / spriteDictImageSize );
		int imagesPerDictTotal = ((imagesPerDictOneSide * imagesPerDictOneSide));
		// The sheet name is BaseImageName + "_Dict", followed by the call number only from the
		// second sheet on, for example "Ship_Dict" and then "Ship_Dict2".
		GameImage dictionaryImage = (GameImage)Game.Instance.LoadImage( BaseImageName + "_Dict" + (dictionaryAddCallNumber>1?dictionaryAddCallNumber.ToString():""), false, CompressionType.AlwaysCompressed, wrapMode );
		for ( int dictImageIndex = 0; dictImageIndex < imagesPerDictTotal && currentIndex < Images.Length; dictImageIndex++ ) {
			Images[currentIndex] = new GameImageIndexer( dictionaryImage, spriteDictImageSize, dictImageIndex );
			currentIndex++;
		}
		dictionaryAddCallNumber++;
	}

	/// <summary>
	/// Returns early for types with no base image or a single frame. Otherwise it needs
	/// InitializeImages to have built Images and counter, and it swaps Image only when the
	/// counter's frame index changes.
	/// </summary>
	public void UpdateNonSim() {
		if ( BaseImageName == "" || Images.Length == 1 ) return;
		int newAnimation = counter.Update();
		if ( newAnimation != LastAnimation ) {
			LastAnimation = newAnimation;
			// The counter was built with Images.Length frames, so its index is expected to fall
			// within Images.
			Image = Images[LastAnimation];
		}
	}
}

public class ForegroundObjectAnimatorDisplay {
	public FarZoomIcon Icon;
	public int Count;
	public string ShortName = "";
	public ForegroundObjectAnimatorDisplay( FarZoomIcon Icon , string ShortName) {
		this.Icon = Icon;
		this.Count = 1;
		this.ShortName=ShortName;
	}
	/// <summary>
	/// Builds its icon from the animator's small images, which are either the small variants or the
	/// full-size pair they fell back to.
	/// </summary>
	public ForegroundObjectAnimatorDisplay( ForegroundObjectAnimator Animator, GameImage NicheImage, int NicheImageYOffsetOnFullsize, Color DrawColor, string ShortName ) {
		this.Icon = FarZoomIcon.GetFarZoomIcon( DrawColor, Animator.FarZoomBorderImageSmall, Animator.FarZoomImageSmall, NicheImage, NicheImageYOffsetOnFullsize );
		this.Count = 1;
		this.ShortName=ShortName;
	}
}
