// The console host: does Unity's part for the game's scripts and no more. It sets the screen,
// registers what a Unity build holds that cannot be written here (the scenes as the objects they
// hold, the prefabs) and hands commands to the stand-in engine's player loop.
using System;
using System.IO;
using DalriVex.Center;
using UnityEngine;

public static class Host
{
    /// <summary>
    /// Starts afresh with its data in dataPath: the scenes and prefabs are registered, nothing is
    /// loaded yet.
    /// </summary>
    public static void Setup(string dataPath)
    {
        Player.Reset();
        Directory.CreateDirectory(dataPath);
        Application.persistentDataPath = dataPath;
        Screen.width = 720;
        Screen.height = 1280;
        Screen.orientation = ScreenOrientation.Portrait;

        Player.RegisterScene("mainMenu", BuildMainMenu);
        Player.RegisterScene("game", BuildGame);
        RegisterSoundHolder();
        RegisterItemSprite();
        Levels.Register();
    }

    static void BuildMainMenu()
    {
        new GameObject("MainMenu").AddComponent<MainMenu>();

        // Unity fills SGCenter's settings from the scene before Awake runs: so does the inactive
        // object here.
        var center = new GameObject("SGCenter");
        center.SetActive(false);
        var sg = center.AddComponent<SGCenter>();
        sg.enableGameServices = true;
        sg.enableAnalytics = true;
        sg.enableIap = true;
        sg.enableAds = true;
        sg.sgCenterSettings.appKey = "example-app-key";
        sg.sgCenterSettings.enableCrossPromo = true;
        sg.analyticsSettings.android.gaKey = "example-ga-key";
        sg.analyticsSettings.android.gaSecret = "example-ga-secret";
        sg.analyticsSettings.android.flurryKey = "example-flurry-key";
        sg.analyticsSettings.ios = sg.analyticsSettings.android;
        sg.analyticsSettings.resourceTypes = new string[0];
        sg.analyticsSettings.resourceCurrencies = new string[0];
        sg.iapSettings.android.bundleName = "com.examplestudio.game";
        sg.iapSettings.android.publicKey = "";
        sg.iapSettings.ios.bundleName = "com.examplestudio.game";
        sg.iapSettings.products = new string[] { "gems_3", "gems_12", "gems_20", "gems_40", "gems_120" };
        sg.adsSettings.android.unityAdsId = "example-ads-id";
        sg.adsSettings.ios.unityAdsId = "example-ads-id";
        center.SetActive(true);
    }

    static void BuildGame()
    {
        var game = new GameObject("game");
        game.AddComponent<GameBehaviour>();
        game.AddComponent<GameGUI>();
        game.AddComponent<TouchHelper>();
        game.AddComponent<MapGUI>();

        var player = new GameObject("player");
        var camera = new GameObject("camera");
        camera.AddComponent<Camera>();
        camera.tag = "MainCamera";
        camera.transform.parent = player.transform;
    }

    static void RegisterSoundHolder()
    {
        var prefab = new GameObject("SoundHolderPrefab");
        prefab.SetActive(false);
        var holder = prefab.AddComponent<SoundHolder>();
        holder.Click = new AudioClip();
        holder.FootSteps = new AudioClip[] { new AudioClip(), new AudioClip() };
        Resources.Register("SoundHolderPrefab", prefab);
    }

    // The loot sprite: its collider, on the layer the tap's ray looks at, lets a tap pick it up.
    static void RegisterItemSprite()
    {
        var prefab = new GameObject("item_sprite");
        prefab.SetActive(false);
        prefab.AddComponent<Renderer>();
        prefab.AddComponent<BoxCollider>().size = Vector3.one * 2;
        prefab.layer = 8;
        Resources.Register("item_sprite", prefab);
    }
}
