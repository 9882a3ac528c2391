using System;
using System.IO;

namespace DraveVel.Core;

/// <summary>Where the launcher runs from and where it keeps its files.</summary>
public static class LauncherPaths
{
    private static string? _executable;

    /// <summary>Keeps this process's executable path for later calls.</summary>
    public static void RememberExecutable() => _executable = Environment.ProcessPath;

    public static string CurrentExecutable() => _executable ?? Environment.ProcessPath ?? "";

    /// <summary>The data folder: ApplicationData/DraveVel ($XDG_CONFIG_HOME or ~/.config on Linux).</summary>
    public static string DataDirectory =>
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.DoNotVerify), "DraveVel");

    public static string DataFile(string name) => Path.Combine(DataDirectory, name);
}
