/*
 * Runs a scripted tutorial on top of the live game. Each TutorialType is a numbered sequence of
 * steps that ProcessStep selects by InternalTutorialNumber and InternalStepNumber. Process calls
 * it repeatedly. A setup step changes the map and sets IsComplete itself. A message step posts
 * localized lines into ZenmevelGUIManager.Instance.LocalMessages and then calls EndMessages, whose
 * status line shows whether OnEnterKeyPressed will advance. IsProcessing is false only on a step's
 * first ProcessStep call, so one-time grants, spawns and wave schedules happen there, and
 * HasSetMessage keeps the body lines from being posted again on later calls. The remaining members
 * spawn units (any positive owner number becomes 8), remove units, and query selection, movement
 * and unit counts across Game.Instance.planets.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class TutorialStep
{
    /// <summary>
    /// Selects which of the five sequences in ProcessStep runs: Basic1, Basic2, Basic3, Basic4 or
    /// Intermediate. The outer switch has no default, so any other TutorialType value matches no
    /// case and ProcessStep does nothing for it.
    /// </summary>
    public TutorialType InternalTutorialNumber = TutorialType.Basic1;
    /// <summary>
    /// Index of the current step within the sequence. Process raises it by one each time a step
    /// completes. Each sequence's default case completes at once, so a number with no case of its
    /// own is passed over silently. Past the final step, every Process call advances the counter
    /// again for the same reason.
    /// </summary>
    public int InternalStepNumber = 0;

    /// <summary>
    /// Within this class it is read only by EnemyPlanet. Level 0 resolves the enemy planet to
    /// planets[1], and any other level resolves it to planets[8].
    /// </summary>
    public int TutorialLevel = 0;
    /// <summary>
    /// False until the first ProcessStep call of a step has returned. Process sets it true after
    /// every call and clears it when advancing. Steps test !IsProcessing so that one-time work runs
    /// only on that first call, such as granting metal or knowledge, teleporting the scout,
    /// spawning reinforcements or scheduling waves.
    /// </summary>
    public bool IsProcessing = false;

    /// <summary>
    /// Set in two ways: directly by setup steps and default cases, or by OnEnterKeyPressed once a
    /// message step's test has passed. The next pass in Process consumes it by advancing to the
    /// next step and clearing it again.
    /// </summary>
    public bool IsComplete = false;

    /// <summary>
    /// Copies the last value passed to EndMessages, which runs on every call of a message step. If
    /// the test passes and then turns false again before Enter is pressed, Enter is ignored until
    /// the test passes once more.
    /// </summary>
    public bool IsWaitingForEnterKey = false;

    /// <summary>
    /// Static colours handed to the message helpers. An overload given no colour uses
    /// ColorMath.White. Because these are static, changing one recolours lines posted by every
    /// TutorialStep instance from then on.
    /// </summary>
    public static Color CommandColor = ColorMath.Yellow;
    public static Color StepColor = ColorMath.Gold;
    public static Color TipColor = ColorMath.Lime;

    public static string TipPrefix = "     ";
    public static string StepPrefix = "     ";

    /// <summary>
    /// Key prefix used by SetTutorialMessageFromFile, which appends the line index. With
    /// "Bas_Home_" and index 3 the key looked up is "Bas_Home_3". Each step sets it before its
    /// numbered lines, and the value carries over into later steps until one overwrites it.
    /// </summary>
    public string FromFilePrefix = "";

    /// <summary>
    /// Filled lazily by the PrimaryPlanet, EnemyPlanet and PlanetToTake properties on first read.
    /// Nothing in this class clears them, so each keeps the planet it first resolved for the life
    /// of the object, even if TutorialLevel changes later.
    /// </summary>
    private Planet primaryPlanet;
    private Planet enemyPlanet;
    private Planet planetToTake;

    /// <summary>
    /// Set by EndMessages and cleared only when Process advances the step. While it is set, every
    /// message helper returns early unless the descriptor is "E". A step's body lines are therefore
    /// added only on its first call, and later calls just replace the status line. Process also
    /// reads it to tell a step that posted messages from one that completed silently.
    /// </summary>
    private bool HasSetMessage = false;


    /// <summary>
    /// Starts at the given step with every flag false. Planets are resolved lazily on first use, so
    /// the constructor reads no game state.
    /// </summary>
    public TutorialStep( TutorialType InternalTutorialNumber, int TutorialLevel, int InternalStepNumber )
    {
        this.InternalTutorialNumber = InternalTutorialNumber;
        this.TutorialLevel = TutorialLevel;
        this.InternalStepNumber = InternalStepNumber;
    }

    /// <summary>
    /// Runs the current step once a game second. When a step is complete the tutorial moves on
    /// to the next: its messages are cleared and it is run at once, and a step that completes
    /// silently (map setup) lets the one after it run in the same second. Past the last step the
    /// tutorial stays complete.
    /// </summary>
    public void Process()
    {
        // Two passes let one silent completion and the step after it run in a single call.
        // Example: Basic2 step 6 completes on Enter. On the next call pass 0 advances to 7, which
        // completes silently; pass 1 advances to 8, also silent, and the loop ends. The call after
        // that advances to 9 and posts its messages.
        for ( int pass = 0; pass < 2; pass++ )
        {
            // Advancing resets every per-step flag before the new step runs. This makes its
            // !IsProcessing block fire, lets its lines pass the HasSetMessage guard, and means
            // Enter must be pressed afresh.
            if ( IsComplete )
            {
                InternalStepNumber++;
                IsComplete = false;
                IsProcessing = false;
                IsWaitingForEnterKey = false;
                HasSetMessage = false;
                // Removes only tutorial lines, the body lines tagged "M" and the status line
                // tagged "E", so the new step starts with an empty panel. Other entries in
                // LocalMessages are kept.
                ZenmevelGUIManager.Instance.LocalMessages.RemoveAll( line => line.Descriptor == "M" || line.Descriptor == "E" );
            }
            ProcessStep();
            // Set after the call, so IsProcessing is still false for the whole of a step's first
            // ProcessStep call.
            IsProcessing = true;
            // Stops when the step is still pending, or when it completed after posting messages.
            // Only a completion without EndMessages falls through to a second pass, which then
            // advances again at its top.
            if ( !IsComplete || HasSetMessage )
                return;
        }
    }

    /// <summary>
    /// Enter finishes the step once its conditions are met.
    /// </summary>
    public void OnEnterKeyPressed()
    {
        // IsWaitingForEnterKey holds the result of the most recent EndMessages call. Setup steps
        // and default cases never rely on this, because they set IsComplete themselves.
        if ( IsWaitingForEnterKey )
            IsComplete = true;
    }

    /// <summary>
    /// Dispatches on tutorial type, then on step number, and every case returns. A message step
    /// posts its lines and then calls EndMessages with its completion test, which is evaluated
    /// again on each call. A setup step changes the map and sets IsComplete. Lines posted after
    /// HasSetMessage is set are dropped, so only the text from a step's first call appears.
    /// </summary>
    public void ProcessStep()
    {
        switch(InternalTutorialNumber)
        {
            case TutorialType.Basic1:
                switch(InternalStepNumber)
                {
                    case 0: //cleanup and add a scout
                        // Removes every unit of any owner except command stations, on all planets,
                        // so the lesson begins with a clean map.
                        RemoveAllExistingShips();

                        ZenmevelPoint Loc = PrimaryPlanet.OrbitalCommandStation.LocationCenter;
                        // One ArmoredScout placed at the centre of the primary planet's orbital
                        // command station.
                        AddShip( Loc.X, Loc.Y, PrimaryPlanet, ForegroundObjectType.ArmoredScout, LocalPlayer.Number );

                        // Completes without posting anything, so Process runs the welcome step in
                        // the same call.
                        IsComplete = true;
                        return;
                    case 1: //welcome and transition
                        FromFilePrefix = "Bas_1Wel_";
                        SetTutorialMessageFromFile( CommandColor, 1 );
                        SetTutorialMessageFromFile( 2 );
                        SetTutorialMessageFromFile( TipColor, 3 );
                        SetTutorialMessageFromFile( 4 );

                        // Nothing to do here, so the status line turns green at once and Enter
                        // advances straight away.
                        EndMessages( true );
                        return;
                    case 2: //indicate home
                        FromFilePrefix = "Bas_Home_";
                        SetTutorialMessageFromFile( 1 );
                        SetTutorialMessageFromFile( TipColor, 2 );
                        SetTutorialMessageFromFile( CommandColor, 3 );
                        SetTutorialMessageFromFile( StepColor, 4 );

                        // Looks only at units selected on the planet currently being viewed, of
                        // any owner, for an OrbitalCommandStationHome.
                        bool IsTypeSelHome = IsTypeSelected( ForegroundObjectType.OrbitalCommandStationHome );
                        EndMessages( IsTypeSelHome );
                        return;
                    case 3: //select scout
                        FromFilePrefix = "Bas_SelScout_";
                        SetTutorialMessageFromFile( CommandColor, 1 );
                        SetTutorialMessageFromFile( StepColor, 2 );
                        SetTutorialMessageFromFile( 3 );

                        // Same selection test as the previous step, this time for the ArmoredScout
                        // placed during setup.
                        bool IsTypeSel = IsTypeSelected( ForegroundObjectType.ArmoredScout );
                        EndMessages( IsTypeSel );
                        return;
                    case 4: //panning & zooming
                        FromFilePrefix = "Bas_ZoomOut_";
                        SetTutorialMessageFromFile( 1 );
                        SetTutorialMessageFromFile( CommandColor, 2 );
                        SetTutorialMessageFromFile( StepColor, 3 );
                        SetTutorialMessageFromFile( 4 );
                        SetTutorialMessageFromFile( CommandColor, 5 );
                        SetTutorialMessageFromFile( 6 );

                        // Counts as zoomed out only when Zoom equals MaxZoom exactly. Any zoom
                        // level short of the maximum keeps the step pending.
                        bool IsZoomedOut = Game.Instance.Zoom == Game.Instance.MaxZoom;
                        EndMessages( IsZoomedOut );
                        return;
                    case 5: //info on panning & zooming
                        FromFilePrefix = "Bas_ZoomInfo_";
                        SetTutorialMessageFromFile( 1 );
                        SetTutorialMessageFromFile( TipColor, 2 );
                        SetTutorialMessageFromFile( 3 );
                        SetTutorialMessageFromFile( TipColor, 4 );
                        EndMessages(true);
                        return;
                    case 6: //move scout to enemy planet
                        FromFilePrefix = "Bas_MovScout_";
                        SetTutorialMessageFromFile( 1 );
                        // Messages 2 and 3 are assembled from two localized fragments, keys ending
                        // "a" and "b", with the enemy planet's name between them, rather than read
                        // as single numbered keys.
                        SetTutorialMessage( Language.CurrentTutorialSteps.GetValue( "Bas_MovScout_2a" ) + EnemyPlanet.Name + Language.CurrentTutorialSteps.GetValue( "Bas_MovScout_2b" ) );
                        SetTutorialMessage( CommandColor, Language.CurrentTutorialSteps.GetValue( "Bas_MovScout_3a" ) + EnemyPlanet.Name + Language.CurrentTutorialSteps.GetValue( "Bas_MovScout_3b" ) );
                        SetTutorialMessageFromFile( StepColor, 4 );

                        // Passes when a local ArmoredScout on the viewed planet has a destination
                        // near the wormhole that leads to EnemyPlanet. If no scout is moving
                        // there, it passes when a scout already sits near that wormhole.
                        bool Found = IsTypeMoving(ForegroundObjectType.ArmoredScout);
                        if(Found)
                        {
                            ForegroundObject Scout = GetShipOfTypeFromAnyPlanet( ForegroundObjectType.ArmoredScout );
                            // Distance from the scout's destination to the wormhole on
                            // PrimaryPlanet whose endpoint is EnemyPlanet. Example: a destination
                            // 800 units away keeps Found true; one 1,200 away resets it. If no
                            // wormhole links the two planets, the target point falls back to
                            // (0,0).
                            int Distance = Mat.ApproxDistanceBetweenPointsFast(Scout.DestinationPoint, FindWormholeLocationIn( PrimaryPlanet, EnemyPlanet ), 1000 );
                            if(Distance > 1000) Found = false;//allow the player to not drag entirely onto the planet... not ideal, but allow for a little sloppiness
                        }
                        else //try again
                        {
                            // Reached when no local scout is moving on the viewed planet. The
                            // first local scout found on any planet is then tested by its current
                            // position, so a scout that has already arrived at the wormhole still
                            // passes.
                            ForegroundObject Scout = GetShipOfTypeFromAnyPlanet(ForegroundObjectType.ArmoredScout);
                            int Distance = Mat.ApproxDistanceBetweenPointsFast(Scout.LocationCenter, FindWormholeLocationIn(PrimaryPlanet, EnemyPlanet), 1000);
                            if(Distance <= 1000) Found = true;//allow the player to not drag entirely onto the planet... not ideal, but allow for a little sloppiness
                        }
                        EndMessages( Found );
                        return;
                    case 7: //galaxy map
                        FromFilePrefix = "Bas_GalMap_";
                        SetTutorialMessageFromFile( 1 );
                        SetTutorialMessageFromFile( CommandColor, 2 );
                        SetTutorialMessageFromFile( 3 );

                        // Steps 7 and 8 use the same test. A player who stays in the galaxy view
                        // therefore sees step 8 pass as soon as it is posted.
                        EndMessages( Game.Instance.ShowGalaxyView );
                        return;
                    case 8: //galaxy map indicator
                        FromFilePrefix = "Bas_GalInfo_";
                        SetTutorialMessageFromFile( 1 );
                        SetTutorialMessageFromFile( CommandColor, 2 );
                        SetTutorialMessageFromFile( StepColor, 3 );
                        EndMessages( Game.Instance.ShowGalaxyView );
                        return;
                    case 9: //galaxy map drill-back
                        FromFilePrefix = "Bas_SwitchView_";
                        SetTutorialMessageFromFile( 1 );
                        SetTutorialMessageFromFile( CommandColor, 2 );
                        SetTutorialMessageFromFile( StepColor, 3 );
                        SetTutorialMessageFromFile( 4 );

                        // The opposite of the previous test: passes once the galaxy view has been
                        // closed again.
                        EndMessages( !Game.Instance.ShowGalaxyView );
                        return;
                    case 10: //double-click the scout
                        FromFilePrefix = "Bas_Scouting_";
                        SetTutorialMessage( Language.CurrentTutorialSteps.GetValue( "Bas_Scouting_1a" ) + EnemyPlanet.Name + Language.CurrentTutorialSteps.GetValue( "Bas_Scouting_1b"  ) );
                        SetTutorialMessageFromFile( CommandColor, 2 );
                        SetTutorialMessageFromFile( 3 );
                        SetTutorialMessageFromFile( CommandColor, 4 );
                        // Message 5 places EnemyPlanet's name twice, between three fragments
                        // ending "a", "b" and "c".
                        SetTutorialMessage( StepColor, Language.CurrentTutorialSteps.GetValue( "Bas_Scouting_5a" ) + EnemyPlanet.Name + Language.CurrentTutorialSteps.GetValue( "Bas_Scouting_5b"  ) + EnemyPlanet.Name + Language.CurrentTutorialSteps.GetValue( "Bas_Scouting_5c"  ) );

                        // Passes when a local scout on the viewed planet has a Wormhole command
                        // targeting EnemyPlanet, or when a local scout is already among
                        // EnemyPlanet's player units.
                        bool IsNearEnemyPlanetDest = IsTypeMovingToPlanet( ForegroundObjectType.ArmoredScout, EnemyPlanet );
                        bool IsNearEnemyPlanetExact = IsTypeOnPlanet( ForegroundObjectType.ArmoredScout, EnemyPlanet );
                        bool In = IsNearEnemyPlanetDest || IsNearEnemyPlanetExact;
                        EndMessages( In );
                        return;
                    case 11: //back to galaxy map
                        FromFilePrefix = "Bas_BackToGalMap_";
                        SetTutorialMessageFromFile( 1 );
                        SetTutorialMessageFromFile( CommandColor, 2 );

                        EndMessages( Game.Instance.ShowGalaxyView );
                        return;
                    case 12: //priorities
                        FromFilePrefix = "Bas_Priority_";
                        SetTutorialMessageFromFile( 1 );
                        SetTutorialMessageFromFile( CommandColor, 2 );

                        // Needs the local player's priority on EnemyPlanet to be exactly 9 and the
                        // priority input mode to be closed. The step stays pending while the
                        // player is still choosing, even if 9 is already set.
                        bool HasSetPriority = ( EnemyPlanet.PlanetPriorities[LocalPlayer.Number] == 9 && Game.Instance.InputMode != InputMode.PlanetPriority );
                        EndMessages( HasSetPriority );
                        return;
                case 13: //go back to enemy planet
                        // On the first call only: if the scout is not already on EnemyPlanet, it
                        // is moved there, placed at the wormhole leading back to PrimaryPlanet,
                        // and its commands cleared. After that the test below depends only on
                        // where the player is looking.
                        if(!IsProcessing)
                        {
                            ForegroundObject Scout = GetShipOfTypeFromAnyPlanet(ForegroundObjectType.ArmoredScout);
                            if(Scout.CurrentPlanet != EnemyPlanet)
                            {
                                Scout.SetCurrentPlanet(EnemyPlanet, true, true);
                                Scout.LocationCenter = FindWormholeLocationIn(EnemyPlanet, PrimaryPlanet);
                                Scout.ClearCommands(true, false, false, false);
                            }
                        }
                        FromFilePrefix = "Bas_GoToEnemy_";
                        SetTutorialMessageFromFile( 1 );
                        SetTutorialMessageFromFile( TipColor, 2 );
                        SetTutorialMessageFromFile( CommandColor, 3 );

                        // Passes when the player is viewing EnemyPlanet's own map rather than the
                        // galaxy view.
                        bool AtEnemyPlanet = EnemyPlanet == Game.Instance.LocalCurrentPlanetNonSim && !Game.Instance.ShowGalaxyView;
                        EndMessages( AtEnemyPlanet );
                        return;
                    case 14: //closing messages
                        FromFilePrefix = "Bas_1Closing_";
                        SetTutorialMessageFromFile( CommandColor, 1 );
                        SetTutorialMessageFromFile( 2 );
                        SetTutorialMessageFromFile( CommandColor, 3 );

                        EndMessages( true );
                        return;
                    default:
                        IsComplete = true;
                        return;
                }

            case TutorialType.Basic2:
                switch(InternalStepNumber)
                {
                    case 0://Set up resources
                        // Removes every SpaceDock and EngineerDroneII of any owner on all planets.
                        // It then adds one EngineerDrone at the primary planet's station, so the
                        // resource lessons start from a fixed set of builders.
                        RemoveAllShipsOfType(ForegroundObjectType.SpaceDock);
                        RemoveAllShipsOfType( ForegroundObjectType.EngineerDroneII );

                        ZenmevelPoint Loc = PrimaryPlanet.OrbitalCommandStation.LocationCenter;
                        AddShip(Loc.X, Loc.Y, PrimaryPlanet, ForegroundObjectType.EngineerDrone, LocalPlayer.Number);

                        IsComplete = true;
                        return;
                    case 1://Welcome
                        FromFilePrefix = "Bas_2Wel_";
                        SetTutorialMessageFromFile( CommandColor, 1 );
                        SetTutorialMessageFromFile( 2 );
                        SetTutorialMessageFromFile( TipColor, 3 );

                        EndMessages( true );
                        return;
                    case 2://Indicate R
                        FromFilePrefix = "Bas_RIndicate_";
                        SetTutorialMessageFromFile( CommandColor, 1 );
                        SetTutorialMessageFromFile( 2 );
                        SetTutorialMessageFromFile( CommandColor, 3 );
                        SetTutorialMessageFromFile( 4 );

                        EndMessages( true );
                        return;
                    case 3://Build labs
                        FromFilePrefix = "Bas_BuildLab_";
                        SetTutorialMessageFromFile( TipColor, 1 );
                        SetTutorialMessageFromFile( 2 );
                        // The command line quotes LocalPlayer.LastKnowledgePerEvent, read at the
                        // moment of the first call, between two localized fragments.
                        SetTutorialMessage( CommandColor, Language.CurrentTutorialSteps.GetValue( "Bas_BuildLab_3a" ) + LocalPlayer.LastKnowledgePerEvent + Language.CurrentTutorialSteps.GetValue( "Bas_BuildLab_3b"  ) );
                        SetTutorialMessageFromFile( StepColor, 4 );

                        // Three or more ScienceLab units belonging to the local player, counted
                        // across all planets by GetAllShipsOfTypeFromAnyPlanet, which does not
                        // look in cold storage.
                        bool HasLabs = GetAllShipsOfTypeFromAnyPlanet( ForegroundObjectType.ScienceLab ).Count >= 3;
                        EndMessages( HasLabs );
                        return;
                    case 4://Build eng
                        FromFilePrefix = "Bas_BuildEng_";
                        SetTutorialMessageFromFile( TipColor, 1 );
                        SetTutorialMessageFromFile( 2 );
                        SetTutorialMessageFromFile( CommandColor, 3 );
                        SetTutorialMessageFromFile( StepColor, 4 );

                        // Five or more local EngineerDrone units on any planet, using the same
                        // helper as the lab count.
                        bool HasEngs = GetAllShipsOfTypeFromAnyPlanet(ForegroundObjectType.EngineerDrone).Count >= 5;
                        EndMessages(HasEngs);
                        return;
                    case 5://Metal is poor
                        FromFilePrefix = "Bas_MetalPoor_";
                        SetTutorialMessageFromFile( TipColor, 1 );
                        SetTutorialMessageFromFile( CommandColor, 2 );
                        SetTutorialMessageFromFile( 3 );

                        EndMessages( true );
                        return;
                    case 6://build metl
                        FromFilePrefix = "Bas_BuildMetl_";
                        SetTutorialMessageFromFile( CommandColor, 1 );
                        SetTutorialMessageFromFile( StepColor, 2 );
                        SetTutorialMessageFromFile( CommandColor, 3 );

                        // Any one harvester from the three MetalHarvester tiers, owned locally on
                        // any planet, is enough to pass.
                        bool HasMetl = (GetAllShipsOfTypeFromAnyPlanet(ForegroundObjectType.MetalHarvester).Count > 0 || GetAllShipsOfTypeFromAnyPlanet(ForegroundObjectType.MetalHarvesterII).Count > 0) || (GetAllShipsOfTypeFromAnyPlanet(ForegroundObjectType.MetalHarvesterIII).Count > 0);
                        EndMessages( HasMetl );
                        return;
                    case 7://General statement
                        // Steps 7 and 8 post nothing and complete at once. Given the two-pass
                        // limit in Process, both are passed over within a single call, and step 9
                        // appears on the call after.
                        IsComplete = true;
                        return;
                    case 8://Building intel ops
                        IsComplete = true;
                        return;
                    case 9://Move labs out:
                        if( !IsProcessing )
                        {
                            // One-time top-up that sets the primary planet's knowledge counter for
                            // this player to 3000 and adds the difference to StoredKnowledge.
                            // Example: with 1,200 already drawn from the planet, 1,800 is added. A
                            // counter above 3000 gives a negative difference, which is subtracted.
                            int Knowledge = 3000 - LocalPlayer.KnowledgeFromPlanets[PrimaryPlanet.PlanetNumber];
                            LocalPlayer.StoredKnowledge += Knowledge;
                            LocalPlayer.KnowledgeFromPlanets[PrimaryPlanet.PlanetNumber] = 3000;
                        }
                        FromFilePrefix = "Bas_MoveLabs_";
                        SetTutorialMessageFromFile( TipColor, 1 );
                        // 3000 formatted with the "#,##0" pattern, which inserts the current
                        // culture's group separator, for example "3,000".
                        SetTutorialMessage( Language.CurrentTutorialSteps.GetValue("Bas_MoveLabs_2a") + (3000).ToString("#,##0") + Language.CurrentTutorialSteps.GetValue("Bas_MoveLabs_2b" ) );
                        SetTutorialMessageFromFile( CommandColor, 3 );
                        SetTutorialMessageFromFile( StepColor, 4 );
                        SetTutorialMessageFromFile( CommandColor, 5 );
                        SetTutorialMessageFromFile( StepColor, 6 );

                        // Passes with three or more local ScienceLabs on any planet carrying a
                        // Wormhole command. Failing that, it passes once LastKnowledgePerEvent is
                        // above zero.
                        bool IsMovingTo = (GetAllShipsOfTypeFromAnyPlanetWithWormholePath(ForegroundObjectType.ScienceLab).Count >= 3);
                        if(!IsMovingTo) IsMovingTo = LocalPlayer.LastKnowledgePerEvent > 0;
                        EndMessages( IsMovingTo );
                        return;
                    case 10://Select one labs
                        FromFilePrefix = "Bas_SelLab_";
                        SetTutorialMessageFromFile( TipColor, 1 );
                        SetTutorialMessageFromFile( CommandColor, 2 );
                        SetTutorialMessageFromFile( StepColor, 3 );
                        SetTutorialMessageFromFile( 4 );

                        // Selection test on the viewed planet, of any owner, for a ScienceLab.
                        bool IsTypeSel = IsTypeSelected(ForegroundObjectType.ScienceLab);
                        EndMessages(IsTypeSel);
                        return;
                    case 11://Research cash
                        FromFilePrefix = "Bas_Research_";
                        SetTutorialMessageFromFile( TipColor, 1 );
                        SetTutorialMessageFromFile( 2 );
                        SetTutorialMessageFromFile( CommandColor, 3 );
                        SetTutorialMessageFromFile( StepColor, 4 );

                        // Waits until UnlockHarvesterExoShield appears among the local player's
                        // unlocked tech types.
                        bool HasShield = LocalPlayer.UnlockedTechTypes.Contains(TechType.UnlockHarvesterExoShield);
                        EndMessages( HasShield );
                        return;
                    case 12: //Exo on metal
                        if(!IsProcessing)
                        {
                            // One-time grant: stored metal rises by the HarvesterExoShield's
                            // MetalCost. The cost is looked up in the local player's UnitTypes,
                            // using the enum value as the index.
                            ForegroundUnitType Exo = LocalPlayer.UnitTypes[ (int)ForegroundObjectType.HarvesterExoShield ];
                            LocalPlayer.StoredMetal += Exo.MetalCost;
                        }
                        FromFilePrefix = "Bas_BuildExo_";
                        SetTutorialMessageFromFile( TipColor, 1 );
                        SetTutorialMessageFromFile( 2 );
                        SetTutorialMessageFromFile( TipColor, 3 );
                        SetTutorialMessageFromFile( CommandColor, 4 );

                        // Passes once at least one local HarvesterExoShield exists on any planet.
                        bool HasExo = GetAllShipsOfTypeFromAnyPlanet(ForegroundObjectType.HarvesterExoShield).Count > 0;
                        EndMessages(HasExo);
                        return;
                    case 13: //Reactor on energy
                        FromFilePrefix = "Bas_BuildReac_";
                        SetTutorialMessageFromFile( CommandColor, 1 );
                        SetTutorialMessageFromFile( 2 );
                        SetTutorialMessageFromFile( CommandColor, 3 );
                        SetTutorialMessageFromFile( StepColor, 4 );
                        SetTutorialMessageFromFile( TipColor, 5 );

                        // Passes once at least one local MatterConverter exists on any planet.
                        bool HasConv = GetAllShipsOfTypeFromAnyPlanet(ForegroundObjectType.MatterConverter).Count > 0;
                        EndMessages(HasConv);
                        return;
                    case 14://closing
                        FromFilePrefix = "Bas_2Closing_";
                        SetTutorialMessageFromFile( CommandColor, 1 );
                        SetTutorialMessageFromFile( 2 );
                        SetTutorialMessageFromFile( TipColor, 3 );
                        EndMessages(true);
                        return;
                    default:
                        IsComplete = true;
                        return;
                }

            case TutorialType.Basic3:
                switch(InternalStepNumber)
                {
                    case 0:
                    {
                        // Builds the whole map for this lesson in one call, drawing every random
                        // value from the simulation random source, Game.Instance.GameRandomSim.
                        // Basic4 step 0 repeats this setup exactly.
                        MersenneTwister Rand = Game.Instance.GameRandomSim;
                        int LastAI = 0;
                        Planet P = null;
                        for( int i = 0; i < Game.Instance.planets.Count; i++ )
                        {
                            P=Game.Instance.planets[i];
                            // Every planet with a negative ControllingPlayer gets an
                            // OrbitalCommandStationAI at random coordinates between -10000 and
                            // 10000 and a WarpGate at its orbital command station. Both are owned
                            // by player 8, because AddShip maps the owner 1 to 8.
                            if(P.ControllingPlayer < 0)//AI
                            {
                                AddShip( Rand.Next(-10000,10000), Rand.Next(-10000,10000), P, ForegroundObjectType.OrbitalCommandStationAI, 1 );

                                AddShip( P.OrbitalCommandStation.LocationCenter.X, P.OrbitalCommandStation.LocationCenter.Y, P, ForegroundObjectType.WarpGate, 1 );

                                // LastAI counts AI planets in list order. The first gets 20
                                // Fighters, the second 20 Bombers, the third none, the fourth 20
                                // FighterII and the fifth 20 BomberIII. Any later AI planet gets
                                // only the station and the gate.
                                switch(LastAI)
                                {
                                    case 0:
                                        for(int BigNumber = 0; BigNumber < 20; BigNumber++)
                                        {
                                            AddShip( P.OrbitalCommandStation.LocationCenter.X, P.OrbitalCommandStation.LocationCenter.Y, P, ForegroundObjectType.Fighter, 1 );
                                        }
                                        break;
                                    case 1:
                                        for(int BigNumber = 0; BigNumber < 20; BigNumber++)
                                        {
                                            AddShip( P.OrbitalCommandStation.LocationCenter.X, P.OrbitalCommandStation.LocationCenter.Y, P, ForegroundObjectType.Bomber, 1 );
                                        }
                                        break;
                                    case 2:
                                        break;
                                    case 3:
                                        for(int BigNumber = 0; BigNumber < 20; BigNumber++)
                                        {
                                            AddShip( P.OrbitalCommandStation.LocationCenter.X, P.OrbitalCommandStation.LocationCenter.Y, P, ForegroundObjectType.FighterII, 1 );
                                        }
                                        break;
                                    case 4:
                                        for(int BigNumber = 0; BigNumber < 20; BigNumber++)
                                        {
                                            AddShip( P.OrbitalCommandStation.LocationCenter.X, P.OrbitalCommandStation.LocationCenter.Y, P, ForegroundObjectType.BomberIII, 1 );
                                        }
                                        break;
                                }
                                LastAI++;
                            }
                        }

                        //planet to take
                        for(int BigNumber = 0; BigNumber < 30; BigNumber++)
                        {
                            // PlanetToTake receives 30 FighterII at its station, in addition to
                            // anything placed above if it is itself an AI planet.
                            AddShip( PlanetToTake.OrbitalCommandStation.LocationCenter.X, PlanetToTake.OrbitalCommandStation.LocationCenter.Y, PlanetToTake, ForegroundObjectType.FighterII, 1 );
                        }
                        //enemy planet
                        for(int BigNumber = 0; BigNumber < 30; BigNumber++)
                        {
                            // EnemyPlanet receives 30 each of FighterIV, BomberIV and CruiserIV,
                            // 90 ships in all, at its station.
                            AddShip( EnemyPlanet.OrbitalCommandStation.LocationCenter.X, EnemyPlanet.OrbitalCommandStation.LocationCenter.Y, EnemyPlanet, ForegroundObjectType.FighterIV, 1 );
                        }
                        for(int BigNumber = 0; BigNumber < 30; BigNumber++)
                        {
                            AddShip( EnemyPlanet.OrbitalCommandStation.LocationCenter.X, EnemyPlanet.OrbitalCommandStation.LocationCenter.Y, EnemyPlanet, ForegroundObjectType.BomberIV, 1 );
                        }
                        for(int BigNumber = 0; BigNumber < 30; BigNumber++)
                        {
                            AddShip( EnemyPlanet.OrbitalCommandStation.LocationCenter.X, EnemyPlanet.OrbitalCommandStation.LocationCenter.Y, EnemyPlanet, ForegroundObjectType.CruiserIV, 1 );
                        }

                        // An AdvancedResearchStation offset by (-2000, -15000) from PlanetToTake's
                        // station. The returned object anchors 30 MissileShipII, which step 14
                        // later checks for.
                        ForegroundObject StartingArs = AddShip( PlanetToTake.OrbitalCommandStation.LocationCenter.X - 2000, PlanetToTake.OrbitalCommandStation.LocationCenter.Y - 15000, PlanetToTake, ForegroundObjectType.AdvancedResearchStation, 1 );
                        for(int BigNumber = 0; BigNumber < 30; BigNumber++)
                        {
                            AddShip( StartingArs.LocationCenter.X, StartingArs.LocationCenter.Y, PlanetToTake, ForegroundObjectType.MissileShipII, 1 );
                        }
                        // A DataCenter at PlanetToTake's station. Step 13 waits until player 8 has
                        // no DataCenters left.
                        AddShip( PlanetToTake.OrbitalCommandStation.LocationCenter.X, PlanetToTake.OrbitalCommandStation.LocationCenter.Y, PlanetToTake, ForegroundObjectType.DataCenter, 1 );

                        // An AdvancedFactory offset by (+12000, +8000) from the station. Its
                        // position anchors 30 Bombers, the kind step 11 waits to see gone.
                        ForegroundObject StartingFactory = AddShip( PlanetToTake.OrbitalCommandStation.LocationCenter.X + 12000, PlanetToTake.OrbitalCommandStation.LocationCenter.Y + 8000, PlanetToTake, ForegroundObjectType.AdvancedFactory, 1 );
                        for(int BigNumber = 0; BigNumber < 30; BigNumber++)
                        {
                            AddShip( StartingFactory.LocationCenter.X, StartingFactory.LocationCenter.Y, PlanetToTake, ForegroundObjectType.Bomber, 1 );
                        }

                        // Setup completes silently, so the welcome step runs in the same call.
                        IsComplete = true;
                        return;
                    }
                    case 1:
                        FromFilePrefix = "Bas_3Wel_";
                        SetTutorialMessageFromFile( CommandColor, 1 );
                        SetTutorialMessageFromFile( 2 );
                        EndMessages( true );
                        return;
                    case 2:
                        FromFilePrefix = "Bas_BuildMobl_";
                        SetTutorialMessageFromFile( CommandColor, 1 );
                        SetTutorialMessageFromFile( 2 );
                        // The command line places PlanetToTake's name between two localized
                        // fragments.
                        SetTutorialMessage( CommandColor, Language.CurrentTutorialSteps.GetValue( "Bas_BuildMobl_3a" ) + PlanetToTake.Name + Language.CurrentTutorialSteps.GetValue( "Bas_BuildMobl_3b"  ) );
                        SetTutorialMessageFromFile( StepColor, 4 );
                        SetTutorialMessageFromFile( CommandColor, 5 );

                        // Needs at least one local EngineerDrone and at least one local
                        // MobileBuilder, each on any planet.
                        bool WasBuilt = GetAllShipsOfTypeFromAnyPlanet( ForegroundObjectType.EngineerDrone ).Count > 0 && GetAllShipsOfTypeFromAnyPlanet(ForegroundObjectType.MobileBuilder).Count > 0;
                        EndMessages(WasBuilt);
                        return;

                    case 3:
                        FromFilePrefix = "Bas_Mission_";
                        SetTutorialMessageFromFile( TipColor, 1 );
                        SetTutorialMessageFromFile( TipColor, 2 );
                        SetTutorialMessageFromFile( 3 );
                        SetTutorialMessageFromFile( CommandColor, 4 );
                        SetTutorialMessageFromFile( StepColor, 5 );

                        // Flag owned by the stats window, read on each call, so the step passes as
                        // soon as the objectives have been viewed.
                        bool IsViewed = InGameStatsWindow.Instance.HasViewedObjectives;
                        EndMessages(IsViewed);
                        return;

                     case 4:
                        FromFilePrefix = "Bas_PlanetSum_";
                        SetTutorialMessageFromFile( TipColor, 1 );
                        SetTutorialMessageFromFile( 2 );
                        SetTutorialMessageFromFile( CommandColor, 3 );
                        SetTutorialMessageFromFile( StepColor, 4 );

                        // Flag owned by the planetary summary window that turns true after a
                        // mouseover event.
                        bool Viewed = PlanetarySummaryWindow.Instance.HasHadMouseoverEvent;
                        EndMessages(Viewed);
                        return;

                    case 5:
                        FromFilePrefix = "Bas_BuildMili_";
                        SetTutorialMessageFromFile( TipColor, 1 );
                        SetTutorialMessageFromFile( 2 );
                        SetTutorialMessageFromFile( CommandColor, 3 );
                        SetTutorialMessageFromFile( StepColor, 4 );
                        SetTutorialMessageFromFile( CommandColor, 5 );
                        SetTutorialMessageFromFile( StepColor, 6 );

                        // Requires one each of Fighter, Bomber and MissileShip owned locally.
                        // Other tiers of these ships do not count.
                        bool BuiltMili = GetAllShipsOfTypeFromAnyPlanet( ForegroundObjectType.Fighter ).Count > 0 && GetAllShipsOfTypeFromAnyPlanet( ForegroundObjectType.Bomber ).Count > 0 && GetAllShipsOfTypeFromAnyPlanet( ForegroundObjectType.MissileShip ).Count > 0;
                        EndMessages(BuiltMili);
                        return;
                    case 6:
                        FromFilePrefix = "Bas_DockLoop_";
                        SetTutorialMessageFromFile( TipColor, 1 );
                        SetTutorialMessageFromFile( 2 );
                        SetTutorialMessageFromFile( CommandColor, 3 );
                        SetTutorialMessageFromFile( StepColor, 4 );
                        SetTutorialMessageFromFile( CommandColor, 5 );
                        SetTutorialMessageFromFile( StepColor, 6 );
                        SetTutorialMessageFromFile( 7 );

                        bool BoughtCorrectly = false;
                        // Only the first local SpaceDock found in planet order is examined. Its
                        // queue must hold a Bomber item with NumberScheduled exactly 1 and a
                        // Fighter item with exactly 5, and looping must be on. Other items in the
                        // queue are ignored.
                        ForegroundObject Dock = GetShipOfTypeFromAnyPlanet( ForegroundObjectType.SpaceDock );
                        if(Dock != null && Dock.BuyQueue != null)
                        {
                            bool GotBomber = false;
                            bool GotFighter = false;
                            foreach(BuyQueueItem Item in Dock.BuyQueue)
                            {
                                // Each item is checked independently, so several Bomber entries
                                // are fine as long as one of them is scheduled exactly 1.
                                if(Item.TypeToBuild == ForegroundObjectType.Bomber && Item.NumberScheduled == 1) GotBomber = true;
                                if(Item.TypeToBuild == ForegroundObjectType.Fighter && Item.NumberScheduled == 5) GotFighter = true;
                            }
                            if(GotBomber && GotFighter && Dock.IsBuyQueueLooping) BoughtCorrectly = true;
                        }

                        EndMessages(BoughtCorrectly);
                        return;
                    case 7:
                        FromFilePrefix = "Bas_DockPause_";
                        SetTutorialMessageFromFile( TipColor, 1 );
                        SetTutorialMessageFromFile( 2 );
                        SetTutorialMessageFromFile( CommandColor, 3 );
                        SetTutorialMessageFromFile( StepColor, 4 );
                        SetTutorialMessageFromFile( 5 );

                        bool Paused = false;
                        ForegroundObject DockA = GetShipOfTypeFromAnyPlanet( ForegroundObjectType.SpaceDock );
                        if(DockA != null && DockA.BuyQueue != null)
                        {
                            // Paused means IsBuyQueueEnabled is false on that same first dock. A
                            // dock without a queue, or no dock at all, keeps the step pending.
                            if(!DockA.IsBuyQueueEnabled) Paused = true;
                        }

                        EndMessages( Paused );
                        return;
                        
                    case 8:
                        if( !IsProcessing )
                        {
                            // One-time grant of 160000 metal on the step's first call.
                            LocalPlayer.StoredMetal += 160000;
                        }
                        FromFilePrefix = "Bas_Beachhead_";
                        // Both lines embed PlanetToTake's name; the second line uses it twice
                        // among three fragments.
                        SetTutorialMessage( CommandColor, Language.CurrentTutorialSteps.GetValue( "Bas_Beachhead_1a" ) + PlanetToTake.Name + Language.CurrentTutorialSteps.GetValue( "Bas_Beachhead_1b"  ) );
                        SetTutorialMessage( StepColor, Language.CurrentTutorialSteps.GetValue( "Bas_Beachhead_2a" ) + PlanetToTake.Name + Language.CurrentTutorialSteps.GetValue( "Bas_Beachhead_2b"  ) + PlanetToTake.Name + Language.CurrentTutorialSteps.GetValue( "Bas_Beachhead_2c"  ) );
                        SetTutorialMessageFromFile( 3 );


                        // Needs both a SpaceDock and a StarshipConstructor on PlanetToTake for
                        // LocalPlayer.Number. They are counted by GetAllShipsOfTypeFromPlanet,
                        // which also looks in cold storage.
                        bool Target = GetAllShipsOfTypeFromPlanet(ForegroundObjectType.SpaceDock, PlanetToTake, LocalPlayer.Number).Count > 0 && GetAllShipsOfTypeFromPlanet(ForegroundObjectType.StarshipConstructor, PlanetToTake, LocalPlayer.Number).Count > 0;
                        EndMessages( Target );
                        return;
                    case 9:
                        if( !IsProcessing )
                        {
                            // One-time reinforcements for player 0, placed at the first
                            // StarshipConstructor found, or at PlanetToTake's wormhole from
                            // PrimaryPlanet when there is none. They are one LightStarship and 70
                            // each of FighterIII, BomberIII and Cruiser, 211 ships in total.
                            ForegroundObject NearbyAsc = GetShipOfTypeFromAnyPlanet(ForegroundObjectType.StarshipConstructor);
                            ZenmevelPoint Spot = NearbyAsc != null ? NearbyAsc.LocationCenter : FindWormholeLocationIn(PlanetToTake, PrimaryPlanet);
                            AddShip(Spot.X, Spot.Y, PlanetToTake, ForegroundObjectType.LightStarship, 0);
                            for(int BigNumber = 0; BigNumber < 70; BigNumber++)
                            {
                                AddShip(Spot.X, Spot.Y, PlanetToTake, ForegroundObjectType.FighterIII, 0);
                            }
                            for(int BigNumber = 0; BigNumber < 70; BigNumber++)
                            {
                                AddShip(Spot.X, Spot.Y, PlanetToTake, ForegroundObjectType.BomberIII, 0);
                            }
                            for(int BigNumber = 0; BigNumber < 70; BigNumber++)
                            {
                                AddShip(Spot.X, Spot.Y, PlanetToTake, ForegroundObjectType.Cruiser, 0);
                            }
                        }
                         FromFilePrefix = "Bas_BuildClny_";
                        SetTutorialMessageFromFile( TipColor, 1 );
                        SetTutorialMessageFromFile( CommandColor, 2 );
                        SetTutorialMessageFromFile( StepColor, 3 );
                        SetTutorialMessage( Language.CurrentTutorialSteps.GetValue( "Bas_BuildClny_4a" ) + PlanetToTake.Name + Language.CurrentTutorialSteps.GetValue( "Bas_BuildClny_4b"  ) );

                        // Passes once at least one local ColonyShip exists on any planet.
                        bool Clny = GetAllShipsOfTypeFromAnyPlanet(ForegroundObjectType.ColonyShip).Count > 0;
                        EndMessages( Clny );
                        return;
                     case 10:
                        FromFilePrefix = "Bas_CommStn_";
                        SetTutorialMessageFromFile( TipColor, 1 );
                        SetTutorialMessageFromFile( 2 );
                        EndMessages( true );
                        return;
                    case 11:
                        FromFilePrefix = "Bas_AttackA_";
                        SetTutorialMessage( CommandColor, Language.CurrentTutorialSteps.GetValue( "Bas_AttackA_1a" ) + PlanetToTake.Name + Language.CurrentTutorialSteps.GetValue( "Bas_AttackA_1b"  ) );
                        SetTutorialMessageFromFile( 2 );
                        SetTutorialMessageFromFile( CommandColor, 3 );

                        // Scans PlanetToTake's TeamUnits[0] rollup. The step passes once its
                        // EnemyMilitary holds no Bomber of any origin.
                        PlanetUnitRollup Units = PlanetToTake.TeamUnits[0];
                        bool BombersShot = true;
                        foreach( ForegroundObject Mil in Units.EnemyMilitary )
                        {
                            if( Mil.UnitData.Immutable.Type == ForegroundObjectType.Bomber )
                            {
                                BombersShot = false;
                                break;
                            }
                        }
                        EndMessages(BombersShot);
                        return;
                    case 12:
                        FromFilePrefix = "Bas_AttackB_";
                        SetTutorialMessage( CommandColor, Language.CurrentTutorialSteps.GetValue( "Bas_AttackB_1a" ) + PlanetToTake.Name + Language.CurrentTutorialSteps.GetValue( "Bas_AttackB_1b"  ) );
                        SetTutorialMessageFromFile( 2 );
                        SetTutorialMessageFromFile( CommandColor, 3 );
                        SetTutorialMessageFromFile( StepColor, 4 );

                        // Requires the station to be gone or owned by the local player, and no
                        // warp gates left on the planet. Only then is the enemy military scanned,
                        // and any FighterII remaining keeps the step pending.
                        bool ConqueredA = (PlanetToTake.OrbitalCommandStation == null || PlanetToTake.OrbitalCommandStation.UnitData.PlayerNumber == LocalPlayer.Number) && PlanetToTake.FgWarpGates.Count == 0;
                        if(ConqueredA)
                        {
                            PlanetUnitRollup UnitsB = PlanetToTake.TeamUnits[0];
                            foreach( ForegroundObject Mil in UnitsB.EnemyMilitary )
                            {
                                if( Mil.UnitData.Immutable.Type == ForegroundObjectType.FighterII )
                                {
                                    ConqueredA = false;
                                    break;
                                }
                            }
                        }
                        EndMessages(ConqueredA);
                        return;
                    case 13:
                        FromFilePrefix = "Bas_AIProg_";
                        SetTutorialMessageFromFile( TipColor, 1 );
                        SetTutorialMessageFromFile( 2 );
                        SetTutorialMessageFromFile( TipColor, 3 );
                        SetTutorialMessageFromFile( CommandColor, 4 );
                        SetTutorialMessageFromFile( 5 );

                        // players[8] is the owner every positive AddShip owner maps to. The step
                        // passes once that player has no DataCenters left anywhere.
                        bool Hacked = Game.Instance.players[8].DataCenters.Count == 0;
                        EndMessages(Hacked);
                        return;
                    case 14:
                        FromFilePrefix = "Bas_AttackC_";
                        SetTutorialMessage( CommandColor, Language.CurrentTutorialSteps.GetValue( "Bas_AttackC_1a" ) + PlanetToTake.Name + Language.CurrentTutorialSteps.GetValue( "Bas_AttackC_1b"  ) );
                        SetTutorialMessageFromFile( 2 );
                        SetTutorialMessageFromFile( CommandColor, 3 );
                        SetTutorialMessageFromFile( StepColor, 4 );

                        PlanetUnitRollup UnitsC = PlanetToTake.TeamUnits[0];
                        bool BombersShotC = true;
                        foreach( ForegroundObject Mil in UnitsC.EnemyMilitary )
                        {
                            // Same scan as step 11, this time for the MissileShipII placed at the
                            // research station during setup.
                            if( Mil.UnitData.Immutable.Type == ForegroundObjectType.MissileShipII )
                            {
                                BombersShotC = false;
                                break;
                            }
                        }
                        EndMessages(BombersShotC);
                        return;
                    case 16:
                        FromFilePrefix = "Bas_Capture_";
                        SetTutorialMessageFromFile( CommandColor, 1 );
                        SetTutorialMessageFromFile( 2 );
                        SetTutorialMessageFromFile( TipColor, 3 );
                        SetTutorialMessageFromFile( 4 );


                        // While PlanetToTake is held by player 0, each call refills its station's
                        // stored build resources to the station's full MetalCost. The refill
                        // repeats every call until Enter is pressed.
                        bool Captured = PlanetToTake.ControllingPlayer == 0;
                        if(Captured && PlanetToTake.OrbitalCommandStation != null )
                        {
                            PlanetToTake.OrbitalCommandStation.SetStoredBuildResources( (FInt)PlanetToTake.OrbitalCommandStation.UnitData.MetalCost, false );
                        }
                        EndMessages( Captured );
                        return;
                    case 17:
                        // Finds the first unlocked bonus ship type that has data, and its level-1
                        // prototype. With nothing unlocked, TypeName stays empty and Type stays
                        // None. If a type has data but no level-1 prototype, the name is filled
                        // but Type stays None.
                        string TypeName = "";
                        ForegroundObjectType Type = ForegroundObjectType.None;
                        foreach( ShipType Sht in LocalPlayer.UnlockedBonusShipTypes )
                        {
                            ShipTypeData S = ShipTypeData.Dictionary[(int)Sht];
                            if(S != null)
                            {
                                TypeName = S.Name;
                                // Null prototype slots are skipped. The inner break stops at the
                                // first level-1 match, and the outer break means only the first
                                // unlocked type with data is ever considered.
                                foreach(ForegroundObject FG in DatabaseContent.FgPrototypes)
                                {
                                    if(FG == null)
                                    {
                                        continue;
                                    }
                                    if( FG.UnitData.Immutable.ShipType == Sht && FG.UnitData.Immutable.ShipLevel == 1 )
                                    {
                                        Type = FG.UnitData.Immutable.Type;
                                        break;
                                    }
                                }
                                break;
                            }

                        }
                        FromFilePrefix = "Bas_ARSInfo_";
                        SetTutorialMessageFromFile( TipColor, 1 );
                        SetTutorialMessage( Language.CurrentTutorialSteps.GetValue( "Bas_ARSInfo_2a" ) + TypeName + Language.CurrentTutorialSteps.GetValue( "Bas_ARSInfo_2b"  ) );
                        SetTutorialMessageFromFile( TipColor, 3 );
                        SetTutorialMessageFromFile( 4 );
                        SetTutorialMessage( CommandColor, Language.CurrentTutorialSteps.GetValue( "Bas_ARSInfo_5a" ) + TypeName + Language.CurrentTutorialSteps.GetValue( "Bas_ARSInfo_5b"  ) + PlanetToTake.Name + Language.CurrentTutorialSteps.GetValue( "Bas_ARSInfo_5c"  ) );
                        SetTutorialMessageFromFile( 6 );

                        // The goal is half the type's effective ship cap, but at least 1, using a
                        // cap of 2 when Type is None. Example: a cap of 7 gives 3 through integer
                        // division, and a cap of 1 gives 0, which is raised to 1. With Type None
                        // the step passes immediately.
                        int Cap = 2;
                        if(Type != ForegroundObjectType.None)
                        {
                            Cap = DatabaseContent.UnitTypes[(int)Type].GetEffectiveShipCap(null, true);
                        }
                        int Min = Cap / 2;
                        if(Min < 1) Min = 1;
                        // Counts units of that type on PlanetToTake for LocalPlayer.Number, cold
                        // storage included.
                        EndMessages(Type == ForegroundObjectType.None || GetAllShipsOfTypeFromPlanet(Type, PlanetToTake, LocalPlayer.Number).Count >= Min);
                        return;
                    case 18:
                        Planet FriendlyPlanet = null;
                        foreach( Planet P in PlanetToTake.LinkedPlanets )
                        {
                            // Keeps the last linked planet, in LinkedPlanets order, that is not
                            // the local player's home. Its name is quoted in message 5.
                            if(P.PlayerHomePlanet != LocalPlayer.Number) FriendlyPlanet = P;
                        }
                        FromFilePrefix = "Bas_AdvFactory_";
                        SetTutorialMessageFromFile( TipColor, 1 );
                        SetTutorialMessageFromFile( 2 );
                        SetTutorialMessageFromFile( TipColor, 3 );
                        SetTutorialMessageFromFile( 4 );
                        SetTutorialMessage( CommandColor, Language.CurrentTutorialSteps.GetValue( "Bas_AdvFactory_5a" ) + FriendlyPlanet.Name + Language.CurrentTutorialSteps.GetValue( "Bas_AdvFactory_5b"  ));
                        SetTutorialMessageFromFile( 6 );
                        SetTutorialMessageFromFile( 7 );
                        SetTutorialMessage( CommandColor, Language.CurrentTutorialSteps.GetValue( "Bas_AdvFactory_8a" ) + PlanetToTake.Name + Language.CurrentTutorialSteps.GetValue( "Bas_AdvFactory_8b"  ));

                        // Counts free-roaming units in PlanetToTake's TeamUnits[0] AlliedMilitary.
                        // Twenty or more passes.
                        PlanetUnitRollup PU = PlanetToTake.TeamUnits[0];
                        int Count = 0;
                        foreach( ForegroundObject FG in PU.AlliedMilitary )
                        {
                            if(FG.IsFreeRoaming)
                            {
                                Count++;
                            }
                        }
                        EndMessages(Count >= 20);
                        return;
                    case 19:
                    {
                        // Schedules on the first call only, and only if no wave is inbound
                        // anywhere. A wave left over from earlier therefore prevents a new one.
                        if(!IsProcessing && Game.Instance.InboundWaves.Count == 0)
                        {
                            int FromPlanetNumber = 0;
                            foreach(Planet P in PlanetToTake.LinkedPlanets)
                            {
                                // The source is the last linked planet that is not the local home,
                                // or planet number 0 if every linked planet is.
                                if(P.PlayerHomePlanet != LocalPlayer.Number) FromPlanetNumber = P.PlanetNumber;
                            }
                            // Forty Fighters aimed at PlanetToTake, arriving 10 game seconds after
                            // the current one.
                            Helper_ScheduleTutorialWave(FromPlanetNumber, PlanetToTake.PlanetNumber, Game.Instance.GameSecond + 10, ForegroundObjectType.Fighter, 40);
                        }

                        FromFilePrefix = "Bas_3Defense_";
                        SetTutorialMessageFromFile( CommandColor, 1 );
                        SetTutorialMessageFromFile( 2 );

                        // Passes when no inbound wave remains anywhere and no Fighters of player 8
                        // are on PlanetToTake. The owner 1 maps to 8, and cold storage is included
                        // in the count.
                        bool Got = Game.Instance.InboundWaves.Count == 0 && GetAllShipsOfTypeFromPlanet(ForegroundObjectType.Fighter, PlanetToTake, 1).Count == 0;
                        EndMessages(Got);
                        return;
                    }
                    case 20:
                        FromFilePrefix = "Bas_3Salvage_";
                        SetTutorialMessageFromFile( CommandColor, 1 );
                        SetTutorialMessageFromFile( 2 );
                        SetTutorialMessageFromFile( TipColor, 3 );

                        EndMessages(true);
                        return;
                    case 21:
                        FromFilePrefix = "Bas_3Closing_";
                        SetTutorialMessageFromFile( CommandColor, 1 );
                        SetTutorialMessageFromFile( 2 );

                        EndMessages(true);
                        return;
                    default:
                        IsComplete = true;
                        return;
                }

            case TutorialType.Basic4:
                switch(InternalStepNumber)
                {
                    case 0:
                    {
                        // Identical map setup to Basic3 step 0, unit for unit, drawing from the
                        // same simulation random source.
                        MersenneTwister Rand = Game.Instance.GameRandomSim;
                        int LastAI = 0;
                        Planet P = null;
                        for( int i = 0; i < Game.Instance.planets.Count; i++ )
                        {
                            P=Game.Instance.planets[i];
                            if(P.ControllingPlayer < 0)//AI
                            {
                                AddShip( Rand.Next(-10000,10000), Rand.Next(-10000,10000), P, ForegroundObjectType.OrbitalCommandStationAI, 1 );

                                AddShip( P.OrbitalCommandStation.LocationCenter.X, P.OrbitalCommandStation.LocationCenter.Y, P, ForegroundObjectType.WarpGate, 1 );

                                switch(LastAI)
                                {
                                    case 0:
                                        for(int BigNumber = 0; BigNumber < 20; BigNumber++)
                                        {
                                            AddShip( P.OrbitalCommandStation.LocationCenter.X, P.OrbitalCommandStation.LocationCenter.Y, P, ForegroundObjectType.Fighter, 1 );
                                        }
                                        break;
                                    case 1:
                                        for(int BigNumber = 0; BigNumber < 20; BigNumber++)
                                        {
                                            AddShip( P.OrbitalCommandStation.LocationCenter.X, P.OrbitalCommandStation.LocationCenter.Y, P, ForegroundObjectType.Bomber, 1 );
                                        }
                                        break;
                                    case 2:
                                        break;
                                    case 3:
                                        for(int BigNumber = 0; BigNumber < 20; BigNumber++)
                                        {
                                            AddShip( P.OrbitalCommandStation.LocationCenter.X, P.OrbitalCommandStation.LocationCenter.Y, P, ForegroundObjectType.FighterII, 1 );
                                        }
                                        break;
                                    case 4:
                                        for(int BigNumber = 0; BigNumber < 20; BigNumber++)
                                        {
                                            AddShip( P.OrbitalCommandStation.LocationCenter.X, P.OrbitalCommandStation.LocationCenter.Y, P, ForegroundObjectType.BomberIII, 1 );
                                        }
                                        break;
                                }
                                LastAI++;
                            }
                        }

                        //planet to take
                        for(int BigNumber = 0; BigNumber < 30; BigNumber++)
                        {
                            AddShip( PlanetToTake.OrbitalCommandStation.LocationCenter.X, PlanetToTake.OrbitalCommandStation.LocationCenter.Y, PlanetToTake, ForegroundObjectType.FighterII, 1 );
                        }
                        //enemy planet
                        for(int BigNumber = 0; BigNumber < 30; BigNumber++)
                        {
                            AddShip( EnemyPlanet.OrbitalCommandStation.LocationCenter.X, EnemyPlanet.OrbitalCommandStation.LocationCenter.Y, EnemyPlanet, ForegroundObjectType.FighterIV, 1 );
                        }
                        for(int BigNumber = 0; BigNumber < 30; BigNumber++)
                        {
                            AddShip( EnemyPlanet.OrbitalCommandStation.LocationCenter.X, EnemyPlanet.OrbitalCommandStation.LocationCenter.Y, EnemyPlanet, ForegroundObjectType.BomberIV, 1 );
                        }
                        for(int BigNumber = 0; BigNumber < 30; BigNumber++)
                        {
                            AddShip( EnemyPlanet.OrbitalCommandStation.LocationCenter.X, EnemyPlanet.OrbitalCommandStation.LocationCenter.Y, EnemyPlanet, ForegroundObjectType.CruiserIV, 1 );
                        }

                        ForegroundObject StartingArs = AddShip( PlanetToTake.OrbitalCommandStation.LocationCenter.X - 2000, PlanetToTake.OrbitalCommandStation.LocationCenter.Y - 15000, PlanetToTake, ForegroundObjectType.AdvancedResearchStation, 1 );
                        for(int BigNumber = 0; BigNumber < 30; BigNumber++)
                        {
                            AddShip( StartingArs.LocationCenter.X, StartingArs.LocationCenter.Y, PlanetToTake, ForegroundObjectType.MissileShipII, 1 );
                        }
                        AddShip( PlanetToTake.OrbitalCommandStation.LocationCenter.X, PlanetToTake.OrbitalCommandStation.LocationCenter.Y, PlanetToTake, ForegroundObjectType.DataCenter, 1 );

                        ForegroundObject StartingFactory = AddShip( PlanetToTake.OrbitalCommandStation.LocationCenter.X + 12000, PlanetToTake.OrbitalCommandStation.LocationCenter.Y + 8000, PlanetToTake, ForegroundObjectType.AdvancedFactory, 1 );
                        for(int BigNumber = 0; BigNumber < 30; BigNumber++)
                        {
                            AddShip( StartingFactory.LocationCenter.X, StartingFactory.LocationCenter.Y, PlanetToTake, ForegroundObjectType.Bomber, 1 );
                        }

                        IsComplete = true;
                        return;
                    }
                    case 1:
                        FromFilePrefix = "Bas_4Wel_";
                        SetTutorialMessageFromFile( CommandColor, 1 );
                        SetTutorialMessageFromFile( 2 );
                        EndMessages( true );
                        return;

                    case 2:
                        FromFilePrefix = "Bas_4BuildHacker_";
                        SetTutorialMessageFromFile( CommandColor, 1 );
                        SetTutorialMessageFromFile( 2 );
                        // Uses String.Format with PlanetToTake's name as the only argument,
                        // instead of the concatenated fragments used by earlier steps.
                        SetTutorialMessage( StepColor, String.Format(Language.CurrentTutorialSteps.GetValue( "Bas_4BuildHacker_3" ), PlanetToTake.Name) );
                        SetTutorialMessageFromFile( 4 );
                        SetTutorialMessageFromFile( TipColor, 5 );
  

                        // Passes once at least one local Hacker exists on any planet.
                        bool WasBuilt = GetAllShipsOfTypeFromAnyPlanet( ForegroundObjectType.Hacker ).Count > 0;
                        EndMessages(WasBuilt);
                        return;

                   case 3:
                        FromFilePrefix = "Bas_4BuildAdvancedConstructionHacker_";
                        SetTutorialMessage( CommandColor, String.Format(Language.CurrentTutorialSteps.GetValue( "Bas_4BuildAdvancedConstructionHacker_1" ), PlanetToTake.Name ) );
                        SetTutorialMessage( StepColor, String.Format(Language.CurrentTutorialSteps.GetValue( "Bas_4BuildAdvancedConstructionHacker_2" ), PlanetToTake.Name ) );
                        SetTutorialMessage( StepColor, String.Format(Language.CurrentTutorialSteps.GetValue( "Bas_4BuildAdvancedConstructionHacker_3" ), PlanetToTake.Name) );
                        SetTutorialMessageFromFile( 4 );

                        // Passes while PlanetToTake lists AdvancedConstructorHacker among its
                        // active player hacks.
                        bool Hacking = PlanetToTake.ActivePlayerHackingTypes.Contains( HackerType.AdvancedConstructorHacker );
                        EndMessages(Hacking);
                        return;

                    case 4:
                        if( !IsProcessing )
                        {
                            // Same one-time force as Basic3 step 9, for player 0, anchored on the
                            // first AdvancedConstructorHacker found or on the wormhole from
                            // PrimaryPlanet.
                            ForegroundObject NearbyAsc = GetShipOfTypeFromAnyPlanet(ForegroundObjectType.AdvancedConstructorHacker);
                            ZenmevelPoint Spot = NearbyAsc != null ? NearbyAsc.LocationCenter : FindWormholeLocationIn(PlanetToTake, PrimaryPlanet);
                            AddShip(Spot.X, Spot.Y, PlanetToTake, ForegroundObjectType.LightStarship, 0);
                            for(int BigNumber = 0; BigNumber < 70; BigNumber++)
                            {
                                AddShip(Spot.X, Spot.Y, PlanetToTake, ForegroundObjectType.FighterIII, 0);
                            }
                            for(int BigNumber = 0; BigNumber < 70; BigNumber++)
                            {
                                AddShip(Spot.X, Spot.Y, PlanetToTake, ForegroundObjectType.BomberIII, 0);
                            }
                            for(int BigNumber = 0; BigNumber < 70; BigNumber++)
                            {
                                AddShip(Spot.X, Spot.Y, PlanetToTake, ForegroundObjectType.Cruiser, 0);
                            }
                        }
                        FromFilePrefix = "Bas_4CompleteHack_";
                        SetTutorialMessageFromFile( CommandColor, 1 );
                        SetTutorialMessageFromFile( 2 );
                        SetTutorialMessageFromFile( 3 );
                        SetTutorialMessageFromFile( 4 );
                        SetTutorialMessageFromFile( 5 );
                        SetTutorialMessageFromFile( 6 );
                        SetTutorialMessageFromFile( 7 );
                        SetTutorialMessageFromFile( 8 );

                        // Passes only once the hack is recorded as already performed on
                        // PlanetToTake; an active hack alone does not count.
                        bool Hacked = PlanetToTake.PreviouslyPerformedHackingTypes.Contains( HackerType.AdvancedConstructorHacker );
                        EndMessages(Hacked);
                        return;

                    case 5:
                        FromFilePrefix = "Bas_4HackedAdvFactory_";
                        SetTutorialMessageFromFile( CommandColor, 1 );
                        SetTutorialMessageFromFile( TipColor, 2 );
                        SetTutorialMessageFromFile( 3 );
                        SetTutorialMessageFromFile( 4 );
                        SetTutorialMessageFromFile( 5 );
                        // Information only; Enter advances straight away.
                        EndMessages( true );
                        return;
                    case 6:
                        FromFilePrefix = "Bas_4_HackingProgressConsequences_";
                        SetTutorialMessageFromFile( TipColor, 1 );
                        SetTutorialMessageFromFile( 2 );
                        SetTutorialMessageFromFile( 3 );
                        SetTutorialMessageFromFile( 4 );
                        SetTutorialMessageFromFile( 5 );
                        SetTutorialMessageFromFile( 6 );
                        EndMessages( true );
                        return;
                    case 7:
                        FromFilePrefix = "Bas_4Closing_";
                        SetTutorialMessageFromFile( CommandColor, 1 );
                        SetTutorialMessageFromFile( 2 );
                        EndMessages( true );
                        return;
                    default:
                        IsComplete = true;
                        return;
                }
            

            case TutorialType.Intermediate:
                switch(InternalStepNumber)
                {
                    case 0:
                    {
                        // Builds the Intermediate map in one call, drawing all random choices from
                        // the simulation random source.
                        MersenneTwister Rand = Game.Instance.GameRandomSim;

                        //clear out the enemy planet
                        while(EnemyPlanet.FgPlayerUnits.Count > 0)
                            Game.Instance.RemoveFgObject(EnemyPlanet.FgPlayerUnits[0], false);
                        // After the loop above has removed EnemyPlanet's player units one at a
                        // time from the front of the list, an AIHomeCommandStation is placed at
                        // random coordinates.
                        AddShip( Rand.Next(-10000, 10000), Rand.Next(-10000, 10000), EnemyPlanet, ForegroundObjectType.AIHomeCommandStation, 1 );
                        // WormholeAI at EnemyPlanet's OrbitalCommandStation, owned by player 8
                        // after mapping.
                        AddShipAtShip( EnemyPlanet.OrbitalCommandStation, ForegroundObjectType.WormholeAI, 1 );

                        // Grants Anti_Armor to players[0], and four bonus ship types and four core
                        // types to players[8], before any ships are placed.
                        Game.Instance.players[0].UnlockBonusShipType(ShipType.Anti_Armor, false);
                        Game.Instance.players[8].UnlockBonusShipType(ShipType.Tank, false);
                        Game.Instance.players[8].UnlockBonusShipType(ShipType.Spider, false);
                        Game.Instance.players[8].UnlockBonusShipType(ShipType.Raptor, false);
                        Game.Instance.players[8].UnlockBonusShipType(ShipType.Autocannon, false);

                        Game.Instance.players[8].UnlockCoreBonusType(ForegroundObjectType.CoreBattleCruiser);
                        Game.Instance.players[8].UnlockCoreBonusType( ForegroundObjectType.CoreBomber );
                        Game.Instance.players[8].UnlockCoreBonusType(ForegroundObjectType.CoreDrone);
                        Game.Instance.players[8].UnlockCoreBonusType(ForegroundObjectType.CoreLeech);

                        // IsFirstPass is reset for each planet and marks the AI-held ones, those
                        // with ControllingPlayer below zero. Only those get a station and a warp
                        // gate here, and wormhole guardians at the end of the loop body.
                        bool IsFirstPass = false;
                        for( int i = 0; i < Game.Instance.planets.Count; i++ )
                        {
                            Planet P = Game.Instance.planets[i];
                            IsFirstPass = false;
                            if( P.ControllingPlayer < 0 )
                            {
                                IsFirstPass = true;

                                AddShip(Rand.Next(-10000, 10000), Rand.Next(-10000, 10000), P, ForegroundObjectType.OrbitalCommandStationAI, 1);

                                AddShipAtShip( P.OrbitalCommandStation, ForegroundObjectType.WarpGate, 1 );
                            }

                            // Default tech level 2 for every planet, AI-held or not. The
                            // PlanetNumber switch overrides it for planets 1, 3, 6, 7, 8 and 10,
                            // and the wormhole guardian tier is chosen from the final value.
                            P.AIOriginalTechLevel = 2;

                            //add actual ships
                            switch(P.PlanetNumber)
                            {
                                // Garrisons are keyed by PlanetNumber, not by list position.
                                // Numbers with no case, 0 among them, keep tech level 2 and
                                // receive only the wormhole guardians, and those only if AI-held.
                                case 1:
                                    P.AIOriginalTechLevel = 4;
                                    // Planet 1 is set to tech level 4. Its station is guarded by
                                    // batches of five tier-IV types, each count drawn with bounds
                                    // 20 and 20.
                                    AddRandomNumberOfShips(P.OrbitalCommandStation, 1, Rand, 20, 20, ForegroundObjectType.FighterIV, ForegroundObjectType.BomberIV, ForegroundObjectType.CruiserIV, ForegroundObjectType.SpaceTankIV, ForegroundObjectType.SpiderIV);
                                    // Up to 15 AIMissileGuardPostIV, one per non-wormhole
                                    // resource, as AddCommandPosts places them.
                                    AddCommandPosts(P, 15, 1, Rand, ForegroundObjectType.AIMissileGuardPostIV);
                                    int LastPostA = 0;
                                    // Posts are decorated by their order in P.CommandPosts. The
                                    // first gets a DataCenter and an AIForceFieldIII, the second
                                    // an AdvancedResearchStation, the third an IonCannonIII and a
                                    // force field, and the fourth an EnergyCollector.
                                    foreach( ForegroundObject GO in P.CommandPosts )
                                    {
                                        if(LastPostA == 0)
                                        {
                                            AddShipAtShip( GO, ForegroundObjectType.DataCenter, 1 );
                                            AddShipAtShip(GO, ForegroundObjectType.AIForceFieldIII, 1);
                                        }
                                        else if(LastPostA == 1)
                                            AddShipAtShip( GO, ForegroundObjectType.AdvancedResearchStation, 1 );
                                        else if(LastPostA == 2)
                                        {
                                            AddShipAtShip(GO, ForegroundObjectType.IonCannonIII, 1);
                                            AddShipAtShip( GO, ForegroundObjectType.AIForceFieldIII, 1 );
                                        }
                                        else if(LastPostA == 3)
                                            AddShipAtShip(GO, ForegroundObjectType.EnergyCollector, 1);

                                        // Every post, whatever its position, gets an
                                        // AIGuardianSniperIV guard. It also gets two tier-IV types
                                        // picked at random, with counts drawn between bounds of 50
                                        // and 50.
                                        AddGuardingShip(GO, ForegroundObjectType.AIGuardianSniperIV, 1);
                                        AddRandomSubsetOfShips(GO, 1, Rand, 50, 50, 2, ForegroundObjectType.FighterIV, ForegroundObjectType.BomberIV, ForegroundObjectType.CruiserIV, ForegroundObjectType.SpaceTankIV, ForegroundObjectType.SpiderIV);

                                        LastPostA++;
                                    }
                                    break;
                                case 2:
                                    // Planet 2's station guard list names RaptorII twice.
                                    // AddRandomNumberOfShips draws a count for each entry, so
                                    // RaptorII gets two separate batches.
                                    AddRandomNumberOfShips(P.OrbitalCommandStation, 1, Rand, 15, 40, ForegroundObjectType.FighterII, ForegroundObjectType.BomberII, ForegroundObjectType.MissileShipII, ForegroundObjectType.RaptorII, ForegroundObjectType.RaptorII);
                                    // Up to 8 AIShortRangeGuardPost. Only the second post gets an
                                    // AIFortressIII, and every post gets two random types from the
                                    // tier-II list.
                                    AddCommandPosts(P, 8, 1, Rand, ForegroundObjectType.AIShortRangeGuardPost);
                                    int LastPostB = 0;
                                    foreach( ForegroundObject GO in P.CommandPosts )
                                    {
                                        if(LastPostB == 1)
                                            AddShipAtShip(GO, ForegroundObjectType.AIFortressIII, 1);

                                        AddRandomSubsetOfShips(GO, 1, Rand, 8, 20, 2, ForegroundObjectType.FighterII, ForegroundObjectType.BomberII, ForegroundObjectType.MissileShipII, ForegroundObjectType.RaptorII);

                                        LastPostB++;
                                    }
                                    foreach( OtherObject Hole in P.FgWormholes )
                                    {
                                        // Mines are placed around each wormhole on planet 2 with
                                        // bounds 5 and 5. They are positioned at the wormhole but
                                        // guard no object.
                                        AddRandomNumberOfShips(Hole, 1, Rand, 5, 5, ForegroundObjectType.Mine);
                                    }
                                    break;
                                case 3:
                                    P.AIOriginalTechLevel = 3;
                                    // Planet 3 is set to tech level 3. Its station is guarded by
                                    // tier-III types plus one random Lightning or Flak guardian.
                                    AddRandomNumberOfShips(P.OrbitalCommandStation, 1, Rand, 15, 40, ForegroundObjectType.FighterIII, ForegroundObjectType.BomberIII, ForegroundObjectType.Cruiser, ForegroundObjectType.RaptorIII, ForegroundObjectType.RaptorIII);
                                    AddRandomSubsetOfShips(P.OrbitalCommandStation, 1, Rand, 1, 1, 1, ForegroundObjectType.AIGuardianLightningIII, ForegroundObjectType.AIGuardianFlakIII);
                                    AddCommandPosts(P, 2, 1, Rand, ForegroundObjectType.AIMLRSGuardPostIII);
                                    int LastPostC = 0;
                                    foreach( ForegroundObject GO in P.CommandPosts )
                                    {
                                        // Of planet 3's up to two posts, only the second gets an
                                        // IonCannonII.
                                        if(LastPostC == 1)
                                            AddShipAtShip(GO, ForegroundObjectType.IonCannonII, 1);

                                        AddRandomNumberOfShips(GO, 1, Rand, 15, 40, ForegroundObjectType.FighterIII, ForegroundObjectType.BomberIII, ForegroundObjectType.Cruiser, ForegroundObjectType.RaptorIII, ForegroundObjectType.RaptorIII);
                                        // This guardian is placed at and guards the orbital
                                        // station, not the post. Each post therefore adds another
                                        // random guardian to the station.
                                        AddRandomSubsetOfShips(P.OrbitalCommandStation, 1, Rand, 1, 1, 1, ForegroundObjectType.AIGuardianLightningIII, ForegroundObjectType.AIGuardianFlakIII);

                                        LastPostC++;
                                    }
                                    break;
                                case 4:
                                    AddRandomNumberOfShips(P.OrbitalCommandStation, 1, Rand, 15, 40, ForegroundObjectType.FighterII, ForegroundObjectType.BomberII, ForegroundObjectType.MissileShipII, ForegroundObjectType.RaptorII, ForegroundObjectType.RaptorII);
                                    // Planet 4 keeps tech level 2. It gets up to 8
                                    // AIShortRangeGuardPostII, each guarded by four random picks
                                    // from six tier-II types.
                                    AddCommandPosts(P, 8, 1, Rand, ForegroundObjectType.AIShortRangeGuardPostII);
                                    int LastPostD = 0;
                                    foreach( ForegroundObject GO in P.CommandPosts )
                                    {
                                        AddRandomSubsetOfShips(GO, 1, Rand, 4, 12, 4, ForegroundObjectType.FighterII, ForegroundObjectType.BomberII, ForegroundObjectType.MissileShipII, ForegroundObjectType.RaptorII, ForegroundObjectType.SpaceTankII, ForegroundObjectType.SpiderII);
                                        LastPostD++;
                                    }
                                    break;
                                case 5:
                                    AddRandomNumberOfShips(P.OrbitalCommandStation, 1, Rand, 15, 40, ForegroundObjectType.FighterII, ForegroundObjectType.BomberII, ForegroundObjectType.MissileShipII, ForegroundObjectType.RaptorII, ForegroundObjectType.RaptorII);
                                    // Planet 5: up to 8 AIMissileGuardPostII. The second post gets
                                    // an AdvancedFactory and the third a DataCenter.
                                    AddCommandPosts(P, 8, 1, Rand, ForegroundObjectType.AIMissileGuardPostII);
                                    int LastPostE = 0;
                                    foreach( ForegroundObject GO in P.CommandPosts )
                                    {
                                        if(LastPostE == 1)
                                            AddShipAtShip(GO, ForegroundObjectType.AdvancedFactory, 1);
                                        else if(LastPostE == 2)
                                            AddShipAtShip(GO, ForegroundObjectType.DataCenter, 1);
                                        AddRandomSubsetOfShips(GO, 1, Rand, 8, 16, 3, ForegroundObjectType.FighterII, ForegroundObjectType.BomberII, ForegroundObjectType.MissileShipII, ForegroundObjectType.RaptorII, ForegroundObjectType.SpaceTankII, ForegroundObjectType.SpiderII);
                                        LastPostE++;
                                    }
                                    foreach( OtherObject Hole in P.FgWormholes )
                                    {
                                        // Planet 5's wormholes get mines with bounds 8 and 8,
                                        // placed at the wormhole with no guard target.
                                        AddRandomNumberOfShips(Hole, 1, Rand, 8, 8, ForegroundObjectType.Mine);
                                    }
                                    break;
                                case 6:
                                    P.AIOriginalTechLevel = 1;
                                    // Planet 6 is set to tech level 1. It gets a
                                    // SpecialForcesCommandPost at random coordinates, tier-I
                                    // station guards and up to 3 AIPassiveGuardPost.
                                    AddShip(Rand.Next(-10000, 10000), Rand.Next(-10000, 10000), P, ForegroundObjectType.SpecialForcesCommandPost, 1);
                                    AddRandomNumberOfShips(P.OrbitalCommandStation, 1, Rand, 15, 50, ForegroundObjectType.Fighter, ForegroundObjectType.Bomber, ForegroundObjectType.MissileShip, ForegroundObjectType.SpaceTank, ForegroundObjectType.Spider);
                                    AddCommandPosts(P, 3, 1, Rand, ForegroundObjectType.AIPassiveGuardPost);
                                    int LastPostF = 0;
                                    foreach( ForegroundObject GO in P.CommandPosts )
                                    {
                                        if(LastPostF == 1)
                                        {
                                            // The second passive post on planet 6 gets a
                                            // CoreArmorShipFabricator and an AIForceFieldII.
                                            AddShipAtShip( GO, ForegroundObjectType.CoreArmorShipFabricator, 1 );
                                            AddShipAtShip( GO, ForegroundObjectType.AIForceFieldII, 1 );
                                        }

                                        AddRandomSubsetOfShips(GO, 1, Rand, 16, 32, 2, ForegroundObjectType.Fighter, ForegroundObjectType.Bomber, ForegroundObjectType.MissileShip, ForegroundObjectType.SpaceTank);

                                        LastPostF++;
                                    }
                                    break;
                                case 7:
                                    P.AIOriginalTechLevel = 4;
                                    // Planet 7 is marked as a core AI planet at tech level 4. This
                                    // mark later adds extra wormhole guardians.
                                    P.IsCoreAIPlanet = true;
                                    AddRandomNumberOfShips(P.OrbitalCommandStation, 1, Rand, 20, 20, ForegroundObjectType.CoreBattleCruiser, ForegroundObjectType.CoreBomber, ForegroundObjectType.CoreDrone, ForegroundObjectType.CoreLeech);
                                    // Up to 5 posts whose types are drawn at random from the
                                    // SubTypes list of DatabaseContent.BuyCategories[72], through
                                    // the List overload.
                                    AddCommandPosts(P, 5, 1, Rand, DatabaseContent.BuyCategories[72].SubTypes);
                                    int LastPostG = 0;
                                    foreach( ForegroundObject GO in P.CommandPosts )
                                    {
                                        // The first two posts, index 0 and 1, each get a
                                        // DataCenter and an AIForceFieldIII.
                                        if(LastPostG <= 1)
                                        {
                                            AddShipAtShip( GO, ForegroundObjectType.DataCenter, 1 );
                                            AddShipAtShip(GO, ForegroundObjectType.AIForceFieldIII, 1);
                                        }

                                        AddRandomSubsetOfShips(GO, 1, Rand, 20, 20, 2, ForegroundObjectType.CoreBattleCruiser, ForegroundObjectType.CoreBomber, ForegroundObjectType.CoreDrone, ForegroundObjectType.CoreLeech);

                                        LastPostG++;
                                    }
                                    break;
                                case 8:
                                    // Planet 8 is set to tech level 5. Its station gets an
                                    // AIFortressIII and core ship guards, and its second post gets
                                    // another fortress.
                                    P.AIOriginalTechLevel = 5;
                                    AddShipAtShip(P.OrbitalCommandStation, ForegroundObjectType.AIFortressIII, 1);
                                    AddRandomNumberOfShips(P.OrbitalCommandStation, 1, Rand, 30, 30, ForegroundObjectType.CoreBattleCruiser, ForegroundObjectType.CoreBomber, ForegroundObjectType.CoreDrone, ForegroundObjectType.CoreLeech);
                                    // Up to 7 posts drawn from the same buy-category list used for
                                    // planet 7. Each draws three random core types.
                                    AddCommandPosts(P, 7, 1, Rand, DatabaseContent.BuyCategories[72].SubTypes);
                                    int LastPostH = 0;
                                    foreach( ForegroundObject GO in P.CommandPosts )
                                    {
                                        if(LastPostH == 1)
                                            AddShipAtShip(GO, ForegroundObjectType.AIFortressIII, 1);

                                        AddRandomSubsetOfShips(GO, 1, Rand, 30, 30, 3, ForegroundObjectType.CoreBattleCruiser, ForegroundObjectType.CoreBomber, ForegroundObjectType.CoreDrone, ForegroundObjectType.CoreLeech);

                                        LastPostH++;
                                    }
                                    break;
                                case 9:
                                    // Planet 9 keeps tech level 2 but has the heaviest tier-II
                                    // station guard bounds, 80 to 100 per type.
                                    AddRandomNumberOfShips(P.OrbitalCommandStation, 1, Rand, 80, 100, ForegroundObjectType.FighterII, ForegroundObjectType.BomberII, ForegroundObjectType.MissileShipII, ForegroundObjectType.RaptorII, ForegroundObjectType.SpaceTankII);
                                    AddCommandPosts(P, 8, 1, Rand, ForegroundObjectType.AIShortRangeGuardPost);
                                    int LastPostI = 0;
                                    foreach( ForegroundObject GO in P.CommandPosts )
                                    {
                                        // The second post gets an AdvancedResearchStation and the
                                        // third a DataCenter. Every other post, the first
                                        // included, gets an AIForceField.
                                        if(LastPostI == 1)
                                            AddShipAtShip(GO, ForegroundObjectType.AdvancedResearchStation, 1);
                                        else if(LastPostI == 2)
                                            AddShipAtShip(GO, ForegroundObjectType.DataCenter, 1);
                                        else
                                            AddShipAtShip(GO, ForegroundObjectType.AIForceField, 1);

                                        AddRandomSubsetOfShips(GO, 1, Rand, 24, 40, 2, ForegroundObjectType.SpaceTankII, ForegroundObjectType.SpiderII, ForegroundObjectType.MissileShipII, ForegroundObjectType.RaptorII);

                                        LastPostI++;
                                    }
                                    break;
                                case 10:
                                    // Planet 10 is set to tech level 1, with a light tier-I
                                    // garrison, up to 4 AIMissileGuardPost and mines at its
                                    // wormholes.
                                    P.AIOriginalTechLevel = 1;
                                    AddRandomNumberOfShips(P.OrbitalCommandStation, 1, Rand, 3, 6, ForegroundObjectType.Fighter, ForegroundObjectType.Bomber, ForegroundObjectType.MissileShip, ForegroundObjectType.SpaceTank, ForegroundObjectType.Spider);
                                    AddCommandPosts(P, 4, 1, Rand, ForegroundObjectType.AIMissileGuardPost);
                                    int LastPostJ = 0;
                                    foreach( ForegroundObject GO in P.CommandPosts )
                                    {
                                        AddRandomSubsetOfShips(GO, 1, Rand, 4, 8, 2, ForegroundObjectType.Fighter, ForegroundObjectType.Bomber, ForegroundObjectType.MissileShip, ForegroundObjectType.SpaceTank);
                                        LastPostJ++;
                                    }
                                    foreach( OtherObject Hole in P.FgWormholes )
                                    {
                                        AddRandomNumberOfShips(Hole, 1, Rand, 5, 5, ForegroundObjectType.Mine);
                                    }
                                    break;
                            }

                            // For AI-held planets only, each wormhole gets a WormholeCommandPost,
                            // and the post's extra ships are picked by tech level. Level 2 gives
                            // TachyonII with tier-II ships, 3 gives tier III, 4 gives tier IV, 5
                            // gives TachyonV with core ships, and anything else, level 1 here,
                            // gives the base Tachyon with tier-I ships.
                            if(IsFirstPass)
                            {
                                //add more AI guardians to wormholes
                                foreach( OtherObject P2 in P.FgWormholes )
                                {
                                    // The returned command post is the guard target for the random
                                    // ships below; the tachyon guardian is only placed at the
                                    // wormhole.
                                    ForegroundObject Fake = AddShipAtShip(P2, ForegroundObjectType.WormholeCommandPost, 1);
                                    switch(P.AIOriginalTechLevel)
                                    {
                                        case 2:
                                            AddShipAtShip(P2, ForegroundObjectType.AIGuardianTachyonII, 1);
                                            AddRandomSubsetOfShips(Fake, 1, Rand, 4, 6, 1, ForegroundObjectType.FighterII, ForegroundObjectType.BomberII, ForegroundObjectType.MissileShipII, ForegroundObjectType.SpaceTankII);
                                            break;
                                        case 3:
                                            AddShipAtShip( P2, ForegroundObjectType.AIGuardianTachyonIII, 1 );
                                            AddRandomSubsetOfShips(Fake, 1, Rand, 4, 6, 1, ForegroundObjectType.FighterIII, ForegroundObjectType.BomberIII, ForegroundObjectType.Cruiser, ForegroundObjectType.SpaceTankIII);
                                            break;
                                        case 4:
                                            AddShipAtShip( P2, ForegroundObjectType.AIGuardianTachyonIV, 1 );
                                            AddRandomSubsetOfShips(Fake, 1, Rand, 4, 6, 1, ForegroundObjectType.FighterIV, ForegroundObjectType.BomberIV, ForegroundObjectType.CruiserIV, ForegroundObjectType.SpaceTankIV);
                                            break;
                                        case 5:
                                            AddShipAtShip( P2, ForegroundObjectType.AIGuardianTachyonV, 1 );
                                            AddRandomSubsetOfShips(Fake, 1, Rand, 4, 6, 1, ForegroundObjectType.CoreArmorShip, ForegroundObjectType.CoreBomber, ForegroundObjectType.CoreBattleCruiser, ForegroundObjectType.CoreDrone);
                                            break;
                                        default:
                                            AddShipAtShip(P2, ForegroundObjectType.AIGuardianTachyon, 1);
                                            AddRandomSubsetOfShips(Fake, 1, Rand, 4, 6, 1, ForegroundObjectType.Fighter, ForegroundObjectType.Bomber, ForegroundObjectType.MissileShip, ForegroundObjectType.SpaceTank);
                                            break;
                                    }
                                    // Core AI planets, and planets whose PlayerHomePlanet is above
                                    // zero, also get one random tier-IV guardian and an
                                    // AIGuardianTractorIV, both guarding the wormhole post.
                                    if(P.IsCoreAIPlanet || P.PlayerHomePlanet > 0)
                                    {
                                        AddRandomSubsetOfShips(Fake, 1, Rand, 1, 1, 1, ForegroundObjectType.AIGuardianArtilleryIV, ForegroundObjectType.AIGuardianBeamIV, ForegroundObjectType.AIGuardianFlakIV, ForegroundObjectType.AIGuardianLightningIV, ForegroundObjectType.AIGuardianTractorIV);
                                        AddGuardingShip(Fake, ForegroundObjectType.AIGuardianTractorIV, 1);
                                    }
                                }
                            }
                        }

                        // Setup completes silently, so the welcome step runs in the same call.
                        IsComplete = true;
                        return;
                    }
                    case 1:
                        FromFilePrefix = "Int_Wel_";
                        SetTutorialMessageFromFile( CommandColor, 1 );
                        SetTutorialMessageFromFile( 2 );
                        SetTutorialMessageFromFile( StepColor, 3 );
                        SetTutorialMessageFromFile( 4 );
                        SetTutorialMessageFromFile( TipColor, 5 );
                        SetTutorialMessageFromFile( 6 );
                        SetTutorialMessageFromFile( TipColor, 7 );
                        SetTutorialMessageFromFile( 8 );
                        // Long explanatory steps; EndMessages(true) lets Enter advance at once.
                        EndMessages( true );
                        return;
                    case 2:
                        FromFilePrefix = "Int_Rules_";
                        SetTutorialMessageFromFile( CommandColor, 1 );
                        SetTutorialMessageFromFile( 2 );
                        SetTutorialMessageFromFile( TipColor, 3 );
                        SetTutorialMessageFromFile( 4 );
                        SetTutorialMessageFromFile( TipColor, 5 );
                        SetTutorialMessageFromFile( 6 );
                        SetTutorialMessageFromFile( TipColor, 7 );
                        SetTutorialMessageFromFile( 8 );
                        SetTutorialMessageFromFile( TipColor, 9 );
                        SetTutorialMessageFromFile( 10 );
                        SetTutorialMessageFromFile( TipColor, 11 );
                        EndMessages( true );
                        return;
                    case 3:
                        FromFilePrefix = "Int_Start_";
                        SetTutorialMessageFromFile( 1 );
                        SetTutorialMessageFromFile( CommandColor, 2 );
                        SetTutorialMessageFromFile( StepColor, 3 );
                        SetTutorialMessageFromFile( TipColor, 4 );
                        SetTutorialMessageFromFile( CommandColor, 5 );
                        SetTutorialMessageFromFile( StepColor, 6 );

                        // Passes when the primary planet's energy capsule count equals its metal
                        // harvester count, with zero of both also passing, and every linked planet
                        // has been scouted at least once.
                        bool HasAll = PrimaryPlanet.FgEnergyCapsules.Count == PrimaryPlanet.FgMetalHarvesters.Count;
                        bool HasIntel = true;
                        foreach( Planet P in PrimaryPlanet.LinkedPlanets )
                        {
                            // A planet counts as scouted once LastScoutedGameSecond is above zero.
                            // One unscouted neighbour is enough to fail.
                            if( P.LastScoutedGameSecond <= 0 )
                            {
                                HasIntel = false;
                                break;
                            }
                        }
                        // On game seconds divisible by 60, spawns one raider at a wormhole of the
                        // primary planet. The cap of 3 means nothing is spawned once the primary
                        // planet's TeamUnits[1] rollup holds three allied units.
                        if(Game.Instance.GameSecond % 60 == 0) AddRandomShipAtWormhole(PrimaryPlanet, 1, 3, ForegroundObjectType.Fighter, ForegroundObjectType.Bomber, ForegroundObjectType.MissileShip );
                        EndMessages( HasAll && HasIntel );
                        return;

                    case 4:
                        FromFilePrefix = "Int_Intel1_";
                        SetTutorialMessageFromFile( CommandColor, 1 );
                        // Both lines quote planet names from GetPlanet, which treats the planet
                        // number as a list index.
                        SetTutorialMessage( Language.CurrentTutorialSteps.GetValue( "Int_Intel1_2a" ) + GetPlanet(1).Name + Language.CurrentTutorialSteps.GetValue( "Int_Intel1_2b"  ) );
                        SetTutorialMessage( CommandColor, Language.CurrentTutorialSteps.GetValue( "Int_Intel1_3a" ) + GetPlanet(10).Name + Language.CurrentTutorialSteps.GetValue( "Int_Intel1_3b"  ) );
                        SetTutorialMessageFromFile( StepColor, 4 );

                        EndMessages(true);
                        // The status line is already green; the timed raid after it still runs on
                        // every matching second until Enter is pressed.
                        if(Game.Instance.GameSecond % 60 == 0) AddRandomShipAtWormhole(PrimaryPlanet, 1, 6, ForegroundObjectType.Fighter, ForegroundObjectType.Bomber, ForegroundObjectType.MissileShip );
                        return;
                    case 5:
                        FromFilePrefix = "Int_Defense_";
                        SetTutorialMessageFromFile( CommandColor, 1 );
                        SetTutorialMessageFromFile( 2 );
                        SetTutorialMessageFromFile( TipColor, 3 );
                        SetTutorialMessageFromFile( 4 );
                        SetTutorialMessageFromFile( TipColor, 5 );
                        SetTutorialMessageFromFile( CommandColor, 6 );

                        // Sums seven turret types on the primary planet for LocalPlayer.Number,
                        // cold storage included. TractorBeamTurret is counted on its own below.
                        int DefenseShips = GetAllShipsOfTypeFromPlanet(ForegroundObjectType.Turret, PrimaryPlanet, LocalPlayer.Number).Count +
                            GetAllShipsOfTypeFromPlanet(ForegroundObjectType.MLRSTurret, PrimaryPlanet, LocalPlayer.Number).Count +
                            GetAllShipsOfTypeFromPlanet(ForegroundObjectType.MissileTurret, PrimaryPlanet, LocalPlayer.Number).Count +
                            GetAllShipsOfTypeFromPlanet(ForegroundObjectType.LazerTurret, PrimaryPlanet, LocalPlayer.Number).Count +
                            GetAllShipsOfTypeFromPlanet(ForegroundObjectType.LightningTurret, PrimaryPlanet, LocalPlayer.Number).Count +
                            GetAllShipsOfTypeFromPlanet(ForegroundObjectType.FlakTurret, PrimaryPlanet, LocalPlayer.Number).Count +
                            GetAllShipsOfTypeFromPlanet(ForegroundObjectType.SniperTurret, PrimaryPlanet, LocalPlayer.Number).Count;
                        int TractorShips = GetAllShipsOfTypeFromPlanet(ForegroundObjectType.TractorBeamTurret, PrimaryPlanet, LocalPlayer.Number).Count;
                        // Example: 18 turrets and 3 tractor turrets stay pending, while 20 and 3
                        // pass.
                        bool Done = DefenseShips >= 20 && TractorShips >= 3;
                        EndMessages( Done );
                        // Raids here come every 80th game second, with a cap of 8.
                        if(Game.Instance.GameSecond % 80 == 0) AddRandomShipAtWormhole(PrimaryPlanet, 1, 8, ForegroundObjectType.Fighter, ForegroundObjectType.Bomber, ForegroundObjectType.MissileShip );
                        return;

                    case 6:
                        FromFilePrefix = "Int_Attack10_";
                        SetTutorialMessage( CommandColor, Language.CurrentTutorialSteps.GetValue( "Int_Attack10_1a" ) + GetPlanet(10).Name + Language.CurrentTutorialSteps.GetValue( "Int_Attack10_1b"  ) );
                        SetTutorialMessageFromFile( StepColor, 2 );
                        SetTutorialMessageFromFile( TipColor, 3 );
                        SetTutorialMessage( StepColor, Language.CurrentTutorialSteps.GetValue( "Int_Attack10_4a" ) + GetPlanet(10).Name + Language.CurrentTutorialSteps.GetValue( "Int_Attack10_4b"  ) );
                        SetTutorialMessage( StepColor, Language.CurrentTutorialSteps.GetValue( "Int_Attack10_5a" ) + GetPlanet(10).Name + Language.CurrentTutorialSteps.GetValue( "Int_Attack10_5b"  ) );

                        // Planet 10 counts as taken once its ControllingPlayer is 0. The primary
                        // planet's raids stop as soon as that is true.
                        bool Has10 = GetPlanet(10).ControllingPlayer == 0;
                        if(!Has10)
                        {
                            if(Game.Instance.GameSecond % 60 == 0) AddRandomShipAtWormhole(PrimaryPlanet, 1, 10, ForegroundObjectType.Fighter, ForegroundObjectType.Bomber, ForegroundObjectType.MissileShip );
                        }
                        EndMessages( Has10 );
                        return;

                    case 7:
                        if(!IsProcessing && Game.Instance.InboundWaves.Count == 0)
                        {
                            // On the first call, and only when nothing is inbound, schedules 200
                            // Bombers from planet 1 to planet 0, arriving 240 game seconds later.
                            // The step passes once the game-wide inbound list is empty again.
                            Helper_ScheduleTutorialWave(1, 0, Game.Instance.GameSecond + 240, ForegroundObjectType.Bomber, 200);
                        }
                        FromFilePrefix = "Int_IncWaveH_";
                        SetTutorialMessageFromFile( CommandColor, 1 );
                        SetTutorialMessageFromFile( 2 );

                        bool Gone = Game.Instance.InboundWaves.Count == 0;
                        if(Game.Instance.GameSecond % 60 == 0) AddRandomShipAtWormhole(PrimaryPlanet, 1, 14, ForegroundObjectType.Fighter, ForegroundObjectType.SpaceTank, ForegroundObjectType.MissileShip );
                        EndMessages( Gone );
                        return;
                    case 8:
                        // This step sets no FromFilePrefix; both of its lines use explicit keys
                        // with planet 6's name.
                        SetTutorialMessage( CommandColor, Language.CurrentTutorialSteps.GetValue( "Int_Attack6_1a" ) + GetPlanet(6).Name + Language.CurrentTutorialSteps.GetValue( "Int_Attack6_1b"  ) );
                        SetTutorialMessage( StepColor, Language.CurrentTutorialSteps.GetValue( "Int_Attack6_2a" ) + GetPlanet(6).Name + Language.CurrentTutorialSteps.GetValue( "Int_Attack6_2b"  ) );

                        bool Has6 = GetPlanet(6).ControllingPlayer == 0;
                        if(Game.Instance.GameSecond % 60 == 0)
                        {
                            // From this step on, the timed raids strike planet 6 as well as the
                            // primary planet, each with its own cap.
                            AddRandomShipAtWormhole(PrimaryPlanet, 1, 16, ForegroundObjectType.Fighter, ForegroundObjectType.Bomber, ForegroundObjectType.MissileShip, ForegroundObjectType.SpaceTank );
                            AddRandomShipAtWormhole(GetPlanet(6), 1, 6, ForegroundObjectType.Fighter, ForegroundObjectType.Bomber, ForegroundObjectType.MissileShip, ForegroundObjectType.SpaceTank );
                        }
                        EndMessages( Has6 );
                        return;
                    case 9:
                        FromFilePrefix = "Int_Scout6_";
                        SetTutorialMessageFromFile( 1 );
                        SetTutorialMessageFromFile( CommandColor, 2 );
                        SetTutorialMessage( StepColor, Language.CurrentTutorialSteps.GetValue( "Int_Scout6_3a" ) + GetPlanet(6).Name + Language.CurrentTutorialSteps.GetValue( "Int_Scout6_3b"  ) + GetPlanet(6).Name + Language.CurrentTutorialSteps.GetValue( "Int_Scout6_3c"  ) );
                        SetTutorialMessageFromFile( CommandColor, 4 );
                        SetTutorialMessageFromFile( StepColor, 5 );
                        SetTutorialMessage( CommandColor, Language.CurrentTutorialSteps.GetValue( "Int_Scout6_6a" ) + GetPlanet(6).Name + Language.CurrentTutorialSteps.GetValue( "Int_Scout6_6b"  ) );

                        bool ScoutedAll = true;
                        foreach( Planet P in GetPlanet(6).LinkedPlanets )
                        {
                            // Every planet linked to planet 6 must have a positive
                            // LastScoutedGameSecond, unless player 0 controls it.
                            if(P.LastScoutedGameSecond <= 0 && P.ControllingPlayer != 0)
                            {
                                ScoutedAll = false;
                                break;
                            }
                        }
                        if(Game.Instance.GameSecond % 60 == 0)
                        {
                            AddRandomShipAtWormhole(PrimaryPlanet, 1, 4, ForegroundObjectType.Fighter, ForegroundObjectType.Bomber, ForegroundObjectType.MissileShip, ForegroundObjectType.SpaceTank );
                            AddRandomShipAtWormhole(GetPlanet(6), 1, 4, ForegroundObjectType.Fighter, ForegroundObjectType.Bomber, ForegroundObjectType.MissileShip, ForegroundObjectType.SpaceTank );
                        }
                        EndMessages( ScoutedAll );
                        return;

                    case 10:
                        if(!IsProcessing && Game.Instance.InboundWaves.Count == 0)
                        {
                            // Two waves arrive together at planet 6 after 240 game seconds: 150
                            // Raptors from planet 1 and 150 SpaceTanks from planet 2. The step
                            // passes only after both are gone.
                            Helper_ScheduleTutorialWave(1, 6, Game.Instance.GameSecond + 240, ForegroundObjectType.Raptor, 150);
                            Helper_ScheduleTutorialWave(2, 6, Game.Instance.GameSecond + 240, ForegroundObjectType.SpaceTank, 150);
                        }
                        FromFilePrefix = "Int_IncWaves6_";
                        SetTutorialMessageFromFile( CommandColor, 1 );
                        SetTutorialMessageFromFile( 2 );

                        bool Gone6 = Game.Instance.InboundWaves.Count == 0;
                        if(Game.Instance.GameSecond % 60 == 0)
                        {
                            AddRandomShipAtWormhole(PrimaryPlanet, 1, 14, ForegroundObjectType.Fighter, ForegroundObjectType.Bomber, ForegroundObjectType.MissileShip, ForegroundObjectType.SpaceTank );
                            AddRandomShipAtWormhole(GetPlanet(6), 1, 14, ForegroundObjectType.Fighter, ForegroundObjectType.Bomber, ForegroundObjectType.MissileShip, ForegroundObjectType.SpaceTank );
                        }
                        EndMessages( Gone6 );
                        return;
                    case 11:
                        SetTutorialMessage( CommandColor, Language.CurrentTutorialSteps.GetValue( "Int_Attack9_1a" ) + GetPlanet(9).Name + Language.CurrentTutorialSteps.GetValue( "Int_Attack9_1b"  ) );
                        SetTutorialMessage( StepColor, Language.CurrentTutorialSteps.GetValue( "Int_Attack9_2a" ) + GetPlanet(9).Name + Language.CurrentTutorialSteps.GetValue( "Int_Attack9_2b"  ) + GetPlanet(9).Name + Language.CurrentTutorialSteps.GetValue( "Int_Attack9_2c"  ) );

                        bool Has9 = GetPlanet(9).ControllingPlayer == 0;
                        // Also requires player 8 to have no DataCenter left on planet 9, cold
                        // storage included, alongside the capture.
                        bool NoCore = GetAllShipsOfTypeFromPlanet(ForegroundObjectType.DataCenter, GetPlanet(9), 1).Count == 0;
                        if(Game.Instance.GameSecond % 60 == 0)
                        {
                            AddRandomShipAtWormhole(PrimaryPlanet, 1, 18, ForegroundObjectType.Fighter, ForegroundObjectType.Bomber, ForegroundObjectType.MissileShip, ForegroundObjectType.SpaceTank );
                            AddRandomShipAtWormhole(GetPlanet(6), 1, 18, ForegroundObjectType.Fighter, ForegroundObjectType.Bomber, ForegroundObjectType.MissileShip, ForegroundObjectType.SpaceTank );
                        }
                        EndMessages( Has9 && NoCore );
                        return;

                    case 12:
                        if(!IsProcessing && Game.Instance.InboundWaves.Count == 0)
                        {
                            // 200 Fighters from planet 1 head for the primary planet and 350
                            // SpaceTanks from planet 2 head for planet 6, both after 240 game
                            // seconds.
                            Helper_ScheduleTutorialWave(1, 0, Game.Instance.GameSecond + 240, ForegroundObjectType.Fighter, 200);
                            Helper_ScheduleTutorialWave(2, 6, Game.Instance.GameSecond + 240, ForegroundObjectType.SpaceTank, 350);
                        }
                        FromFilePrefix = "Int_IncWaves6H_";
                        SetTutorialMessage( CommandColor, Language.CurrentTutorialSteps.GetValue( "Int_IncWaves6H_1a" ) + GetPlanet(6).Name + Language.CurrentTutorialSteps.GetValue( "Int_IncWaves6H_1b"  ) );
                        SetTutorialMessageFromFile( 2 );

                        bool Gone6h = Game.Instance.InboundWaves.Count == 0;
                        if(Game.Instance.GameSecond % 60 == 0)
                        {
                            AddRandomShipAtWormhole(PrimaryPlanet, 1, 12, ForegroundObjectType.Fighter, ForegroundObjectType.Bomber, ForegroundObjectType.MissileShip, ForegroundObjectType.SpaceTank );
                            AddRandomShipAtWormhole(GetPlanet(6), 1, 16, ForegroundObjectType.Fighter, ForegroundObjectType.Bomber, ForegroundObjectType.MissileShip, ForegroundObjectType.SpaceTank );
                            // Planet 9 now gets its own raids, with a mix of Spider, SpaceTank and
                            // Raptor.
                            AddRandomShipAtWormhole(GetPlanet(9), 1, 22, ForegroundObjectType.Spider, ForegroundObjectType.SpaceTank, ForegroundObjectType.Raptor );
                        }
                        EndMessages( Gone6h );
                        return;
                    case 13:
                        FromFilePrefix = "Int_GateRaid1_";
                        SetTutorialMessage( Language.CurrentTutorialSteps.GetValue( "Int_GateRaid1_1a" ) + GetPlanet(1).Name + Language.CurrentTutorialSteps.GetValue( "Int_GateRaid1_1b"  ) );
                        SetTutorialMessageFromFile( CommandColor, 2 );
                        SetTutorialMessage( StepColor, Language.CurrentTutorialSteps.GetValue( "Int_GateRaid1_3a" ) + GetPlanet(1).Name + Language.CurrentTutorialSteps.GetValue( "Int_GateRaid1_3b"  ) );
                        SetTutorialMessage( CommandColor, Language.CurrentTutorialSteps.GetValue( "Int_GateRaid1_4a" ) + GetPlanet(1).Name + Language.CurrentTutorialSteps.GetValue( "Int_GateRaid1_4b"  ) + GetPlanet(1).Name + Language.CurrentTutorialSteps.GetValue( "Int_GateRaid1_4c"  ));
                        SetTutorialMessageFromFile( StepColor, 5 );

                        // Passes once planet 1 has no WarpGate owned by player 8.
                        bool NoGate = GetAllShipsOfTypeFromPlanet(ForegroundObjectType.WarpGate, GetPlanet(1), 1).Count == 0;
                        if(Game.Instance.GameSecond % 60 == 0)
                        {
                            AddRandomShipAtWormhole(PrimaryPlanet, 1, 14, ForegroundObjectType.Fighter, ForegroundObjectType.Bomber, ForegroundObjectType.MissileShip, ForegroundObjectType.SpaceTank );
                            AddRandomShipAtWormhole(GetPlanet(6), 1, 18, ForegroundObjectType.Fighter, ForegroundObjectType.Bomber, ForegroundObjectType.MissileShip, ForegroundObjectType.SpaceTank );
                            AddRandomShipAtWormhole(GetPlanet(9), 1, 20, ForegroundObjectType.Spider, ForegroundObjectType.SpaceTank, ForegroundObjectType.Raptor );
                        }
                        EndMessages( NoGate );
                        return;

                    case 14:
                        FromFilePrefix = "Int_Scout9_";
                        SetTutorialMessageFromFile( CommandColor, 1 );
                        SetTutorialMessageFromFile( 2 );
                        SetTutorialMessageFromFile( CommandColor, 3 );
                        SetTutorialMessageFromFile( 4 );
                        SetTutorialMessage( CommandColor, Language.CurrentTutorialSteps.GetValue( "Int_Scout9_5a" ) + GetPlanet(9).Name + Language.CurrentTutorialSteps.GetValue( "Int_Scout9_5b"  ) );

                        bool ScoutedAll9 = true;
                        // Same scouting rule as step 9, applied to the planets linked to planet 9.
                        foreach( Planet P in GetPlanet(9).LinkedPlanets )
                        {
                            if(P.LastScoutedGameSecond <= 0 && P.ControllingPlayer != 0)
                            {
                                ScoutedAll9 = false;
                                break;
                            }
                        }
                        EndMessages( ScoutedAll9 );
                        if(Game.Instance.GameSecond % 60 == 0)
                        {
                            AddRandomShipAtWormhole(PrimaryPlanet, 1, 16, ForegroundObjectType.Fighter, ForegroundObjectType.Bomber, ForegroundObjectType.MissileShip, ForegroundObjectType.SpaceTank );
                            AddRandomShipAtWormhole(GetPlanet(6), 1, 16, ForegroundObjectType.Fighter, ForegroundObjectType.Bomber, ForegroundObjectType.MissileShip, ForegroundObjectType.SpaceTank );
                            AddRandomShipAtWormhole(GetPlanet(9), 1, 16, ForegroundObjectType.Spider, ForegroundObjectType.SpaceTank, ForegroundObjectType.Raptor );
                        }
                        return;
                    case 15:
                        FromFilePrefix = "Int_Intel2_";
                        SetTutorialMessageFromFile( CommandColor, 1 );
                        // Four fragments around the names of planets 2, 3 and 3; the next line
                        // names planets 4 and 7.
                        SetTutorialMessage( Language.CurrentTutorialSteps.GetValue( "Int_Intel2_2a" ) + GetPlanet(2).Name + Language.CurrentTutorialSteps.GetValue( "Int_Intel2_2b"  ) + GetPlanet(3).Name + Language.CurrentTutorialSteps.GetValue( "Int_Intel2_2c"  ) + GetPlanet(3).Name + Language.CurrentTutorialSteps.GetValue( "Int_Intel2_2d"  ) );
                        SetTutorialMessage( CommandColor, Language.CurrentTutorialSteps.GetValue( "Int_Intel2_3a" ) + GetPlanet(4).Name + Language.CurrentTutorialSteps.GetValue( "Int_Intel2_3b"  ) + GetPlanet(7).Name + Language.CurrentTutorialSteps.GetValue( "Int_Intel2_3c"  ) );
                        SetTutorialMessageFromFile( StepColor, 4 );

                        bool ScoutedAll3 = true;
                        // Scouting rule applied to the neighbours of planet 3. Planets held by
                        // player 0 are exempt.
                        foreach( Planet P in GetPlanet(3).LinkedPlanets )
                        {
                            if(P.LastScoutedGameSecond <= 0 && P.ControllingPlayer != 0)
                            {
                                ScoutedAll3 = false;
                                break;
                            }
                        }
                        EndMessages( ScoutedAll3 );
                        if(Game.Instance.GameSecond % 60 == 0)
                        {
                            AddRandomShipAtWormhole(PrimaryPlanet, 1, 5, ForegroundObjectType.Fighter, ForegroundObjectType.Bomber, ForegroundObjectType.MissileShip, ForegroundObjectType.SpaceTank );
                            AddRandomShipAtWormhole(GetPlanet(6), 1, 22, ForegroundObjectType.Fighter, ForegroundObjectType.Bomber, ForegroundObjectType.MissileShip, ForegroundObjectType.SpaceTank );
                            AddRandomShipAtWormhole(GetPlanet(9), 1, 22, ForegroundObjectType.Spider, ForegroundObjectType.SpaceTank, ForegroundObjectType.Raptor );
                        }
                        return;
                    // Steps 16 and 17 have no case, so after step 15 completes both are passed
                    // over silently within one call, and step 18 appears on the call after.
                    case 18:
                        SetTutorialMessage( Language.CurrentTutorialSteps.GetValue( "Int_Attack4_1a" ) + GetPlanet(7).Name + Language.CurrentTutorialSteps.GetValue( "Int_Attack4_1b"  ) + GetPlanet(4).Name + Language.CurrentTutorialSteps.GetValue( "Int_Attack4_1c"  ) );
                        SetTutorialMessage( CommandColor, Language.CurrentTutorialSteps.GetValue( "Int_Attack4_2a" ) + GetPlanet(3).Name + Language.CurrentTutorialSteps.GetValue( "Int_Attack4_2b"  ) + GetPlanet(4).Name + Language.CurrentTutorialSteps.GetValue( "Int_Attack4_2c"  ) );
                        SetTutorialMessage( StepColor, Language.CurrentTutorialSteps.GetValue( "Int_Attack4_3a" ) + GetPlanet(3).Name + Language.CurrentTutorialSteps.GetValue( "Int_Attack4_3b"  ) );
                        SetTutorialMessage( CommandColor, Language.CurrentTutorialSteps.GetValue( "Int_Attack4_4a" ) + GetPlanet(4).Name + Language.CurrentTutorialSteps.GetValue( "Int_Attack4_4b"  ) + GetPlanet(9).Name + Language.CurrentTutorialSteps.GetValue( "Int_Attack4_4c"  ) );

                        // Passes once planet 4 is controlled by player 0.
                        bool TakenPlanet4 = GetPlanet(4).ControllingPlayer == 0;

                        EndMessages( TakenPlanet4 );
                        if(Game.Instance.GameSecond % 60 == 0)
                        {
                            // A cap of 1 means a raid on the primary planet only when its
                            // TeamUnits[1] rollup has no allied units at all.
                            AddRandomShipAtWormhole(PrimaryPlanet, 1, 1, ForegroundObjectType.Fighter, ForegroundObjectType.Bomber, ForegroundObjectType.MissileShip, ForegroundObjectType.SpaceTank );
                            AddRandomShipAtWormhole(GetPlanet(4), 1, 4, ForegroundObjectType.Spider, ForegroundObjectType.SpaceTank, ForegroundObjectType.Raptor );
                            AddRandomShipAtWormhole(GetPlanet(6), 1, 3, ForegroundObjectType.Fighter, ForegroundObjectType.Bomber, ForegroundObjectType.MissileShip, ForegroundObjectType.SpaceTank );
                            AddRandomShipAtWormhole(GetPlanet(9), 1, 4, ForegroundObjectType.Spider, ForegroundObjectType.SpaceTank, ForegroundObjectType.Raptor );
                        }
                        return;
                    // Step 19 has no case, so after step 18 completes the same call advances
                    // through it and posts this step.
                    case 20:
                        FromFilePrefix = "Int_ScoutRem_";
                        SetTutorialMessageFromFile( CommandColor, 1 );
                        SetTutorialMessageFromFile( StepColor, 2 );
                        SetTutorialMessage( CommandColor, Language.CurrentTutorialSteps.GetValue( "Int_ScoutRem_3a" ) + GetPlanet(4).Name + Language.CurrentTutorialSteps.GetValue( "Int_ScoutRem_3b"  ) + GetPlanet(4).Name );
                        SetTutorialMessageFromFile( CommandColor, 4 );

                        bool ScoutedAll4 = true;
                        // Unlike the earlier scouting steps, this one covers every planet in the
                        // galaxy that player 0 does not hold.
                        for( int i = 0; i < Game.Instance.planets.Count; i++ )
                        {
                            Planet P = Game.Instance.planets[i];
                            if(P.LastScoutedGameSecond <= 0 && P.ControllingPlayer != 0)
                            {
                                ScoutedAll4 = false;
                                break;
                            }
                        }
                        EndMessages( ScoutedAll4 );
                        if(Game.Instance.GameSecond % 60 == 0)
                        {
                            AddRandomShipAtWormhole(PrimaryPlanet, 1, 8, ForegroundObjectType.Fighter, ForegroundObjectType.Bomber, ForegroundObjectType.MissileShip, ForegroundObjectType.SpaceTank );
                            AddRandomShipAtWormhole(GetPlanet(4), 1, 40, ForegroundObjectType.Spider, ForegroundObjectType.SpaceTank, ForegroundObjectType.Raptor );
                            AddRandomShipAtWormhole(GetPlanet(6), 1, 12, ForegroundObjectType.Fighter, ForegroundObjectType.Bomber, ForegroundObjectType.MissileShip, ForegroundObjectType.SpaceTank );
                            AddRandomShipAtWormhole(GetPlanet(9), 1, 12, ForegroundObjectType.Spider, ForegroundObjectType.SpaceTank, ForegroundObjectType.Raptor );
                        }
                        return;

                    // Steps 21 and 22 have no case and are both passed over within one call before
                    // this step appears.
                    case 23:
                        // FromFilePrefix is set twice in this step. Messages 2 and 3 come from
                        // "Int_Attack5_", then messages 3 and 4 from "Int_About_", followed by two
                        // explicit-key lines naming planets 8 and 7.
                        FromFilePrefix = "Int_Attack5_";
                        SetTutorialMessage( Language.CurrentTutorialSteps.GetValue( "Int_Attack5_1a" ) + GetPlanet(8).Name + Language.CurrentTutorialSteps.GetValue( "Int_Attack5_1b"  ) + GetPlanet(5).Name + Language.CurrentTutorialSteps.GetValue( "Int_Attack5_1c"  ) );
                        SetTutorialMessageFromFile( CommandColor, 2 );
                        SetTutorialMessageFromFile( StepColor, 3 );
                        FromFilePrefix = "Int_About_";
                        SetTutorialMessageFromFile( CommandColor, 3 );
                        SetTutorialMessageFromFile( StepColor, 4 );
                        SetTutorialMessage( CommandColor, Language.CurrentTutorialSteps.GetValue( "Int_AttackH_1a" ) + GetPlanet(8).Name + Language.CurrentTutorialSteps.GetValue( "Int_AttackH_1b"  ) );
                        SetTutorialMessage( Language.CurrentTutorialSteps.GetValue( "Int_AttackH_2a" ) + GetPlanet(7).Name + Language.CurrentTutorialSteps.GetValue( "Int_AttackH_2b"  ) );

                        // Passes when planet 8's ControllingPlayer is zero or negative.
                        bool TakenPlanet8 = GetPlanet(8).ControllingPlayer <= 0;

                        EndMessages( TakenPlanet8 );
                        if(Game.Instance.GameSecond % 60 == 0)
                        {
                            AddRandomShipAtWormhole(PrimaryPlanet, 1, 8, ForegroundObjectType.Fighter, ForegroundObjectType.Bomber, ForegroundObjectType.MissileShip, ForegroundObjectType.SpaceTank );
                            AddRandomShipAtWormhole(GetPlanet(4), 1, 40, ForegroundObjectType.Spider, ForegroundObjectType.SpaceTank, ForegroundObjectType.Raptor );
                            AddRandomShipAtWormhole(GetPlanet(6), 1, 12, ForegroundObjectType.Fighter, ForegroundObjectType.Bomber, ForegroundObjectType.MissileShip, ForegroundObjectType.SpaceTank );
                            AddRandomShipAtWormhole(GetPlanet(9), 1, 12, ForegroundObjectType.Spider, ForegroundObjectType.SpaceTank, ForegroundObjectType.Raptor );
                        }
                        return;
                    case 24:
                        FromFilePrefix = "Int_Closing_";
                        SetTutorialMessageFromFile( CommandColor, 1 );
                        SetTutorialMessageFromFile( 2 );
                        EndMessages( true );
                        return;
                    default:
                        IsComplete = true;
                        return;
                }
        }
    }
    
    /// <summary>
    /// Scratch list shared by the four random-garrison helpers. Each call clears it before filling
    /// it, so its contents are meaningful only during that call.
    /// </summary>
    private static System.Collections.Generic.List<ForegroundObjectType> randomTypes = new System.Collections.Generic.List<ForegroundObjectType>();
    /// <summary>
    /// Scratch list for AddRandomShipAtWormhole, cleared before it is filled and again once a
    /// wormhole has been chosen.
    /// </summary>
    private static System.Collections.Generic.List<OtherObject> validWormholes = new System.Collections.Generic.List<OtherObject>();
    /// <summary>
    /// Builds an InboundWave from one planet number to another, due at the given game second. It
    /// stores one unit type and count in both Units and TypesForDirectAdd, then registers the wave.
    /// Steps schedule through this helper and later poll Game.Instance.InboundWaves to see whether
    /// the wave has been dealt with.
    /// </summary>
    private static InboundWave Helper_ScheduleTutorialWave(int fromPlanetNumber, int toPlanetNumber, int gameSecond, ForegroundObjectType waveType, int waveCount )
    {
        InboundWave newWave = new InboundWave(fromPlanetNumber, toPlanetNumber, gameSecond, 8, "");
        newWave.Units[waveType] = waveCount;
        newWave.TypesForDirectAdd.AddPair(waveType, waveCount);

        // Registered both on the target planet and in the game-wide list; the steps watch only the
        // game-wide count.
        newWave.ToPlanet.InboundWaves.Add(newWave);
        Game.Instance.InboundWaves.Add(newWave);
        return newWave;
    }

    /// <summary>
    /// Looked up again on every access rather than cached, asking for the player this process shows
    /// the UI for.
    /// </summary>
    public Player LocalPlayer
    {
        get
        {
            return Game.Instance.GetLocalPlayer( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor );
        }
    }

    /// <summary>
    /// Always planets[0], cached on first read.
    /// </summary>
    public Planet PrimaryPlanet
    {
        get
        {
            if(primaryPlanet == null) primaryPlanet = Game.Instance.planets[0];
            return primaryPlanet;
        }
    }

    /// <summary>
    /// Treats the planet number as an index into Game.Instance.planets. The Intermediate steps rely
    /// on planet numbers matching positions in that list.
    /// </summary>
    public Planet GetPlanet( int PlanetNumber)
    {
        return Game.Instance.planets[PlanetNumber];
    }


    public Planet EnemyPlanet
    {
        get
        {
            if(enemyPlanet == null)
            {
                // Resolved only once, so TutorialLevel must be set before the first read of
                // EnemyPlanet.
                if(TutorialLevel == 0) enemyPlanet = Game.Instance.planets[1];
                else enemyPlanet = Game.Instance.planets[8];
            }
            return enemyPlanet;
        }
    }

    public Planet PlanetToTake
    {
        get
        {
            // Always planets[2], cached on first read.
            if(planetToTake == null) planetToTake = Game.Instance.planets[2];
            return planetToTake;
        }
    }

    /// <summary>
    /// Records the step's test result, replaces any earlier status line and posts a new one. It is
    /// LightGreen with the "All_Cmplt" text when the test passes and LightSalmon with "All_Incmplt"
    /// otherwise. Setting HasSetMessage at the end is what keeps the step's body lines from being
    /// posted again on later calls.
    /// </summary>
    public void EndMessages(bool AreConditionsComplete)
    {
        IsWaitingForEnterKey = AreConditionsComplete;

        // Steps the index back after each removal, so the element that shifts into slot i is still
        // checked. Example: with "E" lines at 2 and 3, removing 2 moves the other into 2, and i--
        // makes the loop read it next.
        for(int i = 0; i < ZenmevelGUIManager.Instance.LocalMessages.Count; i++)
        {
            if(ZenmevelGUIManager.Instance.LocalMessages[i].Descriptor == "E")
            {
                ZenmevelGUIManager.Instance.LocalMessages.RemoveAt(i);
                i--;
            }
        }

      
        // Tagged "E", so it gets past the HasSetMessage guard; the renderer check still applies.
        if(AreConditionsComplete)
            SetTutorialMessage( "E", ColorMath.LightGreen, Language.CurrentTutorialSteps.GetValue( "All_Cmplt" ) );
        else
            SetTutorialMessage( "E", ColorMath.LightSalmon, Language.CurrentTutorialSteps.GetValue( "All_Incmplt" ) );

        HasSetMessage = true;
    }

    /// <summary>
    /// Body line in white, tagged "M".
    /// </summary>
    public void SetTutorialMessageFromFile( int Index )
    {
        SetTutorialMessageFromFile( "M", ColorMath.White, Index );
    }
    public void SetTutorialMessageFromFile( Color C, int Index )
    {
        SetTutorialMessageFromFile( "M", C, Index );
    }
    /// <summary>
    /// Looks up FromFilePrefix plus the index in the current language's tutorial table and posts
    /// the result. The same guards run here first, so nothing is looked up when the line would be
    /// dropped anyway.
    /// </summary>
    public void SetTutorialMessageFromFile( string Descriptor, Color C, int Index )
    {
        if(HasSetMessage && Descriptor != "E") return;//this is just a guard to prevent overwrites... because the intended messages might be set after the error... which seems a little weird to do, but has happened more than once
        // Without a renderer nothing is posted, although EndMessages still sets HasSetMessage for
        // the step.
        if(Game.Instance.renderer == null) return;
        SetTutorialMessage( Descriptor, C, Language.CurrentTutorialSteps.GetValue( FromFilePrefix + Index ) );
    }

    public void SetTutorialMessage( string Text )
    {
        SetTutorialMessage( "M", ColorMath.White, Text );
    }
    public void SetTutorialMessage( Color C, string Text )
    {
        SetTutorialMessage( "M", C, Text );
    }
    public void SetTutorialMessage( string Descriptor, Color C, string Text )
    {
        if(HasSetMessage && Descriptor != "E") return;//this is just a guard to prevent overwrites... because the intended messages might be set after the error... which seems a little weird to do, but has happened more than once
        if(Game.Instance.renderer == null) return;
        // A LightNormal-font line carrying the descriptor tag. IsDisplayUntilSet and a
        // DisplayUntil 300 days ahead keep it on screen until Process removes "M" and "E" lines
        // when the step advances.
        TextLine Line = new TextLine( Descriptor, Text, FontType.LightNormal, C );
        Line.IsDisplayUntilSet = true;
        Line.DisplayUntil = DateTime.Now.AddDays( 300 );
        ZenmevelGUIManager.Instance.LocalMessages.Add(Line);
        // Tells the stats window that a new chat line has arrived since it last displayed the log.
        InGameStatsWindow.Instance.ChatLineHasComeInSinceLastLogDisplay = true;
    }

    /// <summary>
    /// Removes every foreground player unit on every planet, of any owner, except those whose
    /// ShipType is Command_Station. Cold-storage units are not touched.
    /// </summary>
    public void RemoveAllExistingShips()
    {
        Planet P = null;
        for( int i = 0; i < Game.Instance.planets.Count; i++ )
        {
            P = Game.Instance.planets[i];
            int j = 0;
            ForegroundObject GO = null;
            // j moves forward only past a kept unit. After a removal the same index is read again,
            // so the loop ends only if RemoveFgObject takes the unit out of FgPlayerUnits.
            while(P.FgPlayerUnits.Count > j)
            {
                GO = P.FgPlayerUnits[j];
                if( GO.UnitData.Immutable.ShipType == ShipType.Command_Station)
                {
                    j++;
                    continue;
                }
                else
                {
                    Game.Instance.RemoveFgObject( GO, false );
                }
            }

        }
    }

    /// <summary>
    /// Removes every unit of the given type, of any owner, from each planet's FgPlayerUnits, using
    /// the same read-again indexing as RemoveAllExistingShips.
    /// </summary>
    public void RemoveAllShipsOfType(ForegroundObjectType Type)
    {
        Planet P = null;
        for(int i = 0; i < Game.Instance.planets.Count; i++)
        {
            P = Game.Instance.planets[i];
            int j = 0;
            ForegroundObject GO = null;
            while(P.FgPlayerUnits.Count > j)
            {
                GO = P.FgPlayerUnits[j];
                if(GO.UnitData.Immutable.Type != Type)
                {
                    j++;
                    continue;
                }
                Game.Instance.RemoveFgObject(GO, false);
            }
        }
    }


    /// <summary>
    /// Any positive owner becomes 8, which is why callers pass 1 for the AI side; 0 and negative
    /// numbers pass through unchanged. A fresh object number is allocated for each spawn, and
    /// whatever AddFgObject returns is passed back.
    /// </summary>
    public ForegroundObject AddShip( int X, int Y, Planet P, ForegroundObjectType Type, int PlayerNumber )
    {
        if( PlayerNumber > 0 )
            PlayerNumber = 8;

        ForegroundObject NewObj = Game.Instance.AddFgObject( Game.Instance.GetNextFGObjectNumber(), X, Y, P, Type, PlayerNumber, false, false, false, false, false,  //there are better ways...
            true, true, ActionStatus.Normal, null, -1, false );

        return NewObj;
    }

    /// <summary>
    /// Spawns at another ship's centre and on that ship's planet, with the same owner mapping as
    /// AddShip.
    /// </summary>
    public ForegroundObject AddShipAtShip( ForegroundObject AtShip, ForegroundObjectType Type, int PlayerNumber )
    {
        if( PlayerNumber > 0 )
            PlayerNumber = 8;

        ForegroundObject NewObj = Game.Instance.AddFgObject( Game.Instance.GetNextFGObjectNumber(), AtShip.LocationCenter.X, AtShip.LocationCenter.Y, AtShip.CurrentPlanet, Type, PlayerNumber, false, false, false, false, false,  //there are better ways...
            true, true, ActionStatus.Normal, null, -1, false );

        return NewObj;
    }
    /// <summary>
    /// Same as the ForegroundObject version but anchored on an OtherObject, which is how wormholes
    /// are used as spawn points.
    /// </summary>
    public ForegroundObject AddShipAtShip(OtherObject AtObject, ForegroundObjectType Type, int PlayerNumber)
    {
        if(PlayerNumber > 0)
            PlayerNumber = 8;

        ForegroundObject NewObj = Game.Instance.AddFgObject(Game.Instance.GetNextFGObjectNumber(), AtObject.LocationCenter.X, AtObject.LocationCenter.Y, AtObject.CurrentPlanet, Type, PlayerNumber, false, false, false, false, false,  //there are better ways...
            true, true, ActionStatus.Normal, null, -1, false);

        return NewObj;
    }
    /// <summary>
    /// Spawns at explicit coordinates and then sets the guard target if an object came back.
    /// ObjectToGuard may be null, and the OtherObject-based random helpers do pass null.
    /// </summary>
    public ForegroundObject AddGuardingShip(int X, int Y, Planet P, ForegroundObjectType Type, int PlayerNumber, ForegroundObject ObjectToGuard)
    {
        if(PlayerNumber > 0)
            PlayerNumber = 8;

        ForegroundObject NewObj = Game.Instance.AddFgObject( Game.Instance.GetNextFGObjectNumber(), X, Y, P, Type, PlayerNumber, false, false, false, false, false,  //there are better ways...
            true, true, ActionStatus.Normal, null, -1, false);
        if(NewObj != null) NewObj.SetGuardingObject(ObjectToGuard, true);

        return NewObj;
    }
    /// <summary>
    /// Spawns on the guarded ship's planet, at its centre, and sets that ship as the guard target.
    /// </summary>
    public ForegroundObject AddGuardingShip(ForegroundObject ObjectToGuard, ForegroundObjectType Type, int PlayerNumber)
    {
        if(PlayerNumber > 0)
            PlayerNumber = 8;

        ForegroundObject NewObj = Game.Instance.AddFgObject( Game.Instance.GetNextFGObjectNumber(), ObjectToGuard.LocationCenter.X, ObjectToGuard.LocationCenter.Y, ObjectToGuard.CurrentPlanet, Type, PlayerNumber, false, false, false, false, false,  //there are better ways...
            true, true, ActionStatus.Normal, null, -1, false);
        if(NewObj != null) NewObj.SetGuardingObject(ObjectToGuard, true);

        return NewObj;

    }


    /// <summary>
    /// Collects units selected on the planet currently being viewed, of any owner, using the
    /// non-simulation selection flag.
    /// </summary>
    public List<ForegroundObject> GetSelectedShips()
    {
        List<ForegroundObject> Returnable = new List<ForegroundObject>();
        Planet P = Game.Instance.LocalCurrentPlanetNonSim;
        foreach(ForegroundObject FG in P.FgPlayerUnits)
        {
            if(FG.IsSelectedNonSim) Returnable.Add(FG);
        }
        return Returnable;
    }
    public bool IsTypeSelected(ForegroundObjectType Type)
    {
        List<ForegroundObject> Selected = GetSelectedShips();
        foreach( ForegroundObject FG in Selected )
        {
            if(FG.UnitData.Immutable.Type == Type) return true;
        }
        return false;
    }


    /// <summary>
    /// Collects the local player's units on the viewed planet whose DestinationPoint
    /// Mat.IsPointEmpty reports as not empty.
    /// </summary>
    public List<ForegroundObject> GetMovingShips()
    {
        List<ForegroundObject> Returnable = new List<ForegroundObject>();
        Planet P = Game.Instance.LocalCurrentPlanetNonSim;
        foreach(ForegroundObject FG in P.FgPlayerUnits)
        {
            if(FG.UnitData.PlayerNumber != LocalPlayer.Number) continue;
            if(!Mat.IsPointEmpty( FG.DestinationPoint )) Returnable.Add(FG);
        }
        return Returnable;
    }

    public bool IsTypeMoving(ForegroundObjectType Type)
    {
        List<ForegroundObject> Selected = GetMovingShips();
        foreach( ForegroundObject FG in Selected )
        {
            if(FG.UnitData.Immutable.Type == Type) return true;
        }
        return false;
    }

    /// <summary>
    /// Collects local units on the viewed planet that have at least one Wormhole command anywhere
    /// in their list. The inner break keeps each unit from being added more than once.
    /// </summary>
    public List<ForegroundObject> GetShipsWithWormholeTravelPath()
    {
        List<ForegroundObject> Returnable = new List<ForegroundObject>();
        Planet P = Game.Instance.LocalCurrentPlanetNonSim;
        foreach(ForegroundObject FG in P.FgPlayerUnits)
        {
            if(FG.UnitData.PlayerNumber != LocalPlayer.Number) continue;
            if(FG.CurrentCommands != null && FG.CurrentCommands.Count > 0)
            {
                foreach(UnitCommand Command in FG.CurrentCommands)
                {
                    if(Command.Type == UnitCommandType.Wormhole)
                    {
                        Returnable.Add(FG);
                        break;
                    }
                }
            }
        }
        return Returnable;
    }

    /// <summary>
    /// Scans the commands of each candidate again for a Wormhole command whose TargetPlanet is P,
    /// returning true on the first match. Units on planets other than the viewed one are never
    /// candidates.
    /// </summary>
    public bool IsTypeMovingToPlanet(ForegroundObjectType Type, Planet P)
    {
        List<ForegroundObject> Selected = GetShipsWithWormholeTravelPath();
        foreach( ForegroundObject FG in Selected )
        {
            if(FG.UnitData.Immutable.Type == Type && FG.CurrentCommands != null && FG.CurrentCommands.Count > 0)
            {
                foreach(UnitCommand Command in FG.CurrentCommands)
                {
                    if(Command.Type == UnitCommandType.Wormhole && Command.TargetPlanet == P)
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Checks only P's FgPlayerUnits for a local unit of the type; cold storage is not included.
    /// </summary>
    public bool IsTypeOnPlanet(ForegroundObjectType Type, Planet P)
    {
        foreach(ForegroundObject FG in P.FgPlayerUnits)
        {
            if(FG.UnitData.PlayerNumber != LocalPlayer.Number) continue;
            if(FG.UnitData.Immutable.Type == Type) return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the first match in planet list order, then unit order, or null when the local player
    /// has no unit of that type.
    /// </summary>
    public ForegroundObject GetShipOfTypeFromAnyPlanet(ForegroundObjectType Type)
    {
        Planet P = null;
        for(int i = 0; i < Game.Instance.planets.Count; i++)
        {
            P = Game.Instance.planets[i];
            foreach(ForegroundObject FG in P.FgPlayerUnits)
            {
                if(FG.UnitData.PlayerNumber != LocalPlayer.Number) continue;
                if(FG.UnitData.Immutable.Type == Type) return FG;
            }
        }
        return null;
    }


    /// <summary>
    /// Collects every local unit of the type on all planets, active units only, excluding cold
    /// storage.
    /// </summary>
    public List<ForegroundObject> GetAllShipsOfTypeFromAnyPlanet(ForegroundObjectType Type)
    {
        List<ForegroundObject> Returnable = new List<ForegroundObject>();
        Planet P = null;
        for(int i = 0; i < Game.Instance.planets.Count; i++)
        {
            P = Game.Instance.planets[i];
            foreach(ForegroundObject FG in P.FgPlayerUnits)
            {
                if(FG.UnitData.PlayerNumber != LocalPlayer.Number) continue;
                if(FG.UnitData.Immutable.Type == Type) Returnable.Add(FG);
            }
        }
        return Returnable;
    }
    /// <summary>
    /// Unlike the any-planet helpers, this takes an explicit owner, mapped as in AddShip so that
    /// any positive number becomes 8, and it also scans FgColdStorageUnits. Example: passing 1
    /// counts player 8's units.
    /// </summary>
    public List<ForegroundObject> GetAllShipsOfTypeFromPlanet(ForegroundObjectType Type, Planet p, int PlayerNumber)
    {
        
        if( PlayerNumber > 0 )
            PlayerNumber = 8;

        List<ForegroundObject> Returnable = new List<ForegroundObject>();
        foreach(ForegroundObject FG in p.FgPlayerUnits)
        {
            if(FG.UnitData.PlayerNumber != PlayerNumber) continue;
            if(FG.UnitData.Immutable.Type == Type) Returnable.Add(FG);
        }
        foreach(ForegroundObject FG in p.FgColdStorageUnits)
        {
            if(FG.UnitData.PlayerNumber != PlayerNumber) continue;
            if(FG.UnitData.Immutable.Type == Type) Returnable.Add(FG);
        }
        return Returnable;
    }

    /// <summary>
    /// Collects local units of the type, on all planets, that have at least one Wormhole command.
    /// The labs step needs three of these.
    /// </summary>
    public List<ForegroundObject> GetAllShipsOfTypeFromAnyPlanetWithWormholePath(ForegroundObjectType Type)
    {
        List<ForegroundObject> Returnable = new List<ForegroundObject>();
        Planet P = null;
        for(int i = 0; i < Game.Instance.planets.Count; i++)
        {
            P = Game.Instance.planets[i];
            foreach(ForegroundObject FG in P.FgPlayerUnits)
            {
                if(FG.UnitData.PlayerNumber != LocalPlayer.Number) continue;
                if(FG.UnitData.Immutable.Type == Type && FG.CurrentCommands != null && FG.CurrentCommands.Count > 0)
                {
                    foreach(UnitCommand Command in FG.CurrentCommands)
                    {
                        if(Command.Type == UnitCommandType.Wormhole)
                        {
                            Returnable.Add(FG);
                            break;
                        }
                    }
                }
            }
        }
        return Returnable;
    }


    /// <summary>
    /// Returns the location of the wormhole on ToPlanet whose endpoint is FromPlanet, or (0,0) when
    /// no wormhole links the two planets.
    /// </summary>
    public ZenmevelPoint FindWormholeLocationIn(Planet ToPlanet, Planet FromPlanet)
    {
        foreach(OtherObject Hole in ToPlanet.FgWormholes)
        {
            if(Hole.MobileData.WormholeData.WormholeEndpoint == FromPlanet) return Hole.LocationCenter;
        }
        return ZenmevelPoint.Create(0,0);
    }


    /// <summary>
    /// Places one post per non-wormhole resource, in FgResources order, until NumberCommandPosts
    /// have been placed; with fewer resources, fewer posts appear. The count is checked after
    /// placing, so a request of 0 still places one post. A single type skips the random draw, so
    /// MapRandom advances only when there is a choice.
    /// </summary>
    public void AddCommandPosts(Planet P, int NumberCommandPosts, int PlayerNumber, MersenneTwister MapRandom, params ForegroundObjectType[] CommandPostTypes )
    {
        if( PlayerNumber > 0 )
            PlayerNumber = 8;

        int Count = 0;
        foreach( OtherObject Res in P.FgResources )
        {
            if(Res.TypeData.IsWormhole) continue;
            Game.Instance.AddFgObject( Game.Instance.GetNextFGObjectNumber(), Res.LocationCenter.X, Res.LocationCenter.Y, P, CommandPostTypes.Length == 1 ? CommandPostTypes[0] : CommandPostTypes[MapRandom.Next(0, CommandPostTypes.Length)], PlayerNumber, false, false, false, false, false,  //there are better ways...
                true, true, ActionStatus.Normal, null, -1, false);
            Count++;
            if(Count >= NumberCommandPosts) break;
        }
    }

    /// <summary>
    /// List-based twin of the params overload with identical placement rules. It is used for the
    /// buy-category subtype list.
    /// </summary>
    public void AddCommandPosts(Planet P, int NumberCommandPosts, int PlayerNumber, MersenneTwister MapRandom, List<ForegroundObjectType>CommandPostTypes )
    {
        if( PlayerNumber > 0 )
            PlayerNumber = 8;

        int Count = 0;
        foreach( OtherObject Res in P.FgResources )
        {
            if(Res.TypeData.IsWormhole) continue;
            Game.Instance.AddFgObject( Game.Instance.GetNextFGObjectNumber(), Res.LocationCenter.X, Res.LocationCenter.Y, P, CommandPostTypes.Count == 1 ? CommandPostTypes[0] : CommandPostTypes[MapRandom.Next(0, CommandPostTypes.Count)], PlayerNumber, false, false, false, false, false,  //there are better ways...
                true, true, ActionStatus.Normal, null, -1, false);
            Count++;
            if(Count >= NumberCommandPosts) break;
        }
    }

    /// <summary>
    /// For each listed type, draws a count from MapRandom with Min and Max and queues that many
    /// entries. It then shuffles the queue three times and spawns each entry guarding ToGuard at
    /// its position. Example: Fighter and Bomber drawn as 3 and 5 give 8 ships in shuffled order. A
    /// null ToGuard returns before any random draw.
    /// </summary>
    public void AddRandomNumberOfShips(ForegroundObject ToGuard, int PlayerNumber, MersenneTwister MapRandom, int Min, int Max, params ForegroundObjectType[] Types)
    {
        if( PlayerNumber > 0 )
            PlayerNumber = 8;

        if( ToGuard == null ) return;
        randomTypes.Clear();
        int c = 0;
        foreach(ForegroundObjectType type in Types)
        {
            // A draw of zero or less adds nothing for that type, since the while loop only runs
            // for positive counts.
            c = MapRandom.Next( Min, Max );
            while(c > 0)
            {
                randomTypes.Add(type);
                c--;
            }
        }

        // Three shuffles in a row with the same source. Each one advances MapRandom, so later map
        // draws depend on the queue length here.
        Configuration.Randomize(randomTypes, MapRandom);
        Configuration.Randomize(randomTypes, MapRandom);
        Configuration.Randomize(randomTypes, MapRandom);

        foreach(ForegroundObjectType Type in randomTypes)
            AddGuardingShip(ToGuard.LocationCenter.X, ToGuard.LocationCenter.Y, ToGuard.CurrentPlanet, Type, PlayerNumber, ToGuard);
    }
    /// <summary>
    /// Same as the ForegroundObject version, except the ships are placed at LocatedAround's centre
    /// and given no guard target.
    /// </summary>
    public void AddRandomNumberOfShips(OtherObject LocatedAround, int PlayerNumber, MersenneTwister MapRandom, int Min, int Max, params ForegroundObjectType[] Types)
    {
        if( PlayerNumber > 0 )
            PlayerNumber = 8;

        if( LocatedAround == null ) return;
        randomTypes.Clear();
        int c = 0;
        foreach(ForegroundObjectType type in Types)
        {
            c = MapRandom.Next( Min, Max );
            while(c > 0)
            {
                randomTypes.Add(type);
                c--;
            }
        }

        Configuration.Randomize(randomTypes, MapRandom);
        Configuration.Randomize(randomTypes, MapRandom);
        Configuration.Randomize(randomTypes, MapRandom);

        foreach(ForegroundObjectType Type in randomTypes)
            AddGuardingShip(LocatedAround.LocationCenter.X, LocatedAround.LocationCenter.Y, LocatedAround.CurrentPlanet, Type, PlayerNumber, null);
    }

    /// <summary>
    /// Like AddRandomNumberOfShips, but first picks NumberOfTypesToAdd types from Types and draws
    /// one count per pick.
    /// </summary>
    public void AddRandomSubsetOfShips(ForegroundObject ToGuard, int PlayerNumber, MersenneTwister MapRandom, int Min, int Max, int NumberOfTypesToAdd, params ForegroundObjectType[] Types)
    {
        if( PlayerNumber > 0 )
            PlayerNumber = 8;

        if( ToGuard == null ) return;
        // Picks are made with replacement, so one type can be chosen more than once and then gets
        // separate batches. Example: picking 2 from four types may yield FighterII twice.
        ForegroundObjectType[] SelectedTypes = new ForegroundObjectType[NumberOfTypesToAdd];
        for( int i = 0; i < SelectedTypes.Length; i++ )
            SelectedTypes[i] = Types[MapRandom.Next( 0, Types.Length )];

        randomTypes.Clear();
        int c = 0;
        foreach(ForegroundObjectType type in SelectedTypes)
        {
            c = MapRandom.Next(Min, Max);
            while(c > 0)
            {
                randomTypes.Add(type);
                c--;
            }
        }

        Configuration.Randomize(randomTypes, MapRandom);
        Configuration.Randomize(randomTypes, MapRandom);
        Configuration.Randomize(randomTypes, MapRandom);

        foreach(ForegroundObjectType Type in randomTypes)
            AddGuardingShip(ToGuard.LocationCenter.X, ToGuard.LocationCenter.Y, ToGuard.CurrentPlanet, Type, PlayerNumber, ToGuard);
    }
    /// <summary>
    /// OtherObject twin of the subset helper: the ships are placed at the object's centre with no
    /// guard target.
    /// </summary>
    public void AddRandomSubsetOfShips(OtherObject LocatedAround, int PlayerNumber, MersenneTwister MapRandom, int Min, int Max, int NumberOfTypesToAdd, params ForegroundObjectType[] Types)
    {
        if( PlayerNumber > 0 )
            PlayerNumber = 8;

        if( LocatedAround == null ) return;
        ForegroundObjectType[] SelectedTypes = new ForegroundObjectType[NumberOfTypesToAdd];
        for( int i = 0; i < SelectedTypes.Length; i++ )
            SelectedTypes[i] = Types[MapRandom.Next( 0, Types.Length )];

        randomTypes.Clear();
        int c = 0;
        foreach(ForegroundObjectType type in SelectedTypes)
        {
            c = MapRandom.Next(Min, Max);
            while(c > 0)
            {
                randomTypes.Add(type);
                c--;
            }
        }

        Configuration.Randomize(randomTypes, MapRandom);
        Configuration.Randomize(randomTypes, MapRandom);
        Configuration.Randomize(randomTypes, MapRandom);
        foreach(ForegroundObjectType Type in randomTypes)
            AddGuardingShip(LocatedAround.LocationCenter.X, LocatedAround.LocationCenter.Y, LocatedAround.CurrentPlanet, Type, PlayerNumber, null);
    }

    /// <summary>
    /// Spawns one ship of a random type at a random qualifying wormhole on TargetPlanet and plays
    /// the "WarpInEnemy" sound. Nothing happens when the planet's TeamUnits[1] rollup already has
    /// ShipCap or more allied units, or when no wormhole qualifies.
    /// </summary>
    public void AddRandomShipAtWormhole(Planet TargetPlanet, int PlayerNumber, int ShipCap, params ForegroundObjectType[] Types)
    {
        if( PlayerNumber > 0 )
            PlayerNumber = 8;

        // Example: with ShipCap 3 and three units in AlliedUnits the call returns at once; with
        // two it goes on.
        PlanetUnitRollup PU = TargetPlanet.TeamUnits[1];
        if( PU.AlliedUnits.Count >= ShipCap )
            return;

        validWormholes.Clear();
        foreach(OtherObject Hole in TargetPlanet.FgWormholes)
        {
            // A wormhole qualifies only if its endpoint exists and that planet's ControllingPlayer
            // equals the mapped owner number, which is 8 when 1 is passed.
            if(Hole.MobileData.WormholeData.WormholeEndpoint == null || Hole.MobileData.WormholeData.WormholeEndpoint.ControllingPlayer != PlayerNumber) continue;
            validWormholes.Add(Hole);
        }

        if( validWormholes.Count == 0 )
            return;

        // Both the wormhole and the type are drawn from Configuration.NonSimRandom, not from the
        // simulation random source the setup steps use.
        OtherObject Found = validWormholes[Configuration.NonSimRandom.Next(0, validWormholes.Count)];
        validWormholes.Clear();
        AddShipAtShip(Found, Types[Configuration.NonSimRandom.Next(0,Types.Length)], PlayerNumber);
        Game.Instance.PlaySound( "WarpInEnemy", SoundType.ShipSounds );
    }
}
