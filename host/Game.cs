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

    /// <summary>One frame. In an online room, frames keep to a tenth of real time, so that what the
    /// other player's host sends arrives while the game waits for it.</summary>
    public static void Frame()
    {
        var started = System.Diagnostics.Stopwatch.StartNew();
        EngineHost.Tick(FrameTime);
        if (PhotonNetwork.InRoom && started.ElapsedMilliseconds < FrameTime * 100) System.Threading.Thread.Sleep((int)(FrameTime * 100 - started.ElapsedMilliseconds));
    }

    public static void Wait(float seconds)
    {
        for (float t = 0; t < seconds - 1e-4f; t += FrameTime) Frame();
    }
}
