/// <summary>
/// Ways a target list can be ordered, by damage kind or attack style.
/// </summary>
public enum TargetListSortingType
{
    Normal,
    PrioritizesEngineDamage,
    PrioritizesParalysisDamage,
    InstaKiller,
    Reclamator,
    AOE
}
