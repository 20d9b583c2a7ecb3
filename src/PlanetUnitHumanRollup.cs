/*
 * Keeps one player's units on one planet in a master list plus category sub-lists. AddShip accepts
 * a unit only if it belongs to this player and is not already listed, then adds it to every
 * sub-list whose test it passes, so one unit can sit in several. RemoveShip uses the master list
 * as its membership check and then removes the unit from every list. Trimming and clearing reach
 * the same lists through AllLists, so a new sub-list must be added there as well.
 */
using System.Collections.Generic;

/// <summary>
/// The units one player owns on one planet, with the sub-lists the planet display and the units'
/// own logic read. Planets keep one per player slot; every unit arriving on or leaving the planet
/// is offered to each of them, and each keeps only its own player's units.
/// </summary>
public class PlanetUnitHumanRollup
{
    /// <summary>
    /// An index into Game.Instance.players; AddShip compares it with the owner of each unit.
    /// </summary>
    public readonly int PlayerNumber;
    public readonly Planet Planet;

    public readonly List<ForegroundObject> Units = new List<ForegroundObject>();
    public readonly List<ForegroundObject> MyRemains = new List<ForegroundObject>();
    public readonly List<ForegroundObject> MyRallyPosts = new List<ForegroundObject>();
    public readonly List<ForegroundObject> HumanMyConstructors = new List<ForegroundObject>();
    public readonly List<ForegroundObject> HumanMyMobileScouts = new List<ForegroundObject>();
    public readonly List<ForegroundObject> HumanMyScienceLabs = new List<ForegroundObject>();
    public readonly List<ForegroundObject> HumanMyStarships = new List<ForegroundObject>();
    public readonly List<ForegroundObject> HumanMyUnofficialMobileMilitary = new List<ForegroundObject>();

    public PlanetUnitHumanRollup( int PlayerNumber, Planet Planet )
    {
        this.PlayerNumber = PlayerNumber;
        this.Planet = Planet;
    }

    /// <summary>
    /// True when no one plays in this slot, so there is nothing to keep.
    /// </summary>
    public bool IsEmptyPlayer
    {
        get
        {
            Player player = Game.Instance.players[PlayerNumber];
            // A slot with no player, or one marked Open or Closed, counts as empty.
            return player == null || player.Type == PlayerType.Open || player.Type == PlayerType.Closed;
        }
    }

    /// <summary>
    /// Every list this class owns, with Units first; removal, trimming and clearing all depend on
    /// this set being complete.
    /// </summary>
    private IEnumerable<List<ForegroundObject>> AllLists
    {
        get
        {
            yield return Units;
            yield return MyRemains;
            yield return MyRallyPosts;
            yield return HumanMyConstructors;
            yield return HumanMyMobileScouts;
            yield return HumanMyScienceLabs;
            yield return HumanMyStarships;
            yield return HumanMyUnofficialMobileMilitary;
        }
    }

    public void AddShip( ForegroundObject unit )
    {
        // Units also guards against duplicates: a second AddShip for the same unit returns here,
        // so no sub-list gets it twice.
        if ( unit.UnitData.PlayerNumber != PlayerNumber || Units.Contains( unit ) )
            return;
        Units.Add( unit );
        ForegroundUnitTypeImmutable immutable = unit.UnitData.Immutable;
        if ( immutable.ShipType == ShipType.Remains )
            MyRemains.Add( unit );
        // Rally posts that are still building themselves are left out, and the test runs only
        // once, when the unit is added.
        if ( ( immutable.Type == ForegroundObjectType.MobileRallyPost || immutable.Type == ForegroundObjectType.RedirectorRallyPost ) && !unit.IsSelfBuilding )
            MyRallyPosts.Add( unit );
        // A constructor needs both something to buy and a build queue.
        if ( immutable.BuyCategories.Length != 0 && immutable.HasBuildQueue )
            HumanMyConstructors.Add( unit );
        // Only scouts that can move are kept; a scout with zero move speed is skipped.
        if ( immutable.IsScout && unit.UnitData.MoveSpeed > 0 )
            HumanMyMobileScouts.Add( unit );
        if ( immutable.Type == ForegroundObjectType.ScienceLab || immutable.Type == ForegroundObjectType.ScienceLabII )
            HumanMyScienceLabs.Add( unit );
        if ( immutable.IsStarship )
            HumanMyStarships.Add( unit );
        if ( immutable.IsUnofficialMobileMilitary )
            HumanMyUnofficialMobileMilitary.Add( unit );
    }

    public void RemoveShip( ForegroundObject unit )
    {
        // A unit missing from Units is in no sub-list either, because AddShip fills the sub-lists
        // only after adding the unit to Units.
        if ( !Units.Contains( unit ) )
            return;
        foreach ( List<ForegroundObject> list in AllLists )
            list.Remove( unit );
    }

    public void TrimHeapUsageDuringPlay( bool TrimAggressively )
    {
        foreach ( List<ForegroundObject> list in AllLists )
            Configuration.SafelyTrim<ForegroundObject>( list, TrimAggressively );
    }

    public void ClearAllReferencesToTheHeap()
    {
        foreach ( List<ForegroundObject> list in AllLists )
            Configuration.SafelyClear<ForegroundObject>( list );
    }
}
