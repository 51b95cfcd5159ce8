// Stand-in for Unity's Sprite and SpriteRenderer (engine not available here).
namespace UnityEngine
{
    public class Sprite : Object
    {
        Texture2D m_texture;
        Rect m_rect;
        Bounds m_bounds;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsToUnits)
        {
            Sprite sprite = new Sprite();
            sprite.name = "";
            sprite.m_texture = texture;
            sprite.m_rect = rect;
            // Local bounds in world units; pivot is normalized (0.5, 0.5 = centre).
            Vector3 size = new Vector3(rect.width / pixelsToUnits, rect.height / pixelsToUnits, 0f);
            Vector3 center = new Vector3((0.5f - pivot.x) * size.x, (0.5f - pivot.y) * size.y, 0f);
            sprite.m_bounds = new Bounds(center, size);
            return sprite;
        }

        public Texture2D texture
        {
            get { return m_texture; }
        }

        public Rect rect
        {
            get { return m_rect; }
        }

        public Rect textureRect
        {
            get { return m_rect; }
        }

        public Bounds bounds
        {
            get { return m_bounds; }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
    }
}
