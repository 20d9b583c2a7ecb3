using System;
using System.IO;
using System.Collections.Generic;

/// <summary>
/// Folders, file writing, formatting, random and list helpers shared by the whole game, and the
/// option lists the lobby offers.
/// </summary>
public static class Configuration
{
    #region folders
    // Both are found at start by Game.LoadFirstCriticalData; each ends with "/".
    public static string CurrentDirectory = "";
    public static string CurrentBaseDirectory = "";

    /// <summary>
    /// Error files, logs, saves, screenshots and exported data all go into the data folder, so a
    /// run keeps everything it writes beside the data it read.
    /// </summary>
    public static string GetLocalApplicationDataFolder() {
        return CurrentDirectory;
    }
    #endregion

    #region constants
    public const int SecondsPerMinute = 60;
    public const int BaseImagePartSize = 256;
    // One full standard cap of Mark I ships has this total strength (each ship of a standard cap
    // counts 1).
    public static readonly FInt RelativeStrengthPerStandardMarkICap = (FInt)ForegroundUnitTypeImmutable.NewStandardShipCap;
    public static readonly FInt SalvagePercentPerSecond = FInt.FromParts( 0, 20 );
    #endregion

    #region lobby option lists
    public static readonly List<int> ValidPlanetCounts = new List<int> { 10, 20, 30, 40, 50, 60, 70, 80, 90, 100, 110, 120 };
    public static readonly List<int> ValidPlayerHandicaps = new List<int> { -90, -75, -50, -25, -10, 0, 10, 25, 50, 75, 100 };
    public static readonly List<FInt> ValidPlayerAIDifficulties = new List<FInt> { (FInt)1, (FInt)2, (FInt)3, (FInt)4, (FInt)5, (FInt)6, (FInt)7, (FInt)8, (FInt)9, (FInt)10 };
    public static readonly List<int> ValidAutoAIProgressAmounts = new List<int> { 0, 1, 2, 3, 5, 10 };
    public static readonly List<int> ValidAutoAIProgressIntervals = new List<int> { 5, 10, 15, 20, 30, 45, 60 };
    #endregion

    #region random
    // Seeded from the clock once per run; never used by the simulation.
    public static readonly int NonSimRandomSeedBase = Environment.TickCount;
    public static MersenneTwister NonSimRandom = new MersenneTwister( NonSimRandomSeedBase );

    /// <summary>
    /// Shuffles in place (Fisher-Yates) with the given generator, so a seeded generator gives the
    /// same order on every machine.
    /// </summary>
    public static void Randomize<T>( IList<T> List, MersenneTwister Random ) {
        for ( int i = List.Count - 1; i > 0; i-- ) {
            int j = Random.Next( 0, i + 1 );
            T temp = List[i];
            List[i] = List[j];
            List[j] = temp;
        }
    }
    #endregion

    #region lists
    public static void SafelyClear<T>( List<T> List ) {
        if ( List != null ) List.Clear();
    }

    /// <summary>
    /// Gives back unused capacity; aggressive trimming always cuts the capacity to the count.
    /// </summary>
    public static void SafelyTrim<T>( List<T> List, bool TrimAggressively ) {
        if ( List == null ) return;
        if ( TrimAggressively ) List.Capacity = List.Count;
        else List.TrimExcess();
    }

    public static bool ArrayContains<T>( T[] Array, T Item ) {
        return Array != null && System.Array.IndexOf( Array, Item ) >= 0;
    }
    #endregion

    #region collision helpers
    /// <summary>
    /// First object of the list whose center lies closer to Point than Radius plus ExtraDistance
    /// (plus the object's own radius when IncludeOtherRadius).
    /// </summary>
    public static ForegroundObject ObjectCollidesWithList( ZenmevelPoint Point, int Radius, List<ForegroundObject> List, int ExtraDistance, bool IncludeOtherRadius ) {
        foreach ( ForegroundObject obj in List ) {
            int limit = Radius + ExtraDistance + ( IncludeOtherRadius ? obj.UnitData.Immutable.LoneUnitRadius : 0 );
            if ( Mat.ApproxDistanceBetweenPointsFast( Point, obj.LocationCenter, limit ) < limit ) return obj;
        }
        return null;
    }

    /// <summary>
    /// Placement check against units. With collision priorities, a movable unit of the same team
    /// and lower priority does not block, since it will move out of the way.
    /// </summary>
    public static ForegroundObject ObjectCollidesWithList( ZenmevelPoint Point, int Radius, List<ForegroundObject> List, bool UseCollisionPriorities, int PlayerNumber, ForegroundObjectType PlacedType, int CollisionPriority, bool IncludeOtherRadius, List<ForegroundObject> IgnoreCollisionsWith ) {
        foreach ( ForegroundObject obj in List ) {
            if ( obj.ToBeRemoved || obj.UnitData.Immutable.ShouldNeverBeConsideredForCollisionChecks ) continue;
            if ( IgnoreCollisionsWith != null && IgnoreCollisionsWith.Contains( obj ) ) continue;
            if ( UseCollisionPriorities && Player.AreSameTeam( obj.UnitData.PlayerNumber, PlayerNumber ) &&
                 obj.UnitData.Immutable.CollisionPriority < CollisionPriority && obj.EffectiveMoveSpeed > 0 ) continue;
            int limit = Radius + ( IncludeOtherRadius ? obj.UnitData.Immutable.LoneUnitRadius : 0 );
            if ( Mat.ApproxDistanceBetweenPointsFast( Point, obj.LocationCenter, limit ) < limit ) return obj;
        }
        return null;
    }

    public static ForegroundObject ObjectCollidesWithSpecificShipTypeOfMineFromList( ZenmevelPoint Point, int Radius, List<ForegroundObject> List, ShipType ShipType, int PlayerNumber, bool IncludeOtherRadius ) {
        foreach ( ForegroundObject obj in List ) {
            if ( obj.ToBeRemoved || obj.UnitData.PlayerNumber != PlayerNumber || obj.UnitData.Immutable.ShipType != ShipType ) continue;
            int limit = Radius + ( IncludeOtherRadius ? obj.UnitData.Immutable.LoneUnitRadius : 0 );
            if ( Mat.ApproxDistanceBetweenPointsFast( Point, obj.LocationCenter, limit ) < limit ) return obj;
        }
        return null;
    }

    public static bool DoesObjectCollidesWithList( ZenmevelPoint Point, int Radius, List<OtherObject> List, int ExtraDistance, bool IncludeOtherRadius ) {
        foreach ( OtherObject obj in List ) {
            int limit = Radius + ExtraDistance + ( IncludeOtherRadius ? obj.TypeData.Radius : 0 );
            if ( Mat.ApproxDistanceBetweenPointsFast( Point, obj.LocationCenter, limit ) < limit ) return true;
        }
        return false;
    }

    public static OtherObject ObjectCollidesWithListClosest( ZenmevelPoint Point, int Radius, List<OtherObject> List, int ExtraDistance ) {
        OtherObject closest = null;
        int closestDistance = Radius + ExtraDistance;
        foreach ( OtherObject obj in List ) {
            int distance = Mat.ApproxDistanceBetweenPointsFast( Point, obj.LocationCenter, closestDistance );
            if ( distance < closestDistance ) {
                closest = obj;
                closestDistance = distance;
            }
        }
        return closest;
    }

    public static bool ObjectInListHasCenterAtLocation( ZenmevelPoint Point, List<ForegroundObject> List ) {
        foreach ( ForegroundObject obj in List )
            if ( obj.LocationCenter.X == Point.X && obj.LocationCenter.Y == Point.Y ) return true;
        return false;
    }
    #endregion

    #region formatting
    public static string WriteBool( bool Value ) {
        return Value ? "1" : "0";
    }

    public static bool ReadBool( string Value ) {
        return Value == "1";
    }

    /// <summary>
    /// Seconds as minutes and seconds, e.g. 125 gives "2:05".
    /// </summary>
    public static string ToMinutesString( int Seconds ) {
        string sign = Seconds < 0 ? "-" : "";
        Seconds = Math.Abs( Seconds );
        return sign + ( Seconds / 60 ) + ":" + ( Seconds % 60 ).ToString( "00" );
    }

    /// <summary>
    /// Seconds as hours, minutes and seconds, e.g. 3725 gives "1:02:05".
    /// </summary>
    public static string ToTimespanString( int Seconds ) {
        return ( Seconds / 3600 ) + ":" + ( Seconds / 60 % 60 ).ToString( "00" ) + ":" + ( Seconds % 60 ).ToString( "00" );
    }

    public static string GetFormattedDateTimeStamp( DateTime Time ) {
        return Time.ToString( "yyyy-MM-dd_HH-mm-ss" );
    }

    /// <summary>
    /// Drops the characters that the string-based save formats use as separators.
    /// </summary>
    public static string GetSanitizedStringForStringBasedSerialization( string Text ) {
        if ( Text == null ) return "";
        foreach ( char c in "|°±²³\r\n" )
            Text = Text.Replace( c.ToString(), "" );
        return Text;
    }

    public static bool ValidateFilename( string Filename ) {
        return !string.IsNullOrEmpty( Filename ) && Filename.Trim().Length > 0 && Filename.IndexOfAny( Path.GetInvalidFileNameChars() ) < 0;
    }

    /// <summary>
    /// Appends Text to Target while the line stays within MaxWidth; otherwise Text starts a new
    /// line. A separator that does not fit is replaced by the line break.
    /// </summary>
    public static void AddStringIfFits( UnityRenderer R, ref string Target, string Text, ref int CurrentWidth, FontType Font, int MaxWidth, bool IsSeparator ) {
        int width = R.MeasureGUIText( Text, Font ).Width;
        if ( CurrentWidth + width <= MaxWidth ) {
            Target += Text;
            CurrentWidth += width;
        } else if ( IsSeparator ) {
            Target += "\n";
            CurrentWidth = 0;
        } else {
            Target += "\n" + Text;
            CurrentWidth = width;
        }
    }
    #endregion

    #region files
    public static void AppendTextToFile( string Filename, string Text, int Attempt ) {
        File.AppendAllText( Filename, Text );
    }

    /// <summary>
    /// Adds a dated entry to an error file in the data folder.
    /// </summary>
    public static void WriteToErrorFile( string Filename, string Title, string Text ) {
        lock ( fileLock )
            File.AppendAllText( GetLocalApplicationDataFolder() + Filename, DateTime.Now.ToString( "yyyy-MM-dd HH:mm:ss" ) + " " + Title + Environment.NewLine + Text + Environment.NewLine + Environment.NewLine );
    }

    public static void WriteToInfoFile( string Filename, string Text ) {
        WriteToInfoFile( Filename, true, true, Text );
    }

    /// <summary>
    /// Writes a log file in the data folder, replacing it unless Append, and ending the text with
    /// a line break when AddLineBreak.
    /// </summary>
    public static void WriteToInfoFile( string Filename, bool Append, bool AddLineBreak, string Text ) {
        string path = GetLocalApplicationDataFolder() + Filename;
        if ( AddLineBreak ) Text += Environment.NewLine;
        lock ( fileLock ) {
            if ( Append ) File.AppendAllText( path, Text );
            else File.WriteAllText( path, Text );
        }
    }
    // The AI thread and the main thread both log.
    private static readonly object fileLock = new object();
    #endregion
}
