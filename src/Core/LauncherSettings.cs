using System.Collections.Generic;

namespace DraveVel.Core;

/// <summary>What the player chose, kept in settings.json.</summary>
public sealed class LauncherSettings
{
    public string? SteamPath { get; set; }
    public string? GamePath { get; set; }
    public string Language { get; set; } = "en";
    public int DownloadConcurrency { get; set; } = 4;
    public bool RequireOnlineCheck { get; set; } = true;
    public List<string> SelectedModuleIds { get; set; } = new();
    public List<string> FavouriteModuleIds { get; set; } = new();
}

public static class LauncherSettingsStore
{
    private static string FilePath => LauncherPaths.DataFile("settings.json");

    /// <summary>The saved settings; a missing or unreadable file gives the defaults.</summary>
    public static LauncherSettings Load() => JsonFile.Read<LauncherSettings>(FilePath) ?? new LauncherSettings();

    public static void Save(LauncherSettings settings) => JsonFile.Write(FilePath, settings);
}
