// Stand-in for Unity's renderers, ParticleSystem and TextMesh (headless: they hold their values, nothing draws).
namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] int m_SortingOrder;
        [SerializeField] string m_SortingLayerName = "Default";

        public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }
        public string sortingLayerName { get { return m_SortingLayerName; } set { m_SortingLayerName = value; } }
    }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] Vector2 m_Size = Vector2.one;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public Color color { get { return m_Color; } set { m_Color = value; } }
        public Vector2 size { get { return m_Size; } set { m_Size = value; } }

        // The world box around the sprite's rect: size scaled by the lossy scale, turned by the rotation.
        public Bounds bounds
        {
            // Unlike Unity, which takes the bounds from the sprite's own mesh unless the draw mode
            // is sliced or tiled, this stub uses size alone and ignores the sprite. A renderer
            // left at its default size of one is a one-unit box, whatever sprite it shows.
            get
            {
                var s = transform.lossyScale;
                var r = transform.rotation;
                float hx = m_Size.x * s.x * 0.5f, hy = m_Size.y * s.y * 0.5f;
                var a = r * new Vector3(hx, hy);
                var b = r * new Vector3(hx, -hy);
                var extent = new Vector3(Mathf.Max(Mathf.Abs(a.x), Mathf.Abs(b.x)), Mathf.Max(Mathf.Abs(a.y), Mathf.Abs(b.y)), 0f);
                return new Bounds(transform.position, extent * 2f);
            }
        }
    }

    public class TrailRenderer : Renderer
    {
        [SerializeField] float m_Time = 5f;

        public float time { get { return m_Time; } set { m_Time = value; } }

        public void Clear() { }
    }

    public class MeshRenderer : Renderer { }

    public class TextMesh : Component
    {
        [SerializeField] string m_Text = "";

        public string text { get { return m_Text; } set { m_Text = value; } }
    }

    public class ParticleSystem : Component
    {
        [SerializeField] float m_StartLifetime = 5f;
        [SerializeField] bool m_EnableEmission = true;

        public struct MainModule
        {
            readonly ParticleSystem system;

            internal MainModule(ParticleSystem system) { this.system = system; }

            public float startLifetimeMultiplier { get { return system.m_StartLifetime; } set { system.m_StartLifetime = value; } }
        }

        public MainModule main { get { return new MainModule(this); } }
        public bool enableEmission { get { return m_EnableEmission; } set { m_EnableEmission = value; } }
    }
}
