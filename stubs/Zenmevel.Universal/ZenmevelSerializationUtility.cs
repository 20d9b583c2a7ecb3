// Stands in for the maker's serialization helpers: the separator arrays passed to string.Split.
public static class ZenmevelSerializationUtility
{
    public static readonly char[] CommaAsArray = new char[] { ',' };
}
