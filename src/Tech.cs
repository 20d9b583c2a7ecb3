using System;
using System.Collections.Generic;

/// <summary>
/// A research option, one per TechType. Techs named Unlock... unlock the unit types whose
/// Prerequisite they are (DatabaseContent.TechUnitTypes); their names, images and stacking come
/// from that unit. A tech ending in a mark numeral (II to V) needs the tech of the mark before it.
/// Techs named Category... group others for the tech menu. Unlock-hero techs cost hero unlock
/// points (one each); the others cost knowledge, 1000 per mark.
/// </summary>
public class Tech
{
    private static readonly string[] markNumerals = { "", "II", "III", "IV", "V" };

    public readonly TechType Type;
    public readonly bool IsCategory;
    public readonly bool IsShipDesignHackingCategory;
    public readonly bool CostsHeroUnlockPointsInsteadOfKnowledge;
    public readonly TechType Prerequisite = TechType.None;
    public readonly int PurchaseCost;
    public readonly TechGroup Group = TechGroup.Amendment;

    public Tech( TechType Type )
    {
        this.Type = Type;
        string name = Type.ToString();
        this.IsCategory = name.StartsWith( "Category" );
        this.IsShipDesignHackingCategory = Type == TechType.CategoryUnlockShipDesignHackedBonusTypes;
        this.CostsHeroUnlockPointsInsteadOfKnowledge = name.StartsWith( "UnlockHero" );

        int mark = 1;
        foreach ( int candidate in new int[] { 3, 4, 2, 5 } )
        {
            if ( !name.EndsWith( markNumerals[candidate - 1] ) )
                continue;
            mark = candidate;
            TechType previous;
            if ( Enum.TryParse( name.Substring( 0, name.Length - markNumerals[mark - 1].Length ) + markNumerals[mark - 2], out previous ) )
                this.Prerequisite = previous;
            break;
        }
        if ( this.IsCategory || Type == TechType.None )
            this.PurchaseCost = 0;
        else if ( this.CostsHeroUnlockPointsInsteadOfKnowledge )
            this.PurchaseCost = 1;
        else
            this.PurchaseCost = 1000 * mark;
    }

    private ForegroundUnitType UnitType
    {
        get { return DatabaseContent.TechUnitTypes[(int)Type]; }
    }

    public string NameFull
    {
        get { return UnitType != null ? UnitType.Immutable.TypeName : Language.Current.GetValue( "Tech_" + Type ); }
    }

    public string NamePart
    {
        get { return UnitType != null ? UnitType.Immutable.ShortName : NameFull; }
    }

    public string ButtonText
    {
        get { return Language.Current.GetValue( "Tech_" + Type + "_Button" ); }
    }

    public string CategoryDescription
    {
        get { return Language.Current.GetValue( "Tech_" + Type + "_Description" ); }
    }

    public string ImageName
    {
        get { return UnitType != null ? "Unlock" + UnitType.Immutable.BuyText : Type.ToString(); }
    }

    public bool IsStackedOnPriorBuyEntry
    {
        get { return UnitType != null && UnitType.Immutable.IsStackedOnPriorBuyEntry; }
    }

    /// <summary>
    /// The ship design hacking category holds the techs of the bonus ship types; the unit category
    /// (the science labs') holds the other techs that unlock a unit type, but for the hero unlocks.
    /// </summary>
    public List<TechType> SubTypes
    {
        get
        {
            List<TechType> result = new List<TechType>();
            if ( !IsCategory )
                return result;
            for ( int i = 0; i < DatabaseContent.TechShipTypes.Length; i++ )
            {
                ShipType shipType = DatabaseContent.TechShipTypes[i];
                if ( shipType == ShipType.None )
                    continue;
                if ( IsShipDesignHackingCategory ? DatabaseContent.BonusShipTypeDictionary[(int)shipType]
                    : !DatabaseContent.BonusShipTypeDictionary[(int)shipType] && !DatabaseContent.TechPrototypes[i].CostsHeroUnlockPointsInsteadOfKnowledge )
                    result.Add( (TechType)i );
            }
            return result;
        }
    }

    /// <summary>
    /// The sub-techs whose ship type the planet offers as a bonus type.
    /// </summary>
    public List<TechType> GetEffectiveSubTypeListForPlanet( Planet Planet )
    {
        List<TechType> result = new List<TechType>();
        if ( Planet == null )
            return result;
        foreach ( TechType type in SubTypes )
        {
            if ( Planet.AvailableBonusTypes.Contains( DatabaseContent.TechShipTypes[(int)type] ) )
                result.Add( type );
        }
        return result;
    }

    public bool GetHasSubTypesAvailableForPlanet( Planet Planet )
    {
        return GetEffectiveSubTypeListForPlanet( Planet ).Count > 0;
    }
}
