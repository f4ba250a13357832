/*
 * Runs one editor coroutine as soon as the window is enabled. It asks the server for the name of
 * the newest toolbox file and fetches that file. Only when neither request reports an error does
 * it overwrite Assets/Belrerel/Editor/ToolBox.dll and refresh the asset database. The window
 * closes itself whether or not the update was written.
 */
using System.Collections;
using System.IO;
using UnityEditor;
using UnityEngine;
using Unity.EditorCoroutines.Editor;

namespace Belrerel {

    // Opened by SolleVio when the server's toolbox version differs from its own: installs the newest toolbox and closes.
    public class ToolBoxUpdater : EditorWindow {

        void OnEnable() {
            EditorCoroutineUtility.StartCoroutineOwnerless(DownloadToolboxUpdate());
        }

        IEnumerator DownloadToolboxUpdate() {
            WWW getFileName = new WWW("http://downloads.example/Unity/ToolboxUpdate/getversion.php");
            yield return getFileName;

            WWW assetURLWWW = new WWW("http://downloads.example/Unity/ToolboxUpdate/" + getFileName.text);
            yield return assetURLWWW;

            if (string.IsNullOrEmpty(getFileName.error) && string.IsNullOrEmpty(assetURLWWW.error)) {
                ShowNotification(new GUIContent("Updating ToolBox..."));
                File.WriteAllBytes(Application.dataPath + "/Belrerel/Editor/ToolBox.dll", assetURLWWW.bytes);
                AssetDatabase.Refresh();
            }
            Close();
        }
    }
}
