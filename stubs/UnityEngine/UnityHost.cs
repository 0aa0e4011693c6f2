// The host: the one piece of the stand-in with no Unity counterpart. It does the Unity editor's and
// the player's part for the example and the tests: build settings and scene builders, the screen,
// input, stepping frames, and focus, pause and quit messages.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class UnityHost
    {
        /// <summary>Scene names in build order.</summary>
        public static List<string> BuildSettings = new List<string>();
        /// <summary>Per scene name, the code that creates that scene's objects (a scene file's part).</summary>
        public static Dictionary<string, Action> SceneBuilders = new Dictionary<string, Action>();
        /// <summary>Where Resources.Load reads from: src/Resources.</summary>
        public static string ResourcesPath = Path.Combine(FindSrc(), "Resources");
        /// <summary>Called by Reset, so that other stand-ins clear their state too.</summary>
        public static event Action OnReset;

        static string FindSrc()
        {
            for (var d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
                if (File.Exists(Path.Combine(d.FullName, "src", "Game.csproj"))) return Path.Combine(d.FullName, "src");
            return Path.Combine(Directory.GetCurrentDirectory(), "src");
        }

        public static IReadOnlyList<Exception> Exceptions => Engine.exceptions;

        /// <summary>A fresh player: no objects, time 0, default screen and input, its own PlayerPrefs file.</summary>
        public static void Reset(string playerPrefsFile)
        {
            Engine.Reset();
            Time.Reset();
            Input.Reset();
            SceneManager.Reset();
            BuildSettings = new List<string>();
            SceneBuilders = new Dictionary<string, Action>();
            SetScreen(1024, 768, 96f);
            Screen.fullScreen = false;
            Application.platform = RuntimePlatform.WindowsEditor;
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Application.targetFrameRate = -1;
            Application.dataPath = Path.GetDirectoryName(ResourcesPath);
            Application.OpenedURLs.Clear();
            Application.QuitCalled = false;
            Debug.Lines.Clear();
            PlayerPrefs.FilePath = playerPrefsFile;
            EventSystems.EventSystem.current = null;
            OnReset?.Invoke();
        }

        public static void SetScreen(int width, int height, float dpi) { Screen.width = width; Screen.height = height; Screen.dpi = dpi; }
        public static void SetPlatform(RuntimePlatform p) => Application.platform = p;
        public static void SetInternet(bool reachable) =>
            Application.internetReachability = reachable ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
        public static void SetSystemLanguage(SystemLanguage l) => Application.systemLanguage = l;

        sealed class Scope : IDisposable
        {
            bool done;
            public void Dispose() { if (done) return; done = true; Engine.suspend--; if (Engine.suspend == 0) Engine.ActivateAll(); }
        }

        /// <summary>Objects made inside this scope wake (Awake, OnEnable) only when it ends, as a scene's
        /// objects do once their inspector fields are set.</summary>
        public static IDisposable Building() { Engine.suspend++; return new Scope(); }

        /// <summary>A prefab asset: a root kept outside the scene; Instantiate copies it into the scene.</summary>
        public static GameObject Prefab(string name, params Type[] components)
        {
            Engine.suspend++;
            try { var g = new GameObject(name, components) { isAsset = true }; return g; }
            finally { Engine.suspend--; }
        }

        /// <summary>Loads a scene at once, as the player does with the first scene.</summary>
        public static void LoadScene(int index) => Engine.LoadSceneNow(index);

        public static void Step(int frames = 1) { for (int i = 0; i < frames; i++) Engine.Frame(); }
        public static void RunSeconds(float seconds)
        {
            float end = Time.unscaledTime + seconds - Time.frameStep / 2;
            while (Time.unscaledTime < end) Engine.Frame();
        }

        // ---- input ----
        public static void PointerMove(Vector2 p) => Input.mouse = new Vector3(p.x, p.y, 0);
        public static void PointerDown(Vector2 p) { PointerMove(p); Input.pendingDown = true; Input.pendingUp = false; Step(); }
        public static void PointerUp() { Input.pendingUp = true; Step(); }
        public static void Click(Vector2 p) { PointerDown(p); PointerUp(); }
        /// <summary>A click at the centre of a UI object's rect.</summary>
        public static void Click(GameObject g) => Click(CenterOf(g));
        public static Vector2 CenterOf(GameObject g)
        {
            var rt = (RectTransform)g.transform;
            Rect r = rt.rect;
            return rt.TransformPoint(new Vector3(r.center.x, r.center.y, 0));
        }
        public static void PressKey(KeyCode key) { Input.pendingKeys.Add(key); Step(); }
        public static void SetAxis(string name, float value) => Input.pendingAxes[name] = value;
        public static void SetTouches(params Touch[] touches) => Input.pendingTouches = touches.ToList();

        // ---- application messages ----
        public static void Focus(bool focus) => Broadcast("OnApplicationFocus", focus);
        public static void Pause(bool pause) => Broadcast("OnApplicationPause", pause);
        /// <summary>The player quits: OnApplicationQuit, then PlayerPrefs are written, as Unity does.</summary>
        public static void Quit() { foreach (var mb in Behaviours()) Engine.Send(mb, "OnApplicationQuit"); PlayerPrefs.Save(); }

        static List<MonoBehaviour> Behaviours() =>
            Engine.SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(m => m.enabled).ToList();
        static void Broadcast(string msg, bool arg) { foreach (var mb in Behaviours()) Engine.SendWithArg(mb, msg, arg); }
    }
}
