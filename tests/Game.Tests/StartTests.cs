using System.Diagnostics;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests;

/// <summary>The start: the host program runs the game's main scene and acts as the player.</summary>
public class StartTests
{
    [Fact]
    public void FirstStartAsksForTheLanguageAndTheNextShowsTheSafetyNotice()
    {
        // A fresh directory holds no settings file, so this start counts as the first.
        var userDir = Directory.CreateTempSubdirectory("user").FullName;

        // The commands go to the program's standard input, one per line. The first start shows the
        // language screen, and pressing OK there leads on to the safety notice.
        var first = Start(userDir, "screen CanvasLayer/UI", "press CanvasLayer/UI/LocalizationIntro/ButtonOk", "screen CanvasLayer/UI", "quit");
        Assert.Contains("Game: _Ready - HelpPages initialized", first);
        Assert.Contains("LocalizationIntro/LabelTitle: MENU_LOCALIZATION_TITLE", first);
        Assert.Contains("SafetyNotice/LabelTitle: MENU_SAFETY_NOTICE_TITLE", first);
        Assert.Contains("\"LocaleHasBeenSet\":true", File.ReadAllText(Path.Combine(userDir, "DeviceSettings.json")));

        // This uses the same directory, so the saved LocaleHasBeenSet skips the language screen.
        var second = Start(userDir, "screen CanvasLayer/UI");
        Assert.Contains("SafetyNotice/LabelTitle", second);
        Assert.DoesNotContain("LocalizationIntro/LabelTitle", second);
    }

    [Fact]
    public void TheStartAppliesTheSavedLanguageAndReplacesAnUnsupportedWindowSize()
    {
        var userDir = Directory.CreateTempSubdirectory("user").FullName;
        var settings = Path.Combine(userDir, "DeviceSettings.json");
        // 1234×567 is not a supported size. The start must replace it with 1920×1080, save that
        // back, and keep the saved language.
        File.WriteAllText(settings, "{\"DisplayResolution\":{\"X\":1234,\"Y\":567},\"PreferredLanguage\":\"de\",\"LocaleHasBeenSet\":true}");

        var output = Start(userDir, "screen CanvasLayer/UI", "quit");
        Assert.Contains("Applying preferred language: de", output);
        Assert.Contains("SafetyNotice/LabelTitle", output);
        var saved = File.ReadAllText(settings);
        Assert.Contains("\"DisplayResolution\":{\"X\":1920,\"Y\":1080}", saved);
        Assert.Contains("\"PreferredLanguage\":\"de\"", saved);
    }

    /// <summary>Runs the start program in a process of its own, as a player would, and returns what it printed.</summary>
    internal static string Start(string userDir, params string[] commands)
    {
        using var process = Process.Start(HostProcess.StartInfo(userDir))!;
        // Standard error is drained in the background while standard output is read. If either
        // pipe fills, the child blocks and neither side finishes.
        var stderr = process.StandardError.ReadToEndAsync();
        process.StandardInput.Write(string.Join("\n", commands));
        // Closing the input marks the end of the commands.
        process.StandardInput.Close();
        var output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        // Standard error comes after standard output, so asserts see both streams.
        return output + stderr.Result;
    }
}
