// Stand-in for the Unity engine (UnityEngine): materials, renderers, colliders, particle systems,
// audio, and the attributes the scripts carry.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        private readonly HashSet<string> keywords = new HashSet<string>();

        public Color color { get; set; } = Color.white;
        public int renderQueue { get; set; } = -1;

        public Material(string name) { this.name = name; }

        /// <summary>A copy with the same values.</summary>
        public Material(Material source) : this(source.name)
        {
            color = source.color;
            renderQueue = source.renderQueue;
            foreach (var pair in source.ints) ints[pair.Key] = pair.Value;
            keywords.UnionWith(source.keywords);
        }

        public void SetInt(string property, int value) => ints[property] = value;
        public int GetInt(string property) => ints.TryGetValue(property, out int v) ? v : 0;
        public void EnableKeyword(string keyword) => keywords.Add(keyword);
        public void DisableKeyword(string keyword) => keywords.Remove(keyword);
        public bool IsKeywordEnabled(string keyword) => keywords.Contains(keyword);
    }

    public class Renderer : Component
    {
        private Material shared;
        private bool instanced;

        public Material sharedMaterial { get => shared; set { shared = value; instanced = false; } }

        /// <summary>The renderer's own material: the shared one is copied on the first read.</summary>
        public Material material
        {
            get
            {
                if (!instanced && shared != null)
                {
                    shared = new Material(shared) { name = shared.name + " (Instance)" };
                    instanced = true;
                }
                return shared;
            }
            set { shared = value; instanced = true; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class Collider : Component { }

    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;
    }

    public enum ParticleSystemScalingMode { Hierarchy, Local, Shape }

    public class ParticleSystem : Component
    {
        public ParticleSystemScalingMode scalingMode { get; set; } = ParticleSystemScalingMode.Local;
    }

    public class AudioClip : Object
    {
        public AudioClip(string name) { this.name = name; }
    }

    public class AudioSource : Behaviour
    {
        /// <summary>Told of every clip started and stopped, for the host to report.</summary>
        public static Action<AudioSource, string> Changed = (s, change) => { };

        public AudioClip clip { get; set; }
        /// <summary>
        /// Stays true until Stop is called, as no clip here ever ends, unlike Unity, where it turns
        /// false once the clip has played to its end.
        /// </summary>
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = clip != null;
            if (isPlaying) Changed(this, "plays " + clip.name);
        }

        public void Stop()
        {
            if (isPlaying) Changed(this, "stopped " + clip.name);
            isPlaying = false;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        /// <summary>
        /// The bounds are dropped in this stub, unlike Unity, whose attribute keeps them in its min
        /// and max fields for the Inspector.
        /// </summary>
        public RangeAttribute(float min, float max) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public RequireComponent(Type type) { }
    }
}

namespace UnityEngine.Rendering
{
    public enum BlendMode { Zero = 0, One = 1, SrcAlpha = 5, OneMinusSrcAlpha = 10 }
}
