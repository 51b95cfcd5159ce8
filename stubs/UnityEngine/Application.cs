// Stand-in for Unity's Application (engine not available here): level loading through EngineHost, paths and platform.
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        WindowsPlayer = 2,
        Android = 11,
        LinuxPlayer = 13,
        MetroPlayerX86 = 18,
        MetroPlayerX64 = 19,
        MetroPlayerARM = 20,
        WP8Player = 21,
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaLocalAreaNetwork = 2
    }

    public static class Application
    {
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

        public static string persistentDataPath
        {
            get
            {
                string path = EngineHost.PersistentDataPath;
                Directory.CreateDirectory(path);
                return path;
            }
        }

        internal static string s_loadedLevelName = "";
        internal static int s_loadedLevel;

        public static string loadedLevelName { get { return s_loadedLevelName; } }

        /// <summary>Outside a frame the level loads at once; during a frame, at the end of that frame.</summary>
        public static void LoadLevel(string name) { EngineHost.LoadLevel(name); }
    }
}
