namespace DraveVel.Core;

/// <summary>The platform the launcher runs on; the UI picks its Steam help texts with it.</summary>
public static class OperatingSystem
{
    public static bool IsWindows() => System.OperatingSystem.IsWindows();

    public static bool IsLinux() => System.OperatingSystem.IsLinux();

    public static bool IsMacOS() => System.OperatingSystem.IsMacOS();
}
