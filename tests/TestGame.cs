// The shared test helper: what the Unity editor and a scene file would hold for a test (the app
// object as the example builds it, the EventSystem, canvases and UI objects), each test with its
// own PlayerPrefs file.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class TestGame
{
    public static string NewPrefsFile() => Path.Combine(Path.GetTempPath(), "game-test-prefs-" + Guid.NewGuid().ToString("N") + ".json");

    /// <summary>A fresh player with the game's build settings; extra scene builders may be given.</summary>
    public static void Reset(string prefsFile = null)
    {
        UnityHost.Reset(prefsFile ?? NewPrefsFile());
        UnityHost.SetSystemLanguage(SystemLanguage.English);
        UnityEngine.Random.InitState(7);
        Debug.Echo = false;
        UnityHost.BuildSettings = GameStart.BuildSettings();
    }

    /// <summary>Starts the game as the player does: scene 0 with the app object, then a few frames.</summary>
    public static GameObject Boot(string prefsFile = null, Action scene0 = null, RuntimePlatform platform = RuntimePlatform.WindowsEditor,
        AndroidSubPlatform store = AndroidSubPlatform.GooglePlay)
    {
        Reset(prefsFile);
        UnityHost.SetPlatform(platform);
        GameObject app = null;
        UnityHost.SceneBuilders["Premenu"] = () =>
        {
            app = GameStart.BuildAppObject();
            app.GetComponent<lannebex.domain.AppController>().subPlatform = store;
            GameStart.BuildEventSystem();
            scene0?.Invoke();
        };
        UnityHost.LoadScene(0);
        UnityHost.Step(3);
        // Remote Config answers on a worker thread; the tests go on once its values are active.
        var fetched = typeof(TAGsManager).GetField("isConfigFetched", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        Assert.True(System.Threading.SpinWait.SpinUntil(() => (bool)fetched.GetValue(app.GetComponent<TAGsManager>()), 5000));
        return app;
    }

    /// <summary>Loads a scene by name with the given builder; every scene also holds its EventSystem.</summary>
    public static void Load(string scene, Action builder)
    {
        UnityHost.SceneBuilders[scene] = () => { GameStart.BuildEventSystem(); builder(); };
        UnityEngine.SceneManagement.SceneManager.LoadScene(scene);
        UnityHost.Step(2);
    }

    public static GameObject Canvas(string name, float scale = 1f)
    {
        var g = new GameObject(name, typeof(RectTransform), typeof(Canvas), typeof(CanvasScaler));
        g.GetComponent<CanvasScaler>().scaleFactor = scale;
        return g;
    }

    /// <summary>A UI object under a parent, at a place and size in the parent's rect (anchored at its centre).</summary>
    public static GameObject UI(string name, GameObject parent, Vector2 position, Vector2 size, params Type[] components)
    {
        var g = new GameObject(name, new[] { typeof(RectTransform) }.Concat(components).ToArray());
        if (parent != null) g.transform.SetParent(parent.transform, false);
        var rt = (RectTransform)g.transform;
        rt.anchoredPosition = position;
        rt.sizeDelta = size;
        return g;
    }

    public static GameObject UI(string name, GameObject parent, params Type[] components) =>
        UI(name, parent, Vector2.zero, new Vector2(100, 100), components);

    /// <summary>A UI object with a Text child, as a button label or a dialog line is built.</summary>
    public static Text Label(GameObject parent, string name = "Text") => UI(name, parent, typeof(Text)).GetComponent<Text>();

    public static Sprite Sprite(string name, int w = 64, int h = 64)
    {
        var s = UnityEngine.Sprite.Create(new Texture2D(w, h) { name = name }, new Rect(0, 0, w, h), new Vector2(0.5f, 0.5f));
        s.name = name;
        return s;
    }

    /// <summary>Sets a private inspector field, as the editor does.</summary>
    public static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).SetValue(target, value);

    public static void NoExceptions() => Assert.True(UnityHost.Exceptions.Count == 0, string.Join("\n", UnityHost.Exceptions));
}
