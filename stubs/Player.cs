// Stand-in for the Unity player loop: frames, scenes, deferred destroys, Invoke and tweens. Not Unity; the host
// and the tests drive it.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace StandIn
{
    public static class Player
    {
        /// <summary>Simulated seconds per frame.</summary>
        public const float FrameTime = 0.1f;

        internal class Pending
        {
            public float at;
            public MonoBehaviour target;
            public string method;
        }

        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<UnityEngine.Object> toDestroy = new List<UnityEngine.Object>();
        internal static readonly List<Pending> invokes = new List<Pending>();
        internal static readonly List<DG.Tweening.Tween> tweens = new List<DG.Tweening.Tween>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<string, Action<GameObject>> prefabs = new Dictionary<string, Action<GameObject>>();
        static string sceneToLoad;
        internal static bool escapeThisFrame;
        internal static float time;

        public static readonly List<string> openedUrls = new List<string>();
        public static readonly List<string> log = new List<string>();
        public static bool quitRequested;
        public static string sceneName { get; private set; }

        public static IReadOnlyList<GameObject> Roots
        {
            get { return roots; }
        }

        /// <summary>Forgets every scene object and pending call, for a fresh start.</summary>
        public static void Reset()
        {
            roots.Clear();
            toDestroy.Clear();
            invokes.Clear();
            tweens.Clear();
            scenes.Clear();
            prefabs.Clear();
            openedUrls.Clear();
            log.Clear();
            sceneToLoad = null;
            quitRequested = false;
            escapeThisFrame = false;
        }

        public static void RegisterScene(string name, Action build)
        {
            scenes[name] = build;
        }

        /// <summary>build gives the empty prefab loaded from path what the prefab would hold.</summary>
        public static void RegisterPrefab(string path, Action<GameObject> build)
        {
            prefabs[path] = build;
        }

        internal static void BuildPrefab(string path, GameObject prefab)
        {
            if (prefabs.TryGetValue(path, out Action<GameObject> build))
            {
                build(prefab);
            }
        }

        /// <summary>Takes effect at the end of the current frame.</summary>
        public static void LoadScene(string name)
        {
            // Unity logs an error for a scene it cannot load and does not throw; this stub throws
            // an ArgumentException.
            if (!scenes.ContainsKey(name))
            {
                throw new ArgumentException("no scene registered as " + name);
            }
            sceneToLoad = name;
        }

        public static bool HasPendingWork
        {
            get
            {
                return sceneToLoad != null || toDestroy.Count > 0 || invokes.Count > 0 || tweens.Count > 0
                    || Behaviours().Any(b => !b.started);
            }
        }

        static IEnumerable<Behaviour> Behaviours()
        {
            foreach (GameObject root in roots.ToArray())
            {
                foreach (Behaviour b in ActiveBehaviours(root))
                {
                    yield return b;
                }
            }
        }

        static IEnumerable<Behaviour> ActiveBehaviours(GameObject go)
        {
            if (!go.activeSelf || go.destroyed)
            {
                yield break;
            }
            foreach (Component c in go.components.ToArray())
            {
                Behaviour b = c as Behaviour;
                if (b != null && !b.destroyed && b.enabled && b.awoken)
                {
                    yield return b;
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                foreach (Behaviour b in ActiveBehaviours(child.gameObject))
                {
                    yield return b;
                }
            }
        }

        /// <summary>One frame: Start, Update, due Invokes and tweens, then destroys and a scene change.</summary>
        public static void Frame(bool escape = false)
        {
            escapeThisFrame = escape;
            // Time advances by a fixed FrameTime each frame, whatever real time passes; in Unity
            // the length of a frame varies.
            time += FrameTime;
            List<Behaviour> behaviours = Behaviours().ToList();
            foreach (Behaviour b in behaviours.Where(x => !x.started))
            {
                b.started = true;
                b.SendMessage("Start");
            }
            foreach (Behaviour b in behaviours)
            {
                if (!b.destroyed && b.gameObject.activeInHierarchy)
                {
                    b.SendMessage("Update");
                }
            }
            escapeThisFrame = false;
            foreach (Pending p in invokes.Where(x => x.at <= time + 1e-4f).ToList())
            {
                invokes.Remove(p);
                if (!p.target.destroyed)
                {
                    Behaviour.FindMethod(p.target.GetType(), p.method, 0).Invoke(p.target, null);
                }
            }
            foreach (DG.Tweening.Tween t in tweens.ToList())
            {
                t.Advance(FrameTime);
            }
            EndOfFrame();
        }

        static void EndOfFrame()
        {
            while (toDestroy.Count > 0)
            {
                UnityEngine.Object o = toDestroy[0];
                toDestroy.RemoveAt(0);
                DestroyNow(o);
            }
            if (sceneToLoad != null)
            {
                string name = sceneToLoad;
                sceneToLoad = null;
                foreach (GameObject root in roots.ToArray())
                {
                    DestroyNow(root);
                }
                roots.Clear();
                invokes.Clear();
                tweens.Clear();
                sceneName = name;
                scenes[name]();
            }
        }

        static void DestroyNow(UnityEngine.Object o)
        {
            if (o.destroyed)
            {
                return;
            }
            GameObject go = o as GameObject;
            if (go == null)
            {
                Component c = (Component)o;
                (c as Behaviour)?.Destroyed();
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                return;
            }
            List<GameObject> tree = new List<GameObject>();
            Collect(go, tree);
            foreach (GameObject g in tree)
            {
                foreach (Component c in g.components.ToArray())
                {
                    (c as Behaviour)?.Destroyed();
                }
            }
            foreach (GameObject g in tree)
            {
                g.destroyed = true;
                g.components.ForEach(c => c.destroyed = true);
            }
            go.destroyed = true;
            if (go.transform.parent != null)
            {
                go.transform.parent.children.Remove(go.transform);
            }
            roots.Remove(go);
        }

        static void Collect(GameObject go, List<GameObject> tree)
        {
            tree.Add(go);
            foreach (Transform child in go.transform.children)
            {
                Collect(child.gameObject, tree);
            }
        }

        /// <summary>Starts the first scene at once, as the player does at launch.</summary>
        public static void Start(string name)
        {
            LoadScene(name);
            EndOfFrame();
        }

        /// <summary>Runs frames until no Start, Invoke, tween, destroy or scene change is left.</summary>
        public static void RunUntilIdle(int maxFrames = 2000)
        {
            Frame();
            for (int i = 0; i < maxFrames && HasPendingWork; i++)
            {
                Frame();
            }
        }

        /// <summary>The app goes to the background and comes back.</summary>
        public static void Pause()
        {
            // Both pause messages go out back to back within this one call, with no frame between
            // them; in Unity, frames pass while the app is in the background.
            foreach (Behaviour b in Behaviours().ToList())
            {
                b.SendMessage("OnApplicationPause", true);
            }
            foreach (Behaviour b in Behaviours().ToList())
            {
                b.SendMessage("OnApplicationPause", false);
            }
        }
    }
}
