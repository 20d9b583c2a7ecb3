/*
 * Sets up a newly created unit's per-instance state from its type data, and computes the unit's
 * effective movement speed. InitializeDependentVariables loads UnitData for the given player and
 * type and fails early if it is missing. Only then does it set rotation, position, health, fade,
 * module slots and subroutine from that data. BoostSpeed applies, in order, a Defender-mode
 * override, AI minimum-speed floors, and optional effect boosts from the current rollup.
 */
using System;

public partial class ForegroundObject {
    #region working variables
    public void InitializeDependentVariables( int X, int Y, int PlayerNumber, ForegroundObjectType Type ) {
       // Raises the global last object number so it is never below this object's number.
       if ( this.FGObjectNumber > Game.Instance.GlobalLastFGObjectNumber ) Game.Instance.GlobalLastFGObjectNumber = this.FGObjectNumber;
        this.SetUnitDataFromPlayer( PlayerNumber, Type );
        // Every later step reads UnitData, so a missing or uninitialized entry throws here.
        if ( this.UnitData == null || !this.UnitData.Immutable.IsInitialized ) {
            throw new Exception("Null UnitData for " + Type);
        }
        if ( this.UnitData.Immutable.StartWithRandomRotation ) {
            // Seeding with the object number means the same object number always yields the same
            // starting angle.
            workingPerUnitRandom.ReinitializeWithSeed( this.FGObjectNumber );
            this.RotationRadiansSim = Mat.DegreesToRadiansF( (FInt)workingPerUnitRandom.Next( 0, 360 ) );
        }
        //MAIN INIT
        this.locationCenter.X = X;
        this.locationCenter.Y = Y;
        this.ClearDestination(true);
        this.SetHealth( this.UnitData.StartingHealth, false, false, false, null );
        if ( this.UnitData.Immutable.IsAllProcessingSkipped )
            this.FadeInAmount = 255;

        // One module slot per attachment point, each starting with no module and a None type
        // mapping.
        if ( this.UnitData.Immutable.ShipAttachmentPoints != null ) {
            this.Modules = new ForegroundObject[ UnitData.Immutable.ShipAttachmentPoints.Length ];
            this.LastModuleTypeToAttachmentPointMappings = new ForegroundObjectType[ UnitData.Immutable.ShipAttachmentPoints.Length ];
            for ( int i = 0; i < UnitData.Immutable.ShipAttachmentPoints.Length; i++ ) {
                this.Modules[ i ] = null;
                this.LastModuleTypeToAttachmentPointMappings[ i ] = ForegroundObjectType.None;
            }
        }
        // Only a non-Normal default overwrites SubroutineType, so a Normal default leaves the
        // current value in place.
        if ( UnitData.Immutable.DefaultSubroutine != AISubroutineType.Normal )
            this.SubroutineType = UnitData.Immutable.DefaultSubroutine;
    }
    #endregion
    #region Processing
    private int BoostSpeed(int Speed, bool CanBeSpeedBoosted)
    {
        // Zero or negative speed returns 0 before any override, so immobile units never get the
        // Defender or AI speeds.
        if (Speed <= 0)
        {
            return 0;
        }

        // This flat 1400 returns before the floors and ignores CanBeSpeedBoosted.
        if (Game.Instance.Options.Campaign.IsDefender &&
            CurrentPlanet != null &&
            (CurrentPlanet.OrbitalCommandStation == null ||
            (CurrentPlanet.OrbitalCommandStation.UnitData.Player.Type == PlayerType.AI &&
            GuardingObject == null &&
            UnitData.AttackPower > 0 &&
            this.AIBehaviorType == global::AIBehaviorType.Normal)))
        {
            //In Defender games, the AI has a little extra edge.
            return 1400;
        }
        
        // Floors only raise speed: under FastAndDangerous, 150 becomes 200 while 500 stays 500.
        if ( this.UnitData.Player.Type == PlayerType.AI ) {
            if ( this.UnitData.Player.AITypeData.GetsSpeedRacerLogic ) {
                switch ( Game.Instance.Options.CurrentCombatStyle ) {
                    case CombatStyle.Normal:
                        if ( Speed < 100 ) Speed = 100;
                        break;
                    case CombatStyle.FastAndDangerous:
                        if ( Speed < 200 ) Speed = 200;
                        break;
                    case CombatStyle.Blitz:
                        if ( Speed < 400 ) Speed = 400;
                        break;
                }
            } else if ( this.UnitData.Player.AITypeData.GetsTagTeamerLogic ) {
                int MinSpeed = 40;
                switch ( Game.Instance.Options.CurrentCombatStyle ) {
                    case CombatStyle.FastAndDangerous:
                        MinSpeed = 80;
                        break;
                    case CombatStyle.Blitz:
                        MinSpeed = 160;
                        break;
                }
                // The tag-team floor applies only on a planet whose controller is on this unit's
                // team.
                if ( CurrentPlanet != null &&
                        Speed < MinSpeed &&
                        Player.AreSameTeam( CurrentPlanet.ControllingPlayer, this.UnitData.PlayerNumber ) ) Speed = MinSpeed;
            }
        }
        // The floors above still apply when effect boosts are not allowed.
        if (!CanBeSpeedBoosted)
        {
            return Speed;
        }

        //Now boost it based on effects
        if (this.CurrentRollup != null) {
            if ( this.CurrentRollup.AlliedSpeedBoostCount > 0 )
                Speed += this.CurrentRollup.AlliedSpeedBoostCount;
            // The 200% boost triples speed (100 becomes 300) and takes precedence over the 100%
            // boost, which doubles it.
            if (this.CurrentRollup.IncreasesAllySpeedByTwoHundredPercent.Count > 0 && Speed > 1 )
                Speed += Speed + Speed;
            else if (this.CurrentRollup.IncreasesAllySpeedByOneHundredPercent.Count > 0 && Speed > 1 )
                Speed += Speed;
        }
        return Speed;
    }
    #endregion
}
