/*
 * Gathers sprite draw requests per draw layer and sends them to Unity each frame, either straight
 * away with Graphics.DrawMeshNow or queued with Graphics.DrawMesh. The static side holds a fixed
 * array of per-layer DrawLayerData, pools of materials per blend type, and counters from the last
 * pass. Each pool is reused across frames through a cursor that ResetUsage rewinds. The instance
 * side is one queued sprite draw: a SetUVUseType method fills it, and Render builds its mesh
 * through a shared sprite object and issues the draw. A frame is expected to run ResetUsage, then
 * registration and filling, then SortToOptimize, then RenderAll. RenderAll splits the layers
 * between its two modes at DrawLayer.EffectivelyLast_DMN.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Doubles as a static frame-wide render registry and as the per-sprite record that layers hold in
/// BaseRenderers and sort with DelayedRendererSorterNormal.
/// </summary>
public class DelayedRenderer : ISpriteDrawer
{
    #region Statics
    /// <summary>
    /// Starting Z for the DrawMeshNow pass; RenderAll then walks it downward layer by layer.
    /// </summary>
    public const int MaxZIndexNow = 50000;
    /// <summary>
    /// Starting Z for the queued DrawMesh pass, set above MaxZIndexNow so the two passes occupy
    /// separate depth ranges.
    /// </summary>
    public const int MaxZIndexDelayed = 100000;

    /// <summary>
    /// Indexed by casting a DrawLayer to int; slots stay null until the first ResetUsage fills
    /// them.
    /// </summary>
    public static DrawLayerData[] listsByDrawLayer = new DrawLayerData[100];
    #region ByMaterialType
    /// <summary>
    /// Every pool below pairs a cursor with a list; the cursor is the last slot handed out this
    /// frame, and -1 means none yet.
    /// </summary>
    public static int CurrentMatNormalVectorsIndex = -1;
    /// <summary>
    /// Unkeyed pool: slots are handed out strictly in order and never matched by image.
    /// </summary>
    public static List<Material> matNormalVectors = new List<Material>();
    public static int CurrentMatNormalImmediateIndex = -1;
    /// <summary>
    /// Keyed pools store the GameImageID the material was last assigned to (LeftItem) next to the
    /// material itself (RightItem).
    /// </summary>
    public static List<RefPair<int, Material>> matNormalImmediates = new List<RefPair<int, Material>>();
    public static int CurrentMatNormalDelayedIndex = -1;
    public static List<RefPair<int, Material>> matNormalDelayeds = new List<RefPair<int, Material>>();
    public static int CurrentMatAdditiveIndex = -1;
    public static List<RefPair<int, Material>> matAdditives = new List<RefPair<int, Material>>();
    public static int CurrentMatExperimentalIndex = -1;
    public static List<RefPair<int, Material>> matExperimentals = new List<RefPair<int, Material>>();
    public static int CurrentMatAdditiveDoubleIndex = -1;
    public static List<RefPair<int, Material>> matAdditiveDoubles = new List<RefPair<int, Material>>();
    public static int CurrentMatInverseAdditiveIndex = -1;
    public static List<RefPair<int, Material>> matInverseAdditives = new List<RefPair<int, Material>>();
    public static int CurrentMatMultiplicativeIndex = -1;
    public static List<RefPair<int, Material>> matMultiplicatives = new List<RefPair<int, Material>>();
    public static int CurrentMatHSVIndex = -1;
    public static List<RefPair<int, Material>> matHSVs = new List<RefPair<int, Material>>();
    public static int CurrentMatHSVAdditiveIndex = -1;
    public static List<RefPair<int, Material>> matHSVAdditives = new List<RefPair<int, Material>>();
    public static int CurrentMatPartialBlendIndex = -1;
    public static List<RefPair<int, Material>> matPartialBlends = new List<RefPair<int, Material>>();
    #endregion
    /// <summary>
    /// Statistics from the most recent RenderAll; the Direct set is cleared at the start of a
    /// DrawMeshNow pass, the Indirect set at the start of a queued pass.
    /// </summary>
    public static int LastIndirect_Batches = 0;
    public static int LastIndirect_BatchItems = 0;
    public static int LastDirect_Batches = 0;
    public static int LastDirect_BatchItems = 0;
    public static int LastDirect_MaterialSetCount = 0;
    public static int LastDirect_RendererCount = 0;
    public static int LastIndirect_RendererCount = 0;
    public static int LastDirect_TextCount = 0;
    public static int LastIndirect_TextCount = 0;
    public static int LastExtraDrawCallCount = 0;

    /// <summary>
    /// Running base depth shared by every draw in the current pass; each sprite adds its own
    /// ZIndexInLayer to it.
    /// </summary>
    public static int OuterCurrentZIndex = 0;
    #region Optimization cache
    /// <summary>
    /// Remembers which image and shader were last bound with SetPass, so that consecutive
    /// DrawMeshNow sprites sharing both skip rebinding.
    /// </summary>
    public static int LastGameImageIDForDrawMeshNow = -1;
    public static FinalShaderType LastShaderTypeForDrawMeshNow = FinalShaderType.PartialBlend;
    /// <summary>
    /// One shared block reused by every queued draw; Render clears it before filling so values from
    /// the previous sprite are not carried over.
    /// </summary>
    public static MaterialPropertyBlock ReusablePropertyBlock = new MaterialPropertyBlock();
    #endregion

    /// <summary>
    /// Must run at frame start, before anything is registered, since registration indexes
    /// listsByDrawLayer without checking for null.
    /// </summary>
    public static void ResetUsage()
    {
        DrawLayerData drawLayer;
        // On the first call, empty slots get a new DrawLayerData tagged with the matching enum
        // value; later calls only reset the existing ones, so their lists can be reused.
        for (int i = 0; i < listsByDrawLayer.Length; i++)
        {
            drawLayer = listsByDrawLayer[i];
            if (drawLayer == null)
                listsByDrawLayer[i] = new DrawLayerData((DrawLayer)i);
            else
                drawLayer.Reset();
        }

        #region ByMaterialType
        // Rewinding to -1 makes the next GetNextMat call land on slot 0, so each frame reuses the
        // materials built in earlier frames instead of allocating new ones.
        CurrentMatNormalVectorsIndex = -1;
        CurrentMatNormalImmediateIndex = -1;
        CurrentMatNormalDelayedIndex = -1;
        CurrentMatAdditiveIndex = -1;
        CurrentMatExperimentalIndex = -1;
        CurrentMatAdditiveDoubleIndex = -1;
        CurrentMatInverseAdditiveIndex = -1;
        CurrentMatMultiplicativeIndex = -1;
        CurrentMatHSVIndex = -1;
        CurrentMatHSVAdditiveIndex = -1;
        CurrentMatPartialBlendIndex = -1;
        #endregion

        // The 9-part sprite pool is kept in its own class but follows the same per-frame cursor
        // rule.
        Delayed9PartSprite.CurrentSprite9PartIndex = -1;

        SpriteObjectList.ResetAll();

        // With this setting on, each pool is emptied and its materials destroyed, so the next
        // frame creates fresh ones through the GetNextMat methods.
        if (Game.Instance.GameSettings.DestroyMaterialsBetweenFrames)
        {
            DestroyMaterialsInListOldStyle(matNormalVectors);

            DestroyMaterialsInList(matNormalImmediates);
            DestroyMaterialsInList(matNormalDelayeds);
            DestroyMaterialsInList(matAdditives);
            DestroyMaterialsInList(matExperimentals);
            DestroyMaterialsInList(matAdditiveDoubles);
            DestroyMaterialsInList(matInverseAdditives);
            DestroyMaterialsInList(matMultiplicatives);
            DestroyMaterialsInList(matHSVs);
            DestroyMaterialsInList(matHSVAdditives);
            DestroyMaterialsInList(matPartialBlends);
        }
    }

    private static void DestroyMaterialsInListOldStyle(List<Material> List)
    {
        // Walks backwards so RemoveAt never shifts an entry that has not been visited yet.
        for (int i = List.Count - 1; i >= 0; i--)
        {
            UnityEngine.Object.Destroy(List[i]);
            List.RemoveAt(i);
        }
    }

    private static void DestroyMaterialsInList(List<RefPair<int, Material>> List)
    {
        for( int i = List.Count - 1; i >= 0; i-- )
        {
            UnityEngine.Object.Destroy(List[i].RightItem);
            List.RemoveAt(i);
        }
    }

    /// <summary>
    /// Hands out the next material in order, creating a new one from ssNormal once the list runs
    /// out. For example, with 3 pooled materials, the fourth call after a reset sees cursor 3 equal
    /// to Count and adds a fourth.
    /// </summary>
    public static Material GetNextMatNormalVectors()
    {
        if (Game.Instance.ssNormal == null)
            return null;

        // Incremented before use because the cursor starts at -1.
        CurrentMatNormalVectorsIndex++;
        if (CurrentMatNormalVectorsIndex < matNormalVectors.Count)
            return matNormalVectors[CurrentMatNormalVectorsIndex];
        Material New = new Material(Game.Instance.ssNormal);
        matNormalVectors.Add(New);
        return New;
    }

    #region Simple
    /// <summary>
    /// Keyed pool, but once any entry exists every call returns the first material with its texture
    /// replaced. The cursor therefore only moves on the call that creates that entry.
    /// </summary>
    public static Material GetNextMatNormalImmediate(int GameImageID, Texture2D Tex)
    {
        if (Game.Instance.ssNormal == null)
            return null;

        RefPair<int, Material> Pair;
        // The texture is reassigned on each call, so a caller holding this material sees whatever
        // texture the latest call set.
        if (matNormalImmediates.Count > 0)
        {
            Pair = matNormalImmediates[0];
            Pair.RightItem.mainTexture = Tex;
            return Pair.RightItem;
        }
        // The search covers only slots below the cursor, which are slots handed out earlier this
        // frame.
        for (int i = 0; i < matNormalImmediates.Count && i < CurrentMatNormalImmediateIndex; i++)
        {
            Pair = matNormalImmediates[i];
            if (Pair.LeftItem == GameImageID)
            {
                return Pair.RightItem;
            }
        }
        CurrentMatNormalImmediateIndex++;
        if (CurrentMatNormalImmediateIndex < matNormalImmediates.Count)
        {
            Pair = matNormalImmediates[CurrentMatNormalImmediateIndex];
            Pair.LeftItem = GameImageID;
            Pair.RightItem.mainTexture = Tex;
            return Pair.RightItem;
        }
        Material New = new Material(Game.Instance.ssNormal);
        New.mainTexture = Tex;
        matNormalImmediates.Add(RefPair<int, Material>.Create(GameImageID, New));
        return New;
    }

    /// <summary>
    /// Reuses a material already assigned to this image in the current frame. Otherwise it claims
    /// the next slot, or appends one when the pool is exhausted. For example, after a reset, calls
    /// for ids 7, 9, 7 give slot 0 to id 7 and slot 1 to id 9, and the third call finds id 7 at
    /// slot 0 below cursor 1 and returns it.
    /// </summary>
    public static Material GetNextMatNormalDelayed(int GameImageID, Texture2D Tex)
    {
        if (Game.Instance.ssNormal == null)
            return null;

        RefPair<int, Material> Pair;
        // Returns early without touching the cursor, so a repeated image costs no new slot.
        for (int i = 0; i < matNormalDelayeds.Count && i < CurrentMatNormalDelayedIndex; i++)
        {
            Pair = matNormalDelayeds[i];
            if (Pair.LeftItem == GameImageID)
            {
                return Pair.RightItem;
            }
        }
        // The slot is relabelled and retextured, so whatever image it held in an earlier frame is
        // overwritten.
        CurrentMatNormalDelayedIndex++;
        if (CurrentMatNormalDelayedIndex < matNormalDelayeds.Count)
        {
            Pair = matNormalDelayeds[CurrentMatNormalDelayedIndex];
            Pair.LeftItem = GameImageID;
            Pair.RightItem.mainTexture = Tex;
            return Pair.RightItem;
        }
        // Only reached when every pooled slot is in use; the new pair is labelled with the image
        // so later calls this frame can find it.
        Material New = new Material(Game.Instance.ssNormal);
        New.mainTexture = Tex;
        matNormalDelayeds.Add(RefPair<int, Material>.Create(GameImageID, New));
        return New;
    }

    /// <summary>
    /// Same lookup and slot reuse as GetNextMatNormalDelayed, with its own pool and cursor; the
    /// null check is on ssNormal, and a new material is built from ssAdditive.
    /// </summary>
    public static Material GetNextMatAdditive(int GameImageID, Texture2D Tex)
    {
        if (Game.Instance.ssNormal == null)
            return null;

        RefPair<int, Material> Pair;
        for (int i = 0; i < matAdditives.Count && i < CurrentMatAdditiveIndex; i++)
        {
            Pair = matAdditives[i];
            if (Pair.LeftItem == GameImageID)
            {
                return Pair.RightItem;
            }
        }
        CurrentMatAdditiveIndex++;
        if (CurrentMatAdditiveIndex < matAdditives.Count)
        {
            Pair = matAdditives[CurrentMatAdditiveIndex];
            Pair.LeftItem = GameImageID;
            Pair.RightItem.mainTexture = Tex;
            return Pair.RightItem;
        }
        Material New = new Material(Game.Instance.ssAdditive);
        New.mainTexture = Tex;
        matAdditives.Add(RefPair<int, Material>.Create(GameImageID, New));
        return New;
    }

    /// <summary>
    /// Same pattern, kept apart in matExperimentals; a new material comes from ssExperimental.
    /// </summary>
    public static Material GetNextMatExperimental(int GameImageID, Texture2D Tex)
    {
        if (Game.Instance.ssNormal == null)
            return null;

        RefPair<int, Material> Pair;
        for (int i = 0; i < matExperimentals.Count && i < CurrentMatExperimentalIndex; i++)
        {
            Pair = matExperimentals[i];
            if (Pair.LeftItem == GameImageID)
            {
                return Pair.RightItem;
            }
        }
        CurrentMatExperimentalIndex++;
        if (CurrentMatExperimentalIndex < matExperimentals.Count)
        {
            Pair = matExperimentals[CurrentMatExperimentalIndex];
            Pair.LeftItem = GameImageID;
            Pair.RightItem.mainTexture = Tex;
            return Pair.RightItem;
        }
        Material New = new Material(Game.Instance.ssExperimental);
        New.mainTexture = Tex;
        matExperimentals.Add(RefPair<int, Material>.Create(GameImageID, New));
        return New;
    }

    /// <summary>
    /// Same pattern, kept apart in matAdditiveDoubles; a new material comes from ssAdditiveDouble.
    /// </summary>
    public static Material GetNextMatAdditiveDouble(int GameImageID, Texture2D Tex)
    {
        if (Game.Instance.ssNormal == null)
            return null;

        RefPair<int, Material> Pair;
        for (int i = 0; i < matAdditiveDoubles.Count && i < CurrentMatAdditiveDoubleIndex; i++)
        {
            Pair = matAdditiveDoubles[i];
            if (Pair.LeftItem == GameImageID)
            {
                return Pair.RightItem;
            }
        }
        CurrentMatAdditiveDoubleIndex++;
        if (CurrentMatAdditiveDoubleIndex < matAdditiveDoubles.Count)
        {
            Pair = matAdditiveDoubles[CurrentMatAdditiveDoubleIndex];
            Pair.LeftItem = GameImageID;
            Pair.RightItem.mainTexture = Tex;
            return Pair.RightItem;
        }
        Material New = new Material(Game.Instance.ssAdditiveDouble);
        New.mainTexture = Tex;
        matAdditiveDoubles.Add(RefPair<int, Material>.Create(GameImageID, New));
        return New;
    }

    /// <summary>
    /// Same pattern, kept apart in matInverseAdditives; a new material comes from
    /// ssInverseAdditive.
    /// </summary>
    public static Material GetNextMatInverseAdditive(int GameImageID, Texture2D Tex)
    {
        if (Game.Instance.ssNormal == null)
            return null;

        RefPair<int, Material> Pair;
        for (int i = 0; i < matInverseAdditives.Count && i < CurrentMatInverseAdditiveIndex; i++)
        {
            Pair = matInverseAdditives[i];
            if (Pair.LeftItem == GameImageID)
            {
                return Pair.RightItem;
            }
        }
        CurrentMatInverseAdditiveIndex++;
        if (CurrentMatInverseAdditiveIndex < matInverseAdditives.Count)
        {
            Pair = matInverseAdditives[CurrentMatInverseAdditiveIndex];
            Pair.LeftItem = GameImageID;
            Pair.RightItem.mainTexture = Tex;
            return Pair.RightItem;
        }
        Material New = new Material(Game.Instance.ssInverseAdditive);
        New.mainTexture = Tex;
        matInverseAdditives.Add(RefPair<int, Material>.Create(GameImageID, New));
        return New;
    }

    /// <summary>
    /// Same pattern, kept apart in matMultiplicatives; a new material comes from ssMultiplicative.
    /// </summary>
    public static Material GetNextMatMultiplicative(int GameImageID, Texture2D Tex)
    {
        if (Game.Instance.ssNormal == null)
            return null;

        RefPair<int, Material> Pair;
        for (int i = 0; i < matMultiplicatives.Count && i < CurrentMatMultiplicativeIndex; i++)
        {
            Pair = matMultiplicatives[i];
            if (Pair.LeftItem == GameImageID)
            {
                return Pair.RightItem;
            }
        }
        CurrentMatMultiplicativeIndex++;
        if (CurrentMatMultiplicativeIndex < matMultiplicatives.Count)
        {
            Pair = matMultiplicatives[CurrentMatMultiplicativeIndex];
            Pair.LeftItem = GameImageID;
            Pair.RightItem.mainTexture = Tex;
            return Pair.RightItem;
        }
        Material New = new Material(Game.Instance.ssMultiplicative);
        New.mainTexture = Tex;
        matMultiplicatives.Add(RefPair<int, Material>.Create(GameImageID, New));
        return New;
    }

    /// <summary>
    /// Same pattern, kept apart in matHSVs; a new material comes from ssHSV.
    /// </summary>
    public static Material GetNextMatHSV(int GameImageID, Texture2D Tex)
    {
        if (Game.Instance.ssNormal == null)
            return null;

        RefPair<int, Material> Pair;
        for (int i = 0; i < matHSVs.Count && i < CurrentMatHSVIndex; i++)
        {
            Pair = matHSVs[i];
            if (Pair.LeftItem == GameImageID)
            {
                return Pair.RightItem;
            }
        }
        CurrentMatHSVIndex++;
        if (CurrentMatHSVIndex < matHSVs.Count)
        {
            Pair = matHSVs[CurrentMatHSVIndex];
            Pair.LeftItem = GameImageID;
            Pair.RightItem.mainTexture = Tex;
            return Pair.RightItem;
        }
        Material New = new Material(Game.Instance.ssHSV);
        New.mainTexture = Tex;
        matHSVs.Add(RefPair<int, Material>.Create(GameImageID, New));
        return New;
    }

    /// <summary>
    /// Same pattern, kept apart in matHSVAdditives; a new material comes from ssHSVAdditive.
    /// </summary>
    public static Material GetNextMatHSVAdditive(int GameImageID, Texture2D Tex)
    {
        if (Game.Instance.ssNormal == null)
            return null;

        RefPair<int, Material> Pair;
        for (int i = 0; i < matHSVAdditives.Count && i < CurrentMatHSVAdditiveIndex; i++)
        {
            Pair = matHSVAdditives[i];
            if (Pair.LeftItem == GameImageID)
            {
                return Pair.RightItem;
            }
        }
        CurrentMatHSVAdditiveIndex++;
        if (CurrentMatHSVAdditiveIndex < matHSVAdditives.Count)
        {
            Pair = matHSVAdditives[CurrentMatHSVAdditiveIndex];
            Pair.LeftItem = GameImageID;
            Pair.RightItem.mainTexture = Tex;
            return Pair.RightItem;
        }
        Material New = new Material(Game.Instance.ssHSVAdditive);
        New.mainTexture = Tex;
        matHSVAdditives.Add(RefPair<int, Material>.Create(GameImageID, New));
        return New;
    }

    /// <summary>
    /// Same pattern, kept apart in matPartialBlends; a new material comes from ssPartialBlend.
    /// </summary>
    public static Material GetNextMatPartialBlend(int GameImageID, Texture2D Tex)
    {
        if (Game.Instance.ssNormal == null)
            return null;

        RefPair<int, Material> Pair;
        for (int i = 0; i < matPartialBlends.Count && i < CurrentMatPartialBlendIndex; i++)
        {
            Pair = matPartialBlends[i];
            if (Pair.LeftItem == GameImageID)
            {
                return Pair.RightItem;
            }
        }
        CurrentMatPartialBlendIndex++;
        if (CurrentMatPartialBlendIndex < matPartialBlends.Count)
        {
            Pair = matPartialBlends[CurrentMatPartialBlendIndex];
            Pair.LeftItem = GameImageID;
            Pair.RightItem.mainTexture = Tex;
            return Pair.RightItem;
        }
        Material New = new Material(Game.Instance.ssPartialBlend);
        New.mainTexture = Tex;
        matPartialBlends.Add(RefPair<int, Material>.Create(GameImageID, New));
        return New;
    }
    #endregion

    #region Registration
    /// <summary>
    /// Returns null for a layer whose slot ResetUsage has not filled yet.
    /// </summary>
    public static DrawLayerData GetDrawLayer(DrawLayer Layer)
    {
        return listsByDrawLayer[(int)Layer];
    }

    /// <summary>
    /// Throws on a null slot, so it is only valid after ResetUsage has run.
    /// </summary>
    public static void RegisterControlForInputInLayer(DrawLayer Layer, AbstractZenmevelControl c)
    {
        listsByDrawLayer[(int)Layer].ControlsForInput.Add(c);
    }

    /// <summary>
    /// Overload for windows; they go into a separate list from plain controls in the same layer.
    /// </summary>
    public static void RegisterControlForInputInLayer(DrawLayer Layer, AbstractZenmevelWindow c)
    {
        listsByDrawLayer[(int)Layer].WindowsForInput.Add(c);
    }

    /// <summary>
    /// Hands the batch to the layer, which owns how it stores it; RenderAll later reads it back
    /// from LineBatches.
    /// </summary>
    public static void RegisterLineBatchForDrawingInLayer(DrawLayer Layer, ZenmevelVectorLineBatch lb)
    {
        listsByDrawLayer[(int)Layer].RegisterLineBatchForDrawing(lb);
    }
    #endregion

    #region Rendering
    /// <summary>
    /// Lets each layer reorder its own contents, typically by the sorters below, so that draws
    /// sharing an image and shader sit next to each other.
    /// </summary>
    public static void SortToOptimize()
    {
        DrawLayerData drawLayer;
        for(int i = 0; i < listsByDrawLayer.Length; i++)
        {
            drawLayer = listsByDrawLayer[i];
            if (drawLayer == null)
                continue;

            drawLayer.SortToOptimize();
        }
    }
    /// <summary>
    /// Called with true for layers after EffectivelyLast_DMN, drawn immediately, and with false for
    /// layers before it, queued. Each call walks from the highest Z downward.
    /// </summary>
    public static void RenderAll(bool UseDrawMeshNow)
    {
        // Both passes start high and move down, so earlier layers sit at larger Z than later ones.
        if (UseDrawMeshNow)
            OuterCurrentZIndex = MaxZIndexNow;
        else
            OuterCurrentZIndex = MaxZIndexDelayed;

        // Only the counters of the pass being run are cleared, so after both passes run, each set
        // still holds its own figures.
        if(UseDrawMeshNow)
        {
            LastDirect_MaterialSetCount = 0;
            LastDirect_RendererCount = 0;
            LastDirect_TextCount = 0;
            LastDirect_Batches = 0;
            LastDirect_BatchItems = 0;
        }
        else
        {
            LastIndirect_Batches = 0;
            LastIndirect_BatchItems = 0;
            LastIndirect_RendererCount = 0;
            LastIndirect_TextCount = 0;
        }

        // Forces the first DrawMeshNow sprite of the pass to bind its material.
        LastGameImageIDForDrawMeshNow = -1;
        LastShaderTypeForDrawMeshNow = FinalShaderType.PartialBlend;

        DrawLayerData drawLayer;
        SpriteSeries spriteSeries;
        DelayedRenderer delayedRenderer;
        DelayedSpriteText delayedSpriteText;
        Delayed9PartSprite delayed9PartSprite;
        ZenmevelVectorLineBatch lineBatch;
        DrawLayer loopLayer;

        // Starts at index 1, so layer 0 is never drawn.
        for (int i = 1; i < listsByDrawLayer.Length; i++)
        {
            drawLayer = listsByDrawLayer[i];
            if (drawLayer == null)
                continue;

            loopLayer = (DrawLayer)i;
            // The two modes split the layers: the immediate pass skips everything up to and
            // including EffectivelyLast_DMN, and the queued pass stops at it. That layer itself is
            // drawn by neither.
            if (UseDrawMeshNow)
            {
                if (loopLayer <= DrawLayer.EffectivelyLast_DMN)
                    continue;
            }
            else
            {
                if (loopLayer >= DrawLayer.EffectivelyLast_DMN)
                    break; //there is nothing more here for us; break once, rather than continuing all the way down
            }
            //Things in theory should be drawn from largest Z index to lowest

            if (drawLayer.Sprite9Parts.Count > 0)
            {
                // Clearing the bind cache makes the first sprite after the 9-part sprites bind its
                // own material again.
                LastShaderTypeForDrawMeshNow = FinalShaderType.PartialBlend;
                LastGameImageIDForDrawMeshNow = -1;
                for (int q = 0; q < drawLayer.Sprite9Parts.Count; q++)
                {
                    delayed9PartSprite = drawLayer.Sprite9Parts[q];
                    LastDirect_RendererCount++;
                    delayed9PartSprite.RenderUseDrawMeshNow(OuterCurrentZIndex);
                }
                // Only the queued pass can reach this with a lower layer; the 9-part sprites are
                // still drawn immediately, and the message is posted to the game's debug text.
                if (loopLayer < DrawLayer.EffectivelyLast_DMN)
                    Game.Instance.DebugText = "Sprite9Parts at layer "+loopLayer+" -- these will flicker!";
            }
            // Line batches always go through the immediate helper, whichever pass is running.
            if (drawLayer.LineBatches.Count > 0)
            {
                for (int q = 0; q < drawLayer.LineBatches.Count; q++)
                {
                    lineBatch = drawLayer.LineBatches[q];
                    RenderVectorLineBatchViaDrawMeshNow(lineBatch);
                }
                if (loopLayer < DrawLayer.EffectivelyLast_DMN)
                    Game.Instance.DebugText = "LineBatches at layer " + loopLayer + " -- these will flicker!";
            }

            // Cleared before each group of the layer (series, renderers, texts), so the first item
            // of each group binds its material.
            LastShaderTypeForDrawMeshNow = FinalShaderType.PartialBlend;
            LastGameImageIDForDrawMeshNow = -1;
            // Batch statistics count one batch per series plus every item in it, e.g. two series
            // of 4 and 6 items add 2 batches and 10 items.
            for (int q = 0; q < drawLayer.BaseSeries.Count; q++)
            {
                spriteSeries = drawLayer.BaseSeries[q];
                if (UseDrawMeshNow)
                {
                    LastDirect_Batches++;
                    LastDirect_BatchItems += spriteSeries.Items.Count;
                }
                else
                {
                    LastIndirect_Batches++;
                    LastIndirect_BatchItems += spriteSeries.Items.Count;
                }
                spriteSeries.Render(UseDrawMeshNow);
            }

            LastShaderTypeForDrawMeshNow = FinalShaderType.PartialBlend;
            LastGameImageIDForDrawMeshNow = -1;
            // Each DelayedRenderer handles its own binding through the shared cache, so sorted
            // neighbours with the same image and shader bind only once in immediate mode.
            for (int q = 0; q < drawLayer.BaseRenderers.Count; q++)
            {
                delayedRenderer = drawLayer.BaseRenderers[q];

                delayedRenderer.Render(UseDrawMeshNow);
            }

            // Texts past lastUsedTextIndex are stale entries kept for reuse; a negative index
            // means none are in use this frame.
            if (drawLayer.BaseTexts.Count > 0 && drawLayer.lastUsedTextIndex >= 0)
            {
                LastShaderTypeForDrawMeshNow = FinalShaderType.PartialBlend;
                LastGameImageIDForDrawMeshNow = -1;
                for (int q = 0; q < drawLayer.BaseTexts.Count; q++)
                {
                    // lastUsedTextIndex is inclusive: with index 2, entries 0, 1 and 2 are drawn.
                    if (q > drawLayer.lastUsedTextIndex)
                        break;
                    delayedSpriteText = drawLayer.BaseTexts[q];
                    delayedSpriteText.Render(OuterCurrentZIndex, UseDrawMeshNow);
                }
            }
            // Moves the base Z for the next layer by the layer's reported minimum and then one
            // more, so with a minimum of 0 the Z goes 100000, 99999, 99998 across layers in the
            // queued pass.
            OuterCurrentZIndex += drawLayer.MinZIndexInLayer;
            OuterCurrentZIndex--;
        }
    }
    #endregion

    #region For Sorting
    /// <summary>
    /// Groups series by image id, then by shader, so identical material setups end up adjacent.
    /// </summary>
    public static int SpriteSeriesSorter(SpriteSeries dr1, SpriteSeries dr2)
    {
        if (dr1.Image.id < dr2.Image.id)
            return -1;
        else if (dr1.Image.id > dr2.Image.id)
            return 1;

        if (dr1.Shader < dr2.Shader)
            return -1;
        else if (dr1.Shader > dr2.Shader)
            return 1;

        return 0;
    }

    /// <summary>
    /// Orders by image id, then by shader type, then by DrawIndex. Items with the same image and
    /// shader therefore keep their requested draw order.
    /// </summary>
    public static int DelayedRendererSorterNormal(DelayedRenderer dr1, DelayedRenderer dr2)
    {
        if (dr1.GameImageID < dr2.GameImageID)
            return -1;
        else if (dr1.GameImageID > dr2.GameImageID)
            return 1;

        // The shader comparison is skipped if either side's image asks for it, so such images fall
        // straight through to draw order.
        if (!dr1.ShouldSkipSortingBasedOnShader && !dr2.ShouldSkipSortingBasedOnShader)
        {
            if (dr1.FinalShaderType < dr2.FinalShaderType)
                return -1;
            else if (dr1.FinalShaderType > dr2.FinalShaderType)
                return 1;
        }

        // Only dr1's flag decides the direction. For example, with the flag set, DrawIndex 7 sorts
        // before DrawIndex 3; without it, 3 comes first.
        if (dr1.ShouldInvertSortingBasedOnDrawOrder)
        {
            if (dr1.DrawIndex < dr2.DrawIndex)
                return 1;
            else if (dr1.DrawIndex > dr2.DrawIndex)
                return -1;
        }
        else
        {
            if (dr1.DrawIndex < dr2.DrawIndex)
                return -1;
            else if (dr1.DrawIndex > dr2.DrawIndex)
                return 1;
        }

        return 0;
    }



    /// <summary>
    /// Names for the comparer results: negative puts dr1 first, positive puts dr2 first, zero
    /// leaves them equal.
    /// </summary>
    const int PREFER_DR_1 = -1;
    const int PREFER_DR_2 = 1;
    const int PREFER_NEITHER_DR = 0;
    #endregion

    #region Instance
    /// <summary>
    /// Requested draw order used by the sorter and compared in Render against the debug-selected
    /// index.
    /// </summary>
    public int DrawIndex = 1000000;
    public int ZIndexInLayer = 0;
    /// <summary>
    /// Both flags are copied from the image in each SetUVUseType call, so they follow whichever
    /// image was assigned last.
    /// </summary>
    private bool ShouldSkipSortingBasedOnShader = false;
    private bool ShouldInvertSortingBasedOnDrawOrder = false;
    #region Reset Vars
    /// <summary>
    /// The fields in this region are rewritten on each use through one of the SetUVUseType methods.
    /// </summary>
    private int GameImageID;
    private IGameImage Image;
    public GameImageIndexer Indexer;
    private FinalShaderType FinalShaderType;
    private UnityEngine.Color DiffuseColor;
    private IZenmevelSkews BasicSkews;

    private UVUseType UVUseType = UVUseType.None;

    private TileType TileType = TileType.XY;
    private float UVX;
    private float UVY;
    private bool FlipX = false;
    private bool FlipY = false;

    private Vector3 BasePosition;
    private Quaternion BaseQuaternion;
    private Vector3 BaseScale;

    private float DrawWidth = 0f;
    private float DrawHeight = 0f;

    private float HueShift;
    private bool SetsHSV;
    #endregion
    public DelayedRenderer()
    {
    }
    /// <summary>
    /// Clears identity and UV state but leaves transform, color, flip and size fields as they were;
    /// a SetUVUseType call overwrites those before the next Render.
    /// </summary>
    public void Reset()
    {
        GameImageID = 0;
        ZIndexInLayer = 0;
        Image = null;
        Indexer = null;
        FinalShaderType = FinalShaderType.Normal;
        BasicSkews = null;
        UVUseType = UVUseType.None;
    }

    /// <summary>
    /// Plain sprite with default UVs. Image must be non-null, since its sorting flags are read
    /// right away.
    /// </summary>
    public void SetUVUseTypeNone(int GameImageID, IGameImage Image, FinalShaderType FinalShaderType, Vector3 Position, Quaternion Quaternion, Vector3 Scale, Color DiffuseColor, float HueShift)
    {
        UVUseType = UVUseType.None;
        this.GameImageID = GameImageID;
        this.Image = Image;
        ShouldSkipSortingBasedOnShader = this.Image.ShouldSkipSortingBasedOnShader;
        ShouldInvertSortingBasedOnDrawOrder = this.Image.ShouldInvertSortingBasedOnDrawOrder;
        this.FinalShaderType = FinalShaderType;
        this.BasePosition = Position;
        this.BaseQuaternion = Quaternion;
        this.BaseScale = Scale;
        this.DiffuseColor = DiffuseColor;
        FlipX = false;
        FlipY = false;
        this.HueShift = HueShift;

        // An indexer image needs sub-rectangle UVs, so the draw is switched to the Basic path
        // instead of None.
        if (this.Image is GameImageIndexer)
        {
            Indexer = (GameImageIndexer)this.Image;
            UVUseType = UVUseType.Basic;
        }

        // Only the two HSV shader types read a hue shift, so only they mark the draw as needing
        // per-sprite hue state.
        switch (this.FinalShaderType)
        {
            case FinalShaderType.HSV:
            case FinalShaderType.HSVAdditive:
                SetsHSV = true;
                break;
            default:
                SetsHSV = false;
                break;
        }
    }

    /// <summary>
    /// Basic UV path with flipping and skews; everything else matches SetUVUseTypeNone.
    /// </summary>
    public void SetUVUseTypeBasic(int GameImageID, IGameImage Image, FinalShaderType FinalShaderType, Vector3 Position, Quaternion Quaternion, Vector3 Scale, Color DiffuseColor, bool FlipX, bool FlipY, IZenmevelSkews BasicSkews, float HueShift)
    {
        UVUseType = UVUseType.Basic;
        this.GameImageID = GameImageID;
        this.Image = Image;
        ShouldSkipSortingBasedOnShader = this.Image.ShouldSkipSortingBasedOnShader;
        ShouldInvertSortingBasedOnDrawOrder = this.Image.ShouldInvertSortingBasedOnDrawOrder;
        this.FinalShaderType = FinalShaderType;
        this.BasePosition = Position;
        this.BaseQuaternion = Quaternion;
        this.BaseScale = Scale;
        this.DiffuseColor = DiffuseColor;
        this.FlipX = FlipX;
        this.FlipY = FlipY;
        this.BasicSkews = BasicSkews;
        this.HueShift = HueShift;

        // Indexer is only assigned when the image is an indexer; otherwise it keeps its previous
        // value, which Reset clears to null.
        if (this.Image is GameImageIndexer)
            Indexer = (GameImageIndexer)this.Image;

        switch (this.FinalShaderType)
        {
            case FinalShaderType.HSV:
            case FinalShaderType.HSVAdditive:
                SetsHSV = true;
                break;
            default:
                SetsHSV = false;
                break;
        }
    }

    /// <summary>
    /// Extended path for tiled or partial UVs, adding draw size, UV offsets and tile type to the
    /// basic settings.
    /// </summary>
    public void SetUVUseTypeExtended(int GameImageID, IGameImage Image, FinalShaderType FinalShaderType, Vector3 Position, Quaternion Quaternion, Vector3 Scale, Color DiffuseColor, bool FlipX, bool FlipY, IZenmevelSkews BasicSkews,
        float DrawWidth, float DrawHeight, float UVX, float UVY, float HueShift, TileType TileType)
    {
        UVUseType = UVUseType.ExtendedTiled;
        this.GameImageID = GameImageID;
        this.Image = Image;
        ShouldSkipSortingBasedOnShader = this.Image.ShouldSkipSortingBasedOnShader;
        ShouldInvertSortingBasedOnDrawOrder = this.Image.ShouldInvertSortingBasedOnDrawOrder;
        this.FinalShaderType = FinalShaderType;
        this.BasePosition = Position;
        this.BaseQuaternion = Quaternion;
        this.BaseScale = Scale;
        this.DiffuseColor = DiffuseColor;
        this.FlipX = FlipX;
        this.FlipY = FlipY;
        this.BasicSkews = BasicSkews;

        this.DrawWidth = DrawWidth;
        this.DrawHeight = DrawHeight;
        this.UVX = UVX;
        this.UVY = UVY;
        this.HueShift = HueShift;
        this.TileType = TileType;

        // Same rule as the Basic setter: a non-indexer image leaves Indexer untouched.
        if (this.Image is GameImageIndexer)
        {
            Indexer = (GameImageIndexer)this.Image;
        }

        switch (this.FinalShaderType)
        {
            case FinalShaderType.HSV:
            case FinalShaderType.HSVAdditive:
                SetsHSV = true;
                break;
            default:
                SetsHSV = false;
                break;
        }
    }
    #endregion

    #region Rendering
    public static void RenderVectorLineBatchViaDrawMeshNow(ZenmevelVectorLineBatch Line)
    {
    }

    /// <summary>
    /// Builds the mesh for this draw and either draws it now with the bound material or queues it
    /// with Graphics.DrawMesh at the current layer depth.
    /// </summary>
    public void Render(bool UseDrawMeshNow)
    {
        // True only for the sprite selected for debugging; it is then drawn white and its steps
        // are logged.
        bool Continue = this.DrawIndex == UnityRenderer.Debug_LastDebugDrawnIndex;

        if (Continue)
            this.DiffuseColor = ColorMath.White; //so we can see it!

        if (Continue)
            ZenmevelDebugging.ZenmevelDebugLog("DelayedRenderer.Render:debug:2a", Verbosity.Silent);
        if (Image == null)
            return;

        if (Continue)
            ZenmevelDebugging.ZenmevelDebugLog("DelayedRenderer.Render:debug:2b", Verbosity.Silent);
        // The image decides which material to use for this shader and mode; without one, nothing
        // is drawn.
        Material mat = Image.GetMaterial(FinalShaderType, UseDrawMeshNow);
        if (mat == null)
            return;

        // Applies the image's scale to both axes of the shared material's main texture.
        mat.mainTextureScale = new Vector2(Image.TextureScale, Image.TextureScale);
        Color Diffuse = DiffuseColor;

        // For InverseAdditive the vertex color stays white, and the diffuse is applied instead
        // through the material color or the property block.
        switch (FinalShaderType)
        {
            case FinalShaderType.InverseAdditive:
                Diffuse = Color.white;
                break;
        }

        Mesh Mesh = null;
        switch (UVUseType)
        {
            case UVUseType.None:
                SpriteObjectNone none = Game.Instance.GetSpriteNoneForImage(Image,UseDrawMeshNow);
                none.InitMeshNone();
                Mesh = none.MeshNone;
                none.SetColor(Diffuse);
                none.CalcSizeMeshNone(Image.SpriteWidth, Image.SpriteHeight);
                break;
            case UVUseType.Basic:
                SpriteObjectBasic basic = Game.Instance.GetSpriteBasicForImage(Image,UseDrawMeshNow);
                basic.InitMeshBasic();

                // Flip changes, or an indexer on either side, trigger a UV rebuild; sprites with
                // no indexer and unchanged flips keep the mesh's existing UVs.
                if (basic.BasicFlipX != FlipX || basic.BasicFlipY != FlipY || basic.BasicIndexer != null || Indexer != null)
                {
                    basic.BasicFlipX = FlipX;
                    basic.BasicFlipY = FlipY;
                    basic.BasicIndexer = Indexer;
                    basic.SetUVsMeshBasic();
                }
                basic.BasicSkews = BasicSkews;
                basic.CalcSizeMeshBasic(Image.SpriteWidth, Image.SpriteHeight);
                basic.SetColor(Diffuse);
                Mesh = basic.MeshBasic;
                break;
            case UVUseType.ExtendedTiled:
                //Extended mesh here
                SpriteObjectExtended extended = Game.Instance.GetSpriteExtendedForImage(Image,UseDrawMeshNow);
                extended.InitMeshExtended();

                // Cleared first so an indexer left by an earlier image on this shared sprite
                // object cannot leak into this draw.
                extended.BasicIndexer = null;
                if (Indexer != null)
                    extended.BasicIndexer = Indexer;

                extended.ExtendedDrawWidth = DrawWidth;
                extended.ExtendedDrawHeight = DrawHeight;
                extended.ExtendedUVX = UVX;
                extended.ExtendedUVY = UVY;
                extended.ExtendedFlipX = FlipX;
                extended.ExtendedFlipY = FlipY;
                extended.ExtendedTileType = TileType;
                // The extended UVs depend on the image's sprite size plus the draw size, offsets
                // and tile type set just above, so all of those must be set before this call.
                extended.SetUVsMeshExtended(Image.SpriteWidth, Image.SpriteHeight);
                extended.SetColor(Diffuse);
                extended.BasicSkews = BasicSkews;
                extended.CalcSizeMeshExtended();
                Mesh = extended.MeshExtended;
                break;
        }

        // Only reached if UVUseType matched no case or the sprite object produced no mesh; the
        // draw is dropped with a visible log.
        if (Mesh == null)
        {
            ZenmevelDebugging.ZenmevelDebugLog("null mesh!",Verbosity.Displayed);
            return;
        }

        if (Continue)
            ZenmevelDebugging.ZenmevelDebugLog("DelayedRenderer.Render:debug:2c", Verbosity.Silent);

        // Immediate mode draws against whatever pass SetPass last bound, so binding is skipped
        // when image and shader match the previous draw.
        if (UseDrawMeshNow)
        {
            // HSV draws always rebind, because the hue shift can differ per sprite even with the
            // same image.
            if (GameImageID != LastGameImageIDForDrawMeshNow || FinalShaderType != LastShaderTypeForDrawMeshNow || SetsHSV )
            {
                LastGameImageIDForDrawMeshNow = GameImageID;
                LastShaderTypeForDrawMeshNow = FinalShaderType;
                switch (FinalShaderType)
                {
                    case FinalShaderType.InverseAdditive:
                        mat.color = DiffuseColor;
                        break;
                    default:
                        mat.color = Color.white;
                        break;
                }

                if (SetsHSV)
                    mat.SetFloat("_HueShift", HueShift);

                // SetPass binds the color and hue shift just set. The material color is then
                // returned to white so other users of this shared material do not inherit this
                // sprite's diffuse.
                mat.SetPass(0);
                mat.color = Color.white;
                LastDirect_MaterialSetCount++;
            }

            // Depth is the pass base plus the sprite's own offset, e.g. a base of 49998 with
            // ZIndexInLayer 3 gives z 50001.
            Matrix4x4 trs = Matrix4x4.TRS(new Vector3(BasePosition.x, BasePosition.y, (float)(OuterCurrentZIndex + ZIndexInLayer)), BaseQuaternion, BaseScale);
            if (Continue)
                ZenmevelDebugging.ZenmevelDebugLog("DelayedRenderer.Render:debug:2d", Verbosity.Silent);

            Graphics.DrawMeshNow(Mesh, trs);
            LastDirect_RendererCount++;
        }
        else
        {
            // The property block is used only when a per-sprite value is needed; otherwise the
            // plain DrawMesh overload is used.
            bool UsedPropertyBlock = false;
            Matrix4x4 trs = Matrix4x4.TRS(new Vector3(BasePosition.x, BasePosition.y, (float)(OuterCurrentZIndex + ZIndexInLayer)), BaseQuaternion, BaseScale);
            switch (FinalShaderType)
            {
                case FinalShaderType.InverseAdditive:
                    // Clearing only on first use lets the InverseAdditive color and the HSV hue
                    // share one block for the same draw.
                    if (!UsedPropertyBlock)
                    {
                        ReusablePropertyBlock.Clear();
                        UsedPropertyBlock = true;
                    }
                    ReusablePropertyBlock.AddColor("_Color", DiffuseColor);
                    break;
            }

            // Same first-use clearing, so a hue-only draw also starts from an empty block.
            if (SetsHSV)
            {
                if (!UsedPropertyBlock)
                {
                    ReusablePropertyBlock.Clear();
                    UsedPropertyBlock = true;
                }
                ReusablePropertyBlock.AddFloat("_HueShift", HueShift);
            }

            // Both branches queue the mesh on layer 0 with the shared material; the second one
            // adds the per-sprite color or hue through the block.
            if (UsedPropertyBlock)
            {
                if (Continue)
                    ZenmevelDebugging.ZenmevelDebugLog("DelayedRenderer.Render:debug:2e:" + DiffuseColor + ":" + HueShift + ":" + trs, Verbosity.Silent);
                Graphics.DrawMesh(Mesh, trs, mat, 0, null, 0, ReusablePropertyBlock);
            }
            else
            {
                if (Continue)
                    ZenmevelDebugging.ZenmevelDebugLog("DelayedRenderer.Render:debug:2e:" + DiffuseColor + ":" + HueShift + ":" + trs, Verbosity.Silent);
                Graphics.DrawMesh(Mesh, trs, mat, 0);
            }
            LastIndirect_RendererCount++;
        }
    }
    #endregion
    #endregion
}
