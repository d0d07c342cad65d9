// Stand-in for the Unity engine (UnityEngine, UnityEngine.SceneManagement, UnityEngine.UI): only the
// types and members that the game's scripts and the example call. There is no renderer, physics,
// animation, sound or Android device here. The host (example/) fills the scene build list and drives
// the frame loop and the contacts through Engine, as Unity would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class SerializeField : Attribute { }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public class Object
    {
        public virtual string name { get; set; }

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null, false);

        /// <summary>
        /// A deep copy of the object, its children and their components. A reference inside the copy
        /// to an object or component of the original's hierarchy points to its copy; others stay.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            var copies = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            // Only a GameObject can be copied here; passing a component throws an
            // InvalidCastException, unlike Unity, which copies the component's object and returns
            // the copied component.
            var copy = Engine.Clone((GameObject)(Object)original, parent, copies);
            copy.name += "(Clone)";
            foreach (var pair in copies)
                if (pair.Key is Component component && !(component is Transform))
                    Engine.CopyFields(component, pair.Value, copies);
            return (T)(Object)copy;
        }

        /// <summary>As in Unity, the object goes at the end of the frame; DestroyImmediate takes it at once.</summary>
        public static void Destroy(Object obj) => Engine.destroyed.Add(obj);

        /// <summary>
        /// A component passed to Destroy or DestroyImmediate is left in place here, unlike Unity,
        /// which removes it from its object.
        /// </summary>
        public static void DestroyImmediate(Object obj) => (obj as GameObject)?.transform.Detach();

        public static Object FindObjectOfType(Type type) =>
            Engine.Active().SelectMany(o => o.components).FirstOrDefault(type.IsInstanceOfType);
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public readonly Transform transform;
        /// <summary>
        /// The Transform is not in this list, so GetComponent&lt;Transform&gt;() gives null here,
        /// unlike Unity, where every object's Transform is one of its components.
        /// </summary>
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            Engine.roots.Add(this);
        }

        public bool activeSelf { get; internal set; } = true;

        public GameObject gameObject => this;

        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>An active object of the loaded scene.</summary>
        public static GameObject Find(string name) => Engine.Active().FirstOrDefault(o => o.name == name);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public Transform transform => gameObject.transform;

        public string tag => gameObject.tag;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        public void StartCoroutine(IEnumerator routine) => Engine.Resume(routine);
    }

    public class Transform : Component, IEnumerable
    {
        public Vector3 position;
        readonly List<Transform> children = new List<Transform>();
        Transform _parent;

        public Transform parent
        {
            get => _parent;
            set
            {
                Detach();
                _parent = value;
                if (value != null) value.children.Add(this);
                else Engine.roots.Add(gameObject);
            }
        }

        /// <summary>Takes the object out of its parent, or out of the scene's roots.</summary>
        internal void Detach()
        {
            if (_parent != null) _parent.children.Remove(this);
            else Engine.roots.Remove(gameObject);
            _parent = null;
        }

        public Transform Find(string name) => children.FirstOrDefault(c => c.name == name);

        public Transform FindChild(string name) => Find(name);

        public Transform GetChild(int index) => children[index];

        public int childCount => children.Count;

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        public void SetAsFirstSibling()
        {
            // An object without a parent throws a NullReferenceException here, unlike Unity, which
            // moves a root object to the front of the scene's roots.
            _parent.children.Remove(this);
            _parent.children.Insert(0, this);
        }
    }

    public class Collider : Component
    {
        public bool isTrigger;
    }

    public class Collision
    {
        public GameObject gameObject;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    /// <summary>
    /// The engine's part that the host drives: the scene build list, the loaded scene's root objects,
    /// the frame loop with its coroutines, prefabs, and contacts reported by the host.
    /// </summary>
    public static class Engine
    {
        public static (string name, Action build)[] scenes = new (string, Action)[0];
        public static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<(IEnumerator routine, float wait)> routines = new List<(IEnumerator, float)>();
        internal static readonly List<Object> destroyed = new List<Object>();

        /// <summary>A prefab is an asset: it stays outside the scene until it is instantiated.</summary>
        public static void MakePrefab(GameObject prefab) => roots.Remove(prefab);

        internal static void Clear()
        {
            roots.Clear();
            routines.Clear();
        }

        static IEnumerable<GameObject> Active(GameObject o) => o.activeSelf
            ? o.transform.Cast<Transform>().SelectMany(c => Active(c.gameObject)).Prepend(o)
            : Enumerable.Empty<GameObject>();

        /// <summary>The active objects of the loaded scene, parents before their children.</summary>
        public static List<GameObject> Active() => roots.ToList().SelectMany(Active).ToList();

        /// <summary>
        /// One frame of dt seconds: Start for each behaviour not started yet, then FixedUpdate and
        /// Update, then the coroutines whose WaitForSeconds has passed in scaled time; last, what was
        /// destroyed goes.
        /// </summary>
        public static void Step(float dt)
        {
            Time.deltaTime = dt * Time.timeScale;
            List<MonoBehaviour> live;
            // No Awake or OnEnable is ever sent here, unlike Unity, which calls them before Start.
            while ((live = Active().SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList()).Any(b => !b.started))
                foreach (var behaviour in live.Where(b => !b.started).ToList())
                {
                    behaviour.started = true;
                    Send(behaviour, "Start");
                }
            // FixedUpdate runs exactly once per frame here, even for a frame of 0 s, unlike Unity,
            // which runs it on a fixed timestep, zero or more times per frame.
            live.ForEach(b => Send(b, "FixedUpdate"));
            live.ForEach(b => Send(b, "Update"));
            var waiting = routines.ToList();
            routines.Clear();
            foreach (var (routine, wait) in waiting)
                if (wait > Time.deltaTime) routines.Add((routine, wait - Time.deltaTime));
                else Resume(routine);
            destroyed.ForEach(Object.DestroyImmediate);
            destroyed.Clear();
        }

        internal static void Resume(IEnumerator routine)
        {
            if (routine.MoveNext()) routines.Add((routine, (routine.Current as WaitForSeconds)?.seconds ?? 0));
        }

        /// <summary>
        /// The two objects touch: OnTriggerEnter when either one's Collider is a trigger, else
        /// OnCollisionEnter, to the behaviours of both.
        /// </summary>
        public static void Touch(GameObject a, GameObject b)
        {
            Collider colliderA = a.GetComponent<Collider>(), colliderB = b.GetComponent<Collider>();
            bool trigger = (colliderA?.isTrigger ?? false) || (colliderB?.isTrigger ?? false);
            foreach (var (self, other, otherCollider) in new[] { (a, b, colliderB), (b, a, colliderA) })
                foreach (var behaviour in self.components.OfType<MonoBehaviour>().ToList())
                    if (trigger) Send(behaviour, "OnTriggerEnter", otherCollider);
                    else Send(behaviour, "OnCollisionEnter", new Collision { gameObject = other });
        }

        static void Send(object target, string method, params object[] args) =>
            target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);

        internal static GameObject Clone(GameObject original, Transform parent, Dictionary<object, object> copies)
        {
            var copy = new GameObject(original.name) { tag = original.tag, activeSelf = original.activeSelf };
            copy.transform.position = original.transform.position;
            if (parent != null) copy.transform.parent = parent;
            copies[original] = copy;
            copies[original.transform] = copy.transform;
            foreach (var component in original.components)
            {
                var clone = (Component)Activator.CreateInstance(component.GetType(), true);
                clone.gameObject = copy;
                copy.components.Add(clone);
                copies[component] = clone;
            }
            foreach (Transform child in original.transform) Clone(child.gameObject, copy.transform, copies);
            return copy;
        }

        internal static void CopyFields(Component original, object copy, Dictionary<object, object> copies)
        {
            object Map(object value) => value != null && copies.TryGetValue(value, out var mapped) ? mapped : value;
            for (var type = original.GetType(); type != typeof(MonoBehaviour) && type != typeof(Component); type = type.BaseType)
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Every instance field is copied here, private ones without SerializeField
                    // included, unlike Unity, which copies only serialized fields. A List of
                    // objects keeps pointing to the original's members, where Unity would remap
                    // them.
                    var value = field.GetValue(original);
                    if (value is Object[] array)
                    {
                        var mapped = (Object[])array.Clone();
                        for (int i = 0; i < mapped.Length; i++) mapped[i] = (Object)Map(array[i]);
                        value = mapped;
                    }
                    field.SetValue(copy, Map(value));
                }
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z);
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public static class ColorUtility
    {
        /// <summary>Reads #RRGGBB and #RRGGBBAA.</summary>
        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = new Color();
            // Only #RRGGBB and #RRGGBBAA are read here, unlike Unity, which also reads #RGB, #RGBA
            // and color names such as "red".
            if ((htmlString.Length != 7 && htmlString.Length != 9) || htmlString[0] != '#'
                || !uint.TryParse(htmlString.Substring(1), NumberStyles.HexNumber, null, out uint rgba))
                return false;
            if (htmlString.Length == 7) rgba = rgba << 8 | 0xFF;
            color = new Color((rgba >> 24) / 255f, (rgba >> 16 & 0xFF) / 255f, (rgba >> 8 & 0xFF) / 255f, (rgba & 0xFF) / 255f);
            return true;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float timeScale = 1;
    }

    public static class Random
    {
        static System.Random random = new System.Random();

        public static void InitState(int seed) => random = new System.Random(seed);

        /// <summary>The upper bound is excluded.</summary>
        public static int Range(int min, int max) => random.Next(min, max);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    /// <summary>Typed keys in memory.</summary>
    public static class PlayerPrefs
    {
        /// <summary>
        /// The values live only in memory and are lost when the program ends, unlike Unity, which
        /// saves them to disk.
        /// </summary>
        static readonly Dictionary<string, object> prefs = new Dictionary<string, object>();

        static T Get<T>(string key, T fallback) => prefs.TryGetValue(key, out var value) && value is T typed ? typed : fallback;

        public static int GetInt(string key) => Get(key, 0);
        public static float GetFloat(string key) => Get(key, 0f);
        public static string GetString(string key) => Get(key, string.Empty);
        public static void SetInt(string key, int value) => prefs[key] = value;
        public static void SetFloat(string key, float value) => prefs[key] = value;
        public static void SetString(string key, string value) => prefs[key] = value;
        public static bool HasKey(string key) => prefs.ContainsKey(key);
        public static void DeleteAll() => prefs.Clear();
    }

    public class TextAsset : Object
    {
        public string text;
    }

    public class Sprite : Object { }

    public static class Resources
    {
        /// <summary>A TextAsset from Resources/path.xml or a Sprite from Resources/path.png beside the program.</summary>
        public static T Load<T>(string path) where T : Object
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            if (typeof(T) == typeof(TextAsset) && File.Exists(file + ".xml"))
                return new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file + ".xml") } as T;
            if (typeof(T) == typeof(Sprite) && File.Exists(file + ".png"))
                return new Sprite { name = Path.GetFileName(path) } as T;
            return null;
        }
    }

    public static class Application
    {
        public static int loadedLevel { get; internal set; }

        public static string persistentDataPath => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "persistentData")).FullName;

        public static void LoadLevel(string name) => SceneManager.LoadScene(name);

        /// <summary>No browser here: the address is printed.</summary>
        public static void OpenURL(string url) => Console.WriteLine("open URL: " + url);
    }

    public static class QualitySettings
    {
        static int level;

        public static void SetQualityLevel(int index, bool applyExpensiveChanges) => level = index;

        public static int GetQualityLevel() => level;
    }

    /// <summary>No animation here: an Animator keeps its last trigger, and the host enters its state.</summary>
    public class Animator : Component
    {
        public string trigger;
        public readonly List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();

        public void SetTrigger(string name) => trigger = name;

        public void EnterState() => behaviours.ForEach(b => b.OnStateEnter(this, new AnimatorStateInfo(), 0));
    }

    public struct AnimatorStateInfo { }

    public class StateMachineBehaviour : Object
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class AudioClip : Object { }

    /// <summary>No sound device here: it keeps the last clip it was given.</summary>
    public class AudioSource : Component
    {
        public AudioClip lastPlayed;

        public void PlayOneShot(AudioClip clip) => lastPlayed = clip;
    }

    public static class Screen
    {
        public static int width = 360, height = 640;
    }

    /// <summary>No renderer here, so a rectangle of the screen is never read.</summary>
    public struct Rect
    {
        public Rect(float x, float y, float width, float height) { }
    }

    public enum TextureFormat { RGB24 }

    public class Texture2D : Object
    {
        readonly int width, height;
        readonly Color[] pixels;

        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        /// <summary>No renderer here: the screen is blank, so every pixel read is black.</summary>
        public void ReadPixels(Rect source, int destX, int destY) => Array.Fill(pixels, new Color(0, 0, 0, 1));

        public void Apply() { }

        public byte[] EncodeToPNG()
        {
            var png = BigGustave.PngBuilder.Create(width, height, false);
            for (int i = 0; i < pixels.Length; i++)
                png.SetPixel((byte)(pixels[i].r * 255), (byte)(pixels[i].g * 255), (byte)(pixels[i].b * 255), i % width, i / width);
            return png.Save();
        }
    }

    /// <summary>No Android here: an object keeps the calls made on it, and a call that is not asked for a result prints.</summary>
    public class AndroidJavaObject
    {
        protected readonly string className;
        readonly List<string> calls = new List<string>();

        public AndroidJavaObject(string className, params object[] args) => this.className = className;

        public T Call<T>(string methodName, params object[] args)
        {
            calls.Add(methodName + "(" + string.Join(", ", args) + ")");
            return default;
        }

        public void Call(string methodName, params object[] args) => Console.WriteLine(this + "." + methodName + "(" + string.Join(", ", args) + ")");

        public override string ToString() => className + (calls.Count == 0 ? "" : " [" + string.Join("; ", calls) + "]");
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }

        /// <summary>A string field reads as its own name; any other field is an object named after it.</summary>
        public T GetStatic<T>(string fieldName) =>
            (T)(typeof(T) == typeof(string) ? fieldName : (object)new AndroidJavaObject(className + "." + fieldName));

        public T CallStatic<T>(string methodName, params object[] args) =>
            (T)(object)new AndroidJavaObject(className + "." + methodName + "(" + string.Join(", ", args) + ")");
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>The loaded scene's objects go, and the named scene of the build list is built.</summary>
        public static void LoadScene(string sceneName)
        {
            int index = Array.FindIndex(Engine.scenes, s => s.name == sceneName);
            if (index < 0)
            {
                Debug.Log("Scene '" + sceneName + "' is not in the build list");
                return;
            }
            // The old scene goes and the new one is built at once, inside the caller, unlike
            // Unity, where LoadScene completes in the next frame.
            Engine.Clear();
            Application.loadedLevel = index;
            Engine.scenes[index].build();
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Component
    {
        public Color color;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class RawImage : Graphic { }

    public class Text : Graphic
    {
        public string text;
    }

    public class Selectable : Component
    {
        public bool interactable = true;
        public Graphic targetGraphic;
    }

    public class Button : Selectable { }

    public class Toggle : Selectable
    {
        public bool isOn;
    }

    public class Dropdown : Selectable
    {
        public List<OptionData> options = new List<OptionData>();

        public class OptionData
        {
            public string text;
            public Sprite image;
        }
    }
}
