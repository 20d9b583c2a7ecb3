using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What one draw layer holds for the current frame. DelayedRenderer keeps one per layer, resets
/// them each frame and renders them in layer order. Draws are kept in pooled DelayedRenderers; a
/// layer whose name says BySeries takes draws itself and keeps them the same way, so its series
/// list stays empty. Layers whose names end in Sorted (not Unsorted) are sorted by image and
/// shader before rendering; the others keep the order they were drawn in.
/// </summary>
public class DrawLayerData : ISpriteDrawer
{
    public readonly DrawLayer Layer;
    public readonly bool BySeries;
    private readonly bool isSorted;

    public readonly List<DelayedRenderer> BaseRenderers = new List<DelayedRenderer>();
    private readonly List<DelayedRenderer> rendererPool = new List<DelayedRenderer>();
    public readonly List<SpriteSeries> BaseSeries = new List<SpriteSeries>();
    public readonly List<DelayedSpriteText> BaseTexts = new List<DelayedSpriteText>();
    /// <summary>Index of the last text in use this frame; -1 when none is.</summary>
    public int lastUsedTextIndex = -1;
    public readonly List<Delayed9PartSprite> Sprite9Parts = new List<Delayed9PartSprite>();
    public readonly List<ZenmevelVectorLineBatch> LineBatches = new List<ZenmevelVectorLineBatch>();
    public readonly List<AbstractZenmevelControl> ControlsForInput = new List<AbstractZenmevelControl>();
    public readonly List<AbstractZenmevelWindow> WindowsForInput = new List<AbstractZenmevelWindow>();
    /// <summary>Lowest ZIndexInLayer of the layer's renderers; all of them stay at 0.</summary>
    public int MinZIndexInLayer = 0;

    public DrawLayerData(DrawLayer Layer)
    {
        this.Layer = Layer;
        string name = Layer.ToString();
        this.BySeries = name.Contains("BySeries");
        this.isSorted = name.EndsWith("Sorted") && !name.EndsWith("Unsorted");
    }

    public void Reset()
    {
        this.BaseRenderers.Clear();
        this.lastUsedTextIndex = -1;
        this.Sprite9Parts.Clear();
        this.LineBatches.Clear();
        this.ControlsForInput.Clear();
        this.WindowsForInput.Clear();
    }

    /// <summary>Hands out the next pooled renderer, reset, in draw order.</summary>
    public DelayedRenderer GetNextFreeDelayedRenderer()
    {
        if (this.rendererPool.Count <= this.BaseRenderers.Count)
            this.rendererPool.Add(new DelayedRenderer());
        DelayedRenderer renderer = this.rendererPool[this.BaseRenderers.Count];
        renderer.Reset();
        renderer.DrawIndex = this.BaseRenderers.Count;
        this.BaseRenderers.Add(renderer);
        return renderer;
    }

    public void RegisterLineBatchForDrawing(ZenmevelVectorLineBatch LineBatch)
    {
        this.LineBatches.Add(LineBatch);
    }

    public void SortToOptimize()
    {
        if (this.isSorted)
            this.BaseRenderers.Sort(DelayedRenderer.DelayedRendererSorterNormal);
    }

    public void SetUVUseTypeNone(int GameImageID, IGameImage Image, FinalShaderType FinalShaderType, Vector3 Position, Quaternion Quaternion, Vector3 Scale, Color DiffuseColor, float HueShift)
    {
        this.GetNextFreeDelayedRenderer().SetUVUseTypeNone(GameImageID, Image, FinalShaderType, Position, Quaternion, Scale, DiffuseColor, HueShift);
    }

    public void SetUVUseTypeBasic(int GameImageID, IGameImage Image, FinalShaderType FinalShaderType, Vector3 Position, Quaternion Quaternion, Vector3 Scale, Color DiffuseColor, bool FlipX, bool FlipY, IZenmevelSkews BasicSkews, float HueShift)
    {
        this.GetNextFreeDelayedRenderer().SetUVUseTypeBasic(GameImageID, Image, FinalShaderType, Position, Quaternion, Scale, DiffuseColor, FlipX, FlipY, BasicSkews, HueShift);
    }

    public void SetUVUseTypeExtended(int GameImageID, IGameImage Image, FinalShaderType FinalShaderType, Vector3 Position, Quaternion Quaternion, Vector3 Scale, Color DiffuseColor, bool FlipX, bool FlipY, IZenmevelSkews BasicSkews,
        float DrawWidth, float DrawHeight, float UVX, float UVY, float HueShift, TileType TileType)
    {
        this.GetNextFreeDelayedRenderer().SetUVUseTypeExtended(GameImageID, Image, FinalShaderType, Position, Quaternion, Scale, DiffuseColor, FlipX, FlipY, BasicSkews, DrawWidth, DrawHeight, UVX, UVY, HueShift, TileType);
    }
}
