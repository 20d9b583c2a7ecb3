/// <summary>
/// Categories of sound, from interface and alerts to weapons and ships.
/// </summary>
public enum SoundType
{
    Interface,
    Alerts,
    Voice,
    Weapon,
    Explosion,
    ShipSounds
}
