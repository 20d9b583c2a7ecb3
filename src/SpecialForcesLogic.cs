using System.Collections.Generic;

/// <summary>
/// Chooses where the AI's special forces go: every ten game seconds, the AI-held planet with the
/// most human military on it, once the humans there outweigh the AI's own forces. The AI thread
/// reads CurrentTargetPlanetID with each AI turn.
/// </summary>
public class SpecialForcesLogic
{
    public static readonly SpecialForcesLogic Instance = new SpecialForcesLogic();

    public int CurrentTargetPlanetID = -1;

    private SpecialForcesLogic()
    {
    }

    public void PerformPerGameSecondMainThreadLogic()
    {
        if ( Game.Instance.GameSecond % 10 != 0 )
            return;
        Planet target = null;
        foreach ( Planet planet in Game.Instance.planets )
        {
            if ( planet.IsObstacle || planet.IsOffroad || planet.OrbitalCommandStation == null || planet.OrbitalCommandStation.UnitData.Player.Type != PlayerType.AI )
                continue;
            if ( planet.LastHumanMilitaryStrengthSim <= planet.LastAIMilitaryStrengthSim )
                continue;
            if ( target == null || planet.LastHumanMilitaryStrengthSim > target.LastHumanMilitaryStrengthSim )
                target = planet;
        }
        CurrentTargetPlanetID = target == null ? -1 : target.PlanetNumber;
    }

    public void CheckForAlertsToAdd( List<IncomingWaveInfo> AlertList )
    {
        if ( CurrentTargetPlanetID < 0 || CurrentTargetPlanetID >= Game.Instance.planets.Count )
            return;
        Planet planet = Game.Instance.planets[CurrentTargetPlanetID];
        AlertList.Add( new IncomingWaveInfo( Language.Current.GetValue( "SpecialForcesRespondingTo" ) + " " + planet.Name, AlertsWindow.PRESENCE_ALERTS, planet ) );
    }
}
