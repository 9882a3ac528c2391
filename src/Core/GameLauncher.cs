using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace DraveVel.Core;

public sealed class LaunchSpec
{
    public string Arguments { get; init; } = "";
}

/// <summary>The server a Join launch goes to, written to direct-join.json for the modpack to read.</summary>
public sealed class DirectJoinRequest
{
    public string Name { get; init; } = "";
    public string Address { get; init; } = "";
    public int Port { get; init; }
    public string? Password { get; init; }
}

public static class DirectJoin
{
    internal static string FilePath => LauncherPaths.DataFile("direct-join.json");

    internal static void Write(DirectJoinRequest request) => JsonFile.Write(FilePath, request);

    public static void Clear()
    {
        try { File.Delete(FilePath); }
        catch (IOException) { }
    }
}

/// <summary>The game's command line: multiplayer with the base modules, then each ticked module once.</summary>
public static class LaunchSelection
{
    private static readonly string[] BaseModules = { "Native", "Multiplayer", GameLocator.ModpackId };

    public static string Build(IEnumerable<string> ids)
    {
        var modules = new List<string>(BaseModules);
        foreach (var id in ids ?? Enumerable.Empty<string>())
        {
            string candidate = id?.Trim() ?? "";
            // '*' separates modules inside the _MODULES_ list, and whitespace would split the
            // command line, so ids containing either are dropped rather than passed on.
            if (candidate.Length == 0 || candidate.Contains('*') || candidate.Any(char.IsWhiteSpace)) continue;
            // Ignoring case, a ticked id that repeats a base module or an earlier tick is added
            // only once; "native" is skipped because "Native" is already there.
            if (modules.Contains(candidate, StringComparer.OrdinalIgnoreCase)) continue;
            modules.Add(candidate);
        }
        // For ids ["ModA"] this gives "/multiplayer
        // _MODULES_*Native*Multiplayer*CI_EVENT*ModA*_MODULES_".
        return "/multiplayer _MODULES_*" + string.Join("*", modules) + "*_MODULES_";
    }
}

/// <summary>Starts, finds and closes Bannerlord.</summary>
public static class GameLauncher
{
    private static readonly TimeSpan CloseWait = TimeSpan.FromSeconds(5);

    public static bool IsGameProcessName(string? name)
    {
        string bare = (name ?? "").Trim();
        // Takes a name with or without ".exe", so "Bannerlord.exe" and "Bannerlord" both match.
        if (bare.EndsWith(".exe", StringComparison.OrdinalIgnoreCase)) bare = bare[..^4];
        return bare.Equals("Bannerlord", StringComparison.OrdinalIgnoreCase)
            || bare.Equals("Bannerlord.BE", StringComparison.OrdinalIgnoreCase);
    }

    public static bool IsBannerlordRunning()
    {
        var processes = GameProcesses();
        // Only the count is needed here, so every found process is disposed before returning.
        foreach (var process in processes) process.Dispose();
        return processes.Count > 0;
    }

    /// <summary>Asks each game process to close, waits a short while, then ends it; returns once all have exited.</summary>
    public static async Task CloseGameAsync(CancellationToken cancellationToken)
    {
        foreach (var process in GameProcesses())
        {
            using (process)
            {
                try
                {
                    // This returns false when there is no main window to ask, and such a process
                    // goes straight to Kill.
                    bool asked = process.CloseMainWindow();
                    if (asked)
                    {
                        using var wait = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
                        wait.CancelAfter(CloseWait);
                        try { await process.WaitForExitAsync(wait.Token).ConfigureAwait(false); }
                        catch (OperationCanceledException) when (!cancellationToken.IsCancellationRequested) { }
                    }
                    // Kill(true) also ends the process's child processes.
                    if (!process.HasExited) process.Kill(true);
                    // There is no time limit on this wait; only the caller's token ends it early.
                    await process.WaitForExitAsync(cancellationToken).ConfigureAwait(false);
                }
                catch (InvalidOperationException)
                {
                    // It exited between the listing and the close.
                }
            }
        }
    }

    /// <summary>Writes direct-join.json for a join (deletes it for a plain play), then starts the game.</summary>
    public static Process Launch(string gamePath, LaunchSpec spec, DirectJoinRequest? join)
    {
        // The file is written before the start so the modpack finds it at launch. A plain play
        // deletes any earlier request so it is not joined again.
        if (join != null) DirectJoin.Write(join);
        else DirectJoin.Clear();
        string bin = Path.Combine(gamePath, "bin", "Win64_Shipping_Client");
        try
        {
            return Process.Start(new ProcessStartInfo
            {
                FileName = Path.Combine(bin, "Bannerlord.exe"),
                Arguments = spec.Arguments,
                WorkingDirectory = bin,
                UseShellExecute = false
            }) ?? throw new InvalidOperationException("Bannerlord did not start.");
        }
        catch
        {
            // A launch that fails leaves no join behind for a later start.
            DirectJoin.Clear();
            throw;
        }
    }

    private static List<Process> GameProcesses()
    {
        var found = new List<Process>();
        foreach (var process in Process.GetProcesses())
        {
            string name;
            // ProcessName throws for a process that has already exited; the empty name makes it a
            // non-match.
            try { name = process.ProcessName; }
            catch (InvalidOperationException) { name = ""; }
            // Non-matching processes are disposed here, and the caller disposes the returned ones.
            if (IsGameProcessName(name)) found.Add(process);
            else process.Dispose();
        }
        return found;
    }
}
