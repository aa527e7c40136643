// Stand-in for the Unity engine (UnityEngine): only the members that the game's scripts call,
// and Engine, the frame loop that the console host and the tests drive in Unity's place.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        public static Object Instantiate(Object original)
        {
            var prefab = (GameObject)original;
            var copy = new GameObject(prefab.name + "(Clone)");
            // Only the prefab's own components are copied: children are not, and the copy keeps
            // its own fresh Transform instead of the prefab's. Unity's Instantiate copies the
            // whole hierarchy and the transform.
            foreach (var component in prefab.components.Skip(1))
                copy.Attach(component.Copy());
            // Awake runs at once, as in Unity. Start, however, waits for the next scene load,
            // unlike Unity, which calls Start before the object's first frame.
            foreach (var behaviour in copy.components.OfType<MonoBehaviour>())
                Engine.Awake(behaviour);
            return copy;
        }

        /// <summary>
        /// Destruction takes effect at once, and OnDestroy runs inside this call. Unity defers
        /// destruction to the end of the frame.
        /// </summary>
        public static void Destroy(Object obj) => Engine.Destroy(obj as GameObject ?? ((Component)obj).gameObject);

        public static void DontDestroyOnLoad(Object obj) => (obj as GameObject ?? ((Component)obj).gameObject).persistent = true;
    }

    public class GameObject : Object
    {
        /// <summary>
        /// Any tag string is accepted here, unlike Unity, which throws when a tag is set that the
        /// project does not define.
        /// </summary>
        public string tag = "Untagged";
        public bool activeSelf = true;
        internal bool persistent;
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component, new() => (T)Attach(new T());

        internal Component Attach(Component component)
        {
            component.gameObject = this;
            component.name = name;
            components.Add(component);
            if (component is MonoBehaviour behaviour)
                Engine.fresh.Add(behaviour);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// Inactive children are included here, unlike Unity, whose GetComponentsInChildren with no
        /// argument skips inactive objects.
        /// </summary>
        public T[] GetComponentsInChildren<T>() =>
            components.OfType<T>().Concat(transform.children.SelectMany(child => child.gameObject.GetComponentsInChildren<T>())).ToArray();

        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);

        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.objects.Where(o => o.tag == tag && o.activeInHierarchy).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentsInChildren<T>().FirstOrDefault();
        internal Component Copy() => (Component)MemberwiseClone();
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
        public Transform parent;
        public IEnumerable<Transform> children => Engine.objects.Select(o => o.transform).Where(t => t.parent == this);
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>
        /// The delay is ignored: the call is queued and runs at the next Engine.Update. Unity would
        /// wait the given number of seconds.
        /// </summary>
        public void Invoke(string methodName, float time) => Engine.invokes.Add((this, methodName));

        public void StartCoroutine(IEnumerator routine)
        {
            // As in Unity, the first step runs inside this call. The remaining steps run back to
            // back in Engine.Update, with no waiting between yields.
            if (routine.MoveNext())
                Engine.coroutines.Add((this, routine));
        }
    }

    /// <summary>The frame loop: scene loads, Awake and Start, Invoke and coroutines.</summary>
    public static class Engine
    {
        public static string[] buildScenes = new string[0];
        public static Action<string> buildScene;
        public static string scene, loading;
        public static bool quit;
        public static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> fresh = new List<MonoBehaviour>();
        internal static readonly List<(MonoBehaviour, string)> invokes = new List<(MonoBehaviour, string)>();
        internal static readonly List<(MonoBehaviour, IEnumerator)> coroutines = new List<(MonoBehaviour, IEnumerator)>();
        static readonly List<MonoBehaviour> toStart = new List<MonoBehaviour>();

        /// <summary>Forgets every object and pending call, as a new run of the program would.</summary>
        public static void Reset()
        {
            objects.Clear(); fresh.Clear(); invokes.Clear(); coroutines.Clear(); toStart.Clear();
            scene = loading = null;
            quit = false;
            AudioListener.volume = 1;
            Application.platform = RuntimePlatform.Android;
        }

        /// <summary>Runs what is due once the current call has returned, as if the time had passed.</summary>
        public static void Update()
        {
            // No frames pass here. The loop drains invokes first, then coroutines, then a pending
            // scene load, and behaviours' Update methods are never called, unlike in Unity's
            // per-frame loop.
            while (!quit)
            {
                if (invokes.Count > 0)
                {
                    var (behaviour, method) = invokes[0];
                    invokes.RemoveAt(0);
                    if (objects.Contains(behaviour.gameObject))
                        Call(behaviour, method);
                }
                else if (coroutines.Count > 0)
                {
                    var (behaviour, routine) = coroutines[0];
                    coroutines.RemoveAt(0);
                    while (objects.Contains(behaviour.gameObject) && routine.MoveNext()) { }
                }
                else if (loading != null)
                    Load();
                else
                    return;
            }
        }

        static void Load()
        {
            foreach (var obj in objects.Where(o => !o.persistent && (o.transform.parent == null || !o.transform.parent.gameObject.persistent)).ToList())
                Destroy(obj);
            scene = loading;
            loading = null;
            buildScene(scene);
            while (fresh.Count > 0)
                Awake(fresh[0]);
            foreach (var behaviour in toStart.ToList())
                if (objects.Contains(behaviour.gameObject))
                    Call(behaviour, "Start");
            toStart.Clear();
        }

        internal static void Awake(MonoBehaviour behaviour)
        {
            fresh.Remove(behaviour);
            toStart.Add(behaviour);
            Call(behaviour, "Awake");
        }

        internal static void Destroy(GameObject obj)
        {
            if (!objects.Remove(obj))
                return;
            foreach (var child in obj.transform.children.ToList())
                Destroy(child.gameObject);
            foreach (var behaviour in obj.components.OfType<MonoBehaviour>())
                Call(behaviour, "OnDestroy");
        }

        static void Call(MonoBehaviour behaviour, string method) =>
            behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(behaviour, null);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public void Set(float newX, float newY, float newZ) { x = newX; y = newY; z = newZ; }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color yellow => new Color(1f, 0.92f, 0.016f, 1f);
        public static Color black => new Color(0f, 0f, 0f, 1f);
        /// <summary>
        /// Unity prints every colour as RGBA with three decimals. This stub prints the names yellow
        /// and black instead.
        /// </summary>
        public override string ToString() => this.Equals(yellow) ? "yellow" : this.Equals(black) ? "black" : $"RGBA({r}, {g}, {b}, {a})";
    }

    public class Sprite : Object { }

    public class Texture2D : Object { }

    public class AudioSource : Behaviour
    {
        public float volume = 1f;
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public static class AudioListener
    {
        public static float volume = 1f;
    }

    public class Animator : Behaviour
    {
        public readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public void SetBool(string name, bool value) => bools[name] = value;
        /// <summary>
        /// Both Play overloads do nothing here, unlike Unity, which switches the Animator to that
        /// state. Only SetBool leaves a trace.
        /// </summary>
        public void Play(int stateHash) { }
        public void Play(string stateName) { }
    }

    public enum RuntimePlatform { Android, IPhonePlayer }

    public static class Application
    {
        public static int targetFrameRate;
        public static RuntimePlatform platform = RuntimePlatform.Android;

        /// <summary>The scene being loaded, else the scene that is loaded.</summary>
        public static string loadedLevelName => Engine.loading ?? Engine.scene;

        public static void LoadLevel(int index) => LoadLevel(Engine.buildScenes[index]);
        public static void LoadLevel(string name) => Engine.loading = name;

        public static void Quit()
        {
            Console.WriteLine("Application.Quit");
            Engine.quit = true;
        }

        public static void OpenURL(string url) => Console.WriteLine("OpenURL " + url);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine("Log: " + message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public static class Resources
    {
        /// <summary>
        /// Builds a prefab from Resources/&lt;path&gt;.json of the game: an object of component type
        /// names, each giving its fields' values. The prefab stays out of the scene.
        /// </summary>
        public static Object Load(string path)
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
            if (!File.Exists(file))
                return null;
            var prefab = new GameObject(Path.GetFileName(path));
            Engine.objects.Remove(prefab);
            foreach (var entry in JsonDocument.Parse(File.ReadAllText(file)).RootElement.EnumerateObject())
            {
                var type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(entry.Name)).First(t => t != null);
                var component = (Component)Activator.CreateInstance(type);
                foreach (var field in entry.Value.EnumerateObject())
                {
                    var info = type.GetField(field.Name);
                    info.SetValue(component, field.Value.Deserialize(info.FieldType));
                }
                prefab.Attach(component);
                Engine.fresh.Remove(component as MonoBehaviour);
            }
            return prefab;
        }
    }

    public class WaitForSeconds
    {
        /// <summary>
        /// The length is ignored, so a yielded WaitForSeconds does not delay the coroutine.
        /// </summary>
        public WaitForSeconds(float seconds) { }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
        public Color color = new Color(1f, 1f, 1f, 1f);
    }

    public class Button : Behaviour
    {
        public Image image;
    }

    public class Text : Behaviour
    {
        public string text = "";
        public Color color = Color.black;
    }

    public class Scrollbar : Behaviour
    {
        /// <summary>
        /// Any float is stored as given, unlike Unity's Scrollbar, which clamps value to the range
        /// 0 to 1.
        /// </summary>
        public float value;
    }
}
