// Stand-in for the Unity player: picks the program from its exe name (or first argument), builds that program's
// first scene from scenes.txt, runs frames, and reads typed commands on standard input as the user's mouse and keyboard.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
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
            // A program that another one started (Process.Start runs a managed exe through the starter's Mono) starts
            // again through its own copy of Mono beside it (see start), the name other processes see, as Windows shows
            // <Name>.exe; this process ends.
            string own = Path.Combine(dir, program);
            if (File.Exists(own) && Path.GetFileName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName) != program)
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(own, "\"" + exe + "\" " + string.Join(" ", args)) { UseShellExecute = false });
                return 0;
            }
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
                // The mouse of a `mouse` command: its state for this frame (Input clears it after each frame).
                if (s_MouseFrames.Count > 0) s_MouseFrames.Dequeue()();
                Engine.Frame();
                // The keys of a `key` command go up after the frame that saw them down, and the next command waits for
                // one more frame with them up, so that each `key` command is a keystroke of its own.
                if (s_KeyFrames > 0 && --s_KeyFrames == 1) ReleaseKeys();
                if (waitUntil > 0 && Time.frameCount >= waitUntil) { Console.Out.WriteLine("frame " + Time.frameCount); waitUntil = 0; }
                while (waitUntil == 0 && s_KeyFrames == 0 && s_MouseFrames.Count == 0 && !Engine.QuitRequested && commands.TryTake(out string command))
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
        internal static int Run(string command)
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
                    PressKeys(rest.Split('+').Select(k => (KeyCode)Enum.Parse(typeof(KeyCode), k, true)).ToArray());
                    break;
                case "live":
                    {
                        // The host live client's message (its JSON text), sent as the host sends it: WM_COPYDATA to the
                        // program's window, dwData its kind (FucType FentaroLiveAppMsg or PriveniaRoomMsg), the text in
                        // UTF-8 with its trailing NUL.
                        int space = rest.IndexOf(' ');
                        string client = space < 0 ? rest : rest.Substring(0, space);
                        var kind = client == "fentaro" ? CdMsg.FucType.FentaroLiveAppMsg
                            : client == "privenia" ? CdMsg.FucType.PriveniaRoomMsg : throw new Exception("live (fentaro|privenia) JSON");
                        byte[] text = Encoding.UTF8.GetBytes((space < 0 ? "" : rest.Substring(space + 1)) + "\0");
                        var data = new CdMsg.COPYDATASTRUCT { dwData = (IntPtr)kind, cbData = text.Length, lpData = Marshal.AllocHGlobal(text.Length) };
                        Marshal.Copy(text, 0, data.lpData, text.Length);
                        try
                        {
                            if (SendMessage(FindWindow(AppVar.UnityClassName, null), WM_COPYDATA, IntPtr.Zero, ref data) == IntPtr.Zero)
                                throw new Exception("the program's window did not take the message");
                        }
                        finally { Marshal.FreeHGlobal(data.lpData); }
                        break;
                    }
                case "mouse":
                    Mouse(rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
                    break;
                default:
                    Console.Out.WriteLine("unknown command: " + w[0] + " (tree, click, type, toggle, select, key, mouse, live, frames, quit)");
                    return 0;
            }
            Console.Out.WriteLine("ok " + command);
            return 0;
        }

        // The Windows API stand-in's window calls, as the host live client (another program) makes them.
        const uint WM_COPYDATA = 0x004A;
        [DllImport("win32standin")]
        static extern IntPtr FindWindow(string className, string title);
        [DllImport("win32standin")]
        static extern IntPtr SendMessage(IntPtr hWnd, uint msg, IntPtr wParam, ref CdMsg.COPYDATASTRUCT data);

        // The keyboard of the Windows API stand-in (stubs/Win32): a key goes down or up, through the installed
        // low-level keyboard hooks to the key state; 1 when a hook swallowed it.
        [DllImport("win32standin")]
        static extern int standin_keyboard_input(uint vk, bool down);

        // The keys of the last `key` command, held until the frame that sees them has run.
        static readonly System.Collections.Generic.List<KeyCode> s_HeldKeys = new System.Collections.Generic.List<KeyCode>();
        // Frames the last `key` command still takes: 2 while its keys are down, 1 while the frame with them up runs.
        static int s_KeyFrames;

        // As a user's keystroke: each key goes down in order on Windows' side (its hooks and key state), and the keys
        // that no hook swallowed are held and pressed for the next frame on Unity's side (Input and OnGUI's key
        // events); after that frame they go up in reverse order. Mouse buttons are no keyboard keys.
        static void PressKeys(KeyCode[] keys)
        {
            ReleaseKeys();
            var pressed = new System.Collections.Generic.List<KeyCode>();
            foreach (KeyCode k in keys)
            {
                uint vk = VirtualKey(k);
                if (vk != 0 && standin_keyboard_input(vk, true) != 0) continue;
                if (vk != 0) s_HeldKeys.Add(k);
                pressed.Add(k);
            }
            Input.Press(pressed.ToArray());
            s_KeyFrames = 2;
        }

        internal static void ReleaseKeys()
        {
            for (int i = s_HeldKeys.Count - 1; i >= 0; i--) standin_keyboard_input(VirtualKey(s_HeldKeys[i]), false);
            s_HeldKeys.Clear();
        }

        // The mouse's state for each of the next frames.
        internal static readonly System.Collections.Generic.Queue<Action> s_MouseFrames = new System.Collections.Generic.Queue<Action>();

        // As a user moves the mouse: `press BUTTON X Y` (down for one frame at X Y), `drag BUTTON X1 Y1 X2 Y2 [FRAMES]`
        // (down at X1 Y1, held while it moves to X2 Y2 over FRAMES frames, 10 unless given), `wheel DELTA` (the wheel
        // turned for one frame; DELTA > 0 away from the user). Buttons: 0 left, 1 right, 2 middle; X Y in pixels from
        // the window's bottom left corner, as Input.mousePosition.
        static void Mouse(string[] p)
        {
            float F(int i) => float.Parse(p[i], CultureInfo.InvariantCulture);
            switch (p.Length > 0 ? p[0] : "")
            {
                case "press":
                    {
                        int button = int.Parse(p[1]);
                        var at = new Vector3(F(2), F(3));
                        s_MouseFrames.Enqueue(() => { Input.mousePosition = at; Input.PressMouse(button); });
                        break;
                    }
                case "drag":
                    {
                        int button = int.Parse(p[1]);
                        var from = new Vector3(F(2), F(3));
                        var to = new Vector3(F(4), F(5));
                        int frames = p.Length > 6 ? int.Parse(p[6]) : 10;
                        for (int i = 0; i <= frames; i++)
                        {
                            Vector3 at = Vector3.Lerp(from, to, (float)i / frames);
                            bool down = i == 0;
                            s_MouseFrames.Enqueue(() => { Input.mousePosition = at; Input.PressMouse(button, down); });
                        }
                        break;
                    }
                case "wheel":
                    {
                        var delta = new Vector2(0, F(1));
                        s_MouseFrames.Enqueue(() => Input.mouseScrollDelta = delta);
                        break;
                    }
                default:
                    throw new Exception("mouse press BUTTON X Y | drag BUTTON X1 Y1 X2 Y2 [FRAMES] | wheel DELTA");
            }
        }

        // Windows' virtual-key code of a Unity key (0 for none, and for the mouse buttons).
        static uint VirtualKey(KeyCode k)
        {
            int c = (int)k;
            switch (k)
            {
                case KeyCode.Backspace: return 0x08;
                case KeyCode.Tab: return 0x09;
                case KeyCode.Return: return 0x0D;
                case KeyCode.Escape: return 0x1B;
                case KeyCode.Space: return 0x20;
                case KeyCode.Delete: return 0x2E;
                case KeyCode.LeftArrow: return 0x25;
                case KeyCode.UpArrow: return 0x26;
                case KeyCode.RightArrow: return 0x27;
                case KeyCode.DownArrow: return 0x28;
                case KeyCode.LeftShift: return 0xA0;
                case KeyCode.RightShift: return 0xA1;
                case KeyCode.LeftControl: return 0xA2;
                case KeyCode.RightControl: return 0xA3;
                case KeyCode.LeftAlt: return 0xA4;
                case KeyCode.RightAlt: return 0xA5;
            }
            if (k >= KeyCode.Alpha0 && k <= KeyCode.Alpha9) return (uint)(0x30 + c - (int)KeyCode.Alpha0);
            if (k >= KeyCode.A && k <= KeyCode.Z) return (uint)(0x41 + c - (int)KeyCode.A);
            if (k >= KeyCode.Keypad0 && k <= KeyCode.Keypad9) return (uint)(0x60 + c - (int)KeyCode.Keypad0);
            if (k >= KeyCode.F1 && k <= KeyCode.F12) return (uint)(0x70 + c - (int)KeyCode.F1);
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
                case SkinnedMeshRenderer r:   // its blend shapes that are not at 0: name=weight
                    return name + string.Concat(Enumerable.Range(0, r.sharedMesh?.blendShapeCount ?? 0).Where(i => r.GetBlendShapeWeight(i) != 0)
                        .Select(i => " " + r.sharedMesh.GetBlendShapeName(i) + "=" + r.GetBlendShapeWeight(i).ToString("G4", CultureInfo.InvariantCulture)));
                default: return name;
            }
        }
    }
}
