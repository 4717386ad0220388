// Stand-in for the Unity player: picks the program from its exe name (or first argument), builds that program's
// first scene from scenes.txt, runs frames, and reads typed commands on standard input as the user's mouse and keyboard.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]

namespace Player
{
    internal static class Program
    {
        static readonly string[] Programs = { AppVar.LauncherName, AppVar.MainName, AppVar.UIName, "Uninstall" };
        static readonly string[] ShortNames = { "launcher", "view", "menu", "uninstall" };

        static int Main(string[] args)
        {
            Console.OutputEncoding = new UTF8Encoding(false);
            string exe = typeof(Program).Assembly.Location;
            string program = Path.GetFileNameWithoutExtension(exe);
            int shortIndex = args.Length > 0 ? Array.IndexOf(ShortNames, args[0]) : -1;
            if (!Programs.Contains(program))
            {
                if (shortIndex < 0) { Console.Error.WriteLine("usage: Player (launcher|view|menu|uninstall) [args] or start it as <program>.exe"); return 2; }
                program = Programs[shortIndex];
            }
            string dir = Path.GetDirectoryName(exe);
            Application.s_DataPath = Path.Combine(dir, program + "_Data");
            Directory.CreateDirectory(Application.dataPath);
            // The four programs are one product: they share persistentDataPath, where the code keeps the user's data.
            Application.productName = "FentaroVirtual";

            // As Unity's player does, the log of the last run is kept as Player-prev.log and this run writes Player.log
            // (one folder per program, since the four share the data folder).
            Application.s_ConsoleLogPath = Path.Combine(Application.persistentDataPath, "Logs", program, "Player.log");
            Directory.CreateDirectory(Path.GetDirectoryName(Application.consoleLogPath));
            if (File.Exists(Application.consoleLogPath)) File.Copy(Application.consoleLogPath, Path.Combine(Path.GetDirectoryName(Application.consoleLogPath), "Player-prev.log"), true);
            Debug.PlayerLog = new StreamWriter(Application.consoleLogPath, false, new UTF8Encoding(false));

            var table = new SceneTable(Path.Combine(dir, "scenes.txt"));
            Engine.SceneBuilder = table.BuildScene;
            Engine.PrefabProvider = table.Prefab;
            string scene = table.FirstScene(program);
            Debug.Log("Player: " + program + ", first scene " + scene);
            if (scene == null || !table.BuildScene(scene)) { Console.Error.WriteLine("no scene for " + program); return 2; }

            var commands = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.In.ReadLine()) != null) commands.Add(line);
                commands.Add(null);
            }) { IsBackground = true }.Start();

            int waitUntil = 0;
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (!Engine.QuitRequested)
            {
                double start = clock.Elapsed.TotalSeconds;
                Engine.Frame();
                if (waitUntil > 0 && Time.frameCount >= waitUntil) { Console.Out.WriteLine("frame " + Time.frameCount); waitUntil = 0; }
                while (waitUntil == 0 && !Engine.QuitRequested && commands.TryTake(out string command))
                {
                    if (command == null)
                    {
                        // The end of input closes the window: the program ends even if it refuses to quit.
                        if (!Engine.Quit()) Console.Out.WriteLine("end of input: the program refused to quit (wantsToQuit) and is closed anyway");
                        Engine.QuitRequested = true;
                        break;
                    }
                    try { waitUntil = Run(command.Trim()); }
                    catch (Exception e) { Console.Out.WriteLine("error: " + e.Message); }
                }
                int fps = Application.targetFrameRate > 0 ? Application.targetFrameRate : 60;
                double rest = 1.0 / fps - (clock.Elapsed.TotalSeconds - start);
                if (rest > 0) Thread.Sleep(TimeSpan.FromSeconds(rest));
            }
            Console.Out.Flush();
            return 0;
        }

        // Runs one command; returns the frame to wait for before the next command (0: none).
        static int Run(string command)
        {
            if (command.Length == 0) return 0;
            string[] w = command.Split(new[] { ' ' }, 2);
            string rest = w.Length > 1 ? w[1].Trim() : "";
            switch (w[0])
            {
                case "tree":
                    foreach (GameObject root in Engine.Roots()) Tree(root, 0);
                    Console.Out.WriteLine("end of tree");
                    return 0;
                case "frames":
                    return Time.frameCount + int.Parse(rest);
                case "quit":
                    if (!Engine.Quit()) Console.Out.WriteLine("the program refused to quit (wantsToQuit)");
                    return 0;
                case "click":
                    Click(Find(rest));
                    break;
                case "type":
                    {
                        int space = rest.IndexOf(' ');
                        string path = space < 0 ? rest : rest.Substring(0, space);
                        string text = space < 0 ? "" : rest.Substring(space + 1);
                        InputField field = Find(path).GetComponent<InputField>() ?? throw new Exception(path + " is no input field");
                        if (!field.interactable) throw new Exception(path + " is not interactable");
                        field.text = text;
                        field.onEndEdit.Invoke(field.text);
                        break;
                    }
                case "toggle":
                    {
                        string[] p = rest.Split(' ');
                        Toggle toggle = Find(p[0]).GetComponent<Toggle>() ?? throw new Exception(p[0] + " is no toggle");
                        if (!toggle.interactable) throw new Exception(p[0] + " is not interactable");
                        toggle.isOn = p[1] == "on";
                        break;
                    }
                case "select":
                    {
                        string[] p = rest.Split(' ');
                        Dropdown dropdown = Find(p[0]).GetComponent<Dropdown>() ?? throw new Exception(p[0] + " is no dropdown");
                        dropdown.value = int.Parse(p[1]);
                        break;
                    }
                case "key":
                    Input.Press(rest.Split('+').Select(k => (KeyCode)Enum.Parse(typeof(KeyCode), k, true)).ToArray());
                    break;
                default:
                    Console.Out.WriteLine("unknown command: " + w[0] + " (tree, click, type, toggle, select, key, frames, quit)");
                    return 0;
            }
            Console.Out.WriteLine("ok " + command);
            return 0;
        }

        static GameObject Find(string path)
        {
            string[] parts = path.Split(new[] { '/' }, 2);
            foreach (GameObject root in Engine.Roots())
            {
                if (root.name != parts[0]) continue;
                Transform t = parts.Length == 1 ? root.transform : root.transform.Find(parts[1]);
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            throw new Exception("no active object " + path);
        }

        // A click goes to the first object from the target up that handles it, as Unity's event system does.
        static void Click(GameObject target)
        {
            var data = new PointerEventData(EventSystem.current);
            for (Transform t = target.transform; t != null; t = t.parent)
            {
                var handlers = Enabled<IPointerClickHandler>(t);
                if (handlers.Length == 0) continue;
                foreach (var h in Enabled<IPointerDownHandler>(t)) h.OnPointerDown(data);
                foreach (var h in Enabled<IPointerUpHandler>(t)) h.OnPointerUp(data);
                foreach (var h in handlers) h.OnPointerClick(data);
                return;
            }
            throw new Exception(target.name + " does not handle clicks");
        }

        // The handlers of an object that receive events: components that are active and enabled.
        static T[] Enabled<T>(Transform t) => t.GetComponents<T>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToArray();

        static void Tree(GameObject go, int depth)
        {
            if (!go.activeSelf) return;
            var line = new StringBuilder(new string(' ', depth * 2)).Append(go.name);
            var parts = go.m_Components.Where(c => !(c is Transform) && !c.m_Destroyed).Select(Describe).ToList();
            if (parts.Count > 0) line.Append(" [").Append(string.Join(", ", parts)).Append(']');
            Console.Out.WriteLine(line);
            foreach (Transform child in go.transform.m_Children.ToArray()) Tree(child.gameObject, depth + 1);
        }

        static string Describe(Component c)
        {
            string name = c.GetType().Name;
            if (c is Behaviour b && !b.enabled) name += " (disabled)";
            switch (c)
            {
                case Text t: return name + " \"" + t.text + "\"";
                case InputField f: return name + " \"" + f.text + "\"" + (f.interactable ? "" : " (not interactable)");
                case Toggle t: return name + (t.isOn ? " on" : " off") + (t.interactable ? "" : " (not interactable)");
                case Slider s: return name + " " + s.value.ToString(CultureInfo.InvariantCulture);
                case Dropdown d: return name + " " + d.value + (d.options.Count > d.value && d.value >= 0 ? " \"" + d.options[d.value].text + "\"" : "");
                case Selectable s: return name + (s.interactable ? "" : " (not interactable)");
                default: return name;
            }
        }
    }
}
