/*
 * Runs the install flow end to end through the main window view model. A local HTTP feed serves a
 * manifest and pack files, and a sandbox provides a Steam library and game folder. Each test
 * presses the primary button, then checks the files on disk and the labels the view model shows.
 * InstalledAsync is the shared first step, and LaunchTests also uses it. The last test feeds
 * hand-written manifests straight to ManifestClient.Parse.
 */
using System.IO;
using System.Threading.Tasks;
using DraveVel.Core;
using Xunit;

namespace DraveVel.Tests;

public class InstallTests
{
    /// <summary>
    /// ServePack puts SubModule.xml in front of these paths, so the manifest lists three files.
    /// Each file's content is "&lt;path&gt; of &lt;version&gt;".
    /// </summary>
    private static readonly string[] PackFiles = { "bin/Win64_Shipping_Client/CI.dll", "ModuleData/items.xml" };

    /// <summary>The stand-in game without the pack, a feed serving it, and the pack installed through DOWNLOAD.</summary>
    internal static async Task<MainWindowViewModel> InstalledAsync(Sandbox box, WebHost feed, string version = "v1.4.0")
    {
        // ServePack also points the feed variable at this manifest, so it must run before the view
        // model starts.
        feed.ServePack(version, PackFiles);
        // Saving the game settings first lets startup skip the setup guide and go straight to the
        // feed check.
        box.SaveGameSettings();
        var vm = await Sandbox.Started();
        // DOWNLOAD is the label while the game has no modpack yet.
        Assert.Equal("DOWNLOAD", vm.PrimaryLabel);
        await Sandbox.Press(vm.PrimaryCommand, vm);
        return vm;
    }

    [Fact]
    public Task DownloadInstallsThePackAndThePlayButtonAppears() => UiThread.Run(async () =>
    {
        using var box = new Sandbox();
        using var feed = new WebHost();

        var vm = await InstalledAsync(box, feed);

        Assert.False(vm.HasError, vm.Error);
        // The content "<path> of v1.4.0" proves the file came from this feed and landed in the
        // workshop folder.
        Assert.Equal("bin/Win64_Shipping_Client/CI.dll of v1.4.0", File.ReadAllText(Path.Combine(box.Workshop, "bin", "Win64_Shipping_Client", "CI.dll")));
        Assert.True(File.Exists(LauncherPaths.DataFile("install.json")));
        Assert.Equal("v1.4.0", vm.InstalledVersionText);
        Assert.True(vm.VersionsMatch);
        Assert.Equal(("READY", "PLAY"), (vm.StatusLabel, vm.PrimaryLabel));
        // FeedHost is the host part of the feed URL that ServePack set.
        Assert.Equal("127.0.0.1", vm.FeedHost);
        Assert.Equal("Notes for v1.4.0", vm.Notes);
    });

    [Fact]
    public Task RepairRestoresAChangedFileAndUpdateDropsOldOnes() => UiThread.Run(async () =>
    {
        using var box = new Sandbox();
        using var feed = new WebHost();
        await InstalledAsync(box, feed);
        string dll = Path.Combine(box.Workshop, "bin", "Win64_Shipping_Client", "CI.dll");
        // Appending bytes makes the file's hash differ from the manifest, so the next startup
        // should offer REPAIR.
        File.AppendAllText(dll, "patched");

        // A fresh view model repeats the startup check against the changed disk.
        var vm = await Sandbox.Started();
        Assert.Equal("REPAIR", vm.PrimaryLabel);
        await Sandbox.Press(vm.PrimaryCommand, vm);
        Assert.Equal("bin/Win64_Shipping_Client/CI.dll of v1.4.0", File.ReadAllText(dll));
        Assert.Equal("PLAY", vm.PrimaryLabel);

        // The v1.5.0 pack lists only the DLL and SubModule.xml, so the update should delete
        // ModuleData/items.xml (checked below).
        feed.ServePack("v1.5.0", new[] { "bin/Win64_Shipping_Client/CI.dll" });
        vm = await Sandbox.Started();
        Assert.Equal(("UPDATE", "You have v1.4.0. Live is v1.5.0. Update before you join."), (vm.PrimaryLabel, vm.Detail));
        await Sandbox.Press(vm.PrimaryCommand, vm);
        Assert.Equal("v1.5.0", vm.InstalledVersionText);
        Assert.False(File.Exists(Path.Combine(box.Workshop, "ModuleData", "items.xml")));
        Assert.Equal("PLAY", vm.PrimaryLabel);
    });

    [Fact]
    public Task ADownloadThatDoesNotMatchItsHashLeavesTheInstallAlone() => UiThread.Run(async () =>
    {
        using var box = new Sandbox();
        using var feed = new WebHost();
        await InstalledAsync(box, feed);

        // The manifest keeps the hash of the true bytes while the served file is reversed, so
        // verification fails on that one path.
        feed.ServePack("v1.5.0", PackFiles, corrupt: "ModuleData/items.xml");
        var vm = await Sandbox.Started();
        await Sandbox.Press(vm.PrimaryCommand, vm);

        Assert.True(vm.HasError);
        Assert.Contains("ModuleData/items.xml", vm.Error);
        // Both the installed version and the file content stay at v1.4.0, so nothing of the failed
        // update was kept.
        Assert.Equal("v1.4.0", GameLocator.LocateModpack(box.Game, box.Steam)!.Module.Version);
        Assert.Equal("ModuleData/items.xml of v1.4.0", File.ReadAllText(Path.Combine(box.Workshop, "ModuleData", "items.xml")));
        // The button stays on UPDATE so the user can try again.
        Assert.Equal("UPDATE", vm.PrimaryLabel);
    });


    [Fact]
    public Task NoFeedMeansOfflineUnlessTheOnlineCheckIsOff() => UiThread.Run(async () =>
    {
        using var box = new Sandbox();
        // The feed is disposed right after install, but the feed variable still names its URL, so
        // the next start finds nothing listening.
        using (var feed = new WebHost()) await InstalledAsync(box, feed);

        var vm = await Sandbox.Started();
        Assert.Equal(("Can't reach the modpack feed", "RETRY", "BLOCKED"), (vm.Headline, vm.PrimaryLabel, vm.StatusLabel));

        // With RequireOnlineCheck off, an unreachable feed no longer blocks play, and the
        // installed version is reported instead.
        box.SaveGameSettings(settings => settings.RequireOnlineCheck = false);
        vm = await Sandbox.Started();
        Assert.Equal(("Ready to play", "PLAY"), (vm.Headline, vm.PrimaryLabel));
        Assert.Equal("The feed didn't answer. This PC is still on v1.4.0.", vm.Detail);
    });

    /// <summary>
    /// Each row gives a manifest and a fragment expected in the ManifestException message. A null
    /// fragment means the manifest must parse.
    /// </summary>
    [Theory]
    [InlineData("{not json", "not valid JSON")]
    [InlineData("{\"files\":[]}", "has no version")]
    [InlineData("{\"version\":\"v1\",\"files\":[{\"size\":1,\"sha256\":\"%\"}]}", "no path")]
    [InlineData("{\"version\":\"v1\",\"files\":[{\"path\":\"a\",\"size\":-1,\"sha256\":\"%\"}]}", "negative size")]
    [InlineData("{\"version\":\"v1\",\"files\":[{\"path\":\"a\",\"size\":1,\"sha256\":\"abc\"}]}", "SHA-256")]
    [InlineData("{\"version\":\"v1\",\"files\":[{\"path\":\"a\",\"size\":1,\"sha256\":\"%\"}]}", null)]
    public void ManifestsThatCannotBeUsedAreRefused(string json, string? refusal)
    {
        // Each "%" becomes 63 'a' characters followed by 'F', which is 64 hex digits in mixed
        // case. Only the "abc" row should fail the SHA-256 check.
        json = json.Replace("%", new string('a', 63) + "F");
        if (refusal == null) Assert.Equal("v1", ManifestClient.Parse(json).Version);
        else Assert.Contains(refusal, Assert.Throws<ManifestException>(() => ManifestClient.Parse(json)).Message);
    }
}
