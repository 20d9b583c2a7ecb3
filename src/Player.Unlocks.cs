using System;
using System.Collections.Generic;

public partial class Player
{
    public bool UnlockBonusShipType(ShipType ShipType, bool UnlockTechIIForFree)
    {
        // The method returns false when nothing changed, so callers can skip the unlock dialog.
        if (UnlockedBonusShipTypes.Contains(ShipType))
        {
            return false;
        }
        // to support unlocking corrupted ships
        else if (CorruptedBonusShipTypes.Contains(ShipType))
        {
            return false;
        }
        else if (DatabaseContent.IsTriangleOrBonusShipTypeDisabled(ShipType, false, false))
        {
            return false;
        }
        else
        {
            // A redraw is only requested when this player is the one whose UI this process shows.
            if (Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor) == Number)
            {
                Game.Instance.SelectedChangedNonSim = true;
                Game.IsThereAnyReasonToDrawAFrameRightNow = true;
            }
            // This check is always true here because an earlier branch returned on a duplicate.
            if (!UnlockedBonusShipTypes.Contains(ShipType))
            {
                UnlockedBonusShipTypes.Add(ShipType);
            }
            // The derived unlocked list is rebuilt after the set changes, so lookups see the new
            // type.
            DatabaseContent.ResetUnlockedShipTypes();
            // unlock their tech II for free, as appropriate (such as for deep space incursions, or in case we're the AI and would otherwise be
            // unable to use the ship normally, like we'd want)
            if (UnlockTechIIForFree)
            {
                TechType TechToUnlock = TechType.None;
                foreach (ForegroundUnitType UnitType in UnitTypes)
                {
                    if (UnitType != null)
                    {
                        // The first tech II variant of this ship type that has a prerequisite
                        // wins. If none exists, no tech is researched.
                        if (UnitType.Immutable.ShipType == ShipType && UnitType.Immutable.ShipLevel == 2 && UnitType.Immutable.Prerequisite != TechType.None)
                        {
                            TechToUnlock = UnitType.Immutable.Prerequisite;
                            break;
                        }
                    }
                }
                if (TechToUnlock != TechType.None)
                {
                    ResearchTech(TechToUnlock, true, true, false);
                }
            }
            return true;
        }
    }

    public void UnlockRandomBonusShipType(MersenneTwister Random, bool UnlockTechIIForFree, bool PickFromNastyList)
    {
        // This shared working list is cleared first so it holds no entries from an earlier call.
        workingShipTypes.Clear();
        ShipType[] pickableTypes = DatabaseContent.AllBonusShipTypes;
        if (PickFromNastyList)
        {
            pickableTypes = DatabaseContent.NastyAsAIBonusShipTypes;
        }
        foreach (ShipType searchType in pickableTypes)
        {
            if (DatabaseContent.IsTriangleOrBonusShipTypeDisabled(searchType, false, false))
            {
                continue;
            }
            // corrupted ship types are not available to be unlocked by AIs
            else if (CorruptedBonusShipTypes.Contains(searchType))
            {
            }
            else if (UnlockedBonusShipTypes.Contains(searchType))
            {
            }
            else
            {
                workingShipTypes.Add(searchType);
            }
        }
        // if we've already unlocked all the ship types on this list, fall back to the legacy list
        if (workingShipTypes.Count == 0)
        {
            // Only the nasty list falls back, and it recurses at most once because the fallback
            // passes false. If the full list is also exhausted, nothing is unlocked.
            if (PickFromNastyList)
            {
                UnlockRandomBonusShipType(Random, UnlockTechIIForFree, false);
            }
        }
        else
        {
            // The pick is uniform over the filtered pool. Random.Next's upper bound is exclusive,
            // so the index stays in range.
            UnlockBonusShipType(workingShipTypes[Random.Next(0, workingShipTypes.Count)], UnlockTechIIForFree);
        }
    }

    public void UnlockRandomSpecialType(BuyCategory SourceBuyCategory, MersenneTwister Random)
    {
        workingSpecialTypes.Clear();
        // Entries are distinct and exclude types that are already unlocked or disabled, so each
        // pick is a new unlock.
        FillListWithDistinctLockedTypesFrom(DatabaseContent.BuyCategories[(int)SourceBuyCategory], workingSpecialTypes);
        // because of the circular dependency between techs and guardians, different AIs may have different levels of awareness about guardians - so remove guardians we're not allowed to consider.
        if (AIDifficulty < (FInt)7)
        {
            workingSpecialTypes.Remove(ForegroundObjectType.AIGuardianEMP);
            workingSpecialTypes.Remove(ForegroundObjectType.AIGuardianWarpGate);
        }
        if (AIDifficulty < (FInt)8)
        {
            workingSpecialTypes.Remove(ForegroundObjectType.AIGuardianSelfDestruction);
        }
        // An empty pool unlocks nothing and uses no random value.
        if (workingSpecialTypes.Count > 0)
        {
            ForegroundObjectType TypeToUnlock = workingSpecialTypes[Random.Next(0, workingSpecialTypes.Count)];
            UnlockSpecialType(TypeToUnlock);
            workingSpecialTypes.Clear();
        }
    }

    public void FillListWithDistinctLockedTypesFrom(Buy SourceBuy, List<ForegroundObjectType> ListToPopulate)
    {
        for (int SubTypeIndex = 0; SubTypeIndex < SourceBuy.SubTypes.Count; SubTypeIndex++)
        {
            ForegroundObjectType SubType = SourceBuy.SubTypes[SubTypeIndex];
            // If we already have one of these
            if (ListToPopulate.Contains(SubType))
            {
                continue;
            }
            // If it's already unlocked
            else if (UnlockedSpecialTypes.Contains(SubType))
            {
                continue;
            }
            else if (DatabaseContent.IsShipDisabledForNonTriangleOrBonusRelatedReason(false, SubType))
            {
                continue;
            }
            else
            {
                ListToPopulate.Add(SubType);
            }
        }
    }

    // Return whether or not to show dialog
    public bool UnlockCoreBonusType(ForegroundObjectType Type)
    {
        if (UnlockedCoreBonusTypes.Contains(Type))
        {
            return false;
        }
        // Type is used directly as an index into UnitTypes, so it must be within that array's
        // range.
        ForegroundUnitType TypeImmutable = UnitTypes[(int)Type];
        if (DatabaseContent.IsTriangleOrBonusShipTypeDisabled(TypeImmutable.Immutable.ShipType, false, false))
        {
            return false;
        }
        if (Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor) == Number)
        {
            Game.Instance.SelectedChangedNonSim = true;
            Game.IsThereAnyReasonToDrawAFrameRightNow = true;
        }
        // The type is only recorded after the disabled check, so disabled types never enter the
        // set.
        UnlockedCoreBonusTypes.Add(Type);
        return true;
    }

    // return whether or not the GUI should show the ShipUnlockedDialog
    public bool UnlockSpecialType(ForegroundObjectType Type)
    {
        if (UnlockedSpecialTypes.Contains(Type))
        {
            return false;
        }
        else
        {
            ForegroundUnitType TypeImmutable = UnitTypes[(int)Type];
            if (DatabaseContent.IsShipDisabledForNonTriangleOrBonusRelatedReason(false, TypeImmutable.Immutable.Type))
            {
                return false;
            }
            if (Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor) == Number)
            {
                Game.Instance.SelectedChangedNonSim = true;
                Game.IsThereAnyReasonToDrawAFrameRightNow = true;
            }
            UnlockedSpecialTypes.Add(Type);
            return true;
        }
    }

    public static void IncrementAIProgression(int IncrementAmount, string Description)
    {
        int PriorProgressionLevelTotal = 0;
        int HighestProgressionLevelTotal = 0;
        foreach (Player player in Game.Instance.players)
        {
            // capture the highest progression level total (among any AIs) before this since we apply it technically
            // *across* AIs (ie by having that highest progression level total unlock technologies for all AIs)
            if (HighestProgressionLevelTotal < player.AIProgressionLevelTotal)
            {
                HighestProgressionLevelTotal = player.AIProgressionLevelTotal;
            }
            // The highest value is read before the increment is added, so it reflects the state
            // before this call.
            player.AIProgressionLevelTotal += IncrementAmount;
            // After the loop this holds the post-increment total of the last player in the list.
            PriorProgressionLevelTotal = player.AIProgressionLevelTotal;
        }
        if (!(NewGuardianTypeThresholds.Count > 0))
        {
            // This fills the static list once with 50, 150, and so on up to 1950, which gives 20
            // guardian thresholds.
            for (int GuardianUnlockThreshold = 50; GuardianUnlockThreshold < 2000; GuardianUnlockThreshold += 100)
            {
                NewGuardianTypeThresholds.Add(GuardianUnlockThreshold);
            }
        }

        for (int NewGuardianTypeThresholdIndex = 0; NewGuardianTypeThresholdIndex < NewGuardianTypeThresholds.Count; NewGuardianTypeThresholdIndex++)
        {
            int thresh = NewGuardianTypeThresholds[NewGuardianTypeThresholdIndex];
            // A threshold the highest prior total already reached was handled by an earlier call,
            // so it is skipped here.
            if (HighestProgressionLevelTotal >= thresh)
            {
                continue;
            }
            // we though might have just become past our threshold as a results of adding the above - those are our
            // trigger conditions, when we've "just crossed our technology limits."
            if (PriorProgressionLevelTotal < thresh)
            {
                continue;
            }
            // So someone just unlocked a guardian - roll for each AI player
            for (int AIPlayerNumber = 8; AIPlayerNumber <= 9; AIPlayerNumber++)
            {
                Player p = Game.Instance.players[AIPlayerNumber];
                // We don't cycle because that would result in all the AIs trying to unlock the exact same random techs (should be similar random techs, with collision avoidance, kinda, but is unnecessary, and ends up too samey) in the exact same order.
                // We skip ahead instead, but with a per-ai skip amount because otherwise all their rolls are the same.
                MersenneTwister DummyRandom = new MersenneTwister(Game.Instance.MapRandomSeed);
                // Each AI's stream is reseeded from the map seed, so the rolls repeat on every
                // machine. The skip moves each AI and each threshold to its own point in the
                // stream. For example, AI 8 at index 0 skips 35 + 80 + 0 = 115 values, and AI 9 at
                // index 2 skips 35 + 90 + 20 = 145.
                int SkipValue = 35 + (AIPlayerNumber * 10) + (NewGuardianTypeThresholdIndex * 10);
                for (int RandomSkipIndex = 0; RandomSkipIndex < SkipValue; RandomSkipIndex++)
                {
                    DummyRandom.Next();
                }
                // Both calls draw from the same stream, so the dire guardian pick depends on how
                // many values the first pick consumed.
                p.UnlockRandomSpecialType(BuyCategory.AIGuardiansI, DummyRandom);
                p.UnlockRandomSpecialType(BuyCategory.DireGuardians, DummyRandom);
            }
        }

        // Determine if the IncrementAmount of progression has just caused an AI to be able to unlock a new bonus ship type.
        if (!(NewBonusShipTypeThresholds.Count > 0))
        {
            // This fills the list once with 100, 250, and so on up to 1900, which gives 13 bonus
            // ship thresholds.
            for (int BonusTypeUnlockThreshold = 100; BonusTypeUnlockThreshold < 2000; BonusTypeUnlockThreshold += 150)
            {
                NewBonusShipTypeThresholds.Add(BonusTypeUnlockThreshold);
            }
        }
        for (int NewBonusShipTypeThresholdIndex = 0; NewBonusShipTypeThresholdIndex < NewBonusShipTypeThresholds.Count; NewBonusShipTypeThresholdIndex++)
        {
            int thresh = NewBonusShipTypeThresholds[NewBonusShipTypeThresholdIndex];
            if (HighestProgressionLevelTotal >= thresh)
            {
                continue;
            }
            // we though might have just become past our threshold as a results of adding the above - those are our
            // trigger conditions, when we've "just crossed our technology limits."
            if (PriorProgressionLevelTotal < thresh)
            {
                continue;
            }
            for (int AIPlayerNumber = 8; AIPlayerNumber <= 9; AIPlayerNumber++)
            {
                Player p = Game.Instance.players[AIPlayerNumber];
                // We don't cycle because that would result in all the AIs trying to unlock the exact same random techs (should be similar random techs, with collision avoidance, kinda, but is unnecessary, and ends up too samey) in the exact same order.
                // We skip ahead instead, but with a per-ai skip amount because otherwise all their rolls are the same.
                MersenneTwister DummyRandom = new MersenneTwister(Game.Instance.MapRandomSeed);
                // This uses the same scheme as the guardian skip, but with a base of 45. AI 8 at
                // index 0 skips 125 values, and AI 9 at index 1 skips 145.
                int SkipValue = 45 + (AIPlayerNumber * 10) + (NewBonusShipTypeThresholdIndex * 10);
                for (int RandomSkipIndex = 0; RandomSkipIndex < SkipValue; RandomSkipIndex++)
                {
                    DummyRandom.Next();
                }

                p.UnlockRandomBonusShipType(DummyRandom, false, false);
            }
        }
        AddAIProgressionAlert(IncrementAmount, Game.Instance.GameSecond, Description);
    }

    public static void IncrementAIPFloor(int IncrementAmount, string Description)
    {
        foreach (Player player in Game.Instance.players)
        {
            player.extraAIPFloor += IncrementAmount;
            // The tech level depends on the floor, so it is recalculated right after each change.
            player.RecalculateTechLevel();
        }
        // The alert is prefixed with the localized word for floor so it can be told apart from
        // normal progression changes.
        AddAIProgressionAlert(IncrementAmount, Game.Instance.GameSecond, Language.Current.GetValue("Floor") + " " + Description);
    }

    public static void ProcessAutoAIProgressionIncrement(int IncrementAmount)
    {
        // The increment and its unlocks are applied before the timestamp is stored on every
        // player.
        IncrementAIProgression(IncrementAmount, Language.Current.GetValue("AIPChangeDescription_AutoIncrement"));
        foreach (Player player in Game.Instance.players)
        {
            player.LastAutoAIProgressIncrementGameSecond = Game.Instance.GameSecond;
        }
    }

    public static int PlayerToTeam(int PlayerNumber, bool AllowNullTeam = false)
    {
        // Player numbers 8 and above are team 1.
        if (PlayerNumber >= 8)
        {
            return 1;
        }

        // A negative number maps to -1 only when a null team is allowed. Otherwise it falls
        // through to team 0.
        if (PlayerNumber < 0 && AllowNullTeam)
        {
            return -1;
        }
        return 0;
    }

    public static bool AreSameTeam(int PlayerNumber1, int PlayerNumber2)
    {
        // A negative player number is never on any team, even when it is compared with itself.
        if (PlayerNumber1 < 0 || PlayerNumber2 < 0) return false;

        if (PlayerNumber1 == PlayerNumber2) return true;
        // Teams are split at 8, so any two numbers on the same side of 8 count as allied.
        bool A = PlayerNumber1 < 8;
        bool B = PlayerNumber2 < 8;

        if (A == B)
        {
            return true;
        }
        return false;
    }

    public bool HasAlly
    {
        get
        {
            // AI slots always count as having an ally.
            if (Number >= 8)
            {
                return true;
            }
            foreach (Player player in Game.Instance.players)
            {
                if (player.Number == Number) continue;
                if (Number >= 8) continue;
                // A human has an ally when any other slot is a human player.
                if (player.Type == PlayerType.Player)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
