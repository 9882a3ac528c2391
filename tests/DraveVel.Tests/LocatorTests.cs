/*
 * Covers finding the game and the modpack. It checks the setup guide saving a chosen Steam folder,
 * and the error constants GameLocator.Locate returns for folders it cannot use. It also checks the
 * order in which the modpack is looked up, the workshop folder first and then the game's Modules
 * folder. Further tests cover how install targets map manifest paths, and which launch mods are
 * listed and remembered across restarts.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DraveVel.Core;
using Xunit;

namespace DraveVel.Tests;

public class LocatorTests
{
    [Fact]
    public Task SetupSavesTheChosenSteamFolderAndLeavesTheGuide() => UiThread.Run(async () =>
    {
        using var box = new Sandbox();
        // No settings have been saved yet, so startup opens the setup guide.
        var vm = await Sandbox.Started();
        Assert.True(vm.ShowSetup);

        await vm.SetSteamDirectoryAsync(box.Steam);

        Assert.False(vm.ShowSetup);
        var saved = LauncherSettingsStore.Load();
        Assert.Equal(box.Steam, saved.SteamPath);
        Assert.Equal(box.Game, saved.GamePath);
        Assert.Equal("v1.2.12", vm.GameVersionText);
    });

    [Fact]
    public Task SetupWithAMissingFolderStaysWithTheTranslatedError() => UiThread.Run(async () =>
    {
        using var box = new Sandbox();
        var vm = await Sandbox.Started();
        vm.SetLanguageCommand.Execute("fr");

        await vm.SetSteamDirectoryAsync(Path.Combine(box.Root, "nowhere"));

        Assert.True(vm.ShowSetup);
        Assert.True(vm.HasSetupError);
        Assert.Equal(UiText.S.Get("errFolderMissing"), vm.SetupError);
        Assert.NotEqual(GameLocator.FolderMissing, vm.SetupError);
        // A failed setup must not save a game path.
        Assert.Null(LauncherSettingsStore.Load().GamePath);
    });

    [Fact]
    public void LocateFindsTheGameInAnyLibraryAndNamesWhatIsWrong()
    {
        using var box = new Sandbox();
        // The game sits in a second library, Library2, which is found through the Steam folder's
        // libraryfolders.vdf.
        var found = GameLocator.Locate(box.Steam);
        Assert.True(found.Ok);
        Assert.Equal(box.Game, found.Location!.GamePath);
        Assert.Equal(box.Steam, found.Location.SteamPath);
        Assert.Contains(found.Location.Modules, module => module.Id == "BetterBanners");

        // Pointing straight at the game folder also works, but then no Steam path is known.
        var direct = GameLocator.Locate(box.Game);
        Assert.Equal(box.Game, direct.Location!.GamePath);
        Assert.Null(direct.Location.SteamPath);

        Assert.Equal(GameLocator.FolderMissing, GameLocator.Locate(Path.Combine(box.Root, "nowhere")).Error);
        // Root exists but is not a Steam folder.
        Assert.Equal(GameLocator.NotSteam, GameLocator.Locate(box.Root).Error);
        // Without libraryfolders.vdf the second library is unknown, so the game can no longer be
        // found.
        File.Delete(Path.Combine(box.Steam, "steamapps", "libraryfolders.vdf"));
        Assert.Equal(GameLocator.NoGame, GameLocator.Locate(box.Steam).Error);
        Assert.False(GameLocator.IsGameRoot(null));
    }

    [Fact]
    public void BundledLauncherIsOneInsideASteamLibrary()
    {
        using var box = new Sandbox();
        // Only a launcher path inside a Steam library counts as bundled. An empty path is refused.
        Assert.True(GameLocator.IsBundledInSteam(Path.Combine(box.Workshop, "DraveVel.exe")));
        Assert.False(GameLocator.IsBundledInSteam(Path.Combine(box.Root, "DraveVel.exe")));
        Assert.False(GameLocator.IsBundledInSteam(""));
    }

    [Fact]
    public void ModpackComesFromTheWorkshopFirstThenFromModules()
    {
        using var box = new Sandbox();
        // A modpack copy placed in the game's Modules folder is found at v0.9. The workshop folder
        // holds no SubModule.xml yet, but it is still chosen as the install target.
        string modules = Path.Combine(box.Game, "Modules", "CI_EVENT");
        Directory.CreateDirectory(modules);
        File.WriteAllText(Path.Combine(modules, "SubModule.xml"), "<Module><Id value=\"CI_EVENT\"/><Version value=\"v0.9\"/></Module>");
        Assert.Equal("v0.9", GameLocator.LocateModpack(box.Game, box.Steam)!.Module.Version);
        Assert.True(GameLocator.ChooseInstallTarget(box.Game, box.Steam).Workshop);

        // Once the workshop folder has its own SubModule.xml, that copy wins over the Modules one.
        File.WriteAllText(Path.Combine(box.Workshop, "SubModule.xml"), "<Module><Id value=\"CI_EVENT\"/><Version value=\"v1.0\"/></Module>");
        Assert.Equal("v1.0", GameLocator.LocateModpack(box.Game, box.Steam)!.Module.Version);

        // With the workshop folder gone, Modules/CI_EVENT becomes the target, flagged as not
        // workshop.
        Directory.Delete(box.Workshop, true);
        var target = GameLocator.ChooseInstallTarget(box.Game, box.Steam);
        Assert.Equal((modules, false), (target.Root, target.Workshop));
        // Map turns a forward-slash manifest path into a platform path under the target root. A
        // path climbing out with ".." or an absolute path throws ManifestException.
        Assert.Equal(Path.Combine("bin", "a.dll"), target.Map("bin/a.dll"));
        Assert.Throws<ManifestException>(() => target.Map("../Native/SubModule.xml"));
        Assert.Throws<ManifestException>(() => target.Map("/etc/passwd"));
    }

    [Fact]
    public Task ModsStripListsTheModpackAsRequiredAndRemembersTicks() => UiThread.Run(async () =>
    {
        // The packVersion argument makes the setup script lay the modpack down already installed.
        using var box = new Sandbox(packVersion: "v1.4.0");
        box.SaveGameSettings();
        var vm = await Sandbox.Started();

        // The modpack comes first, then the other modules.
        Assert.Equal(new[] { "CI_EVENT", "BetterBanners" }, vm.LaunchMods.Select(mod => mod.Id));
        var pack = vm.LaunchMods[0];
        // Unticking a required entry has no effect: it reads back as still selected.
        pack.Selected = false;
        Assert.True(pack.Required && pack.Selected);
        vm.LaunchMods[1].Selected = true;
        vm.LaunchMods[1].Favourite = true;

        // A second view model reloads the tick and the favourite flag, showing that both were
        // saved on change.
        var next = await Sandbox.Started();
        var mod = next.LaunchMods.Single(choice => choice.Id == "BetterBanners");
        Assert.True(mod.Selected && mod.Favourite);
        Assert.Equal("Better Banners", mod.Label);
        Assert.Single(next.Modules);
    });
}
