/*
 * Turns the window's buttons into network jobs, each started as an ownerless editor coroutine so
 * it advances over editor updates without blocking the GUI. GetUnits replaces the shared units
 * array that OnGUI walks each time it runs, so the rows change only once a reply has arrived. A
 * download saves the reply's bytes as an .asset file under Assets/Belrerel/SuperUnits. An upload
 * posts the macro's name and its asset file's text, then starts GetUnits again so the list is
 * fetched anew.
 */
using System;
using System.Collections;
using System.IO;
using UnityEditor;
using UnityEngine;
using Bolt;
using UnityEngine.Networking;
using Unity.EditorCoroutines.Editor;

namespace Belrerel {

    // Lists the Bolt Super Units (flow macros) the community shares on the server, downloads them into the project
    // and uploads the macro selected in the project.
    public class CommunitySuperUnits : EditorWindow {

        /// <summary>
        /// Starts as an empty array, not null, so OnGUI's foreach draws no rows before the first
        /// list arrives.
        /// </summary>
        private string[] units = new string[0];

        public static string GetBelrerelJsonVersion() {
            return typeof(CommunitySuperUnits).Assembly.GetName().Version.ToString(3);
        }

        void OnEnable() {
            EditorCoroutineUtility.StartCoroutineOwnerless(GetUnits());
        }

        IEnumerator GetUnits() {
            WWW www = new WWW("http://downloads.example/Unity/CSU/list.php");
            yield return www;
            // Empty entries are dropped, so a reply of "a,,b," lists a and b, and an empty reply
            // lists nothing.
            units = www.text.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        }

        IEnumerator DownloadUnit(string unit) {
            WWW assetURLWWW = new WWW("http://downloads.example/Unity/CSU/" + unit + ".asset");
            yield return assetURLWWW;
            // A failed request ends the coroutine before any folder or file is touched, so nothing
            // is written and no notification shows.
            if (!string.IsNullOrEmpty(assetURLWWW.error)) { yield break; }

            Directory.CreateDirectory(Application.dataPath + "/Belrerel/SuperUnits");
            File.WriteAllBytes(Application.dataPath + "/Belrerel/SuperUnits/" + unit + ".asset", assetURLWWW.bytes);
            ShowNotification(new GUIContent("Downloaded " + unit));
            AssetDatabase.Refresh();
        }

        IEnumerator UploadUnit(FlowMacro macro) {
            WWWForm theForm = new WWWForm();
            theForm.AddField("name", macro.name);
            theForm.AddField("unit", File.ReadAllText(AssetDatabase.GetAssetPath(macro)));
            UnityWebRequest webRequest = UnityWebRequest.Post("http://downloads.example/Unity/CSU/upload.php", theForm);
            yield return webRequest.SendWebRequest();

            ShowNotification(new GUIContent("Uploaded " + macro.name));
            EditorCoroutineUtility.StartCoroutineOwnerless(GetUnits());
        }

        void OnGUI() {
            GUILayout.Label("Community Super Units");
            foreach (string unit in units) {
                GUILayout.BeginHorizontal();
                GUILayout.Label(unit);
                if (GUILayout.Button("Download", GUILayout.Width(100))) {
                    EditorCoroutineUtility.StartCoroutineOwnerless(DownloadUnit(unit));
                }
                GUILayout.EndHorizontal();
            }
            GUILayout.Space(20);
            if (GUILayout.Button("Upload Selected Super Unit", GUILayout.Width(200))) {
                FlowMacro macro = Selection.activeObject as FlowMacro;
                if (macro == null) {
                    ShowNotification(new GUIContent("Select a Super Unit Macro to Upload"));
                } else {
                    EditorCoroutineUtility.StartCoroutineOwnerless(UploadUnit(macro));
                }
            }
        }
    }
}
