// Stand-in of the Unity engine API (UnityEngine, UnityEngine.Networking): only the members the project calls.
// Controls draw as numbered lines of text; requests go through HttpClient, which follows HTTP_PROXY.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;

namespace UnityEngine {

    public class Object {
        public string name { get; set; }
    }

    public class ScriptableObject : Object {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

        /// <summary>
        /// OnEnable runs at once but Awake is never called, while Unity's CreateInstance calls
        /// Awake before OnEnable.
        /// </summary>
        public static ScriptableObject CreateInstance(Type type) {
            ScriptableObject created = (ScriptableObject)Activator.CreateInstance(type);
            created.Message("OnEnable");
            return created;
        }

        // stand-in: the host's call of a message such as OnEnable, OnGUI or Update; what it throws goes to the console
        public void Message(string method) {
            try {
                GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
            } catch (TargetInvocationException e) {
                Debug.LogException(e.InnerException);
            }
        }
    }

    public class Debug {
        public static void LogException(Exception exception) { Console.WriteLine("Exception: " + exception.GetType().Name + ": " + exception.Message); }
    }

    public class JsonUtility {
        static JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true, DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull };

        /// <summary>
        /// Public properties such as name are written too, since System.Text.Json serializes them,
        /// whereas Unity's JsonUtility writes only serialized fields.
        /// </summary>
        public static string ToJson(object obj) { return JsonSerializer.Serialize(obj, obj.GetType(), options); }
        public static object FromJson(string json, Type type) { return JsonSerializer.Deserialize(json, type, options); }

        /// <summary>
        /// Every public field takes the value of a freshly read object, so a field absent from the
        /// JSON falls back to what a new instance holds, whereas Unity's FromJsonOverwrite leaves
        /// absent fields as they were; properties and non-public fields are not copied.
        /// </summary>
        public static void FromJsonOverwrite(string json, object objectToOverwrite) {
            object read = FromJson(json, objectToOverwrite.GetType());
            foreach (FieldInfo field in objectToOverwrite.GetType().GetFields()) { field.SetValue(objectToOverwrite, field.GetValue(read)); }
        }
    }

    public class GameObject : Object {
        public static List<GameObject> scene = new List<GameObject>(); // stand-in: the open scene's game objects
        public List<Component> components = new List<Component>();
        public Transform transform;

        public GameObject(string name) {
            this.name = name;
            transform = AddComponent<Transform>();
            scene.Add(this);
        }

        public T AddComponent<T>() where T : Component, new() {
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
        public static GameObject Find(string name) { return scene.Find(g => g.name == name); }
        public override string ToString() { return name + string.Concat(components.Select(c => " " + c.GetType().Name + JsonUtility.ToJson(c))); }
    }

    public class Component : Object {
        [JsonIgnore]
        public GameObject gameObject { get; internal set; }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
    }

    public class Transform : Component { }
    public class MonoBehaviour : Component { }

    public class Resources {
        /// <summary>
        /// Only components of game objects in the scene list are found, while Unity's
        /// FindObjectsOfTypeAll returns every loaded object of the type, assets and editor windows
        /// included.
        /// </summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object { return GameObject.scene.SelectMany(g => g.components).OfType<T>().ToArray(); }
    }

    public struct Vector2 {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Rect {
        public float x, y, width, height;
    }

    public struct Color {
        public static Color white, black;
    }

    public class GUIContent {
        public string text;
        public GUIContent(string text) { this.text = text; }
    }

    public class GUIStyleState {
        public Color textColor;
    }

    public class GUIStyle {
        public GUIStyleState normal = new GUIStyleState();
        public int fontSize;
        public bool wordWrap, richText;
        public GUIStyle() { }
        /// <summary>
        /// Nothing is copied from other here, while Unity's copy constructor builds a style
        /// identical to the given one.
        /// </summary>
        public GUIStyle(GUIStyle other) { }
        public static implicit operator GUIStyle(string str) { return new GUIStyle(); }
    }

    public enum TextureFormat { Alpha8 }

    public class Texture : Object {
        public int width, height;
        public override string ToString() { return "image" + (name == null ? "" : " " + name); }
    }

    public class Texture2D : Texture {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { }

        /// <summary>
        /// Pixels are never decoded and JPEG data makes it return false, while Unity decodes both
        /// PNG and JPEG.
        /// </summary>
        public bool LoadImage(byte[] data) { // reads the size from a PNG's header
            if (data.Length < 24 || Encoding.ASCII.GetString(data, 1, 3) != "PNG") { return false; }
            width = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(16));
            height = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(20));
            return true;
        }
    }

    public enum KeyCode { None, Return }

    public class Event {
        public static Event current = new Event();
        public KeyCode keyCode;
    }

    public class GUI {
        public static bool changed;
        // stand-in: in a pass of OnGUI, the control the user presses (0: none), the text typed into it,
        // the number of the last control, and whether the pass draws
        public static int pressed, control;
        public static string typed;
        public static bool drawing;

        public static void FocusControl(string name) { }

        // stand-in: numbers a control, prints it when the pass draws, and says whether the user pressed it
        public static bool Control(string line) {
            control++;
            if (drawing) { Console.WriteLine("[" + control + "] " + line.Replace('\n', ' ')); }
            return control == pressed;
        }
    }

    public class GUILayoutOption { }

    public class GUILayout {
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        public static void FlexibleSpace() { }
        public static void Space(float pixels) { }
        public static GUILayoutOption Width(float width) { return null; }
        public static GUILayoutOption Height(float height) { return null; }
        public static void Label(string text, params GUILayoutOption[] options) { GUI.Control("Label: " + text); }
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { GUI.Control("Label: " + text); }
        public static void Box(Texture image, params GUILayoutOption[] options) { GUI.Control("Box: " + image); }
        public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Control("Button: " + text); }
        public static bool Button(Texture image, params GUILayoutOption[] options) { return GUI.Control("Button: " + image); }

        public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options) {
            if (GUI.Control("Toggle: " + text + (value ? " [on]" : " [off]"))) {
                value = !value;
                GUI.changed = true;
            }
            return value;
        }

        public static int Toolbar(int selected, string[] texts) {
            int chosen = selected;
            for (int i = 0; i < texts.Length; i++) {
                if (GUI.Control("Tab: " + texts[i] + (i == selected ? " (selected)" : ""))) {
                    chosen = i;
                    GUI.changed = true;
                }
            }
            return chosen;
        }
    }

    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

    public class Application {
        public static string dataPath { get { return Path.GetFullPath("Assets"); } }

        public static NetworkReachability internetReachability { // reachable while a network interface but loopback is up
            get {
                bool up = NetworkInterface.GetAllNetworkInterfaces().Any(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback && n.OperationalStatus == OperationalStatus.Up);
                return up ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
            }
        }

        public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }
    }

    public class AsyncOperation {
        internal Task<byte[]> answer;
        public bool isDone { get { return answer.IsCompleted; } }
    }

    public class WWW : AsyncOperation {
        internal static HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };

        public WWW(string url) { answer = Fetch(client.GetAsync(url), this); }

        internal static async Task<byte[]> Fetch(Task<HttpResponseMessage> request, WWW www = null) {
            try {
                HttpResponseMessage response = await request;
                if (!response.IsSuccessStatusCode) { www?.error = (int)response.StatusCode + " " + response.ReasonPhrase; }
                return await response.Content.ReadAsByteArrayAsync();
            } catch (Exception e) {
                Debug.LogException(e);
                www?.error = e.Message;
                return new byte[0];
            }
        }

        public string error { get; private set; } // null when the request succeeded

        public byte[] bytes { get { return answer.Result; } }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }

        public Texture2D texture {
            get {
                Texture2D texture = new Texture2D(8, 8);
                texture.LoadImage(bytes);
                return texture;
            }
        }

        public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
    }

    public class WWWForm {
        internal Dictionary<string, string> fields = new Dictionary<string, string>();
        public void AddField(string fieldName, string value) { fields[fieldName] = value; }
    }
}

namespace UnityEngine.Networking {

    public class UnityWebRequest {
        string url;
        WWWForm form;
        public bool chunkedTransfer;

        public static UnityWebRequest Post(string uri, WWWForm formData) { return new UnityWebRequest { url = uri, form = formData }; }

        public UnityWebRequestAsyncOperation SendWebRequest() {
            return new UnityWebRequestAsyncOperation { answer = WWW.Fetch(WWW.client.PostAsync(url, new FormUrlEncodedContent(form.fields))) };
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }
}
