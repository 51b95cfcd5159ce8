// Stand-in for Unity's Light and RenderSettings (engine not available here): they only keep what is set on them.
namespace UnityEngine
{
    public enum LightType
    {
        Directional = 1,
        Point = 2,
    }

    public class Light : Behaviour
    {
        public LightType type = LightType.Point;
        public Color color = Color.white;
        public float intensity = 1f;
    }

    public static class RenderSettings
    {
        public static bool fog;
        public static Color fogColor = new Color(0.5f, 0.5f, 0.5f, 1f);
        public static float fogDensity = 0.01f;
        public static Color ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
    }
}
