using Photon.Pun;
using Photon.Realtime;
using UnityEngine;

/// <summary>Does the host's part: registers the scene builders, loads scene 0 and runs frames.</summary>
public static class Game
{
    public const float FrameTime = 0.05f;
    public static HostSettings settings;

    public static void Start(HostSettings hostSettings)
    {
        settings = hostSettings;
        EngineHost.Reset();
        PhotonNetwork.Disconnect();
        PlayerPrefs.FilePath = settings.Prefs;
        Application.version = settings.Version;
        Application.absoluteURL = settings.PageUrl;
        if (settings.Seed >= 0) UnityEngine.Random.generator = new System.Random(settings.Seed);
        EngineHost.RegisterScene(0, () => LoginScene.Build(settings));
        EngineHost.RegisterScene(1, () => MenuScene.Build(settings));
        EngineHost.RegisterScene(2, () => MatchScene.Build(settings));
        EngineHost.LoadSceneNow(0);
    }

    public static AppSettings RelaySettings() => new AppSettings { Server = settings.RelayHost, Port = settings.RelayPort };

    public static void Frame() => EngineHost.Tick(FrameTime);

    public static void Wait(float seconds)
    {
        for (float t = 0; t < seconds - 1e-4f; t += FrameTime) Frame();
    }
}
