using System.Collections.Generic;
using System.Text;
using System;

/// <summary>
/// A single planned construction template.
/// Can be assigned to constructors to have them build stuff in batches,
/// or asteroid miners to mine in batches, and with which
/// entities / buildings to deploy when they find a getheroid.
/// 
/// This is NOT a SimRoot class, because it does not describe a simulated
/// instance.  Rather, it's a static pattern that can be used to say what
/// to build.
/// </summary>
public class ConstructionTemplate
{
    public string Title = null;
    public readonly List<RefPair<ZenmevelPoint, ForegroundObjectType>> UnitPlacements = new List<RefPair<ZenmevelPoint, ForegroundObjectType>>();

    public ConstructionTemplate()
    {
    }


    #region state cycling
    public void WriteStateToStringBuilder( StringBuilder Builder ) {
        // This replaces the stored Title with its sanitized form, so writing changes the object.
        // The sanitizing keeps the '|' separator out of the title.
        Title = Configuration.GetSanitizedStringForStringBasedSerialization( Title );
        // The format is Title|x,y,type|x,y,type|..., and every field ends with a '|'.
        Builder.Append( Title ).Append( '|' );
        foreach ( RefPair<ZenmevelPoint, ForegroundObjectType> Pair in UnitPlacements )
            Builder.Append( Pair.LeftItem.X ).Append( "," ).Append( Pair.LeftItem.Y ).Append( "," ).Append( (int)Pair.RightItem ).Append( '|' );
    }

    public static ConstructionTemplate ReadFromStateString( string StateString ) {
        // The trailing '|' leaves an empty last part. Like any part with fewer than three comma
        // fields, it is skipped.
        string[] BaseParts = StateString.Split('|');
        ConstructionTemplate result = new ConstructionTemplate();
        result.Title = BaseParts[0];

        for ( int i = 1; i < BaseParts.Length; i++ ) {
            string[] UnitParts = BaseParts[i].Split( ',' );
            if ( UnitParts.Length > 2 ) {
                ZenmevelPoint Spot = Mat.ZeroPoint;
                // int.Parse throws on a malformed number, so a single bad entry makes the whole
                // read fail. The type is cast from an int without checking that it is defined.
                Spot.X = int.Parse(UnitParts[0]);
                Spot.Y = int.Parse( UnitParts[1] );
                ForegroundObjectType Type = (ForegroundObjectType)int.Parse( UnitParts[2] );
                RefPair<ZenmevelPoint, ForegroundObjectType> Pair = new RefPair<ZenmevelPoint, ForegroundObjectType>( Spot, Type );
                result.UnitPlacements.Add( Pair );
            }
        }
        
        return result;
    }
    #endregion
}
