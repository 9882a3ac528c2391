using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace DraveVel.Core;

/// <summary>What the last install wrote, kept in install.json.</summary>
public sealed class InstallRecord
{
    public string Version { get; set; } = "";
    public string ManifestUrl { get; set; } = "";
    public string GamePath { get; set; } = "";
    public List<RecordedFile> Files { get; set; } = new();
}

/// <summary>A file of the pack with its size and SHA-256: in a manifest its path is "/"-separated, in an install record relative to the install root.</summary>
public sealed class RecordedFile
{
    public string Path { get; set; } = "";
    public long Size { get; set; }
    public string Sha256 { get; set; } = "";
}

public static class InstallRecordStore
{
    private static string FilePath => LauncherPaths.DataFile("install.json");

    public static void Save(InstallRecord record) => JsonFile.Write(FilePath, record);

    /// <summary>The saved record when it belongs to this root, else null.</summary>
    public static InstallRecord? TryLoad(string root)
    {
        var record = JsonFile.Read<InstallRecord>(FilePath);
        return record != null && SamePath(record.GamePath, root) ? record : null;
    }

    /// <summary>True only when every recorded file exists under root with its recorded size.</summary>
    public static bool FilesMatchSizes(string root, InstallRecord record) =>
        (record.Files ?? new List<RecordedFile>()).All(file =>
        {
            var info = new FileInfo(System.IO.Path.Combine(root, file.Path));
            return info.Exists && info.Length == file.Size;
        });

    private static bool SamePath(string? a, string? b)
    {
        if (string.IsNullOrWhiteSpace(a) || string.IsNullOrWhiteSpace(b)) return false;
        static string Full(string path) => System.IO.Path.TrimEndingDirectorySeparator(System.IO.Path.GetFullPath(path));
        return string.Equals(Full(a), Full(b), OperatingSystem.IsWindows() ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
    }
}
