using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace DraveVel.Core;

/// <summary>The admin panel's password: only its SHA-256 is kept in the code.</summary>
public static class AdminPassword
{
    /// <summary>Lower-case hex SHA-256 of the UTF-8 password; the README says how to set a new one.</summary>
    private const string Hash = "79aa7bf83270aef1dc0cc230b209db9cebb3dc83268784aa223f611cfa60b2d2";

    public static bool Verify(string? password)
    {
        if (string.IsNullOrWhiteSpace(password)) return false;
        byte[] typed = SHA256.HashData(Encoding.UTF8.GetBytes(password));
        return CryptographicOperations.FixedTimeEquals(typed, Convert.FromHexString(Hash));
    }
}

/// <summary>An S3 key pair for one of the two stores.</summary>
public sealed class R2Credentials
{
    public string AccessKeyId { get; set; } = "";
    public string SecretAccessKey { get; set; } = "";
    public bool IsComplete => !string.IsNullOrWhiteSpace(AccessKeyId) && !string.IsNullOrWhiteSpace(SecretAccessKey);
}

/// <summary>The admin's keys: r2.json and ovh.json in the data folder.</summary>
public static class R2CredentialStore
{
    private static string R2File => LauncherPaths.DataFile("r2.json");
    private static string OvhFile => LauncherPaths.DataFile("ovh.json");

    public static bool Exists => File.Exists(R2File);
    public static bool OvhExists => File.Exists(OvhFile);

    public static R2Credentials? TryLoad() => Complete(JsonFile.Read<R2Credentials>(R2File));
    public static R2Credentials? TryLoadOvh() => Complete(JsonFile.Read<R2Credentials>(OvhFile));

    public static void Save(R2Credentials credentials) => JsonFile.Write(R2File, credentials);
    public static void SaveOvh(R2Credentials credentials) => JsonFile.Write(OvhFile, credentials);

    /// <summary>The R2 keys from R2_ACCESS_KEY_ID and R2_SECRET_ACCESS_KEY, or null when either is missing.</summary>
    public static R2Credentials? TryImportEnvironment() => Complete(new R2Credentials
    {
        AccessKeyId = Environment.GetEnvironmentVariable("R2_ACCESS_KEY_ID")?.Trim() ?? "",
        SecretAccessKey = Environment.GetEnvironmentVariable("R2_SECRET_ACCESS_KEY")?.Trim() ?? ""
    });

    private static R2Credentials? Complete(R2Credentials? credentials) => credentials is { IsComplete: true } ? credentials : null;
}
