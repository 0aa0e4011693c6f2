// Stand-in for Unity's SceneManager: build settings come from the host (UnityHost.BuildSettings);
// a scene's objects come from the host's builder for that scene. LoadScene takes effect at the end
// of the frame.
using System;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal Scene(int index, string name) { buildIndex = index; this.name = name; }
        public int buildIndex { get; }
        public string name { get; }
    }

    public static class SceneManager
    {
        static Scene active = new Scene(-1, "");
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static int sceneCountInBuildSettings => UnityHost.BuildSettings.Count;
        public static Scene GetActiveScene() => active;

        public static void LoadScene(int sceneBuildIndex)
        {
            if (sceneBuildIndex < 0 || sceneBuildIndex >= UnityHost.BuildSettings.Count)
            {
                Debug.LogError("Scene with build index " + sceneBuildIndex + " couldn't be loaded because it is not in the build settings");
                return;
            }
            Engine.pendingScene = sceneBuildIndex;
        }

        public static void LoadScene(string sceneName)
        {
            // Only an exact name in BuildSettings is found here, while Unity also accepts a
            // scene's path.
            int i = UnityHost.BuildSettings.IndexOf(sceneName);
            if (i < 0) { Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings"); return; }
            Engine.pendingScene = i;
        }

        internal static void SetActive(int index) => active = new Scene(index, UnityHost.BuildSettings[index]);
        internal static void RaiseLoaded()
        {
            var h = sceneLoaded;
            if (h != null) foreach (UnityAction<Scene, LoadSceneMode> d in h.GetInvocationList()) Engine.Call(() => { d(active, LoadSceneMode.Single); return null; });
        }
        internal static void Reset() { sceneLoaded = null; active = new Scene(-1, ""); }
    }
}
