// Stand-in for the rest of the Unity engine the game touches (Animator, AudioSource, AudioClip,
// ParticleSystem, Renderer, Material, Camera, Sprite, Debug, SystemInfo and the NavMeshAgent),
// written from the game's calls. Nothing is drawn or heard: each keeps the state it is given.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>Keeps its parameters; a trigger reads back as 1.</summary>
    public sealed class Animator : Behaviour
    {
        readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        public void SetFloat(string name, float value) => parameters[name] = value;
        public float GetFloat(string name) => parameters.TryGetValue(name, out var value) ? value : 0f;
        public void SetTrigger(string name) => parameters[name] = 1f;
    }

    public sealed class AudioClip : Object
    {
        public float length;
    }

    /// <summary>Playing lasts until the clip's length has passed.</summary>
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        float startTime = float.NegativeInfinity;

        public bool isPlaying => clip != null && Time.time < startTime + clip.length;
        public void Play() => startTime = Time.time;
    }

    public sealed class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public sealed class Material : Object
    {
        readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        public Material() { }
        public Material(Material source) : this() { foreach (var p in source.properties) properties[p.Key] = p.Value; }

        public void SetColor(string name, Color value) => properties[name] = value;
        public Color GetColor(string name) => properties.TryGetValue(name, out var value) ? (Color)value : default;
        public void SetFloat(string name, float value) => properties[name] = value;
        public float GetFloat(string name) => properties.TryGetValue(name, out var value) ? (float)value : 0f;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material[] sharedMaterials = new Material[0];
        bool copied;

        /// <summary>Copies the shared materials on first use, so changes stay with this renderer.</summary>
        public Material[] materials
        {
            get
            {
                if (!copied) sharedMaterials = sharedMaterials.Select(m => new Material(m)).ToArray();
                copied = true;
                return sharedMaterials;
            }
        }
    }

    public sealed class Camera : Behaviour
    {
        /// <summary>The first enabled camera tagged MainCamera.</summary>
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.gameObject.tag == "MainCamera");
    }

    public sealed class Sprite : Object { }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine(message);
    }

    public static class SystemInfo
    {
        public static string deviceName => Environment.MachineName;
        public static string deviceModel => "Stand-in";
    }
}

namespace UnityEngine.AI
{
    /// <summary>Walks its transform straight toward the destination on the level, at speed.</summary>
    public sealed class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        Vector3 target;
        bool hasTarget;

        public Vector3 velocity { get; private set; }

        public Vector3 destination
        {
            get => target;
            set
            {
                target = value;
                hasTarget = true;
            }
        }

        internal void Walk(float dt)
        {
            var way = target - transform.position;
            way.y = 0f;
            if (!enabled || !hasTarget || way.magnitude < 0.05f)
            {
                velocity = Vector3.zero;
                return;
            }
            velocity = way.normalized * speed;
            transform.position += way.normalized * Math.Min(speed * dt, way.magnitude);
            transform.forward = way;
        }
    }
}
