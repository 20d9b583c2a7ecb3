// Stands in for the game engine (UnityEngine): facts about the machine, and the quality settings.
// There is no graphics device.
using System;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public static class SystemInfo
    {
        public static int graphicsShaderLevel { get { return 0; } }
        public static int graphicsDeviceID { get { return 0; } }
        public static string graphicsDeviceName { get { return "none"; } }
        public static string graphicsDeviceVendor { get { return "none"; } }
        public static int graphicsDeviceVendorID { get { return 0; } }
        public static string graphicsDeviceVersion { get { return "none"; } }
        public static int graphicsMemorySize { get { return 0; } }
        public static int graphicsPixelFillrate { get { return 0; } }
        public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
        public static int processorCount { get { return Environment.ProcessorCount; } }
        /// <summary>
        /// Unity gives the processor's model name; this gives the .NET architecture name.
        /// </summary>
        public static string processorType { get { return RuntimeInformation.ProcessArchitecture.ToString(); } }
        public static bool supportsImageEffects { get { return false; } }
        public static bool supportsRenderTextures { get { return false; } }
        public static bool supportsShadows { get { return false; } }
        public static bool supportsVertexPrograms { get { return false; } }
        /// <summary>
        /// Unity reports physical memory in megabytes; this reports what the .NET GC counts as
        /// available.
        /// </summary>
        public static int systemMemorySize { get { return (int)( GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / ( 1024 * 1024 ) ); } }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; }
    }
}
