/*
 * Each track loads its clip in the constructor and plays on the AudioSource of
 * Game.Instance.musicObj, which every track reaches the same way. EnsurePlaying is called
 * repeatedly: it starts or unpauses the track and raises the volume a step per call. Pause is also
 * called repeatedly and lowers the volume until it reaches silentVolume, then pauses. Destroy
 * stops the source and detaches the clip.
 */
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// One music track played on the "audio" object. The clip comes from Resources/Music/(name); a
/// track fades in while playing and fades out before it pauses. A track that cannot be found stays
/// silent.
/// </summary>
public class GameMusic
{
    public static int LoadedMusicWWWs = 0;
    public static int LoadedMusicWWWErrors = 0;

    public readonly string FullFilename;
    public readonly string PartialFilename;
    public readonly MusicType MusicType;
    private readonly float fadeSeconds;
    private readonly float silentVolume;
    private readonly AudioClip clip;
    private readonly AudioSource source;
    private bool hasStarted = false;
    private bool isPaused = false;

    public GameMusic( string FullFilename, MusicType MusicType, float FadeSeconds, float SilentVolume ) {
        this.FullFilename = FullFilename;
        // The Resources path uses only the bare name: "Music/Theme.ogg" becomes "Theme".
        this.PartialFilename = Path.GetFileNameWithoutExtension( FullFilename );
        this.MusicType = MusicType;
        this.fadeSeconds = FadeSeconds;
        this.silentVolume = SilentVolume;
        this.source = Game.Instance.musicObj.GetComponent<AudioSource>();
        this.clip = (AudioClip)Resources.Load( "Music/" + this.PartialFilename );
        LoadedMusicWWWs++;
        if ( this.clip == null ) LoadedMusicWWWErrors++;
    }

    /// <summary>
    /// A track counts as finished only once it has started and is not paused, so a paused track
    /// never reports finished.
    /// </summary>
    public bool HasFinishedPlaying { get { return this.hasStarted && !this.isPaused && !this.source.isPlaying; } }

    public void EnsurePlaying() {
        if ( this.clip == null ) return;
        float fullVolume = Game.Instance.GameSettings.EffectiveMusicVolume;
        if ( !this.hasStarted ) {
            this.hasStarted = true;
            this.source.clip = this.clip;
            this.source.volume = this.silentVolume;
            this.source.Play();
        } else if ( this.isPaused )
            this.source.UnPause();
        this.isPaused = false;
        // With full volume 0.8, a 2 second fade and a 0.02 second frame, each call adds 0.008
        // until it is capped at 0.8.
        this.source.volume = Math.Min( fullVolume, this.source.volume + fullVolume * Time.deltaTime / this.fadeSeconds );
    }

    public void Pause( float FadeSeconds ) {
        if ( !this.hasStarted || this.isPaused ) return;
        // Fades at the rate the caller gives, not the one set in the constructor.
        this.source.volume -= Game.Instance.GameSettings.EffectiveMusicVolume * Time.deltaTime / FadeSeconds;
        if ( this.source.volume <= this.silentVolume ) {
            this.source.Pause();
            this.isPaused = true;
        }
    }

    public void Destroy() {
        if ( this.hasStarted ) this.source.Stop();
        // The clip is cleared even when the track never started.
        this.source.clip = null;
    }
}
