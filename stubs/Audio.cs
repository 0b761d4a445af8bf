// Stand-ins for the engine's audio mixer (UnityEngine.Audio), visual effects (UnityEngine.VFX)
// and the audio package (AlmenaraGames). The speaker is a stand-in: each sound that starts prints
// one line.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> values = new Dictionary<string, float>();

        /// <summary>
        /// Any name is stored and true is always returned in this stub, unlike Unity, whose mixer
        /// returns false for a parameter it does not expose.
        /// </summary>
        public bool SetFloat(string name, float value)
        {
            values[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);
    }
}

namespace UnityEngine.VFX
{
    public class VisualEffect : Behaviour
    {
        public float lifetime = 1f;
        [SerializeField] private Dictionary<string, float> floats = new Dictionary<string, float> { { "SpawnRate", 0f } };
        private double lastEmission = double.NegativeInfinity;
        private bool playing;

        private void OnEnable() => Play();

        public void Play()
        {
            playing = true;
            lastEmission = Time.timeAsDouble;
        }

        public void SetFloat(string name, float value)
        {
            if (name == "SpawnRate" && floats[name] > 0f)
            {
                lastEmission = Time.timeAsDouble;
            }
            floats[name] = value;
        }

        /// <summary>
        /// The count is worked out from SpawnRate times lifetime, or 1 for one lifetime after
        /// emission stops, rather than counted from a running simulation as in Unity; for example
        /// SpawnRate 10 with lifetime 1 gives ceil(10 * 1) = 10.
        /// </summary>
        public int aliveParticleCount =>
            playing && floats["SpawnRate"] > 0f ? (int)Math.Ceiling(floats["SpawnRate"] * lifetime) :
            Time.timeAsDouble - lastEmission < lifetime ? 1 : 0;
    }
}

namespace UnityEngine.SceneManagement
{
    // Named by a script's using directive only; the scene is built in code.
    internal static class SceneManager
    {
    }
}

namespace AlmenaraGames
{
    public class AudioObject : UnityEngine.Object
    {
        internal static readonly List<AudioObject> loaded = new List<AudioObject>();

        public string identifier;
        public float length;

        // An audio object that the game holds is found by its identifier.
        public AudioObject(string identifier, float length)
        {
            name = identifier;
            this.identifier = identifier;
            this.length = length;
            loaded.RemoveAll(a => a.identifier == identifier);
            loaded.Add(this);
        }
    }

    public class MultiAudioSource : Behaviour
    {
        public AudioObject audioObject;
        public bool playOnStart;
        public float VolumeOverride = 1f;
        public float PitchOverride = 1f;
        public UnityEvent OnStop = new UnityEvent();
        internal bool destroyWhenStopped;
        private float playedFor;
        private float fadeOutAt = float.MaxValue;

        public bool IsPlaying { get; private set; }

        private void Start()
        {
            if (playOnStart)
            {
                Play();
            }
        }

        internal void Play()
        {
            IsPlaying = true;
            playedFor = 0f;
            fadeOutAt = float.MaxValue;
            Console.WriteLine("[sound] " + audioObject.identifier);
        }

        public void PlayFadeIn(float fadeInTime) => Play();

        public void FadeOut(float fadeOutTime, bool disableObject) => fadeOutAt = Math.Min(fadeOutAt, playedFor + fadeOutTime);

        private void Update()
        {
            if (!IsPlaying)
            {
                return;
            }
            playedFor += EngineLoop.FrameLength;
            if ((audioObject.length > 0f && playedFor >= audioObject.length) || playedFor >= fadeOutAt)
            {
                IsPlaying = false;
                OnStop.Invoke();
                if (destroyWhenStopped)
                {
                    UnityEngine.Object.Destroy(gameObject);
                }
            }
        }
    }

    public static class MultiAudioManager
    {
        public static MultiAudioSource PlayAudioObjectByIdentifier(string identifier, Transform targetToFollow) =>
            PlayAudioObject(Find(identifier), targetToFollow, true);

        public static MultiAudioSource PlayAudioObjectByIdentifier(string identifier, int channel, Transform targetToFollow) =>
            PlayAudioObject(Find(identifier), targetToFollow, true);

        public static MultiAudioSource PlayAudioObjectByIdentifier(string identifier, Vector3 position)
        {
            MultiAudioSource source = PlayAudioObject(Find(identifier), null, false);
            source.transform.position = position;
            return source;
        }

        public static MultiAudioSource PlayAudioObject(AudioObject audioObject, Transform targetToFollow, bool follow)
        {
            MultiAudioSource source = new GameObject("Sound " + audioObject.identifier).AddComponent<MultiAudioSource>();
            source.audioObject = audioObject;
            source.destroyWhenStopped = true;
            if (targetToFollow != null)
            {
                source.transform.position = targetToFollow.position;
            }
            source.Play();
            return source;
        }

        private static AudioObject Find(string identifier) =>
            AudioObject.loaded.FirstOrDefault(a => a.identifier == identifier) ?? throw new ArgumentException("No audio object " + identifier);
    }
}
