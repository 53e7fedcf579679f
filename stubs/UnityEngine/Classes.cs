// Stand-in for the Unity engine's small classes that the game calls: time, log, preferences,
// resources, scenes, camera, animation, audio, bodies, textures, meshes and GUI textures. They keep
// state only: nothing is rendered, played or simulated. Not the engine itself.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        static Stopwatch clock = Stopwatch.StartNew();
        /// <summary>
        /// Fixed 0.02 for every step, where Unity gives the length of the last frame.
        /// </summary>
        public static float deltaTime { get { return 0.02f; } }
        public static float time { get; internal set; }
        public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }

        public static void LogException(Exception e)
        {
            string at = e.StackTrace == null ? "" : e.StackTrace.Split('\n')[0].Trim();
            Console.WriteLine(e.GetType().Name + ": " + e.Message + " " + at);
        }
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Kept in memory only and lost when the program ends, unlike Unity, which saves
        /// preferences on disk.
        /// </summary>
        static Dictionary<string, string> values = new Dictionary<string, string>();
        public static int GetInt(string key, int defaultValue = 0)
        {
            lock (values) return values.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : defaultValue;
        }
        public static string GetString(string key, string defaultValue = "")
        {
            lock (values) return values.TryGetValue(key, out string v) ? v : defaultValue;
        }
        public static void SetInt(string key, int value) { SetString(key, value.ToString()); }
        public static void SetString(string key, string value) { lock (values) values[key] = value; }
        public static void DeleteAll() { lock (values) values.Clear(); }
    }

    public static class Resources
    {
        // Filled by the host with blank placeholders, by path.
        public static Dictionary<string, Object> Table = new Dictionary<string, Object>();
        public static Object Load(string path) { return Table.TryGetValue(path, out Object o) ? o : null; }
    }

    public static class Application
    {
        static string dataPath = "data";
        // The data folder that the host is given, created if missing.
        public static string persistentDataPath
        {
            get { Directory.CreateDirectory(dataPath); return dataPath; }
            set { dataPath = Path.GetFullPath(value); }
        }
        // The scene is loaded at the end of the step.
        public static void LoadLevel(string name) { Engine.RequestScene(name); }
    }

    public static class RenderSettings
    {
        public static float fogEndDistance = 300;
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public float farClipPlane = 1000;
        public static Camera main
        {
            get
            {
                // Takes the first object tagged MainCamera without checking that its Camera is
                // enabled, where Unity looks for the first enabled tagged camera.
                GameObject go = GameObject.FindGameObjectsWithTag("MainCamera").FirstOrDefault();
                return go == null ? null : go.GetComponent<Camera>();
            }
        }
    }

    public enum WrapMode { Default = 0, Once = 1, Loop = 2 }

    public class AnimationClip : Object
    {
        // Poses are not kept: sampling changes nothing.
        public void SampleAnimation(GameObject go, float time) { }
    }

    public class AnimationState
    {
        public AnimationClip clip;
        public WrapMode wrapMode;
    }

    // Keeps which clip plays; nothing is animated.
    public class Animation : Behaviour
    {
        [SerializeField] List<AnimationClip> clips = new List<AnimationClip>();
        Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        public string playing;

        public void AddClip(AnimationClip clip, string newName)
        {
            clip.name = newName;
            clips.Add(clip);
        }

        public AnimationState this[string name]
        {
            get
            {
                AnimationClip clip = clips.FirstOrDefault(c => c.name == name);
                if (clip == null) return null;
                if (!states.ContainsKey(name)) states[name] = new AnimationState { clip = clip };
                return states[name];
            }
        }

        public bool isPlaying { get { return playing != null; } }
        public bool IsPlaying(string name) { return playing == name; }
        public bool Play(string name)
        {
            if (this[name] == null) return false;
            playing = name;
            return true;
        }
        public void Stop() { playing = null; }
        public void Stop(string name) { if (playing == name) playing = null; }
    }

    // Plays nothing; it keeps whether it was started.
    public class AudioSource : Behaviour
    {
        /// <summary>
        /// Stays true after Play until Stop, whereas Unity's turns false once a clip that does not
        /// loop ends.
        /// </summary>
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class Texture : Object
    {
        public int width, height;
    }

    public class Texture2D : Texture
    {
        public int anisoLevel;
        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        // Lays the textures out on a square grid; each gets the uv rect of its cell.
        public Rect[] PackTextures(Texture2D[] textures, int padding, int maximumAtlasSize)
        {
            // Ignores padding and maximumAtlasSize and leaves this texture's size unchanged,
            // unlike Unity, which packs into this texture and resizes it.
            int side = Math.Max(1, (int)Math.Ceiling(Math.Sqrt(textures.Length)));
            float cell = 1f / side;
            return textures.Select((t, i) => new Rect(i % side * cell, i / side * cell, cell, cell)).ToArray();
        }
    }

    public class Material : Object
    {
        public Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        public void SetTexture(string propertyName, Texture texture) { textures[propertyName] = texture; }
    }

    public class Renderer : Component
    {
        Material shared;
        /// <summary>
        /// Gives the one stored material, where Unity's material property hands out a copy for this
        /// renderer.
        /// </summary>
        public Material material { get { return shared ?? (shared = new Material()); } set { shared = value; } }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public int[] triangles = new int[0];
        public Vector2[] uv = new Vector2[0];

        public void Clear()
        {
            vertices = new Vector3[0];
            triangles = new int[0];
            uv = new Vector2[0];
        }

        public override string ToString()
        {
            return string.Format("Mesh ({0} vertices, {1} triangles)", vertices.Length, triangles.Length / 3);
        }
    }

    public class MeshFilter : Component
    {
        Mesh own;
        public Mesh mesh { get { return own ?? (own = new Mesh()); } set { own = value; } }
    }

    public class GUIElement : Behaviour
    {
        public virtual bool HitTest(Vector3 screenPosition) { return false; }
    }

    // The point of a touch hits it when it lies in pixelInset.
    public class GUITexture : GUIElement
    {
        public Rect pixelInset;
        public Texture texture;
        public override bool HitTest(Vector3 screenPosition) { return pixelInset.Contains(screenPosition); }
    }
}
