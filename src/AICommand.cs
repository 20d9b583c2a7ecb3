/*
 * Applies game state that the main thread packs into commands to the AI thread's copy of the
 * galaxy in AILoop.Instance. Create stores a command type with a positional payload, and
 * ParseDataIntoAILoop casts each slot back by position, so the sender and this switch must agree
 * on slot order and types. Planet commands create or refresh planets and then retry links and
 * wormholes that named planets not yet known. A wormhole grid update rebuilds every planet link
 * from a text list of integers.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

/// <summary>
/// A piece of game state the main thread sends to the AI thread, which applies it to its own
/// picture of the galaxy (AILoop) before it plans. The data depends on the command type.
/// </summary>
public class AICommand
{
    /// <summary>
    /// None is the default; a command left at None matches no case and changes nothing.
    /// </summary>
    public AICommandType CommandType = AICommandType.None;
    private object[] data;

    /// <summary>
    /// Data is kept by reference, so a caller that passes its own array and changes it before the
    /// AI thread parses the command changes the command too.
    /// </summary>
    public static AICommand Create( AICommandType CommandType, params object[] Data )
    {
        AICommand command = new AICommand();
        command.CommandType = CommandType;
        command.data = Data;
        return command;
    }

    /// <summary>
    /// Every cast is by slot position; a slot holding another type, or a payload shorter than the
    /// case expects, makes the cast or index throw instead of being skipped.
    /// </summary>
    public void ParseDataIntoAILoop()
    {
        AILoop loop = AILoop.Instance;
        switch ( CommandType )
        {
            case AICommandType.AITurn:
                // game second, last AI command the game has run, ..., sync cycle, and the special
                // forces and threat fleet target planets
                loop.GameSecond = (int)data[0];
                // Slots 2 to 6 are not read here, but the payload must still hold at least ten
                // entries so that data[9] exists.
                loop.LastAICommand = (int)data[1];
                loop.CurrentAISyncCycle = (int)data[7];
                loop.CurrentSpecialForcesTargetPlanetID = (int)data[8];
                loop.CurrentThreatFleetTargetPlanetID = (int)data[9];
                // Set only by this case, after the turn values above, to record that a turn's
                // values have been applied.
                loop.CanDoTurnCommands = true;
                break;
            case AICommandType.AddPlot:
                {
                    // players is indexed by player number; an empty slot drops the plot without
                    // error.
                    AIPlayer player = loop.players[(int)data[0]];
                    if ( player != null )
                        player.EnabledPlots.Add( Pair<AIPlot, int>.Create( (AIPlot)data[1], (int)data[2] ) );
                }
                break;
            case AICommandType.Planet:
                {
                    // An unknown planet number creates a new AIPlanet and registers it in both the
                    // lookup and the list, so later commands and link resolution can find it.
                    int planetNumber = (int)data[0];
                    AIPlanet planet = loop.TryGetAIPlanet( planetNumber );
                    if ( planet == null )
                    {
                        planet = new AIPlanet( planetNumber );
                        loop.globalPlanetsInternal[planetNumber] = planet;
                        loop.globalPlanetsList.Add( planet );
                    }
                    planet.ReadStateAtAI( (AIPlanet.AIPlanetData)data[1] );
                    // Runs after each planet arrives, because a planet can name neighbours and
                    // wormhole targets that have not been sent yet.
                    ResolvePlanetLinks();
                }
                break;
            case AICommandType.PlanetUpdate:
                {
                    // An update for a planet that has not arrived yet is ignored, not queued.
                    AIPlanet planet = loop.TryGetAIPlanet( (int)data[0] );
                    if ( planet != null )
                    {
                        planet.ControllingPlayer = (int)data[1];
                        planet.IsHomePlanet = (bool)data[2];
                    }
                }
                break;
            case AICommandType.RemoveUnit:
                loop.RemoveUnit( (int)data[0], true );
                break;
            case AICommandType.SetInitialMissionsForUnit:
                {
                    int unitNumber = (int)data[0];
                    // The array is copied into a new list, so the unit's list and the command
                    // payload never share storage.
                    List<AISubroutineMissionDescription> missions = new List<AISubroutineMissionDescription>( (AISubroutineMissionDescription[])data[1] );
                    AIUnit unit = loop.TryGetAIUnit( unitNumber, false );
                    // A unit that is already known has its missions replaced outright.
                    if ( unit != null )
                        unit.SubroutineMissions = missions;
                    else
                    {
                        // The unit's first update hands these over when it arrives.
                        if ( SpecialAISubroutineLogic.InitialMissionTable == null )
                            SpecialAISubroutineLogic.InitialMissionTable = new Dictionary<int, List<AISubroutineMissionDescription>>();
                        // Keyed by unit number, so a second command for the same unit before it
                        // arrives replaces the first list.
                        SpecialAISubroutineLogic.InitialMissionTable[unitNumber] = missions;
                    }
                }
                break;
            case AICommandType.WormholeGridUpdate:
                {
                    // planet count, then per planet its number, its link count and the linked
                    // planet numbers
                    MatchCollection numbers = Regex.Matches( (string)data[0], "-?[0-9]+" );
                    // index walks the matches in order. For "2 5 1 7 7 1 5" the count is 2, planet
                    // 5 has 1 link to 7, and planet 7 has 1 link to 5.
                    int index = 0;
                    int planetCount = Convert.ToInt32( numbers[index++].Value );
                    // Every link is cleared first, so the message replaces the whole grid instead
                    // of adding to it.
                    foreach ( AIPlanet planet in loop.globalPlanetsList )
                        planet.LinkedPlanets.Clear();
                    for ( int i = 0; i < planetCount; i++ )
                    {
                        // An unknown planet number still has its link count and links consumed,
                        // which keeps index aligned with the next planet entry.
                        AIPlanet planet = loop.TryGetAIPlanet( Convert.ToInt32( numbers[index++].Value ) );
                        int linkCount = Convert.ToInt32( numbers[index++].Value );
                        for ( int j = 0; j < linkCount; j++ )
                        {
                            AIPlanet linked = loop.TryGetAIPlanet( Convert.ToInt32( numbers[index++].Value ) );
                            // Each listed link is added from the listing planet's side only; a
                            // link shown from both ends is added once from each.
                            if ( planet != null && linked != null )
                                planet.AddLinkedPlanet( linked );
                        }
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Links each planet to the planets it names once they have arrived too, and points each
    /// wormhole at the planet it leads to.
    /// </summary>
    private static void ResolvePlanetLinks()
    {
        // Scans every known planet on each call, so each Planet command costs time in proportion
        // to the planets already known.
        foreach ( AIPlanet planet in AILoop.Instance.globalPlanetsList )
        {
            for ( int i = 0; i < planet.WorkingLinkedPlanetIds.Count; i++ )
            {
                AIPlanet linked = AILoop.Instance.TryGetAIPlanet( planet.WorkingLinkedPlanetIds[i] );
                if ( linked == null )
                    continue;
                planet.AddLinkedPlanet( linked );
                // Index i steps back after RemoveAt so the entry that shifts into slot i is
                // checked too; ids whose planet has not arrived stay queued for a later call.
                planet.WorkingLinkedPlanetIds.RemoveAt( i );
                i--;
            }
            // Planets without wormhole data skip the second step.
            if ( planet.Wormholes == null )
                continue;
            foreach ( AIPlanet.AIPlanetWormhole wormhole in planet.Wormholes )
            {
                // Only unresolved wormholes are looked up; a target still missing stays null until
                // a later Planet command resolves it.
                if ( wormhole.LinkedPlanet == null )
                    wormhole.LinkedPlanet = AILoop.Instance.TryGetAIPlanet( wormhole.LinkedPlanetID );
            }
        }
    }
}
