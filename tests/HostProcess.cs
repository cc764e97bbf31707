/*
 * Runs a host as a separate dotnet process aimed at the fixture's web API and relay port, and
 * drives it through its standard streams. Send writes a batch of command lines plus sync, and Read
 * gathers stdout up to the line starting "commands: ", so every Send needs one matching Read in
 * the same order or later reads fall out of step. Both sends to two hosts before reading either,
 * so their commands run side by side.
 */
using System.Diagnostics;

/// <summary>A host started as its own process (the game keeps its state in statics), driven by its
/// typed commands. Each command's output ends where the host answers an unknown word with its help.</summary>
public sealed class HostProcess : IDisposable
{
    readonly Process process;
    public readonly string Prefs;

    public HostProcess(ServerFixture server, string prefs = null)
    {
        Prefs = prefs ?? Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".json");
        var start = new ProcessStartInfo("dotnet")
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false
        };
        foreach (var a in new[] { Path.Combine(AppContext.BaseDirectory, "Host.dll"), "--api", server.Web.Address, "--relay-port", server.RelayPort.ToString(), "--prefs", Prefs })
            start.ArgumentList.Add(a);
        process = Process.Start(start);
        // Standard error is read and dropped, so it keeps being drained while no test looks at it.
        process.ErrorDataReceived += (_, _) => { };
        process.BeginErrorReadLine();
        // The host's first output line is skipped, so the first Read begins at command output.
        process.StandardOutput.ReadLine();
    }

    public void Send(params string[] commands)
    {
        foreach (var c in commands) process.StandardInput.WriteLine(c);
        process.StandardInput.WriteLine("sync");
        process.StandardInput.Flush();
    }

    public string Read()
    {
        var output = new System.Text.StringBuilder();
        string line;
        while ((line = process.StandardOutput.ReadLine()) != null && !line.StartsWith("commands: ")) output.AppendLine(line);
        return output.ToString();
    }

    public string Run(params string[] commands)
    {
        Send(commands);
        return Read();
    }

    /// <summary>Runs commands on both hosts at once.</summary>
    public static (string, string) Both(HostProcess a, HostProcess b, params string[] commands)
    {
        a.Send(commands);
        b.Send(commands);
        return (a.Read(), b.Read());
    }

    public void LogIn(string email, string password) => Run("wait 5", "type email " + email, "type Password " + password, "click Login", "wait 2");

    public void Quit()
    {
        process.StandardInput.WriteLine("quit");
        process.WaitForExit(5000);
    }

    public void Dispose()
    {
        if (!process.HasExited) process.Kill();
        process.Dispose();
    }
}
