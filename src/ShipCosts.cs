/*
 * Holds fixed metal and crystal prices for turrets, starships, drones and spire ships, and counts
 * a ship's free attachment points for a given module type. A point is free when its Modules slot
 * is null and its attachment point accepts the type. Unless the caller asks otherwise, it must
 * also not be claimed by a module still waiting in the ship's buy queue. Those claims are gathered
 * in one shared static list that is cleared and refilled on every count, so each count overwrites
 * the previous one's list.
 */
using System;
using System.Collections.Generic;

public class ShipCosts
{
    public const int BASIC_TURRET_METAL = 600;
    public const int BASIC_TURRET_CRYSTAL = 400;
    public const int HEAVYBEAM_TURRET_METAL = 6500;
    public const int HEAVYBEAM_TURRET_CRYSTAL = 11000;
    public const int GRAV_TURRET_METAL = 500;
    public const int GRAV_TURRET_CRYSTAL = 7000;
    public const int SCOUT_METAL = 500;
    public const int SCOUT_CRYSTAL = 0;
    public const int SCOUT_STARSHIP_METAL = 12000;
    public const int SCOUT_STARSHIP_CRYSTAL = 3000;
    public const int RAID_STARSHIP_METAL = 2000;
    public const int RAID_STARSHIP_CRYSTAL = 80000;
    public const int RIOT_STARSHIP_METAL = 30000;
    public const int RIOT_STARSHIP_CRYSTAL = 50000;
    public const int NEINZUL_DRONE_METAL = 5;
    public const int NEINZUL_DRONE_CRYSTAL = 5;
    public const int CLOAKER_STARSHIP_METAL = 30000;
    public const int CLOAKER_STARSHIP_CRYSTAL = 30000;
    public const int ENCLAVE_STARSHIP_METAL = 20000;
    public const int ENCLAVE_STARSHIP_CRYSTAL = 20000;

    public const int SPIRESHIELDBEARER_METAL = 16000;
    public const int SPIRESHIELDBEARER_CRYSTAL = 30000;
    public const int SPIRERAM_METAL = 60000;
    public const int SPIRERAM_CRYSTAL = 0;
    public const int SPIREMARTYR_METAL = 50000;
    public const int SPIREMARTYR_CRYSTAL = 50000;
    public const int SPIREATTRITIONER_METAL = 0;
    public const int SPIREATTRITIONER_CRYSTAL = 50000;
    public const int SPIRESCOUT_METAL = 20000;
    public const int SPIRESCOUT_CRYSTAL = 20000;
    public const int SPIREION_METAL = 90000;
    public const int SPIREION_CRYSTAL = 90000;
    public const int SPIREPENETRATOR_METAL = 90000;
    public const int SPIREPENETRATOR_CRYSTAL = 90000;
    public const int SPIREIMPLOSION_METAL = 30000;
    public const int SPIREIMPLOSION_CRYSTAL = 16000;
    public const int SPIRESIEGETOWER_METAL = 0;
    public const int SPIRESIEGETOWER_CRYSTAL = 90000;
    public const int SPIREJUMPSHIP_METAL = 60000;
    public const int SPIREJUMPSHIP_CRYSTAL = 60000;
}

public static class ShipModuleFunctions
{
    /// <summary>
    /// Scratch list of reserved Modules indices, reused between calls to avoid allocating; its
    /// contents are only meaningful during a single count.
    /// </summary>
    static List<int> WorkingReservedAttachmentPointList = new List<int>();
    /// <summary>
    /// Returns the smallest free-point count across the given ships. For example, counts 3, 1 and 2
    /// give 1, and an empty list gives 0 rather than -1.
    /// </summary>
    public static int GetLowestModuleCapAmongShips(List<ForegroundObject>parentShips, ForegroundObjectType moduleType, bool countPointsThatWouldBeUsedByModulesInBuyQueue)
    {
        int LowestNum = -1;
        foreach (ForegroundObject FO in parentShips)
        {
            int ThisNum = ShipModuleFunctions.GetNumberOfAttachmentPointsAvailableForModuleType(FO, moduleType, countPointsThatWouldBeUsedByModulesInBuyQueue);
            // -1 marks that no ship has been seen yet; real counts are never negative, so it can't
            // clash with one.
            if (LowestNum == -1 || LowestNum > ThisNum)
                LowestNum = ThisNum;
        }
        return LowestNum == -1 ? 0 : LowestNum;
    }
    public static int GetNumberOfAttachmentPointsAvailableForModuleType(ForegroundObject parentShip, ForegroundObjectType moduleType, bool countPointsThatWouldBeUsedByModulesInBuyQueue = false)
    {
        // Ships without attachment points or without a Modules array have no capacity.
        if (parentShip.UnitData.Immutable.ShipAttachmentPoints == null ||
            parentShip.UnitData.Immutable.ShipAttachmentPoints.Length == 0 ||
            parentShip.Modules == null)
        {
            return 0;
        }
        else
        {
            int Points = 0;
            // When the flag is true the reserved list is just emptied, so queued modules take no
            // points. When it is false, the queue's claims are collected first and excluded.
            if (countPointsThatWouldBeUsedByModulesInBuyQueue)
                WorkingReservedAttachmentPointList.Clear(); //we don't have to worry about the BuyQueue in this case
            else
                ShipModuleFunctions.FillWorkingReservedAttachmentPointList(parentShip);
            // Modules and ShipAttachmentPoints are read at the same index, so slot i matches point
            // i. Modules must not be longer than the point array.
            for (int i = 0; i < parentShip.Modules.Length; i++)
            {
                if (parentShip.Modules[i] == null &&
                    !WorkingReservedAttachmentPointList.Contains(i) &&
                    parentShip.UnitData.Immutable.ShipAttachmentPoints[i].CanMountModule(moduleType))
                    Points++;
            }
            return Points;
        }
    }

    /// <summary>
    /// Places each queued module in turn: every unbuilt copy claims the first empty, unclaimed
    /// point that accepts its type. Claims follow queue order, so earlier entries get first pick.
    /// </summary>
    static void FillWorkingReservedAttachmentPointList(ForegroundObject parentShip)
    {
        WorkingReservedAttachmentPointList.Clear();
        if (parentShip.BuyQueue == null)
            return;
        foreach (BuyQueueItem bqi in parentShip.BuyQueue)
        {
            // Entries with no unit data, or whose type is not a ship module, claim nothing.
            if (DatabaseContent.UnitTypes[(int)bqi.TypeToBuild] == null ||
                DatabaseContent.UnitTypes[(int)bqi.TypeToBuild].Immutable.ShipType != ShipType.ShipModule)
                continue;

            // NumberScheduled minus NumberBuilt is the number still to place; 3 scheduled and 1
            // built reserve up to 2 points. A copy that finds no accepting point reserves nothing.
            for (int j = 0; j < bqi.NumberScheduled - bqi.NumberBuilt; j++)
            {
                for (int i = 0; i < parentShip.Modules.Length; i++)
                {
                    //we can assume that the availablepoint is non-null, because if it were then this wouldn't be getting looped
                    if (parentShip.Modules[i] == null &&
                        !WorkingReservedAttachmentPointList.Contains(i) &&
                        parentShip.UnitData.Immutable.ShipAttachmentPoints[i].CanMountModule(bqi.TypeToBuild))
                    {
                        WorkingReservedAttachmentPointList.Add(i);
                        break; //we found a spot so we can stop going through them now, break the inner loop
                    }
                }
            }
        }
    }
}
