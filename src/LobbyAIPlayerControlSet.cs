/*
 * Builds the lobby controls for one AI player slot and copies what is chosen in them into that
 * slot's Player record in Game.Instance.players. The controls are a primary and a secondary AI
 * type dropdown stacked in one column, followed by difficulty, colour and handicap dropdowns.
 * Every change callback goes through HandleChangeToAIPlayer, which acts only on the host and sends
 * a player update. Initialize must run before the AI type dropdowns have any items, and it keeps
 * the earlier selections when it runs again. The Accessibility_* properties lock the dropdowns,
 * and at LockAndDoNotShow they hide their values, while UpdatePositionForPreRender shows the
 * secondary dropdown only when the Vengeance expansion is enabled and keeps it under the primary
 * one.
 */
using UnityEngine;
using System.Collections.Generic;

public class LobbyAIPlayerControlSet
{
    /// <summary>
    /// Index of this slot in Game.Instance.players; HandleChangeToAIPlayer writes to that entry.
    /// </summary>
    public readonly int PlayerNumber;

    public readonly ZenmevelSingleSelectDropdown<AITypeData> PlayerAITypeSelect = null;
    public readonly ZenmevelSingleSelectDropdown<AITypeData> PlayerSecondaryAITypeSelect = null;
    public readonly ZenmevelSingleSelectDropdown<FInt> PlayerAIDifficultySelect = null;
    public readonly ZenmevelSingleSelectDropdown<Color> PlayerColorSelect = null;
    public readonly ZenmevelSingleSelectDropdown<int> PlayerHandicapSelect = null;

    /// <summary>
    /// Both AI type dropdowns are editable only at Normal, and ShowButLock or LockAndDoNotShow
    /// disables them. UpdatePositionForPreRender recomputes the secondary dropdown's enabled state,
    /// so that later call can override what this setter set for it.
    /// </summary>
    public LobbySettingAccessibility Accessibility_AIType
    {
        get { return accessibility_AIType; }
        set
        {
            accessibility_AIType = value;
            this.PlayerAITypeSelect.IsEnabled = this.accessibility_AIType == LobbySettingAccessibility.Normal;
            this.PlayerSecondaryAITypeSelect.IsEnabled = this.accessibility_AIType == LobbySettingAccessibility.Normal;
        }
    }
    /// <summary>
    /// Only the difficulty dropdown follows this setting, and it is enabled only at Normal.
    /// </summary>
    public LobbySettingAccessibility Accessibility_AIDifficulty
    {
        get { return accessibility_AIDifficulty; }
        set
        {
            accessibility_AIDifficulty = value;
            this.PlayerAIDifficultySelect.IsEnabled = this.accessibility_AIDifficulty == LobbySettingAccessibility.Normal;
        }
    }
    /// <summary>
    /// Only the handicap dropdown follows this setting, and it is enabled only at Normal.
    /// </summary>
    public LobbySettingAccessibility Accessibility_AIHandicap
    {
        get { return accessibility_Handicap; } 
        set
        {
            accessibility_Handicap = value;
            this.PlayerHandicapSelect.IsEnabled = this.accessibility_Handicap == LobbySettingAccessibility.Normal;
        }
    }
    /// <summary>
    /// The backing fields start at Normal, so every dropdown is editable until a preset changes
    /// them.
    /// </summary>
    private LobbySettingAccessibility accessibility_AIType = LobbySettingAccessibility.Normal;
    private LobbySettingAccessibility accessibility_AIDifficulty = LobbySettingAccessibility.Normal;
    private LobbySettingAccessibility accessibility_Handicap = LobbySettingAccessibility.Normal;

    
    /// <summary>
    /// The order of the Add calls sets the layout: the two AI type dropdowns share a vertical group
    /// inside the row, and the other dropdowns follow to their right. The AI type dropdowns are
    /// created with null item lists, and Initialize fills them.
    /// </summary>
    public LobbyAIPlayerControlSet(AbstractZenmevelWindow ParentWindow, int PlayerNumber)
    {
        this.PlayerNumber = PlayerNumber;

        ParentWindow.BeginVerticalGroupWithinRow();
        // When the type is hidden, every entry shows the same placeholder text, so neither the
        // closed dropdown nor the open list reveals the choice.
        this.PlayerAITypeSelect = ParentWindow.AddSingleSelect<AITypeData>(200, 26, null, delegate(AITypeData Item, AITypeData OldItem)
        {
            this.HandleChangeToAIPlayer();
        },
            delegate(AITypeData Item, bool IsForExpandedList)
            {
                if (this.Accessibility_AIType == LobbySettingAccessibility.LockAndDoNotShow)
                    return Language.Current.GetValue("HiddenByPreset_Inline");
                else
                    return Item.Name;
            });
        this.PlayerAITypeSelect.SetItemMouseoverDelegate(delegate(AITypeData Item)
        {
            // Adds a tooltip only when no dropdown is expanded or this one is, so hovering inside
            // another open popup does not add this control's lines.
            if (ZenmevelGUIManager.Instance.ExpandedDropdown == null || ZenmevelGUIManager.Instance.ExpandedDropdown == this.PlayerAITypeSelect)
            {
                string tooltip = "";
                // ShowButLock puts the locked notice and a blank line before the normal text.
                // LockAndDoNotShow gives only the hidden notice, because the block below is then
                // skipped.
                switch (this.Accessibility_AIType)
                {
                    case LobbySettingAccessibility.ShowButLock:
                        tooltip = Language.Current.GetValue("LockedByPreset_Tooltip") + "\n\n";
                    break;
                    case LobbySettingAccessibility.LockAndDoNotShow:
                        tooltip = Language.Current.GetValue("HiddenByPreset_Tooltip");
                    break;
                }
                if (this.Accessibility_AIType != LobbySettingAccessibility.LockAndDoNotShow)
                {
                    tooltip += Language.Current.GetValue("TAIType") + "\n" +
                        Language.Current.GetValue("DAIType") + "\n" +
                        Item.Description;
                }
                ZenmevelGUIManager.Instance.AddLineToNextTooltip(tooltip,
                    TooltipLinePriorityType.DropdownItem, ParentWindow.GetTooltipAnchorX(), ParentWindow.GetTooltipAnchorY());
            }
        });
        // Widens the popup list by 100 beyond the control's width of 200.
        this.PlayerAITypeSelect.AmountToAddToPopupWidth = 100;

        this.PlayerSecondaryAITypeSelect = ParentWindow.AddSingleSelect<AITypeData>(200, 26, null, delegate(AITypeData Item, AITypeData OldItem)
        {
            this.HandleChangeToAIPlayer();
        },
            delegate(AITypeData Item, bool IsForExpandedList)
            {
                // A null item is the "none" entry that Initialize puts at index 0. It is tested
                // before the hidden case, so "none" stays readable even under LockAndDoNotShow.
                if (Item == null)
                    return Language.Current.GetValue("AISecondaryType_None");
                else if (this.Accessibility_AIType == LobbySettingAccessibility.LockAndDoNotShow)
                    return Language.Current.GetValue("HiddenByPreset_Inline");
                else
                    return Item.Name;
            });
        this.PlayerSecondaryAITypeSelect.SetItemMouseoverDelegate(delegate(AITypeData Item)
        {
            // No tooltip is added while the secondary dropdown is invisible or the Vengeance
            // expansion is off.
            if (!PlayerSecondaryAITypeSelect.IsVisible || !Game.Instance.Options.EnabledExpansions[(int)Expansion.Vengeance]) return;
            if (ZenmevelGUIManager.Instance.ExpandedDropdown == null || ZenmevelGUIManager.Instance.ExpandedDropdown == this.PlayerSecondaryAITypeSelect)
            {
                string tooltip = "";
                switch (this.Accessibility_AIType)
                {
                    case LobbySettingAccessibility.ShowButLock:
                        tooltip += Language.Current.GetValue("LockedByPreset_Tooltip") + "\n\n";
                        break;
                    case LobbySettingAccessibility.LockAndDoNotShow:
                        tooltip += Language.Current.GetValue("HiddenByPreset_Tooltip");
                        break;
                }
                if (this.Accessibility_AIType != LobbySettingAccessibility.LockAndDoNotShow)
                {
                    tooltip += Language.Current.GetValue("TAIType") + "\n" +
                        Language.Current.GetValue("SecondaryAIType") + "\n" +
                        (Item == null ? "" : Item.Description);
                }
                ZenmevelGUIManager.Instance.AddLineToNextTooltip(tooltip,
                    TooltipLinePriorityType.DropdownItem, ParentWindow.GetTooltipAnchorX(), ParentWindow.GetTooltipAnchorY());
            }
        });
        this.PlayerSecondaryAITypeSelect.AmountToAddToPopupWidth = 100;

        ParentWindow.EndVerticalGroupWithinRow();

        // The label key is built from the difficulty value formatted with "0.#". For example, 3
        // gives "AIDifficulty_3" and 2.5 gives "AIDifficulty_2.5".
        this.PlayerAIDifficultySelect = ParentWindow.AddSingleSelect<FInt>(90, 26, Configuration.ValidPlayerAIDifficulties, delegate(FInt Item, FInt OldItem)
        {
            this.HandleChangeToAIPlayer();
        },
            delegate(FInt Item, bool IsForExpandedList)
            {
                if (this.Accessibility_AIDifficulty == LobbySettingAccessibility.LockAndDoNotShow)
                    return Language.Current.GetValue("HiddenByPreset_InlineShort");
                else
                    return Language.Current.GetValue("AIDifficulty_" + Item.ToDoubleNonSim().ToString("0.#"));
            });
        this.PlayerAIDifficultySelect.SetItemMouseoverDelegate(delegate(FInt Item)
        {
            if (ZenmevelGUIManager.Instance.ExpandedDropdown == null || ZenmevelGUIManager.Instance.ExpandedDropdown == this.PlayerAIDifficultySelect)
            {
                string tooltip = "";
                switch (this.Accessibility_AIDifficulty)
                {
                    case LobbySettingAccessibility.ShowButLock:
                        tooltip = Language.Current.GetValue("LockedByPreset_Tooltip") + "\n\n";
                        break;
                    case LobbySettingAccessibility.LockAndDoNotShow:
                        tooltip = Language.Current.GetValue("HiddenByPreset_Tooltip");
                        break;
                }
                if (this.Accessibility_AIDifficulty != LobbySettingAccessibility.LockAndDoNotShow)
                {
                    tooltip +=
                        Language.Current.GetValue("TAIDiff") + "\n" +
                        Language.Current.GetValue("DAIDiff") + "\n" +
                        Language.Current.GetValue("NAIDiff");
                }
                ZenmevelGUIManager.Instance.AddLineToNextTooltip(tooltip,
                    TooltipLinePriorityType.DropdownItem, ParentWindow.GetTooltipAnchorX(), ParentWindow.GetTooltipAnchorY());
            }
        });
        this.PlayerAIDifficultySelect.AmountToAddToPopupWidth = 50;

        // The colour entries draw as a 16-pixel solid texture instead of text, and the offsets of
        // 3 move that texture inside the 25 by 26 box.
        this.PlayerColorSelect = ParentWindow.AddSingleSelect<Color>(25, 26, Player.AvailableColors, delegate(Color a, Color b)
        {
            this.HandleChangeToAIPlayer();
        },
            delegate(Color Item, bool IsForExpandedList)
            {
                return ColorMath.GetSolidColorTexture_SideLength16_Alpha1(Item);
            });
        this.PlayerColorSelect.InternalContentDrawingOffsetX = 3;
        this.PlayerColorSelect.InternalContentDrawingOffsetY = 3;

        // Handicap values are shown as percentages, so 10 is shown as "10%" unless the handicap is
        // hidden.
        this.PlayerHandicapSelect = ParentWindow.AddSingleSelect<int>(60, 26, Configuration.ValidPlayerHandicaps, delegate(int Item, int OldItem)
        {
            this.HandleChangeToAIPlayer();
        },
            delegate (int Item, bool IsForExpandedList)
            {
                if (this.Accessibility_AIHandicap == LobbySettingAccessibility.LockAndDoNotShow)
                    return Language.Current.GetValue("HiddenByPreset_InlineShort");
                else
                    return Item.ToString() + "%";
            });
        this.PlayerHandicapSelect.SetItemMouseoverDelegate(delegate(int Item)
        {
            if (ZenmevelGUIManager.Instance.ExpandedDropdown == null || ZenmevelGUIManager.Instance.ExpandedDropdown == this.PlayerHandicapSelect)
            {
                string tooltip = "";
                switch (this.Accessibility_AIHandicap)
                {
                    case LobbySettingAccessibility.ShowButLock:
                        tooltip = Language.Current.GetValue("LockedByPreset_Tooltip") + "\n\n";
                        break;
                    case LobbySettingAccessibility.LockAndDoNotShow:
                        tooltip = Language.Current.GetValue("HiddenByPreset_Tooltip");
                        break;
                }
                if (this.Accessibility_AIHandicap != LobbySettingAccessibility.LockAndDoNotShow)
                {
                    tooltip += Language.Current.GetValue("THandicap") + "\n" +
                        Language.Current.GetValue("DHandicap");
                }
                ZenmevelGUIManager.Instance.AddLineToNextTooltip(tooltip,
                    TooltipLinePriorityType.DropdownItem, ParentWindow.GetTooltipAnchorX(), ParentWindow.GetTooltipAnchorY());
            }
        });
    }

    /// <summary>
    /// Refills both AI type lists from AITypeData.WorkingList and restores the previous picks. Each
    /// pick is looked up again through AITypes[0], so a combined primary and secondary type that
    /// HandleChangeToAIPlayer built is restored as its primary entry.
    /// </summary>
    public void Initialize(bool IsFirstAIPlayer)
    {
        AITypeData oldAIType = this.PlayerAITypeSelect.GetSelectedItem();
        AITypeData oldSecondaryAIType = this.PlayerSecondaryAITypeSelect.GetSelectedItem();

        // IsFirstAIPlayer is passed as the last flag, so the list built for the first AI slot can
        // differ from the lists for the other slots.
        AITypeData.FillWorkingList(true, true, true, true, false,
            true, true, IsFirstAIPlayer);
        this.PlayerAITypeSelect.SetItems(AITypeData.WorkingList);
        if (oldAIType != null)
            this.PlayerAITypeSelect.SetSelectedItem(AITypeData.Dictionary[(int)oldAIType.AITypes[0]]);
        // If nothing ended up selected, which happens on the first call or when the old pick gives
        // no selection, LocalPeaceful is chosen.
        if (this.PlayerAITypeSelect.GetSelectedItem() == null)
            this.PlayerAITypeSelect.SetSelectedItem(AITypeData.Dictionary[(int)AIType.LocalPeaceful]);
        // Text colours are keyed by list index, so they are cleared and rebuilt every time the
        // list is replaced.
        if (this.PlayerAITypeSelect.ItemTextColors == null)
            this.PlayerAITypeSelect.ItemTextColors = new Dictionary<int, Color>();
        else this.PlayerAITypeSelect.ItemTextColors.Clear();
        for (int i = 0; i < AITypeData.WorkingList.Count; i++)
        {
            // A random entry gets LightRed, and the continue means it keeps that colour even if it
            // is also a technologist entry.
            if (AITypeData.WorkingList[i].IsRandom)
            {
                this.PlayerAITypeSelect.ItemTextColors[i] = ColorMath.LightRed;
                continue;
            }
            if (AITypeData.WorkingList[i].IsTechnologist)
            {
                this.PlayerAITypeSelect.ItemTextColors[i] = ColorMath.Red;
                continue;
            }
        }

        // The secondary list is null followed by the working list, so the working entry at index i
        // sits at index i+1 here. For example, WorkingList[0] is secondary item 1.
        List<AITypeData> dataList = new List<AITypeData>();
        dataList.Add(null);
        dataList.AddRange(AITypeData.WorkingList);

        this.PlayerSecondaryAITypeSelect.SetItems(dataList);
        // With no earlier secondary pick, null is selected explicitly, which shows the "none"
        // entry.
        if (oldSecondaryAIType != null)
            this.PlayerSecondaryAITypeSelect.SetSelectedItem(AITypeData.Dictionary[(int)oldSecondaryAIType.AITypes[0]]);
        else
            this.PlayerSecondaryAITypeSelect.SetSelectedItem(null);
        if (this.PlayerSecondaryAITypeSelect.ItemTextColors == null)
            this.PlayerSecondaryAITypeSelect.ItemTextColors = new Dictionary<int, Color>();
        else this.PlayerSecondaryAITypeSelect.ItemTextColors.Clear();
        // The loop runs Count+1 times so that it covers the extra leading entry. Index 0, the
        // "none" entry, is LightYellow, and each later index reads WorkingList[i-1].
        for (int i = 0; i < AITypeData.WorkingList.Count+1; i++)
        {
            if (i == 0)
            {
                this.PlayerSecondaryAITypeSelect.ItemTextColors[i] = ColorMath.LightYellow;
                continue;
            }
            if (AITypeData.WorkingList[i-1].IsRandom)
            {
                this.PlayerSecondaryAITypeSelect.ItemTextColors[i] = ColorMath.LightRed;
                continue;
            }
            if (AITypeData.WorkingList[i-1].IsTechnologist)
            {
                this.PlayerSecondaryAITypeSelect.ItemTextColors[i] = ColorMath.Red;
                continue;
            }
        }
    }

    /// <summary>
    /// Copies every control's selection into the slot's Player and broadcasts it. Processes that
    /// are not the host return without changing anything.
    /// </summary>
    public void HandleChangeToAIPlayer()
    {
        if (!Game.Instance.IsGameHostNonSim) return;
        
        Player player = Game.Instance.players[PlayerNumber];
        AITypeData selectedAIType = this.PlayerAITypeSelect.GetSelectedItem();
        // With no primary selection, LocalCrappyVanilla is stored and the dropdown is moved to its
        // first item.
        if (selectedAIType != null)
            player.AITypeData = selectedAIType;
        else
        {
            player.AITypeData = AITypeData.Dictionary[(int)AIType.LocalCrappyVanilla];
            PlayerAITypeSelect.SetSelectionToFirstItemIfCurrentlyNull();
        }
        // The secondary type counts only with Vengeance enabled. The player then gets a new
        // AITypeData built from the two-element list [primary AITypes[0], secondary AITypes[0]],
        // and without Vengeance the secondary selection is ignored.
        if (Game.Instance.Options.EnabledExpansions[(int)Expansion.Vengeance])
        {
            AITypeData selectedSecondaryAIType = this.PlayerSecondaryAITypeSelect.GetSelectedItem();
            if (selectedSecondaryAIType != null)
            {
                List<AIType> data = new List<AIType>();
                data.Add(player.AITypeData.AITypes[0]);
                data.Add(selectedSecondaryAIType.AITypes[0]);
                player.AITypeData = new AITypeData(data);
            }
        }
        // The name is computed only after the AI type, difficulty, colour and handicap have been
        // written.
        player.AIDifficulty = this.PlayerAIDifficultySelect.GetSelectedItem();
        player.Color = this.PlayerColorSelect.GetSelectedItem();
        player.HandicapInteger = this.PlayerHandicapSelect.GetSelectedItem();
        player.Name = player.ComputeAIPlayerName(false, false);
        // Each LockAndDoNotShow setting also hides the matching value on the galaxy stats.
        player.HideAITypeOnGalaxyStats = this.Accessibility_AIType == LobbySettingAccessibility.LockAndDoNotShow;
        player.HideAIDifficultyOnGalaxyStats = this.Accessibility_AIDifficulty == LobbySettingAccessibility.LockAndDoNotShow;
        player.HideHandicapOnGalaxyStats = this.Accessibility_AIHandicap == LobbySettingAccessibility.LockAndDoNotShow;
        Game.Instance.SendPlayerUpdate(this.PlayerNumber, -1, false);
    }

    /// <summary>
    /// Recomputes positions and the secondary dropdown's state, which is needed because the layout
    /// positions are fixed when the controls are created.
    /// </summary>
    public void UpdatePositionForPreRender()
    {
        bool shouldBeVisible = Game.Instance.Options.EnabledExpansions[(int)Expansion.Vengeance];

        //static positions require us to move this each time
        if (this.PlayerNumber == 9)
        {
            // For the slot with PlayerNumber 9, the row is placed 2 pixels below set 0's lowest AI
            // type dropdown. For example, a yMax of 140 puts the row at y 142.
            float yPos;
            if (shouldBeVisible) yPos = LobbyPlayer.Instance.AIPlayerControlSets[0].PlayerSecondaryAITypeSelect.childBounds.yMax + 2;
            else yPos = LobbyPlayer.Instance.AIPlayerControlSets[0].PlayerAITypeSelect.childBounds.yMax + 2;
            this.PlayerAITypeSelect.childBounds.y = yPos;
            this.PlayerAIDifficultySelect.childBounds.y = yPos;
            this.PlayerColorSelect.childBounds.y = yPos;
            this.PlayerHandicapSelect.childBounds.y = yPos;
        }
        // The secondary dropdown is enabled only when it is visible, this process is the host and
        // the AI type accessibility is Normal.
        this.PlayerSecondaryAITypeSelect.IsVisible = shouldBeVisible;
        this.PlayerSecondaryAITypeSelect.IsEnabled = this.PlayerSecondaryAITypeSelect.IsVisible && Game.Instance.IsGameHostNonSim && this.accessibility_AIType == LobbySettingAccessibility.Normal;
        // Keeps the secondary dropdown aligned with the primary one and 2 pixels below its bottom
        // edge, so it follows the row moves made above.
        this.PlayerSecondaryAITypeSelect.childBounds.x = PlayerAITypeSelect.childBounds.x;
        this.PlayerSecondaryAITypeSelect.childBounds.y = this.PlayerAITypeSelect.childBounds.yMax + 2;
    }
}
