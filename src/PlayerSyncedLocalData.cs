using System;
using System.Text;

using UnityEngine;

/// <summary>
/// A simple representation of a players settings (stored with the full local data sync)
/// </summary>
public class PlayerSyncedLocalData
{
	/// <summary>A PlanetNumber this value is used to indicate that a player is viewing the galaxy map (alias for viewing the whole universe). This value must be negative (or a GetPlanet call will fail) and must also be unique from any other code's alias.</summary>
	public const int ALIAS_VIEWING_GALAXY_MAP = -10;

	/// <summary>
	/// Kept as text and written unchanged as the first comma field, so it must not contain a comma.
	/// </summary>
	public string AverageFramesPerSecond = "0";
	
	//The planet we were viewing at the time of save:
	public int PlanetNumber = -1;
	public int ViewportCenterX = 0;
	public int ViewportCenterY = 0;
	public FInt ZoomLevel = Mat.One;
	


	/// <summary>
	/// Serializes this instance to a string
	/// </summary>
	/// <returns>
	/// A serialized version of this instance to a string, suitable for Deserialization
	/// </returns>
	public string SerializeToString ()
	{
		var retval = new System.Text.StringBuilder();
		retval.Append(AverageFramesPerSecond).Append (",");
		// Field order must stay in step with DeserializeFromString: fps, planet, x, y, zoom.
		retval.Append(PlanetNumber.ToString()).Append (",");
		retval.Append(ViewportCenterX.ToString()).Append (",");
		retval.Append(ViewportCenterY.ToString()).Append (",");
		retval.Append(ZoomLevel.RawValue.ToString());
		return retval.ToString();
	}

	/// <summary>
	/// Serializes a instance of PlayerSyncedLocalData per the input string.
	/// </summary>
	/// <returns>
	/// Returns an instance of PlayerSyncedLocalData representing the state of the input string, PlayerSyncedLocalData objects must be serialized to strings via the SerializeToString method
	/// </returns>
	/// <param name='Data'>
	/// The string containing the serialized state of the PlayerSyncedLocalData to recreate
	/// </param>
	public static PlayerSyncedLocalData DeserializeFromString (string Data)
	{
		PlayerSyncedLocalData retval = new PlayerSyncedLocalData();
		string [] tokens = Data.Split(',');
		retval.AverageFramesPerSecond = tokens [0];
		retval.PlanetNumber = Convert.ToInt32 (tokens [1]);
		retval.ViewportCenterX = Convert.ToInt32 (tokens [2]);
		retval.ViewportCenterY = Convert.ToInt32 (tokens [3]);
		retval.ZoomLevel = FInt.Create (Convert.ToInt32 (tokens [4]), false);
		return retval;
	}
}
