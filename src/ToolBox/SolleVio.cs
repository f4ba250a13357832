/*
 * An editor window with three tabs: Community, Store and Info. It fetches remote data through
 * editor coroutines, keeps a stored email in a ScriptableObject asset, installs purchased DLLs
 * under Assets, and copies Bolt Variables between flow machines. OnEnable must run before OnGUI,
 * because it builds the tab lists, binds the SerializedObject and its properties, and starts the
 * online coroutines. An Import passes through SetDownloadsAvailable, GetDownloadsAvailable,
 * DownloadFile and DownloadDescriptor, in that order, each starting the next one when it finishes.
 * OnDestroy then saves the asset and, if an import happened, rebuilds Bolt unit options. Results
 * arrive asynchronously in shared fields that the drawing code reads on later GUI passes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEditor;
using UnityEditorInternal;
using UnityEngine;
using Bolt;
using UnityEngine.Networking;
using Unity.EditorCoroutines.Editor;

namespace Belrerel {

    [System.Serializable]

    public class SolleVio : EditorWindow {

        /// <summary>
        /// Menu entry for the window. GetWindow with true opens a floating utility window, and
        /// setting minSize equal to maxSize fixes it at 600 by 600.
        /// </summary>
        [MenuItem("Belrerel/SolleVio")]
        static void Init() {
            // The static instance is assigned only here, so it stays null when Unity opens the
            // window by any other route.
            instance = (SolleVio)EditorWindow.GetWindow(typeof(SolleVio), true);
            instance.autoRepaintOnSceneChange = true;
            instance.minSize = new Vector2(600, 600);
            instance.maxSize = new Vector2(600, 600);
            instance.titleContent = new GUIContent("Belrerel's ToolBox");
            instance.Show();
        }

        private bool imported = false;
        public bool pressed = false;
        /// <summary>
        /// Compared with the server's reported version in GetToolboxVersion. Any difference, not
        /// only a newer one, opens the updater.
        /// </summary>
        static string ToolboxVersion = "1.0.1"; // Toolbox Updater Version
        /// <summary>
        /// Filled by GetMacrosVersion with the server file name minus its extension. DownloadFile
        /// adds ".dll" back to build its URL, so it stays empty until that coroutine finishes.
        /// </summary>
        private string _version = string.Empty;
        private string _response = string.Empty;
        private string _response2 = string.Empty;
        /// <summary>
        /// Server text from GetDownloadsAvailable. Empty or "0" replies are stored as "0". It stays
        /// null until the first reply, so the Store label shows nothing after its colon.
        /// </summary>
        private string _downloadsAvailable;
        public string UrlText = "http://downloads.example/Unity/test.txt";
        /// <summary>
        /// Page opened in the internal web view by the donate buttons.
        /// </summary>
        static string Url = "https://www.paypal.com/cgi-bin/webscr?cmd=_s-xclick&hosted_button_id=YOUR_DONATE_BUTTON_ID&source=url";
        static string UrlImage = "http://downloads.example/Unity/test.png";
        public string UrlCheck = "http://downloads.example/Unity/check.php";
        private string urlDBCheck = "http://downloads.example/Unity/BoltDBCheck.php";
        public static SolleVio instance;
        public Category category;
        public string itemName = "";

        [System.Serializable]
        public class TheValues : ScriptableObject {
            public string myString;
            public string myString2;
            public string myString3;
        }

        private void Populate(SolleVio ct) {
        }

        /// <summary>
        /// Sends a single GET and ignores the reply.
        /// </summary>
        IEnumerator SendCounter() {
            WWW counterURLWWW = new WWW("http://downloads.example/Unity/Counter.php");
            yield return counterURLWWW;
        }

        /// <summary>
        /// Queries the count for the escaped email and stores it in _downloadsAvailable. When imp
        /// is true it then starts DownloadFile, so the download starts only after the count request
        /// has completed.
        /// </summary>
        IEnumerator GetDownloadsAvailable(string itemName, bool imp) {
            string theUrl = "http://downloads.example/Unity/CheckCloudSpaceAvailable.php?email=" + WWW.EscapeURL(_myString3.stringValue);
            WWW www = new WWW(theUrl);
            yield return www;
            // Extra wait in case the yield above returned early. Once isDone is true the loop ends
            // at once.
            while (!www.isDone) { yield return null; }
            // For example, a reply of "" or "0" stores "0", and a reply of "3" stores "3".
            if (www.text == "0" || string.IsNullOrEmpty(www.text)) { _downloadsAvailable = "0"; } else { _downloadsAvailable = www.text; }
            if (imp) //if importing
            {
                EditorCoroutineUtility.StartCoroutineOwnerless(DownloadFile(itemName));
            }
        }

        /// <summary>
        /// Reports itemName for the email, then chains GetDownloadsAvailable so the shown count is
        /// fetched again after the server has handled this call.
        /// </summary>
        IEnumerator SetDownloadsAvailable(string itemName, bool imp) {
            string theUrl = "http://downloads.example/Unity/SetDownloadsAvailable.php?email=" + WWW.EscapeURL(_myString3.stringValue) + "&itemName=" + itemName;
            WWW www = new WWW(theUrl);
            yield return www;
            while (!www.isDone) { yield return null; }
            EditorCoroutineUtility.StartCoroutineOwnerless(GetDownloadsAvailable(itemName, imp));
        }

        /// <summary>
        /// Item codes owned by the email. It is null until GetItems finishes. The Store tab checks
        /// it for "cj1" to choose between the Import and Buy buttons.
        /// </summary>
        ArrayList allItems;

        /// <summary>
        /// Rebuilds allItems from the server for the current email. With no email it becomes an
        /// empty list, so the Buy button shows.
        /// </summary>
        IEnumerator GetItems() {
            if (_myString3.stringValue != "") {
                //check allowed downloads for this email
                string theUrl = "http://downloads.example/Unity/CheckDBItems.php?email=" + WWW.EscapeURL(_myString3.stringValue);
                WWW www = new WWW(theUrl);
                yield return www;
                // Splits on commas and drops empty pieces, so a reply of "cj1,x2," gives the two
                // entries "cj1" and "x2".
                allItems = new ArrayList(www.text.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries));
            } else { allItems = new ArrayList(); }
        }

        /// <summary>
        /// Posts the email as form field dbCheck and ignores the reply. Update starts this after
        /// every 301 ticks.
        /// </summary>
        private IEnumerator CheckDB()
        {
            WWWForm theForm = new WWWForm();
            theForm.AddField("dbCheck", _myString3.stringValue);
            UnityWebRequest webRequestDB = UnityWebRequest.Post(urlDBCheck, theForm);
            // Turning off chunked transfer sends the form body in a single piece with a known
            // length.
            webRequestDB.chunkedTransfer = false;
            yield return webRequestDB.SendWebRequest();
        }

        /// <summary>
        /// Only "cj1" maps to a local file name. The URL is built from _version, so
        /// GetMacrosVersion must have completed first. On a download error it stops before writing
        /// anything and before the descriptor step.
        /// </summary>
        IEnumerator DownloadFile(string item) {
            string theItem = "";
            if (item == "cj1") { theItem = "BelrerelJson.dll"; }
            string assetURL = "http://downloads.example/Unity/CJUpdate/" + _version + ".dll";
            WWW assetURLWWW = new WWW(assetURL);
            yield return assetURLWWW;
            if (!string.IsNullOrEmpty(assetURLWWW.error)) { yield break; }

            // File.WriteAllBytes needs the CustomUnits folder to exist already, and throws
            // otherwise.
            string writePath = Application.dataPath + "/Belrerel/CustomUnits/" + theItem;

            while (!assetURLWWW.isDone) { yield return null; }
            ShowNotification(new GUIContent("Installing BelrerelJson"));
            var bytes = assetURLWWW.bytes;
            File.WriteAllBytes(writePath, bytes);

            // The descriptor is fetched only after the main DLL has been written, which keeps the
            // two installs in order.
            EditorCoroutineUtility.StartCoroutineOwnerless(DownloadDescriptor(item));
        }

        /// <summary>
        /// For "cj1" it fetches the editor descriptor DLL, and writes it only if there was no
        /// error. AssetDatabase.Refresh runs in every case, which also makes Unity import the DLL
        /// written by DownloadFile.
        /// </summary>
        IEnumerator DownloadDescriptor(string item) {

            if (item == "cj1") {
                string theDescriptorUrl = "http://downloads.example/Unity/Descriptors/BelrerelJsonDescriptor.dll";
                string writePath2 = Application.dataPath + "/Belrerel/Editor/BelrerelJsonDescriptor.dll";

                WWW assetURLDescriptor = new WWW(theDescriptorUrl);
                yield return assetURLDescriptor;

                while (!assetURLDescriptor.isDone) { yield return null; }

                var bytes = assetURLDescriptor.bytes;
                if (string.IsNullOrEmpty(assetURLDescriptor.error)) { File.WriteAllBytes(writePath2, bytes); }
            }
            AssetDatabase.Refresh();
        }
        /// <summary>
        /// Fetches a named update file and replaces the local DLL for the item, then refreshes the
        /// asset database.
        /// </summary>
        IEnumerator DownloadUpdate(string item, string theItemName) {
            string theItem = "";
            if (item == "cj1") { theItem = "BelrerelJson.dll"; }
            string assetURL = "http://downloads.example/Unity/CJUpdate/" + theItemName;
            WWW assetURLWWW = new WWW(assetURL);
            yield return assetURLWWW;
            if (!string.IsNullOrEmpty(assetURLWWW.error)) { yield break; }

            // The existing copy is removed first, so the new bytes replace it.
            if (File.Exists(Application.dataPath + "/Belrerel/CustomUnits/" + theItem)) {
                File.Delete(Application.dataPath + "/Belrerel/CustomUnits/" + theItem);
            }
            string writePath = Application.dataPath + "/Belrerel/CustomUnits/" + theItem;

            while (!assetURLWWW.isDone) { yield return null; }
            ShowNotification(new GUIContent("Updating..."));
            var bytes = assetURLWWW.bytes;
            File.WriteAllBytes(writePath, bytes);
            AssetDatabase.Refresh();
        }
        /// <summary>
        /// Asks the server for the current file name for the item and keeps only the stem. A reply
        /// of "path/v2.dll", for example, gives "v2". For any item other than "cj1" the URL stays
        /// empty.
        /// </summary>
        IEnumerator GetMacrosVersion(string item) {
            string theUrl = "";
            if (item == "cj1") {
                theUrl = "http://downloads.example/Unity/CJUpdate/getversion.php";
            }
            WWW www = new WWW(theUrl);
            yield return www;
            _version = System.IO.Path.GetFileNameWithoutExtension(www.text);

        }

        /// <summary>
        /// When the request succeeds and the server stem is non-empty and differs from
        /// ToolboxVersion, it opens ToolBoxUpdater as a 1 by 1 window and closes this window.
        /// </summary>
        IEnumerator GetToolboxVersion() {
            string theUrl = "http://downloads.example/Unity/ToolboxUpdate/getversion.php";

            WWW www = new WWW(theUrl);
            yield return www;
            string newToolboxVersion = System.IO.Path.GetFileNameWithoutExtension(www.text);
            if (string.IsNullOrEmpty(www.error) && newToolboxVersion != "" && ToolboxVersion != newToolboxVersion)
            //Update local Toolbox
            {
                EditorWindow getWindow = EditorWindow.GetWindow(typeof(ToolBoxUpdater), true);
                getWindow.autoRepaintOnSceneChange = true;
                getWindow.minSize = new Vector2(1, 1);
                getWindow.maxSize = new Vector2(1, 1);
                getWindow.Show();
                Close();
            }
        }
        /// <summary>
        /// Compares the server stem with the version reported by CommunitySuperUnits. When they
        /// differ, it downloads the file named by the full reply text and replaces
        /// Editor/CommunitySuperUnits.dll. No refresh is run here.
        /// </summary>
        IEnumerator DownloadCSUUpdate() {
            string theItem = "CommunitySuperUnits.dll";
            string theUrl = "http://downloads.example/Unity/CSUUpdate/getversion.php";

            WWW getFileName = new WWW(theUrl);
            yield return getFileName;
            string newCSUVersion = System.IO.Path.GetFileNameWithoutExtension(getFileName.text);

            if (string.IsNullOrEmpty(getFileName.error) && newCSUVersion != "" && CommunitySuperUnits.GetBelrerelJsonVersion() != newCSUVersion) {
                string assetURL = "http://downloads.example/Unity/CSUUpdate/" + getFileName.text;

                WWW assetURLWWW = new WWW(assetURL);
                yield return assetURLWWW;
                if (!string.IsNullOrEmpty(assetURLWWW.error)) { yield break; }

                if (File.Exists(Application.dataPath + "/Belrerel/Editor/" + theItem)) {
                    File.Delete(Application.dataPath + "/Belrerel/Editor/" + theItem);
                }
                string writePath = Application.dataPath + "/Belrerel/Editor/" + theItem;

                while (!assetURLWWW.isDone) { yield return null; }

                ShowNotification(new GUIContent("Updating Community Super Units..."));
                var bytes = assetURLWWW.bytes;
                File.WriteAllBytes(writePath, bytes);
            }
        }

        /// <summary>
        /// Resolves an assembly by simple name, the text before the first comma. If the requested
        /// name matches an assembly referenced by the executing assembly, it loads
        /// CustomUnits/&lt;name&gt;.dll. For example "BelrerelJson, Version=..." maps to
        /// CustomUnits/BelrerelJson.dll.
        /// </summary>
        Assembly MyResolveEventHandler(object sender, ResolveEventArgs args) {
            string path = "";
            foreach (AssemblyName assemblyName in System.Reflection.Assembly.GetExecutingAssembly().GetReferencedAssemblies()) {
                if (assemblyName.FullName.Substring(0, assemblyName.FullName.IndexOf(",")) == args.Name.Substring(0, args.Name.IndexOf(","))) {
                    path = Application.dataPath + "/Belrerel/CustomUnits/" + args.Name.Substring(0, args.Name.IndexOf(",")) + ".dll";
                    // Stops at the first match, so path holds that assembly's file.
                    break; // right assembly is found, don't need to do further search
                }
            }
            return System.Reflection.Assembly.LoadFrom(path);
        }
        void OnEnable() {

            //Load BelrerelJson.dll if exists
            if (File.Exists(Application.dataPath + "/Belrerel/CustomUnits/BelrerelJson.dll")) {
                // Loads the installed DLL and creates an instance of the first type GetTypes
                // returns, using its parameterless constructor. The instance is not kept.
                Type[] dllTypes = Assembly.LoadFile(Application.dataPath + "/Belrerel/CustomUnits/BelrerelJson.dll").GetTypes();
                Activator.CreateInstance(dllTypes[0]);
            }

            // DrawTabs indexes into both lists, so they have to exist before the first OnGUI.
            if (_categories == null) {
                InitCategories();
            }

            // A snapshot of reachability taken once here. Update checks it again later.
            if (Application.internetReachability == NetworkReachability.NotReachable) { isOnline = false; } else { isOnline = true; }
            if (isOnline) {
                // These coroutines run side by side with no order between them. They fill
                // _downloadsAvailable, allItems, _version and imageURLWWW at different times.
                EditorCoroutineUtility.StartCoroutineOwnerless(LoadImage());
                EditorCoroutineUtility.StartCoroutineOwnerless(SendCounter());
                EditorCoroutineUtility.StartCoroutineOwnerless(GetItems());
                EditorCoroutineUtility.StartCoroutineOwnerless(GetToolboxVersion());

                EditorCoroutineUtility.StartCoroutineOwnerless(GetMacrosVersion("cj1"));

                EditorCoroutineUtility.StartCoroutineOwnerless(DownloadCSUUpdate());
                EditorCoroutineUtility.StartCoroutineOwnerless(GetDownloadsAvailable("cj1", false));

            }
            // Loads the saved asset, or creates an unsaved instance. A new instance is written to
            // disk only in OnDestroy.
            if (AssetDatabase.LoadAssetAtPath("Assets/Belrerel/Editor/SolleVio.asset", typeof(TheValues)) == null) {
                theValues = ScriptableObject.CreateInstance<TheValues>();
            } else {
                theValues = (TheValues)AssetDatabase.LoadAssetAtPath("Assets/Belrerel/Editor/SolleVio.asset", typeof(TheValues));

            }

            // Properties are found by field-name strings, so renaming a field of TheValues makes
            // FindProperty return null for it.
            soTarget = new SerializedObject(theValues);
            _myString = soTarget.FindProperty("myString");
            _myString2 = soTarget.FindProperty("myString2");
            _myString3 = soTarget.FindProperty("myString3");

            string imagePath3 = Application.dataPath + "/Belrerel/Editor/Resources/Images/paypaldonate.png";
            string imagePath4 = Application.dataPath + "/Belrerel/Editor/Resources/Images/BelrerelJson.png";

            // Both images must exist on disk, because ReadAllBytes throws for a missing file.
            var fileData = File.ReadAllBytes(imagePath3);
            donateImage = new Texture2D(1, 1);

            var fileData2 = File.ReadAllBytes(imagePath4);
            // The size and format given here are replaced when LoadImage decodes the PNG below.
            belrerelJsonImage = new Texture2D(300, 300, TextureFormat.Alpha8, false);

            donateImage.LoadImage(fileData); //..this will auto-resize the texture dimensions.
            belrerelJsonImage.LoadImage(fileData2); //..this will auto-resize the texture dimensions.

        }
        /// <summary>
        /// Static, so it is shared by every instance of the window. It is null until LoadImage
        /// starts. DrawMainContent reads isDone and texture from it.
        /// </summary>
        static WWW imageURLWWW;

        Texture2D donateImage;
        Texture2D belrerelJsonImage;
        SolleVio myTarget;
        SerializedObject soTarget;
        TheValues theValues;
        SerializedProperty _myString;
        SerializedProperty _myString2;
        SerializedProperty _myString3;

        [System.Serializable]
        public class TabSave {
            public static bool myString {
                get { return EditorPrefs.GetBool("myString", false); }
                set { EditorPrefs.SetBool("myString", value); }
            }

            public static string myString2 {
                get { return EditorPrefs.GetString("myString2", "Store"); }
                set { EditorPrefs.SetString("myString2", value); }
            }

            public static string myString3 {
                get { return EditorPrefs.GetString("myString3", "Community"); }
                set { EditorPrefs.SetString("myString3", value); }
            }
        }

        /// <summary>
        /// The declaration order sets the toolbar order. DrawTabs casts between index and value, so
        /// the values must stay contiguous from 0.
        /// </summary>
        public enum Category {
            Community,
            Store,
            Info
        }

        private void InitCategories() {
            _categories = GetListFromEnum<Category>();
            _categoryLabels = new List<string>();
            foreach (Category category in _categories) {
                _categoryLabels.Add(category.ToString());
            }
        }

        /// <summary>
        /// Copies Enum.GetValues into a list, ordered by each constant's underlying value.
        /// </summary>
        public static List<T> GetListFromEnum<T>() {
            List<T> list = new List<T>();

            foreach (T value in Enum.GetValues(typeof(T))) {
                list.Add(value);
            }

            return list;
        }

        List<Category> _categories;
        List<string> _categoryLabels;
        Category _categorySelected;

        SolleVio target;

        void OnGUI() {

            // Pressing Return with an email entered refreshes the owned items and the count.
            if (Event.current.keyCode == KeyCode.Return && _myString3.stringValue != "") {
                EditorCoroutineUtility.StartCoroutineOwnerless(GetItems());
                EditorCoroutineUtility.StartCoroutineOwnerless(GetDownloadsAvailable("cj1", false));
            }

            // Pulls the asset values into soTarget before drawing. ApplyModifiedProperties writes
            // edits back only when the change check reports one.
            soTarget.Update();
            EditorGUI.BeginChangeCheck();

            DrawTabs();

            if (EditorGUI.EndChangeCheck()) {
                soTarget.ApplyModifiedProperties();
                // Clearing focus after a tab switch stops a text field on the previous tab from
                // keeping the keyboard.
                GUI.FocusControl(null);
            }

            EditorGUI.BeginChangeCheck();

            DrawCommunityContent();
            // The Store tab draws nothing while offline. Info is drawn outside the change check
            // because it edits no properties.
            if (isOnline) { DrawStoreContent(); }

            if (EditorGUI.EndChangeCheck()) {
                soTarget.ApplyModifiedProperties();
            }

            DrawInfoContent();
        }

        private void DrawTabs() {
            int selectedIndex = (int)_categorySelected;
            // The toolbar returns the clicked index, which is mapped back to a Category value.
            selectedIndex = GUILayout.Toolbar(selectedIndex, _categoryLabels.ToArray());
            _categorySelected = _categories[selectedIndex];
        }
        /// <summary>
        /// Tick counter for CheckDB. It resets to 0 after reaching 300.
        /// </summary>
        private float interval = 0;
        bool isOnline = false; float nextTime = 0;
        /// <summary>
        /// Counts up to 300 and then stops, so after that point reachability is checked again on
        /// every Update.
        /// </summary>
        int interval2 = 0;

        /// <summary>
        /// Community-tab layout that shows the server response, the remote image once loaded, and a
        /// donate button.
        /// </summary>
        private void DrawMainContent() {
            //MAIN

            if (_categorySelected == Category.Community) {
                GUILayout.BeginHorizontal();
                GUILayout.FlexibleSpace();
                GUIStyle lStyle = EditorStyles.largeLabel; lStyle.normal.textColor = Color.white; lStyle.fontSize = 20;
                GUILayout.Label("Main Page Coming Soon", lStyle);
                GUILayout.FlexibleSpace();
                GUILayout.EndHorizontal();
                GUILayout.Space(20);

                //RESPONSE
                GUILayout.BeginHorizontal();
                GUILayout.FlexibleSpace();
                if (!string.IsNullOrEmpty(_response)) {

                    GUILayout.Label(_response);
                }
                GUILayout.FlexibleSpace();
                GUILayout.EndHorizontal();

                //IMAGE
                if (imageURLWWW.isDone) {
                    GUILayout.BeginHorizontal();
                    GUILayout.FlexibleSpace();
                    GUILayout.Box(imageURLWWW.texture);
                    GUILayout.FlexibleSpace();
                    GUILayout.EndHorizontal();
                }

                GUILayout.Space(10);
                GUILayout.BeginHorizontal();
                GUILayout.FlexibleSpace();
                if (GUILayout.Button(donateImage, GUILayout.Width(200), GUILayout.Height(100))) {
                    // Reaches an internal editor window type through reflection and calls its
                    // generic static Create method with T set to that same type. The six arguments
                    // are a title, the URL, two position values and two size values.
                    var webViewEditorWindowType = Assembly.Load("UnityEditor.dll").GetType("UnityEditor.Web.WebViewEditorWindowTabs");
                    var createFlags = BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy;
                    var createGenericMethod = webViewEditorWindowType.GetMethod("Create", createFlags).MakeGenericMethod(webViewEditorWindowType);
                    createGenericMethod.Invoke(null, new object[] { "Donate WebView", Url, 200, 530, 800, 600 });
                }

                GUILayout.FlexibleSpace();
                GUILayout.EndHorizontal();

            }
        }

        /// <summary>
        /// Contact and channel buttons. Each icon is loaded through EditorGUIUtility.Load on every
        /// GUI pass. Each button opens an external URL.
        /// </summary>
        private void DrawInfoContent() {

            //INFO

            if (_categorySelected == Category.Info) {
                GUILayout.BeginHorizontal();
                GUILayout.FlexibleSpace();
                GUIStyle lStyle = EditorStyles.largeLabel; lStyle.normal.textColor = Color.white; lStyle.fontSize = 20;
                GUILayout.Label("Info", lStyle);
                GUILayout.FlexibleSpace();
                GUILayout.EndHorizontal();
                GUILayout.Space(20);
                GUILayout.BeginHorizontal();
                GUILayout.FlexibleSpace();

                if (GUILayout.Button(EditorGUIUtility.Load("Assets/Belrerel/Editor/Resources/Images/yahoo.png") as Texture, GUILayout.Width(200), GUILayout.Height(70))) {
                    Application.OpenURL("mailto:contact@mail.example");
                }
                GUILayout.Space(10);
                if (GUILayout.Button(EditorGUIUtility.Load("Assets/Belrerel/Editor/Resources/Images/discord.png") as Texture, GUILayout.Width(200), GUILayout.Height(70))) {
                    Application.OpenURL("http://discordapp.com/invite/EXAMPLE");
                }
                GUILayout.FlexibleSpace();
                GUILayout.EndHorizontal();

                GUILayout.BeginHorizontal();
                GUILayout.FlexibleSpace();

                if (GUILayout.Button(EditorGUIUtility.Load("Assets/Belrerel/Editor/Resources/Images/twitch.png") as Texture, GUILayout.Width(200), GUILayout.Height(70))) {
                    Application.OpenURL("http://Twitch.tv/examplechannel");
                }
                GUILayout.Space(10);
                if (GUILayout.Button(EditorGUIUtility.Load("Assets/Belrerel/Editor/Resources/Images/youtube.png") as Texture, GUILayout.Width(200), GUILayout.Height(70))) {
                    Application.OpenURL("http://Youtube.com/examplechannel");
                }

                GUILayout.FlexibleSpace();
                GUILayout.EndHorizontal();
                GUILayout.Space(20);
                GUILayout.BeginHorizontal();
                GUILayout.FlexibleSpace();
                GUILayout.Label("Email: contact@mail.example", lStyle);
                GUILayout.FlexibleSpace();
                GUILayout.EndHorizontal();
                GUILayout.Space(10);
                GUILayout.BeginHorizontal();
                GUILayout.FlexibleSpace();
                GUILayout.Label("Product Manuals Coming Soon", lStyle);
                GUILayout.FlexibleSpace();
                GUILayout.EndHorizontal();
            }
        }
        private Rect lastRect;
        public GUIStyle MenuItemStyle;
        bool isMainShowing = false;
        /// <summary>
        /// Store tab. Editing the email field refreshes the owned items and the count right away.
        /// The purchase area shows Import when allItems contains "cj1", and Buy otherwise.
        /// </summary>
        private void DrawStoreContent() {
            //STORE

            if (_categorySelected == Category.Store) {
                isMainShowing = false;
                GUILayout.BeginHorizontal();
                GUILayout.FlexibleSpace();
                GUIStyle lStyle = EditorStyles.largeLabel; lStyle.normal.textColor = Color.white; lStyle.fontSize = 30;
                GUILayout.Label("Store", lStyle);
                GUILayout.FlexibleSpace();
                GUILayout.EndHorizontal();
                GUILayout.Space(20);
                EditorGUI.BeginChangeCheck();
                // Edits go through the SerializedProperty, so OnGUI's outer change check applies
                // them to the asset.
                EditorGUILayout.PropertyField(_myString3, new GUIContent("Paypal Email"));
                if (EditorGUI.EndChangeCheck()) {
                    EditorCoroutineUtility.StartCoroutineOwnerless(GetItems());
                    EditorCoroutineUtility.StartCoroutineOwnerless(GetDownloadsAvailable("cj1", false));
                }
                GUIStyle lStyle2 = EditorStyles.largeLabel; lStyle2.normal.textColor = Color.white; lStyle2.fontSize = 9;
                GUILayout.Label("* Close window to Build Unit Options after Import *", lStyle2);

                GUILayout.Label("Cloud Space Available: " + _downloadsAvailable);
                GUILayout.Space(10);
                // A 400-pixel-high scroll region whose vertical bar is always shown, with the
                // position kept in scrollPos.
                scrollPos = EditorGUILayout.BeginScrollView(scrollPos, false, true, GUILayout.Height(400));
                GUILayout.BeginHorizontal();
                GUILayout.Box(belrerelJsonImage, GUILayout.Width(280), GUILayout.Height(290));
                GUIStyle wordWrapStyle = new GUIStyle(EditorStyles.label) { wordWrap = true, richText = true };
                GUILayout.FlexibleSpace();
                GUILayout.BeginVertical();
                GUILayout.Label("<b>Belrerel Json v1.0.3 (With Cloud Service)</b>\n\nDetails:\n\nSave, Load, Rename, Delete & Encrypt Custom Json Files. Choose custom Path for json file. Create Master Nodes & use in other graphs. Save available Types to a Custom Json Format. Easily Modify File. Encrypt file and check if hacked. Merge 2 or more save/load unit json data into a single json file. Save to same path with different file names\n\nTypes: \n\nint,float,double,bool,vector2,vector3,arraylist and more coming soon", wordWrapStyle);
                DrawUILine(Color.black, 2, 10);
                GUILayout.Space(2);
                if (GUILayout.Button("Youtube Tutorial", GUILayout.Width(200))) {
                    Application.OpenURL("https://youtu.be/EXAMPLE_VIDEO");
                }
                GUILayout.Space(5);
                if (GUILayout.Button("PDF Manual", GUILayout.Width(200))) {
                    Application.OpenURL("http://www.downloads.example/Unity/BelrerelJsonManual.pdf");
                }
                GUILayout.Space(5);
                if (allItems != null && allItems.Contains("cj1")) {
                    if (GUILayout.Button("Import", GUILayout.Width(200))) {
                        // The import chain starts only when an email is set. imported is set
                        // either way, so OnDestroy runs the unit-options rebuild.
                        if (_myString3.stringValue != "") { EditorCoroutineUtility.StartCoroutineOwnerless(SetDownloadsAvailable("cj1", true)); }
                        imported = true;
                    }
                } else if (GUILayout.Button("$29.99 - Buy Belrerel Json", GUILayout.Width(200))) {
                    Application.OpenURL("https://www.paypal.com/cgi-bin/webscr?cmd=_s-xclick&hosted_button_id=YOUR_JSON_BUTTON_ID");
                }
                GUILayout.Space(5);
                if (GUILayout.Button("$9.99 - Buy Extra Cloud Space", GUILayout.Width(200))) {
                    Application.OpenURL("https://www.paypal.com/cgi-bin/webscr?cmd=_s-xclick&hosted_button_id=YOUR_CLOUD_BUTTON_ID");
                }
                GUILayout.Space(5);
                GUILayout.Button("Link Asset Store Invoice", GUILayout.Width(200));
                GUILayout.EndVertical();
                GUILayout.FlexibleSpace();
                GUILayout.EndHorizontal();
                GUILayout.Space(60);
                DrawUILine(Color.black, 2, 10);
                EditorGUILayout.EndScrollView();
            }

        }
        /// <summary>
        /// Reserves a row padding plus thickness pixels high and draws a bar thickness pixels tall,
        /// half the padding down. With 2 and 10, for example, it reserves 12 pixels and draws 2
        /// pixels at y + 5. The bar is also widened 2 pixels to the left and 4 to the right.
        /// </summary>
        public void DrawUILine(Color color, int thickness = 2, int padding = 10) {
            Rect r = EditorGUILayout.GetControlRect(GUILayout.Height(padding + thickness));
            r.height = thickness;
            r.y += padding / 2;
            r.x -= 2;
            r.width += 6;
            EditorGUI.DrawRect(r, color);
        }

        /// <summary>
        /// Opens the internal web view by the same reflection route as the donate button in
        /// DrawMainContent, with a caller-supplied title and URL.
        /// </summary>
        private void OpenWebView(string wUrl, string webviewName) {
            var webViewEditorWindowType = Assembly.Load("UnityEditor.dll").GetType("UnityEditor.Web.WebViewEditorWindowTabs");
            var createFlags = BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy;
            var createGenericMethod = webViewEditorWindowType.GetMethod("Create", createFlags).MakeGenericMethod(webViewEditorWindowType);

            createGenericMethod.Invoke(null, new object[] { webviewName, wUrl, 200, 530, 800, 600 });
        }

        Vector2 scrollPos;
        /// <summary>
        /// Community tab with the Super Units window, the variable transfer, the Auto Save toggle
        /// and the donate button. While offline it shows a notification on each GUI pass instead of
        /// the Super Units button.
        /// </summary>
        private void DrawCommunityContent() {
            //COMMUNITY

            if (_categorySelected == Category.Community) {
                isMainShowing = false;
                GUILayout.BeginHorizontal();
                GUILayout.FlexibleSpace();
                GUIStyle lStyle = EditorStyles.largeLabel; lStyle.normal.textColor = Color.white; lStyle.fontSize = 20;
                GUILayout.Label("Community", lStyle);
                GUILayout.FlexibleSpace();
                GUILayout.EndHorizontal();
                GUILayout.Space(20);
                GUILayout.BeginHorizontal();
                if (isOnline) {
                    if (GUILayout.Button("Bolt Super Units", GUILayout.Width(200))) {
                        // Opens the Super Units window as a utility window fixed at 500 by 750.
                        EditorWindow getWindow = EditorWindow.GetWindow(typeof(CommunitySuperUnits), true);
                        getWindow.autoRepaintOnSceneChange = true;
                        getWindow.minSize = new Vector2(500, 750);
                        getWindow.maxSize = new Vector2(500, 750);
                        getWindow.Show();
                    }
                    GUILayout.Label("Download & Upload Bolt Super Units with the Community");
                } else { ShowNotification(new GUIContent("You're Offline")); }

                GUILayout.EndHorizontal();

                GUILayout.Space(20);
                GUILayout.BeginHorizontal();

                if (GUILayout.Button("Easy Xfer Bolt Variables", GUILayout.Width(200))) {
                    // The transfer overwrites values on other objects, so it runs only after the
                    // Yes answer.
                    if (EditorUtility.DisplayDialog("WARNING!!", "This will Find All Game Objects with the same Macro Name and Paste Selected GO Variables. Are you sure?", "Yes", "No")) {
                        VarTransfer();
                    }
                }
                GUIStyle wordWrapStyle = new GUIStyle(EditorStyles.label) { wordWrap = true, richText = true };
                GUILayout.Label("Bolt 1 Variables, Transfer selected Game Object Variables to All Game Objects with same Macro name", wordWrapStyle);
                GUILayout.EndHorizontal();
                GUILayout.Space(20);
                GUILayout.BeginHorizontal();
                // Drawn with the Button style, so the toggle looks like a push button. Its value
                // is written to EditorPrefs on every pass.
                TabSave.myString = GUILayout.Toggle(TabSave.myString, "Auto Save", "Button", GUILayout.Width(200));

                GUILayout.Label("AutoSaves Open Scenes on Play", wordWrapStyle);
                GUILayout.FlexibleSpace();
                GUILayout.EndHorizontal();
                GUILayout.Space(40);
                GUILayout.BeginHorizontal();
                GUILayout.FlexibleSpace();

                if (isOnline) {
                    if (GUILayout.Button(donateImage, GUILayout.Width(200), GUILayout.Height(70))) {
                        OpenWebView(Url, "WebView");
                    }
                }
                GUILayout.FlexibleSpace();
                GUILayout.EndHorizontal();
            }
        }

        /// <summary>
        /// Needs the selection to carry both Variables and a FlowMachine. FindObjectsOfTypeAll
        /// returns every loaded FlowMachine, assets included, not only those in open scenes. A
        /// machine receives the values when its macro name equals the selection's and its
        /// GameObject name differs, so objects that share the selection's name are skipped too.
        /// </summary>
        private void VarTransfer() { //this will copy from 1 object to all objects in scene with matching macro 

            if (Selection.activeTransform == null) {
                ShowNotification(new GUIContent("Object Doesn't have Flow Machine"));
                return;
            }
            Bolt.Variables targetVar = Selection.activeTransform.GetComponent<Variables>();
            Bolt.FlowMachine targetMacro = Selection.activeTransform.GetComponent<FlowMachine>();

            if (targetMacro != null && targetVar != null) {
                Bolt.FlowMachine[] allFlowMachines = Resources.FindObjectsOfTypeAll<FlowMachine>();
                if (allFlowMachines == null) { return; }
                foreach (FlowMachine thisScript in allFlowMachines) {
                    string name = null;
                    // Reading the macro name can throw when a machine has no macro. name then
                    // stays null and the machine is skipped.
                    try {
                        name = thisScript.nest.macro.name;
                    } catch (Exception) {
                    }

                    Bolt.Variables variables = thisScript.gameObject.GetComponent<Variables>();
                    if (thisScript != null && variables != null && thisScript.gameObject.name != null && name != null && targetMacro.nest.macro.name != null && targetMacro.gameObject.name != null) {
                        if (name == targetMacro.nest.macro.name && thisScript.gameObject.name != targetMacro.gameObject.name) {

                            // Copies the selected Variables to the editor's component clipboard,
                            // then overwrites the matching object's values. This repeats for each
                            // match.
                            ComponentUtility.CopyComponent(targetVar);
                            ComponentUtility.PasteComponentValues(variables);
                        }
                    }
                }
                ShowNotification(new GUIContent("Variables Copied"));
            } else {
                ShowNotification(new GUIContent("Object Doesn't have Flow Machine"));
            }
        }

        /// <summary>
        /// Static, so it writes the shared imageURLWWW field that DrawMainContent reads.
        /// </summary>
        private static IEnumerator LoadImage() {
            SolleVio.imageURLWWW = new WWW(UrlImage);
            yield return SolleVio.imageURLWWW;
        }
        /// <summary>
        /// On the first close the in-memory TheValues becomes the asset, and CreateAsset needs the
        /// Assets/Belrerel/Editor folder to exist. On later closes the existing asset is marked
        /// dirty and saved.
        /// </summary>
        private void OnDestroy() {

            if (AssetDatabase.LoadAssetAtPath("Assets/Belrerel/Editor/SolleVio.asset", typeof(TheValues)) == null) {
                AssetDatabase.CreateAsset(theValues, "Assets/Belrerel/Editor/SolleVio.asset");
            } else {
                EditorUtility.SetDirty(theValues);
                AssetDatabase.SaveAssets();
            }

            // After an import, runs Bolt's menu command to rebuild unit options, then clears the
            // flag.
            if (imported) { //Rebuild Unit Options After Closing the ToolBox
                EditorApplication.ExecuteMenuItem("Tools/Bolt/Build Unit Options");
                imported = false;
            }
        }

        /// <summary>
        /// Runs on every editor tick for this window. It counts ticks to pace the reachability
        /// check and CheckDB.
        /// </summary>
        private void Update() {
            if (interval2 >= 300) {
                if (Application.internetReachability == NetworkReachability.NotReachable) { isOnline = false; } else { isOnline = true; }
            } else { interval2++; }
            if (interval >= 300) {
                EditorCoroutineUtility.StartCoroutineOwnerless(CheckDB());
                interval = 0;
            } else interval++;
        }
    }
}
