using Zenmevel.Universal;

public partial class OffroadScenario {
    /// <summary>
    /// Returns Angle + AmountToAdd wrapped into [0, 360) by a single step, as MapGenerator does.
    /// </summary>
    private FInt SafeAddAngle( FInt Angle, FInt AmountToAdd ) {
        Angle += AmountToAdd;
        if ( Angle >= 360 ) Angle -= 360;
        if ( Angle < Mat.Zero ) Angle += 360;
        return Angle;
    }

    /// <summary>
    /// In the roaming enclave rescue, one fleeing enclave arrives every three seconds until all
    /// 47 have come.
    /// </summary>
    private FInt Helper_RoamingEnclaveRescue_GetNumberOfSecondsPerSpawn() {
        return (FInt)3;
    }
}
