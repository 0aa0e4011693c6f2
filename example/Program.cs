// The start: does the host's part only. It sets the screen and the build settings, builds scene 0's
// persistent app object as the game's first scene holds it, loads scene 0, runs the frames for a
// while, and prints what the game logged.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using lannebex.domain;
using UnityEngine;
using UnityEngine.EventSystems;

public static class GameStart
{
    /// <summary>Scene names in build order: the first screen, the map, the levels, the load screen.</summary>
    public static List<string> BuildSettings()
    {
        var scenes = new List<string> { "Premenu", "MainMenu" };
        for (int i = 1; i <= 31; i++) scenes.Add(AppController.GetLevelNameByIndex(i));
        scenes.Add("LoadScreen");
        return scenes;
    }

    /// <summary>The persistent app object of scene 0, its components wired as the scene wires them.</summary>
    public static GameObject BuildAppObject()
    {
        var app = new GameObject("AppController");
        var gui = app.AddComponent<GUIParameters>();
        gui.GuiNativeSize = new Vector2(2048, 286);
        app.AddComponent<TAGsManager>();
        app.AddComponent<NortevikPurchasing>();
        var audio = app.AddComponent<AudioManager>();
        foreach (var f in typeof(AudioManager).GetFields().Where(f => f.FieldType == typeof(AudioSource)))
        {
            var source = new GameObject(f.Name);
            source.transform.SetParent(app.transform);
            f.SetValue(audio, source.AddComponent<AudioSource>());
        }
        audio.MenuSource.clip = Resources.Load<AudioClip>("Sounds/menu");
        app.AddComponent<ADsManager>();
        app.AddComponent<LanguageController>();
        app.AddComponent<AppController>();
        return app;
    }

    /// <summary>Every scene holds an "EventSystem" (AppController looks it up on each load).</summary>
    public static GameObject BuildEventSystem()
    {
        var es = new GameObject("EventSystem");
        es.AddComponent<EventSystem>();
        es.AddComponent<ExtendedStandaloneInputModule>();
        return es;
    }

    public static void Main()
    {
        UnityHost.Reset(Path.Combine(Path.GetTempPath(), "game-example-playerprefs.json"));
        UnityHost.SetScreen(1024, 768, 96f);
        UnityHost.BuildSettings = BuildSettings();
        UnityHost.SceneBuilders["Premenu"] = () => { BuildAppObject(); BuildEventSystem(); };
        UnityHost.LoadScene(0);
        UnityHost.RunSeconds(5f);

        Console.WriteLine("---");
        Console.WriteLine("Scene: " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Console.WriteLine("Sessions: " + AppController.Instance.SessionCount);
        Console.WriteLine("Language: " + LanguageController.Instance.GetLanguage());
        Console.WriteLine("Music volume: " + AppController.Instance.AudioManager.MenuSource.volume);
        Console.WriteLine("Exceptions: " + UnityHost.Exceptions.Count);
    }
}
