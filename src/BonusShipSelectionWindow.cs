/*
 * Lets the player pick a bonus ship type for one planet from a palette window placed just above
 * the lobby options window. Show stores the planet index and makes the window drawable.
 * SubclassPreShow then rebuilds the buttons from GetPossibleBonusShipTypes, and SubclassPreRender
 * repositions the window every frame. A click turns the random entry into a concrete type, passes
 * the choice to Game.Instance.RequestBonusShipChange and closes the window through Close.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class BonusShipSelectionWindow : AbstractZenmevelWindow
{

    /// <summary>
    /// Single shared instance; the constructor is private, so every caller goes through this field.
    /// </summary>
    public static BonusShipSelectionWindow Instance = new BonusShipSelectionWindow();
    ZenmevelButtonSet<ShipType> buttons;
    /// <summary>
    /// Index into Game.Instance.planets, set by Show. A value of -1 means no planet, and
    /// GetRelatedPlanet also returns null for any index past the end of the list.
    /// </summary>
    int RelatedPlanetID = -1;
    private BonusShipSelectionWindow()
        : base( WindowOrderTier.Top )
    {
        this.IsPaletteStyleWindow = true;
        this.AllowsDragging = false;
        this.ShouldEnforceStrictEventHandlingByZOrderIfMouseIsInsideThisWindow = true;
    }
    protected override void SubclassReinitializeForNewGame()
    {
        // Setting -1 here makes GetRelatedPlanet return null until Show supplies a new index.
        RelatedPlanetID = -1;
    }
    protected override void SubclassInit()
    {
        this.AddAutosizedOneLineLabel( Language.Current.GetValue( "ChooseBonusShip" ), FontType.BlackSemiSmall );
        this.AddAutosizedMultiLineLabel( Language.Current.GetValue( "ChooseBonusShip_Explanation" ), FontType.LightNormal, 400 );
        // The click delegate treats ShipType.None as the random entry. It draws an index in
        // 0..Count-1 from the same filtered list used to build the buttons, so the planet's
        // current type is never picked. With no planet or an empty list it returns without
        // requesting anything and without closing.
        buttons = this.AddButtonSet<ShipType>( 400, 400, 26, null, delegate ( ShipType Item, bool IsDoubleClick )
        {
            if ( Item == ShipType.None )
            {
                Planet currentRelatedPlanet = GetRelatedPlanet();
                if ( currentRelatedPlanet == null ) return;
                List<ShipType> allTypes = GetPossibleBonusShipTypes( currentRelatedPlanet );
                if ( allTypes.Count <= 0 ) return;
                Item = allTypes[Configuration.NonSimRandom.Next( 0, allTypes.Count )];
            }
            Game.Instance.RequestBonusShipChange( RelatedPlanetID, Item );
            Close();
        }, delegate ( ShipType Item )
        {
            // Builds each button's content. The random entry gets only its localized text; a real
            // type shows its name in light yellow when it is the planet's current bonus type and
            // in white otherwise.
            ZenmevelGUIContent ac = ZenmevelGUIContent.GetNextFree();
            if ( Item == ShipType.None )
                ac.Text = Language.Current.GetValue( "RandomBonusShipType" );
            else
            {
                ac.Text = ShipTypeData.Dictionary[(int)Item].Name;
                Planet currentRelatedPlanet = GetRelatedPlanet();
                if ( currentRelatedPlanet != null )
                    ac.TextMainColor = ( currentRelatedPlanet.StartingBonusShipType == Item ? ColorMath.LightYellow : ColorMath.White );
            }
            return ac;
        } );
        this.AddLabel( 20, 20, "" );
        this.AddButton( 400, 26, Language.Current.GetValue( "Cancel" ), delegate ()
        {
            Game.Instance.PlaySound( "TabChange", SoundType.Interface );
            Close();
        } );
        this.SetFromControls();
        PositionWindow();
    }

    private void PositionWindow()
    {
        this.CenterWindow();
        // Places the window's bottom edge 20 pixels above the lobby options window, but never
        // above y=20. With the options at y 500 and a 300-high window, y is 180; with the options
        // at y 300, the result of -20 is clamped to 20.
        int yToUse = Mathf.RoundToInt( LobbyOptions.Instance.Bounds.y - 20f - this.Bounds.height );
        if ( yToUse < 20 ) yToUse = 20;
        this.SetY( yToUse );
    }
    private Planet GetRelatedPlanet()
    {
        if ( RelatedPlanetID < 0 ) return null;
        if ( RelatedPlanetID >= Game.Instance.planets.Count ) return null;
        return Game.Instance.planets[RelatedPlanetID];
    }
    private void Close()
    {
        this.ShouldBeDrawnNextGUIFrame = false;
        this.ReinitializeForNewGame();
    }
    public void Show( int RelatedPlanetID )
    {
        this.RelatedPlanetID = RelatedPlanetID;
        this.ShouldBeDrawnNextGUIFrame = true;
    }

    protected override void SubclassPreShow()
    {
        // The list is rebuilt on every show because the planet and its bonus type change between
        // shows. The order is the current type (only when a planet is found), then the random
        // entry, then the remaining types sorted by name.
        buttons.ClearItems();
        Planet currentRelatedPlanet = GetRelatedPlanet();
        if ( currentRelatedPlanet != null ) buttons.AddItem( currentRelatedPlanet.StartingBonusShipType );

        List<ShipType> allTypes = GetPossibleBonusShipTypes( currentRelatedPlanet );

        allTypes.Sort( delegate ( ShipType Left, ShipType Right )
        {
            return ShipTypeData.Dictionary[(int)Left].Name.CompareTo( ShipTypeData.Dictionary[(int)Right].Name );
        } );

        buttons.AddItem( ShipType.None );

        for ( int i = 0; i < allTypes.Count; ++i )
            buttons.AddItem( allTypes[i] );
    }

    private static List<ShipType> GetPossibleBonusShipTypes( Planet relatedPlanet )
    {
        List<ShipType> allTypes = new List<ShipType>();
        for ( int i = 0; i < DatabaseContent.CurrentBonusShipTypes.Count; i++ )
        {
            ShipType type = DatabaseContent.CurrentBonusShipTypes[i];
            // Disabled types are skipped. The planet's current type is skipped too, so it appears
            // only once, as the first button. With a null planet every enabled type is kept.
            if ( DatabaseContent.IsTriangleOrBonusShipTypeDisabled( type, false, false ) )
                continue;
            if ( relatedPlanet != null )
                if ( type == relatedPlanet.StartingBonusShipType ) continue;
            allTypes.Add( type );
        }
        return allTypes;
    }

    protected override bool SubclassPreRender()
    {
        // Repositioned every frame so the window follows changes to its own height and to the
        // lobby options bounds.
        PositionWindow();
        return base.SubclassPreRender();
    }
}
