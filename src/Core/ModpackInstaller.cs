using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;

namespace DraveVel.Core;

public enum InstallPhase
{
    Scanning,
    Downloading,
    Installing,
    Cleaning
}

public sealed class InstallProgress
{
    public InstallPhase Phase { get; init; }
    public string Detail { get; init; } = "";
    public double Fraction { get; init; }
    public int CompletedFiles { get; init; }
    public int TotalFiles { get; init; }
    public long CompletedBytes { get; init; }
    public long TotalBytes { get; init; }
    public double BytesPerSecond { get; init; }
}

public sealed class InstallResult
{
    public int DownloadedFiles { get; init; }
    public int ReusedFiles { get; init; }
    public int RemovedFiles { get; init; }
}

/// <summary>
/// Brings the install root to exactly the manifest's files: reuses the ones that match, downloads the
/// rest into a staging folder, checks them, then places them and removes what the manifest no longer lists.
/// </summary>
public sealed class ModpackInstaller
{
    public const string CopyingDetail = "Copying into the game folder";
    public const string RemovingDetail = "Removing old files";

    private readonly HttpClient _http;

    public ModpackInstaller(HttpClient http) => _http = http;

    public async Task<InstallResult> InstallAsync(ModpackManifest manifest, Uri manifestUri, InstallTarget target, int concurrency,
        IProgress<InstallProgress>? progress, CancellationToken cancellationToken)
    {
        // Every path is mapped before any scanning, so one bad manifest path throws before disk or
        // network work.
        var files = manifest.Files.Select(file => (File: file, Local: target.Map(file.Path))).ToList();
        long totalBytes = files.Sum(entry => entry.File.Size);

        // Scanning: 0 to 0.1 of the bar.
        var missing = new List<(RecordedFile File, string Local)>();
        for (int i = 0; i < files.Count; i++)
        {
            cancellationToken.ThrowIfCancellationRequested();
            var (file, local) = files[i];
            // With 50 files, i = 25 reports 0.05. Math.Max keeps an empty manifest from dividing
            // by zero.
            progress?.Report(new InstallProgress { Phase = InstallPhase.Scanning, Detail = file.Path, Fraction = 0.1 * i / Math.Max(1, files.Count), CompletedFiles = i, TotalFiles = files.Count });
            if (!await MatchesAsync(Path.Combine(target.Root, local), file, cancellationToken).ConfigureAwait(false)) missing.Add(files[i]);
        }

        // Each run gets its own folder, so two runs never share staged files.
        string staging = Path.Combine(LauncherPaths.DataDirectory, "staging", Guid.NewGuid().ToString("N"));
        try
        {
            // A failed or mismatched download throws here, before anything under Root is touched.
            await DownloadAsync(missing, manifestUri, staging, concurrency, progress, cancellationToken).ConfigureAwait(false);

            // Installing: every download checked, so Root changes only now.
            for (int i = 0; i < missing.Count; i++)
            {
                cancellationToken.ThrowIfCancellationRequested();
                // missing.Count is at least 1 inside the loop, so the division is safe.
                progress?.Report(new InstallProgress { Phase = InstallPhase.Installing, Detail = CopyingDetail, Fraction = 0.9 + 0.05 * i / missing.Count, CompletedFiles = i, TotalFiles = missing.Count });
                string destination = Path.Combine(target.Root, missing[i].Local);
                Directory.CreateDirectory(Path.GetDirectoryName(destination)!);
                // Overwrite is on because the destination may hold an older file that failed the
                // match.
                File.Copy(Path.Combine(staging, missing[i].Local), destination, true);
            }
        }
        finally
        {
            // Staging is removed on success and on failure. An IOException during that removal is
            // ignored.
            try { if (Directory.Exists(staging)) Directory.Delete(staging, true); } catch (IOException) { }
        }

        // Cleaning: files under Root that the manifest does not list.
        var comparer = OperatingSystem.IsWindows() ? StringComparer.OrdinalIgnoreCase : StringComparer.Ordinal;
        var listed = new HashSet<string>(files.Select(entry => entry.Local), comparer);
        var stale = Directory.Exists(target.Root)
            ? Directory.GetFiles(target.Root, "*", SearchOption.AllDirectories).Where(path => !listed.Contains(Path.GetRelativePath(target.Root, path))).ToList()
            : new List<string>();
        for (int i = 0; i < stale.Count; i++)
        {
            progress?.Report(new InstallProgress { Phase = InstallPhase.Cleaning, Detail = RemovingDetail, Fraction = 0.95 + 0.05 * i / stale.Count, CompletedFiles = i, TotalFiles = stale.Count });
            File.Delete(stale[i]);
        }
        progress?.Report(new InstallProgress { Phase = InstallPhase.Cleaning, Detail = RemovingDetail, Fraction = 1, CompletedFiles = stale.Count, TotalFiles = stale.Count, CompletedBytes = totalBytes, TotalBytes = totalBytes });

        // Reused files are those that already matched, and removed files are those the manifest no
        // longer lists.
        return new InstallResult { DownloadedFiles = missing.Count, ReusedFiles = files.Count - missing.Count, RemovedFiles = stale.Count };
    }

    /// <summary>Downloading: 0.1 to 0.9 of the bar, at most <paramref name="concurrency"/> files at once.</summary>
    private async Task DownloadAsync(List<(RecordedFile File, string Local)> files, Uri manifestUri, string staging, int concurrency,
        IProgress<InstallProgress>? progress, CancellationToken cancellationToken)
    {
        long total = files.Sum(entry => entry.File.Size);
        long done = 0;
        int finished = 0;
        var clock = Stopwatch.StartNew();
        // Math.Max keeps a concurrency of 0 or below from creating a semaphore nobody can enter.
        using var slots = new SemaphoreSlim(Math.Max(1, concurrency));

        void Report(string detail) => progress?.Report(new InstallProgress
        {
            Phase = InstallPhase.Downloading,
            Detail = detail,
            Fraction = 0.1 + 0.8 * (total == 0 ? 1 : (double)Interlocked.Read(ref done) / total),
            CompletedFiles = Volatile.Read(ref finished),
            TotalFiles = files.Count,
            CompletedBytes = Interlocked.Read(ref done),
            TotalBytes = total,
            BytesPerSecond = Interlocked.Read(ref done) / Math.Max(0.001, clock.Elapsed.TotalSeconds)
        });

        async Task FetchAsync(RecordedFile file, string local)
        {
            // Every file's task starts at once; the semaphore lets at most 'concurrency' of them
            // past this point.
            await slots.WaitAsync(cancellationToken).ConfigureAwait(false);
            try
            {
                string destination = Path.Combine(staging, local);
                Directory.CreateDirectory(Path.GetDirectoryName(destination)!);
                // File paths resolve against the manifest's address, so ".../pack/manifest.json"
                // plus "bin/a.dll" gives ".../pack/bin/a.dll". Headers-only completion lets the
                // body stream.
                using var response = await _http.GetAsync(new Uri(manifestUri, file.Path), HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);
                response.EnsureSuccessStatusCode();
                using var hash = IncrementalHash.CreateHash(HashAlgorithmName.SHA256);
                long size = 0;
                await using (var input = await response.Content.ReadAsStreamAsync(cancellationToken).ConfigureAwait(false))
                await using (var output = File.Create(destination))
                {
                    var buffer = new byte[81920];
                    int read;
                    while ((read = await input.ReadAsync(buffer, cancellationToken).ConfigureAwait(false)) > 0)
                    {
                        // Hashing while writing avoids reading the staged file a second time.
                        hash.AppendData(buffer, 0, read);
                        await output.WriteAsync(buffer.AsMemory(0, read), cancellationToken).ConfigureAwait(false);
                        size += read;
                        Interlocked.Add(ref done, read);
                        Report(file.Path);
                    }
                }
                // Both size and hash must match. Hex is compared ignoring case because ToHexString
                // gives upper case.
                if (size != file.Size || !Convert.ToHexString(hash.GetHashAndReset()).Equals(file.Sha256, StringComparison.OrdinalIgnoreCase))
                    throw new InvalidDataException(file.Path + " doesn't match the manifest's size and SHA-256. Nothing was changed; try again later.");
                Interlocked.Increment(ref finished);
                Report(file.Path);
            }
            finally
            {
                // The slot is freed on failure too, so other waiting files can still proceed.
                slots.Release();
            }
        }

        // WhenAll waits for every file and fails if any one of them failed.
        await Task.WhenAll(files.Select(entry => FetchAsync(entry.File, entry.Local))).ConfigureAwait(false);
    }

    private static async Task<bool> MatchesAsync(string path, RecordedFile file, CancellationToken cancellationToken)
    {
        var info = new FileInfo(path);
        // A wrong length rejects the file without hashing it.
        if (!info.Exists || info.Length != file.Size) return false;
        await using var stream = info.OpenRead();
        byte[] hash = await SHA256.HashDataAsync(stream, cancellationToken).ConfigureAwait(false);
        return Convert.ToHexString(hash).Equals(file.Sha256, StringComparison.OrdinalIgnoreCase);
    }
}
