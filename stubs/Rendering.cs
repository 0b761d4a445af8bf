// Stand-in for the game engine's rendering (UnityEngine): cameras with their view maths, renderers
// and materials with named properties, particle systems. Meshes and sprites are blank placeholders.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public Rect rect = new Rect(0f, 0f, 1f, 1f);
        public int cullingMask = -1;
        public float fieldOfView = 60f;

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float tan = (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
            float aspect = rect.width * Screen.width / (rect.height * Screen.height);
            // Only a perspective projection is modelled, with the aspect taken from rect and the
            // Screen size; Unity's WorldToViewportPoint also handles orthographic cameras.
            return new Vector3(0.5f + local.x / (local.z * tan * aspect) / 2f, 0.5f + local.y / (local.z * tan) / 2f, local.z);
        }
    }

    public class Mesh : Object { }

    public class Sprite : Object { }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class Material : Object
    {
        private Dictionary<string, Color> colors = new Dictionary<string, Color>();
        private Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
        private Dictionary<string, float> floats = new Dictionary<string, float>();
        internal MeshRenderer owner;

        public Material(string name)
        {
            this.name = name;
        }

        public Material(Material source) : this(source.name + " (Instance)")
        {
            colors = new Dictionary<string, Color>(source.colors);
            vectors = new Dictionary<string, Vector4>(source.vectors);
            floats = new Dictionary<string, float>(source.floats);
        }

        public void SetColor(string property, Color value) => colors[property] = value;
        public Color GetColor(string property) => colors.TryGetValue(property, out Color c) ? c : new Color(0f, 0f, 0f, 0f);
        public void SetVector(string property, Vector4 value) => vectors[property] = value;
        public Vector4 GetVector(string property) => vectors.TryGetValue(property, out Vector4 v) ? v : default;
        public void SetFloat(string property, float value) => floats[property] = value;
        public float GetFloat(string property) => floats.TryGetValue(property, out float f) ? f : 0f;
    }

    public class MeshRenderer : Component
    {
        public bool enabled = true;
        public Material[] sharedMaterials = new Material[0];

        // Reading gives this renderer its own copies of the materials it does not own yet.
        public Material[] materials
        {
            get
            {
                for (int i = 0; i < sharedMaterials.Length; i++)
                {
                    if (sharedMaterials[i] != null && sharedMaterials[i].owner != this)
                    {
                        sharedMaterials[i] = new Material(sharedMaterials[i]) { owner = this };
                    }
                }
                return sharedMaterials.ToArray();
            }
            set { sharedMaterials = value.ToArray(); }
        }

        public Material material
        {
            get { return materials.FirstOrDefault(); }
            set { sharedMaterials = new[] { value }; }
        }
    }

    public class ParticleSystem : Component
    {
        public float duration = 1f;
        public bool loop;
        private double playedAt = double.NegativeInfinity;
        private bool playing;

        public struct MainModule
        {
            internal ParticleSystem system;

            public Color startColor
            {
                get { return system.startColor; }
                set { system.startColor = value; }
            }
        }

        public Color startColor = Color.white;

        public MainModule main => new MainModule { system = this };

        public void Play()
        {
            playing = true;
            playedAt = Time.timeAsDouble;
        }

        /// <summary>
        /// Stopping here ends IsAlive at once; in Unity a plain Stop halts emission and IsAlive
        /// stays true until the remaining particles die.
        /// </summary>
        public void Stop() => playing = false;

        public bool isPlaying => playing && IsAlive();

        public bool IsAlive() => playing && (loop || Time.timeAsDouble - playedAt < duration);
    }
}
