/*
 * Holds one AI mission as a type, a planet number and an object type to build, and turns it into a
 * string of three comma-separated integers and back, with both directions using the same field
 * order.
 */
using System;

public class AISubroutineMissionDescription
{
  public readonly AISubroutineMissionType MissionType = AISubroutineMissionType.None;
  public readonly int MissionLocationPlanetNumber = -1;
  public readonly ForegroundObjectType ObjectTypeToConstruct = ForegroundObjectType.None;

  public AISubroutineMissionDescription(AISubroutineMissionType MissionType, int MissionLocationPlanetNumber, ForegroundObjectType ObjectTypeToConstruct)
  {
    this.MissionType = MissionType;
    this.MissionLocationPlanetNumber = MissionLocationPlanetNumber;
    this.ObjectTypeToConstruct = ObjectTypeToConstruct;
  }
  public string SerializeToString()
  {
  	return ((int)MissionType).ToString()+","+MissionLocationPlanetNumber.ToString()+","+(int)ObjectTypeToConstruct;
  }
  public AISubroutineMissionDescription( string Source )
  {
  	// Needs at least three parts: fewer throws IndexOutOfRangeException, and a non-numeric part
  	// makes Convert.ToInt32 throw. For example "2,7,0" gives planet 7.
  	string[] partsList = Source.Split(',');
  	MissionType= (AISubroutineMissionType)Convert.ToInt32( partsList[0] );
  	MissionLocationPlanetNumber = Convert.ToInt32( partsList[1] );
  	ObjectTypeToConstruct = (ForegroundObjectType)Convert.ToInt32( partsList[2] );
  }

}
