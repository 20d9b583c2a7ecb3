/*
 * Keeps one scheduled AI attack: where it comes from, where it goes, when it fires and which ship
 * types it brings. CheckWave is the only path that spends a wave. It removes the wave from both
 * wave lists and then calls either Emerge or LaunchCrossPlanetAttack. Ship counts live in three
 * type-to-count lookups. Arrival spends the direct and carrier lookups, and TotalShipsInWave and
 * WaveSingleFleetShipType read those same two. GetCommaString and ReadCommaString mirror each
 * other over eleven comma-separated fields in a fixed order, and the planet numbers in that text
 * are indexes into Game.Instance.planets.
 */
using Zenmevel.Universal;
using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// An announced AI attack. A normal wave brings its ships through the wormhole from FromPlanet
/// when GameSecondToEmerge comes (those past the fleet overflow cap inside a carrier). A
/// cross-planet attack (CPA) instead sends OverrideNumberOfShipsForCPA of the AI's guarding ships
/// after the humans. Waves are listed on their target planet and in Game.InboundWaves.
/// </summary>
public class InboundWave
{
    /// <summary>
    /// Both planets are resolved once from their numbers. Emerge uses FromPlanet only to pick the
    /// wormhole the ships appear at.
    /// </summary>
    public readonly Planet FromPlanet;
    public readonly Planet ToPlanet;
    public readonly int GameSecondToEmerge;
    /// <summary>
    /// Owner of every ship this wave spawns, and the player whose guarding ships a cross-planet
    /// attack frees.
    /// </summary>
    public readonly int PlayerNumber;
    /// <summary>
    /// Never null after construction, so later code reads its length and calls Replace on it
    /// directly.
    /// </summary>
    public readonly string Source;

    /// <summary>
    /// Saved and loaded with the wave. Arrival and both ship-count properties read only the two
    /// lookups below.
    /// </summary>
    public ZenmevelSparseLookup<ForegroundObjectType, int> Units = ZenmevelSparseLookup<ForegroundObjectType, int>.Create();
    /// <summary>
    /// Each count becomes that many ships placed at the arrival point.
    /// </summary>
    public readonly ZenmevelSparseLookup<ForegroundObjectType, int> TypesForDirectAdd = ZenmevelSparseLookup<ForegroundObjectType, int>.Create();
    /// <summary>
    /// Each count becomes that many entries in the contents of one AICarrier.
    /// </summary>
    public readonly ZenmevelSparseLookup<ForegroundObjectType, int> TypesForCarrierAdd = ZenmevelSparseLookup<ForegroundObjectType, int>.Create();

    public bool IsCrossPlanetAttack = false;
    public bool IsFinalCPA = false;
    /// <summary>
    /// Only its IntValue is used, both as the number of ships freed and as the count shown in the
    /// alert.
    /// </summary>
    public FInt OverrideNumberOfShipsForCPA = Mat.Zero;

    public InboundWave( int FromPlanetNumber, int ToPlanetNumber, int GameSecondToEmerge, int PlayerNumber, string Source )
    {
        // Indexes Game.Instance.planets with no range check. ReadCommaString checks both numbers
        // before it calls here.
        this.FromPlanet = Game.Instance.planets[FromPlanetNumber];
        this.ToPlanet = Game.Instance.planets[ToPlanetNumber];
        this.GameSecondToEmerge = GameSecondToEmerge;
        this.PlayerNumber = PlayerNumber;
        this.Source = Source ?? "";
    }

    public int TotalShipsInWave
    {
        // Units is not part of this total.
        get { return SumOf( TypesForDirectAdd ) + SumOf( TypesForCarrierAdd ); }
    }

    /// <summary>
    /// The wave's ship type when it holds only one; None otherwise.
    /// </summary>
    public ForegroundObjectType WaveSingleFleetShipType
    {
        get
        {
            ForegroundObjectType single = ForegroundObjectType.None;
            // Both lookups are scanned as one sequence, so a type split between direct and carrier
            // ships still counts as one type.
            foreach ( ZenmevelSparseLookup<ForegroundObjectType, int> lookup in new ZenmevelSparseLookup<ForegroundObjectType, int>[] { TypesForDirectAdd, TypesForCarrierAdd } )
            {
                for ( int i = 0; i < lookup.GetPairCount(); i++ )
                {
                    ZenmevelSparseLookupPair<ForegroundObjectType, int> pair = lookup.GetPairByIndex( i );
                    // Zero or negative counts are ignored, and a type equal to the one already
                    // found is skipped. For example, direct {A:3} with carrier {A:2} gives A,
                    // {A:3, B:1} gives None, and an empty wave gives None.
                    if ( pair.Value <= 0 || pair.Key == single )
                        continue;
                    if ( single != ForegroundObjectType.None )
                        return ForegroundObjectType.None;
                    single = pair.Key;
                }
            }
            return single;
        }
    }

    private static int SumOf( ZenmevelSparseLookup<ForegroundObjectType, int> Lookup )
    {
        // Plain sum of every count in the lookup. An empty lookup gives 0.
        int total = 0;
        for ( int i = 0; i < Lookup.GetPairCount(); i++ )
            total += Lookup.GetPairByIndex( i ).Value;
        return total;
    }

    public string GetWaveAlertString()
    {
        // A cross-planet attack shows its override count, not TotalShipsInWave.
        int count = IsCrossPlanetAttack ? OverrideNumberOfShipsForCPA.IntValue : TotalShipsInWave;
        // The time left is clamped at zero, so an overdue wave shows zero. The count uses group
        // separators, for example 1234 as 1,234 in an English culture.
        string text = count.ToString( "#,##0" ) + " " + Language.Current.GetValue( IsCrossPlanetAttack ? "IncomingCrossPlanetAttack" : "IncomingWave" ) + " " +
            ToPlanet.Name + " " + Configuration.ToMinutesString( Math.Max( 0, GameSecondToEmerge - Game.Instance.GameSecond ) );
        // The source text is appended only when it is non-empty.
        if ( Source.Length > 0 )
            text += " " + Source;
        return text;
    }

    /// <summary>
    /// Runs on cycle 1 of each turn. When the wave is due it arrives, leaves both lists and true is
    /// returned; otherwise false.
    /// </summary>
    public bool CheckWave()
    {
        // A wave whose second has come or passed fires. A GameSecond equal to GameSecondToEmerge
        // counts as due.
        if ( Game.Instance.GameSecond < GameSecondToEmerge )
            return false;
        // The wave leaves both lists before it launches, so a later call cannot launch it a second
        // time.
        ToPlanet.InboundWaves.Remove( this );
        Game.Instance.InboundWaves.Remove( this );

        if ( IsCrossPlanetAttack )
            LaunchCrossPlanetAttack();
        else
            Emerge();
        return true;
    }

    private void Emerge()
    {
        // These stay at (0, 0) when no wormhole leads to FromPlanet, and every ship then appears
        // there.
        int x = 0, y = 0;
        foreach ( OtherObject wormhole in ToPlanet.FgWormholes )
        {
            if ( wormhole.MobileData.WormholeData.WormholeEndpoint != FromPlanet )
                continue;
            x = wormhole.LocationCenter.X;
            y = wormhole.LocationCenter.Y;
            break;
        }

        // One AddFgObject call per ship, in lookup order.
        for ( int i = 0; i < TypesForDirectAdd.GetPairCount(); i++ )
        {
            ZenmevelSparseLookupPair<ForegroundObjectType, int> pair = TypesForDirectAdd.GetPairByIndex( i );
            for ( int j = 0; j < pair.Value; j++ )
                Game.Instance.AddFgObject( Game.Instance.GetNextFGObjectNumber(), x, y, ToPlanet, pair.Key, PlayerNumber, false,
                    false, false, true, false, true, true, ActionStatus.Normal, null, -1, false );
        }

        // No carrier is made when the carrier lookup has no pairs.
        if ( TypesForCarrierAdd.GetPairCount() == 0 )
            return;
        ForegroundObject carrier = Game.Instance.AddFgObject( Game.Instance.GetNextFGObjectNumber(), x, y, ToPlanet, ForegroundObjectType.AICarrier, PlayerNumber, false,
            false, false, true, false, true, true, ActionStatus.Normal, null, -1, false );
        // If the carrier could not be added, its contents are never filled in.
        if ( carrier == null )
            return;
        // The carrier's contents are replaced with one entry per ship. For example, {X:2, Y:1}
        // gives X, X, Y.
        carrier.BarracksContainedUnits = new List<ForegroundObjectType>();
        for ( int i = 0; i < TypesForCarrierAdd.GetPairCount(); i++ )
        {
            ZenmevelSparseLookupPair<ForegroundObjectType, int> pair = TypesForCarrierAdd.GetPairByIndex( i );
            for ( int j = 0; j < pair.Value; j++ )
                carrier.BarracksContainedUnits.Add( pair.Key );
        }
    }

    /// <summary>
    /// Frees up to OverrideNumberOfShipsForCPA of the player's mobile guarding ships, in planet
    /// order, so they go after the humans.
    /// </summary>
    private void LaunchCrossPlanetAttack()
    {
        // For example, a count of 5 with three eligible ships on planet 0 and four on planet 1
        // frees all three on planet 0 and then the first two on planet 1. If fewer ships are
        // eligible than requested, all of them are freed.
        int remaining = OverrideNumberOfShipsForCPA.IntValue;
        for ( int p = 0; p < Game.Instance.planets.Count && remaining > 0; p++ )
        {
            List<ForegroundObject>[] lists = Game.Instance.planets[p].AllUnitLists;
            for ( int l = 0; l < lists.Length && remaining > 0; l++ )
            {
                foreach ( ForegroundObject unit in lists[l] )
                {
                    if ( remaining <= 0 )
                        break;
                    // Only this player's mobile, guarding ships with normal AI behaviour qualify.
                    if ( unit.UnitData.PlayerNumber != PlayerNumber || unit.GuardingObject == null || unit.UnitData.MoveSpeed <= 0 || unit.AIBehaviorType != AIBehaviorType.Normal )
                        continue;
                    unit.GuardingObject = null;
                    // Flags the unit for an AI refresh now that its guard target is cleared.
                    unit.IsAIRefreshNeededNonSim = true;
                    remaining--;
                }
            }
        }
    }

    /// <summary>
    /// Saved in the planet's state string and sent in the AddInboundWave command, so it holds no
    /// '|', ':', ';' or '#'.
    /// </summary>
    public string GetCommaString()
    {
        StringBuilder builder = new StringBuilder();
        // Field order: 0 from, 1 to, 2 second, 3 player, 4 cross-planet flag, 5 final flag, 6 raw
        // override value, 7 to 9 the three lookups, 10 source. The bools are written as True or
        // False, which Convert.ToBoolean reads back.
        builder.Append( FromPlanet.PlanetNumber ).Append( ',' ).Append( ToPlanet.PlanetNumber ).Append( ',' ).Append( GameSecondToEmerge ).Append( ',' )
            .Append( PlayerNumber ).Append( ',' ).Append( IsCrossPlanetAttack ).Append( ',' ).Append( IsFinalCPA ).Append( ',' )
            .Append( OverrideNumberOfShipsForCPA.RawValue ).Append( ',' );
        AppendLookup( builder, Units );
        builder.Append( ',' );
        AppendLookup( builder, TypesForDirectAdd );
        builder.Append( ',' );
        AppendLookup( builder, TypesForCarrierAdd );
        // Source is the last field and has its commas removed, so splitting on ',' always yields
        // exactly eleven parts.
        builder.Append( ',' ).Append( Source.Replace( ",", "" ).Replace( ":", "" ).Replace( "|", "" ) );
        return builder.ToString();
    }

    private static void AppendLookup( StringBuilder Builder, ZenmevelSparseLookup<ForegroundObjectType, int> Lookup )
    {
        for ( int i = 0; i < Lookup.GetPairCount(); i++ )
        {
            ZenmevelSparseLookupPair<ForegroundObjectType, int> pair = Lookup.GetPairByIndex( i );
            if ( i > 0 )
                Builder.Append( '/' );
            // Each pair is written as typeNumber=count, and pairs are joined by '/', for example
            // 12=3/40=1. An empty lookup writes an empty field.
            Builder.Append( (int)pair.Key ).Append( '=' ).Append( pair.Value );
        }
    }

    private static void ReadLookup( string Value, ZenmevelSparseLookup<ForegroundObjectType, int> Lookup )
    {
        // An empty field, as written for an empty lookup, adds nothing.
        if ( Value.Length == 0 )
            return;
        foreach ( string entry in Value.Split( '/' ) )
        {
            string[] parts = entry.Split( '=' );
            // Each entry must have the form typeNumber=count. The type number is cast back to
            // ForegroundObjectType.
            Lookup.AddPair( (ForegroundObjectType)Convert.ToInt32( parts[0] ), Convert.ToInt32( parts[1] ) );
        }
    }

    /// <summary>
    /// Null when the string names a planet this galaxy does not have.
    /// </summary>
    public static InboundWave ReadCommaString( string Value )
    {
        string[] parts = Value.Split( ',' );
        int fromPlanet = Convert.ToInt32( parts[0] );
        int toPlanet = Convert.ToInt32( parts[1] );
        // Out-of-range planet numbers return null before any wave is built, so the constructor's
        // unchecked indexing never sees them.
        if ( fromPlanet < 0 || toPlanet < 0 || fromPlanet >= Game.Instance.planets.Count || toPlanet >= Game.Instance.planets.Count )
            return null;
        InboundWave wave = new InboundWave( fromPlanet, toPlanet, Convert.ToInt32( parts[2] ), Convert.ToInt32( parts[3] ), parts[10] );
        wave.IsCrossPlanetAttack = Convert.ToBoolean( parts[4] );
        wave.IsFinalCPA = Convert.ToBoolean( parts[5] );
        // Rebuilt from the RawValue written in field 6.
        wave.OverrideNumberOfShipsForCPA = FInt.Create( Convert.ToInt64( parts[6] ), false );
        ReadLookup( parts[7], wave.Units );
        ReadLookup( parts[8], wave.TypesForDirectAdd );
        ReadLookup( parts[9], wave.TypesForCarrierAdd );
        return wave;
    }
}
