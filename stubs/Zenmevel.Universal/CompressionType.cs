// Stands in for the maker's texture compression setting, passed when an image is loaded.
public enum CompressionType
{
    None,
    AlwaysCompressed
}
