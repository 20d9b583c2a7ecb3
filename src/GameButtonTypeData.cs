/// <summary>
/// Which button bar (GameButtonWindow) each game button type belongs to. Dictionary is indexed by
/// the button type's value; None has no entry and so no window. The table fills itself on first
/// use.
/// </summary>
public class GameButtonTypeData
{
    /// <summary>
    /// Maps each button type to a category once, in the static constructor, and serves the result
    /// through the static array. The constructor is private, so instances are made only there.
    /// </summary>
    public readonly GameButtonType Type;
    public readonly GameButtonCategory Category;

    public static readonly GameButtonTypeData[] Dictionary;

    private GameButtonTypeData(GameButtonType Type, GameButtonCategory Category)
    {
        this.Type = Type;
        this.Category = Category;
    }

    static GameButtonTypeData()
    {
        GameButtonType[] types = (GameButtonType[])System.Enum.GetValues(typeof(GameButtonType));
        // One slot per enum value; storing at (int)type fits only while the values run from 0
        // without gaps.
        Dictionary = new GameButtonTypeData[types.Length];
        foreach (GameButtonType type in types)
        {
            GameButtonCategory category;
            switch (type)
            {
                case GameButtonType.None:
                    // continue skips the store below, so the None slot stays null and readers must
                    // allow for that.
                    continue;
                case GameButtonType.OpenStatsWindow:
                case GameButtonType.OpenPerPlayerControlsWindow:
                case GameButtonType.SwitchBetweenGalaxyAndPlanetView:
                case GameButtonType.ShipColony:
                case GameButtonType.ShipCommand:
                case GameButtonType.ShipEngineer:
                case GameButtonType.ShipMobileBuilder:
                case GameButtonType.ShipScience:
                case GameButtonType.ShipSpaceDock:
                case GameButtonType.ShipScouts:
                case GameButtonType.Reactors:
                case GameButtonType.LowPower:
                    category = GameButtonCategory.Global;
                    break;
                case GameButtonType.BuyType:
                case GameButtonType.BuyTypeCategory:
                case GameButtonType.BuyTypeOmni:
                case GameButtonType.BuyMenuSpacer:
                case GameButtonType.ChampionModuleMenuText:
                case GameButtonType.TechType:
                case GameButtonType.TechTypeCategory:
                case GameButtonType.Scroll:
                    category = GameButtonCategory.BuyOrTech;
                    break;
                case GameButtonType.BuyQueueType:
                case GameButtonType.BuyQueuePlayPause:
                case GameButtonType.BuyQueueReset:
                case GameButtonType.BuyQueueItemDisplay:
                case GameButtonType.ConstructorQueue:
                    category = GameButtonCategory.BuyQueue;
                    break;
                // Any button type not named in a case, including newly added ones, falls into
                // ShipSpecific.
                default:
                    // Tech, Buy, Give, Unload, the production pause buttons and Blank act on the
                    // current selection.
                    category = GameButtonCategory.ShipSpecific;
                    break;
            }
            // Each entry sits at its own type's numeric value, so a lookup is a single array
            // index.
            Dictionary[(int)type] = new GameButtonTypeData(type, category);
        }
    }
}
