/*
 * Tests basic launcher services inside a sandbox: the saved language choice, the defaults used for
 * a broken settings file, timestamped log lines and a log that cannot be written, locked-file
 * detection from an IOException's HResult, and the order of VersionGate's rules. GateRules builds
 * each case from an input that allows Play and changes only the fields it names. Each case
 * therefore shows which rule wins when two could apply.
 */
using System.IO;
using DraveVel.Core;
using Xunit;

namespace DraveVel.Tests;

public class FoundationTests
{
    [Fact]
    public System.Threading.Tasks.Task LanguageChoiceIsSavedAndComesBackOnTheNextStart() => UiThread.Run(async () =>
    {
        using var box = new Sandbox(steam: false);
        var vm = await Sandbox.Started();

        // One command updates the shared UiText, the view model's flag and the saved settings.
        vm.SetLanguageCommand.Execute("de");

        Assert.Equal("de", UiText.S.Language);
        Assert.True(vm.LangDe);
        Assert.Equal("de", LauncherSettingsStore.Load().Language);
        // Resetting to English and then starting a fresh view model shows that the saved choice is
        // read back at start.
        UiText.S.Set("en");
        await Sandbox.Started();
        Assert.Equal("de", UiText.S.Language);
        // The lookup now uses the German text table, not just the language code.
        Assert.Equal("Wähle deinen Steam-Ordner", UiText.S.Get("selectSteam"));
    });

    [Fact]
    public void BrokenSettingsFileLoadsTheDefaults()
    {
        using var box = new Sandbox(steam: false);
        Directory.CreateDirectory(LauncherPaths.DataDirectory);
        // The JSON is cut off in the middle of a value, so the whole file is rejected and none of
        // its values are kept, not even the language.
        File.WriteAllText(LauncherPaths.DataFile("settings.json"), "{\"language\": \"fr\", \"downloadConcurrency\": ");

        var settings = LauncherSettingsStore.Load();

        // Each default is checked: English, 4 downloads at once, the online check required, no
        // game path and no selected modules.
        Assert.Equal("en", settings.Language);
        Assert.Equal(4, settings.DownloadConcurrency);
        Assert.True(settings.RequireOnlineCheck);
        Assert.Null(settings.GamePath);
        Assert.Empty(settings.SelectedModuleIds);
    }

    [Fact]
    public void LogLinesAreTimestampedAndALogThatCannotBeWrittenIsSkipped()
    {
        using var box = new Sandbox(steam: false);
        Log.Info("first");
        Log.Error("second", new IOException("disk"));
        string text = File.ReadAllText(LauncherPaths.DataFile("launcher.log"));
        // Each line starts with a date and a time to the second, then the level and the message.
        Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d INFO first", text);
        Assert.Contains("ERROR second: System.IO.IOException: disk", text);

        // The data folder's place is taken by a file: writing fails, the caller goes on.
        File.WriteAllText(Path.Combine(box.Root, "config", "blocked"), "");
        // XDG_CONFIG_HOME now names a file, so no data folder can be created under it.
        System.Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(box.Root, "config", "blocked"));
        // The test passes as long as this call does not throw.
        Log.Info("lost");
    }

    /// <summary>
    /// Both bare codes and 32 wrapped as an HRESULT (0x20 in the low word) count as locked;
    /// 0x80070005 and 2 do not.
    /// </summary>
    [Theory]
    [InlineData(32, true)]
    [InlineData(33, true)]
    [InlineData(unchecked((int)0x80070020), true)]
    [InlineData(unchecked((int)0x80070005), false)]
    [InlineData(2, false)]
    public void LockedFilesAreTheSharingAndLockViolations(int hresult, bool locked)
    {
        Assert.Equal(locked, InstalledFile.IsLocked(new IOException("x", hresult)));
    }

    public static TheoryData<string, GateInput, PlayBlock> GateRules()
    {
        // Ready() passes every rule, so each case differs from it only in the fields it sets.
        GateInput Ready() => new()
        {
            FeedConfigured = true, GameFound = true, CheckCompleted = true, CheckSucceeded = true, RequireOnlineCheck = true,
            InstalledVersion = "v1", RemoteVersion = "v1", FilesIntact = true
        };
        // Each call builds a fresh input, so no case changes another.
        GateInput With(System.Action<GateInput> change) { var input = Ready(); change(input); return input; }
        return new TheoryData<string, GateInput, PlayBlock>
        {
            { "ready", Ready(), PlayBlock.None },
            { "busy wins over everything", With(i => { i.Busy = true; i.GameFound = false; }), PlayBlock.Busy },
            { "no game before no feed", With(i => { i.GameFound = false; i.FeedConfigured = false; }), PlayBlock.NoGame },
            { "no feed before running", With(i => { i.FeedConfigured = false; i.GameRunning = true; }), PlayBlock.NoFeed },
            { "running before checking", With(i => { i.GameRunning = true; i.CheckCompleted = false; }), PlayBlock.AlreadyRunning },
            { "just launched", With(i => i.JustLaunched = true), PlayBlock.AlreadyRunning },
            { "checking", With(i => { i.CheckCompleted = false; i.InstalledVersion = null; }), PlayBlock.Checking },
            { "not installed after a good check", With(i => i.InstalledVersion = null), PlayBlock.NotInstalled },
            { "not installed and offline", With(i => { i.InstalledVersion = ""; i.CheckSucceeded = false; }), PlayBlock.Offline },
            { "update compares ordinally", With(i => i.RemoteVersion = "V1"), PlayBlock.UpdateRequired },
            { "update before files", With(i => { i.RemoteVersion = "v2"; i.FilesIntact = false; }), PlayBlock.UpdateRequired },
            { "files changed", With(i => i.FilesIntact = false), PlayBlock.FilesChanged },
            { "files changed offline", With(i => { i.FilesIntact = false; i.CheckSucceeded = false; i.RemoteVersion = null; }), PlayBlock.FilesChanged },
            { "unknown files are fine", With(i => i.FilesIntact = null), PlayBlock.None },
            { "offline and the check is required", With(i => { i.CheckSucceeded = false; i.RemoteVersion = null; }), PlayBlock.Offline },
            { "offline allowed", With(i => { i.CheckSucceeded = false; i.RemoteVersion = null; i.RequireOnlineCheck = false; }), PlayBlock.None },
            { "game version differs", With(i => { i.InstalledGameVersion = "v1.2"; i.RequiredGameVersion = "v1.3"; }), PlayBlock.GameVersionMismatch },
            { "one game version missing", With(i => i.InstalledGameVersion = "v1.2"), PlayBlock.None },
        };
    }

    [Theory]
    [MemberData(nameof(GateRules))]
    public void GateAppliesTheFirstRuleThatHolds(string rule, GateInput input, PlayBlock expected)
    {
        // Every case runs through the public Decide, not the private rule chain.
        var decision = VersionGate.Decide(input);
        // The rule's name is the assertion message, so a failing case says which rule it was.
        Assert.True(expected == decision.Block, rule);
        // CanPlay must be true exactly when the block is None.
        Assert.Equal(expected == PlayBlock.None, decision.CanPlay);
    }
}
