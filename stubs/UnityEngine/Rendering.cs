// Stand-in for Unity's rendering types (Renderer, MeshRenderer, SkinnedMeshRenderer, MeshFilter,
// Material, Texture, Texture2D, Cubemap, Light, Skybox, RenderSettings, LightmapData,
// LightmapSettings, ReflectionProbe, StaticBatchingUtility, Gizmos): nothing is drawn; they keep
// the state the game sets and reads back.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Material : Object
    {
        internal readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();

        internal Material()
        {
        }

        /// <summary>
        /// The copy keeps only the name and the texture offsets, the only state this stub stores;
        /// Unity's copy constructor copies every property of the source material.
        /// </summary>
        internal Material(Material source)
        {
            name = source.name;
            offsets = new Dictionary<string, Vector2>(source.offsets);
        }

        public Vector2 mainTextureOffset
        {
            // Game code can set this offset but not read it here, unlike Unity, where the getter
            // is public.
            internal get { return GetTextureOffset("_MainTex"); }
            set { SetTextureOffset("_MainTex", value); }
        }

        // Nothing is drawn, so the texture is not kept.
        public void SetTexture(string name, Texture value)
        {
        }

        public void SetTextureOffset(string name, Vector2 value)
        {
            offsets[name] = value;
        }

        internal Vector2 GetTextureOffset(string name)
        {
            return offsets.TryGetValue(name, out Vector2 v) ? v : default(Vector2);
        }
    }

    public class Texture : Object
    {
        internal Texture()
        {
        }
    }

    public sealed class Texture2D : Texture
    {
        internal Texture2D()
        {
        }
    }

    public sealed class Cubemap : Texture
    {
        internal Cubemap()
        {
        }
    }

    public class Renderer : Component
    {
        private Material shared;
        private bool ownsInstance;

        public int lightmapIndex { internal get; set; } = -1;
        public Vector4 lightmapScaleOffset { internal get; set; } = new Vector4(1, 1, 0, 0);
        public ReflectionProbeUsage reflectionProbeUsage { internal get; set; }
        public bool useLightProbes { internal get; set; } = true;

        // As in Unity, reading .material gives this renderer its own copy of the shared material.
        public Material material
        {
            get
            {
                if (!ownsInstance)
                {
                    shared = shared != null ? new Material(shared) { name = shared.name + " (Instance)" } : new Material();
                    ownsInstance = true;
                }
                return shared;
            }
            set
            {
                shared = value;
                ownsInstance = false;
            }
        }

        /// <summary>
        /// This stub has only a getter, while Unity also lets sharedMaterial be assigned; when
        /// nothing is set, this stub makes a blank material and keeps it.
        /// </summary>
        public Material sharedMaterial
        {
            get
            {
                if (shared == null)
                    shared = new Material();
                return shared;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Transform[] bones { get; internal set; } = new Transform[0];
    }

    public sealed class MeshFilter : Component
    {
    }

    public sealed class Light : Behaviour
    {
    }

    public sealed class Skybox : Behaviour
    {
        public Material material { get; set; }
    }

    public static class RenderSettings
    {
        static RenderSettings()
        {
            Player.Resetting += () => skybox = null;
        }

        public static Material skybox { get; set; }
    }

    public sealed class LightmapData
    {
        public Texture2D lightmapFar { get; set; }
        public Texture2D lightmapNear { internal get; set; }
    }

    public static class LightmapSettings
    {
        private static LightmapData[] maps = new LightmapData[0];

        static LightmapSettings()
        {
            Player.Resetting += () => maps = new LightmapData[0];
        }

        // Unity copies the array both ways; so does the stand-in.
        public static LightmapData[] lightmaps
        {
            get { return (LightmapData[])maps.Clone(); }
            set { maps = value != null ? (LightmapData[])value.Clone() : new LightmapData[0]; }
        }
    }

    public sealed class ReflectionProbe : Behaviour
    {
        public Texture bakedTexture { internal get; set; }
    }

    public static class StaticBatchingUtility
    {
        // Batching only speeds up drawing; nothing is drawn here.
        public static void Combine(GameObject[] gos, GameObject staticBatchRoot)
        {
        }
    }

    public static class Gizmos
    {
        public static Color color { internal get; set; }

        // Gizmos are drawn only in the editor's scene view.
        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }
    }
}
