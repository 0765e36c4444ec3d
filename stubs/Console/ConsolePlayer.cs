// Stand-in for the screen, mouse and keyboard of a Unity player: a console that reads one command a line,
// runs one frame after each, and prints what Debug.Log writes and each sound played.
// Commands: show [PATH], click PATH, type PATH TEXT, set PATH VALUE, key NAME, wait [N], quit.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UnityStandIn
{
    // what the editor held: the scenes a build knows and the prefabs that live outside them
    public static class Scenes
    {
        public static void Register(string sceneName, Action build) => Engine.scenes[sceneName] = build;

        public static GameObject Prefab(string prefabName)
        {
            GameObject prefab = new GameObject(prefabName);
            Engine.roots.Remove(prefab);
            prefab.inScene = false;
            return prefab;
        }
    }

    public class ConsolePlayer
    {
        public bool Running => !Engine.quit;

        public ConsolePlayer(string firstScene)
        {
            Engine.quit = false;
            Engine.pendingScene = null;
            Engine.LoadScene(firstScene);
            Engine.RunFrame();
        }

        public void Run(TextReader input, bool echo)
        {
            string line;
            while (Running && (line = input.ReadLine()) != null)
            {
                if (echo)
                {
                    Console.WriteLine("> " + line);
                }
                Execute(line);
            }
        }

        public void Execute(string line)
        {
            string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return;
            }
            string rest = words.Length > 1 ? words[1].Trim() : "";
            int frames = 1;
            switch (words[0])
            {
                case "show":
                    Show(rest);
                    break;
                case "click":
                    Click(rest);
                    break;
                case "type":
                    string[] typed = rest.Split(' ', 2);
                    TMP_InputField field = Component<TMP_InputField>(typed[0]);
                    if (field != null)
                    {
                        // In TMP the field raises onValueChanged while the text changes and
                        // onEndEdit when editing ends; here the whole text is set at once and only
                        // onEndEdit runs.
                        field.text = typed.Length > 1 ? typed[1] : "";
                        Engine.Guard(() => field.onEndEdit.Invoke(field.text));
                    }
                    break;
                case "set":
                    string[] setting = rest.Split(' ', 2);
                    Slider slider = Component<Slider>(setting[0]);
                    if (slider != null && setting.Length > 1)
                    {
                        Engine.Guard(() => slider.value = float.Parse(setting[1], CultureInfo.InvariantCulture));
                    }
                    break;
                case "key":
                    Engine.keysDown.Add(Enum.Parse<KeyCode>(rest, true));
                    break;
                case "wait":
                    frames = rest == "" ? 1 : int.Parse(rest);
                    break;
                case "quit":
                    Engine.quit = true;
                    return;
                default:
                    Console.WriteLine("Unknown command: " + words[0] + " (show, click, type, set, key, wait, quit)");
                    return;
            }
            for (int i = 0; i < frames && Running; i++)
            {
                Engine.RunFrame();
            }
        }

        private void Click(string path)
        {
            GameObject target = Resolve(path);
            if (target == null)
            {
                return;
            }
            if (target.GetExisting<Button>() is Button button)
            {
                // Any click runs onClick; this stub has no interactable flag, which in Unity stops
                // a click from reaching a disabled button, and the only check made is that Resolve
                // found an active object.
                Engine.Guard(button.onClick.Invoke);
            }
            else if (target.GetExisting<Toggle>() is Toggle toggle)
            {
                Engine.Guard(() => toggle.isOn = !toggle.isOn);
            }
            else
            {
                // Unity sends OnMouseDown only to scripts on an object whose Collider is under the
                // pressed mouse; here every component of the resolved object gets the call, with
                // or without a collider.
                foreach (Component c in target.components.ToArray())
                {
                    Engine.Call(c, "OnMouseDown");
                }
            }
        }

        private T Component<T>(string path) where T : Component
        {
            GameObject target = Resolve(path);
            T found = target?.GetExisting<T>();
            if (target != null && found == null)
            {
                Console.WriteLine("No " + typeof(T).Name + " at " + path);
            }
            return found;
        }

        // names from a scene root joined by '/'; a number stands for the child at that index
        private static GameObject Resolve(string path)
        {
            List<GameObject> level = Engine.roots;
            GameObject found = null;
            foreach (string part in path.Split('/'))
            {
                found = int.TryParse(part, out int index) && index >= 0 && index < level.Count ? level[index] : level.FirstOrDefault(g => g.name == part);
                if (found == null)
                {
                    break;
                }
                level = found.transform.Children.Select(t => t.gameObject).ToList();
            }
            if (found == null || !found.activeInHierarchy)
            {
                Console.WriteLine("No active object at " + path);
                return null;
            }
            return found;
        }

        private static void Show(string path)
        {
            if (path == "")
            {
                ShowLevel(Engine.roots, "");
            }
            else if (Resolve(path) is GameObject target)
            {
                ShowObject(target, path);
            }
        }

        private static void ShowLevel(List<GameObject> level, string prefix)
        {
            for (int i = 0; i < level.Count; i++)
            {
                GameObject g = level[i];
                if (g.activeSelf)
                {
                    string segment = level.Count(other => other.name == g.name) > 1 || int.TryParse(g.name, out _) ? i.ToString() : g.name;
                    ShowObject(g, prefix + segment);
                }
            }
        }

        private static void ShowObject(GameObject g, string path)
        {
            List<string> shown = new List<string>();
            foreach (Component c in g.components)
            {
                switch (c)
                {
                    case TMP_Text text:
                        shown.Add(text.text + Tint(text.color));
                        break;
                    case Button _:
                        shown.Add("[button]");
                        break;
                    case Toggle toggle:
                        shown.Add(toggle.isOn ? "[toggle on]" : "[toggle off]");
                        break;
                    case Slider slider:
                        shown.Add("[slider " + slider.value.ToString(CultureInfo.InvariantCulture) + "/" + slider.maxValue.ToString(CultureInfo.InvariantCulture) + "]");
                        break;
                    case TMP_InputField field:
                        shown.Add("[input \"" + field.text + "\"]");
                        break;
                    case MonoBehaviour script when Engine.HasMethod(script, "OnMouseDown"):
                        shown.Add("[" + script.GetType().Name + "]");
                        break;
                }
            }
            if (shown.Count > 0)
            {
                Console.WriteLine(path + ": " + string.Join(" ", shown));
            }
            ShowLevel(g.transform.Children.Select(t => t.gameObject).ToList(), path + "/");
        }

        private static string Tint(Color color)
        {
            Color32 c = color;
            string alpha = c.a == 255 ? "" : c.a.ToString("X2");
            return c.r == 255 && c.g == 255 && c.b == 255 && alpha == "" ? "" : " (#" + c.r.ToString("X2") + c.g.ToString("X2") + c.b.ToString("X2") + alpha + ")";
        }
    }
}
