using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace DraveVel.Core;

/// <summary>A module folder as its SubModule.xml describes it.</summary>
public sealed class InstalledModule
{
    public string Id { get; init; } = "";
    public string Name { get; init; } = "";
    public string Version { get; init; } = "";
    public string Path { get; init; } = "";
    internal bool Official { get; init; }
}

/// <summary>The game folder, the Steam folder above it (if any) and the modules found in it.</summary>
public sealed class GameLocation
{
    public string GamePath { get; init; } = "";
    public string? SteamPath { get; init; }
    public IReadOnlyList<InstalledModule> Modules { get; init; } = Array.Empty<InstalledModule>();
}

public sealed class LocateResult
{
    public bool Ok => Location != null;
    public GameLocation? Location { get; init; }
    public string Error { get; init; } = "";
}

/// <summary>The modpack module where it was found.</summary>
public sealed class ModpackLocation
{
    public InstalledModule Module { get; init; } = new();
}

/// <summary>Where the modpack is installed: the workshop item folder or Modules/CI_EVENT.</summary>
public sealed class InstallTarget
{
    public string Root { get; init; } = "";
    public bool Workshop { get; init; }

    /// <summary>A manifest path ("/"-separated, relative) as a path relative to Root.</summary>
    public string Map(string path)
    {
        // Both separators are mapped, so a manifest written with '/' or '\' resolves the same on
        // every platform.
        string local = path.Replace('/', System.IO.Path.DirectorySeparatorChar).Replace('\\', System.IO.Path.DirectorySeparatorChar);
        // Empty, rooted and ".." paths are rejected so no file can land outside Root. For example,
        // "bin/../../x.dll" throws.
        if (local.Length == 0 || System.IO.Path.IsPathRooted(local)
            || local.Split(System.IO.Path.DirectorySeparatorChar).Any(part => part == ".."))
            throw new ManifestException("The manifest names a file outside the modpack folder: " + path);
        return local;
    }
}

/// <summary>Finds Steam, its libraries, the game and its modules on disk.</summary>
public static class GameLocator
{
    public const string GameFolder = "Mount & Blade II Bannerlord";
    public const string ModpackId = "CI_EVENT";
    public const string WorkshopItem = "3245522442";
    private const string GameAppId = "261550";

    public const string FolderMissing = "That folder doesn't exist.";
    public const string NotSteam = "Select your Steam folder — the one that contains steam.exe.";
    public const string NoGame = "Steam is there, but Bannerlord isn't installed in its libraries. Install the game on Steam, then select the folder again.";

    /// <summary>The system's Steam folder, only when it exists.</summary>
    public static string? TryReadSteamInstall()
    {
        var candidates = new List<string?>();
        if (System.OperatingSystem.IsWindows())
        {
            try
            {
                using var key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Valve\Steam");
                // The value can be missing; null and blank candidates are skipped below.
                candidates.Add(key?.GetValue("SteamPath") as string);
            }
            catch (Exception e) when (e is System.Security.SecurityException or UnauthorizedAccessException or IOException)
            {
            }
        }
        else
        {
            string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile, Environment.SpecialFolderOption.DoNotVerify);
            if (System.OperatingSystem.IsMacOS())
                candidates.Add(System.IO.Path.Combine(home, "Library", "Application Support", "Steam"));
            else
            {
                candidates.Add(System.IO.Path.Combine(home, ".steam", "steam"));
                candidates.Add(System.IO.Path.Combine(home, ".local", "share", "Steam"));
            }
        }
        // The first existing folder wins, so on Linux ~/.steam/steam is preferred over
        // ~/.local/share/Steam.
        return candidates.FirstOrDefault(path => !string.IsNullOrWhiteSpace(path) && Directory.Exists(path));
    }

    /// <summary>True when the executable lies inside a Steam library's steamapps folder.</summary>
    public static bool IsBundledInSteam(string? exe) => LibraryOf(exe) != null;

    public static bool IsGameRoot(string? path)
    {
        if (string.IsNullOrWhiteSpace(path)) return false;
        // A folder counts as a game root only when it has both the client executable and Native's
        // SubModule.xml.
        return File.Exists(System.IO.Path.Combine(path, "bin", "Win64_Shipping_Client", "Bannerlord.exe"))
            && File.Exists(System.IO.Path.Combine(path, "Modules", "Native", "SubModule.xml"));
    }

    /// <summary>A Steam root finds the game in any of its libraries; a game root is taken as it is.</summary>
    public static LocateResult Locate(string path)
    {
        if (string.IsNullOrWhiteSpace(path) || !Directory.Exists(path)) return new LocateResult { Error = FolderMissing };
        string full = System.IO.Path.GetFullPath(path);
        // A game root is tested before a Steam root. The Steam path is the nearest Steam root
        // above it and may be null.
        if (IsGameRoot(full)) return Found(full, SteamRootAbove(full));
        if (!IsSteamRoot(full)) return new LocateResult { Error = NotSteam };
        // Libraries are tried in order with the Steam root first, and the first one holding the
        // game wins.
        string? game = Libraries(full).Select(GameIn).FirstOrDefault(IsGameRoot);
        return game == null ? new LocateResult { Error = NoGame } : Found(game, full);
    }

    /// <summary>The game from the launcher's own place when it is bundled, else from the system's Steam.</summary>
    public static GameLocation? TryFind()
    {
        // Null unless the launcher's own executable sits somewhere below a steamapps folder.
        string? library = LibraryOf(LauncherPaths.CurrentExecutable());
        if (library != null)
        {
            // That library may be the Steam root itself or another library, whose game folder is
            // then tried directly.
            var bundled = Locate(IsSteamRoot(library) ? library : GameIn(library));
            if (bundled.Ok) return bundled.Location;
        }
        string? steam = TryReadSteamInstall();
        // Reached when the launcher is not bundled or its bundled location held no game.
        return steam == null ? null : Locate(steam).Location;
    }

    public static string? ReadNativeVersion(string gamePath) =>
        ReadModule(System.IO.Path.Combine(gamePath, "Modules", "Native"))?.Version;

    /// <summary>The modpack from its workshop item folder in any library first, else from Modules/CI_EVENT.</summary>
    public static ModpackLocation? LocateModpack(string gamePath, string? steamPath)
    {
        // A workshop item in any library wins over Modules/CI_EVENT. A folder whose Id is not the
        // modpack's is passed over.
        var module = WorkshopItems(gamePath, steamPath).Select(ReadModule)
                         .FirstOrDefault(found => found != null && IsModpack(found))
                     ?? ReadModule(ModulesModpack(gamePath));
        // The Modules fallback also has to carry the modpack's Id.
        return module != null && IsModpack(module) ? new ModpackLocation { Module = module } : null;
    }

    /// <summary>The non-official modules of the game and the workshop, each id once, ordered by name.</summary>
    public static IReadOnlyList<InstalledModule> ListLaunchModules(string gamePath, string? steamPath)
    {
        // The game's Modules come before workshop folders, so DistinctBy keeps the game's copy
        // when both share an id.
        var folders = SubFolders(System.IO.Path.Combine(gamePath, "Modules"))
            .Concat(Libraries(gamePath, steamPath).SelectMany(library => SubFolders(WorkshopContent(library))));
        return folders.Select(ReadModule)
            .OfType<InstalledModule>()
            .Where(module => !module.Official && module.Id.Length > 0)
            .DistinctBy(module => module.Id, StringComparer.OrdinalIgnoreCase)
            .OrderBy(module => module.Name, StringComparer.OrdinalIgnoreCase)
            .ToList();
    }

    /// <summary>The workshop item folder when it exists, else Modules/CI_EVENT.</summary>
    public static InstallTarget ChooseInstallTarget(string? gamePath, string? steamPath)
    {
        // The first workshop item folder that exists wins. Otherwise the target is
        // Modules/CI_EVENT, which need not exist yet.
        string? workshop = WorkshopItems(gamePath ?? "", steamPath).FirstOrDefault(Directory.Exists);
        return workshop != null
            ? new InstallTarget { Root = workshop, Workshop = true }
            : new InstallTarget { Root = ModulesModpack(gamePath ?? "") };
    }

    internal static InstalledModule? ReadModule(string folder)
    {
        string file = System.IO.Path.Combine(folder, "SubModule.xml");
        if (!File.Exists(file)) return null;
        try
        {
            var root = XDocument.Load(file).Root;
            // Each value comes from the element's "value" attribute. A missing element or
            // attribute gives "".
            string Value(string name) => root?.Element(name)?.Attribute("value")?.Value?.Trim() ?? "";
            return new InstalledModule
            {
                Id = Value("Id"),
                Name = Value("Name"),
                Version = Value("Version"),
                Path = folder,
                Official = Value("Official").Equals("true", StringComparison.OrdinalIgnoreCase)
            };
        }
        catch (Exception e) when (e is System.Xml.XmlException or IOException or UnauthorizedAccessException)
        {
            // A malformed or unreadable SubModule.xml counts as no module, so one bad folder
            // doesn't stop a listing.
            return null;
        }
    }

    private static LocateResult Found(string game, string? steam) => new()
    {
        Location = new GameLocation
        {
            GamePath = game,
            SteamPath = steam,
            Modules = SubFolders(System.IO.Path.Combine(game, "Modules")).Select(ReadModule).OfType<InstalledModule>().ToList()
        }
    };

    private static bool IsModpack(InstalledModule module) => module.Id.Equals(ModpackId, StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// A Steam root needs steamapps plus the Windows, Linux or macOS Steam client entry.
    /// </summary>
    private static bool IsSteamRoot(string path) =>
        Directory.Exists(System.IO.Path.Combine(path, "steamapps"))
        && (File.Exists(System.IO.Path.Combine(path, "steam.exe")) || File.Exists(System.IO.Path.Combine(path, "steam.sh"))
            || Directory.Exists(System.IO.Path.Combine(path, "Steam.app")));

    private static string? SteamRootAbove(string path)
    {
        // The search starts at the parent, so the path itself is never taken as its own Steam
        // root.
        for (var folder = Directory.GetParent(path); folder != null; folder = folder.Parent)
            if (IsSteamRoot(folder.FullName)) return folder.FullName;
        return null;
    }

    /// <summary>The library whose steamapps folder holds the path, or null.</summary>
    private static string? LibraryOf(string? path)
    {
        if (string.IsNullOrWhiteSpace(path)) return null;
        // The walk starts at the file's folder and stops below the top so folder.Parent is never
        // null on return. For example, D:\Lib\steamapps\common\X\a.exe gives D:\Lib.
        for (var folder = Directory.GetParent(System.IO.Path.GetFullPath(path)); folder?.Parent != null; folder = folder.Parent)
            if (folder.Name.Equals("steamapps", StringComparison.OrdinalIgnoreCase)) return folder.Parent.FullName;
        return null;
    }

    /// <summary>A Steam root's libraries: the root itself plus each "path" in libraryfolders.vdf.</summary>
    private static IReadOnlyList<string> Libraries(string steamRoot)
    {
        var libraries = new List<string> { steamRoot };
        string vdf = System.IO.Path.Combine(steamRoot, "steamapps", "libraryfolders.vdf");
        try
        {
            if (File.Exists(vdf))
                foreach (Match match in Regex.Matches(File.ReadAllText(vdf), "\"path\"\\s+\"((?:[^\"\\\\]|\\\\.)*)\""))
                    libraries.Add(match.Groups[1].Value.Replace("\\\\", "\\"));
        }
        catch (IOException)
        {
        }
        // Duplicates are removed ignoring case, and the Steam root stays first.
        return libraries.Distinct(StringComparer.OrdinalIgnoreCase).ToList();
    }

    /// <summary>The libraries of the Steam folder plus the one the game sits in.</summary>
    private static IEnumerable<string> Libraries(string gamePath, string? steamPath)
    {
        var libraries = string.IsNullOrWhiteSpace(steamPath) ? new List<string>() : Libraries(steamPath).ToList();
        string? own = LibraryOf(gamePath);
        // The game's own library goes last, so libraries from the Steam folder are searched first.
        if (own != null) libraries.Add(own);
        return libraries.Distinct(StringComparer.OrdinalIgnoreCase);
    }

    private static string GameIn(string library) => System.IO.Path.Combine(library, "steamapps", "common", GameFolder);

    private static string WorkshopContent(string library) =>
        System.IO.Path.Combine(library, "steamapps", "workshop", "content", GameAppId);

    private static IEnumerable<string> WorkshopItems(string gamePath, string? steamPath) =>
        Libraries(gamePath, steamPath).Select(library => System.IO.Path.Combine(WorkshopContent(library), WorkshopItem));

    private static string ModulesModpack(string gamePath) => System.IO.Path.Combine(gamePath, "Modules", ModpackId);

    private static IEnumerable<string> SubFolders(string path)
    {
        try
        {
            // Ordinal ordering keeps module and workshop lists in the same order on every run.
            return Directory.Exists(path) ? Directory.GetDirectories(path).OrderBy(folder => folder, StringComparer.Ordinal).ToArray() : Array.Empty<string>();
        }
        catch (Exception e) when (e is IOException or UnauthorizedAccessException)
        {
            return Array.Empty<string>();
        }
    }
}
