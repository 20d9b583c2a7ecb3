/*
 * Fills the scores tab rows for ten player slots, keeps an ordered list of resource-flow sort
 * comparers, and handles clicks and mouseovers on the resource-flow grid. Choosing a sort column
 * moves its comparer to the front of the list, so it becomes the primary sort. Grid row 0 is a
 * header, so grid row N maps to resourceFlowData[N-1].
 */
using System;
using UnityEngine;

public partial class InGameStatsWindow : AbstractZenmevelWindow {
  private void PrepareForShowingScoresTab() {
    Player player;
    for (int i = 0; i < 10; i++) {
      player = Game.Instance.players[i];
      // Slots without a human or AI player show the disabled text, and every other control in that
      // row is hidden.
      if (!player.GetIsHumanOrAIPlayerInTheGame()) {
        scoresPlayerNameLabels[i].SetText(Language.Score_Disabled);
        scoresPlayerScoreLabels[i].IsVisible = false;
        scoresPlayerScoreRawLabels[i].IsVisible = false;
        scoresPlayerColorLabels[i].IsVisible = false;
        scoresPlayerStatusLabels[i].IsVisible = false;
        scoresPlayerFPSLabels[i].IsVisible= false;
        scoresPlayerCurrentlyViewingButtons[i].IsVisible = false;
        scoresPlayerSwitchUIToButtons[i].IsVisible = false;
      } else {
        // If either hide flag is set, the shown name is built from those flags instead of the
        // stored name.
        if ( player.HideAITypeOnGalaxyStats || player.HideAIDifficultyOnGalaxyStats )
          scoresPlayerNameLabels[i].SetText(player.ComputeAIPlayerName(player.HideAITypeOnGalaxyStats, player.HideAIDifficultyOnGalaxyStats));
        else
          scoresPlayerNameLabels[i].SetText(player.Name);
        scoresPlayerScoreLabels[i].IsVisible = true;
        scoresPlayerScoreRawLabels[i].IsVisible = true;
        scoresPlayerColorLabels[i].IsVisible = true;
        scoresPlayerColorLabels[i].SetTexture(ColorMath.GetSolidColorTexture_SideLength16_Alpha1(player.Color));
        scoresPlayerStatusLabels[i].IsVisible = true;
        // FPS and currently-viewing controls appear only for Player slots, while the switch-UI
        // button also appears for Closed slots.
        scoresPlayerFPSLabels[i].IsVisible = player.Type == PlayerType.Player;
        scoresPlayerCurrentlyViewingButtons[i].IsVisible = player.Type == PlayerType.Player;
        scoresPlayerSwitchUIToButtons[i].IsVisible = player.Type == PlayerType.Player || player.Type == PlayerType.Closed;
      }
    }

    performanceModeSelect.SetSelectedItem(Game.Instance.Options.Performance);
    performanceModeSelect.SetSelectionToFirstItemIfCurrentlyNull();
  }

  private void UpdateComparerList(ResourceFlowBreakoutLineItemComparer matchingAscendingComparer, ResourceFlowBreakoutLineItemComparer matchingDescendingComparer) {
    bool wasAscending = true;
    if (resourceFlowDataSorters.Count > 0) {
      // Choosing the same column twice flips direction. For example, if the list is [A_asc,
      // B_desc] and A is chosen, wasAscending is false, A_asc is removed and A_desc is inserted at
      // the front.
      wasAscending = resourceFlowDataSorters[0] != matchingAscendingComparer;
      //now remove from the rest of the list;
      for (int i = 0; i < resourceFlowDataSorters.Count; i++) {
        ResourceFlowBreakoutLineItemComparer comparer = resourceFlowDataSorters[i];
        if (comparer == matchingAscendingComparer || comparer == matchingDescendingComparer) {
          // The loop stops after the first match, so only one entry for this column is removed and
          // the shifted indices are never read.
          resourceFlowDataSorters.RemoveAt(i);
          break;
        }
      }
    }
    if ( wasAscending )
      resourceFlowDataSorters.Insert(0, matchingAscendingComparer);
    else
      resourceFlowDataSorters.Insert(0, matchingDescendingComparer);

    // Both update fields are reset after every reorder, even if nothing was removed.
    gameSecondOfLastLiveDataGridUpdate = -1;
    forceUpdateOfDataGrid = false;
  }

  private void ResourceFlowsGridOverallClickHandler(int RowIndex, int ColumnIndex) {
    if (ColumnIndex != 0 || RowIndex == 0) return;
    int zeroBasedRowIndex = RowIndex - 1;
    if (zeroBasedRowIndex < 0 || zeroBasedRowIndex >= resourceFlowData.Count) return;
    
    ResourceFlowBreakoutLineItem lineItem = resourceFlowData[zeroBasedRowIndex];
    if ( ColumnIndex == 0 ) {
      ForegroundObject obj = Game.Instance.TryGetFgObject(lineItem.FGObjectNumber);
      if ( obj != null ) {
        // A right click toggles pause on the unit, and any other click moves to it. Rows whose
        // object can no longer be found do nothing.
        if ( ZenmevelMouseInput.NonGUIInstance.ForGUI_GetClickType() == ClickType.Right) {
          obj.InputHelper_TogglePauseOnUnit();
        } else {
          obj.InputHelper_GotoUnit();
        }
      }
    }
  }
  /// <summary>
  /// Uses the same row mapping and object lookup as the click handler, but takes no action once the
  /// object is found.
  /// </summary>
  private void ResourceFlowsGridOverallMouseoverHandler(int RowIndex, int ColumnIndex) {
    if (ColumnIndex != 0 || RowIndex == 0) return;
    int zeroBasedRowIndex = RowIndex - 1;
    if (zeroBasedRowIndex < 0 || zeroBasedRowIndex >= resourceFlowData.Count) return;
    
    ResourceFlowBreakoutLineItem lineItem = resourceFlowData[zeroBasedRowIndex];
    if ( ColumnIndex == 0 ) {
      ForegroundObject obj = Game.Instance.TryGetFgObject(lineItem.FGObjectNumber);
      if ( obj != null ) {

      }
    }
  }
}
