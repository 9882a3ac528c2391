using System;
using System.IO;

namespace DraveVel.Core;

/// <summary>Timestamped lines appended to launcher.log in the data folder.</summary>
public static class Log
{
    private static readonly object Gate = new();

    public static void Info(string message) => Write("INFO", message);

    public static void Error(string message, Exception error) => Write("ERROR", message + ": " + error);

    private static void Write(string level, string message)
    {
        // Logging never throws into the caller: a log that can't be written is skipped.
        try
        {
            lock (Gate)
            {
                Directory.CreateDirectory(LauncherPaths.DataDirectory);
                File.AppendAllText(LauncherPaths.DataFile("launcher.log"),
                    DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + level + " " + message + Environment.NewLine);
            }
        }
        catch
        {
        }
    }
}
