using UnityEditor;
using UnityEditor.SceneManagement;

namespace Belrerel {

    // Reads the Community tab's "Auto Save" toggle: saves the open scenes when the editor leaves edit mode for play mode.
    [InitializeOnLoad]
    public class AutoSaveOnPlay {

        static AutoSaveOnPlay() {
            EditorApplication.playModeStateChanged += SaveOnPlay;
        }

        static void SaveOnPlay(PlayModeStateChange state) {
            if (state == PlayModeStateChange.ExitingEditMode && SolleVio.TabSave.myString) {
                EditorSceneManager.SaveOpenScenes();
            }
        }
    }
}
