// Stand-in for the Unity engine (UnityEngine): not Unity, only the members the scripts call, with the
// behaviour they rely on. Scenes and prefabs are not written, so lookups are lenient (see README.md).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using StandIn;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public string name { get; set; } = string.Empty;

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original);
        }

        /// <summary>A deep copy named "X(Clone)" at the root of the scene; its components wake up at once.</summary>
        public static Object Instantiate(Object original)
        {
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            GameObject copy = source.CloneTree(null);
            copy.name = source.name + "(Clone)";
            Player.roots.Add(copy);
            copy.Activate();
            return original is GameObject ? copy : copy.GetComponent(original.GetType());
        }

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            if (!ReferenceEquals(obj, null) && !Player.toDestroy.Contains(obj))
            {
                Player.toDestroy.Add(obj);
            }
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed;
            bool bNull = ReferenceEquals(b, null) || b.destroyed;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return o != null;
        }

        public override bool Equals(object other)
        {
            // Only reference identity counts; Unity's Equals, like its ==, also treats a destroyed
            // object as equal to null.
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelf = true;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, true)
        {
        }

        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            // Every object gets a RectTransform as its first component; in Unity a plain new
            // GameObject gets a Transform.
            components.Add(new RectTransform { gameObject = this });
            if (inScene)
            {
                Player.roots.Add(this);
            }
        }

        public Transform transform
        {
            get { return (Transform)components[0]; }
        }

        public string tag { get; set; } = "Untagged";

        public bool activeInHierarchy
        {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        internal bool inScene
        {
            get
            {
                Transform t = transform;
                while (t.parent != null)
                {
                    t = t.parent;
                }
                return Player.roots.Contains(t.gameObject);
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelf == value)
            {
                return;
            }
            activeSelf = value;
            Activate();
        }

        /// <summary>Runs Awake (once) and OnEnable of every component that has just become active in the scene.</summary>
        internal void Activate()
        {
            bool active = activeInHierarchy && inScene;
            foreach (Component c in components.ToArray())
            {
                Behaviour b = c as Behaviour;
                if (b != null && active)
                {
                    b.Wake();
                }
                else if (b != null)
                {
                    // The flag is cleared without sending OnDisable, which Unity sends when a
                    // behaviour leaves the active hierarchy.
                    b.onEnabled = false;
                }
            }
            foreach (Transform child in transform.children.ToArray())
            {
                child.gameObject.Activate();
            }
        }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            if (activeInHierarchy && inScene)
            {
                (c as Behaviour)?.Wake();
            }
            return c;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        internal Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c) && !c.destroyed)
                {
                    return c;
                }
            }
            // Lenient: the scene or prefab would have held this component.
            if (IsMakeable(type))
            {
                return AddComponent(type);
            }
            return null;
        }

        internal static bool IsMakeable(Type type)
        {
            return typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !type.IsInterface;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public T GetComponentInChildren<T>()
        {
            T found = FindInChildren<T>();
            // Where Unity returns null, a child named after the type is made under this object and
            // given the component.
            if (found == null && IsMakeable(typeof(T)))
            {
                GameObject child = new GameObject(typeof(T).Name, false);
                child.transform.SetParent(transform, false);
                child.Activate();
                return child.GetComponent<T>();
            }
            return found;
        }

        internal T FindInChildren<T>()
        {
            if (!activeInHierarchy)
            {
                return default(T);
            }
            foreach (Component c in components)
            {
                if (c is T && !c.destroyed)
                {
                    return (T)(object)c;
                }
            }
            foreach (Transform child in transform.children)
            {
                T found = child.gameObject.FindInChildren<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            List<T> list = new List<T>();
            CollectInChildren(list);
            return list.ToArray();
        }

        void CollectInChildren<T>(List<T> list)
        {
            if (!activeInHierarchy)
            {
                return;
            }
            foreach (Component c in components)
            {
                if (c is T && !c.destroyed)
                {
                    list.Add((T)(object)c);
                }
            }
            foreach (Transform child in transform.children)
            {
                child.gameObject.CollectInChildren(list);
            }
        }

        /// <summary>Finds an active object by name or "a/b/c" path; a missing one is made, as the scene would have held it.</summary>
        public static GameObject Find(string name)
        {
            string[] parts = name.Trim('/').Split('/');
            string rest = string.Join("/", parts.Skip(1));
            foreach (GameObject root in Player.roots.ToArray())
            {
                if (root.destroyed)
                {
                    continue;
                }
                if (parts.Length == 1)
                {
                    Transform found = root.transform.FindDeep(parts[0]);
                    if (found != null)
                    {
                        return found.gameObject;
                    }
                }
                else if (root.name == parts[0] && root.activeInHierarchy)
                {
                    GameObject found = root.transform.Find(rest).gameObject;
                    return found.activeInHierarchy ? found : null;
                }
            }
            GameObject first = new GameObject(parts[0]);
            return parts.Length == 1 ? first : first.transform.Find(rest).gameObject;
        }

        internal GameObject CloneTree(Transform parent)
        {
            GameObject copy = new GameObject(name, false);
            copy.activeSelf = activeSelf;
            copy.tag = tag;
            if (parent != null)
            {
                copy.transform.parent = parent;
                parent.children.Add(copy.transform);
            }
            ((Transform)copy.components[0]).position = transform.position;
            foreach (Component c in components.Skip(1))
            {
                Component cc = c.CloneFor(copy);
                copy.components.Add(cc);
            }
            foreach (Transform child in transform.children)
            {
                child.gameObject.CloneTree(copy.transform);
            }
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return gameObject.GetComponentInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return gameObject.GetComponentsInChildren<T>();
        }

        /// <summary>A copy for Instantiate: the same field values, with the events a script added left behind.</summary>
        internal virtual Component CloneFor(GameObject owner)
        {
            Component copy = (Component)MemberwiseClone();
            copy.gameObject = owner;
            copy.OnCloned();
            return copy;
        }

        internal virtual void OnCloned()
        {
        }
    }

    public class Transform : Component
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Transform parent
        {
            get { return parentTransform; }
            internal set { parentTransform = value; }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        /// <summary>
        /// position and localPosition are two unrelated values here; in Unity each follows from the
        /// other and from the parents.
        /// </summary>
        public Vector3 position { get; set; }

        public Vector3 localPosition { get; set; }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        /// <summary>Appends as the last child; a root object leaves the scene's root list.</summary>
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (parentTransform != null)
            {
                parentTransform.children.Remove(this);
            }
            else
            {
                Player.roots.Remove(gameObject);
            }
            // worldPositionStays is ignored and no position changes; Unity adjusts the local or
            // world position depending on that flag.
            parentTransform = newParent;
            if (newParent != null)
            {
                newParent.children.Add(this);
            }
            else
            {
                Player.roots.Add(gameObject);
            }
            gameObject.Activate();
        }

        public void SetSiblingIndex(int index)
        {
            List<Transform> list = parentTransform.children;
            list.Remove(this);
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
        }

        /// <summary>Direct children by name, segment by segment, inactive ones included; a missing one is made.</summary>
        public Transform Find(string n)
        {
            return FindPath(n.Split('/'), 0, true);
        }

        internal Transform FindPath(string[] parts, int start, bool make)
        {
            Transform current = this;
            for (int i = start; i < parts.Length; i++)
            {
                Transform next = current.children.FirstOrDefault(c => c.gameObject.name == parts[i] && !c.gameObject.destroyed);
                if (next == null)
                {
                    if (!make)
                    {
                        return null;
                    }
                    GameObject go = new GameObject(parts[i], false);
                    go.transform.SetParent(current, false);
                    next = go.transform;
                }
                current = next;
            }
            return current;
        }

        internal Transform FindDeep(string n)
        {
            if (gameObject.name == n && gameObject.activeInHierarchy)
            {
                return this;
            }
            foreach (Transform child in children)
            {
                Transform found = child.FindDeep(n);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        internal override Component CloneFor(GameObject owner)
        {
            throw new InvalidOperationException("the transform is copied with its GameObject");
        }
    }

    public class RectTransform : Transform
    {
    }

    public class Behaviour : Component
    {
        internal bool awoken;
        internal bool onEnabled;
        internal bool started;

        /// <summary>
        /// Setting enabled sends neither OnEnable nor OnDisable here, unlike Unity.
        /// </summary>
        public bool enabled { get; set; } = true;

        internal void Wake()
        {
            if (!awoken)
            {
                awoken = true;
                SendMessage("Awake");
            }
            // OnEnable is sent even when enabled is false; Unity sends it only to enabled
            // behaviours, though Awake goes to all of them.
            if (!onEnabled)
            {
                onEnabled = true;
                SendMessage("OnEnable");
            }
        }

        internal void Destroyed()
        {
            // Only OnDestroy is sent; Unity first sends OnDisable to a behaviour that is enabled
            // and active.
            if (awoken)
            {
                SendMessage("OnDestroy");
            }
        }

        internal void SendMessage(string method, params object[] args)
        {
            MethodInfo m = FindMethod(GetType(), method, args.Length);
            if (m != null)
            {
                m.Invoke(this, args);
            }
        }

        internal static MethodInfo FindMethod(Type type, string method, int argCount)
        {
            for (Type t = type; t != null && t != typeof(Behaviour); t = t.BaseType)
            {
                MethodInfo m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == method && x.GetParameters().Length == argCount);
                if (m != null)
                {
                    return m;
                }
            }
            return null;
        }

        internal override void OnCloned()
        {
            awoken = false;
            onEnabled = false;
            started = false;
        }
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>Calls the named method, private ones included, once, at least time seconds later.</summary>
        public void Invoke(string methodName, float time)
        {
            Player.invokes.Add(new Player.Pending { at = Player.time + time, target = this, method = methodName });
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }

    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero
        {
            get { return new Vector3(0, 0, 0); }
        }

        public static Vector3 operator -(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        }
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b) : this(r, g, b, 1f)
        {
        }

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color black
        {
            get { return new Color(0, 0, 0); }
        }
    }

    public class TextAsset : Object
    {
        public byte[] bytes { get; internal set; }

        public string text
        {
            get { return System.Text.Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF'); }
        }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>Takes the size of a PNG image; the pixels are not kept.</summary>
        public bool LoadImage(byte[] data)
        {
            // Only a PNG is read; a JPG, which Unity also decodes, returns false here and the
            // texture keeps its old size.
            if (data == null || data.Length < 24 || data[1] != (byte)'P' || data[2] != (byte)'N' || data[3] != (byte)'G')
            {
                return false;
            }
            width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
            height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            return true;
        }
    }

    public class Sprite : Object
    {
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            // rect and pivot are ignored and the sprite takes only the texture's name; Unity
            // builds the sprite from that area of the texture around that pivot.
            return new Sprite { name = texture.name };
        }
    }

    /// <summary>Loads from the Resources folder beside the program: text assets, images, and empty prefabs.</summary>
    public static class Resources
    {
        public static Object Load(string path)
        {
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            string stem = Path.GetFileName(path);
            string file = Directory.Exists(dir) ? Directory.GetFiles(dir, stem + ".*").FirstOrDefault() : null;
            if (file == null)
            {
                // Prefabs are not written: an empty one named after the path, outside the scene, with what the host gives it.
                GameObject prefab = new GameObject(stem, false);
                StandIn.Player.BuildPrefab(path, prefab);
                return prefab;
            }
            byte[] data = File.ReadAllBytes(file);
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".xml":
                case ".txt":
                case ".bytes":
                    // Other files Unity loads as TextAsset, such as .json or .csv, fall to the
                    // image branch here.
                    return new TextAsset { bytes = data, name = stem };
                default:
                    Texture2D tex = new Texture2D(2, 2) { name = stem };
                    tex.LoadImage(data);
                    return tex;
            }
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Object o = Load(path);
            return systemTypeInstance.IsInstanceOfType(o) ? o : null;
        }
    }

    /// <summary>Kept in a file under Application.persistentDataPath, written on every change.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;

        static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); }
        }

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, string>();
                    if (File.Exists(FilePath))
                    {
                        foreach (string line in File.ReadAllLines(FilePath))
                        {
                            int tab = line.IndexOf('\t');
                            if (tab > 0)
                            {
                                values[Uri.UnescapeDataString(line.Substring(0, tab))] = Uri.UnescapeDataString(line.Substring(tab + 1));
                            }
                        }
                    }
                }
                return values;
            }
        }

        internal static void Forget()
        {
            values = null;
        }

        static void Write()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllLines(FilePath, Values.Select(p => Uri.EscapeDataString(p.Key) + "\t" + Uri.EscapeDataString(p.Value)));
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static string GetString(string key)
        {
            string v;
            return Values.TryGetValue(key, out v) ? v : string.Empty;
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
            Write();
        }

        public static int GetInt(string key)
        {
            int v;
            // Values are kept untyped, so a key stored with SetString("k", "12") reads back here
            // as 12; Unity keeps each key's type and gives 0.
            return int.TryParse(GetString(key), out v) ? v : 0;
        }

        public static void SetInt(string key, int value)
        {
            SetString(key, value.ToString());
        }
    }

    public static class Application
    {
        static string dataPath;

        /// <summary>Set by the host; a folder that exists, with no trailing separator.</summary>
        public static string persistentDataPath
        {
            get { return dataPath; }
            // Unity offers no setter for this path; here the host sets it, and the cached prefs
            // are dropped so the next read loads the new folder's file.
            set
            {
                dataPath = Path.TrimEndingDirectorySeparator(Path.GetFullPath(value));
                Directory.CreateDirectory(dataPath);
                PlayerPrefs.Forget();
            }
        }

        public static void OpenURL(string url)
        {
            // The address is only recorded in Player.openedUrls; Unity hands it to the system to
            // open.
            Player.openedUrls.Add(url);
        }

        public static void Quit()
        {
            // Only a flag is set and frames go on running; Unity would close the player.
            Player.quitRequested = true;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            // Lines go to Player.log, not a console, and a null message becomes an empty string
            // where Unity logs "Null".
            Player.log.Add(message + string.Empty);
        }
    }

    public enum KeyCode
    {
        Escape = 27
    }

    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4
    }

    public enum TouchScreenKeyboardType
    {
        Default = 0,
        NumbersAndPunctuation = 2,
        NumberPad = 4
    }

    public enum TextAnchor
    {
        MiddleCenter = 4
    }

    public struct Touch
    {
        public TouchPhase phase { get; set; }
        public Vector2 position { get; set; }
    }

    /// <summary>The back key arrives as Escape in the frame the host presses it; there are no touches.</summary>
    public static class Input
    {
        public static bool GetKeyDown(KeyCode key)
        {
            return key == KeyCode.Escape && Player.escapeThisFrame;
        }

        public static int touchCount
        {
            get { return 0; }
        }

        public static Touch GetTouch(int index)
        {
            throw new ArgumentOutOfRangeException(nameof(index), "no touches");
        }
    }
}
