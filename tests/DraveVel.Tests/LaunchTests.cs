/*
 * Checks how the launcher starts the game. Each test begins from an installed modpack, presses
 * PLAY or JOIN, and reads the launch log in the game's bin folder. The first log line holds the
 * argument string and the second holds the join data. The tests also cover closing a running game
 * before an update, building the argument string, and matching game process names. Each sandbox's
 * Dispose closes any game a test leaves running.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DraveVel.Core;
using Xunit;

namespace DraveVel.Tests;

public class LaunchTests
{
    [Fact]
    public Task PlayStartsTheGameWithTheTickedModsAndShowsItStarting() => UiThread.Run(async () =>
    {
        using var box = new Sandbox();
        using var feed = new WebHost();
        var vm = await InstallTests.InstalledAsync(box, feed);
        // Ticking BetterBanners should append it after the three fixed modules in the _MODULES_
        // list.
        vm.LaunchMods.Single(mod => mod.Id == "BetterBanners").Selected = true;

        await Sandbox.Press(vm.PrimaryCommand, vm);

        Assert.False(vm.HasError, vm.Error);
        // Module ids are joined by '*' between two _MODULES_ markers, with Native, Multiplayer and
        // CI_EVENT always first.
        Assert.Equal("args: /multiplayer _MODULES_*Native*Multiplayer*CI_EVENT*BetterBanners*_MODULES_", File.ReadAllLines(box.LaunchLog)[0]);
        Assert.Equal("Bannerlord is starting", vm.Headline);
        Assert.True(GameLauncher.IsBannerlordRunning());
        // Plain PLAY carries no server, so no direct-join.json may stay behind.
        Assert.False(File.Exists(LauncherPaths.DataFile("direct-join.json")));
    });

    [Fact]
    public Task JoinHandsTheServerAndPasswordToTheGame() => UiThread.Run(async () =>
    {
        using var box = new Sandbox();
        using var feed = new WebHost();
        var vm = await InstallTests.InstalledAsync(box, feed);
        (vm.AddName, vm.AddAddress, vm.AddPort) = ("Duel night", "127.0.0.1:7210", "");
        vm.AddServerCommand.Execute(null);
        vm.JoinPassword = "secret";

        await Sandbox.Press(vm.JoinCommand, vm);

        Assert.False(vm.HasError, vm.Error);
        // The second log line is the join data written as JSON, so each field is checked as a JSON
        // fragment.
        string join = File.ReadAllLines(box.LaunchLog)[1];
        Assert.Contains("\"name\": \"Duel night\"", join);
        Assert.Contains("\"address\": \"127.0.0.1\"", join);
        Assert.Contains("\"port\": 7210", join);
        Assert.Contains("\"password\": \"secret\"", join);
    });

    [Fact]
    public Task AGameThatClosesAtOnceIsReportedAndLeavesNoJoinBehind() => UiThread.Run(async () =>
    {
        using var box = new Sandbox();
        using var feed = new WebHost();
        var vm = await InstallTests.InstalledAsync(box, feed);
        (vm.AddName, vm.AddAddress, vm.AddPort) = ("Duel night", "127.0.0.1", "7210");
        vm.AddServerCommand.Execute(null);
        // This variable makes the game exit at once. The next Sandbox clears it again.
        Environment.SetEnvironmentVariable("BANNERLORD_STUB_EXIT", "1");

        await Sandbox.Press(vm.JoinCommand, vm);

        Assert.True(vm.HasError);
        Assert.StartsWith("Bannerlord closed straight away", vm.Error);
        // The join data was still handed over, and after the early exit direct-join.json must be
        // removed.
        Assert.Contains("join: ", File.ReadAllText(box.LaunchLog));
        Assert.False(File.Exists(LauncherPaths.DataFile("direct-join.json")));
    });

    [Fact]
    public Task UpdateClosesARunningGameFirst() => UiThread.Run(async () =>
    {
        using var box = new Sandbox();
        using var feed = new WebHost();
        await InstallTests.InstalledAsync(box, feed);
        feed.ServePack("v1.5.0", new[] { "bin/Win64_Shipping_Client/CI.dll" });
        var vm = await Sandbox.Started();
        Assert.Equal("UPDATE", vm.PrimaryLabel);
        // The game is started directly rather than through the view model, and disposing it
        // releases the Process handle.
        using var game = GameLauncher.Launch(box.Game, new LaunchSpec { Arguments = "/multiplayer" }, null);
        // Waiting until the game is seen running makes sure UPDATE has a game to close.
        await Sandbox.Until(GameLauncher.IsBannerlordRunning);

        await Sandbox.Press(vm.PrimaryCommand, vm);

        // The update only goes ahead after the game has exited.
        Assert.True(game.HasExited);
        Assert.False(vm.HasError, vm.Error);
        Assert.Equal("v1.5.0", vm.InstalledVersionText);
    });

    [Fact]
    public void LaunchArgumentsSkipBlankDuplicateAndUnsafeIds()
    {
        // Even an empty selection yields the three fixed modules.
        Assert.Equal("/multiplayer _MODULES_*Native*Multiplayer*CI_EVENT*_MODULES_", LaunchSelection.Build(Array.Empty<string>()));
        // Worked example: ModA is kept; "" and "  " are blank; "native" and "ci_event" repeat
        // fixed modules in another case; "moda" repeats ModA; "Bad*Id" holds the separator; "Bad
        // Id" holds a space; ModB is kept. The result is ModA*ModB.
        Assert.Equal("/multiplayer _MODULES_*Native*Multiplayer*CI_EVENT*ModA*ModB*_MODULES_",
            LaunchSelection.Build(new[] { "ModA", "", "  ", "native", "ci_event", "moda", "Bad*Id", "Bad Id", "ModB" }));
    }

    /// <summary>
    /// Names match with or without ".exe", in any case, and including the ".BE" variant.
    /// "Bannerlord.Native" shows that a prefix alone is not enough.
    /// </summary>
    [Theory]
    [InlineData("Bannerlord", true)]
    [InlineData("bannerlord.exe", true)]
    [InlineData("Bannerlord.BE.exe", true)]
    [InlineData("Bannerlord.Native", false)]
    [InlineData("steam", false)]
    public void GameProcessNames(string name, bool game) => Assert.Equal(game, GameLauncher.IsGameProcessName(name));
}
