/*
 * Builds the lobby controls for one human player slot: a slot state dropdown, a ready toggle, and
 * role, colour and handicap dropdowns. On the host, a slot state change opens, closes or reserves
 * the slot, or kicks a human already in it, then hides or shows the other controls and releases
 * the slot's planets. Role, colour and handicap changes all go through
 * UseControlStateToUpdatePlayerStructureAndSendOverNetwork, which writes the Player record and
 * sends it. Reserved slots get a numbered default name, unique among the other human control sets,
 * from GetDefaultReservedNameForRole.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class LobbyHumanPlayerControlSet
{
    public readonly int PlayerNumber;
    
    public readonly ZenmevelSingleSelectDropdown<LobbyHumanPlayerSlotState> SlotStateSelect = null;
    public readonly ZenmevelToggle PlayerIsReadyToggle = null;
    public readonly ZenmevelSingleSelectDropdown<HumanPlayerRoleData> RoleSelect = null;
    public readonly ZenmevelSingleSelectDropdown<Color> PlayerColorSelect = null;
    public readonly ZenmevelSingleSelectDropdown<int> PlayerHandicapSelect = null;

    /// <summary>
    /// Open and closed slots use the "???" placeholder name instead of a player name.
    /// </summary>
    public enum LobbyHumanPlayerSlotState { Closed, Open, Reserved }
        public const string EMPTY_PLAYER_SLOT_NAME = "???";

    /// <summary>
    /// The list without the expansion is [Closed, Open], and the other list adds Reserved. The
    /// constructor starts with the shorter list.
    /// </summary>
    public static readonly List<LobbyHumanPlayerSlotState> SlotStateListWithout4thExpansion;
    public static readonly List<LobbyHumanPlayerSlotState> SlotStateListWith4thExpansion;
    static LobbyHumanPlayerControlSet()
    {
        SlotStateListWithout4thExpansion = new List<LobbyHumanPlayerSlotState>();
        SlotStateListWith4thExpansion = new List<LobbyHumanPlayerSlotState>();
        SlotStateListWithout4thExpansion.Add(LobbyHumanPlayerSlotState.Closed);
        SlotStateListWithout4thExpansion.Add(LobbyHumanPlayerSlotState.Open);
        SlotStateListWith4thExpansion.AddRange(SlotStateListWithout4thExpansion);
        SlotStateListWith4thExpansion.Add(LobbyHumanPlayerSlotState.Reserved);
    }
    
    /// <summary>
    /// Each handler reads and writes Game.Instance.players[PlayerNumber], so PlayerNumber must be a
    /// valid index there.
    /// </summary>
    public LobbyHumanPlayerControlSet(AbstractZenmevelWindow ParentWindow, int PlayerNumber)
    {        
        this.PlayerNumber = PlayerNumber;

        this.SlotStateSelect = ParentWindow.AddSingleSelect<LobbyHumanPlayerSlotState>(150, 26, SlotStateListWithout4thExpansion, delegate(LobbyHumanPlayerSlotState Item, LobbyHumanPlayerSlotState OldItem)
        {                    
            if (!Game.Instance.IsGameHostNonSim) return;

            Player player = Game.Instance.players[this.PlayerNumber];
            PlayerType prevType = player.Type;
            string oldName = player.Name;
            // The type is set to Player only as a starting value, and each state branch below
            // replaces it.
            player.Type = PlayerType.Player; //default to it being a human, we'll override it below if needed
            
            // A human already in the slot is kicked for Closed or Reserved, while Open leaves the
            // slot as it is. Both cases return before any other field changes.
            if (prevType == PlayerType.Player && (Item == LobbyHumanPlayerSlotState.Closed || Item == LobbyHumanPlayerSlotState.Reserved))
            {
                //kick
                Game.Instance.KickPlayer(this.PlayerNumber);
                return;
            }
            else if (prevType == PlayerType.Player && Item == LobbyHumanPlayerSlotState.Open)
            {
                return; //no change at this stage. Can't make a human Open, players "leave" to be gone.
            }

            // A reserved slot stays Closed with the reserved flag set and a generated name. Its
            // role is set to FreeAgent first, so the name comes from the FreeAgent pattern.
            if (Item == LobbyHumanPlayerSlotState.Closed || Item == LobbyHumanPlayerSlotState.Open || Item == LobbyHumanPlayerSlotState.Reserved)
            {
                if (Item == LobbyHumanPlayerSlotState.Open)
                {
                    player.Type = PlayerType.Open;
                    player.SlotIsReservedInLobby = false;
                    player.Name = EMPTY_PLAYER_SLOT_NAME;
                }
                else if (Item == LobbyHumanPlayerSlotState.Reserved)
                {
                    player.Type = PlayerType.Closed;
                    player.SlotIsReservedInLobby = true;
                    player.HumanPlayerRole = HumanPlayerRole.FreeAgent; //reserved slots should always be free agents!
                    player.Name = GetDefaultReservedNameForRole(player.HumanPlayerRole);
                }
                else
                {
                    player.Type = PlayerType.Closed;
                    player.SlotIsReservedInLobby = false;
                    player.Name = EMPTY_PLAYER_SLOT_NAME;
                }                
                // A slot with no human hides the per-player controls.
                this.PlayerColorSelect.IsVisible = false;
                this.RoleSelect.IsVisible = false;
                this.PlayerHandicapSelect.IsVisible = false;
                this.PlayerIsReadyToggle.IsVisible = false;

                //make sure the planet this person owned is gone now                
                List<Planet> planets = Game.Instance.planets;
                // Every planet this slot controls gets a control change notice with -1.
                foreach (Planet planet in planets)
                {
                    if (planet.ControllingPlayer != this.PlayerNumber) continue;
                    Game.Instance.SendPlanetControlChangeNotice(planet.PlanetNumber, -1);
                }
            }
            
            

            // For a human slot, the controls are shown, and only the slot this process shows the
            // UI for can edit them.
            if (player.Type == PlayerType.Player)
            {
                this.PlayerIsReadyToggle.IsVisible = true;
                this.RoleSelect.IsVisible = true;
                this.PlayerColorSelect.IsVisible = true;
                this.PlayerHandicapSelect.IsVisible = true;


                this.PlayerIsReadyToggle.IsEnabled = this.PlayerNumber == Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor);
                this.RoleSelect.IsEnabled = this.PlayerNumber == Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor);
                this.PlayerHandicapSelect.IsEnabled = this.PlayerNumber == Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor);
                this.PlayerColorSelect.IsEnabled = this.PlayerNumber == Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor);

                player.HumanPlayerRole = HumanPlayerRole.Normal; //reset it back to what it should be
            }            
                                
            // An update is sent only when the type or name changed. For example, Closed to
            // Reserved changes "???" to a generated name and sends, while Closed to Closed sends
            // nothing.
            if (prevType != player.Type || oldName != player.Name)
            {
                Game.Instance.SendPlayerUpdate(this.PlayerNumber, 
                    -1, false);
            }//send that a human has changed
        },                
            delegate(LobbyHumanPlayerSlotState Item, bool IsForExpandedList)
            {
                // Labels depend on who sits in the slot: the host sees kick wording on Closed and
                // Reserved while a human is in it.
                switch (Item)
                {
                    case LobbyHumanPlayerSlotState.Closed:
                        Player closedPlayer = Game.Instance.players[this.PlayerNumber];
                        if (Game.Instance.IsGameHostNonSim && closedPlayer.Type == PlayerType.Player)
                            return Language.Current.GetValue("KickPlayer");
                        else
                            return Language.Current.GetValue("SlotClosed");
                    case LobbyHumanPlayerSlotState.Reserved:
                        Player reservedPlayer = Game.Instance.players[this.PlayerNumber];
                        if (Game.Instance.IsGameHostNonSim && reservedPlayer.Type == PlayerType.Player)
                            return Language.Current.GetValue("KickPlayerAndReserveSlot");
                        else
                            return Language.Current.GetValue("SlotReserved");
                    case LobbyHumanPlayerSlotState.Open:
                        Player openPlayer = Game.Instance.players[this.PlayerNumber];
                        // When a human occupies the slot, the Open entry shows that human's name,
                        // with the trial suffix if the player is a trial player or is the local
                        // player in trial mode.
                        if (openPlayer.Type == PlayerType.Player)
                        {
                            string result = openPlayer.Name;
                            if (openPlayer.IsTrialPlayer ||
                                (openPlayer.Number == Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor)
                                && Game.IsTrialMode))
                                result += Language.Current.GetValue("TrialPlayer");
                            return result;
                        }
                        else if (Game.Instance.Options.EnabledExpansions[(int)Expansion.AncientShadows] && !IsForExpandedList)
                            return Language.Current.GetValue("SlotOpenCanAddChampion");
                        else
                            return Language.Current.GetValue("SlotOpen");
                }
                return "Error: unexpected state";
        });
        this.SlotStateSelect.SetItemMouseoverDelegate(delegate(LobbyHumanPlayerSlotState Item)
        {            
            if (ZenmevelGUIManager.Instance.ExpandedDropdown == null || ZenmevelGUIManager.Instance.ExpandedDropdown == this.SlotStateSelect)
            {
                // The tooltip key is built from the state name, for example
                // "LobbyHumanPlayerSlotState_Reserved_Tooltip".
                ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("LobbyHumanPlayerSlotState_" + Item.ToString() + "_Tooltip"), TooltipLinePriorityType.DropdownItem);
            }
        });
        
        // A 20 by 20 toggle with no label text.
        this.PlayerIsReadyToggle = ParentWindow.AddToggle(20, 20, "", null);
        this.PlayerIsReadyToggle.SetChangedDelegate(delegate(bool a)
        {
            Player player = Game.Instance.players[this.PlayerNumber];
            // Copies the toggle's current state into the player's readiness.
            player.IsReadyToStart = this.PlayerIsReadyToggle.GetIsOn();
            Game.Instance.SendReadinessUpdate(this.PlayerNumber, -1, false); //this will send it ONLY if necessary
            return true;
        });

        // The role dropdown is created with no items, and its label key is built from the role,
        // for example "ManagePlayers_HumanPlayerRole_FreeAgent".
        this.RoleSelect = ParentWindow.AddSingleSelect<HumanPlayerRoleData>(120, 26, null, delegate(HumanPlayerRoleData a, HumanPlayerRoleData b)
        {
            UseControlStateToUpdatePlayerStructureAndSendOverNetwork();
        },
            delegate(HumanPlayerRoleData Item, bool IsForExpandedList)
            {
                return Language.Current.GetValue("ManagePlayers_HumanPlayerRole_" + Item.Role.ToString());
            });
        this.RoleSelect.SetItemMouseoverDelegate(delegate(HumanPlayerRoleData Item)
        {
            if (ZenmevelGUIManager.Instance.ExpandedDropdown == null || ZenmevelGUIManager.Instance.ExpandedDropdown == this.RoleSelect)
            {
                ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("HumanPlayerRole_" + Item.Role.ToString() + "_Tooltip"), TooltipLinePriorityType.DropdownItem);
            }
        });

        this.PlayerColorSelect = ParentWindow.AddSingleSelect<Color>(25, 26, Player.AvailableColors, delegate(Color a, Color b)
        {
            UseControlStateToUpdatePlayerStructureAndSendOverNetwork();
        },
            delegate(Color Item, bool IsForExpandedList)
            {
                return ColorMath.GetSolidColorTexture_SideLength16_Alpha1(Item);
            });
        this.PlayerColorSelect.InternalContentDrawingOffsetX = 3;
        this.PlayerColorSelect.InternalContentDrawingOffsetY = 3;

        this.PlayerHandicapSelect = ParentWindow.AddSingleSelect<int>(60, 26, Configuration.ValidPlayerHandicaps, delegate(int Item, int OldItem)
        {
            UseControlStateToUpdatePlayerStructureAndSendOverNetwork();
        },
            delegate(int Item, bool IsForExpandedList)
            {
                return Item.ToString() + "%";
            });
        this.PlayerHandicapSelect.SetItemMouseoverDelegate(delegate(int Item)
        {
            if (ZenmevelGUIManager.Instance.ExpandedDropdown == null || ZenmevelGUIManager.Instance.ExpandedDropdown == this.PlayerHandicapSelect)
            {
                ZenmevelGUIManager.Instance.AddLineToNextTooltip(
                    Language.Current.GetValue("THandicap") + "\n" +
                    Language.Current.GetValue("DHandicap"),
                    TooltipLinePriorityType.DropdownItem, ParentWindow.GetTooltipAnchorX(), ParentWindow.GetTooltipAnchorY());
            }
        });
    }

    /// <summary>
    /// Formats the localized pattern with 1, 2, 3 and so on until no other human control set's
    /// player has that name. This set is skipped, so its own current name never blocks a number.
    /// For example, if another slot already holds the name for 1, the result is the name for 2.
    /// </summary>
    private string GetDefaultReservedNameForRole(HumanPlayerRole Role)
    {
        string pattern = Language.Current.GetValue("DefaultReservedNameForRole_" + Role);
        int nameNumber = 0;
        string testName = null;
        bool notYetUnique = true;
        while (notYetUnique)
        {
            nameNumber++;
            testName = string.Format(pattern, nameNumber);
            notYetUnique = false;
            foreach (LobbyHumanPlayerControlSet set in LobbyPlayer.Instance.HumanPlayerControlSets)
            {
                if (set == this) continue;
                Player player = Game.Instance.players[set.PlayerNumber];
                if (player.Name == testName)
                {
                    notYetUnique = true;
                    break;
                }
            }
        }
        // testName is assigned on the first pass, so the loop result is what is returned here.
        return testName == null ? EMPTY_PLAYER_SLOT_NAME : testName;
    }

    /// <summary>
    /// Writes the role, colour and handicap dropdowns into the Player, sends it, and then releases
    /// the slot's planets if the player may not pick homeworlds.
    /// </summary>
    public void UseControlStateToUpdatePlayerStructureAndSendOverNetwork()
    {
        Player player = Game.Instance.players[PlayerNumber];
        // A role must be selected, because Role is read straight from the selected item.
        player.HumanPlayerRole = RoleSelect.GetSelectedItem().Role;
        if (player.Type == PlayerType.Closed) //no harm to do this for an open slot too, but we don't need to
            player.Name = GetDefaultReservedNameForRole(player.HumanPlayerRole);
        player.Color = PlayerColorSelect.GetSelectedItem();
        player.HandicapInteger = PlayerHandicapSelect.GetSelectedItem();
        // HelperOnly and FreeAgent roles always store a handicap of 0, whatever the dropdown
        // shows.
        switch (player.HumanPlayerRole)
        {
            case HumanPlayerRole.HelperOnly:
            case HumanPlayerRole.FreeAgent:
                player.HandicapInteger = 0;
            break;
        }
        // A white colour is stored as RoyalBlue instead.
        if (player.Color == ColorMath.White)
            player.Color = ColorMath.RoyalBlue;
        Game.Instance.SendPlayerUpdate(PlayerNumber, -1, false);

        // Planets are released only after the update is sent, so the notices follow the new role.
        if (!player.GetMaySelectHomeworlds())
        {
            //make sure the planet this person owned is gone now
            List<Planet> planets = Game.Instance.planets;
            foreach (Planet planet in planets)
            {
                if (planet.ControllingPlayer != this.PlayerNumber) continue;
                Game.Instance.SendPlanetControlChangeNotice(planet.PlanetNumber, -1);
            }
        }
    }
}
