using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

using DraveVel.Core;

namespace DraveVel
{
    /// <summary>
    /// Entry point. When started by the game, relaunches itself as its own
    /// process and exits (see <see cref="DetachFromTheGame"/>).
    /// </summary>
    internal static class Program
    {
        [STAThread]
        public static void Main()
        {
            LauncherPaths.RememberExecutable();

            // Only returns when the relaunch actually started; if detaching fails, this copy runs
            // the UI itself.
            if (StartedByTheGame() && DetachFromTheGame()) return;

            var app = new App();
            app.InitializeComponent();
            app.Run(new MainWindow());
        }

        /// <summary>True when the game spawned us — our parent process is the game itself.</summary>
        private static bool StartedByTheGame()
        {
            // Any failure reading the parent (access denied, parent already exited) counts as not
            // started by the game.
            try
            {
                var info = new ProcessBasicInformation();
                // Information class 0 asks for the basic process information; a non-zero status
                // means the struct was not filled.
                if (NtQueryInformationProcess(
                        Process.GetCurrentProcess().Handle, 0, ref info, Marshal.SizeOf(typeof(ProcessBasicInformation)), out int _) != 0)
                {
                    return false;
                }

                // The parent id may already belong to a different process if the parent exited and
                // the id was reused.
                using (var parent = Process.GetProcessById(info.InheritedFromUniqueProcessId.ToInt32()))
                {
                    return GameLauncher.IsGameProcessName(parent.ProcessName);
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Starts a second copy of ourselves through the shell, which makes the OS
        /// the new copy's parent instead of the game, then returns true so the
        /// caller can let this copy go.
        /// </summary>
        private static bool DetachFromTheGame()
        {
            string exe = LauncherPaths.CurrentExecutable();
            if (string.IsNullOrWhiteSpace(exe) || !File.Exists(exe)) return false;

            // Starting through explorer.exe makes the shell the parent, so this launcher no longer
            // counts as a child of the game.
            Process.Start(new ProcessStartInfo
            {
                FileName = "explorer.exe",
                Arguments = "\"" + exe + "\"",
                UseShellExecute = false,
            });
            // Returns true once Process.Start has run, without waiting to see whether the new copy
            // started.
            return true;
        }

        [DllImport("ntdll.dll")]
        private static extern int NtQueryInformationProcess(IntPtr processHandle, int processInformationClass,
                                                            ref ProcessBasicInformation processInformation,
                                                            int processInformationLength, out int returnLength);

        /// <summary>
        /// The field order and pointer-sized fields must match the native layout, or the parent id
        /// is read from the wrong offset.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct ProcessBasicInformation
        {
            public IntPtr Reserved1;
            public IntPtr PebBaseAddress;
            public IntPtr Reserved2_0;
            public IntPtr Reserved2_1;
            public IntPtr UniqueProcessId;
            public IntPtr InheritedFromUniqueProcessId;
        }
    }
}
