/*
 * Builds the servers page list from two sources: a remote JSON list fetched within a time limit,
 * and servers the player saved locally. CiLiveServers.FetchAsync turns remote rows into
 * ServerEntry objects and drops rows without a name, an address or a usable port.
 * ServerCatalog.TryCreate checks what the player typed, and LoadLocal and SaveLocal keep local
 * entries in servers.json. Merge then joins the two lists, matching entries by port and by host
 * through ServerEndpoint.SameHost.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace DraveVel.Core;

/// <summary>One row of the servers page: a CI server from the list or one the player added (Local).</summary>
public sealed class ServerEntry
{
    public string Name { get; set; } = "";
    public string Address { get; set; } = "";
    public int Port { get; set; }
    public string? Password { get; set; }
    public bool Local { get; set; }
    /// <summary>
    /// False both when the list said offline and when it gave no state; Live tells these apart.
    /// </summary>
    public bool Online { get; set; }
    /// <summary>True when the CI list reported the online state.</summary>
    public bool Live { get; set; }
    public string GameType { get; set; } = "";
    public string Map { get; set; } = "";
    public int? Players { get; set; }
    public int? MaxPlayers { get; set; }
    public string Meta { get; set; } = "";
    /// <summary>
    /// Joined with a plain colon, so an IPv6 address "::1" with port 7210 gives "::1:7210", without
    /// brackets.
    /// </summary>
    public string Endpoint => Address + ":" + Port;
}

public static class ServerEndpoint
{
    /// <summary>Host names compare case-insensitively, IP addresses by value.</summary>
    public static bool SameHost(string? a, string? b)
    {
        string left = (a ?? "").Trim(), right = (b ?? "").Trim();
        // When both sides parse as IP addresses they compare by value, so two different spellings
        // of one IPv6 address match. Otherwise the text is compared without case, so "Host.Net"
        // equals "host.net".
        if (IPAddress.TryParse(left, out var x) && IPAddress.TryParse(right, out var y)) return x.Equals(y);
        return string.Equals(left, right, StringComparison.OrdinalIgnoreCase);
    }
}

/// <summary>The CI server list at DRAVEVEL_SERVERS.</summary>
public static class CiLiveServers
{
    /// <summary>
    /// Used when DRAVEVEL_SERVERS is unset or blank.
    /// </summary>
    public const string DefaultAddress = "https://modpack-site.example/servers.json";
    public static readonly TimeSpan TimeLimit = TimeSpan.FromSeconds(10);

    /// <summary>
    /// Every field is nullable or defaulted, so a row missing any property still deserializes. A
    /// missing port reads as 0 and is filtered out below.
    /// </summary>
    private sealed class Row
    {
        public string? Name { get; set; }
        public string? Address { get; set; }
        public int Port { get; set; }
        public bool? Online { get; set; }
        public string? GameType { get; set; }
        public string? Map { get; set; }
        public int? Players { get; set; }
        public int? MaxPlayers { get; set; }
        public string? Meta { get; set; }
    }

    public static async Task<IReadOnlyList<ServerEntry>> FetchAsync(HttpClient http, CancellationToken cancellationToken)
    {
        string address = FeedAddress.Resolve("DRAVEVEL_SERVERS", DefaultAddress);
        // The linked source cancels on either the caller's token or the 10-second limit.
        using var limit = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
        limit.CancelAfter(TimeLimit);
        List<Row?>? rows;
        try
        {
            using var response = await http.GetAsync(address, limit.Token).ConfigureAwait(false);
            // A non-success status throws HttpRequestException, which is not caught here and
            // reaches the caller.
            response.EnsureSuccessStatusCode();
            // A body of JSON null gives a null list, which is treated as empty below.
            rows = JsonSerializer.Deserialize<List<Row?>>(await response.Content.ReadAsStringAsync(limit.Token).ConfigureAwait(false), JsonFile.Options);
        }
        catch (OperationCanceledException) when (!cancellationToken.IsCancellationRequested)
        {
            // Reached only when the time limit cancelled. A cancellation by the caller propagates
            // as OperationCanceledException.
            throw new TimeoutException("The server list took too long to answer.");
        }
        catch (JsonException e)
        {
            throw new InvalidOperationException("The server list is not valid JSON. " + e.Message, e);
        }
        // Drops null rows, rows with a blank name or address, and ports outside 1..65535. Online
        // is true only for an explicit true, and Live records whether the state was given at all.
        return (rows ?? new List<Row?>())
            .Where(row => row != null && !string.IsNullOrWhiteSpace(row.Name) && !string.IsNullOrWhiteSpace(row.Address) && row.Port is >= 1 and <= 65535)
            .Select(row => new ServerEntry
            {
                Name = row!.Name!.Trim(),
                Address = row.Address!.Trim(),
                Port = row.Port,
                Online = row.Online == true,
                Live = row.Online.HasValue,
                GameType = row.GameType ?? "",
                Map = row.Map ?? "",
                Players = row.Players,
                MaxPlayers = row.MaxPlayers,
                Meta = row.Meta ?? ""
            })
            .ToList();
    }
}

/// <summary>The servers the player added (servers.json) and how they join the CI list.</summary>
public static class ServerCatalog
{
    public const string NameError = "Give the server a name, up to 80 characters.";
    public const string AddressError = "Enter the server address, like 1.2.3.4 or 1.2.3.4:7210.";
    public const string PortMissing = "Enter the server port.";
    public const string PortRange = "The port has to be a number from 1 to 65535.";
    public const string PortMismatch = "The address and the port don't match.";
    public const string PasswordError = "The password is too long.";

    /// <summary>
    /// Only these four fields go to servers.json, so online state and game details are never saved.
    /// </summary>
    private sealed record Saved(string Name, string Address, int Port, string? Password);

    private static string FilePath => LauncherPaths.DataFile("servers.json");

    public static bool TryCreate(string? name, string? address, string? port, string? password, out ServerEntry? server, out string? error)
    {
        server = null;
        string cleanName = (name ?? "").Trim(), cleanAddress = (address ?? "").Trim(), cleanPort = (port ?? "").Trim(), cleanPassword = (password ?? "").Trim();
        bool hostValid = SplitAddress(cleanAddress, out string host, out string addressPort);
        error = cleanName.Length is 0 or > 80 ? NameError
            : !hostValid ? AddressError
            : cleanPort.Length == 0 && addressPort.Length == 0 ? PortMissing
            : !ValidPort(cleanPort) || !ValidPort(addressPort) ? PortRange
            : cleanPort.Length > 0 && addressPort.Length > 0 && int.Parse(cleanPort) != int.Parse(addressPort) ? PortMismatch
            : cleanPassword.Length > 64 ? PasswordError
            : null;
        if (error != null) return false;
        server = new ServerEntry
        {
            Name = cleanName,
            Address = host,
            Port = int.Parse(cleanPort.Length > 0 ? cleanPort : addressPort, CultureInfo.InvariantCulture),
            Password = cleanPassword.Length == 0 ? null : cleanPassword,
            Local = true
        };
        return true;
    }

    public static bool Same(ServerEntry a, ServerEntry b) => a.Port == b.Port && ServerEndpoint.SameHost(a.Address, b.Address);

    /// <summary>Remote entries in their order, then the local ones not already listed; a listed one becomes Local.</summary>
    public static List<ServerEntry> Merge(IEnumerable<ServerEntry> remote, IEnumerable<ServerEntry> local)
    {
        // ToList copies the references, so marking a listed entry Local changes the caller's
        // remote objects.
        var merged = remote.ToList();
        foreach (var mine in local)
        {
            // Only the first match is updated. It keeps its listed name and live state but takes
            // the local password.
            var listed = merged.FirstOrDefault(entry => Same(entry, mine));
            if (listed == null)
            {
                merged.Add(mine);
                continue;
            }
            listed.Local = true;
            listed.Password = mine.Password;
        }
        return merged;
    }

    /// <summary>
    /// A null result from JsonFile.Read gives an empty list. Saved ports are not checked again
    /// here.
    /// </summary>
    public static List<ServerEntry> LoadLocal() =>
        (JsonFile.Read<List<Saved?>>(FilePath) ?? new List<Saved?>())
            .Where(saved => saved != null && !string.IsNullOrWhiteSpace(saved.Name) && !string.IsNullOrWhiteSpace(saved.Address))
            .Select(saved => new ServerEntry { Name = saved!.Name, Address = saved.Address, Port = saved.Port, Password = saved.Password, Local = true })
            .ToList();

    /// <summary>
    /// Writes every entry marked Local, which includes remote entries that Merge marked.
    /// </summary>
    public static void SaveLocal(IEnumerable<ServerEntry> entries) =>
        JsonFile.Write(FilePath, entries.Where(entry => entry.Local).Select(entry => new Saved(entry.Name, entry.Address, entry.Port, entry.Password)).ToList());

    /// <summary>Splits "host", "host:port" or "[v6]:port"; false when the host is not a host name or IP address.</summary>
    private static bool SplitAddress(string address, out string host, out string port)
    {
        host = address;
        port = "";
        // IPv6 needs brackets to carry a port: "[::1]:7210" gives host "::1" and port "7210".
        // Anything after the bracket other than ":port" is rejected.
        if (address.StartsWith('['))
        {
            int close = address.IndexOf(']');
            if (close < 0) return false;
            host = address[1..close];
            string rest = address[(close + 1)..];
            if (rest.Length > 0 && !rest.StartsWith(':')) return false;
            port = rest.TrimStart(':');
        }
        else if (address.Count(c => c == ':') == 1)
        {
            // Exactly one colon means host:port. A bare IPv6 address such as "::1" has several
            // colons, so it stays whole as the host with no port.
            int colon = address.IndexOf(':');
            host = address[..colon];
            port = address[(colon + 1)..];
        }
        // Host names must pass Uri.CheckHostName as DNS names. The port part is checked later by
        // ValidPort, not here.
        return host.Length > 0 && (IPAddress.TryParse(host, out _) || Uri.CheckHostName(host) == UriHostNameType.Dns);
    }

    /// <summary>
    /// An empty port counts as valid because either the field or the address may leave it out.
    /// NumberStyles.None rejects signs and spaces, so "+80" fails.
    /// </summary>
    private static bool ValidPort(string port) =>
        port.Length == 0 || (int.TryParse(port, NumberStyles.None, CultureInfo.InvariantCulture, out int value) && value is >= 1 and <= 65535);
}
