/*
 * Cycles smoothly through a short list of colors, nudging the red, green and blue channels a small
 * fixed step toward the current target on every Update call. Once all three channels reach the
 * target, the target moves to the next color, wrapping back to the first.
 */
using UnityEngine;
using System;

/// <summary>
/// this is specifically supposed to be a slower color cycle, optimized for when the number 
/// of colors is pretty small.  Eg, cycle between just 3 colors as we move along our path.
/// </summary>
public class ColorCycle {
    public Color[] ColorList;
    public Color CurrentColor;
    public int CurrentColorIndex = 0;
    /// <summary>
    /// The list needs at least one color, since index 0 is read here. Because the index starts on
    /// the color already shown, the first Update immediately moves the target to the next entry.
    /// </summary>
    public ColorCycle(params Color[] ColorList) {
        this.ColorList = ColorList;
        CurrentColor = ColorList[0];
    }
    public void Update() {
        Color goalColor = ColorList[CurrentColorIndex];
        Color currentColor = CurrentColor;
        // Only red, green and blue are compared; alpha is ignored throughout.
        if (currentColor.r == goalColor.r && currentColor.g == goalColor.g && currentColor.b == goalColor.b) {
            CurrentColorIndex++;
            if (CurrentColorIndex >= ColorList.Length)
                CurrentColorIndex = 0;
            goalColor = ColorList[CurrentColorIndex];
        }
        float newR = currentColor.r;
        float newG = currentColor.g;
        float newB = currentColor.b;
        float amount = 0f;
        if (newR != goalColor.r) {
            // Steps 0.01 while the channel is at least 0.01 away, else 0.005, and snaps once
            // within the step, e.g. a gap of 0.008 moves 0.005, then the remaining 0.003 snaps.
            amount = Math.Abs(newR - goalColor.r) >= 0.01f ? 0.01f : 0.005f;
            if (Math.Abs(newR - goalColor.r) <= amount)
                newR = goalColor.r;
            else if (newR > goalColor.r)
                newR -= amount;
            else
                newR += amount;
        }
        if (newG != goalColor.g) {
            amount = Math.Abs(newG - goalColor.g) >= 0.01f ? 0.01f : 0.005f;
            if (Math.Abs(newG - goalColor.g) <= amount)
                newG = goalColor.g;
            else if (newG > goalColor.g)
                newG -= amount;
            else
                newG += amount;
        }
        if (newB != goalColor.b) {
            amount = Math.Abs(newB - goalColor.b) >= 0.01f ? 0.01f : 0.005f;
            if (Math.Abs(newB - goalColor.b) <= amount)
                newB = goalColor.b;
            else if (newB > goalColor.b)
                newB -= amount;
            else
                newB += amount;
        }
        // The three-argument constructor gives alpha 1, so any alpha in ColorList is not carried
        // over.
        CurrentColor = new Color(newR, newG, newB);
    }
}
