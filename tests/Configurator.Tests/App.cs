using System.Text.RegularExpressions;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Configurator.Tests;

/// <summary>
/// The program started as the player starts it, on its own data folder, driven by typed commands.
/// </summary>
public sealed class App
{
    private readonly UnityPlayer.Player m_Player = new UnityPlayer.Player();

    public string DataPath { get; }

    public App(string dataPath = null)
    {
        // A fresh temporary folder per App unless one is given, so tests don't share saved data.
        // Restart reuses it.
        DataPath = dataPath ?? Directory.CreateTempSubdirectory("configurator").FullName;
        // Process-wide and set before Start so the started program sees it, which is why tests in
        // this assembly run one at a time.
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", DataPath);
        m_Player.Start();
    }

    /// <summary>Runs the commands, one a line; returns what they printed. A program exception fails the test.</summary>
    public string Do(params string[] lines)
    {
        // Outputs are concatenated in command order.
        string output = string.Concat(lines.Select(m_Player.Execute));
        Assert.DoesNotContain("exception:", output);
        return output;
    }

    public string Show() => Do("show");

    /// <summary>The parts list's rows as "IDENTIFIER xQUANTITY".</summary>
    public static string[] Parts(string screen)
    {
        return Regex.Matches(screen, "Identifier=\"(\\S+)\" Quantity=(\\d+)")
            .Select(match => match.Groups[1].Value + " x" + match.Groups[2].Value).ToArray();
    }

    /// <summary>A new start of the program on the same data folder.</summary>
    public App Restart() => new App(DataPath);
}
