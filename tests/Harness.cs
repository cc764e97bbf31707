using System.Net;
using System.Net.Sockets;
using Server;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The server stand-in started in-process, on free ports, fresh for each test class.</summary>
public sealed class ServerFixture : IDisposable
{
    public readonly WebApi Web;
    public Relay Relay;
    public readonly int WebPort = FreePort(), RelayPort = FreePort();
    readonly string relayState = Path.Combine(Path.GetTempPath(), "relay-" + Guid.NewGuid().ToString("N") + ".json");

    public ServerFixture()
    {
        Web = new WebApi(WebPort, Path.Combine(AppContext.BaseDirectory, "data.json"));
        Web.Start();
        StartRelay();
    }

    public void StartRelay()
    {
        Relay = new Relay(RelayPort, relayState);
        Relay.Start();
    }

    public static int FreePort()
    {
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    public void Dispose()
    {
        Relay.Stop();
        Web.Stop();
    }
}

/// <summary>Starts the game as the host does, on the given server, with its own PlayerPrefs file.</summary>
public static class TestGame
{
    public static HostSettings Settings(ServerFixture server, string prefs = null) => new HostSettings
    {
        Api = server.Web.Address,
        RelayPort = server.RelayPort,
        Prefs = prefs ?? Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".json"),
        Seed = 7
    };

    public static void Start(HostSettings settings)
    {
        Debug.quiet = true;
        Game.Start(settings);
        Game.Frame();
    }

    public static string Run(params string[] commands) => string.Join("\n", commands.Select(Commands.Run));

    /// <summary>Past the splash, logged in with the account, in the menu.</summary>
    public static void LogIn(HostSettings settings, string email, string password)
    {
        Start(settings);
        Run("wait 5", "type email " + email, "type Password " + password, "click Login", "wait 1");
        Assert.Equal(1, EngineHost.sceneIndex);
    }
}

/// <summary>What the game prints on stdout (Application.OpenURL, sounds) while an action runs.</summary>
public static class Stdout
{
    public static string During(Action action)
    {
        var old = Console.Out;
        var writer = new StringWriter();
        Console.SetOut(writer);
        try { action(); }
        finally { Console.SetOut(old); }
        return writer.ToString();
    }
}
