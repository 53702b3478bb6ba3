// Stand-ins for Unity's built-in components and assets that hold state and draw nothing: renderers,
// sprites, text meshes, meshes, materials and shader keywords, lights, cameras, canvas groups,
// UI text, colliders, gizmos and physics rays (nothing to hit: no physics runs here).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Sprite : Object
    {
    }

    public class Mesh : Object
    {
    }

    public class Shader : Object
    {
        internal static readonly HashSet<string> globalKeywords = new HashSet<string>();

        public static void EnableKeyword(string keyword) { globalKeywords.Add(keyword); }
        public static void DisableKeyword(string keyword) { globalKeywords.Remove(keyword); }
        public static bool IsKeywordEnabled(string keyword) { return globalKeywords.Contains(keyword); }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        private readonly HashSet<string> keywords = new HashSet<string>();

        /// <summary>
        /// Unity has no public parameterless Material constructor; there a material is made from a
        /// shader or from another material.
        /// </summary>
        public Material() { }

        public Material(Material source)
        {
            name = source.name;
            vectors = new Dictionary<string, Vector4>(source.vectors);
            floats = new Dictionary<string, float>(source.floats);
            keywords = new HashSet<string>(source.keywords);
        }

        public void SetColor(string property, Color value) { vectors[property] = new Vector4(value.r, value.g, value.b, value.a); }

        public Color GetColor(string property)
        {
            Vector4 v = GetVector(property);
            return new Color(v.x, v.y, v.z, v.w);
        }

        public void SetVector(string property, Vector4 value) { vectors[property] = value; }

        public Vector4 GetVector(string property)
        {
            Vector4 v;
            return vectors.TryGetValue(property, out v) ? v : Vector4.zero;
        }

        public void SetFloat(string property, float value) { floats[property] = value; }

        public float GetFloat(string property)
        {
            float f;
            return floats.TryGetValue(property, out f) ? f : 0f;
        }

        public void EnableKeyword(string keyword) { keywords.Add(keyword); }
        public void DisableKeyword(string keyword) { keywords.Remove(keyword); }
        public bool IsKeywordEnabled(string keyword) { return keywords.Contains(keyword); }
    }

    public class ShaderVariantCollection : Object
    {
        public bool isWarmedUp { get; private set; }
        public void WarmUp() { isWarmedUp = true; }
    }

    public class Renderer : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private Material m_Material;
        private bool ownsMaterial;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public Material sharedMaterial
        {
            get { return m_Material; }
            set
            {
                m_Material = value;
                ownsMaterial = false;
            }
        }

        /// <summary>
        /// The first read gives this renderer its own copy of the shared material, as in Unity.
        /// </summary>
        public Material material
        {
            get
            {
                if (!ownsMaterial)
                {
                    m_Material = m_Material == null ? new Material() : new Material(m_Material) { name = m_Material.name + " (Instance)" };
                    ownsMaterial = true;
                }
                return m_Material;
            }
            set { sharedMaterial = value; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private Color m_Color = Color.white;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        public Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }
    }

    [RequireComponent(typeof(MeshRenderer))]
    public class TextMesh : Component
    {
        [SerializeField] private string m_Text = string.Empty;
        [SerializeField] private Color m_Color = Color.white;

        public string text
        {
            get { return m_Text; }
            set { m_Text = value; }
        }

        public Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }
    }

    public class MeshFilter : Component
    {
        [SerializeField] private Mesh m_Mesh;

        public Mesh sharedMesh
        {
            get { return m_Mesh; }
            set { m_Mesh = value; }
        }

        /// <summary>
        /// Unlike Unity, reading mesh returns the shared mesh itself and never makes a copy for
        /// this filter.
        /// </summary>
        public Mesh mesh
        {
            get { return m_Mesh; }
            set { m_Mesh = value; }
        }
    }

    public class Light : Behaviour
    {
        [SerializeField] private float m_ShadowStrength = 1f;

        public float shadowStrength
        {
            get { return m_ShadowStrength; }
            set { m_ShadowStrength = value; }
        }
    }

    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction;
        }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
    }

    public struct LayerMask
    {
        public int value;
    }

    public class Camera : Behaviour
    {
        [SerializeField] private float m_OrthographicSize = 5f;

        public float orthographicSize
        {
            get { return m_OrthographicSize; }
            set { m_OrthographicSize = value; }
        }

        /// <summary>
        /// The first enabled camera of an active object tagged MainCamera.
        /// </summary>
        public static Camera main
        {
            get
            {
                return World.Live().Where(go => go.activeInHierarchy && go.CompareTag("MainCamera"))
                    .Select(go => go.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
            }
        }

        /// <summary>
        /// The screen position is ignored: the ray always starts at the camera and points along its
        /// forward axis, unlike Unity's ray through that screen point.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 position) { return new Ray(transform.position, transform.forward); }
    }

    public class CanvasGroup : Behaviour
    {
        [SerializeField] private float m_Alpha = 1f;
        [SerializeField] private bool m_BlocksRaycasts = true;

        public float alpha
        {
            get { return m_Alpha; }
            set { m_Alpha = Mathf.Clamp01(value); }
        }

        public bool blocksRaycasts
        {
            get { return m_BlocksRaycasts; }
            set { m_BlocksRaycasts = value; }
        }
    }

    public class Collider : Component
    {
        [SerializeField] private bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }
    }

    public class BoxCollider : Collider
    {
    }

    public static class Physics
    {
        /// <summary>
        /// Nothing is hit: the player sends taps to objects by name instead.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            return false;
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }

    }
}

namespace UnityEngine.UI
{
    /// <summary>
    /// Derives straight from Behaviour, while Unity's UI Text is a MonoBehaviour through Graphic.
    /// </summary>
    public class Text : Behaviour
    {
        [SerializeField] private string m_Text = string.Empty;

        public string text
        {
            get { return m_Text; }
            set { m_Text = value; }
        }
    }
}
