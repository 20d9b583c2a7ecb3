/*
 * Holds one finished line of the alerts window, built through one of three public constructors
 * that all end in the private one. Every field is set once and is read-only. MessageWidth is
 * measured once, at construction, with the fixed MessageFont.
 */
using UnityEngine;

/// <summary>
/// One line of the alerts window: the message, its colour, the planet a click jumps to, and
/// optional click and mouseover actions. The icon arguments name who is attacked and who attacks.
/// </summary>
public class IncomingWaveInfo
{
    public readonly string Message;
    public readonly Color MessageColor;
    /// <summary>
    /// The same font is used to measure MessageWidth below.
    /// </summary>
    public readonly FontType MessageFont = FontType.ChatText;
    public readonly Planet Planet;
    public readonly ZenmevelProcedureDelegate ClickDelegate;
    public readonly ZenmevelProcedureDelegate MouseoverDelegate;
    public readonly ForegroundObjectType WaveSingleFleetShipType;
    public readonly int MessageWidth;

    /// <summary>
    /// A click-only line, with no planet and no mouseover.
    /// </summary>
    public IncomingWaveInfo( string Message, Color MessageColor, ZenmevelProcedureDelegate ClickDelegate )
        : this( Message, MessageColor, null, ClickDelegate, null, ForegroundObjectType.None )
    {
    }

    /// <summary>
    /// A planet line with an optional mouseover and no click action.
    /// </summary>
    public IncomingWaveInfo( string Message, Color MessageColor, Planet Planet, ZenmevelProcedureDelegate MouseoverDelegate = null )
        : this( Message, MessageColor, Planet, null, MouseoverDelegate, ForegroundObjectType.None )
    {
    }

    public IncomingWaveInfo( string Message, GameImage TargetImage, GameImage TargetBorder, Color TargetColor, GameImage SourceImage, GameImage SourceBorder, Color SourceColor,
        Planet Planet, Color MessageColor, ForegroundObjectType WaveSingleFleetShipType = ForegroundObjectType.None )
        : this( Message, MessageColor, Planet, null, null, WaveSingleFleetShipType )
    {
    }

    private IncomingWaveInfo( string Message, Color MessageColor, Planet Planet, ZenmevelProcedureDelegate ClickDelegate, ZenmevelProcedureDelegate MouseoverDelegate, ForegroundObjectType WaveSingleFleetShipType )
    {
        this.Message = Message;
        this.MessageColor = MessageColor;
        this.Planet = Planet;
        this.ClickDelegate = ClickDelegate;
        this.MouseoverDelegate = MouseoverDelegate;
        this.WaveSingleFleetShipType = WaveSingleFleetShipType;
        // MessageWidth is 0 when Game.Instance.renderer is null. Otherwise it comes from
        // MeasureGUIText with MessageFont.
        this.MessageWidth = Game.Instance.renderer == null ? 0 : Game.Instance.renderer.MeasureGUIText( Message, this.MessageFont ).Width;
    }
}
