// Stand-in of the Unity editor program, in the project of the current folder: imports the package, loads the assemblies
// beside it, lists the menu items, then reads commands, one a line. While it waits, the editor ticks; after a command,
// once the coroutines are done, it draws the front window.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using Bolt;
using UnityEditor;
using UnityEngine;
using Unity.EditorCoroutines.Editor;

namespace Belrerel {

    public class Program {

        static BlockingCollection<string> input = new BlockingCollection<string>();

        static void Main() {
            string package = Path.Combine(AppContext.BaseDirectory, "Belrerel");
            foreach (string file in Directory.GetFiles(package, "*", SearchOption.AllDirectories)) {
                string target = Path.Combine("Assets", Path.GetRelativePath(AppContext.BaseDirectory, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                if (!File.Exists(target)) { File.Copy(file, target); }
            }
            Directory.CreateDirectory("Assets/Belrerel/CustomUnits");

            foreach (string assembly in Directory.GetFiles(AppContext.BaseDirectory, "*.dll")) { Assembly.LoadFrom(assembly); }
            foreach (Type type in EditorApplication.editorTypes.Where(t => t.IsDefined(typeof(InitializeOnLoadAttribute)))) {
                // Each [InitializeOnLoad] class is initialized once at start-up here, while Unity
                // runs these static constructors again after every script recompilation.
                RuntimeHelpers.RunClassConstructor(type.TypeHandle);
            }
            foreach (string menuItem in EditorApplication.menuItems.Keys) { Console.WriteLine("Menu: " + menuItem); }

            EditorUtility.answer = () => input.TryTake(out string answer, -1) ? answer : null;
            new Thread(() => {
                for (string line; (line = Console.ReadLine()) != null;) { input.Add(line); }
                input.CompleteAdding();
            }) { IsBackground = true }.Start();

            while (!input.IsCompleted) {
                if (!input.TryTake(out string command, 10)) {
                    Tick();
                    continue;
                }
                if (command == "quit") { return; }
                try {
                    Run(command);
                } catch (Exception e) {
                    Debug.LogException(e);
                }
                while (EditorCoroutine.running > 0) {
                    Thread.Sleep(10);
                    Tick();
                }
                Pass(0, null, KeyCode.None, true);
            }
        }

        static void Tick() {
            foreach (EditorWindow window in EditorWindow.windows.ToArray()) { window.Message("Update"); }
            EditorApplication.update?.Invoke();
        }

        static void Run(string command) {
            string[] words = command.Split(' ', 4);
            switch (words[0]) {
                case "menu":
                    if (!EditorApplication.ExecuteMenuItem(command.Substring(5))) { Console.WriteLine("No menu item " + command.Substring(5)); }
                    break;
                case "click":
                    Pass(int.Parse(words[1]), null, KeyCode.None, false);
                    break;
                case "type":
                    Pass(int.Parse(words[1]), command.Split(' ', 3).ElementAtOrDefault(2) ?? "", KeyCode.None, false);
                    break;
                case "key":
                    Pass(0, null, Enum.Parse<KeyCode>(words[1]), false);
                    break;
                case "close":
                    EditorWindow.windows.LastOrDefault()?.Close();
                    break;
                case "select":
                    if (words[1].StartsWith("Assets/")) {
                        Selection.activeObject = AssetDatabase.LoadAssetAtPath(words[1], typeof(UnityEngine.Object));
                        Console.WriteLine("Selected " + Selection.activeObject?.GetType().Name + " " + Selection.activeObject?.name);
                    } else {
                        GameObject selected = GameObject.Find(words[1]);
                        Selection.activeObject = selected;
                        Selection.activeTransform = selected?.transform;
                        Console.WriteLine("Selected " + selected);
                    }
                    break;
                case "add":
                    GameObject added = new GameObject(words[1]);
                    added.AddComponent<FlowMachine>().nest.macro = words.Length > 2 ? Macro(words[2]) : null;
                    added.AddComponent<Variables>();
                    Console.WriteLine("Added " + added);
                    break;
                case "set":
                    GameObject.Find(words[1]).GetComponent<Variables>().declarations[words[2]] = words[3];
                    break;
                case "play":
                    EditorApplication.EnterPlaymode();
                    Console.WriteLine("Entered play mode");
                    break;
                default:
                    Console.WriteLine("Commands: menu, click, type, key, close, select, add, set, play, quit");
                    break;
            }
        }

        static FlowMacro Macro(string name) { // the flow macro asset of that name, made in Assets/Macros/ when there is none
            FlowMacro macro = (FlowMacro)AssetDatabase.LoadAssetAtPath("Assets/Macros/" + name + ".asset", typeof(FlowMacro));
            if (macro == null) { AssetDatabase.CreateAsset(macro = ScriptableObject.CreateInstance<FlowMacro>(), "Assets/Macros/" + name + ".asset"); }
            return macro;
        }

        // one pass of the front window's OnGUI, with the user's press, typing or key; a drawing pass prints its controls
        static void Pass(int pressed, string typed, KeyCode key, bool drawing) {
            EditorWindow front = EditorWindow.windows.LastOrDefault();
            if (front == null) {
                if (drawing) { Console.WriteLine("(no window open)"); }
                return;
            }
            if (drawing) { Console.WriteLine("== " + front.titleContent.text + " (" + front.minSize.x + "x" + front.minSize.y + ") =="); }
            (GUI.pressed, GUI.typed, GUI.drawing, GUI.control, Event.current.keyCode) = (pressed, typed, drawing, 0, key);
            front.Message("OnGUI");
        }
    }
}
