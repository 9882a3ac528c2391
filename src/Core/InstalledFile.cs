using System.IO;

namespace DraveVel.Core;

public static class InstalledFile
{
    /// <summary>True for a Windows sharing (32) or lock (33) violation: another program holds the file.</summary>
    public static bool IsLocked(IOException error) => (error.HResult & 0xFFFF) is 32 or 33;
}
