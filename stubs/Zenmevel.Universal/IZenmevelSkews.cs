// Stands in for the maker's sprite skew settings, which the game only passes along to sprite meshes.
public interface IZenmevelSkews
{
}
