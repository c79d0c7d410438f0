using System.Diagnostics;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(MaxParallelThreads = 6)]

/// <summary>Runs the example host as its own process, on its own data folder, as a player would.</summary>
public sealed class Host
{
    /// <summary>
    /// Each host gets its own random folder under the temp path, so tests running in parallel do
    /// not share level files.
    /// </summary>
    public readonly string data = Path.Combine(Path.GetTempPath(), "fruit-tests", Path.GetRandomFileName());

    public Host()
    {
        Directory.CreateDirectory(data);
    }

    /// <summary>Types the lines into a fresh program and returns what it printed.</summary>
    public string Run(params string[] lines)
    {
        // Runs Example.dll beside the test assembly, with the data folder as its one argument;
        // both paths are quoted so spaces survive.
        ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(System.AppContext.BaseDirectory, "Example.dll") + "\" \"" + data + "\"")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
        using Process process = Process.Start(start);
        // Standard error is drained in the background, so a full error pipe cannot stall the
        // program while standard output is read to its end.
        process.ErrorDataReceived += (sender, e) => { };
        process.BeginErrorReadLine();
        process.StandardInput.Write(string.Join("\n", lines) + "\n");
        // Closing input ends the script, so the program can finish and ReadToEnd can return.
        process.StandardInput.Close();
        string output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        return output;
    }

    public void Save(string name, params string[] lines)
    {
        File.WriteAllText(Path.Combine(data, name + ".frtlvl"), string.Join("\n", lines) + "\n");
    }

    public string Saved(string name)
    {
        return File.ReadAllText(Path.Combine(data, name + ".frtlvl"));
    }

    /// <summary>The screens printed, in order.</summary>
    public static string[] Screens(string output)
    {
        // Text before the first marker is not a screen, so index 0 is the first print.
        return output.Split("=== screen ===")[1..];
    }

    /// <summary>The line of a screen that holds the text, or null.</summary>
    public static string Line(string screen, string text)
    {
        // Null when no line holds the text.
        return System.Array.Find(screen.Split('\n'), l => l.Contains(text));
    }
}
