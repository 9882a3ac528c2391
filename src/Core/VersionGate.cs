/*
 * Decides whether Play can be used from one snapshot of launcher state. GateInput gathers the
 * flags and versions. VersionGate.Block checks them in a fixed priority and returns the first
 * PlayBlock that applies, and GateDecision wraps that result, with CanPlay true only for
 * PlayBlock.None.
 */
namespace DraveVel.Core;

public enum PlayBlock
{
    None,
    Busy,
    NoGame,
    NoFeed,
    AlreadyRunning,
    Checking,
    NotInstalled,
    Offline,
    UpdateRequired,
    FilesChanged,
    GameVersionMismatch
}

public sealed class GateInput
{
    public bool FeedConfigured { get; set; }
    public bool GameFound { get; set; }
    public bool CheckCompleted { get; set; }
    public bool CheckSucceeded { get; set; }
    public string? CheckError { get; set; }
    public bool RequireOnlineCheck { get; set; }
    public string? InstalledVersion { get; set; }
    public string? RemoteVersion { get; set; }
    public bool? FilesIntact { get; set; }
    public string? InstalledGameVersion { get; set; }
    public string? RequiredGameVersion { get; set; }
    public bool Busy { get; set; }
    public bool GameRunning { get; set; }
    public bool JustLaunched { get; set; }
}

public sealed class GateDecision
{
    public GateDecision(PlayBlock block) => Block = block;

    public PlayBlock Block { get; }
    public bool CanPlay => Block == PlayBlock.None;
}

/// <summary>Decides whether Play is allowed, and what blocks it; the first rule that applies wins.</summary>
public static class VersionGate
{
    public static GateDecision Decide(GateInput input) => new(Block(input));

    private static PlayBlock Block(GateInput input)
    {
        if (input.Busy) return PlayBlock.Busy;
        if (!input.GameFound) return PlayBlock.NoGame;
        if (!input.FeedConfigured) return PlayBlock.NoFeed;
        if (input.GameRunning || input.JustLaunched) return PlayBlock.AlreadyRunning;
        if (!input.CheckCompleted) return PlayBlock.Checking;
        // With no installed version, a successful check means the pack is missing, and a failed
        // check reports Offline.
        if (string.IsNullOrEmpty(input.InstalledVersion))
            return input.CheckSucceeded ? PlayBlock.NotInstalled : PlayBlock.Offline;
        // Compared only after a successful check, so a RemoteVersion left from a failed check is
        // ignored. The ordinal comparison makes "V1" and "v1" different versions.
        if (input.CheckSucceeded && !string.Equals(input.RemoteVersion, input.InstalledVersion, System.StringComparison.Ordinal))
            return PlayBlock.UpdateRequired;
        // A null FilesIntact means the state is unknown and does not block. This rule applies
        // offline as well.
        if (input.FilesIntact == false) return PlayBlock.FilesChanged;
        // A failed check with an installed version blocks only when the settings require the
        // online check.
        if (!input.CheckSucceeded && input.RequireOnlineCheck) return PlayBlock.Offline;
        // Both game versions must be known before they are compared; when either is missing, Play
        // is allowed.
        if (!string.IsNullOrEmpty(input.InstalledGameVersion) && !string.IsNullOrEmpty(input.RequiredGameVersion)
            && input.InstalledGameVersion != input.RequiredGameVersion)
            return PlayBlock.GameVersionMismatch;
        return PlayBlock.None;
    }
}
