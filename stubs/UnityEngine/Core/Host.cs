// Stands in for the Unity engine: the player (host) that loads the scenes, runs the frames and performs the typed
// commands read from standard input (click, type, submit, slide, mouse, wheel, key, wait, dump, quit).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityEngine
{
    /// <summary>
    /// Drives the registered scenes from typed commands instead of real input, as a player would.
    /// Run loads scene 0 and runs one frame, then executes each non-blank input line and runs one
    /// frame after it. It stops on quit, at the end of input or when Application.s_Quit is set.
    /// Execute splits each line into a command word and the rest. Targets are active objects
    /// matched by hierarchy path, and a command that fails prints a usage or lookup message instead
    /// of throwing. Dump prints each active object's path with a summary of its components, then
    /// the clipboard.
    /// </summary>
    public static class Host
    {
        public static void RegisterScene(int buildIndex, Action build) { Engine.RegisterScene(buildIndex, build); }

        public static void Run(TextReader input)
        {
            Directory.CreateDirectory(Path.Combine(Environment.GetEnvironmentVariable("HOME") ?? "", "Documents"));
            Screen.Restore();
            SceneManager.LoadScene(0);
            Frame();
            string line;
            while (!Application.s_Quit && (line = input.ReadLine()) != null)
            {
                if (line.Trim().Length == 0) continue;
                if (!Execute(line)) break;
                Frame();
            }
        }

        public static void Frame() { Engine.Frame(); }

        public static void Reset()
        {
            Engine.Reset();
            Input.Reset();
            Time.Reset();
            Screen.Reset();
            Application.s_Quit = false;
        }

        // Runs one typed command; false when the run should end.
        public static bool Execute(string commandLine)
        {
            string line = commandLine.Trim();
            int space = line.IndexOf(' ');
            string command = space < 0 ? line : line.Substring(0, space);
            string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
            try
            {
                switch (command)
                {
                    case "click": Click(Unquote(rest)); break;
                    case "type":
                        {
                            string target = FirstArgument(ref rest);
                            InputField field = Find<InputField>(target, "type");
                            if (field != null) field.text = Unquote(rest);
                            break;
                        }
                    case "submit":
                        {
                            InputField field = Find<InputField>(Unquote(rest), "submit");
                            if (field != null) field.onEndEdit.Invoke(field.text);
                            break;
                        }
                    case "slide":
                        {
                            int last = rest.LastIndexOf(' ');
                            float value;
                            if (last < 0 || !float.TryParse(rest.Substring(last + 1), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                            {
                                Console.Out.WriteLine("usage: slide TARGET VALUE");
                                break;
                            }
                            Slider slider = Find<Slider>(Unquote(rest.Substring(0, last).Trim()), "slide");
                            if (slider != null) slider.value = value;
                            break;
                        }
                    case "mouse":
                        {
                            string[] a = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                            float x, y;
                            if (a.Length < 2 || !float.TryParse(a[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x) || !float.TryParse(a[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y))
                            {
                                Console.Out.WriteLine("usage: mouse X Y [down|up]");
                                break;
                            }
                            Input.SetMouse(new Vector3(x, y, 0f));
                            if (a.Length > 2 && a[2] == "down") Input.SetKey(KeyCode.Mouse0, true);
                            else if (a.Length > 2 && a[2] == "up") Input.SetKey(KeyCode.Mouse0, false);
                            break;
                        }
                    case "wheel":
                        {
                            float delta;
                            if (float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out delta)) Input.SetWheel(delta);
                            else Console.Out.WriteLine("usage: wheel DELTA");
                            break;
                        }
                    case "key":
                        {
                            bool? down = null;
                            if (rest.EndsWith(" down")) { down = true; rest = rest.Substring(0, rest.Length - 5); }
                            else if (rest.EndsWith(" up")) { down = false; rest = rest.Substring(0, rest.Length - 3); }
                            Input.SetKey(Input.KeyByName(rest), down);
                            break;
                        }
                    case "wait":
                        {
                            float seconds;
                            if (!float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
                            {
                                Console.Out.WriteLine("usage: wait SECONDS");
                                break;
                            }
                            // Run adds one more frame after every command, so wait advances
                            // round(seconds / Time.Step) frames in all. With a step of 0.02, wait
                            // 1 runs 49 frames here plus that one, 50 in total. Wait 0 still gets
                            // Run's single frame.
                            for (int i = (int)Math.Round(seconds / Time.Step); i > 1 && !Application.s_Quit; i--) Frame();
                            break;
                        }
                    case "dump": Dump(Unquote(rest)); break;
                    case "quit": return false;
                    default: Console.Out.WriteLine("Unknown command: " + line); break;
                }
            }
            catch (Exception e)
            {
                if (e is ArgumentException && command == "key") Console.Out.WriteLine(e.Message);
                else Debug.LogException(e);
            }
            return !Application.s_Quit;
        }

        static string Unquote(string s)
        {
            return s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"' ? s.Substring(1, s.Length - 2) : s;
        }

        // The first word, or a quoted target with spaces.
        static string FirstArgument(ref string rest)
        {
            int end = rest.StartsWith("\"") ? rest.IndexOf('"', 1) : rest.IndexOf(' ');
            string first = end < 0 ? rest : rest.Substring(0, end + (rest.StartsWith("\"") ? 1 : 0));
            rest = end < 0 ? "" : rest.Substring(Math.Min(rest.Length, end + 1)).TrimStart();
            return Unquote(first);
        }

        static string PathOf(GameObject go)
        {
            string path = "";
            for (Transform t = go.transform; (object)t != null; t = t.m_Parent) path = "/" + t.m_GameObject.name + path;
            return path;
        }

        // Active objects whose path is TARGET ("/a/b") or ends with it ("b", "a/b"), in hierarchy order.
        static List<GameObject> Matches(string target)
        {
            List<GameObject> list = new List<GameObject>();
            if (target.Length == 0) return list;
            foreach (GameObject go in Engine.AllInHierarchyOrder())
            {
                if (!go.activeInHierarchy) continue;
                string path = PathOf(go);
                if (target.StartsWith("/") ? path == target : path.EndsWith("/" + target)) list.Add(go);
            }
            return list;
        }

        static T Find<T>(string target, string command) where T : Component
        {
            List<GameObject> matches = Matches(target);
            foreach (GameObject go in matches)
            {
                T c = go.GetComponent<T>();
                if (c != null) return c;
            }
            Console.Out.WriteLine(command + ": " + (matches.Count == 0 ? "no active object '" + target + "'" : "'" + target + "' has no " + typeof(T).Name));
            return null;
        }

        /// <summary>
        /// Unlike a Unity click, which raycasts to the topmost graphic under the pointer, this
        /// picks the target by path whatever covers it. Failing that, it looks for a Text showing
        /// the target and climbs from it to the first ancestor that holds buttons.
        /// </summary>
        static void Click(string target)
        {
            List<GameObject> matches = Matches(target);
            foreach (GameObject go in matches)
                if (go.GetComponent<IPointerClickHandler>() != null)
                {
                    ClickObject(go, target);
                    return;
                }
            // A row made from a prefab: the first active, interactable button in the row whose Text shows the target.
            bool row = false;
            foreach (GameObject go in Engine.AllInHierarchyOrder())
            {
                if (!go.activeInHierarchy) continue;
                Text text = go.GetComponent<Text>();
                if (text == null || !text.isActiveAndEnabled || text.text.Trim() != target) continue;
                for (Transform t = go.transform; (object)t != null; t = t.m_Parent)
                {
                    Button[] buttons = t.GetComponentsInChildren<Button>();
                    if (buttons.Length == 0) continue;
                    row = true;
                    foreach (Button b in buttons)
                        if (b.isActiveAndEnabled && b.IsInteractable())
                        {
                            ClickObject(b.gameObject, target);
                            return;
                        }
                    break;
                }
            }
            if (row) Console.Out.WriteLine("click: the row showing '" + target + "' has no interactable button");
            else Console.Out.WriteLine("click: " + (matches.Count == 0 ? "no active object or row text '" + target + "'" : "'" + target + "' has no Button"));
        }

        static void ClickObject(GameObject go, string target)
        {
            Button button = go.GetComponent<Button>();
            if (button != null)
            {
                if (button.isActiveAndEnabled && button.IsInteractable()) button.onClick.Invoke();
                else Console.Out.WriteLine("click: '" + target + "' is not interactable");
            }
            PointerEventData data = new PointerEventData(EventSystem.current);
            data.button = PointerEventData.InputButton.Left;
            data.position = Input.mousePosition;
            // The Button was already handled above, so it is skipped here and its onClick runs
            // once. Other click handlers still run even when the Button is not interactable.
            foreach (IPointerClickHandler handler in go.GetComponents<IPointerClickHandler>())
            {
                if (handler is Button) continue;
                Behaviour behaviour = handler as Behaviour;
                if (behaviour != null && !behaviour.isActiveAndEnabled) continue;
                handler.OnPointerClick(data);
            }
        }

        static void Dump(string target)
        {
            if (target.Length > 0)
            {
                List<GameObject> matches = Matches(target);
                if (matches.Count == 0) Console.Out.WriteLine("dump: no active object '" + target + "'");
                else DumpTree(matches[0]);
            }
            else
                foreach (Transform root in Engine.Roots.ToArray())
                    if (root.m_GameObject.activeSelf) DumpTree(root.m_GameObject);
            Console.Out.WriteLine("clipboard: " + Quote(GUIUtility.systemCopyBuffer));
        }

        static void DumpTree(GameObject go)
        {
            StringBuilder line = new StringBuilder(PathOf(go));
            foreach (Component c in go.m_Components)
            {
                if (c is Text text) line.Append(" | Text " + Quote(text.text));
                else if (c is InputField field) line.Append(" | InputField " + Quote(field.text));
                else if (c is Button button) line.Append(button.IsInteractable() ? " | Button" : " | Button (not interactable)");
                else if (c is CanvasGroup group) line.Append(" | CanvasGroup alpha " + group.alpha.ToString(CultureInfo.InvariantCulture));
                else if (c is Image || c is RawImage)
                {
                    Rect r = go.transform is RectTransform rt ? rt.rect : new Rect();
                    line.Append(" | " + c.GetType().Name + " " + r.width.ToString(CultureInfo.InvariantCulture) + "x" + r.height.ToString(CultureInfo.InvariantCulture));
                    Texture texture = c is RawImage raw ? raw.texture : null;
                    if (texture != null) line.Append(" texture " + texture.width + "x" + texture.height);
                }
                else if (c is MeshFilter mf && mf.sharedMesh != null)
                    line.Append(" | Mesh " + mf.sharedMesh.vertexCount + " vertices " + mf.sharedMesh.m_Triangles.Length / 3 + " triangles");
                else if (c is Renderer renderer && renderer.sharedMaterial != null)
                    line.Append(" | Material " + Quote(renderer.sharedMaterial.name) + " #" + ColorUtility.ToHtmlStringRGBA(renderer.sharedMaterial.color));
            }
            Console.Out.WriteLine(line.ToString());
            foreach (Transform child in go.transform.m_Children)
                if (child.m_GameObject.activeSelf) DumpTree(child.m_GameObject);
        }

        static string Quote(string s)
        {
            return "\"" + (s ?? "").Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\r", "\\r").Replace("\n", "\\n") + "\"";
        }
    }
}
