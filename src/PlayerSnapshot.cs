/// <summary>
/// Holds one player's economy, fleet and progress counters at a moment of game time, and turns them
/// into or back from one string of '%'-separated integers. WritePercentStringToStringBuilder and
/// ReadPercentString share a fixed field order, so a field's position in the writer must match the
/// index the reader uses for it. The three New counters are not part of the string.
/// </summary>
public class PlayerSnapshot
{
	public int GameSecond = 0;
	public int MetalPerSecond = 0;
	public int KnowledgePerSecond = 0;
	public int StoredMetal = 0;
	public int StoredKnowledge = 0;
	public int NetEnergy = 0;
	public int NumberTechnologies = 0;
	public int Score = 0;
	public int PlanetsHeld = 0;
	public int TotalShips = 0;
	public int MarkIShips = 0;
	public int MarkIIShips = 0;
	public int MarkIIIShips = 0;
	public int MarkIVShips = 0;
	public int MarkVShips = 0;
	public int TotalShipsBuilt = 0;
	public int TotalShipsKilled = 0;
	public int TotalShipsLost = 0;
	public int AIProgress = 0;
	public int TotalExploredPlanets = 0;

	public int NewShipsBuilt = 0;
	public int NewShipsKilled = 0;
	public int NewShipsLost = 0;
	
	/// <summary>
	/// Game time in hours as a fraction: for example, GameSecond 5400 gives 5400 / 3600 = 1.5.
	/// </summary>
	public double PartialHour
	{
		get
		{
			return (double)GameSecond / 3600;
		}
	}
	
	/// <summary>
	/// Appends 22 values with a '%' between each pair and none after the last. Slots 1 and 4 are
	/// always written as 0 and ReadPercentString skips them, which keeps the reader's indexes lined
	/// up with this order. GameSecond sits at index 15 and MarkVShips at 19, apart from the other
	/// ship counts.
	/// </summary>
	public void WritePercentStringToStringBuilder(System.Text.StringBuilder Builder)
	{
		Builder.Append(MetalPerSecond).Append('%');
		Builder.Append(0).Append('%');
		Builder.Append(KnowledgePerSecond).Append('%');
		Builder.Append(StoredMetal).Append('%');
		Builder.Append(0).Append('%');
		Builder.Append(StoredKnowledge).Append('%');
		Builder.Append(NetEnergy).Append('%');
		Builder.Append(TotalShips).Append('%');
		Builder.Append(MarkIShips).Append('%');
		Builder.Append(MarkIIShips).Append('%');
		Builder.Append(MarkIIIShips).Append('%');
		Builder.Append(MarkIVShips).Append('%');
		Builder.Append(TotalShipsBuilt).Append('%');
		Builder.Append(TotalShipsKilled).Append('%');
		Builder.Append(TotalShipsLost).Append('%');
		Builder.Append(GameSecond).Append('%');
		Builder.Append(NumberTechnologies).Append('%');
		Builder.Append(Score).Append('%');
		Builder.Append(PlanetsHeld).Append('%');
		Builder.Append(MarkVShips).Append('%');
		Builder.Append(AIProgress).Append('%');
		Builder.Append(TotalExploredPlanets);
	}
	
	/// <summary>
	/// Returns null for an empty string. Otherwise each field is set only when its index exists, so
	/// a string with fewer slots leaves the later fields at zero. Convert.ToInt32 throws
	/// FormatException for any slot that is not an integer, including an empty slot between two '%'
	/// signs.
	/// </summary>
	public static PlayerSnapshot ReadPercentString(string PercentString)
	{
		if (PercentString == "")
			return null;
		
		string[] parts = PercentString.Split(new char[]{'%'});
		
		PlayerSnapshot SnapShotObj = new PlayerSnapshot();
		
		// Split always returns at least one element, so index 0 is read for any non-empty input.
		if (parts.Length >= 1)
			SnapShotObj.MetalPerSecond = System.Convert.ToInt32(parts[0]);
		// Indexes 1 and 4 hold the zero placeholders written by the serializer and are never read.
		if (parts.Length > 2)
			SnapShotObj.KnowledgePerSecond = System.Convert.ToInt32(parts[2]);
		if (parts.Length > 3)
			SnapShotObj.StoredMetal = System.Convert.ToInt32(parts[3]);
		if (parts.Length > 5)
			SnapShotObj.StoredKnowledge = System.Convert.ToInt32(parts[5]);
		if (parts.Length > 6)
			SnapShotObj.NetEnergy = System.Convert.ToInt32(parts[6]);
		
		if (parts.Length > 7)
			SnapShotObj.TotalShips = System.Convert.ToInt32(parts[7]);
		if (parts.Length > 8)
			SnapShotObj.MarkIShips = System.Convert.ToInt32(parts[8]);
		if (parts.Length > 9)
			SnapShotObj.MarkIIShips = System.Convert.ToInt32(parts[9]);
		if (parts.Length > 10)
			SnapShotObj.MarkIIIShips = System.Convert.ToInt32(parts[10]);
		if (parts.Length > 11)
			SnapShotObj.MarkIVShips = System.Convert.ToInt32(parts[11]);
		if (parts.Length > 12)
			SnapShotObj.TotalShipsBuilt = System.Convert.ToInt32(parts[12]);
		if (parts.Length > 13)
			SnapShotObj.TotalShipsKilled = System.Convert.ToInt32(parts[13]);
		if (parts.Length > 14)
			SnapShotObj.TotalShipsLost = System.Convert.ToInt32(parts[14]);
		if (parts.Length > 15)
			SnapShotObj.GameSecond = System.Convert.ToInt32(parts[15]);
		if (parts.Length > 16)
			SnapShotObj.NumberTechnologies = System.Convert.ToInt32(parts[16]);
		if (parts.Length > 17)
			SnapShotObj.Score = System.Convert.ToInt32(parts[17]);
		if (parts.Length > 18)
			SnapShotObj.PlanetsHeld = System.Convert.ToInt32(parts[18]);
		if (parts.Length > 19)
			SnapShotObj.MarkVShips = System.Convert.ToInt32(parts[19]);
		
		if (parts.Length > 20)
			SnapShotObj.AIProgress = System.Convert.ToInt32(parts[20]);
		
		if (parts.Length > 21)
			SnapShotObj.TotalExploredPlanets = System.Convert.ToInt32(parts[21]);
		
		return SnapShotObj;
	}
}
