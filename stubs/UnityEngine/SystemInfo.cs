// Stand-in for Unity's SystemInfo (engine not available here): fixed plain values.
namespace UnityEngine
{
    public static class SystemInfo
    {
        /// <summary>
        /// Every machine gets the same identifier, unlike Unity, which gives each device its own.
        /// </summary>
        public static string deviceUniqueIdentifier { get { return "player-device"; } }
        public static string deviceModel { get { return "PC"; } }
        public static string graphicsDeviceVendor { get { return "None"; } }
        public static string graphicsDeviceName { get { return "Null Device"; } }
        public static string graphicsDeviceVersion { get { return "NULL 1.0"; } }
        public static int graphicsMemorySize { get { return 256; } }
        public static int systemMemorySize { get { return 4096; } }
    }
}
