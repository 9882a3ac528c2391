/*
 * Shared test support. Sandbox gives each test its own temp folder, HOME and config path, clears
 * the launcher's environment variables, and lays out a Steam library and game through a shell
 * script. WebHost serves byte blobs over loopback HTTP, and ServePack turns it into a modpack
 * feed. UiThread runs each async test body on one thread with an ordered queue. Tests run one at a
 * time because they share process-wide environment variables and the UiText language.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using DraveVel.Core;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DraveVel.Tests;

/// <summary>
/// A test's own world: data folder and HOME in a temp folder, the environment settings cleared,
/// English texts, and (optionally) the Steam/game stand-in laid out by stubs/bannerlord/make-steam.sh.
/// </summary>
public sealed class Sandbox : IDisposable
{
    /// <summary>
    /// These are cleared for each sandbox so a feed, server list or exit flag set by one test
    /// cannot reach the next.
    /// </summary>
    private static readonly string[] Variables =
        { "DRAVEVEL_FEED", "DRAVEVEL_SERVERS", "DRAVEVEL_R2_ENDPOINT", "DRAVEVEL_OVH_ENDPOINT", "R2_ACCESS_KEY_ID", "R2_SECRET_ACCESS_KEY", "BANNERLORD_STUB_EXIT" };

    public Sandbox(bool steam = true, string? packVersion = null)
    {
        // The "dravevel-" prefix plus a random name gives each test a fresh root.
        Root = Directory.CreateTempSubdirectory("dravevel-").FullName;
        // Redirecting these two variables keeps anything resolved from them inside Root.
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Root, "config"));
        Environment.SetEnvironmentVariable("HOME", Path.Combine(Root, "home"));
        foreach (var name in Variables) Environment.SetEnvironmentVariable(name, null);
        UiText.S.Set("en");
        // The script receives the root and the pack version, or an empty string when none is
        // wanted. Run fails the test if the script exits nonzero.
        if (steam) Run("bash", Path.Combine(RepoRoot, "stubs", "bannerlord", "make-steam.sh"), Root, packVersion ?? "");
    }

    public string Root { get; }
    public string Steam => Path.Combine(Root, "Steam");
    /// <summary>
    /// The game lives in a second library outside the Steam folder, so locating it depends on
    /// libraryfolders.vdf.
    /// </summary>
    public string Game => Path.Combine(Root, "Library2", "steamapps", "common", "Mount & Blade II Bannerlord");
    public string Workshop => Path.Combine(Root, "Library2", "steamapps", "workshop", "content", "261550", "3245522442");
    public string LaunchLog => Path.Combine(Game, "bin", "Win64_Shipping_Client", "launches.log");

    public static string RepoRoot
    {
        get
        {
            var folder = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(folder.FullName, "DraveVel.slnx"))) folder = folder.Parent!;
            return folder.FullName;
        }
    }

    /// <summary>Settings that point at the stand-in's Steam and game, as the setup guide saves them.</summary>
    public void SaveGameSettings(Action<LauncherSettings>? change = null)
    {
        // The callback may change the settings before they are saved, as the offline test does.
        var settings = new LauncherSettings { SteamPath = Steam, GamePath = Game };
        change?.Invoke(settings);
        LauncherSettingsStore.Save(settings);
    }

    public static void Run(string file, params string[] arguments)
    {
        var info = new ProcessStartInfo(file) { RedirectStandardOutput = true };
        foreach (var argument in arguments) info.ArgumentList.Add(argument);
        using var process = Process.Start(info)!;
        // Standard output is read to the end before waiting, so a full pipe cannot stall the
        // script.
        process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        Assert.Equal(0, process.ExitCode);
    }

    /// <summary>Runs a view-model command (async void) and waits until the view model is idle again.</summary>
    public static async Task Press(System.Windows.Input.ICommand command, MainWindowViewModel vm, object? parameter = null)
    {
        command.Execute(parameter);
        // While busy, the primary button shows the cancel text, so its return to any other label
        // means the command has finished.
        await Until(() => vm.PrimaryLabel != UiText.S.Get("cancel"));
    }

    /// <summary>
    /// Polls every 50 ms and throws TimeoutException once the limit passes (30 seconds by default).
    /// </summary>
    public static async Task Until(Func<bool> condition, int seconds = 30)
    {
        var clock = Stopwatch.StartNew();
        while (!condition())
        {
            if (clock.Elapsed.TotalSeconds > seconds) throw new TimeoutException("condition not met");
            await Task.Delay(50);
        }
    }

    public static async Task<MainWindowViewModel> Started()
    {
        var vm = new MainWindowViewModel();
        await vm.StartAsync();
        return vm;
    }

    public void Dispose()
    {
        // Any game a test launched is closed before the folder is removed. Files still in use make
        // deletion throw IOException, which is ignored.
        GameLauncher.CloseGameAsync(CancellationToken.None).GetAwaiter().GetResult();
        try { Directory.Delete(Root, true); } catch (IOException) { }
    }
}

/// <summary>A small HTTP server on 127.0.0.1 serving fixed bytes by path (404 otherwise).</summary>
public sealed class WebHost : IDisposable
{
    /// <summary>
    /// Loopback HTTP listener serving Files by path; every other path gets 404.
    /// </summary>
    private readonly HttpListener _listener = new();

    public WebHost()
    {
        // The port is probed first, then bound by the listener on 127.0.0.1.
        Port = FreePort();
        _listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
        _listener.Start();
        // The serve loop runs on the thread pool and ends when Dispose closes the listener.
        _ = Task.Run(ServeAsync);
    }

    public int Port { get; }
    /// <summary>
    /// Keys are paths without a leading slash, for example "pack/manifest.json". The dictionary is
    /// concurrent because tests change it while the loop reads it.
    /// </summary>
    public ConcurrentDictionary<string, byte[]> Files { get; } = new();
    public string Url(string path) => "http://127.0.0.1:" + Port + "/" + path;

    /// <summary>Serves a modpack under /pack/: its files and a manifest naming them (the given bytes replace a file's real ones).</summary>
    public ModpackManifest ServePack(string version, IEnumerable<string> paths, string? corrupt = null)
    {
        var manifest = new ModpackManifest { Version = version, PublishedAt = DateTimeOffset.UtcNow, Notes = "Notes for " + version };
        // SubModule.xml is always served and declares CI_EVENT at this version, which is where the
        // installed version is read from.
        foreach (var path in paths.Prepend("SubModule.xml"))
        {
            byte[] bytes = Encoding.UTF8.GetBytes(path == "SubModule.xml"
                ? "<Module><Id value=\"CI_EVENT\"/><Name value=\"CI Modpack\"/><Version value=\"" + version + "\"/></Module>"
                : path + " of " + version);
            // Size and hash are taken from the true bytes, even for the corrupted file.
            manifest.Files.Add(new RecordedFile { Path = path, Size = bytes.Length, Sha256 = Convert.ToHexString(SHA256.HashData(bytes)) });
            // Reversing keeps the length but changes the content, so the size matches while the
            // hash check fails.
            Files["pack/" + path] = path == corrupt ? bytes.Reverse().ToArray() : bytes;
        }
        // Web defaults write camelCase property names.
        Files["pack/manifest.json"] = JsonSerializer.SerializeToUtf8Bytes(manifest, new JsonSerializerOptions(JsonSerializerDefaults.Web));
        // Points the launcher at this feed, replacing any earlier pack from the same host.
        Environment.SetEnvironmentVariable("DRAVEVEL_FEED", Url("pack/manifest.json"));
        return manifest;
    }

    public static int FreePort()
    {
        // Binding port 0 lets the OS pick a free port, which is released again by Stop.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    private async Task ServeAsync()
    {
        while (_listener.IsListening)
        {
            HttpListenerContext context;
            try { context = await _listener.GetContextAsync(); }
            catch (Exception) { return; }
            // Unescaping the path lets the request match keys that contain characters escaped in
            // the URL.
            string path = Uri.UnescapeDataString(context.Request.Url!.AbsolutePath.TrimStart('/'));
            if (Files.TryGetValue(path, out var bytes))
            {
                context.Response.ContentLength64 = bytes.Length;
                await context.Response.OutputStream.WriteAsync(bytes);
            }
            else context.Response.StatusCode = 404;
            // Closing the response sends it to the client.
            context.Response.Close();
        }
    }

    public void Dispose() => _listener.Close();
}

/// <summary>
/// Runs a test body on one thread whose SynchronizationContext runs posted work in order, as WPF's
/// dispatcher does for the window, so the view model's awaits and Progress reports keep their order.
/// </summary>
public sealed class UiThread : SynchronizationContext
{
    /// <summary>
    /// Callbacks posted by awaits and Progress reports, run in order by the thread in Run.
    /// </summary>
    private readonly BlockingCollection<(SendOrPostCallback Callback, object? State)> _queue = new();

    public override void Post(SendOrPostCallback d, object? state)
    {
        // Posts arriving after the queue is completed are dropped, because Add would throw on a
        // completed collection.
        if (!_queue.IsAddingCompleted) _queue.Add((d, state));
    }

    /// <summary>
    /// A dedicated thread installs this context and starts the body, so each of its awaits resumes
    /// through Post onto the queue. The thread then drains the queue until the body has finished.
    /// The returned task reports the body's outcome.
    /// </summary>
    public static Task Run(Func<Task> body)
    {
        var done = new TaskCompletionSource();
        var thread = new Thread(() =>
        {
            var context = new UiThread();
            SetSynchronizationContext(context);
            var task = body();
            // Completion is itself posted, so any callback queued before the body finished still
            // runs before the loop stops.
            task.ContinueWith(_ => context.Post(_ => context._queue.CompleteAdding(), null), TaskScheduler.Default);
            foreach (var (callback, state) in context._queue.GetConsumingEnumerable()) callback(state);
            // Passing InnerExceptions surfaces the original assertion failure rather than an
            // AggregateException wrapper.
            if (task.Exception != null) done.SetException(task.Exception.InnerExceptions);
            else done.SetResult();
        });
        thread.Start();
        return done.Task;
    }
}
