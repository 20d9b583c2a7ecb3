/*
 * Per-object record, keyed by FGObjectNumber, of accumulated build points, the goal they must pass
 * and the pending unit types to spawn. It can be written to and read from a save buffer. Instances
 * come only from Create, and the type list is created lazily, so it can be null.
 */
using Zenmevel.Universal;
using System.Collections.Generic;

public class OffroadScenarioObjectEntry {
    public readonly int FGObjectNumber = 0;
    public int AccumulatedQuasiBuildPoints = 0;
    public int AccumulatedQuasiBuildPointGoal = 0;
    public List<ForegroundObjectType> QuasiBuildingTypes = null;
    private OffroadScenarioObjectEntry( int FGObjectNumber ) {
        this.FGObjectNumber = FGObjectNumber;
    }
    public static OffroadScenarioObjectEntry Create( int FGObjectNumber ) {
        return new OffroadScenarioObjectEntry( FGObjectNumber );
    }
    /// <summary>
    /// The write order (object number, points, goal, type count, then each type as an int) must
    /// match DeserializeFrom. A null list and an empty list are both written as count 0.
    /// </summary>
    public void SerializeTo( ZenmevelSerializationBuffer Buffer ) {
        Buffer.Add( FGObjectNumber );
        Buffer.AddDelimiterAnd( AccumulatedQuasiBuildPoints );
        Buffer.AddDelimiterAnd( AccumulatedQuasiBuildPointGoal );
        if ( QuasiBuildingTypes == null )
            Buffer.AddDelimiterAnd( 0 );
        else {
            Buffer.AddDelimiterAnd( QuasiBuildingTypes.Count );
            for ( int i = 0; i < QuasiBuildingTypes.Count; i++ )
                Buffer.AddDelimiterAnd( ( int )QuasiBuildingTypes[i] );
        }
    }
    public static OffroadScenarioObjectEntry DeserializeFrom( ZenmevelDeserializationBuffer InputBuffer, int ScenarioDataVersion ) {
        OffroadScenarioObjectEntry Entry = OffroadScenarioObjectEntry.Create( InputBuffer.ReadInt32() );
        Entry.AccumulatedQuasiBuildPoints = InputBuffer.ReadInt32();
        Entry.AccumulatedQuasiBuildPointGoal = InputBuffer.ReadInt32();
        // Data before version 4 holds a single type, where None means no pending type. Later data
        // holds a count followed by that many types.
        if ( ScenarioDataVersion < 4 ) {
            ForegroundObjectType Single = ( ForegroundObjectType )InputBuffer.ReadInt32();
            if ( Single != ForegroundObjectType.None )
                Entry.AddQuasiBuildingType( Single );
        } else {
            int Count = InputBuffer.ReadInt32();
            for ( int i = 0; i < Count; i++ )
                Entry.AddQuasiBuildingType( ( ForegroundObjectType )InputBuffer.ReadInt32() );
        }
        return Entry;
    }
    /// <summary>
    /// The list is created on first add, so callers never have to handle null here.
    /// </summary>
    public void AddQuasiBuildingType( ForegroundObjectType Type ) {
        if ( QuasiBuildingTypes == null )
            QuasiBuildingTypes = new List<ForegroundObjectType>();
        QuasiBuildingTypes.Add( Type );
    }
    /// <summary>
    /// Treats a null list the same as an empty one.
    /// </summary>
    public bool GetHasAnyQuasiBuildingType() {
        return QuasiBuildingTypes != null && QuasiBuildingTypes.Count > 0;
    }
}
