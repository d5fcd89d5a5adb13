using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using StandIn;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The host's commands: tree, tap, type, back, pause, quit. Each runs frames until nothing is pending and
    /// answers with what the user would see reported (URLs opened, a quit).
    /// </summary>
    public class Shell
    {
        public bool quit { get; private set; }

        /// <summary>Starts the program with its data in dataPath, as a phone launches it.</summary>
        public Shell(string dataPath)
        {
            Player.Reset();
            Application.persistentDataPath = dataPath;
            Scenes.Register();
            Player.Start("MainScene");
            Player.RunUntilIdle();
        }

        public string Run(string line)
        {
            string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return string.Empty;
            }
            switch (words[0])
            {
                case "tree":
                    return Tree();
                case "tap":
                    Tap(line.Trim().Substring(4).Trim());
                    break;
                case "type":
                    if (words.Length < 2)
                    {
                        return "usage: type PATH TEXT\n";
                    }
                    Type(words[1], words.Length > 2 ? words[2] : string.Empty);
                    break;
                case "back":
                    Player.Frame(true);
                    RunFrames();
                    break;
                case "pause":
                    Player.Pause();
                    RunFrames();
                    break;
                case "quit":
                    quit = true;
                    return string.Empty;
                default:
                    return "commands: tree | tap PATH-OR-TEXT | type PATH TEXT | back | pause | quit\n";
            }
            return Reports();
        }

        /// <summary>Short messages fade out by themselves within the frames a command runs: they are noted as they appear.</summary>
        readonly List<string> messages = new List<string>();
        readonly HashSet<GameObject> seen = new HashSet<GameObject>();

        void NoteMessages()
        {
            foreach (GameObject go in Active().Where(g => g.name == "AlertContainer(Clone)" && seen.Add(g)))
            {
                messages.Add(string.Join(" ", go.GetComponentsInChildren<Text>().Select(t => t.text.Replace("\n", " "))));
            }
        }

        string Reports()
        {
            StringBuilder sb = new StringBuilder();
            foreach (string message in messages)
            {
                sb.AppendLine("message: " + message);
            }
            messages.Clear();
            foreach (string url in Player.openedUrls)
            {
                sb.AppendLine("opened URL " + url);
            }
            Player.openedUrls.Clear();
            if (Player.quitRequested)
            {
                sb.AppendLine("the program quit");
                quit = true;
            }
            return sb.ToString();
        }

        /// <summary>The active objects, indented, with each Text and InputField's text and each Toggle's state.</summary>
        public string Tree()
        {
            StringBuilder sb = new StringBuilder();
            foreach (GameObject root in Player.Roots)
            {
                Print(root, 0, sb);
            }
            return sb.ToString();
        }

        static void Print(GameObject go, int depth, StringBuilder sb)
        {
            if (!go.activeInHierarchy)
            {
                return;
            }
            sb.Append(' ', depth * 2).Append(NameOf(go));
            Toggle toggle = Own<Toggle>(go);
            if (toggle != null)
            {
                sb.Append(toggle.isOn ? " [x]" : " [ ]");
            }
            if (Own<Button>(go) != null)
            {
                sb.Append(" (button)");
            }
            InputField input = Own<InputField>(go);
            if (input != null)
            {
                sb.Append(" [input: ").Append(input.text).Append(']');
            }
            Text text = Own<Text>(go);
            if (text != null && text.text != string.Empty)
            {
                sb.Append(" \"").Append(text.text.Replace("\n", "\\n")).Append('"');
            }
            sb.AppendLine();
            for (int i = 0; i < go.transform.childCount; i++)
            {
                Print(go.transform.GetChild(i).gameObject, depth + 1, sb);
            }
        }

        /// <summary>A component the object holds, without the lenient adding of GetComponent.</summary>
        static T Own<T>(GameObject go) where T : Component
        {
            T[] all = go.GetComponentsInChildren<T>();
            return all.FirstOrDefault(c => c.gameObject == go);
        }

        static IEnumerable<GameObject> Active()
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject root in Player.Roots)
            {
                Walk(root, list);
            }
            return list;
        }

        static void Walk(GameObject go, List<GameObject> list)
        {
            if (!go.activeInHierarchy)
            {
                return;
            }
            list.Add(go);
            for (int i = 0; i < go.transform.childCount; i++)
            {
                Walk(go.transform.GetChild(i).gameObject, list);
            }
        }

        /// <summary>The name, with "[k]" for the k-th of siblings that share it, so that every path is one object's.</summary>
        static string NameOf(GameObject go)
        {
            Transform parent = go.transform.parent;
            if (parent == null)
            {
                return go.name;
            }
            List<GameObject> same = Enumerable.Range(0, parent.childCount).Select(i => parent.GetChild(i).gameObject).Where(g => g.name == go.name).ToList();
            return same.Count > 1 ? go.name + "[" + same.IndexOf(go) + "]" : go.name;
        }

        public static string PathOf(GameObject go)
        {
            string path = NameOf(go);
            for (Transform t = go.transform.parent; t != null; t = t.parent)
            {
                path = NameOf(t.gameObject) + "/" + path;
            }
            return path;
        }

        /// <summary>The last active object (the one drawn on top) whose path ends with path, or whose text is text.</summary>
        public static GameObject Locate<T>(string pathOrText) where T : Component
        {
            List<GameObject> candidates = Active().Where(g => Own<T>(g) != null).ToList();
            // A path without the [k] indices means the last of the objects it fits.
            GameObject byPath = candidates.LastOrDefault(g => ("/" + PathOf(g)).EndsWith("/" + pathOrText))
                ?? candidates.LastOrDefault(g => Regex.Replace("/" + PathOf(g), @"\[\d+\]", string.Empty).EndsWith("/" + pathOrText));
            if (byPath != null)
            {
                return byPath;
            }
            GameObject byText = candidates.LastOrDefault(g => g.GetComponentsInChildren<Text>().Any(t => t.text == pathOrText));
            if (byText != null)
            {
                return byText;
            }
            return candidates.LastOrDefault(g => g.GetComponentsInChildren<Text>().Any(t => t.text.Replace("\n", " ").Contains(pathOrText)));
        }

        /// <summary>Clicks the Button, or flips the Toggle, found by path or by the text shown on it.</summary>
        public void Tap(string pathOrText)
        {
            GameObject target = Locate<Selectable>(pathOrText);
            if (target == null)
            {
                throw new ArgumentException("nothing to tap at " + pathOrText);
            }
            Button button = Own<Button>(target);
            if (button != null)
            {
                button.onClick.Invoke();
            }
            else
            {
                Toggle toggle = Own<Toggle>(target);
                toggle.isOn = !toggle.isOn;
            }
            RunFrames();
        }

        void RunFrames()
        {
            NoteMessages();
            for (int i = 0; i < 2000 && Player.HasPendingWork; i++)
            {
                Player.Frame();
                NoteMessages();
            }
        }

        /// <summary>Sets the InputField found by path, then ends the edit as the keyboard's done key does.</summary>
        public void Type(string path, string text)
        {
            GameObject target = Locate<InputField>(path);
            if (target == null)
            {
                throw new ArgumentException("no input at " + path);
            }
            InputField input = Own<InputField>(target);
            input.text = text;
            input.onEndEdit.Invoke(text);
            RunFrames();
        }
    }
}
