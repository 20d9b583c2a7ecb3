/*
 * Refills the stats window's tabs each time it is about to be shown. SubclassPreShow loads the
 * human players into the live data grid and selects the local player, builds a name-sorted list of
 * unit types for the reference tab, and loads the journal entries. It also honours one-shot
 * requests left in fields (a reference unit type, a journal entry, a tab) and clears each one
 * after use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenmevel.Universal;
using Zenmevel.HyperSpace.Colony;
using Zenmevel.HyperSpace.ForPlayingActiveGames;
using Zenmevel.HyperSpace.Main;
using Zenmevel.HyperSpace.Navigation;

public partial class InGameStatsWindow : AbstractZenmevelWindow
{
    protected override void SubclassPreShow()
    {
        Player localPlayer = Game.Instance.GetLocalPlayer(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor);
        List<Player> HumanPlayersInGame = new List<Player>();
        foreach (Player p in Game.Instance.players)
        {
            if (p.GetIsHumanPlayerInTheGame()) HumanPlayersInGame.Add(p);
        }
        liveDataGridPlayerSelect.SetItems(HumanPlayersInGame);
        liveDataGridPlayerSelect.SetSelectedItem(localPlayer);
        // Resets the last-update time to -1 and clears the force flag, so the live grid's update
        // bookkeeping starts fresh for this showing.
        gameSecondOfLastLiveDataGridUpdate = -1;
        forceUpdateOfDataGrid = false;

        PrepareForShowingScoresTab();

        objectivesNeedsRefresh = true;

        List<ForegroundUnitType> allTypes = new List<ForegroundUnitType>();
        foreach (ForegroundObject retval in DatabaseContent.FgPrototypes)
        {
            if (retval == null)
            {
                continue;
            }
            ForegroundUnitType UnitData = retval.UnitData;
            // Skips types flagged as omitted from reference comparison, and types whose name is
            // empty.
            if (!UnitData.Immutable.IsOmittedFromReferenceComparison && UnitData.Immutable.TypeName != "")
                allTypes.Add(UnitData);
        }
        allTypes.Sort(delegate(ForegroundUnitType Left, ForegroundUnitType Right)
        {
            if (Left == null || Right == null)
                return 0;

            // Orders by TypeName with string.CompareTo, which is culture-sensitive, so the list
            // reads alphabetically.
            return Left.Immutable.TypeName.CompareTo(Right.Immutable.TypeName);
        });
        referenceUnitTypeSelect.SetItems(allTypes);

        if (ReferenceTabShouldUseThisTypeOnNextOpen != ForegroundObjectType.None)
        {
            // The enum value is used directly as the index into FgPrototypes.
            ForegroundObject forO = DatabaseContent.FgPrototypes[(int)ReferenceTabShouldUseThisTypeOnNextOpen];
            referenceUnitTypeSelect.SetSelectedItem(forO.UnitData);
            ReferenceTabShouldUseThisTypeOnNextOpen = ForegroundObjectType.None;
        }

        if (referenceUnitTypeSelect.GetSelectedItem() == null)
        {
            referenceUnitTypeSelect.SetSelectedItem(DatabaseContent.FgPrototypes[1].UnitData);
        }
        referenceUnitTypeSelect.SetSelectionToFirstItemIfCurrentlyNull();
        referencePossibleOpponentsDataNeedsRefresh = true;

        journalButtonSet.SetItems(Game.Instance.JournalEntries);
        journalDisplay.SetText("");
        if (journalToShowOnNextShow != null)
        {
            // The requested entry is shown, and removed from the not-viewed set, only if it is
            // among the current entries; the request is cleared either way.
            if (journalButtonSet.GetItems().Contains(journalToShowOnNextShow))
            {
                journalDisplay.SetText(journalToShowOnNextShow.GetJournalText());
                if (JournalEntriesNotViewedYet.Contains(journalToShowOnNextShow))
                    JournalEntriesNotViewedYet.Remove(journalToShowOnNextShow);
            }
            journalToShowOnNextShow = null;
        }

        // Scores doubles as "no request", so after a requested tab is opened the field is reset to
        // Scores.
        if (this.externallyRequestedTab != StatsWindowTab.Scores)
        {
            SwitchToTab(this.externallyRequestedTab, true);
            this.externallyRequestedTab = StatsWindowTab.Scores;
        }
        else
        {
            SwitchToTab(StatsWindowTab.Scores, true);
        }
    }
}
