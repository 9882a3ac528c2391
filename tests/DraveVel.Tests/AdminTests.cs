/*
 * Tests the admin side of the launcher: the admin password check, the credential store for the two
 * upload stores, and ModpackUploader. The upload test starts a local S3-compatible server process
 * and points both store endpoints at it through environment variables. It then creates the bucket,
 * uploads a sandbox modpack and reads back the manifest and every file to compare hashes and
 * bytes. The failure test points both endpoints at a free port with nothing listening and checks
 * that no progress line mentions manifest.json.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using Amazon.Runtime;
using Amazon.S3;
using Amazon.S3.Model;
using DraveVel.Core;
using Xunit;

namespace DraveVel.Tests;

public class AdminTests
{
    [Fact]
    public void OnlyTheRightAdminPasswordOpensThePanel()
    {
        Assert.True(AdminPassword.Verify("vel-admin-keys"));
        // A trailing space makes the password wrong, so the input is not trimmed before the check.
        Assert.False(AdminPassword.Verify("vel-admin-keys "));
        Assert.False(AdminPassword.Verify("wrong"));
        Assert.False(AdminPassword.Verify(""));
        Assert.False(AdminPassword.Verify(null));
    }

    [Fact]
    public void KeyStoreKeepsCompletePairsOnly()
    {
        using var box = new Sandbox(steam: false);
        Assert.Null(R2CredentialStore.TryLoad());
        Assert.False(R2CredentialStore.Exists);

        R2CredentialStore.Save(new R2Credentials { AccessKeyId = "r2-id", SecretAccessKey = "r2-secret" });
        // A blank secret still leaves a saved OVH file, so OvhExists is true, but TryLoadOvh
        // rejects the pair as incomplete.
        R2CredentialStore.SaveOvh(new R2Credentials { AccessKeyId = "ovh-id", SecretAccessKey = " " });
        Assert.True(R2CredentialStore.Exists && R2CredentialStore.OvhExists);
        Assert.Equal("r2-secret", R2CredentialStore.TryLoad()!.SecretAccessKey);
        Assert.Null(R2CredentialStore.TryLoadOvh());
        // After the saved file is corrupted, TryLoad gives null instead of throwing.
        File.WriteAllText(LauncherPaths.DataFile("r2.json"), "{ not json");
        Assert.Null(R2CredentialStore.TryLoad());

        Environment.SetEnvironmentVariable("R2_ACCESS_KEY_ID", "env-id");
        // With only the key id set, the import gives nothing; both variables are needed.
        Assert.Null(R2CredentialStore.TryImportEnvironment());
        Environment.SetEnvironmentVariable("R2_SECRET_ACCESS_KEY", "env-secret");
        Assert.Equal("env-id", R2CredentialStore.TryImportEnvironment()!.AccessKeyId);
    }

    [Fact]
    public async Task UploadPutsThePackAndThenItsManifestIntoBothStores()
    {
        using var box = new Sandbox(packVersion: "v1.4.0");
        int port = WebHost.FreePort();
        // The server listens on a free loopback port, and its output is redirected so it does not
        // mix with the test output.
        using var moto = Process.Start(new ProcessStartInfo("moto_server", $"-H 127.0.0.1 -p {port}") { RedirectStandardError = true, RedirectStandardOutput = true })!;
        try
        {
            // Waits until the server accepts TCP connections before sending any request.
            await Sandbox.Until(() => CanConnect(port));
            Environment.SetEnvironmentVariable("DRAVEVEL_R2_ENDPOINT", $"http://127.0.0.1:{port}");
            // The trailing slash checks that a differently written endpoint still reaches the same
            // server.
            Environment.SetEnvironmentVariable("DRAVEVEL_OVH_ENDPOINT", $"http://127.0.0.1:{port}/");
            var keys = new R2Credentials { AccessKeyId = "test-id", SecretAccessKey = "test-secret" };
            using var s3 = new AmazonS3Client(new BasicAWSCredentials(keys.AccessKeyId, keys.SecretAccessKey),
                new AmazonS3Config { ServiceURL = $"http://127.0.0.1:{port}", ForcePathStyle = true, AuthenticationRegion = "us-east-1" });
            // UploadAsync never creates the bucket, so the test creates it first.
            await s3.PutBucketAsync("ci-modpack");
            string module = ModpackUploader.ModuleDirectory(box.Game, box.Steam)!;
            Assert.Equal(box.Workshop, module);

            // The same keys serve both stores. Here both stores are one server and one bucket, so
            // each key is written twice.
            var published = await ModpackUploader.UploadAsync(module, keys, keys, null, CancellationToken.None);

            using var got = await s3.GetObjectAsync("ci-modpack", "manifest.json");
            using var reader = new StreamReader(got.ResponseStream);
            var manifest = ManifestClient.Parse(await reader.ReadToEndAsync());
            Assert.Equal(("v1.4.0", "v1.4.0"), (published.Version, manifest.Version));
            // The sandbox pack holds three files. Both sides are compared in ordinal order.
            Assert.Equal(new[] { "ModuleData/items.xml", "SubModule.xml", "bin/Win64_Shipping_Client/CI.dll" }, manifest.Files.Select(file => file.Path).OrderBy(path => path, StringComparer.Ordinal));
            foreach (var file in manifest.Files)
            {
                byte[] local = await File.ReadAllBytesAsync(Path.Combine(module, file.Path));
                // Compared without case, because the uploader writes lowercase hex and
                // Convert.ToHexString gives uppercase.
                Assert.Equal(Convert.ToHexString(SHA256.HashData(local)), file.Sha256, ignoreCase: true);
                using var stored = await s3.GetObjectAsync("ci-modpack", file.Path);
                using var bytes = new MemoryStream();
                await stored.ResponseStream.CopyToAsync(bytes);
                Assert.Equal(local, bytes.ToArray());
            }
        }
        finally
        {
            // Kill(true) ends the whole process tree, so the server does not outlive a failing
            // test.
            moto.Kill(true);
            moto.WaitForExit();
        }
    }

    [Fact]
    public async Task AFailedUploadNeverWritesTheManifest()
    {
        using var box = new Sandbox(packVersion: "v1.4.0");
        int port = WebHost.FreePort();
        // Nothing listens on this free port, so the first put fails.
        Environment.SetEnvironmentVariable("DRAVEVEL_R2_ENDPOINT", $"http://127.0.0.1:{port}");
        Environment.SetEnvironmentVariable("DRAVEVEL_OVH_ENDPOINT", $"http://127.0.0.1:{port}");
        var keys = new R2Credentials { AccessKeyId = "test-id", SecretAccessKey = "test-secret" };
        var said = new System.Collections.Concurrent.ConcurrentQueue<string>();

        // Any exception type is accepted, because only the absence of a manifest put is under
        // test.
        await Assert.ThrowsAnyAsync<Exception>(() => ModpackUploader.UploadAsync(box.Workshop, keys, keys, new SyncProgress(said.Enqueue), CancellationToken.None));

        Assert.DoesNotContain(said, text => text.Contains("manifest.json"));
    }

    /// <summary>
    /// Reports at once on the calling thread. Progress&lt;T&gt; posts reports asynchronously, so
    /// the assertion could run before they arrive.
    /// </summary>
    private sealed class SyncProgress(Action<string> report) : IProgress<string>
    {
        public void Report(string value) => report(value);
    }

    /// <summary>
    /// Returns false while the port still refuses connections.
    /// </summary>
    private static bool CanConnect(int port)
    {
        try
        {
            using var client = new TcpClient();
            client.Connect("127.0.0.1", port);
            return true;
        }
        catch (SocketException)
        {
            return false;
        }
    }
}
