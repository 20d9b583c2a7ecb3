/*
 * Turns the local player's selected units on the current planet into game commands for move,
 * transport, assist, formation, gather point, attack and wormhole path. It also finishes the
 * relative-strength export and centers the viewport. The command senders read selected, selectable
 * units from LocalCurrentPlanetNonSim.FgPlayerUnits and split them by
 * GetEffectiveShouldDefaultToGroupMoveNonSim into a group list and a non-group list. The slowest
 * boostable and non-boostable move speeds are tracked only for the group list. Each non-empty
 * comma-joined list of FGObjectNumbers becomes one GameCommand passed to RequestGameCommand, with
 * both speeds sent as 0 for non-group lists. The viewport helpers average unit locations in long
 * sums and fall back to the origin.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

public partial class Game
{
/// <summary>
/// Runs once per process, guarded by UnitRelativeHasFinished. A core with index above 1 writes its
/// results to its own file and quits. Core 1 first waits for and merges every other core's part
/// file. Any other index uses only its own results. Whichever core gets past the early return
/// builds an attacker-by-defender spreadsheet and a compact data file from
/// UnitRelativeStrengthResults.
/// </summary>
private void FinishExportUnitRelativeChart()
{
	if (this.UnitRelativeHasFinished)
	{
		return;
	}
	this.UnitRelativeHasFinished = true;
	// Worker path: each result is serialized with CreateStateString into one text block, which
	// becomes this core's part file.
	if (this.UnitTypesCoreIndex > 1)
	{
		StringBuilder stringBuilder = new StringBuilder();
		foreach (UnitRelativeStrengthResult unitRelativeStrengthResult in this.UnitRelativeStrengthResults)
		{
			unitRelativeStrengthResult.CreateStateString(stringBuilder);
		}
		// The old file is deleted first so that the append starts from an empty file and no
		// results from an earlier run remain.
		if (File.Exists(this.UnitTypesCoreFilename))
		{
			File.Delete(this.UnitTypesCoreFilename);
		}
		Configuration.AppendTextToFile(this.UnitTypesCoreFilename, stringBuilder.ToString(), 0);
		// The worker process exits here, so it never builds the chart or the data file itself.
		Application.Quit();
		return;
	}
	if (this.UnitTypesCoreIndex == 1)
	{
		// Part files are numbered from 2 to UnitTypesNumberOfCores. For example, with 4 cores the
		// array holds the files for Part2, Part3 and Part4 in slots 0 to 2.
		string[] partFilenames = new string[this.UnitTypesNumberOfCores - 1];
		bool[] partLoaded = new bool[this.UnitTypesNumberOfCores - 1];
		for (int i = 0; i < partFilenames.Length; i++)
		{
			partFilenames[i] = Configuration.GetLocalApplicationDataFolder() + "Data/UnitRelativeDataPart" + (i + 2) + ".dat";
		}
		// Seeded with a non-empty value so that the polling loop body runs at least once.
		string missingParts = "2";
		// Polls every 200 ms until a pass finds no missing part files. This blocks the calling
		// thread for as long as any part file is absent.
		while (missingParts != "")
		{
			// Rebuilt on every pass as a readable list of the core numbers still missing, for
			// example "3, 4".
			missingParts = "";
			int partIndex = 0;
			while (partIndex < partLoaded.Length)
			{
				if (!partLoaded[partIndex])
				{
					if (!File.Exists(partFilenames[partIndex]))
					{
						if (missingParts != "")
						{
							missingParts += ", ";
						}
						missingParts += (partIndex + 2).ToString();
					}
					else
					{
						string[] lines = File.ReadAllLines(partFilenames[partIndex]);
						// Once a file has been read it is flagged, so later passes skip it and its
						// results are added only once.
						partLoaded[partIndex] = true;
						for (int k = 0; k < lines.Length; k++)
						{
							UnitRelativeStrengthResult loadedResult = UnitRelativeStrengthResult.CreateFromStateString(lines[k]);
							// Lines that CreateFromStateString returns null for are skipped rather
							// than added.
							if (loadedResult != null)
							{
								this.UnitRelativeStrengthResults.Add(loadedResult);
							}
						}
					}
				}
				partIndex++;
			}
			System.Threading.Thread.Sleep(200);
		}
	}
	// Used as a set of every type that appears as either attacker or defender, so each type gets
	// exactly one column.
	Dictionary<ForegroundObjectType, bool> seenTypes = new Dictionary<ForegroundObjectType, bool>();
	foreach (UnitRelativeStrengthResult result in this.UnitRelativeStrengthResults)
	{
		seenTypes[result.AttackingType] = true;
		seenTypes[result.DefendingType] = true;
	}
	List<ForegroundUnitType> sortedTypes = new List<ForegroundUnitType>();
	ForegroundUnitType[] unitTypes = this.players[0].UnitTypes;
	foreach (ForegroundObjectType key in seenTypes.Keys)
	{
		// The enum value indexes player 0's UnitTypes array. Types with a null slot are left out
		// of the chart and the data file.
		if (unitTypes[(int)key] != null)
		{
			sortedTypes.Add(unitTypes[(int)key]);
		}
	}
	// Sorts by ShortName, with the enum name as a tie-break, so that types sharing a short name
	// still get a fixed order.
	sortedTypes.Sort(delegate(ForegroundUnitType r1, ForegroundUnitType r2)
	{
		int comparison = r1.Immutable.ShortName.CompareTo(r2.Immutable.ShortName);
		if (comparison == 0)
		{
			comparison = r1.Immutable.Type.ToString().CompareTo(r2.Immutable.Type.ToString());
		}
		return comparison;
	});
	// Nested lookup from attacker to defender to result. If the same pair appears twice, the later
	// result overwrites the earlier one.
	Dictionary<ForegroundObjectType, Dictionary<ForegroundObjectType, UnitRelativeStrengthResult>> resultsByAttacker = new Dictionary<ForegroundObjectType, Dictionary<ForegroundObjectType, UnitRelativeStrengthResult>>();
	foreach (UnitRelativeStrengthResult result in this.UnitRelativeStrengthResults)
	{
		if (!resultsByAttacker.ContainsKey(result.AttackingType))
		{
			resultsByAttacker[result.AttackingType] = new Dictionary<ForegroundObjectType, UnitRelativeStrengthResult>();
		}
		resultsByAttacker[result.AttackingType][result.DefendingType] = result;
	}
	string chartFilename = Configuration.GetLocalApplicationDataFolder() + "Data/UnitRelativeChart.xls";
	ExcelDataTable excelDataTable = new ExcelDataTable();
	excelDataTable.TableName = "Relative Ship Strengths " + GameVersionString;
	// Header row: a corner label, then one column per sorted type. Defenders run across the
	// columns and attackers run down the rows.
	ExcelDataRow excelDataRow = excelDataTable.AddRow();
	excelDataRow.AddCell("Attacking --&gt;", "s22");
	foreach (ForegroundUnitType unitType in sortedTypes)
	{
		excelDataRow.AddCell(unitType.Immutable.ShortName, "s22");
	}
// Switches the row and cell styles between rows that are actually emitted. Skipped attackers do
// not break the banding.
bool alternateRow = false;
UnitRelativeStrengthResult cellResult = null;
	foreach (ForegroundUnitType attackerType in sortedTypes)
	{
		// Types with no attack power or no recorded results get no row, so the chart can have
		// fewer rows than columns.
		if (attackerType.AttackPower <= 0)
		{
			continue;
		}
		if (!resultsByAttacker.ContainsKey(attackerType.Immutable.Type))
		{
			continue;
		}
		excelDataRow = excelDataTable.AddRow();
		excelDataRow.AddCell(attackerType.Immutable.ShortName, alternateRow ? "s27" : "s22");
		foreach (ForegroundUnitType defenderType in sortedTypes)
		{
string cellStyle;
			if (alternateRow)
			{
				cellStyle = "s26";
			}
			else
			{
				cellStyle = "s23";
			}
			// The first ContainsKey check always passes here because the row was skipped
			// otherwise. The second check leaves a blank cell for pairs that were never simulated.
			if (resultsByAttacker.ContainsKey(attackerType.Immutable.Type) && resultsByAttacker[attackerType.Immutable.Type].ContainsKey(defenderType.Immutable.Type))
			{
				cellResult = resultsByAttacker[attackerType.Immutable.Type][defenderType.Immutable.Type];
			}
			else
			{
				cellResult = null;
			}
			// Results at or over MAX_RELATIVE_TIME show the capped time. A result with survivors
			// shows time and health, so TimeTaken 1234 with HealthPercentRemaining 42 prints
			// "1,234s 42%". A missing result or one with no ships remaining gives an empty cell.
			if (cellResult != null && cellResult.TimeTaken >= Game.MAX_RELATIVE_TIME)
			{
				excelDataRow.AddCell("&gt;" + Game.MAX_RELATIVE_TIME + "s", cellStyle);
			}
			else if (cellResult != null && cellResult.ShipsRemaining > 0)
			{
				excelDataRow.AddCell(string.Concat(new string[]
				{
cellResult.TimeTaken.ToString("#,##0"),
"s ",
cellResult.HealthPercentRemaining.ToString("##0"),
"%"
					}), cellStyle);
			}
			else
			{
				excelDataRow.AddCell("", cellStyle);
			}
		}
		alternateRow = !alternateRow;
	}
	ExcelExport.ExportExcel(chartFilename, excelDataTable);
	sortedTypes.Sort(delegate(ForegroundUnitType r1, ForegroundUnitType r2)
	{
		int comparison = r1.Immutable.ShortName.CompareTo(r2.Immutable.ShortName);
		if (comparison == 0)
		{
			comparison = r1.Immutable.Type.ToString().CompareTo(r2.Immutable.Type.ToString());
		}
		return comparison;
	});
	// Unlike the chart and the part files, this file sits directly in the local application data
	// folder, not in its Data subfolder.
	string dataFilename = Configuration.GetLocalApplicationDataFolder() + "UnitRelative.dat";
	if (File.Exists(dataFilename))
	{
		File.Delete(dataFilename);
	}
	StringBuilder dataBuilder = new StringBuilder();
	UnitRelativeStrengthResult dataResult;
	// Each attacker with results becomes one line of the form
	// "attacker|defender,health,time:defender,health,time", using enum integers, for example
	// "5|7,80,12:9,35,40". Attackers without results produce no line.
	foreach (ForegroundUnitType attackerType in sortedTypes)
	{
		if (!resultsByAttacker.ContainsKey(attackerType.Immutable.Type))
		{
		}
		else
		{
			// The newline is added only between lines, so the file has no trailing newline.
			if (dataBuilder.Length > 0)
			{
				dataBuilder.Append("\n");
			}
			dataBuilder.Append((int)attackerType.Immutable.Type + "|");
			bool isFirst = true;
			foreach (ForegroundUnitType defenderType in sortedTypes)
			{
				if (resultsByAttacker.ContainsKey(attackerType.Immutable.Type) && resultsByAttacker[attackerType.Immutable.Type].ContainsKey(defenderType.Immutable.Type))
				{
					dataResult = resultsByAttacker[attackerType.Immutable.Type][defenderType.Immutable.Type];
				}
				else
				{
					dataResult = null;
				}
				if (dataResult == null)
				{
					continue;
				}
				// isFirst puts a colon only between entries. Pairs without a result are skipped
				// before this point and add no separator.
				if (isFirst)
				{
					isFirst = false;
				}
				else
				{
					dataBuilder.Append(":");
				}
				dataBuilder.Append(string.Concat(new object[]
				{
					(int)defenderType.Immutable.Type,
					",",
					dataResult.HealthPercentRemaining,
					",",
					dataResult.TimeTaken
				}));
			}
		}
	}
	Configuration.AppendTextToFile(dataFilename, dataBuilder.ToString(), 0);
	// Reports the total number of results, including any merged from the part files.
	Game.Instance.DebugText = "Export Completed Successfully for " + this.UnitRelativeStrengthResults.Count.ToString("#,##0") + " combat scenarios.";
}

	/// <summary>
	/// Appends the FGObjectNumber of each selected unit to the passed builder, comma delimited, and tracks the slowest group move speeds.
	/// Units with 0 move speed are only included when IncludeStationaryShips is set.
	/// </summary>
	/// <param name="IncludeStationaryShips">Whether units without move speed are included.</param>
	/// <param name="IncludeModulesOfShips">Whether the modules of included units are appended too.</param>
	public void GetSelectedShipsAsCommaDelimitedFGObjectNumberList(StringBuilder stringBuilder, ref int SlowestBoostableGroupMoveSpeed, ref int SlowestNonBoostableGroupMoveSpeed, bool IncludeStationaryShips, bool IncludeModulesOfShips, ref bool IsGroupMove)
	{
 // Becomes true only for an included unit that has positive speed and does not teleport. If no
 // such unit is included, IsGroupMove is cleared at the end.
 bool ThereAreMovingShipsSelected = false;
		foreach (ForegroundObject ship in this.LocalCurrentPlanetNonSim.FgPlayerUnits)
		{
			if (ship.IsSelectedNonSim && ship.CanBeSelectedNonSim && (ship.UnitData.MoveSpeed != 0 || IncludeStationaryShips))
			{
				// The comma depends on the builder's current length, so a builder passed in with
				// content already gets a comma before the first new number.
				if (stringBuilder.Length != 0)
				{
					stringBuilder.Append(",");
				}
				stringBuilder.Append(ship.FGObjectNumber);
				if (ship.UnitData.MoveSpeed > 0 && !ship.UnitData.Immutable.UsesTeleportation)
				{
					ThereAreMovingShipsSelected = true;
				}
				// Only units with speed of at least 1 count toward the slowest speeds. Teleporters
				// count only when IsGroupMove is already set.
				if (ship.UnitData.MoveSpeed >= 1 && (IsGroupMove || !ship.UnitData.Immutable.UsesTeleportation))
				{
					if (ship.UnitData.Immutable.ImmuneToSpeedBoosting)
					{
						// A value of 0 or less means no speed has been recorded yet. Because these
						// are ref values, the caller's starting values seed the minimum. For
						// example, starting at 0 with speeds 600 and then 400 leaves 400.
						if (SlowestNonBoostableGroupMoveSpeed <= 0)
						{
							SlowestNonBoostableGroupMoveSpeed = ship.UnitData.MoveSpeed;
						}
						else if (ship.UnitData.MoveSpeed < SlowestNonBoostableGroupMoveSpeed)
						{
							SlowestNonBoostableGroupMoveSpeed = ship.UnitData.MoveSpeed;
						}
					}
else
{
	if (SlowestBoostableGroupMoveSpeed <= 0)
	{
		SlowestBoostableGroupMoveSpeed = ship.UnitData.MoveSpeed;
	}
	else if (ship.UnitData.MoveSpeed < SlowestBoostableGroupMoveSpeed)
	{
		SlowestBoostableGroupMoveSpeed = ship.UnitData.MoveSpeed;
	}
}
				}
				// Modules are listed right after their parent and null slots are skipped. Modules
				// do not affect the speed minimums.
				if (IncludeModulesOfShips && ship.Modules != null)
				{
					foreach (ForegroundObject module in ship.Modules)
					{
						if (module != null)
						{
							stringBuilder.Append(",").Append(module.FGObjectNumber);
						}
					}
				}
			}
		}
		if (!ThereAreMovingShipsSelected)
		{
			IsGroupMove = false;
		}
	}

	// Sets the move flags by checking all selected ships, to decide if they are group/formation/attack flagged or not.
	public void SetMoveFlagsFromSelectedShips(out bool IsGroupMove, out bool IsFormationMove, out bool IsAttackMove, out bool IsFreeRoamingDefenderMove)
	{
		// All flags stay false when no selected, selectable, moving unit exists.
		IsGroupMove = false;
		IsFormationMove = false;
		IsAttackMove = false;
		IsFreeRoamingDefenderMove = false;
		foreach (ForegroundObject ship in this.LocalCurrentPlanetNonSim.FgPlayerUnits)
		{
			if (ship.IsSelectedNonSim && ship.CanBeSelectedNonSim && ship.UnitData.MoveSpeed != 0)
			{
				// A ship counts as group-moving if it stores either of the slowest-speed values
				// from an earlier group order.
				if (ship.SlowestNonBoostableGroupMoveSpeed > 0 || ship.SlowestBoostableGroupMoveSpeed > 0)
				{
					IsGroupMove = true;
				}
				if (ship.FormationOffsetX != 0 || ship.FormationOffsetY != 0)
				{
					IsFormationMove = true;
				}
				// Free roaming takes precedence. It clears an attack flag set by an earlier ship,
				// and it stops later attack-moving ships from setting the flag.
				if (ship.IsFreeRoaming)
				{
					IsFreeRoamingDefenderMove = true;
					IsAttackMove = false;
				}
				else if (ship.IsAttackMoving && !IsFreeRoamingDefenderMove)
				{
					IsAttackMove = true;
				}
			}
		}
	}

	/// <summary>
	/// Sorts the selection into moving units and stationary ones, and marks the stationary ones
	/// that may set a gather point. Units that can board or assist ClickedAlly go into transport or
	/// assist lists, and the rest go into move lists. Each list is split into group and non-group
	/// members. Gather points are sent only when nothing movable is selected.
	/// </summary>
	public void SendMoveCommand(ZenmevelPoint CommandPoint, ForegroundObject ClickedAlly)
	{
		List<ForegroundObject> fgplayerUnits = this.LocalCurrentPlanetNonSim.FgPlayerUnits;

		List<ForegroundObject> movers = new List<ForegroundObject>();
		List<ForegroundObject> gatherPointSetters = new List<ForegroundObject>();
		List<ForegroundObject> stationaryUnits = new List<ForegroundObject>();
		foreach (ForegroundObject unit in fgplayerUnits)
		{
			if (unit.IsSelectedNonSim && unit.CanBeSelectedNonSim)
			{
				if (unit.UnitData.MoveSpeed == 0)
				{
					// A stationary unit can set a gather point if it has a build queue with at
					// least one buy category and no opt-out, or if it carries the explicit
					// CanSetGatherPoint flag.
					if ((unit.UnitData.Immutable.HasBuildQueue && unit.UnitData.Immutable.BuyCategories.Length != 0 && !unit.UnitData.Immutable.CanNotSetGatherPointDespiteBuyMenu) || unit.UnitData.Immutable.CanSetGatherPoint)
					{
						gatherPointSetters.Add(unit);
					}
					stationaryUnits.Add(unit);
				}
				else
				{
					movers.Add(unit);
				}
			}
		}
		// Nothing can act on this order. The buzz plays only when the selection held stationary
		// units that could not set a gather point.
		if (movers.Count == 0 && gatherPointSetters.Count == 0)
		{
			if (stationaryUnits.Count > 0)
			{
				PlaySoundIfNotPlaying("Buzz", SoundType.Interface);
			}
			return;
		}
		// When any unit can move, the order goes to the movers and no gather points are set.
		if (movers.Count > 0)
		{
			foreach (ForegroundObject stationaryUnit in stationaryUnits)
			{
				movers.Remove(stationaryUnit);
			}
			this.SetSelectedCenter();
			gatherPointSetters.Clear();
		}
		bool doesGroupHaveNonTeleporters = this.GetDoesGroupHaveNonTeleporters(movers);
		int slowestBoostableSpeed = 0;
		int slowestNonBoostableSpeed = 0;
		// Finds the slowest group-moving speeds among the movers. Each minimum stays 0 when no
		// mover of that boost kind qualifies.
		foreach (ForegroundObject mover in movers)
		{
			if (mover.UnitData.MoveSpeed <= 0)
			{
				continue;
			}
			if (!mover.GetEffectiveShouldDefaultToGroupMoveNonSim(doesGroupHaveNonTeleporters))
			{
				continue;
			}
			if (mover.UnitData.Immutable.ImmuneToSpeedBoosting)
			{
				if (slowestNonBoostableSpeed <= 0)
				{
					slowestNonBoostableSpeed = mover.UnitData.MoveSpeed;
				}
				else if (mover.UnitData.MoveSpeed < slowestNonBoostableSpeed)
				{
					slowestNonBoostableSpeed = mover.UnitData.MoveSpeed;
				}
			}
			else
			{
				if (slowestBoostableSpeed <= 0)
				{
					slowestBoostableSpeed = mover.UnitData.MoveSpeed;
				}
				else if (mover.UnitData.MoveSpeed < slowestBoostableSpeed)
				{
					slowestBoostableSpeed = mover.UnitData.MoveSpeed;
				}
			}
		}
		bool IsShift = this.ActiveKeyBinds[(int)KeyBind.Shift];
		// Free-roaming defender (2) takes precedence over attack move (1), which takes precedence
		// over a plain move (0).
		int moveType = (this.ActiveKeyBinds[(int)KeyBind.OrderAsFreeRoamingDefender] ? 2 : (this.ActiveKeyBinds[(int)KeyBind.OrderAsAttackMove] ? 1 : 0));
		int IsRightClick = (this.ActiveKeyBinds[(int)KeyBind.QueueRightClickOrder] ? 1 : 0);
		StringBuilder group_TeleporterUsing = new StringBuilder();
		StringBuilder disbandedGroup_TeleporterUsing = new StringBuilder();
		StringBuilder group_NotTeleporterUsing = new StringBuilder();
		StringBuilder disbandedGroup_NotTeleporterUsing = new StringBuilder();
		// Capacity is roughly seven characters per object number plus its comma.
		StringBuilder stringBuilder_Union = new StringBuilder(movers.Count * 7);
		StringBuilder stringBuilder_Non_Union = new StringBuilder(movers.Count * 7);
		foreach (ForegroundObject mover in movers)
		{
			bool effectiveShouldDefaultToGroupMoveNonSim = mover.GetEffectiveShouldDefaultToGroupMoveNonSim(doesGroupHaveNonTeleporters);

			StringBuilder stringBuilder;
			// Routing, checked in order: a transportable mover goes to ClickedAlly's transport if
			// that ally has capacity, is not self-building and does not block entry. Otherwise a
			// mover with engineering range that does not repair all nearby units assists the ally.
			// Every other mover gets a plain move. A unit never boards or assists itself.
			if (mover.UnitData.Immutable.CanBeTransported && ClickedAlly != null && ClickedAlly != mover && (ClickedAlly.UnitData.Immutable.TransportCapacity > 0 && !ClickedAlly.IsSelfBuilding) && !ClickedAlly.UnitData.Immutable.BlocksShipsFromEnteringTransport)
			{
				stringBuilder = (effectiveShouldDefaultToGroupMoveNonSim ? group_TeleporterUsing : disbandedGroup_TeleporterUsing);
			}
			else if (mover.UnitData.Immutable.EngineeringRange > 0 && !mover.UnitData.Immutable.RepairsAllNearby && ClickedAlly != null && ClickedAlly != mover)
			{
				stringBuilder = (effectiveShouldDefaultToGroupMoveNonSim ? group_NotTeleporterUsing : disbandedGroup_NotTeleporterUsing);
			}
			else
			{
				stringBuilder = (effectiveShouldDefaultToGroupMoveNonSim ? stringBuilder_Union : stringBuilder_Non_Union);
			}
			if (stringBuilder.Length > 0)
			{
				stringBuilder.Append(",");
			}
			stringBuilder.Append(mover.FGObjectNumber);
		}
		// The transport and assist commands are sent only when an ally was clicked. Group variants
		// carry the slowest speeds, and the disbanded variants send 0 and 0.
		if (ClickedAlly != null)
		{
			if (group_TeleporterUsing.Length > 0)
			{
				GameCommand command = GameCommand.Create(GameCommandType.SetTransportTarget, false);
				command.Fill(new object[]
				{
					group_TeleporterUsing,
					ClickedAlly.FGObjectNumber,
					moveType,
					IsRightClick,
					slowestBoostableSpeed,
					slowestNonBoostableSpeed
				});
				this.RequestGameCommand(command);
			}
			if (disbandedGroup_TeleporterUsing.Length > 0)
			{
				GameCommand command = GameCommand.Create(GameCommandType.SetTransportTarget, false);
				command.Fill(new object[]
				{
					disbandedGroup_TeleporterUsing,
					ClickedAlly.FGObjectNumber,
					moveType,
					IsRightClick,
					0,
					0
				});
				this.RequestGameCommand(command);
			}
			if (group_NotTeleporterUsing.Length > 0)
			{
				GameCommand command = GameCommand.Create(GameCommandType.SetAssistTarget, false);
				command.Fill(new object[]
				{
					group_NotTeleporterUsing,
					ClickedAlly.FGObjectNumber,
					moveType,
					IsRightClick,
					slowestBoostableSpeed,
					slowestNonBoostableSpeed
				});
				this.RequestGameCommand(command);
			}
			if (disbandedGroup_NotTeleporterUsing.Length > 0)
			{
				GameCommand command = GameCommand.Create(GameCommandType.SetAssistTarget, false);
				command.Fill(new object[]
				{
					disbandedGroup_NotTeleporterUsing,
					ClickedAlly.FGObjectNumber,
					moveType,
					IsRightClick,
					0,
					0
				});
				this.RequestGameCommand(command);
			}
		}
		ZenmevelPoint point = CommandPoint;
		if (stringBuilder_Union.Length > 0)
		{
			GameCommand command;
			// Holding Shift sends SetFormation instead of SetMoveDestination. Its extra trailing
			// flag is always 1, because it is built inside the IsShift branch.
			if (IsShift)
			{
				command = GameCommand.Create(GameCommandType.SetFormation, false);
				command.Fill(new object[]
				{
					stringBuilder_Union,
					point.X,
					point.Y,
					moveType,
					IsRightClick,
					slowestBoostableSpeed,
					slowestNonBoostableSpeed,
					IsShift ? 1 : 0
				});
			}
			else
			{
				command = GameCommand.Create(GameCommandType.SetMoveDestination, false);
				command.Fill(new object[]
				{
					stringBuilder_Union,
					point.X,
					point.Y,
					moveType,
					IsRightClick,
					slowestBoostableSpeed,
					slowestNonBoostableSpeed
				});
			}
			this.RequestGameCommand(command);
		}
		if (stringBuilder_Non_Union.Length > 0)
		{
			GameCommand command;
			if (IsShift)
			{
				command = GameCommand.Create(GameCommandType.SetFormation, false);
				command.Fill(new object[]
				{
					stringBuilder_Non_Union,
					point.X,
					point.Y,
					moveType,
					IsRightClick,
					0,
					0,
					IsShift ? 1 : 0
				});
			}
			else
			{
				command = GameCommand.Create(GameCommandType.SetMoveDestination, false);
				command.Fill(new object[]
				{
					stringBuilder_Non_Union,
					point.X,
					point.Y,
					moveType,
					IsRightClick,
					0,
					0
				});
			}
			this.RequestGameCommand(command);
		}
		// A gather-point setter that was itself the clicked ally gets coordinates 0,0. Every other
		// setter gets the clicked point.
		foreach (ForegroundObject gatherPointSetter in gatherPointSetters)
		{
			GameCommand command = GameCommand.Create(GameCommandType.SetGatherPoint, false);
			command.Fill(new object[]
			{
				gatherPointSetter.FGObjectNumber,
				(gatherPointSetter == ClickedAlly) ? 0 : CommandPoint.X,
				(gatherPointSetter == ClickedAlly) ? 0 : CommandPoint.Y,
				moveType
			});
			this.RequestGameCommand(command);
		}
		// SelectedCenter is recomputed after the commands are requested, and also earlier whenever
		// movers exist.
		this.SetSelectedCenter();
	}

	/// <summary>
	/// Returns true if any unit in the group moves without teleporting.
	/// </summary>
	public bool GetDoesGroupHaveNonTeleporters(List<ForegroundObject> Group)
	{
		// An empty group returns false, as does a group whose moving members all teleport.
		for (int i = 0; i < Group.Count; i++)
		{
			ForegroundObject unit = Group[i];
			if (unit.UnitData.MoveSpeed > 0 && !unit.UnitData.Immutable.UsesTeleportation)
			{
				return true;
			}
		}
		return false;
	}

	public void SetSelectedCenter() // Sets SelectedCenter to the average location of the selected units.
	{
		List<ForegroundObject> fgplayerUnits = this.LocalCurrentPlanetNonSim.FgPlayerUnits;
		// Coordinates are summed in long so that large selections cannot overflow before the
		// division.
		long sumX = 0L;
		long sumY = 0L;
		int count = 0;
		foreach (ForegroundObject unit in fgplayerUnits)
		{
			if (unit.IsSelectedNonSim && unit.CanBeSelectedNonSim)
			{
				sumX += (long)unit.LocationCenter.X;
				sumY += (long)unit.LocationCenter.Y;
				count++;
			}
		}
		try
		{
			if (count > 0)
			{
				// Integer division truncates, so X coordinates of 3 and 4 average to 3.
				SelectedCenter = ZenmevelPoint.Create((int)(sumX / count), (int)(sumY / count));
			}
			else
			{
				// With nothing selected, the center falls back to the origin.
				SelectedCenter = ZenmevelPoint.Create(0, 0);
			}
		}
		catch
		{
		}
	}

	public void SetViewportCenteredOnWormhole(Planet WormholeFrom)
	{
		ZenmevelPoint zenmevelPoint = ZenmevelPoint.Create(0, 0);
		// Uses the first wormhole on the current planet whose endpoint is the planet the player
		// came from.
		foreach (OtherObject otherObject in this.LocalCurrentPlanetNonSim.FgWormholes)
		{
			if (otherObject.MobileData.WormholeData.WormholeEndpoint == WormholeFrom)
			{
				zenmevelPoint = otherObject.LocationCenter;
				break;
			}
		}
		// If the point is still reported empty, the view centers on friendly units instead.
		if (Mat.IsPointEmpty(zenmevelPoint))
		{
			zenmevelPoint = this.GetFriendlyUnitCenterAtPlanet(this.LocalCurrentPlanetNonSim, Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor));
		}
		this.SetViewportCenter(zenmevelPoint.X, zenmevelPoint.Y);
	}

	public void SetViewportCenteredOnFriendlyUnits()
	{
		if (this.LocalCurrentPlanetNonSim == null)
		{
			return;
		}
		ZenmevelPoint zenmevelPoint = this.GetFriendlyUnitCenterAtPlanet(this.LocalCurrentPlanetNonSim, Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor));
		// Second fallback: the planet's orbital command station, but only if it belongs to the
		// local player's team.
		if (Mat.IsPointEmpty(zenmevelPoint) && this.LocalCurrentPlanetNonSim.OrbitalCommandStation != null && Player.AreSameTeam(this.LocalCurrentPlanetNonSim.OrbitalCommandStation.UnitData.PlayerNumber, Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor)))
		{
			zenmevelPoint = this.LocalCurrentPlanetNonSim.OrbitalCommandStation.LocationCenter;
		}
		if (Mat.IsPointEmpty(zenmevelPoint))
		{
			zenmevelPoint = ZenmevelPoint.Create(0, 0);
		}
		this.SetViewportCenter(zenmevelPoint.X, zenmevelPoint.Y);
	}

	public void SetViewportCenteredOnSelectedUnits()
	{
		if (this.LocalCurrentPlanetNonSim == null)
		{
			return;
		}
		ZenmevelPoint zenmevelPoint = this.GetSelectedUnitCenterAtPlanet(this.LocalCurrentPlanetNonSim, Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor));
		// With no selected units the viewport is left where it is.
		if (Mat.IsPointEmpty(zenmevelPoint))
		{
			return;
		}
		this.SetViewportCenter(zenmevelPoint.X, zenmevelPoint.Y);
	}

	/// <summary>
	/// Picks a focus point in this priority: own command station, own constructor, allied command
	/// station, allied constructor, the average of own non-constructor units that can attack or
	/// move, then the same average for allies, then the origin. Minor-faction units are ignored.
	/// When several units share a role, the last one in the list wins.
	/// </summary>
	public ZenmevelPoint GetFriendlyUnitCenterAtPlanet(Planet P, int PlayerNumber)
	{
		if (P == null)
		{
			return ZenmevelPoint.Create(0, 0);
		}
		List<ForegroundObject> fgplayerUnits = P.FgPlayerUnits;
		long alliedSumX = 0L;
		long alliedSumY = 0L;
		int alliedCount = 0;
		long ownSumX = 0L;
		long ownSumY = 0L;
		int ownCount = 0;
		ZenmevelPoint ownCommandStation = ZenmevelPoint.Create(0, 0);
		ZenmevelPoint ownConstructor = ZenmevelPoint.Create(0, 0);
		ZenmevelPoint alliedConstructor = ZenmevelPoint.Create(0, 0);
		ZenmevelPoint alliedCommandStation = ZenmevelPoint.Create(0, 0);
		foreach (ForegroundObject unit in fgplayerUnits)
		{
			if (unit.ActionStatus != ActionStatus.MinorFaction)
			{
				if (unit.UnitData.PlayerNumber == PlayerNumber)
				{
					if ((unit.UnitData.AttackPower > 0 || unit.UnitData.MoveSpeed > 0) && unit.UnitData.Immutable.ShipType != ShipType.Constructor)
					{
						ownSumX += (long)unit.LocationCenter.X;
						ownSumY += (long)unit.LocationCenter.Y;
						ownCount++;
					}
					if (unit.UnitData.Immutable.ShipType == ShipType.Constructor)
					{
						ownConstructor = unit.LocationCenter;
					}
					if (unit.UnitData.Immutable.ShipType == ShipType.Command_Station)
					{
						ownCommandStation = unit.LocationCenter;
					}
				}
				else if (Player.AreSameTeam(unit.UnitData.PlayerNumber, PlayerNumber))
				{
					if ((unit.UnitData.AttackPower > 0 || unit.UnitData.MoveSpeed > 0) && unit.UnitData.Immutable.ShipType != ShipType.Constructor)
					{
						alliedSumX += (long)unit.LocationCenter.X;
						alliedSumY += (long)unit.LocationCenter.Y;
						alliedCount++;
					}
					if (unit.UnitData.Immutable.ShipType == ShipType.Constructor)
					{
						alliedConstructor = unit.LocationCenter;
					}
					if (unit.UnitData.Immutable.ShipType == ShipType.Command_Station)
					{
						alliedCommandStation = unit.LocationCenter;
					}
				}
			}
		}
		if (!Mat.IsPointEmpty(ownCommandStation))
		{
			return ownCommandStation;
		}
		if (!Mat.IsPointEmpty(ownConstructor))
		{
			return ownConstructor;
		}
		if (!Mat.IsPointEmpty(alliedCommandStation))
		{
			return alliedCommandStation;
		}
		if (!Mat.IsPointEmpty(alliedConstructor))
		{
			return alliedConstructor;
		}
		try
		{
			if (ownCount > 0)
			{
                return ZenmevelPoint.Create((int)(ownSumX / ownCount), (int)(ownSumY / ownCount));
			}
			if (alliedCount > 0)
			{
                return ZenmevelPoint.Create((int)(alliedSumX / alliedCount), (int)(alliedSumY / alliedCount));
			}
		}
		catch
		{
		}
		return ZenmevelPoint.Create(0, 0);
	}

	public ZenmevelPoint GetSelectedUnitCenterAtPlanet(Planet P, int PlayerNumber)
	{
		if (P == null)
		{
			return ZenmevelPoint.Create(0, 0);
		}
		List<ForegroundObject> fgplayerUnits = P.FgPlayerUnits;
		long sumX = 0L;
		long sumY = 0L;
		int count = 0;
		foreach (ForegroundObject unit in fgplayerUnits)
		{
			// Unlike SetSelectedCenter, this filter requires a matching PlayerNumber and does not
			// check CanBeSelectedNonSim.
			if (unit.UnitData.PlayerNumber != PlayerNumber || !unit.IsSelectedNonSim)
			{
				continue;
			}
			sumX += (long)unit.LocationCenter.X;
			sumY += (long)unit.LocationCenter.Y;
			count++;
		}
		try
		{
			if (count > 0)
			{
                return ZenmevelPoint.Create((int)(sumX / count), (int)(sumY / count));
			}
		}
		catch
		{
		}
		return ZenmevelPoint.Create(0, 0);
	}

	/// <summary>
	/// Collects the selected attackers plus their live modules, and classifies the unit under the
	/// cursor as an enemy target or a clicked ally. If only an ally is under the cursor, the order
	/// becomes SendMoveCommand. Otherwise a SetAttackTarget command is sent for the group list and
	/// for the non-group list.
	/// </summary>
	private void SendAttackCommand(ZenmevelPoint CommandPoint)
	{
		List<ForegroundObject> fgplayerUnits = this.LocalCurrentPlanetNonSim.FgPlayerUnits;
		List<ForegroundObject> attackers = new List<ForegroundObject>();
		ForegroundObject target = null;
		bool isFarZoom = this.GetIsFarZoom();
		ForegroundObject clickedAlly = null;
		foreach (ForegroundObject unit in fgplayerUnits)
		{
			if (unit.IsSelectedNonSim && unit.CanBeSelectedNonSim && (unit.UnitData.Immutable.ShipType != ShipType.ShipModule || !attackers.Contains(unit)))
			{
				attackers.Add(unit);
				if (unit.Modules != null)
				{
					foreach (ForegroundObject module in unit.Modules)
					{
						if (module != null)
						{
							// A module is added only if it is not being removed, has health left
							// and is not already in the list.
							if (!module.ToBeRemoved && module.Health > 0 && !attackers.Contains(module))
							{
								attackers.Add(module);
							}
						}
					}
				}
			}
			// The cursor test runs for every unit, not only selected ones. If several units are
			// under the cursor, later ones replace earlier ones as target or ally.
			unit.SetCursorIsOver(isFarZoom, true);
			if (unit.CursorIsOver)
			{
				// For minor factions, ally stances make the unit a clicked ally. Hostile stances
				// make it a target unless it is fully cloaked. Any other stance leaves it neither.
				if (unit.ActionStatus == ActionStatus.MinorFaction)
				{
					MinorFactionStance minorFactionStance = unit.UnitData.Immutable.MinorFactionStance;
					if (minorFactionStance == MinorFactionStance.PlayerAlly || minorFactionStance == MinorFactionStance.AllyToAll)
					{
						clickedAlly = unit;
					}
					else if ((minorFactionStance == MinorFactionStance.EnemyToAll || minorFactionStance == MinorFactionStance.AIAlly) && unit.CloakingLevel != CloakingLevel.Full)
					{
						target = unit;
					}
				}
				else if (!Player.AreSameTeam(unit.UnitData.PlayerNumber, Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor)))
				{
					target = unit;
				}
				else
				{
					clickedAlly = unit;
				}
			}
		}
		// Clicking an ally with no enemy under the cursor reuses the move path, which handles
		// transport and assist.
		if (target == null && clickedAlly != null)
		{
			this.SendMoveCommand(CommandPoint, clickedAlly);
			return;
		}
		if (attackers.Count == 0 || target == null)
		{
			this.PlaySoundIfNotPlaying("Buzz", SoundType.Interface);
			return;
		}
		bool hasAttackPower = false;
		// Attacking goes ahead as long as at least one collected attacker, modules included, has
		// attack power.
		foreach (ForegroundObject attacker in attackers)
		{
			if (!hasAttackPower)
			{
				hasAttackPower = attacker.UnitData.AttackPower > 0;
			}
		}
		if (!hasAttackPower)
		{
			this.PlaySoundIfNotPlaying("Buzz", SoundType.Interface);
			return;
		}
		if (target == null)
		{
			return;
		}
		// An untargetable target is refused only when the planet's ControllingPlayer lies outside
		// 0 to 7.
		if (!target.UnitData.Immutable.GetIsManuallyTargetable(Game.Instance.GetLocalPlayer(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor)) && (this.LocalCurrentPlanetNonSim.ControllingPlayer < 0 || this.LocalCurrentPlanetNonSim.ControllingPlayer >= 8))
		{
			this.PlaySound("Buzz", SoundType.Interface);
			return;
		}
		bool doesGroupHaveNonTeleporters = this.GetDoesGroupHaveNonTeleporters(attackers);
		int slowestBoostableSpeed = 0;
		int slowestNonBoostableSpeed = 0;
		StringBuilder groupBuilder = new StringBuilder(attackers.Count * 7);
		StringBuilder nonGroupBuilder = new StringBuilder(attackers.Count * 7);
		// Only group attackers with speed of at least 1 feed the slowest speeds. Non-group
		// attackers are sent with 0 and 0.
		foreach (ForegroundObject attacker in attackers)
		{
			bool effectiveShouldDefaultToGroupMoveNonSim = attacker.GetEffectiveShouldDefaultToGroupMoveNonSim(doesGroupHaveNonTeleporters);
			StringBuilder targetBuilder;
			if (effectiveShouldDefaultToGroupMoveNonSim)
			{
				targetBuilder = groupBuilder;
				if (attacker.UnitData.MoveSpeed >= 1)
				{
					if (attacker.UnitData.Immutable.ImmuneToSpeedBoosting)
					{
						if (slowestNonBoostableSpeed <= 0)
						{
							slowestNonBoostableSpeed = attacker.UnitData.MoveSpeed;
						}
						else if (attacker.UnitData.MoveSpeed < slowestNonBoostableSpeed)
						{
							slowestNonBoostableSpeed = attacker.UnitData.MoveSpeed;
						}
					}
					else
					{
						if (slowestBoostableSpeed <= 0)
						{
							slowestBoostableSpeed = attacker.UnitData.MoveSpeed;
						}
						else if (attacker.UnitData.MoveSpeed < slowestBoostableSpeed)
						{
							slowestBoostableSpeed = attacker.UnitData.MoveSpeed;
						}
					}
				}
			}
			else
			{
				targetBuilder = nonGroupBuilder;
			}
			if (targetBuilder.Length > 0)
			{
				targetBuilder.Append(",");
			}
			targetBuilder.Append(attacker.FGObjectNumber);
		}
		int moveType = (this.ActiveKeyBinds[(int)KeyBind.OrderAsFreeRoamingDefender] ? 2 : (this.ActiveKeyBinds[(int)KeyBind.OrderAsAttackMove] ? 1 : 0)); //move type
		// The queue flag for attacks comes from QueueAttackOrWormholeOrder, not the right-click
		// queue key used by moves.
		int modifierKeyDown = (this.ActiveKeyBinds[(int)KeyBind.QueueAttackOrWormholeOrder] ? 1 : 0);
		if (groupBuilder.Length > 0)
		{
			GameCommand command = GameCommand.Create(GameCommandType.SetAttackTarget, false);
			command.Fill(new object[]
			{
				groupBuilder,
				target.FGObjectNumber, //target!
				moveType,
				modifierKeyDown,
				slowestBoostableSpeed,
				slowestNonBoostableSpeed,
				0
			});
			this.RequestGameCommand(command);
		}
		if (nonGroupBuilder.Length > 0)
		{
			GameCommand command = GameCommand.Create(GameCommandType.SetAttackTarget, false);
			command.Fill(new object[]
			{
				nonGroupBuilder,
				target.FGObjectNumber, //target!
				moveType,
				modifierKeyDown,
				0,
				0,
				0
			});
			this.RequestGameCommand(command);
		}
	}

	private void SendWormholeCommand(Planet DestinationPlanet, bool IsImplicitWormholeChoice)
	{
		List<ForegroundObject> fgplayerUnits = this.LocalCurrentPlanetNonSim.FgPlayerUnits;
		bool modifierKeyDown = this.ActiveKeyBinds[(int)KeyBind.QueueAttackOrWormholeOrder];
		List<ForegroundObject> movers = new List<ForegroundObject>();
		int slowestBoostableSpeed = 0;
		int slowestNonBoostableSpeed = 0;
		StringBuilder groupBuilder = new StringBuilder(movers.Count * 7);
		StringBuilder nonGroupBuilder = new StringBuilder(movers.Count * 7);
		foreach (ForegroundObject unit in fgplayerUnits)
		{
			// A unit is included only if the destination is known to humans or the unit is a
			// scout.
			if (unit.IsSelectedNonSim && unit.CanBeSelectedNonSim && (DestinationPlanet.KnownToHumans() || unit.UnitData.Immutable.IsScout))
			{
				// Passes true for the group-composition argument because the full mover list is
				// not built yet. Teleport-only groups are handled after the loop.
				bool effectiveShouldDefaultToGroupMoveNonSim = unit.GetEffectiveShouldDefaultToGroupMoveNonSim(true);
				movers.Add(unit);
				StringBuilder targetBuilder;
				if (effectiveShouldDefaultToGroupMoveNonSim)
				{
					if (unit.UnitData.MoveSpeed >= 1)
					{
						if (unit.UnitData.Immutable.ImmuneToSpeedBoosting)
						{
							if (slowestNonBoostableSpeed <= 0)
							{
								slowestNonBoostableSpeed = unit.UnitData.MoveSpeed;
							}
							else if (unit.UnitData.MoveSpeed < slowestNonBoostableSpeed)
							{
								slowestNonBoostableSpeed = unit.UnitData.MoveSpeed;
							}
						}
						else
						{
							if (slowestBoostableSpeed <= 0)
							{
								slowestBoostableSpeed = unit.UnitData.MoveSpeed;
							}
							else if (unit.UnitData.MoveSpeed < slowestBoostableSpeed)
							{
								slowestBoostableSpeed = unit.UnitData.MoveSpeed;
							}
						}
					}
					targetBuilder = groupBuilder;
				}
				else
				{
					targetBuilder = nonGroupBuilder;
				}
				if (targetBuilder.Length > 0)
				{
					targetBuilder.Append(",");
				}
				targetBuilder.Append(unit.FGObjectNumber);
			}
		}
		// If no mover travels without teleporting, both speeds are cleared, so the group command
		// carries 0 and 0.
		if (!this.GetDoesGroupHaveNonTeleporters(movers))
		{
			slowestNonBoostableSpeed = 0;
			slowestBoostableSpeed = 0;
		}
		int moveType = (this.ActiveKeyBinds[(int)KeyBind.OrderAsFreeRoamingDefender] ? 2 : (this.ActiveKeyBinds[(int)KeyBind.OrderAsAttackMove] ? 1 : 0));
		if (groupBuilder.Length > 0)
		{
			GameCommand command = GameCommand.Create(GameCommandType.SetWormholePath, false);
			command.Fill(new object[]
			{
				groupBuilder,
				"A" + DestinationPlanet.PlanetNumber,
				moveType,
				modifierKeyDown ? 1 : 0,
				slowestBoostableSpeed,
				slowestNonBoostableSpeed,
				IsImplicitWormholeChoice ? 1 : 0
			});
			this.RequestGameCommand(command);
		}
		if (nonGroupBuilder.Length > 0)
		{
			GameCommand command = GameCommand.Create(GameCommandType.SetWormholePath, false);
			command.Fill(new object[]
			{
				nonGroupBuilder,
				"A" + DestinationPlanet.PlanetNumber,
				moveType,
				modifierKeyDown ? 1 : 0,
				0,
				0,
				IsImplicitWormholeChoice ? 1 : 0
			});
			this.RequestGameCommand(command);
		}
	}
}
