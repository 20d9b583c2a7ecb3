/// <summary>
/// A ship design a player saved: a module loadout for a modular parent ship.
/// </summary>
public class PlayerShipDesign
{
    public readonly ModularShipTemplate Design;

    public PlayerShipDesign( ModularShipTemplate Design )
    {
        this.Design = Design;
    }
}
