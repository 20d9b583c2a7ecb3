#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

#endregion

public partial class ForegroundUnitTypeImmutable
{
	/// <summary>
	/// Sets the human per-planet cap from BaseShipCap and then zeroes BaseShipCap, so the energy,
	/// metal, attack and health helpers below, which divide by BaseShipCap, must be called before
	/// this. The cap is BaseShipCap times a FromParts factor, truncated by IntValue. Mark 5 and
	/// above uses the other factor, stops stacking under the prior buy entry and sets the
	/// expansion.
	/// </summary>
	private void Helper_SetMainCombatTurretStuff()
	{
		//the unit cap isn't easy to define since the SO can exist in different places with different things in mind
		if (ShipLevel >= 5)
		{
			IsStackedOnPriorBuyEntry = false;
			AssociatedExpansion = Expansion.Vengeance;
			HumanPerPlanetShipCap = (BaseShipCap * FInt.FromParts(0, 750)).IntValue;
		}
        else
            HumanPerPlanetShipCap = (BaseShipCap * FInt.FromParts(0, 500)).IntValue;
        
        //the standard is equilibrium is that those with a base ship capacity to 0 are not affect by unit cap off
        BaseShipCap = 0;
			
		DescriptionSuffix = Language.Current.GetValue("TurretDescriptionSuffix_PerPlanetCap");
	}

    /// <summary>
    /// Reads the mark from the Roman-numeral suffix of Type's name and parses the name without that
    /// suffix as the description type. "IV" is tested before "V", and "III" before "II", because
    /// the shorter suffix also matches the longer one. Example: a name ending "III" gives ShipLevel
    /// 3 and strips three characters, while a name with no numeral suffix is mark 1 and is parsed
    /// whole.
    /// </summary>
    private void SetShipLevelAndLoadedDescriptionTypeFromTypeString()
    {
        String TypeString = Type.ToString();
        int DescriptionStringLengthSubtraction;

        if (TypeString.EndsWith("IV"))
        {
            ShipLevel = 4;
            DescriptionStringLengthSubtraction = 2;
        }
        else if (TypeString.EndsWith("V"))
        {
            ShipLevel = 5;
            DescriptionStringLengthSubtraction = 1;
        }
        else if (TypeString.EndsWith("III"))
        {
            ShipLevel = 3;
            DescriptionStringLengthSubtraction = 3;
        }
        else if (TypeString.EndsWith("II"))
        {
            ShipLevel = 2;
            DescriptionStringLengthSubtraction = 2;
        }
        else
        {
            ShipLevel = 1;
            DescriptionStringLengthSubtraction = 0;
        }

        // Enum.Parse throws ArgumentException when the stripped name is not a ForegroundObjectType
        // member, so every marked type needs a matching unsuffixed enum entry.
        LoadedDescriptionType =
            (ForegroundObjectType) Enum.Parse(typeof (ForegroundObjectType), TypeString.Substring(0,
                                                                                                  TypeString.Length -
                                                                                                  DescriptionStringLengthSubtraction));
    }
	
	#region help and docs
    /// <summary>
    /// Appends the same pair Amount times, and zero or a negative Amount adds nothing. Each call
    /// adds its own entry, so repeated pairs accumulate.
    /// </summary>
    private void AddAutoCreatesInside(TechType techType, ForegroundObjectType foregroundObjectType, int Amount)
    {
        for (int i = 0; i < Amount; ++i)
            AddAutoCreatesInside(techType, foregroundObjectType);
    }

    private void AddAutoCreatesInside(TechType techType, ForegroundObjectType foregroundObjectType)
    {
        AutoCreatesInside.Add(Pair<TechType, ForegroundObjectType>.Create(techType, foregroundObjectType));
    }

    /// <summary>
    /// This overload writes to a separate list, storing a buy category rather than a specific
    /// object type against the tech type.
    /// </summary>
    private void AddAutoCreatesInside(TechType techType, BuyCategory buyType)
    {
        AutoCreatesOneFromCategoryInside.Add(Pair<TechType, BuyCategory>.Create(techType, buyType));
    }

    /// <summary>
    /// Adds one pair per call, and nothing here checks for an existing entry.
    /// </summary>
    private void AddFoldoutOnCapture(TechType techType, ForegroundObjectType foregroundObjectType)
    {
        FoldsOutIntoOneOfThesePerExtraPlayerOnceCaptured.Add(Pair<TechType, ForegroundObjectType>.Create(techType, foregroundObjectType));
    }
	#endregion
	
	private bool HeroAndFortressModuleHelper_SetMarkLevelAndOtherThingsFromType( ForegroundObjectType MkIHeroVersion, ForegroundObjectType MkIFortressVersion, TechType MkIUnlockTech, TechType MkIIUnlockTech,TechType MkIIIUnlockTech, TechType MkIVUnlockTech,TechType MkVUnlockTech, SpecialModuleType HeroSpecialModuleType,int MarkOfHighestImage)
	{
		string ModuleTypeString = Type.ToString();

		if (ModuleTypeString.EndsWith("IV")) ShipLevel=4;
		else if(ModuleTypeString.EndsWith("V")) ShipLevel= 5;
		else if(ModuleTypeString.EndsWith("III")) ShipLevel= 3;
		else if(ModuleTypeString.EndsWith("II")) ShipLevel= 2;
		else ShipLevel= 1;


		string ModelLocationAdditionSuffix = "";
		if(ModuleTypeString.StartsWith("Hero"))
		{
			LoadedDescriptionType = MkIHeroVersion;

			if (MarkOfHighestImage < ShipLevel )
			{
				//derive it for the highest versions
				String HighestVersionString = LoadedDescriptionType.ToString();
				switch( MarkOfHighestImage )
				{
					case 2: HighestVersionString += "II"; break;
					case 3: HighestVersionString += "III"; break;
					case 4: HighestVersionString += "IV"; break;
				}

				ModelLocationAdditionSuffix = HighestVersionString.Substring( "Hero".Length, HighestVersionString.Length - "Hero".Length); 
			}
			else
				ModelLocationAdditionSuffix = ModuleTypeString.Substring("Hero".Length, ModuleTypeString.Length - "Hero".Length);

            this.SpecialModuleType = HeroSpecialModuleType;
			
			// Hero modules get token costs of 1 and no energy use, unlike the fortress modules
			// below, whose costs scale with the mark.
			BaseMetalCost = 1;
			BaseOtherMetalCost = 1;
			BaseEnergyUse = 0;
		}
		else if( ModuleTypeString.StartsWith("Fortress"))
		{
            // Only HeroSmall and HeroLarge set an override strength; other special module types
            // leave OverrideRelativeStrengthInCaps untouched.
            switch (HeroSpecialModuleType)
            {
                case SpecialModuleType.HeroSmall:
                    this.OverrideRelativeStrengthInCaps = FInt.FromParts(0, 364);
                    break;
                case SpecialModuleType.HeroLarge:
                    this.OverrideRelativeStrengthInCaps = FInt.FromParts(1, 0);
                    break;
            }

			LoadedDescriptionType = MkIFortressVersion;
			// Same borrowing of the highest available model as the hero branch, with "Fortress"
			// stripped instead.
			if (MarkOfHighestImage < ShipLevel )
			{
				//derive it for the highest versions
				String HighestVersionString = LoadedDescriptionType.ToString();
				switch( MarkOfHighestImage )
				{
					case 2: HighestVersionString += "II"; break;
					case 3: HighestVersionString += "III"; break;
					case 4: HighestVersionString += "IV"; break;
				}

				ModelLocationAdditionSuffix = HighestVersionString.Substring( "Fortress".Length, HighestVersionString.Length - "Fortress".Length); 
			}
			else
				ModelLocationAdditionSuffix = ModuleTypeString.Substring("Fortress".Length, ModuleTypeString.Length - "Fortress".Length);

			// Costs scale linearly with the mark, so a HeroSmall Mk III fortress module costs
			// 15000 of each metal. Any special module type other than HeroSmall takes the
			// 10000-per-mark costs and 1600 energy.
			if (HeroSpecialModuleType == SpecialModuleType.HeroSmall)
			{
				BaseMetalCost = 5000 * ShipLevel;
				BaseOtherMetalCost = 5000 * ShipLevel;
				BaseEnergyUse = 800;
			}
			else
			{
				BaseMetalCost = 10000 * ShipLevel;
				BaseOtherMetalCost = 10000 * ShipLevel;
				BaseEnergyUse = 1600;
			}
			
			// Fortress prerequisites count as met when any human player has the tech.
			TechPrereqSatisfiedByAnyHumanPlayerHavingIt = true;
		}
		// The test is on the MkIHeroVersion argument, not on the prefix, so it also applies to
		// fortress calls that pass HeroFlakModule. Marks 3 to 5 share the third flak folder.
		if( MkIHeroVersion == ForegroundObjectType.HeroFlakModule )
		{
			switch(ShipLevel)
			{
				case 1: ModelLocationAdditionSuffix = "FlakTurret"; break;
				case 2: ModelLocationAdditionSuffix = "FlakTurretII"; break;
				case 3: case 4: case 5:  ModelLocationAdditionSuffix = "FlakTurretIII"; break;
			}
		}

		// The model suffix doubles as the buy text and as the folder name under "Ships/".
		BuyText = ModelLocationAdditionSuffix;

		LoadStaticImagesIfNotLoadedAndInitialize("Ships/" + ModelLocationAdditionSuffix + "/",
		                                         "GalaxyView/" + "Module",
		                                         64,
		                                         false,
		                                         32, false,
		                                         Mat.Zero, true, false);
		
		switch(ShipLevel)
		{
			case 1:
				DoNotShowUnlessUnlocked = true;
				Prerequisite = MkIUnlockTech;
				break;
			case 2:
				DoNotShowUnlessUnlocked =  (LoadedDescriptionType == MkIFortressVersion);
				Prerequisite = MkIIUnlockTech;
				break;
			case 3:
				DoNotShowUnlessUnlocked =  (LoadedDescriptionType == MkIFortressVersion);
				Prerequisite = MkIIIUnlockTech;
				break;
			case 4:
				DoNotShowUnlessUnlocked =  (LoadedDescriptionType == MkIFortressVersion);
				Prerequisite = MkIVUnlockTech;
				break;
			case 5:
				DoNotShowUnlessUnlocked =  (LoadedDescriptionType == MkIFortressVersion);
				Prerequisite = MkVUnlockTech;
				break;
		}
		
		IsStackedOnPriorBuyEntry = ShipLevel > 1;
		
		ShipType = ShipType.ShipModule;
		
		ModuleTechLevel = ShipLevel;
		LoneUnitRadius = 20;
		
		BaseMaxHealth = 1000;
		
		return (LoadedDescriptionType == MkIHeroVersion);
	}

    /// <summary>
    /// Energy per ship is the cap total divided by BaseShipCap using integer division, then snapped
    /// within 5% to a rounder number.
    /// </summary>
    private void SetEnergyCostFromCapCosts(int CapEnergy)
    {
        BaseEnergyUse = CapEnergy / BaseShipCap;

        BaseEnergyUse = RoundNumberToRoundestNumberWithinXPercent(BaseEnergyUse, 5, 1);
    }

    private void SetMetalCostFromMkICapCosts(int CapMetal, int CapOtherMetal)
    {
        SetMetalCostFromMkICapCosts(CapMetal, CapOtherMetal, ShipLevel);
    }

    private void SetMetalCostFromMkICapCosts(int CapMetal, int CapOtherMetal, int ActAsIfMarkIsThis)
    {
        int MetalPerShip = CapMetal / BaseShipCap;
        int OtherMetalPerShip = CapOtherMetal / BaseShipCap;

        SetMetalCost(MetalPerShip, OtherMetalPerShip, ActAsIfMarkIsThis);

        BaseMetalCost = RoundNumberToRoundestNumberWithinXPercent(BaseMetalCost, 5, 1);
        BaseOtherMetalCost = RoundNumberToRoundestNumberWithinXPercent(BaseOtherMetalCost, 5, 1);
    }

    private void SetBaseAttackPowerByMkICapDPS(int CapDPS)
    {
        SetBaseAttackPowerByMkICapDPS(CapDPS, BaseShipCap);
    }
    
	/// <summary>
	/// Turns a cap-wide DPS figure into per-shot attack power. It takes DPS per ship times the
	/// mark, divides by MinimumAttackMultiplier when that is nonzero and by the shots per salvo,
	/// then multiplies by the seconds between salvos. Example: CapDPS 12000, cap 10, mark 2, 4
	/// shots per salvo and a 3 second recharge give 2400 DPS and 2400 / 4 * 3 = 1800.
	/// </summary>
	private void SetBaseAttackPowerByMkICapDPS(int CapDPS, int ActAsIfCapIsThis)
    {
        // Results are rounded to multiples of 100 unless DoNotDoDivideBy100Rescale is set, in
        // which case any whole number is allowed. DPS is computed in FInt, so unlike the cost
        // helpers the per-ship share keeps its fraction before scaling.
        int RoundingMultiple = 100;
        if (DoNotDoDivideBy100Rescale)
            RoundingMultiple = 1;

        //how fire shots per second relate to DPS is only approximated: the cap DPS is spread over the cap count and scaled by the mark
        FInt DPS = (FInt)CapDPS / (FInt)ActAsIfCapIsThis 
            * (FInt)ShipLevel;
        
        if (MinimumAttackMultiplier != 0)
            DPS = DPS / MinimumAttackMultiplier;
        
        FInt NumberShotsPerSalvo = BalancingOnly_GetNumberOfShotsPerSalvo();
        
        FInt WeaponRechargeTime = (FInt)BaseAttackRechargeSeconds;
        // A zero recharge is treated as 1, so attack power is not multiplied down to zero.
        if (WeaponRechargeTime == Mat.Zero)
            //it takes at least on cycle to fire, since there are not immediate firing cycles
            WeaponRechargeTime = Mat.One;
        
        // For per-frame beams the salvo period is the recharge plus the beam duration.
        if (BeamWeaponUsesPerFrameLogic) WeaponRechargeTime += BeamWeaponDurationInSeconds;
        
        FInt AttackPower = DPS
            / NumberShotsPerSalvo
                * WeaponRechargeTime;
        BaseAttackPower = AttackPower.IntValue;

        // Rounds within 1% toward the rounding multiple; the fallback then snaps to the nearest
        // multiple.
        BaseAttackPower = RoundNumberToRoundestNumberWithinXPercent(BaseAttackPower, 1, RoundingMultiple);

    }

    /// <summary>
    /// Estimates how many hits one salvo lands, as a hit multiplier times a shot width. An explicit
    /// MaximumTargetsHit wins. Otherwise splash adds its count on top of the direct hit, divided by
    /// 2 to the SplitCount when the shot splits. For ExplosionsEqualsDeath shots the multiplier is
    /// the secondary-shot count plus one, or 200 when that count is not positive.
    /// </summary>
    private FInt BalancingOnly_GetNumberOfShotsPerSalvo()
    {
        //we are going to make the approximation that a shot salvo always hits the maximum number of units possible
        int shot1Area;
        int shotNSplash;
        ForegroundObjectType nextShotType;
        int SplitCount;
        GetShotTypeData(ShotType, out shot1Area, out shotNSplash, out nextShotType,out SplitCount);

        FInt FinalMultiplier = Mat.One;
        //One splash damage is set at range+1.... so splash damage is what expands the area the shot hits
        if( MaximumTargetsHit != 0 )
            FinalMultiplier = (FInt) MaximumTargetsHit;
        else if (shotNSplash > 0)
        {
            // Example: splash 6 with SplitCount 1 gives 1 + 6/2 = 4, and with SplitCount 2 it
            // gives 1 + 6/4 = 2.5.
            if (SplitCount > 0)
            {
                //take away base case
                int SplitDivisor = 1 << SplitCount;
                FInt PerSegmentIncrease = (FInt)shotNSplash / (FInt)SplitDivisor;
                FinalMultiplier = Mat.One + PerSegmentIncrease;
            }
            else
            {
                FinalMultiplier = Mat.One + (FInt)shotNSplash; //take away base case of non-zero
            }
        }
        //non-explosive... we aren't done, but the non-explosive ones have a subshot looking mechanism where a shot spawns other shots
        else if (ExplosionsEqualsDeath)
        {
            //pirate ships don't have source data for this ratio... Eridani Raider's shot 1 on their first original source shot is the 0. We ount for the whole super squadron of the first fighter and add 1 for the source turret
            if (GetEffectiveNumberOfSecondaryShots(Mat.Zero, 0) > 0)
                FinalMultiplier = Mat.One + (FInt)GetEffectiveNumberOfSecondaryShots(Mat.Zero, 0);
            else
                FinalMultiplier = (FInt)200;
        }

        // For shots that are not ExplosionsEqualsDeath, width counts the shot plus its secondary
        // shots; otherwise a beam width other than 1 replaces it. Example: 3 secondary shots give
        // width 4, and with a multiplier of 4 the salvo counts as 16 hits.
        int ShotWidth = 1;
        if( ! ExplosionsEqualsDeath && GetEffectiveNumberOfSecondaryShots(Mat.Zero,0) != 0)
        {
            ShotWidth += GetEffectiveNumberOfSecondaryShots(Mat.Zero,0);
        }
        else if( BeamWeaponWidthInBeams  != 1)
            ShotWidth = BeamWeaponWidthInBeams;
        
        return FinalMultiplier * (FInt)ShotWidth; 
    }

    /// <summary>
    /// Integer division happens before multiplying by the mark, so the per-ship remainder is lost
    /// and then scaled. Example: cap health 1000 over a cap of 3 is 333, and times mark 3 is 999
    /// before the 1%, multiple-of-100 rounding. The method also flags that health came from this
    /// cap computation.
    /// </summary>
    private void SetBaseHealthByMkICapHealth(int CapHealth)
    {
        BaseMaxHealth = CapHealth / BaseShipCap * ShipLevel;
			
        BaseMaxHealth = RoundNumberToRoundestNumberWithinXPercent(BaseMaxHealth,1,100);
			
        UsingCapHealthBalanceComputation = true;
    }

    //Balancing designe notes:
    //From the 4 balance methods that use this method, the threshold for closeness used decreases as numbers increase because clarity on what the number means increases, meaning the effect of in and out system
    private static int RoundNumberToRoundestNumberWithinXPercent(int NumberToRound, int PercentChangeAllowed,
                                                                 int RequireMultipleOf)
    {
        // Tries each entry of RoundingNumbersToTry in order and rounds the number down to the
        // first candidate whose remainder fits within PercentChangeAllowed percent of the number.
        // Candidates smaller than RequireMultipleOf are skipped. Example: 2060 at 5% has threshold
        // 103, so a candidate of 100 leaves remainder 60 and gives 2000. Numbers small enough that
        // the threshold is 0 only match candidates that divide them exactly.
        int RoundedNumber = NumberToRound;
        
        //how close are the numbers allowed to be: specced in percent
        int CloseNessBufferThreshold = ((FInt)RoundedNumber / (FInt)100 * (FInt)PercentChangeAllowed).IntValue;
        
        foreach (int RoundingNumber in RoundingNumbersToTry)
        {
            if (RoundingNumber < RequireMultipleOf) continue;
            
            
            int Remainder = RoundedNumber % RoundingNumber;
            //ex: 87 yields 70(remainder = 17) and 90 (remainder 3) as benchmarks, and 87 is 17 away from the nearest bench mark, and if it's within a given percent of this number (which actually depends on the magnitude of the number so that a general change of 5% on lower numbers is not jarring), then just use the nearest number
            if (CloseNessBufferThreshold >= Remainder)
            {
                RoundedNumber -= Remainder;
                return RoundedNumber;
            }
        }

        //last ditch default to ensure neatness after other computation ehenever "RequireMultipleOf" is specified
        if (RequireMultipleOf > 1)
        {
            // When no candidate fits and a multiple above 1 is required, the number goes to the
            // nearest multiple, with ties going down. Example with 100: 1234 is 34 above and 66
            // below the next multiple, so it becomes 1200; 1270 becomes 1300, and 1250 becomes
            // 1200. SubtractFromHighEnd ends up as the distance up to the next multiple.
            int RemainderAtHighEnd = RoundedNumber % RequireMultipleOf;
            int SubtractFromHighEnd = RoundedNumber/RequireMultipleOf+1;
            SubtractFromHighEnd *= RequireMultipleOf;
            SubtractFromHighEnd = SubtractFromHighEnd - RoundedNumber;

            if (RemainderAtHighEnd <= SubtractFromHighEnd)
            {
                // A positive number that rounds down to 0, such as 40 with a multiple of 100,
                // returns 1 instead.
                bool bIsPositive = RoundedNumber > 0;
                RoundedNumber -= RemainderAtHighEnd;

                //remember to keep this number from going negative
                if (RoundedNumber < 1 && bIsPositive)
                    return 1;
                else
                    return RoundedNumber;
            }
            else
                return (RoundedNumber + SubtractFromHighEnd);
        }
        
        // With RequireMultipleOf of 1 or less and no matching candidate, the number comes back
        // unchanged.
        return RoundedNumber;
    }

    /// <summary>
    /// Builds every AI loadout for a hero or modular fortress ship from two pools of module types
    /// filtered to DesiredModuleLevel, and registers all of them under difficulty key Mat.One. The
    /// pools are copied into new lists, so the removals leave the caller's arrays unchanged.
    /// </summary>
    private void DefineAITemplatesForHeroOrModFortUnit(ForegroundObjectType[] Level1HardpointOptionsArray,ForegroundObjectType[] Level2HardpointOptionsArray, int DesiredModuleLevel)
	{
		List<ForegroundObjectType> Level1HardpointOptions = new List<ForegroundObjectType>(Level1HardpointOptionsArray);
		List<ForegroundObjectType> Level2HardpointOptions = new List<ForegroundObjectType>(Level2HardpointOptionsArray);

		//get rid of shield options (we'll add a shield as the first option) and modules not sytisfyign the desired level's requirement
		for (int i = 0; i < Level1HardpointOptions.Count; ++i)
		{
			// Each removal steps i back, so the element shifted into slot i is tested too. Level 1
			// keeps shield options, while level 2 also drops any name containing "ShieldModule"
			// because a shield is inserted separately below.
			if ( GetMarkFromHeroOrModFortModuleTypeString( Level1HardpointOptions[i].ToString()  ) != DesiredModuleLevel )
			{
				Level1HardpointOptions.RemoveAt(i);
				i--;
			}
		}

		for (int i = 0; i < Level2HardpointOptions.Count; ++i)
		{
			if (Level2HardpointOptions[i].ToString().Contains("ShieldModule") || GetMarkFromHeroOrModFortModuleTypeString( Level2HardpointOptions[i].ToString()  ) != DesiredModuleLevel )
			{
				Level2HardpointOptions.RemoveAt(i);
				i--;
			}
		}

        int Level1HardpointCount = 0;
		int Level2HardpointCount = 0;
		ForegroundObjectType TypeOfFirstHardpoint = ForegroundObjectType.None;
        // Hardpoints whose first allowed type matches the first hardpoint's first allowed type
        // count as level 1, and the rest count as level 2. AllowedObjectTypes[0] throws if a
        // hardpoint lists no types; with no hardpoints both counts stay 0.
        for (int i = 0; i < ShipAttachmentPoints.Length; ++i)
		{
			ShipAttachmentPoint ThisAttachmentPoint = ShipAttachmentPoints[i];

			//first for loop, initialize TypeOfFirstHardpoint
			if (TypeOfFirstHardpoint == ForegroundObjectType.None)
				TypeOfFirstHardpoint = ThisAttachmentPoint.AllowedObjectTypes[0];

			if (ThisAttachmentPoint.AllowedObjectTypes[0] == TypeOfFirstHardpoint)
				Level1HardpointCount++;
			else
				Level2HardpointCount++;
		}

		// Each ordered pair of level-1 options, including an option paired with itself, gives one
		// alternating layout, so n options yield n × n layouts.
		List<List<ForegroundObjectType>> Level1HardpointConfigurations = new List<List<ForegroundObjectType>>();
		//make a template
		for (int i = 0; i < Level1HardpointOptions.Count; ++i)
		{
			ForegroundObjectType ObjectType0 = Level1HardpointOptions[i];

			for (int j = 0; j < Level1HardpointOptions.Count; ++j)
			{
				ForegroundObjectType ObjectType1 = Level1HardpointOptions[j];
				List<ForegroundObjectType> TemplateConfiguration = new List<ForegroundObjectType>();

				for (int k = 0; k < Level1HardpointCount; ++k)
				{
					//an incredibly hack way to add items by turns (0,1,0,1,0,1,...)
					switch ( k % 2) //0,1,0,1,0
					{
						case 0: TemplateConfiguration.Add(ObjectType0); break;
						case 1: TemplateConfiguration.Add(ObjectType1); break;
					}
				}

				Level1HardpointConfigurations.Add( TemplateConfiguration );
			}
		}

		// Neinzul types get no shield, and fortress types use FortressShieldModuleIII. Heroes use
		// the shield one mark above their own, and mark 5 heroes get none.
		ForegroundObjectType ShieldPlacementToUse = ForegroundObjectType.None;
		if (!Type.ToString().Contains("Neinzul"))
		{
			if (Type.ToString().Contains("Fortress"))
				ShieldPlacementToUse = ForegroundObjectType.FortressShieldModuleIII;
			else
			{	
				switch (ShipLevel) 
				{
					case 1: ShieldPlacementToUse = ForegroundObjectType.HeroShieldModuleII; break;
					case 2: ShieldPlacementToUse = ForegroundObjectType.HeroShieldModuleIII; break;
					case 3: ShieldPlacementToUse = ForegroundObjectType.HeroShieldModuleIV; break;
					case 4: ShieldPlacementToUse = ForegroundObjectType.HeroShieldModuleV; break;
				}
			}
		}

			
		//make a template
		List<List<ForegroundObjectType>> Level2HardpointConfigurations = new List<List<ForegroundObjectType>>();
		// With a shield, a layout that fills every level-2 hardpoint with it comes first.
		if (ShieldPlacementToUse != ForegroundObjectType.None)
		{
			List<ForegroundObjectType> ShieldInAllHardpoints = new List<ForegroundObjectType>();
			for (int j = 0; j < Level2HardpointCount; ++j)
				ShieldInAllHardpoints.Add(ShieldPlacementToUse);

			Level2HardpointConfigurations.Add(ShieldInAllHardpoints);
		}

		// Each option first gives a layout alternating shield and option, or all option when there
		// is no shield. It then pairs with every option in a repeating shield, first, second
		// pattern, so every third slot holds the shield. With m options and a shield this gives 1
		// + m + m × m layouts.
		for (int i = 0; i < Level2HardpointOptions.Count; ++i)
		{
			//unless it's neinzul, we also want to put in 1-module-in-all hardpoints chains using the shield as the filler
			ForegroundObjectType ObjectType0 = Level2HardpointOptions[i];
			List<ForegroundObjectType> TemplateConfigurationPure = new List<ForegroundObjectType>();
			for (int j = 0; j < Level2HardpointCount; ++j)
			{
					//an incredibly hack way to add items by turns (0,1,0,1,0,1,...)
				switch ( j % 2) //0,1,0,1,0
				{
					case 0:
						if (ShieldPlacementToUse != ForegroundObjectType.None)
							TemplateConfigurationPure.Add(ShieldPlacementToUse);
						else 
							TemplateConfigurationPure.Add(ObjectType0); 
						break;
					case 1: TemplateConfigurationPure.Add(ObjectType0); break;
				}
			}
			Level2HardpointConfigurations.Add( TemplateConfigurationPure );

			//now do the combos with 2, the first needs to be iterated on as well
			for (int j = 0; j < Level2HardpointOptions.Count; ++j)
			{
				ForegroundObjectType ObjectType1 = Level2HardpointOptions[j];
				List<ForegroundObjectType> TemplateConfiguration = new List<ForegroundObjectType>();
				for (int k = 0; k < Level2HardpointCount; ++k)
				{
					//if we can appease the shield, we will, the rule is 1 in 3 must be the shield
					switch ( k % 3) //0,1,2,0,1
					{
						case 0: 
							if (ShieldPlacementToUse != ForegroundObjectType.None)
								TemplateConfiguration.Add(ShieldPlacementToUse); 
							else
								TemplateConfiguration.Add(ObjectType0); 
							break;
						case 1: TemplateConfiguration.Add(ObjectType0); break;

						case 2: TemplateConfiguration.Add(ObjectType1); break;
					}
				}

				Level2HardpointConfigurations.Add( TemplateConfiguration );
			}
		}

		// Every level-1 layout is combined with every level-2 layout. Example: 2 level-1 options
		// and 2 level-2 options with a shield give 4 × 7 = 28 templates, while no level-1 options
		// leaves the array empty.
		int TotalCount = (Level1HardpointConfigurations.Count * Level2HardpointConfigurations.Count );
		ModularShipTemplates = new ModularShipTemplate[TotalCount];
		int StructuredArrayIndex = 0;
		for (int i = 0; i < Level1HardpointConfigurations.Count; ++i)
		{
			List<ForegroundObjectType> TemplateConfiguration0 = Level1HardpointConfigurations[i];
			for (int j = 0; j < Level2HardpointConfigurations.Count; ++j)
			{
				List<ForegroundObjectType> TemplateConfiguration1 = Level2HardpointConfigurations[j];
				// Level-1 entries fill the first slots and level-2 entries follow them.
				ForegroundObjectType[] FinalTemplateArray = new ForegroundObjectType[Level1HardpointCount + Level2HardpointCount];
                for (int k = 0; k < Level1HardpointCount; ++k)
					FinalTemplateArray[k] = TemplateConfiguration0[k];
				
				for (int k = 0; k < Level2HardpointCount; ++k)
					FinalTemplateArray[Level1HardpointCount + k] = TemplateConfiguration1[k];
				
				ModularShipTemplates[StructuredArrayIndex] = new ModularShipTemplate(Type, FinalTemplateArray);
				StructuredArrayIndex++;

			}
		}
		
		// Only difficulty Mat.One is mapped, to every template index in order.
		DifficultyLevelToDefaultConfigurationListMappings = new Dictionary<FInt, int[]>();
		DifficultyLevelToDefaultConfigurationListMappings[Mat.One] = new int[ModularShipTemplates.Length];
		for (int i = 0; i < ModularShipTemplates.Length; ++i)
			DifficultyLevelToDefaultConfigurationListMappings[Mat.One][i] = i;
	}

	/// <summary>
	/// A name with no numeral suffix counts as mark 1.
	/// </summary>
	private static int GetMarkFromHeroOrModFortModuleTypeString( string TypeString)
	{
		//have to do all the bracket-tests before ends with "I" test because of of IV, III, and II
		if (TypeString.EndsWith("IV"))
			return 4;
		else if (TypeString.EndsWith("V"))
			return 5;
		else if (TypeString.EndsWith("III"))
			return 3;
		else if (TypeString.EndsWith("II"))
			return 2;
		else
			return 1;
	}


    /// <summary>
    /// Scales base health by a per-faction FromParts factor and truncates to a multiple of 10000,
    /// so 123456 becomes 120000 and any adjusted value below 10000 becomes 0. DarkSpire and
    /// unlisted factions keep the base amount but still go through the truncation.
    /// </summary>
    private int AdjustHealthForSplinterFaction(int BaseAmount)
    {
        int ComputedAmount;

        switch (SplinterFactionType)
        {
            case SplinterFactionType.HumanMiner:
                ComputedAmount = ((FInt)BaseAmount * FInt.FromParts(1, 200)).IntValue;
                break;

            case SplinterFactionType.HumanResistance:
                ComputedAmount = ((FInt)BaseAmount * FInt.FromParts(0, 950)).IntValue;
                break;

            case SplinterFactionType.HumanMarauder:
                ComputedAmount = ((FInt)BaseAmount * FInt.FromParts(0, 900)).IntValue;
                break;

            case SplinterFactionType.ZenithRefugee:
                ComputedAmount = ((FInt)BaseAmount * FInt.FromParts(1, 150)).IntValue;
                break;

            case SplinterFactionType.ZenithArchitect:
                ComputedAmount = ((FInt)BaseAmount * FInt.FromParts(1, 100)).IntValue;
                break;

            case SplinterFactionType.NeinzulAstrid:
                ComputedAmount = ((FInt)BaseAmount * FInt.FromParts(0, 800)).IntValue;
                break;

            case SplinterFactionType.NeinzulMourner:
                ComputedAmount = ((FInt)BaseAmount * FInt.FromParts(0, 850)).IntValue;
                break;

            case SplinterFactionType.DarkSpire:
                ComputedAmount = BaseAmount;
                break;

            case SplinterFactionType.GraySpire:
                ComputedAmount = ((FInt)BaseAmount * FInt.FromParts(1, 50)).IntValue;
                break;

            default:
                ComputedAmount = BaseAmount;
                break;
        }

        int remainder = ComputedAmount % 10000;
        ComputedAmount -= remainder;

        return ComputedAmount;
    }

    /// <summary>
    /// The truncation step comes from BaseAmount, not the adjusted value: 10 below 10000, 100 from
    /// 10000, 1000 from 100000 and 10000 from 1000000. Example: base 9000 adjusted to 12345 keeps
    /// step 10 and gives 12340.
    /// </summary>
    private int AdjustDamageForSplinterFaction(int BaseAmount)
    {
        int ComputedAmount;

        switch (SplinterFactionType)
        {
            case SplinterFactionType.HumanMiner:
                ComputedAmount = ((FInt)BaseAmount * FInt.FromParts(0, 900)).IntValue;
                break;

            case SplinterFactionType.HumanResistance:
                ComputedAmount = ((FInt)BaseAmount * FInt.FromParts(1, 150)).IntValue;
                break;

            case SplinterFactionType.HumanMarauder:
                ComputedAmount = ((FInt)BaseAmount * FInt.FromParts(1, 200)).IntValue;
                break;

            case SplinterFactionType.ZenithRefugee:
                ComputedAmount = ((FInt)BaseAmount * FInt.FromParts(0, 950)).IntValue;
                break;

            case SplinterFactionType.ZenithArchitect:
                ComputedAmount = ((FInt)BaseAmount * FInt.FromParts(0, 975)).IntValue;
                break;

            case SplinterFactionType.NeinzulAstrid:
                ComputedAmount = ((FInt)BaseAmount * FInt.FromParts(1, 400)).IntValue;
                break;

            case SplinterFactionType.NeinzulMourner:
                ComputedAmount = ((FInt)BaseAmount * FInt.FromParts(1, 300)).IntValue;
                break;

            case SplinterFactionType.DarkSpire:
                ComputedAmount = BaseAmount;
                break;

            case SplinterFactionType.GraySpire:
                ComputedAmount = ((FInt)BaseAmount * FInt.FromParts(0, 975)).IntValue;
                break;

            default:
                ComputedAmount = BaseAmount;
                break;
        }
		
		int LowestRoundNumber = 10;
		if (BaseAmount >= 10000) LowestRoundNumber = 100;
		if (BaseAmount >= 100000) LowestRoundNumber = 1000;
		if (BaseAmount >= 1000000) LowestRoundNumber = 10000;
		
        int remainder = ComputedAmount % LowestRoundNumber;
        ComputedAmount -= remainder;

        return ComputedAmount;
    }

    /// <summary>
    /// The 3000 offset is added before scaling and removed after, so the factor also applies to it
    /// and the truncation works on the offset value. Example with no factor: 1700 becomes 4700,
    /// truncates to 4500 and returns 1500. Because 3000 is a multiple of 500, the result always
    /// lands on a multiple of 500.
    /// </summary>
    private int AdjustRangeForSplinterFaction(int BaseAmount)
    {
        int ComputedAmount = BaseAmount + 3000;

        switch (SplinterFactionType)
        {
            case SplinterFactionType.HumanMiner:
                break;

            case SplinterFactionType.HumanResistance:
                ComputedAmount = ((FInt)ComputedAmount * FInt.FromParts(1, 50)).IntValue;
                break;

            case SplinterFactionType.HumanMarauder:
                break;

            case SplinterFactionType.ZenithRefugee:
                break;

            case SplinterFactionType.ZenithArchitect:
                break;

            case SplinterFactionType.NeinzulAstrid:
                ComputedAmount = ((FInt)ComputedAmount * FInt.FromParts(0, 900)).IntValue;
                break;

            case SplinterFactionType.NeinzulMourner:
                ComputedAmount = ((FInt)ComputedAmount * FInt.FromParts(0, 950)).IntValue;
                break;

            case SplinterFactionType.DarkSpire:
                ComputedAmount = ((FInt)ComputedAmount * FInt.FromParts(1, 100)).IntValue;
                break;

            case SplinterFactionType.GraySpire:
                ComputedAmount = ((FInt)ComputedAmount * FInt.FromParts(1, 150)).IntValue;
                break;
        }
        int remainder = ComputedAmount % 500;
        ComputedAmount -= remainder;

        return ComputedAmount - 3000;
    }

    /// <summary>
    /// Zero returns 0 at once. Otherwise a per-faction factor is applied with no rounding beyond
    /// IntValue, and factions without a case return BaseAmount.
    /// </summary>
    private int AdjustSpeedForSplinterFaction(int BaseAmount)
    {
        if (BaseAmount == 0) return 0;

        switch (SplinterFactionType)
        {
            case SplinterFactionType.HumanMiner:
                return BaseAmount;

            case SplinterFactionType.HumanResistance:
                return ((FInt)BaseAmount * FInt.FromParts(1, 50)).IntValue;

            case SplinterFactionType.HumanMarauder:
                return BaseAmount;

            case SplinterFactionType.ZenithRefugee:
                return BaseAmount;

            case SplinterFactionType.ZenithArchitect:
                return BaseAmount;

            case SplinterFactionType.NeinzulAstrid:
                return ((FInt)BaseAmount * FInt.FromParts(1, 100)).IntValue;

            case SplinterFactionType.NeinzulMourner:
                return ((FInt)BaseAmount * FInt.FromParts(1, 50)).IntValue;

            case SplinterFactionType.DarkSpire:
                return ((FInt)BaseAmount * FInt.FromParts(0, 900)).IntValue;

            case SplinterFactionType.GraySpire:
                return ((FInt)BaseAmount * FInt.FromParts(0, 850)).IntValue;
        }

        return BaseAmount;
    }

    /// <summary>
    /// Faction flags are tested in the order Zenith, Neinzul, Spire, and the first set flag wins;
    /// the human categories are the fallback when none of those is set. Within a faction, marks up
    /// to 1 map to frigate modules, 2 to destroyer, 3 to cruiser and anything higher to battleship.
    /// </summary>
    private static BuyCategory GetModuleBuyCategoryForHeroShipType(int ShipMark,bool IncludeHumanStuff,bool IncludeZenithStuff,bool IncludeNeinzulStuff,bool IncludeSpireStuff)
    {
        if( IncludeZenithStuff )
        {
            if (ShipMark <= 1)
                return BuyCategory.HeroZenithFrigateModules;
            else if (ShipMark <= 2)
                return BuyCategory.HeroZenithDestroyerModules;
            else if (ShipMark <= 3)
                return BuyCategory.HeroZenithCruiserModules;
            else
                return BuyCategory.HeroZenithBattleshipModules;
        }
        else if (IncludeNeinzulStuff)
        {
            if (ShipMark <= 1)
                return BuyCategory.HeroNeinzulFrigateModules;
            else if (ShipMark <= 2)
                return BuyCategory.HeroNeinzulDestroyerModules;
            else if (ShipMark <= 3)
                return BuyCategory.HeroNeinzulCruiserModules;
            else
                return BuyCategory.HeroNeinzulBattleshipModules;
        }
        else if (IncludeSpireStuff)
        {
            if (ShipMark <= 1)
                return BuyCategory.HeroSpireFrigateModules;
            else if (ShipMark <= 2)
                return BuyCategory.HeroSpireDestroyerModules;
            else if (ShipMark <= 3)
                return BuyCategory.HeroSpireCruiserModules;
            else
                return BuyCategory.HeroSpireBattleshipModules;
        }
        else
        {
            if (ShipMark <= 1)
                return BuyCategory.HeroHumanFrigateModules;
            else if (ShipMark <= 2)
                return BuyCategory.HeroHumanDestroyerModules;
            else if (ShipMark <= 3)
                return BuyCategory.HeroHumanCruiserModules;
            else
                return BuyCategory.HeroHumanBattleshipModules;
        }
    }

    /// <summary>
    /// Uses the same flag priority as the module category lookup, and the result depends only on
    /// those flags.
    /// </summary>
    private static BuyCategory GetAbilityBuyCategoryForHeroShipType(int ShipMark, bool IncludeHumanStuff,
                                                                     bool IncludeZenithStuff, bool IncludeNeinzulStuff,
                                                                     bool IncludeSpireStuff)
    {
        if (IncludeZenithStuff)
        {
            return BuyCategory.HeroZenithAbilities;
        }
        else if (IncludeNeinzulStuff)
        {
            return BuyCategory.HeroNeinzulAbilities;
        }
        else if (IncludeSpireStuff)
        {
            return BuyCategory.HeroSpireAbilities;
        }
        else
        {
            return BuyCategory.HeroHumanAbilities;
        }
    }
}
