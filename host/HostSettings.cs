/*
 * Holds the host's options, with local defaults, and overrides them from command-line flags.
 */
using System;

/// <summary>The host's settings, from its arguments.</summary>
public class HostSettings
{
    public string Api = "http://127.0.0.1:8080/api/";
    public string RelayHost = "127.0.0.1";
    public int RelayPort = 5055;
    public string Prefs = "prefs.json";
    public string PageUrl = "";
    public bool Offline;
    public string Version = "1.0";
    /// <summary>
    /// -1 means no seed. Game.Start replaces the random generator only when the seed is 0 or more.
    /// </summary>
    public int Seed = -1;

    public const string Usage = "settings: --api URL  --relay-host HOST  --relay-port PORT  --prefs FILE  --url PAGE_URL  --offline  --version V  --seed N";

    public static HostSettings Parse(string[] args)
    {
        var s = new HostSettings();
        for (int i = 0; i < args.Length; i++)
        {
            // Next moves i past the value it returns, so the loop skips that value. A flag given
            // last, with nothing after it, throws.
            string Next() => i + 1 < args.Length ? args[++i] : throw new ArgumentException(args[i] + " needs a value");
            switch (args[i])
            {
                case "--api": s.Api = Next(); break;
                case "--relay-host": s.RelayHost = Next(); break;
                // int.Parse throws on text that is not a number.
                case "--relay-port": s.RelayPort = int.Parse(Next()); break;
                case "--prefs": s.Prefs = Next(); break;
                case "--url": s.PageUrl = Next(); break;
                case "--offline": s.Offline = true; break;
                case "--version": s.Version = Next(); break;
                case "--seed": s.Seed = int.Parse(Next()); break;
                // Any unknown flag stops parsing and shows the usage text.
                default: throw new ArgumentException("unknown setting " + args[i] + "\n" + Usage);
            }
        }
        return s;
    }
}
