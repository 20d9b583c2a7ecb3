using Zenmevel.Universal;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A text label queued during the draw pass and drawn by OnGUI on its last call before the
/// repaint. Entries are pooled; ResetUsage frees them all at the start of each draw cycle.
/// </summary>
public class DelayedGUIText
{
    private static readonly List<DelayedGUIText> pool = new List<DelayedGUIText>();
    private static int usedCount = 0;

    private string Text;
    private int X;
    private int Y;
    private float Width;
    private float Height;
    private Color DiffuseColor;
    private FontType Type;
    private int GUIStyleIndex;
    private bool SuppressDrawingUnderMouse;

    public static void ResetUsage()
    {
        usedCount = 0;
    }

    public static DelayedGUIText GetNextFree()
    {
        if ( usedCount == pool.Count )
            pool.Add( new DelayedGUIText() );
        return pool[usedCount++];
    }

    /// <summary>
    /// A GUIStyleIndex of 0 or more draws the text on a box of that custom style; -1 draws it bare.
    /// </summary>
    public void SetTextToDisplay( string Text, int X, int Y, float Width, float Height, Color DiffuseColor, FontType Type, int GUIStyleIndex, bool SuppressDrawingUnderMouse )
    {
        this.Text = Text;
        this.X = X;
        this.Y = Y;
        this.Width = Width;
        this.Height = Height;
        this.DiffuseColor = DiffuseColor;
        this.Type = Type;
        this.GUIStyleIndex = GUIStyleIndex;
        this.SuppressDrawingUnderMouse = SuppressDrawingUnderMouse;
    }

    public static void RenderAll()
    {
        UnityRenderer R = Game.Instance.renderer;
        ZenmevelPoint mouse = ZenmevelMouseInput.NonGUIInstance.ScreenPoint;
        for ( int i = 0; i < usedCount; i++ )
        {
            DelayedGUIText t = pool[i];
            if ( t.SuppressDrawingUnderMouse && mouse.X >= t.X && mouse.X <= t.X + t.Width && mouse.Y >= t.Y && mouse.Y <= t.Y + t.Height )
                continue;
            if ( t.GUIStyleIndex >= 0 )
                R.DrawGUITextWithBox( t.Text, t.X, t.Y, (int)t.Width, t.DiffuseColor, t.Type, t.GUIStyleIndex );
            else
                R.DrawGUIText( t.Text, t.X, t.Y, t.Width, t.Height, t.DiffuseColor, t.Type );
        }
    }
}
