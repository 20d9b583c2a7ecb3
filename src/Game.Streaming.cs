/*
 * Runs per-frame streaming and housekeeping for the Game class. UpdateStreaming starts queued
 * image loads under a per-frame budget that puts high-priority images first, then chooses, swaps,
 * plays or pauses music from the settings, run status and game-over state. The other members map
 * shader types to materials, hand out host-only object numbers, keep a wrapping hash, switch
 * game-over and run status along with their side effects, and advance one simulation cycle while
 * stopping turn stopwatches when no turn is being processed.
 */
using UnityEngine;
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using Ionic.Zlib;

public partial class Game {
	public void UpdateStreaming()
	{
		ZenmevelAsyncFile.PerFrame();
		
		// Caps images loading at once plus new starts. Each image already loading uses up one
		// unit. For example, with 200 still loading, at most 40 new loads can start this frame.
		const int spinUpRate = 240;
		int highCount = 0;
		int highRemainingCount = 0;
		int stillAllowedThisFrame = spinUpRate;
		// Reset every frame and rebuilt from the images found loading, plus any that start in the
		// second pass.
		LoadingImageCount = 0;
		if (GameImage.LoadingGameImages.Count > 0) {
			GameImage img;
			for (int i = 0; i < GameImage.LoadingGameImages.Count; i++) {
				img = GameImage.LoadingGameImages[i];
				if ( img.IsHighPriorityLoad )
					highCount++;
				if ( img.IsCurrentlyLoading ) {
					//still going, take up a slot for "generating a task" / disk access time
					LoadingImageCount++;
					stillAllowedThisFrame--;
				}
				else {
					// Counts high-priority images that are not loading right now. While this is
					// above zero, the second pass starts no normal-priority image.
					if ( img.IsHighPriorityLoad )
						highRemainingCount++;
				}
			}

			for (int i = 0; i < GameImage.LoadingGameImages.Count; i++) {
				img = GameImage.LoadingGameImages[i];
				if (img.IsCurrentlyLoading || img.CheckLoad()) {
					if (img.CheckLoad()) {
						//it's loaded, so remove it
						GameImage.LoadingGameImages.RemoveAt(i);
						// Steps back after RemoveAt so the element that slid into index i is not
						// skipped.
						i--;
						continue;
					}
				}
				else {
					if ( stillAllowedThisFrame <= 0 )
					{
						//don't start loading this
					}
					else if ( highRemainingCount > 0 && !img.IsHighPriorityLoad )
					{
						//we still have high priority waiting to load, so skip this non-high priority
						//one
					}
					else {
						// Only a successful start uses budget and lowers the high-priority count.
						// Once every waiting high-priority image has started, normal images later
						// in the same pass can start too.
						if ( img.StartLoading() )
						{
							stillAllowedThisFrame--;
							LoadingImageCount++;
							if ( img.IsHighPriorityLoad )
								highRemainingCount--;
						}
					}
				}

				// A failed image is dropped from the queue so it is never retried. An image
				// already removed above does not reach this point.
				if (img.FailedToLoad) {
					GameImage.LoadingGameImages.RemoveAt(i);
					i--;
				}
			}
		}
		// Counts every queued high-priority image from the first pass, including ones removed as
		// loaded in the second pass. The count is zero when the queue is empty.
		LoadingHighPriorityItems = highCount;


		#region Music
		if ( !IsUILess ) {
			// Turning music off, or exporting the chart, tears down any playing track instead of
			// pausing it.
			if ( this.GameSettings.DisableMusic ||
				 this.IsExportingUnitRelativeChart )
			{
				if ( this.currentMusic != null ) {
					this.currentMusic.Destroy();
					this.currentMusic = null;
				}
			}
			else if ( this.IsGameOver &&
				!this.HasGameOverMusicFinished ) {
				// The game-over track depends on whether the local player shown by this process
				// has won.
				string music = defeatMusic;
				if ( Game.Instance.GetLocalPlayer(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor).HasWon )
					music = victoryMusic;
				// The track is replaced if it ended, is not game-over music, or is the other
				// win/lose file. This covers a result that changes after the game-over music
				// started.
				if ( this.currentMusic != null &&
				     ( this.currentMusic.HasFinishedPlaying ||
				       this.currentMusic.MusicType != MusicType.GameOver ||
				       this.currentMusic.FullFilename != music ) ) {
					this.currentMusic.Destroy();
					this.currentMusic = null;
				}
				if ( this.currentMusic == null ) {
					// A track is only created while fewer web loads are running than
					// MaxLoadingThreads. Otherwise currentMusic stays null and creation is retried
					// on a later frame.
					if ( Instance.inProgressWWWCount < Instance.GameSettings.MaxLoadingThreads )
						this.currentMusic = new GameMusic( music,
						                                   MusicType.GameOver,
						                                   0.2f,
						                                   0.005f );
				}
				if ( this.currentMusic != null ) {
					if ( ( this.RunStatus != global::RunStatus.Paused ||
						   this.GameSettings.KeepPlayingMusicWhilePaused ) &&
						Game.Instance.CurrentMultiStageProcess == MultiStageProcessType.None)
						this.currentMusic.EnsurePlaying();
					else
						this.currentMusic.Pause(0.2f);

					// After this flag is set, later frames take the normal branch below even
					// though IsGameOver is still true. SetIsGameOver clears the flag again.
					if ( this.currentMusic.HasFinishedPlaying )
						this.HasGameOverMusicFinished = true;
				}

			}
			else {
				// Every status other than Running, Paused included, selects Title music. Changing
				// between Running and Paused therefore swaps the track type, and the check below
				// destroys the current track.
				MusicType type = (this.RunStatus == global::RunStatus.Running ?
					MusicType.InGame :
					MusicType.Title);
				if ( this.currentMusic != null &&
				     ( this.currentMusic.HasFinishedPlaying ||
				       this.currentMusic.MusicType != type ) ) {
					//there is current music, but they always queue the next track -- so
					//we have to restart the music with a different overall track of course
					this.currentMusic.Destroy();
					this.currentMusic = null;
				}
				if ( this.currentMusic == null ) {
					List<string> toUse = this.ingameMusicList;
					List<string> remainUse = this.ingameMusicRemainingList;
					if ( type == MusicType.Title ) {
						type = MusicType.Title;
						toUse = this.titleMusicList;
						remainUse = this.titleMusicRemainingList;
					}
					if ( toUse.Count > 0 ) {
						// When the remaining list is used up, it is refilled with every track and
						// shuffled, so each track plays once before any repeats.
						if ( remainUse.Count == 0 ) {
							foreach ( string track in toUse )
								remainUse.Add( track );
							Configuration.Randomize( remainUse,
							                         Configuration.NonSimRandom );
							Configuration.Randomize( remainUse,
							                         Configuration.NonSimRandom );
							Configuration.Randomize( remainUse,
							                         Configuration.NonSimRandom );
							Configuration.Randomize( remainUse,
							                         Configuration.NonSimRandom );
							Configuration.Randomize( remainUse,
							                         Configuration.NonSimRandom );
							//randomize ensures that we never repeat a track back-to-back
							string previousFileName = "";
							if ( currentMusic != null )
								previousFileName = currentMusic.FullFilename;
							while ( remainUse[0] == previousFileName )
								Configuration.Randomize( remainUse, Configuration.NonSimRandom );
						}
						if ( Instance.inProgressWWWCount < Instance.GameSettings.MaxLoadingThreads )
							this.currentMusic = new GameMusic( remainUse[0],
							                                   type,
							                                   0.2f,
							                                   0.005f );
						// Takes the chosen track off the front, so the next new track comes from
						// the following entry.
						remainUse.RemoveAt( 0 );
					}
				}
				if ( this.currentMusic != null ) {
					if ( ( this.RunStatus != global::RunStatus.Paused ||
						   this.GameSettings.KeepPlayingMusicWhilePaused ) &&
						Game.Instance.CurrentMultiStageProcess == MultiStageProcessType.None)
						this.currentMusic.EnsurePlaying();
					else
						this.currentMusic.Pause(0.2f);
				}
			}
		}
		#endregion
	
		if ( Game.Instance.RunStatus == global::RunStatus.Running &&
			 !ZenmevelGUIManager.Instance.GetHasOpenWindow(true,true,true) ) {
		}
	}

	/// <summary>
	/// Only AlwaysCompressed changes the texture. Unity's Compress(true) uses high-quality
	/// compression. Any other type leaves the texture as it is.
	/// </summary>
	public void SetGameImageCompression( CompressionType Type,
	                                     Texture2D texture1 ) {
		switch ( Type ) {
			case CompressionType.AlwaysCompressed: texture1.Compress( true ); break;
		}
	}

	/// <summary>
	/// Invalid and any unlisted value both give DontDrawAtAll. An unlisted value is also reported.
	/// </summary>
	public FinalShaderType GetFinalShaderType( ShaderType ShaderType ) {
		switch ( ShaderType ) {
			case ShaderType.Normal:
				return FinalShaderType.Normal;
			case ShaderType.Additive:
				return FinalShaderType.Additive;
			case ShaderType.AdditiveDouble:
				return FinalShaderType.AdditiveDouble;
			case ShaderType.Experimental:
				return FinalShaderType.Experimental;
			case ShaderType.HSV:
				return FinalShaderType.HSV;
			case ShaderType.HSVAdditive:
				return FinalShaderType.HSVAdditive;
			case ShaderType.Invalid:
				return FinalShaderType.DontDrawAtAll;
			default:
				ZenmevelDebugging.TellTheDeveloper( "GetFinalShaderType: no switch definition for ShaderType: " +
				                                 ShaderType );
				return FinalShaderType.DontDrawAtAll;
		}
	}

	/// <summary>
	/// Returns null when the texture is not loaded yet, so callers must check for null.
	/// DontDrawAtAll shares the Normal path and gets a normal material.
	/// </summary>
	public Material GetMaterial( GameImage Img,
	                             FinalShaderType ShaderType,
	                             bool IsForImmediateDraw ) {
		Texture2D tex = Img.Texture;
		if ( tex == null )
			return null;

		int imgID = Img.id;
		switch ( ShaderType ) {
			case FinalShaderType.Additive:
				return DelayedRenderer.GetNextMatAdditive( imgID,
				                                           tex );
			case FinalShaderType.AdditiveDouble:
				return DelayedRenderer.GetNextMatAdditiveDouble( imgID,
				                                                 tex );
			case FinalShaderType.Experimental:
				return DelayedRenderer.GetNextMatExperimental( imgID,
				                                               tex );
			case FinalShaderType.InverseAdditive:
				return DelayedRenderer.GetNextMatInverseAdditive( imgID,
				                                                  tex );

			case FinalShaderType.HSV:
				return DelayedRenderer.GetNextMatHSV( imgID,
				                                      tex );
			case FinalShaderType.HSVAdditive:
				return DelayedRenderer.GetNextMatHSVAdditive( imgID,
				                                              tex );

			case FinalShaderType.DontDrawAtAll:
			case FinalShaderType.Normal:
				// If GameSettings is null, direct-only drawing is off, so the delayed material is
				// used unless immediate drawing was asked for.
				bool onlyDoDirectDrawsSetting = false;
				if ( Game.Instance.GameSettings != null )
					onlyDoDirectDrawsSetting = Game.Instance.GameSettings.OnlyDoDirectDraws;
				if ( IsForImmediateDraw ||
				     onlyDoDirectDrawsSetting ) {
					return DelayedRenderer.GetNextMatNormalImmediate( imgID,
					                                                  tex );
				} else {
					return DelayedRenderer.GetNextMatNormalDelayed( imgID,
					                                                tex );
				}
			default:
				// Any enum value not listed above throws. Shader values are not defaulted here.
				throw new Exception( "ShaderType " + ShaderType +
				                     " not defined for GetMaterial!" );
		}
	}

	public void PingHandling() {
	}

	public int GetNextFGObjectNumber() {
		// Only the non-sim host may give out these numbers. A client drawing its own would diverge
		// and desync.
		if ( !this.IsGameHostNonSim )
			throw new Exception("Desync will be caused -- GetNextFGObjectNumber called on client!");
		// Increments before returning, so the first number returned is the old value plus one.
		this.GlobalLastFGObjectNumber++;
		return this.GlobalLastFGObjectNumber;
	}

	public void AddToAggregateShipHash( int Value ) {
		this.AggregateShipHash += Value;
		// Wraps the hash into the negative range. For example, 199,999,990 plus 25 gives
		// 200,000,015, which becomes -1,999,999,985.
		if ( this.AggregateShipHash >= 200000000 )
			this.AggregateShipHash =
				-2000000000 + ( this.AggregateShipHash - 200000000 );
	}

	public int GameSecondDisplay {
		// After game over has been recorded, the display stays fixed at that second.
		get { return Options.GameOverSecond >= 0
				? Options.GameOverSecond
				: this.GameSecond; }
	}

	public void SetIsGameOver( bool value ) {
		// Setting the same value again does nothing, so the side effects below run only on a real
		// change.
		if ( value == IsGameOver )
			return;
		IsGameOver = value;
		// Cleared on every change, so the game-over track plays again on the next entry into game
		// over.
		HasGameOverMusicFinished = false;
		if ( IsGameOver ) {
			Options.FowType = FogOfWarType.None;
			foreach ( Player p in Game.Instance.players ) {
				if ( p.Type == PlayerType.AI )
					p.InitializeAIType( false );
			}
			// Keeps the first recorded game-over second if one has already been set.
			if ( Options.GameOverSecond < 0 )
				Options.GameOverSecond = this.GameSecond;
			Achievement.CheckAllEndGameCompletion();
			LogGameResult();
		}
	}

	public void HideAllWindows() {
	}

	public void SetRunStatus( RunStatus Status, bool ShowWindows ) {
		RunStatus statusBefore = this.RunStatus;
		this.RunStatus = Status;
		// Leaving Running, or entering GameStart, puts input back to normal and marks the
		// selection rectangle as empty with -1 coordinates.
		if ( statusBefore == global::RunStatus.Running ||
		     Status == global::RunStatus.GameStart ) {
			this.InputMode = InputMode.Normal;
			this.SelectionRectangle = ZenmevelRectangle.Create( -1, -1, -1, -1 );
		}
		switch ( this.RunStatus ) {
			case global::RunStatus.Running:
				if ( ShowWindows ) {
					// Random.Next excludes its upper bound, so the style falls in 1 to 14,000,000.
					Game.Instance.BaseStarfieldStyle =
						Configuration.NonSimRandom.Next( 1, 14000001 );
					this.SetViewportCenter( 0, 0 );
					this.SetZoomWithSpeed( Mat.One, true, true, Mat.Zero );
				}
				break;
		}
	}

	public void ResetLatency() {
		this.ConsecutiveTurnCount = 0;
	}

	/// <summary>
	/// Builds a tab-separated report with one line per planet index: the index, the planet's name
	/// if that planet exists, and the last processing time. Lines are sorted slowest first, and
	/// ties are ordered by ascending index.
	/// </summary>
	private string LastProcessingTimesByPlanetSortedDescending {
		get {
			List<RefPair<int, long>> sorted = new List<RefPair<int, long>>();
			for ( int i = 0;
			      i < this.lastProcessingTimeByPlanet.Length;
			      i++ ) {
				long time = this.lastProcessingTimeByPlanet[i];
				sorted.Add( new RefPair<int, long>( i, time ) );
			}
			
			sorted.Sort( (Left,Right) => {
				if ( Left.RightItem > Right.RightItem ) return -1;
				else if ( Right.RightItem > Left.RightItem ) return 1;
				else if ( Left.LeftItem > Right.LeftItem ) return 1;
				else if ( Right.LeftItem > Left.LeftItem ) return -1;
				else return 0;
			} );
			var sb = new System.Text.StringBuilder();
			foreach ( RefPair<int,long> entry in sorted ) {
				sb.Append( entry.LeftItem ).Append( "\t" );
				if ( Game.Instance.planets.Count > entry.LeftItem &&
				     Game.Instance.planets[entry.LeftItem] != null )
					sb.Append( Game.Instance.planets[entry.LeftItem].Name ).Append( "\t" );
				sb.Append( entry.RightItem ).Append( "\n" );
			}
			string toReturn = sb.ToString();
			return toReturn;
		}
	}

	private void RunNextCycle(bool DoRendering) {
		// A frozen loop skips the simulation and also leaves the stopwatches and pause handling
		// untouched.
		if ( FreezeGameLoop )
			return;
		if ( DoProfilingLevel >= ProfilingLevel.Normal )
			Game.ProfilingStopwatchSet.StartRecordingAgainstSample( "Simulation" );
		if ( ( this.RunStatus == global::RunStatus.Running ||
		     this.RunStatus == global::RunStatus.Paused ) &&
		     this.planets.Count > 0 ) {
			// Runs only while Running or Paused, and only when planets exist. A true result ends
			// this call early after the profiling sample is closed.
			if ( RunOneCycleOfSimulation() )
			{
				//the game sim just tripped into a new frame goal, so we don't need to do additional per-frame stuff
				if ( DoProfilingLevel >= ProfilingLevel.Normal )
					Game.ProfilingStopwatchSet.StopRecordingAgainstCurrentSample( "Simulation" );
				return;
			}
		}

		if ( DoProfilingLevel >= ProfilingLevel.Normal )
			Game.ProfilingStopwatchSet.StopRecordingAgainstCurrentSample( "Simulation" );

		// When the processing turn has caught up, the part timer stops. A pending pause then takes
		// effect if no turns are queued or no full run is being done on the current turn.
		if ( this.ProcessingTurn >= this.Turn ) {
			if ( this.turnSWPart.IsRunning ) //additional safety to be sure it's running before we try to stop it
				this.turnSWPart.Stop();
			if ( IsPausing &&
			     ( this.NextTurns.Count == 0 ||
			       !this.DoFullRunOnCurrentTurn ) ) {
				this.IsPausing = false;
				this.SetRunStatus( global::RunStatus.Paused,
				                   false );
			}
		}

		// Both timers stop when nothing is simulating (not Running, and not Paused with a full
		// run) or while waiting on a turn or disconnected. Chart export keeps them running.
		if ( ( this.RunStatus != global::RunStatus.Running &&
		       ( this.RunStatus != global::RunStatus.Paused ||
		         !this.DoFullRunOnCurrentTurn ) )
		     ||
		     ( this.WaitingOnNextTurn ||
		       this.DisconnectedFromServer ) ) {
			if ( !this.IsExportingUnitRelativeChart ) {
				this.turnSWPart.Stop();
				this.turnSWFull.Stop();
			}
		}
	}
}
