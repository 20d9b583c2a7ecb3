using System;
using System.Collections.Generic;

/// <summary>
/// This class represents the effect of a given HumanPlayerRole option.
/// These options are defined in the HumanPlayerRole enum, and there is supposed to be a HumanPlayerRoleData per enum.
/// </summary>
public class HumanPlayerRoleData
{
	/// <summary>
	/// Guards Initialize so Lookup is filled only once; later calls return at once.
	/// </summary>
	private static bool HasInitialized = false;

	/// <summary>Will contain all the entries, but entries not associated with an enabled Expansion will be skipped</summary>
	public static readonly List<HumanPlayerRoleData> ListForEnabledExpansions = new List<HumanPlayerRoleData>();
	/// <summary>Will contain the same entries as ListForEnabledExpansions, excluding HumanPlayerRole.None</summary>
	public static readonly List<HumanPlayerRoleData> ListForEnabledExpansionsWithoutNoneOption = new List<HumanPlayerRoleData>();

	/// <summary>Use as a quick-access array to convert an HumanPlayerRole enum value into the corresponding HumanPlayerRoleData (one unique instance of HumanPlayerRoleData exists for each enum value)</summary>
	public static readonly HumanPlayerRoleData[] Lookup = new HumanPlayerRoleData[5];
	/// <summary>
	/// Lookup and the Initialize loop both assume exactly five roles with values 0 to 4; adding a
	/// role means raising both counts and adding a case to the constructor switch.
	/// </summary>
	public readonly HumanPlayerRole Role;
	/// <summary>If this role is only allowed/possible if a certain Expansion is enabled, this value will contain that Expansion. If the value is Expansion.None, no Expansion will be associated.</summary>
	public readonly Expansion AssociatedExpansion;

	private HumanPlayerRoleData(HumanPlayerRole Role)
	{
		this.Role = Role;
		this.AssociatedExpansion = Expansion.None;

		// Any role without a case throws, so a new enum value fails at Initialize instead of
		// silently getting no expansion.
		switch (this.Role)
		{
		case HumanPlayerRole.None: break;
		case HumanPlayerRole.Normal: break;
		case HumanPlayerRole.HelperOnly: break;
		case HumanPlayerRole.FreeAgent:
		// FreeAgent falls through, so both free-agent roles depend on the same expansion.
		case HumanPlayerRole.NormalAndFreeAgent: this.AssociatedExpansion = Expansion.AncientShadows; break;
		default: throw new Exception("HumanPlayerRoleData: no case defined for " + this.Role);
		}
	}

	/// <summary>Call this method before doing anything with the instances of HumanPlayerRoleData (or before using HumanPlayerRoleData.Lookup[])</summary>
	public static void Initialize()
	{
		if (HasInitialized)
			return;
		HasInitialized = true;

		HumanPlayerRoleData newInstance;
		for (HumanPlayerRole iterator = HumanPlayerRole.None; (int)iterator < 5; iterator++)
		{
			newInstance = new HumanPlayerRoleData(iterator);
			Lookup[(int)iterator] = newInstance;
		}

		// The lists are built here too, so callers see filled lists after Initialize when Options
		// already exist.
		ReinitializeListForEnabledExpansions();
	}

	/// <summary>Adds or removes entries as needed from the Lists (if more Expansions were enabled or disabled)</summary>
	public static void ReinitializeListForEnabledExpansions()
	{
		// Before Initialize or before Options exist this does nothing and leaves the lists as they
		// were; call it again once Options are set.
		if (!HasInitialized)
			return;
		if (Game.Instance.Options == null)
			return;

		// Both lists are rebuilt from scratch each time, so repeated calls never add duplicates.
		ListForEnabledExpansions.Clear();
		ListForEnabledExpansionsWithoutNoneOption.Clear();
		HumanPlayerRoleData instance;

		for (int i = 0; i < Lookup.Length; i++)
		{
			instance = Lookup[i];
			// Roles with no associated expansion are always kept.
			if (instance.AssociatedExpansion != Expansion.None && !Game.Instance.Options.EnabledExpansions[(int)instance.AssociatedExpansion])
				continue;

			ListForEnabledExpansions.Add(instance);
			if (instance.Role != HumanPlayerRole.None)
				ListForEnabledExpansionsWithoutNoneOption.Add(instance);
		}
	}
}
