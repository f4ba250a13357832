// Stand-in of the Unity editor API (UnityEditor, UnityEditorInternal, UnityEditor.SceneManagement, UnityEditor.Web)
// and of the Editor Coroutines package: only the members the project calls. Its host is the editor stand-in, stubs/Editor.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEditor;
using UnityEngine;

namespace UnityEditor {

    public class MenuItem : Attribute {
        public string menuItem;
        public MenuItem(string itemName) { menuItem = itemName; }
    }

    public class InitializeOnLoadAttribute : Attribute { }

    public enum PlayModeStateChange { EnteredEditMode, ExitingEditMode, EnteredPlayMode, ExitingPlayMode }

    public class EditorApplication {
        public static Action update;
        public static event Action<PlayModeStateChange> playModeStateChanged;

        [ModuleInitializer]
        internal static void Init() { // Assembly.Load("UnityEditor.dll") finds this assembly, as in Unity
            AppDomain.CurrentDomain.AssemblyResolve += (sender, args) => args.Name.StartsWith("UnityEditor.dll") ? typeof(EditorApplication).Assembly : null;
        }

        // stand-in: the types of the loaded editor assemblies, where the host finds menu items and [InitializeOnLoad] classes
        public static IEnumerable<Type> editorTypes {
            get {
                return AppDomain.CurrentDomain.GetAssemblies()
                    .Where(a => a == typeof(MenuItem).Assembly || a.GetReferencedAssemblies().Any(n => n.Name == "UnityEditor")).SelectMany(a => a.GetTypes());
            }
        }

        // stand-in: the [MenuItem] methods by their paths
        public static Dictionary<string, MethodInfo> menuItems {
            get {
                return editorTypes.SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                    .Where(m => m.IsDefined(typeof(MenuItem))).ToDictionary(m => m.GetCustomAttribute<MenuItem>().menuItem);
            }
        }

        public static bool ExecuteMenuItem(string menuItemPath) {
            if (!menuItems.TryGetValue(menuItemPath, out MethodInfo method)) { return false; }
            method.Invoke(null, null);
            return true;
        }

        /// <summary>
        /// Both events fire at once inside this call and nothing else changes, while Unity only
        /// switches to play mode at the end of the current editor frame.
        /// </summary>
        public static void EnterPlaymode() {
            playModeStateChanged?.Invoke(PlayModeStateChange.ExitingEditMode);
            playModeStateChanged?.Invoke(PlayModeStateChange.EnteredPlayMode);
        }
    }

    public class EditorWindow : ScriptableObject {
        public static List<EditorWindow> windows = new List<EditorWindow>(); // stand-in: the open windows, the front one last
        public bool autoRepaintOnSceneChange;
        public Vector2 minSize, maxSize;
        public GUIContent titleContent;

        public EditorWindow() { titleContent = new GUIContent(GetType().Name); }

        /// <summary>
        /// The utility argument is ignored, and an already open window is returned where it sits in
        /// windows rather than moved to the front, unlike Unity, which shows and focuses the window
        /// GetWindow returns.
        /// </summary>
        public static EditorWindow GetWindow(Type t, bool utility) {
            EditorWindow window = windows.Find(w => w.GetType() == t);
            if (window == null) {
                Console.WriteLine("Opened " + t.Name);
                window = (EditorWindow)CreateInstance(t);
                windows.Add(window);
            }
            return window;
        }

        public void Show() {
            windows.Remove(this);
            windows.Add(this);
        }

        public void Close() {
            if (!windows.Remove(this)) { return; }
            Console.WriteLine("Closed " + GetType().Name);
            Message("OnDestroy");
        }

        public void ShowNotification(GUIContent notification) { Console.WriteLine("Notification: " + notification.text); }
    }

    public class SerializedProperty {
        internal FieldInfo field;
        public string stringValue;
    }

    public class SerializedObject {
        UnityEngine.Object target;
        List<SerializedProperty> properties = new List<SerializedProperty>();

        public SerializedObject(UnityEngine.Object obj) { target = obj; }

        /// <summary>
        /// A path naming no public field still gets a property here, and its null field makes
        /// Update throw, whereas Unity's FindProperty returns null; only string fields work, as
        /// Update casts each value to string.
        /// </summary>
        public SerializedProperty FindProperty(string propertyPath) {
            properties.Add(new SerializedProperty { field = target.GetType().GetField(propertyPath) });
            Update();
            return properties.Last();
        }

        public void Update() {
            foreach (SerializedProperty property in properties) { property.stringValue = (string)property.field.GetValue(target) ?? ""; }
        }

        /// <summary>
        /// Every stored property is written back and true is returned even when nothing was edited,
        /// while Unity returns true only when it applied a change.
        /// </summary>
        public bool ApplyModifiedProperties() {
            foreach (SerializedProperty property in properties) { property.field.SetValue(target, property.stringValue); }
            return true;
        }
    }

    public class Selection {
        public static Transform activeTransform;
        public static UnityEngine.Object activeObject;
    }

    public class EditorStyles {
        public static GUIStyle largeLabel = new GUIStyle(), label = new GUIStyle();
    }

    public class EditorGUI {
        static Stack<bool> changes = new Stack<bool>();

        public static void BeginChangeCheck() {
            changes.Push(GUI.changed);
            GUI.changed = false;
        }

        public static bool EndChangeCheck() {
            bool changed = GUI.changed;
            GUI.changed = changes.Pop() || changed;
            return changed;
        }

        public static void DrawRect(Rect rect, Color color) { }
    }

    public class EditorGUILayout {
        public static bool PropertyField(SerializedProperty property, GUIContent label, params GUILayoutOption[] options) {
            if (GUI.Control("Field: " + label.text + " = " + property.stringValue) && GUI.typed != null) {
                property.stringValue = GUI.typed;
                GUI.changed = true;
            }
            return false;
        }

        public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, params GUILayoutOption[] options) { return scrollPosition; }
        public static void EndScrollView() { }
        public static Rect GetControlRect(params GUILayoutOption[] options) { return new Rect(); }
    }

    public class EditorGUIUtility {
        public static UnityEngine.Object Load(string path) {
            if (!File.Exists(path)) { return null; }
            Texture2D texture = new Texture2D(1, 1) { name = Path.GetFileNameWithoutExtension(path) };
            texture.LoadImage(File.ReadAllBytes(path));
            return texture;
        }
    }

    public class EditorUtility {
        public static Func<string> answer = Console.ReadLine; // stand-in: where the host reads the user's answer to a dialog

        public static bool DisplayDialog(string title, string message, string ok, string cancel) {
            Console.WriteLine("Dialog: " + title + " " + message + " [" + ok + "/" + cancel + "]");
            return string.Equals(answer(), ok, StringComparison.OrdinalIgnoreCase);
        }

        public static void SetDirty(UnityEngine.Object target) { AssetDatabase.dirty.Add(target); }
    }

    public class EditorPrefs { // stand-in: kept while the editor runs
        static Dictionary<string, object> prefs = new Dictionary<string, object>();

        public static bool GetBool(string key, bool defaultValue) { return (bool)prefs.GetValueOrDefault(key, defaultValue); }
        public static void SetBool(string key, bool value) { prefs[key] = value; }
        public static string GetString(string key, string defaultValue) { return (string)prefs.GetValueOrDefault(key, defaultValue); }
        public static void SetString(string key, string value) { prefs[key] = value; }
    }

    public class AssetDatabase { // stand-in: an asset's file holds its type's name, then its serialized fields
        static Dictionary<string, UnityEngine.Object> assets = new Dictionary<string, UnityEngine.Object>();
        internal static HashSet<UnityEngine.Object> dirty = new HashSet<UnityEngine.Object>();

        public static UnityEngine.Object LoadAssetAtPath(string assetPath, Type type) {
            if (!assets.ContainsKey(assetPath) && File.Exists(assetPath)) {
                string[] lines = File.ReadAllLines(assetPath);
                assets[assetPath] = (UnityEngine.Object)JsonUtility.FromJson(lines[1], Type.GetType(lines[0]));
                assets[assetPath].name = Path.GetFileNameWithoutExtension(assetPath);
            }
            return type.IsInstanceOfType(assets.GetValueOrDefault(assetPath)) ? assets[assetPath] : null;
        }

        public static void CreateAsset(UnityEngine.Object asset, string path) {
            asset.name = Path.GetFileNameWithoutExtension(path);
            assets[path] = asset;
            Write(path, asset);
        }

        public static string GetAssetPath(UnityEngine.Object assetObject) { return assets.FirstOrDefault(a => a.Value == assetObject).Key ?? ""; }

        public static void SaveAssets() {
            foreach (KeyValuePair<string, UnityEngine.Object> asset in assets) {
                if (dirty.Remove(asset.Value)) { Write(asset.Key, asset.Value); }
            }
        }

        /// <summary>
        /// Only prints here: an asset once loaded stays cached in assets, so a file rewritten on
        /// disk afterwards is not read again, while Unity's Refresh reimports changed files.
        /// </summary>
        public static void Refresh() { Console.WriteLine("AssetDatabase refreshed"); }

        static void Write(string path, UnityEngine.Object asset) {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, asset.GetType().FullName + ", " + asset.GetType().Assembly.GetName().Name + "\n" + JsonUtility.ToJson(asset));
        }
    }
}

namespace UnityEditorInternal {

    public class ComponentUtility {
        static string copied; // stand-in: the copied component's serialized fields

        public static bool CopyComponent(Component component) {
            copied = JsonUtility.ToJson(component);
            return true;
        }

        public static bool PasteComponentValues(Component component) {
            JsonUtility.FromJsonOverwrite(copied, component);
            return true;
        }
    }
}

namespace UnityEditor.SceneManagement {

    public class EditorSceneManager {
        public static bool SaveOpenScenes() { // stand-in: the open scene's file holds a line for each game object
            Directory.CreateDirectory("Assets/Scenes");
            File.WriteAllText("Assets/Scenes/SampleScene.unity", string.Join("\n", GameObject.scene));
            Console.WriteLine("Saved Assets/Scenes/SampleScene.unity");
            return true;
        }
    }
}

namespace UnityEditor.Web {

    public class WebViewEditorWindowTabs : EditorWindow {
        public static T Create<T>(string title, string sourcesPath, int minWidth, int minHeight, int maxWidth, int maxHeight) where T : EditorWindow {
            Console.WriteLine("WebView: " + title + " " + sourcesPath);
            return (T)CreateInstance(typeof(T));
        }
    }
}

namespace Unity.EditorCoroutines.Editor {

    public class EditorCoroutine {
        public static int running; // stand-in: how many coroutines have not ended, which the host waits for
        IEnumerator routine;

        internal EditorCoroutine(IEnumerator routine) {
            this.routine = routine;
            running++;
            EditorApplication.update += MoveNext;
        }

        /// <summary>
        /// Any yielded value but an unfinished AsyncOperation waits just one tick, so a yielded
        /// IEnumerator is not run as a nested coroutine, as the Editor Coroutines package does.
        /// </summary>
        void MoveNext() { // on each tick of the editor, unless what the coroutine yielded is still under way
            if (routine.Current is AsyncOperation operation && !operation.isDone) { return; }
            bool more = false;
            try {
                more = routine.MoveNext();
            } catch (Exception e) {
                Debug.LogException(e);
            }
            if (!more) {
                EditorApplication.update -= MoveNext;
                running--;
            }
        }
    }

    public static class EditorCoroutineUtility {
        public static EditorCoroutine StartCoroutineOwnerless(IEnumerator routine) { return new EditorCoroutine(routine); }
    }
}
