// Stand-in for UnityEngine's rendering types (camera, light, materials, renderers, sprites): state only, nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
    }

    public class Light : Behaviour
    {
        public Color color = Color.white;
    }

    public static class RenderSettings
    {
        public static Color ambientLight;
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public Material(Color color)
        {
            this.color = color;
        }

        public Material(Material source)
        {
            name = source.name;
            colors = new Dictionary<string, Color>(source.colors);
        }

        public Color color
        {
            get => colors.TryGetValue("_Color", out var c) ? c : Color.white;
            set => colors["_Color"] = value;
        }

        public void SetColor(string property, Color value)
        {
            colors[property] = value;
        }
    }

    public class Renderer : Component
    {
        public Rendering.ShadowCastingMode shadowCastingMode = Rendering.ShadowCastingMode.On;
        [SerializeField] private Material[] m_Materials = new Material[0];
        [NonSerialized] private bool instanced;

        // Like Unity, the first read gives this renderer its own copies of the shared materials.
        public Material[] materials
        {
            get
            {
                if (!instanced)
                {
                    m_Materials = m_Materials.Select(m => m == null ? null : new Material(m)).ToArray();
                    instanced = true;
                }
                return m_Materials;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class TrailRenderer : Renderer
    {
        public float startWidth = 1f;
        public float time = 5f;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    public class Sprite : Object
    {
        public Sprite(string name)
        {
            this.name = name;
        }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }

    public static class RectTransformUtility
    {
        // Perspective projection through the camera (looking along its local +z) onto the screen in pixels.
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            // A null camera throws here, while Unity's version then returns the point's x and y
            // unchanged, as for an overlay canvas.
            var r = cam.transform.rotation;
            var p = new Quaternion(-r.x, -r.y, -r.z, r.w) * (worldPoint - cam.transform.position);
            var f = 1f / (float)Math.Tan(cam.fieldOfView * Math.PI / 360.0);
            float w = Screen.width, h = Screen.height;
            return new Vector2(w * 0.5f * (1f + p.x * f * h / w / p.z), h * 0.5f * (1f + p.y * f / p.z));
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off,
        On
    }
}

namespace UnityEngine.Networking
{
}
