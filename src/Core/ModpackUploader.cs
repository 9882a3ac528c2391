/*
 * Publishes a local modpack module to two S3-compatible stores. UploadAsync first builds a
 * manifest by hashing each file under the module folder. It then puts every file into both stores,
 * and only after all file puts have finished does it write manifest.json to each store. A failing
 * put throws out of the loops, so no new manifest.json is written, though files already put stay
 * replaced. Each store's endpoint comes from its environment variable when that is set, else from
 * the constants here.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Amazon.Runtime;
using Amazon.S3;
using Amazon.S3.Model;

namespace DraveVel.Core;

/// <summary>Publishes the local modpack folder to both stores, manifest.json last.</summary>
public static class ModpackUploader
{
    /// <summary>
    /// Both stores use this one bucket name, and each file's key is its manifest path.
    /// </summary>
    public const string Bucket = "ci-modpack";
    public const string R2Endpoint = "https://ci-modpack.r2.cloudflarestorage.com";
    public const string OvhEndpoint = "https://s3.gra.io.cloud.ovh.net";

    /// <summary>The folder of the located modpack module, or null.</summary>
    public static string? ModuleDirectory(string? gamePath, string? steamPath) =>
        GameLocator.IsGameRoot(gamePath) ? GameLocator.LocateModpack(gamePath!, steamPath)?.Module.Path : null;

    /// <summary>
    /// Returns the manifest it published. Progress gets one line per store per file, as "store:
    /// key", then one line per store for manifest.json.
    /// </summary>
    public static async Task<ModpackManifest> UploadAsync(string moduleRoot, R2Credentials r2, R2Credentials ovh,
        IProgress<string>? progress, CancellationToken cancellationToken)
    {
        // The manifest is built before any client exists, so a module without a version fails
        // without contacting either store.
        var manifest = await BuildManifestAsync(moduleRoot, cancellationToken).ConfigureAwait(false);
        // The endpoint is DRAVEVEL_R2_ENDPOINT or DRAVEVEL_OVH_ENDPOINT when set, else the
        // built-in constant. Both clients are disposed when the method ends, also on failure.
        using var r2Client = Client(r2, "DRAVEVEL_R2_ENDPOINT", R2Endpoint);
        using var ovhClient = Client(ovh, "DRAVEVEL_OVH_ENDPOINT", OvhEndpoint);
        var stores = new[] { (Name: "R2", Client: r2Client), (Name: "OVH", Client: ovhClient) };

        // Files go in the manifest's ordinal path order, each to R2 and then to OVH, so a failure
        // stops every later put.
        foreach (var file in manifest.Files)
            foreach (var store in stores)
            {
                progress?.Report(store.Name + ": " + file.Path);
                // Manifest paths use '/', so they are turned back into the local separator to find
                // the file on disk.
                await store.Client.PutObjectAsync(new PutObjectRequest
                {
                    BucketName = Bucket,
                    Key = file.Path,
                    FilePath = Path.Combine(moduleRoot, file.Path.Replace('/', Path.DirectorySeparatorChar))
                }, cancellationToken).ConfigureAwait(false);
            }

        // Only now, with every file in both stores, does the live feed name the new version.
        string json = JsonSerializer.Serialize(manifest, JsonFile.Options);
        foreach (var store in stores)
        {
            progress?.Report(store.Name + ": manifest.json");
            await store.Client.PutObjectAsync(new PutObjectRequest
            {
                BucketName = Bucket,
                Key = "manifest.json",
                ContentBody = json,
                ContentType = "application/json"
            }, cancellationToken).ConfigureAwait(false);
        }
        return manifest;
    }

    /// <summary>
    /// The version comes from the module's SubModule.xml as read by GameLocator.ReadModule. Notes
    /// stay empty.
    /// </summary>
    private static async Task<ModpackManifest> BuildManifestAsync(string moduleRoot, CancellationToken cancellationToken)
    {
        var module = GameLocator.ReadModule(moduleRoot);
        if (module == null || string.IsNullOrWhiteSpace(module.Version))
            throw new ManifestException("The modpack folder has no SubModule.xml with a version.");
        var files = new List<RecordedFile>();
        // Ordinal ordering keeps the file list in the same order from run to run, whatever the
        // culture.
        foreach (var path in Directory.GetFiles(moduleRoot, "*", SearchOption.AllDirectories).OrderBy(path => path, StringComparer.Ordinal))
        {
            await using var stream = File.OpenRead(path);
            // Size is taken from the stream's Length after hashing. The lowercase hex form has 64
            // characters, which ManifestClient.Parse accepts.
            byte[] hash = await SHA256.HashDataAsync(stream, cancellationToken).ConfigureAwait(false);
            files.Add(new RecordedFile
            {
                Path = Path.GetRelativePath(moduleRoot, path).Replace(Path.DirectorySeparatorChar, '/'),
                Size = stream.Length,
                Sha256 = Convert.ToHexString(hash).ToLowerInvariant()
            });
        }
        // PublishedAt is stamped when the manifest is built, before any file is uploaded.
        return new ModpackManifest { Version = module.Version, PublishedAt = DateTimeOffset.UtcNow, Files = files };
    }

    /// <summary>
    /// Path-style addressing keeps the bucket in the URL path instead of the host name. Checksums
    /// are computed and validated only when an operation requires them.
    /// </summary>
    private static AmazonS3Client Client(R2Credentials keys, string variable, string fallback)
    {
        return new AmazonS3Client(new BasicAWSCredentials(keys.AccessKeyId, keys.SecretAccessKey), new AmazonS3Config
        {
            ServiceURL = FeedAddress.Resolve(variable, fallback),
            ForcePathStyle = true,
            AuthenticationRegion = "auto",
            RequestChecksumCalculation = RequestChecksumCalculation.WHEN_REQUIRED,
            ResponseChecksumValidation = ResponseChecksumValidation.WHEN_REQUIRED
        });
    }
}
