/*
 * Holds one queued build order: the type to build, how many are scheduled and how many are already
 * built, a template index, and optional destination module indices. GetCommaString writes these
 * fields in a fixed comma-separated order, and ReadCommaString parses that same order back into a
 * new item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenmevel.Universal;

/// <summary>
/// Used for queing things to build that have some number requirement, or are routed to specific locations, etc.
/// </summary>
public class BuyQueueItem
{
	public int NumberScheduled
	{
		get { return numberScheduled; }
		// The value is clamped to the range 0 to 50, so 75 is stored as 50 and -3 as 0. The
		// constructor sets this through the property, so loaded values are clamped too.
		set
		{
			if ( value < 0 ) value = 0;
			if ( value > 50 ) value = 50;
			numberScheduled = value;
		}
	}
	private int numberScheduled = 0;
    public int NumberBuilt = 0;
	public ForegroundObject Parent;
	public ForegroundObjectType TypeToBuild = ForegroundObjectType.None;
	public int TemplateIndex = -1;
	public List<int> DestinationModuleIndices = null;

	public BuyQueueItem(ForegroundObject Parent, int NumberScheduled, int NumberBuilt, ForegroundObjectType TypeToBuild, int TemplateIndex, List<int> DestinationModuleIndices)
    {
		this.NumberScheduled = NumberScheduled;
        this.NumberBuilt = NumberBuilt;
        this.TypeToBuild = TypeToBuild;
        this.Parent = Parent;
		this.TemplateIndex = TemplateIndex;
		this.DestinationModuleIndices = DestinationModuleIndices;
    }
	public string GetCommaString()
	{
		ZenmevelCharacterBuffer Buffer = new ZenmevelCharacterBuffer();
		Buffer.Add( (int) TypeToBuild );
		Buffer.Add( ',' ).Add( NumberScheduled );
		Buffer.Add( ',' ).Add( NumberBuilt );
		Buffer.Add( ',' ).Add( TemplateIndex );
		// A null list is written as a count of 0. Reading it back yields an empty list, not null.
		if ( DestinationModuleIndices == null ) Buffer.Add( ',' ).Add( 0 );
		else
		{
			Buffer.Add( ',' ).Add( DestinationModuleIndices.Count );
			for ( int i = 0; i < DestinationModuleIndices.Count; i++ )
				Buffer.Add( ',' ).Add( DestinationModuleIndices[i] );
		}
		return Buffer.ToString();
    }
	/// <summary>
	/// For example, "5,2,0,-1,2,7,9" gives type 5, 2 scheduled, 0 built, template -1 and
	/// destinations [7, 9]. With only three fields, the template index stays -1 and the destination
	/// list stays null.
	/// </summary>
	public static BuyQueueItem ReadCommaString( ForegroundObject Parent, string CommaString )
	{
		// An empty string gives null. Other input with fewer than three fields, or a non-numeric
		// field, makes the parsing calls throw.
		if ( CommaString == "" ) return null;
		string[] Split = CommaString.Split(',');

		ForegroundObjectType TypeToBuild = (ForegroundObjectType) Convert.ToInt32( Split[0] );
		int NumberScheduled = Convert.ToInt32( Split[1] );
		int NumberBuilt = Convert.ToInt32( Split[2] );
		
		int TemplateIndex = -1;
		if ( Split.Length > 3 ) TemplateIndex = Convert.ToInt32( Split[3] );
		List<int> DestinationModuleIndices = null;
		if ( Split.Length > 4 )
		{
			int Count = Convert.ToInt32( Split[4] );
			DestinationModuleIndices = new List<int>();
			for ( int i = 0; i < Count; i++ )
				DestinationModuleIndices.Add( Convert.ToInt32( Split[5 + i] ) );
		}

		return new BuyQueueItem( Parent, NumberScheduled, NumberBuilt, TypeToBuild, TemplateIndex, DestinationModuleIndices );
	}
}
