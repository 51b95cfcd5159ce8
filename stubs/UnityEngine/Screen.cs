// Stand-in for Unity's Screen (engine not available here): a settable size, 1024x768 by default.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width = 1024;
        public static int height = 768;
    }
}
