using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace DraveVel.Core;

/// <summary>The live modpack: its version and every file (path relative to the module, "/"-separated) with its size and SHA-256.</summary>
public sealed class ModpackManifest
{
    public string Version { get; set; } = "";
    public DateTimeOffset? PublishedAt { get; set; }
    public string Notes { get; set; } = "";
    public List<RecordedFile> Files { get; set; } = new();
}

/// <summary>A manifest that can't be used; its message is shown as it is.</summary>
public sealed class ManifestException : Exception
{
    public ManifestException(string message) : base(message)
    {
    }
}

/// <summary>Reads and checks a manifest from a URL.</summary>
public sealed class ManifestClient
{
    private readonly HttpClient _http;

    public ManifestClient(HttpClient http) => _http = http;

    public async Task<ModpackManifest> GetAsync(Uri source, CancellationToken cancellationToken)
    {
        using var response = await _http.GetAsync(source, cancellationToken).ConfigureAwait(false);
        response.EnsureSuccessStatusCode();
        return Parse(await response.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false));
    }

    public static ModpackManifest Parse(string json)
    {
        ModpackManifest? manifest;
        try
        {
            manifest = JsonSerializer.Deserialize<ModpackManifest>(json, JsonFile.Options);
        }
        catch (JsonException e)
        {
            throw new ManifestException("The modpack manifest is not valid JSON. " + e.Message);
        }
        if (manifest == null || string.IsNullOrWhiteSpace(manifest.Version))
            throw new ManifestException("The modpack manifest has no version.");
        manifest.Notes ??= "";
        manifest.Files ??= new List<RecordedFile>();
        foreach (var file in manifest.Files)
        {
            if (file == null || string.IsNullOrWhiteSpace(file.Path)) throw new ManifestException("The modpack manifest lists a file with no path.");
            if (file.Size < 0) throw new ManifestException("The modpack manifest gives " + file.Path + " a negative size.");
            if (file.Sha256 == null || file.Sha256.Length != 64 || !file.Sha256.All(Uri.IsHexDigit))
                throw new ManifestException("The modpack manifest has no valid SHA-256 for " + file.Path + ".");
        }
        return manifest;
    }
}

/// <summary>Where the live manifest is: DRAVEVEL_FEED, else the address built into this build.</summary>
public static class FeedAddress
{
    /// <summary>Empty in this build, so an unconfigured build shows that the feed is missing.</summary>
    public const string BuiltIn = "";

    public static string? Resolve()
    {
        string address = Resolve("DRAVEVEL_FEED", BuiltIn);
        return string.IsNullOrWhiteSpace(address) ? null : address;
    }

    /// <summary>An address from its environment variable when that is set, else the built-in one.</summary>
    internal static string Resolve(string variable, string builtIn)
    {
        string? configured = Environment.GetEnvironmentVariable(variable);
        return string.IsNullOrWhiteSpace(configured) ? builtIn : configured.Trim();
    }
}

public sealed class FeedResult
{
    public bool Ok { get; init; }
    public ModpackManifest? Manifest { get; init; }
    public Uri? Source { get; init; }
    public bool TimedOut { get; init; }
    public string? Error { get; init; }
}

/// <summary>Fetches the manifest at the resolved feed address within its own time limit.</summary>
public static class FeedFetcher
{
    public static readonly TimeSpan TimeLimit = TimeSpan.FromSeconds(15);

    public static async Task<FeedResult> GetAsync(ManifestClient manifests, CancellationToken cancellationToken)
    {
        string? feed = FeedAddress.Resolve();
        if (feed == null || !Uri.TryCreate(feed, UriKind.Absolute, out var source))
            return new FeedResult { Error = "The modpack feed address is not a valid URL." };

        using var limit = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
        limit.CancelAfter(TimeLimit);
        try
        {
            var manifest = await manifests.GetAsync(source, limit.Token).ConfigureAwait(false);
            return new FeedResult { Ok = true, Manifest = manifest, Source = source };
        }
        catch (OperationCanceledException) when (!cancellationToken.IsCancellationRequested)
        {
            return new FeedResult { TimedOut = true, Source = source, Error = "The feed took too long to answer." };
        }
        catch (Exception e) when (e is HttpRequestException or ManifestException)
        {
            return new FeedResult { Source = source, Error = e.Message };
        }
    }
}
