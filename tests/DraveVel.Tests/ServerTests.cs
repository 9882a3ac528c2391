/*
 * Covers the server browser. A local WebHost serves a JSON server list whose URL is passed through
 * DRAVEVEL_SERVERS, and ServerCatalog keeps the servers added on this PC. The view model merges
 * both into one list with a status line. The theory checks each rule of the add-server form
 * through TryCreate, and the last test checks how SameHost compares hosts.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using DraveVel.Core;
using Xunit;

namespace DraveVel.Tests;

public class ServerTests
{
    /// <summary>
    /// The rows are an online server with full details, an offline one named by host, one with a
    /// blank name, and one with a port above 65535. Only the first two are expected to survive.
    /// </summary>
    private const string List = """
        [{"name":"CI Captain","address":"198.51.100.5","port":7210,"online":true,"gameType":"Captain","map":"mp_tsu","players":12,"maxPlayers":32,"meta":"EU"},
         {"name":"CI Skirmish","address":"ci.example","port":7211,"online":false},
         {"name":"","address":"198.51.100.7","port":7212},
         {"name":"Bad port","address":"198.51.100.8","port":70000}]
        """;

    /// <summary>
    /// The variable must be set before a view model opens the browser. The caller disposes the
    /// host.
    /// </summary>
    private static WebHost ServeList()
    {
        var host = new WebHost();
        host.Files["servers.json"] = Encoding.UTF8.GetBytes(List);
        Environment.SetEnvironmentVariable("DRAVEVEL_SERVERS", host.Url("servers.json"));
        return host;
    }

    /// <summary>
    /// ServerStatus stays empty until loading ends, so a non-empty status marks the list as ready.
    /// </summary>
    private static async Task<MainWindowViewModel> OpenServersAsync()
    {
        var vm = new MainWindowViewModel();
        vm.UnlockServerBrowser();
        vm.ShowServersCommand.Execute(null);
        await Sandbox.Until(() => vm.ServerStatus.Length > 0);
        Assert.True(vm.ShowServers);
        return vm;
    }

    [Fact]
    public Task ServersTabMergesTheCiListWithTheSavedServers() => UiThread.Run(async () =>
    {
        // Server tests need no game, so the Steam layout is skipped.
        using var box = new Sandbox(steam: false);
        using var list = ServeList();
        // "Mine" has the same host as CI Skirmish in another case, and the same port. The test
        // expects it to merge into that row, keeping Local and the password, rather than add a row
        // of its own.
        ServerCatalog.SaveLocal(new[]
        {
            new ServerEntry { Name = "Mine", Address = "CI.EXAMPLE", Port = 7211, Password = "pw", Local = true },
            new ServerEntry { Name = "Home", Address = "192.0.2.1", Port = 7300, Local = true }
        });

        var vm = await OpenServersAsync();

        Assert.Equal(new[] { "CI Captain", "CI Skirmish", "Home" }, vm.Servers.Select(server => server.Name));
        // Worked count: 1 online (CI Captain) of 2 usable CI rows, and both saved entries count as
        // added on this PC.
        Assert.Equal("1 online of 2 CI servers. 2 added on this PC.", vm.ServerStatus);
        Assert.True(vm.Servers[1].Local);
        Assert.Equal("pw", vm.Servers[1].Password);
        // The first server is selected on open.
        Assert.Equal(("CI Captain", "198.51.100.5:7210", "EU"), (vm.SelectedTitle, vm.SelectedEndpoint, vm.SelectedMeta));
        Assert.True(vm.Servers[0].Live && !vm.Servers[2].Live);
    });

    [Fact]
    public Task AddAndRemoveKeepServersJsonInStep() => UiThread.Run(async () =>
    {
        using var box = new Sandbox(steam: false);
        using var list = ServeList();
        var vm = await OpenServersAsync();
        // With Spanish active, adding with empty fields gives the translated name error. Resetting
        // to English keeps the later English text checks valid.
        vm.SetLanguageCommand.Execute("es");
        vm.AddServerCommand.Execute(null);
        Assert.Equal(UiText.S.Get("errName"), vm.Error);
        UiText.S.Set("en");

        (vm.AddName, vm.AddAddress, vm.AddPort, vm.AddPassword) = ("Home", "192.0.2.1:7300", "", "pw");
        // The port comes from the address because the port field is empty.
        vm.AddServerCommand.Execute(null);
        Assert.False(vm.HasError);
        Assert.Equal("Home", vm.SelectedTitle);
        // Reopening from a new view model proves the entry and its password were written to disk.
        var again = await OpenServersAsync();
        Assert.Equal("pw", again.Servers.Single(server => server.Name == "Home").Password);

        (again.AddName, again.AddAddress, again.AddPort) = ("Copy", "198.51.100.5", "7210");
        // Copy has the same endpoint as CI Captain, so it is refused and the existing row is
        // selected instead.
        again.AddServerCommand.Execute(null);
        Assert.Equal(("That server is already in the list.", "CI Captain"), (again.Error, again.SelectedTitle));

        again.SelectedServer = again.Servers.Single(server => server.Name == "Home");
        Assert.True(again.CanRemoveServer);
        again.RemoveServerCommand.Execute(null);
        Assert.Empty(ServerCatalog.LoadLocal());
        // Only the two CI rows remain once the one local entry is removed.
        Assert.Equal(2, again.Servers.Count);
    });

    [Fact]
    public Task AListThatIsDownStillShowsTheSavedServers() => UiThread.Run(async () =>
    {
        using var box = new Sandbox(steam: false);
        // FreePort returns a port that nothing listens on, so fetching the list fails while saved
        // servers still load.
        Environment.SetEnvironmentVariable("DRAVEVEL_SERVERS", "http://127.0.0.1:" + WebHost.FreePort() + "/servers.json");
        ServerCatalog.SaveLocal(new[] { new ServerEntry { Name = "Home", Address = "192.0.2.1", Port = 7300, Local = true } });

        var vm = await OpenServersAsync();

        Assert.StartsWith("Couldn't read the CI server list.", vm.ServerStatus);
        Assert.EndsWith("1 added on this PC.", vm.ServerStatus);
        Assert.Equal("Home", vm.Servers.Single().Name);
    });

    /// <summary>
    /// Each row gives name, address, port field, password and the expected error constant; null
    /// means accepted. "72a" counts as out of range rather than missing, and a port in the address
    /// that disagrees with the port field is a mismatch.
    /// </summary>
    [Theory]
    [InlineData("", "1.2.3.4", "7210", "", ServerCatalog.NameError)]
    [InlineData("  ", "1.2.3.4", "7210", "", ServerCatalog.NameError)]
    [InlineData("x", "", "7210", "", ServerCatalog.AddressError)]
    [InlineData("x", "not a host", "7210", "", ServerCatalog.AddressError)]
    [InlineData("x", "1.2.3.4", "", "", ServerCatalog.PortMissing)]
    [InlineData("x", "1.2.3.4", "0", "", ServerCatalog.PortRange)]
    [InlineData("x", "1.2.3.4:65536", "", "", ServerCatalog.PortRange)]
    [InlineData("x", "1.2.3.4", "72a", "", ServerCatalog.PortRange)]
    [InlineData("x", "1.2.3.4:7210", "7211", "", ServerCatalog.PortMismatch)]
    [InlineData("x", "1.2.3.4", "7210", "a long password that runs past sixty-four characters in all of its length", ServerCatalog.PasswordError)]
    [InlineData(" x ", " host.example:7210 ", " 7210 ", "", null)]
    [InlineData("x", "[::1]:7210", "", "", null)]
    public void AddedServersFollowTheFormRules(string name, string address, string port, string password, string? error)
    {
        bool ok = ServerCatalog.TryCreate(name, address, port, password, out var server, out var message);
        Assert.Equal(error, message);
        Assert.Equal(error == null, ok);
        if (!ok) return;
        // Every accepted entry is local, has its name trimmed, and gets port 7210 whether it came
        // from the field or the address. The address is stored without the port.
        Assert.True(server!.Local);
        Assert.Equal((name.Trim(), 7210), (server.Name, server.Port));
        Assert.DoesNotContain("7210", server.Address);
    }

    [Fact]
    public void SameHostComparesNamesWithoutCaseAndAddressesByValue()
    {
        // Host names compare without case, IPv6 addresses compare by parsed value, and different
        // IPv4 addresses differ.
        Assert.True(ServerEndpoint.SameHost("Play.Example", "play.example"));
        Assert.True(ServerEndpoint.SameHost("::1", "0:0:0:0:0:0:0:1"));
        Assert.False(ServerEndpoint.SameHost("1.2.3.4", "1.2.3.5"));
    }
}
