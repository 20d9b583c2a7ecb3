/// <summary>
/// Builds the map button's menu from the current view: in planet view it offers the minimap and the
/// galaxy map, in galaxy view a return to the planet view. Items are rebuilt only on a forced
/// refresh, and Refresh always returns false, so PopulateButtonSet refreshes the buttons only when
/// forced.
/// </summary>
public class MapButtonContextMenuItemSet : ContextMenuItemSet<ContextMenuItem>
{
    public static readonly MapButtonContextMenuItemSet Instance = new MapButtonContextMenuItemSet();
    private MapButtonContextMenuItemSet()
    {
        this.InputContext = InputContext.ContextMenu_MapButton;
    }

    public override bool Refresh( bool ForceFullRefresh )
    {
        if ( ForceFullRefresh )
        {
            this.MenuItems.Clear();

            if (!Game.Instance.ShowGalaxyView)
            {
                this.MenuItems.Add(new ClickDelegateContextMenuItem(delegate(ContextMenuClickData a)
                {
                    // Each action checks the view again at click time, since it may have changed
                    // after the list was built, then plays the tab sound and hides the menu on the
                    // next GUI frame.
                    if (!Game.Instance.ShowGalaxyView)
                    {
                        Game.Instance.PlaySound("TabChange", SoundType.Interface);
                        // Sets the flag on this shared instance instead of switching views.
                        this.ForcingMinimapOpen = true;
                        ContextMenuWindow.Instance.ShouldBeDrawnNextGUIFrame = false;
                    }
                }, Language.Current.GetValue("ContextMenu_Minimap")));
                this.MenuItems.Add(new ClickDelegateContextMenuItem(delegate(ContextMenuClickData a)
                {
                    if (!Game.Instance.ShowGalaxyView)
                    {
                        Game.Instance.PlaySound("TabChange", SoundType.Interface);
                        Game.Instance.SwitchBetweenPlanetAndGalaxyView();
                        ContextMenuWindow.Instance.ShouldBeDrawnNextGUIFrame = false;
                    }
                }, Language.Current.GetValue("ContextMenu_OpenGalaxyMap")));
            }
            else
            {
                this.MenuItems.Add(new ClickDelegateContextMenuItem(delegate(ContextMenuClickData a)
                {
                    if (Game.Instance.ShowGalaxyView)
                    {
                        Game.Instance.PlaySound("TabChange", SoundType.Interface);
                        Game.Instance.SwitchBetweenPlanetAndGalaxyView();
                        ContextMenuWindow.Instance.ShouldBeDrawnNextGUIFrame = false;
                    }
                }, Language.Current.GetValue("ContextMenu_PlanetView")));
            }


        }
        return false;
    }

    public bool ForcingMinimapOpen = false;
}
