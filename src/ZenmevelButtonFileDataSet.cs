using System;

/// <summary>
/// A toggle set of save files, each shown as its name and when it was last written.
/// </summary>
public class ZenmevelButtonFileDataSet : ZenmevelButtonToggleSet<ZenmevelButtonFileDataSet.FileData>
{
    public class FileData
    {
        public readonly string Filename;
        public readonly DateTime LastUpdated;

        public FileData( string Filename, DateTime LastUpdated )
        {
            this.Filename = Filename;
            this.LastUpdated = LastUpdated;
        }

        public override string ToString()
        {
            return this.Filename + "   (" + this.LastUpdated.ToString( "g" ) + ")";
        }
    }
}
