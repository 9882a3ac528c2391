/*
 * Drives the launcher's main window. It finds the game folder, fetches the modpack feed and turns
 * the result into a play decision that sets the headline, primary button and status flags the view
 * binds to. Check, update and launch work all go through RunAsync, which allows one run at a time,
 * turns the primary button into Cancel and calls ApplyGate when done. ApplyGate re-runs
 * CurrentDecision over the fields RefreshAsync fills: _manifest, _record, _filesIntact and the
 * _check* flags. The servers tab merges a fetched list with locally saved entries and joins
 * through the same launch path. StartAsync must run first: it loads settings and either shows the
 * setup guide or starts the first check.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using DraveVel.Core;

namespace DraveVel
{
    public sealed class MainWindowViewModel : Observable
    {
        /// <summary>
        /// Replaced as a whole by StartAsync. Other members edit it in place and persist it with
        /// LauncherSettingsStore.Save.
        /// </summary>
        public LauncherSettings Settings { get; private set; } = new LauncherSettings();

        /// <summary>
        /// One client shared by the manifest client, the installer and the server-list fetch.
        /// </summary>
        private readonly HttpClient _http;
        private readonly ManifestClient _manifests;
        private readonly ModpackInstaller _installer;
        /// <summary>
        /// Created anew by each RunAsync call. Cancel signals whichever run is current.
        /// </summary>
        private CancellationTokenSource? _operation;
        /// <summary>
        /// Guard set with Interlocked.CompareExchange so only one RunAsync body runs at a time.
        /// _busy mirrors it for the bound properties.
        /// </summary>
        private int _running;
        /// <summary>
        /// Chosen by ApplyDecision, or set to Cancel by ApplyChrome, and dispatched by
        /// PrimaryAsync.
        /// </summary>
        private UiAction _action;
        /// <summary>
        /// Kept across failed fetches. Only a null feed address clears it, so the last good
        /// manifest can still drive the version text.
        /// </summary>
        private ModpackManifest? _manifest;
        private Uri? _manifestUri;
        private InstallRecord? _record;
        /// <summary>
        /// True once RefreshAsync has finished, including after a failure or cancel. Reset to false
        /// at the start of each refresh.
        /// </summary>
        private bool _checkCompleted;
        private bool _checkSucceeded;
        private string? _checkError;
        /// <summary>
        /// Three states: true when recorded file sizes match, false on a mismatch, and null when no
        /// install record was loaded.
        /// </summary>
        private bool? _filesIntact;
        private string _headline = "";
        private string _detail = "";
        private string _statusLabel = "";
        private string _installedVersionText = "—";
        private string _remoteVersionText = "—";
        private string _gameVersionText = "—";
        private string _gamePathText = "Not selected";
        private string _feedHost = "Not set";
        private string _packSizeText = "—";
        private string _publishedText = "—";
        private string _notes = "";
        private string _progressText = "";
        private string _error = "";
        /// <summary>
        /// The primary button starts disabled with this label and only gets a real action after the
        /// first ApplyDecision.
        /// </summary>
        private string _primaryLabel = "Please wait";
        private double _progressValue;
        private bool _showProgress;
        private bool _hasNotes;
        private bool _hasError;
        private bool _primaryEnabled;
        private bool _sideEnabled = true;
        private bool _isOk;
        private bool _isWarn;
        private bool _isBad;
        /// <summary>
        /// The window starts in the neutral state: none of ok, warn or bad is set.
        /// </summary>
        private bool _isIdle = true;
        private bool _busy;
        private bool _versionsMatch;
        private bool _showVersions;
        private bool _showFound;
        private string _foundText = "";
        private string _unpackPathText = "";
        private string _steamPathText = "Not selected";
        private bool _showModpack = true;
        private bool _showServerTab;
        private bool _showServers;
        private bool _showSettings;
        private bool _showSetup = false;
        private bool _hasSuggestedSteam;
        private bool _hasSetupError;
        private string _suggestedSteamText = "";
        private string _setupError = "";
        /// <summary>
        /// Untranslated locate error, kept so SetLanguage can translate it again after a language
        /// switch.
        /// </summary>
        private string? _setupRawError;
        /// <summary>
        /// Remembers whether settings were opened from the servers tab, so closing them can go back
        /// there.
        /// </summary>
        private bool _settingsFromServers;
        /// <summary>
        /// Set from the feed result, so the offline message can tell a timeout apart from other
        /// failures.
        /// </summary>
        private bool _feedTimedOut;

        public ObservableCollection<InstalledModule> Modules { get; } = new ObservableCollection<InstalledModule>();
        public ObservableCollection<LaunchModChoice> LaunchMods { get; } = new ObservableCollection<LaunchModChoice>();

        #region Servers and commands

        public ObservableCollection<ServerEntry> Servers { get; } = new ObservableCollection<ServerEntry>();

        /// <summary>
        /// Counts from the last successful fetch. PublishServerStatus uses them only when
        /// _serverFail is null.
        /// </summary>
        private int _serverOnline;
        private int _serverTotal;
        /// <summary>
        /// Number of Local entries in Servers, recounted after each load, add and remove.
        /// </summary>
        private int _serverAdded;
        private string? _serverFail;
        private bool _serversLoaded;
        private string _serverStatus = "";
        private string _addName = "";
        private string _addAddress = "";
        private string _addPort = "";
        private string _addPassword = "";
        private string _joinPassword = "";
        private ServerEntry? _selectedServer;
        /// <summary>
        /// Separate Interlocked guard for server refreshes, which run outside RunAsync.
        /// </summary>
        private int _refreshingServers;

        public ICommand PrimaryCommand { get; }
        public ICommand SettingsCommand { get; }
        public ICommand SetLanguageCommand { get; }
        public ICommand BrowseCommand { get; }
        public ICommand ShowModpackCommand { get; }
        public ICommand ShowServersCommand { get; }
        public ICommand RefreshServersCommand { get; }
        public ICommand AddServerCommand { get; }
        public ICommand RemoveServerCommand { get; }
        public ICommand JoinCommand { get; }
        public ICommand UseSuggestedSteamCommand { get; }

        #endregion

        public MainWindowViewModel()
        {
            // The timeout is infinite, so HttpClient's default 100-second limit never cuts off a
            // long download. Requests end only through the cancellation tokens passed in.
            // Responses compressed with gzip or deflate are decoded automatically.
            _http = new HttpClient(new HttpClientHandler { AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate }) { Timeout = Timeout.InfiniteTimeSpan };
            _http.DefaultRequestHeaders.UserAgent.ParseAdd("ZalvoZa/1.0");
            _manifests = new ManifestClient(_http);
            _installer = new ModpackInstaller(_http);
            PrimaryCommand = new AsyncCommand(PrimaryAsync);
            SettingsCommand = new AsyncCommand(OpenSettingsAsync);
            // The command parameter is the language code. A non-string parameter arrives as null
            // and is left to UiText.Normalize.
            SetLanguageCommand = new AsyncCommand(parameter => { SetLanguage(parameter as string); return Task.CompletedTask; });
            BrowseCommand = new AsyncCommand(OpenBrowseAsync);
            ShowModpackCommand = new AsyncCommand(() => SelectTabAsync(false));
            ShowServersCommand = new AsyncCommand(() => SelectTabAsync(true));
            RefreshServersCommand = new AsyncCommand(RefreshServersAsync);
            AddServerCommand = new AsyncCommand(() => { AddServer(); return Task.CompletedTask; });
            RemoveServerCommand = new AsyncCommand(() => { RemoveServer(); return Task.CompletedTask; });
            JoinCommand = new AsyncCommand(JoinAsync);
            UseSuggestedSteamCommand = new AsyncCommand(UseSuggestedSteamAsync);
        }

        /// <summary>
        /// Set by the view to open a folder picker. While it is null, the browse command does
        /// nothing.
        /// </summary>
        public Func<Task>? Browse { get; set; }
        /// <summary>
        /// Set by the view to show the settings editor. While it is null, the settings command does
        /// nothing.
        /// </summary>
        public Func<Task>? EditSettings { get; set; }

        #region Public properties

        public string Headline { get => _headline; private set => Set(ref _headline, value); }
        public string Detail { get => _detail; private set => Set(ref _detail, value); }
        public string StatusLabel { get => _statusLabel; private set => Set(ref _statusLabel, value); }
        public string InstalledVersionText { get => _installedVersionText; private set => Set(ref _installedVersionText, value); }
        public string RemoteVersionText { get => _remoteVersionText; private set => Set(ref _remoteVersionText, value); }
        public string GameVersionText { get => _gameVersionText; private set => Set(ref _gameVersionText, value); }
        public string GamePathText { get => _gamePathText; private set => Set(ref _gamePathText, value); }
        public string FeedHost { get => _feedHost; private set => Set(ref _feedHost, value); }
        public string PackSizeText { get => _packSizeText; private set => Set(ref _packSizeText, value); }
        public string PublishedText { get => _publishedText; private set => Set(ref _publishedText, value); }
        public string Notes { get => _notes; private set => Set(ref _notes, value); }
        public string ProgressText { get => _progressText; private set => Set(ref _progressText, value); }
        public string Error { get => _error; private set => Set(ref _error, value); }
        public string PrimaryLabel { get => _primaryLabel; private set => Set(ref _primaryLabel, value); }
        public double ProgressValue { get => _progressValue; private set => Set(ref _progressValue, value); }
        public bool ShowProgress { get => _showProgress; private set => Set(ref _showProgress, value); }
        public bool HasNotes { get => _hasNotes; private set => Set(ref _hasNotes, value); }

        /// <summary>
        /// The setter also raises ShowLauncherError, because that property is derived from this
        /// flag.
        /// </summary>
        public bool HasError
        {
            get => _hasError;
            private set
            {
                Set(ref _hasError, value);
                Notify(nameof(ShowLauncherError));
            }
        }

        /// <summary>
        /// Errors stay hidden while the settings page covers the launcher.
        /// </summary>
        public bool ShowLauncherError => _hasError && !_showSettings;

        public bool PrimaryEnabled { get => _primaryEnabled; private set => Set(ref _primaryEnabled, value); }
        public bool SideEnabled { get => _sideEnabled; private set => Set(ref _sideEnabled, value); }
        public bool IsOk { get => _isOk; private set => Set(ref _isOk, value); }
        public bool IsWarn { get => _isWarn; private set => Set(ref _isWarn, value); }
        public bool IsBad { get => _isBad; private set => Set(ref _isBad, value); }
        public bool IsIdle { get => _isIdle; private set => Set(ref _isIdle, value); }
        public bool VersionsMatch { get => _versionsMatch; private set => Set(ref _versionsMatch, value); }
        public bool ShowVersions { get => _showVersions; private set => Set(ref _showVersions, value); }

        /// <summary>
        /// These flags are computed from the current language, so SetLanguage raises change events
        /// for all five by hand.
        /// </summary>
        public bool LangEn => UiText.S.Language == "en";
        public bool LangEs => UiText.S.Language == "es";
        public bool LangFr => UiText.S.Language == "fr";
        public bool LangDe => UiText.S.Language == "de";
        public bool LangRu => UiText.S.Language == "ru";

        public bool ShowFound { get => _showFound; private set => Set(ref _showFound, value); }
        public string FoundText { get => _foundText; private set => Set(ref _foundText, value); }
        public string UnpackPathText { get => _unpackPathText; private set => Set(ref _unpackPathText, value); }
        public string SteamPathText { get => _steamPathText; private set => Set(ref _steamPathText, value); }
        public bool ShowModpack { get => _showModpack; private set => Set(ref _showModpack, value); }
        public bool ShowServerTab { get => _showServerTab; private set => Set(ref _showServerTab, value); }
        public bool ShowServers { get => _showServers; private set => Set(ref _showServers, value); }

        /// <summary>
        /// The setter also raises the two properties that are derived from _showSettings.
        /// </summary>
        public bool ShowSettings
        {
            get => _showSettings;
            private set
            {
                Set(ref _showSettings, value);
                Notify(nameof(ShowLauncherError), nameof(ShowPlayFooter));
            }
        }

        public bool ShowSetup
        {
            get => _showSetup;
            private set
            {
                Set(ref _showSetup, value);
                Notify(nameof(ShowPlayFooter));
            }
        }

        /// <summary>
        /// The play footer shows only when neither the settings page nor the setup guide is
        /// showing.
        /// </summary>
        public bool ShowPlayFooter => !_showSettings && !_showSetup;

        public bool HasSuggestedSteam { get => _hasSuggestedSteam; private set => Set(ref _hasSuggestedSteam, value); }
        public bool HasSetupError { get => _hasSetupError; private set => Set(ref _hasSetupError, value); }
        public string SuggestedSteamText { get => _suggestedSteamText; private set => Set(ref _suggestedSteamText, value); }
        public string SetupError { get => _setupError; private set => Set(ref _setupError, value); }

        /// <summary>
        /// _settingsFromServers is captured only on the first open. A repeated call would otherwise
        /// record false, because the page has already cleared ShowServers.
        /// </summary>
        public void ShowSettingsPage()
        {
            if (!ShowSettings)
                _settingsFromServers = ShowServers;
            ShowSettings = true;
            ShowModpack = false;
            ShowServers = false;
        }

        public void HideSettingsPage()
        {
            ShowSettings = false;
            // Return to the servers tab only if it is still unlocked. Otherwise fall back to the
            // modpack tab.
            bool back = _settingsFromServers && ShowServerTab;
            ShowServers = back;
            ShowModpack = !back;
        }

        public void UnlockServerBrowser() => ShowServerTab = true;

        public string ServerStatus { get => _serverStatus; private set => Set(ref _serverStatus, value); }
        public string AddName { get => _addName; set => Set(ref _addName, value); }
        public string AddAddress { get => _addAddress; set => Set(ref _addAddress, value); }
        public string AddPort { get => _addPort; set => Set(ref _addPort, value); }
        public string AddPassword { get => _addPassword; set => Set(ref _addPassword, value); }
        public string JoinPassword { get => _joinPassword; set => Set(ref _joinPassword, value); }
        public bool HasSelectedServer => SelectedServer != null;
        public string SelectedTitle => SelectedServer?.Name ?? "";
        public string SelectedEndpoint => SelectedServer?.Endpoint ?? "";
        public string SelectedMeta => SelectedServer?.Meta ?? "";
        public bool HasSelectedMeta => SelectedMeta.Length > 0;
        /// <summary>
        /// Joining needs a selected server, no run in progress and a passing play gate. The server
        /// must also be local or reported online. Each read calls CurrentDecision again, which
        /// checks the game folder and whether the game is running.
        /// </summary>
        public bool CanJoin => SelectedServer != null && !_busy && CurrentDecision().CanPlay && (SelectedServer.Local || SelectedServer.Online);
        public bool CanRemoveServer => SelectedServer is ServerEntry server && server.Local && !_busy;

        /// <summary>
        /// The checks run in the same order as CanJoin, so the hint names the first reason joining
        /// is refused.
        /// </summary>
        public string JoinHint
        {
            get
            {
                if (SelectedServer == null) return T("joinSelect");
                var gate = CurrentDecision();
                if (!gate.CanPlay) return Describe(gate).Detail;
                if (!SelectedServer.Local && !SelectedServer.Online) return T("joinOffline", SelectedServer.Name);
                return T("joinGoes", SelectedServer.Name);
            }
        }

        public ServerEntry? SelectedServer
        {
            get => _selectedServer;
            set
            {
                // Assigning the same instance again raises nothing.
                if (ReferenceEquals(_selectedServer, value)) return;
                _selectedServer = value;
                // Copies the server's saved password into the join box. The backing field is
                // written directly and JoinPassword is included in the change list below.
                _joinPassword = value?.Password ?? "";
                Notify(
                    nameof(SelectedServer),
                    nameof(JoinPassword),
                    nameof(HasSelectedServer),
                    nameof(SelectedTitle),
                    nameof(SelectedEndpoint),
                    nameof(SelectedMeta),
                    nameof(HasSelectedMeta),
                    nameof(CanJoin),
                    nameof(CanRemoveServer),
                    nameof(JoinHint));
            }
        }

        /// <summary>
        /// A saved Steam path takes priority. Only when none is saved does it ask GameLocator for
        /// the installed location.
        /// </summary>
        public string SuggestedSteamFolder => string.IsNullOrWhiteSpace(Settings.SteamPath)
            ? GameLocator.TryReadSteamInstall()
            : Settings.SteamPath;

        #endregion

        #region Actions

        public Task StartAsync()
        {
            // Settings and language must be loaded before anything else, because every later step
            // and text reads from them.
            Settings = LauncherSettingsStore.Load();
            UiText.S.Set(Settings.Language);

            bool bundled = GameLocator.IsBundledInSteam(LauncherPaths.CurrentExecutable());
            bool hasGame = GameLocator.IsGameRoot(Settings.GamePath);
            // With no bundled copy and no valid game path, the setup guide is shown instead of a
            // check. The side panel stays disabled until a folder is picked through
            // SetSteamDirectoryAsync.
            if (!bundled && !hasGame)
            {
                ShowSetup = true;
                SideEnabled = false;
                RefreshSetupOffer();
                Log.Info("setup guide");
                return Task.CompletedTask;
            }

            // Bundled but with no valid game path saved: first try the saved Steam path, then a
            // general search. A found location is persisted. The check runs even if nothing is
            // found.
            if (!hasGame)
            {
                var found = !string.IsNullOrWhiteSpace(Settings.SteamPath)
                    ? GameLocator.Locate(Settings.SteamPath).Location
                    : null;
                // Runs when no Steam path is saved, or when locating through it found nothing.
                found ??= GameLocator.TryFind();
                if (found != null)
                {
                    Settings.GamePath = found.GamePath;
                    Settings.SteamPath = found.SteamPath ?? Settings.SteamPath;
                    LauncherSettingsStore.Save(Settings);
                }
            }

            Log.Info("launcher start");
            return CheckAsync();
        }

        private void RefreshSetupOffer()
        {
            string guess = SuggestedSteamFolder;
            // The suggestion is offered only if the folder exists on disk right now.
            bool has = !string.IsNullOrWhiteSpace(guess) && System.IO.Directory.Exists(guess);
            HasSuggestedSteam = has;
            SuggestedSteamText = has ? guess : "";
        }

        private Task UseSuggestedSteamAsync()
        {
            if (_busy) return Task.CompletedTask;
            string guess = SuggestedSteamFolder;
            // Without a usable guess, this falls back to the folder picker.
            if (string.IsNullOrWhiteSpace(guess) || !System.IO.Directory.Exists(guess))
                return OpenBrowseAsync();
            return SetSteamDirectoryAsync(guess);
        }

        /// <summary>
        /// Validates the chosen folder with GameLocator.Locate. On success it stores the Steam and
        /// game paths and starts a check.
        /// </summary>
        public Task SetSteamDirectoryAsync(string path)
        {
            var found = GameLocator.Locate(path);
            if (!found.Ok || found.Location == null)
            {
                // While the setup guide is open, the error goes to the guide. The raw text is kept
                // for retranslation. Otherwise it is shown as a launcher error.
                if (ShowSetup)
                {
                    _setupRawError = found.Error;
                    SetupError = UiText.S.LocateError(found.Error);
                    HasSetupError = true;
                    return Task.CompletedTask;
                }
                Error = UiText.S.LocateError(found.Error);
                HasError = true;
                return Task.CompletedTask;
            }

            ShowSetup = false;
            _setupRawError = null;
            SetupError = "";
            HasSetupError = false;
            // If Locate reports no Steam path of its own, the folder the user picked is stored
            // instead.
            Settings.SteamPath = found.Location.SteamPath ?? path;
            Settings.GamePath = found.Location.GamePath;
            LauncherSettingsStore.Save(Settings);
            Log.Info("steam " + Settings.SteamPath + "; game " + Settings.GamePath + "; modules " + found.Location.Modules.Count);
            return CheckAsync();
        }

        public async Task SettingsClosedAsync(bool saved)
        {
            // A cancelled dialog changes nothing and triggers no check.
            if (!saved) return;
            LauncherSettingsStore.Save(Settings);
            await CheckAsync().ConfigureAwait(true);
        }

        public void Cancel() => _operation?.Cancel();

        private Task CheckAsync()
        {
            return RunAsync(async cancellationToken =>
            {
                // Clears the just-launched state, so a later AlreadyRunning block reads as "game
                // open" rather than "starting".
                _justLaunched = false;
                ShowProgress = false;
                ShowWorking(T("checking"), T("checkingDetail"));
                await RefreshAsync(cancellationToken).ConfigureAwait(true);
            });
        }

        private Task UpdateAsync()
        {
            return RunAsync(async cancellationToken =>
            {
                // A running game is closed before installing. Its files could otherwise be in use,
                // which Friendly reports as a locked folder.
                if (GameLauncher.IsBannerlordRunning())
                {
                    ShowWorking(T("closingGame"), T("closingGameDetail"));
                    await GameLauncher.CloseGameAsync(cancellationToken).ConfigureAwait(true);
                }

                // The manifest is fetched again just before installing, so the install uses the
                // latest feed. If a feed, manifest or game path is missing, the lambda returns and
                // ApplyGate shows the reason.
                await RefreshAsync(cancellationToken).ConfigureAwait(true);
                if (_manifest == null || _manifestUri == null || string.IsNullOrWhiteSpace(Settings.GamePath)) return;

                ShowProgress = true;
                var progress = new Progress<InstallProgress>(OnProgress);
                var target = CurrentInstallTarget();
                var result = await _installer.InstallAsync(_manifest, _manifestUri, target, Settings.DownloadConcurrency, progress, cancellationToken).ConfigureAwait(true);
                // The record lists the manifest's files mapped to target paths. It is saved, then
                // reloaded from disk, so _record matches what a later refresh would read.
                InstallRecordStore.Save(RecordFromManifest(target));
                _record = InstallRecordStore.TryLoad(target.Root);
                _filesIntact = true;
                _checkSucceeded = true;
                ShowProgress = false;
                // The installed version is read back from the game files. If the located module
                // still reports another version, the run fails with workshopStill, or noModpack
                // when nothing is found.
                string installedNow = InstalledModpackVersion();
                if (!string.Equals(installedNow, _manifest.Version, StringComparison.Ordinal))
                    throw new InvalidOperationException(T("workshopStill", string.IsNullOrEmpty(installedNow) ? T("noModpack") : installedNow));
                Log.Info("installed " + _manifest.Version + "; downloaded " + result.DownloadedFiles + "; reused " + result.ReusedFiles + "; removed " + result.RemovedFiles);
            });
        }

        private Task PlayAsync() => LaunchGameAsync(null);

        private Task JoinAsync()
        {
            var server = SelectedServer;
            if (server == null) return Task.CompletedTask;
            // An empty password box is sent as null rather than as an empty string.
            var password = string.IsNullOrEmpty(JoinPassword) ? null : JoinPassword;
            var join = new DirectJoinRequest { Name = server.Name, Address = server.Address, Port = server.Port, Password = password };
            return LaunchGameAsync(join);
        }

        /// <summary>
        /// Set once a process has been started. CurrentDecision and Describe use it to show
        /// "starting" while the game is running. Only CheckAsync clears it.
        /// </summary>
        private bool _justLaunched;

        private Task LaunchGameAsync(DirectJoinRequest? join)
        {
            return RunAsync(async cancellationToken =>
            {
                ShowWorking(T("checking"), join == null ? T("playLocked") : T("joinLocked"));
                // The gate is recomputed against fresh data. If play is refused, ApplyDecision
                // shows why and nothing is launched.
                await RefreshAsync(cancellationToken).ConfigureAwait(true);

                var gate = CurrentDecision();
                if (!gate.CanPlay || _manifest == null || string.IsNullOrWhiteSpace(Settings.GamePath))
                {
                    ApplyDecision(gate);
                    return;
                }

                ShowWorking(T("startingGame"), join == null ? T("startingPlayDetail") : T("startingJoinDetail", join.Name));

                // Only optional modules the user has ticked are passed on. Required modules are
                // left out of the argument list.
                var enabled = LaunchMods
                    .Where(mod => mod.Selected && !mod.Required)
                    .Select(mod => mod.Id);
                var arguments = LaunchSelection.Build(enabled);
                // The process object is disposed when the lambda ends. The game keeps running;
                // only the handle held here is released.
                using var process = GameLauncher.Launch(Settings.GamePath, new LaunchSpec { Arguments = arguments }, join);
                _justLaunched = true;

                try
                {
                    // Waits two seconds to catch a game that exits at once. A cancel during the
                    // wait returns quietly, so RunAsync treats the run as finished and does not
                    // show the cancelled text.
                    await Task.Delay(2000, cancellationToken).ConfigureAwait(true);
                }
                catch (OperationCanceledException)
                {
                    return;
                }

                if (process.HasExited)
                {
                    // DirectJoin is cleared before the error is raised when the game has already
                    // exited.
                    DirectJoin.Clear();
                    throw new InvalidOperationException(T("gameClosed"));
                }

                ShowWorking(T("starting"), join == null
                    ? T("startedPlayDetail", _manifest.Version)
                    : T("startedJoinDetail", join.Name, _manifest.Version));

                if (join != null)
                    Log.Info("join " + join.Name + " " + join.Address + ":" + join.Port);
            });
        }

        private async Task RefreshAsync(CancellationToken cancellationToken)
        {
            // Marks the check as in progress, so a decision made meanwhile sees CheckCompleted as
            // false.
            _checkCompleted = false;
            string? feed = FeedAddress.Resolve();

            // The install record is read only when the game path is a valid root. Otherwise the
            // target, the record and _filesIntact all end up null.
            var moduleTarget = GameLocator.IsGameRoot(Settings.GamePath) ? CurrentInstallTarget() : null;
            _record = moduleTarget == null ? null : InstallRecordStore.TryLoad(moduleTarget.Root);
            if (moduleTarget != null && _record != null)
                _filesIntact = InstallRecordStore.FilesMatchSizes(moduleTarget.Root, _record);
            else
                _filesIntact = _record != null ? false : null;

            // With no feed address configured, all feed state is cleared and the check counts as
            // complete but not successful.
            if (feed == null)
            {
                _manifest = null;
                _manifestUri = null;
                _checkSucceeded = false;
                _feedTimedOut = false;
                _checkError = null;
                _checkCompleted = true;
                return;
            }

            try
            {
                var result = await FeedFetcher.GetAsync(_manifests, cancellationToken).ConfigureAwait(true);
                if (result.Ok)
                {
                    _manifest = result.Manifest;
                    _manifestUri = result.Source;
                    _checkSucceeded = true;
                    _feedTimedOut = false;
                    _checkError = null;
                }
                else
                {
                    _checkSucceeded = false;
                    _feedTimedOut = result.TimedOut;
                    _checkError = result.Error;
                }
            }
            catch (Exception e) when (e is not OperationCanceledException)
            {
                _checkSucceeded = false;
                _feedTimedOut = false;
                _checkError = e.Message;
                Log.Error("feed", e);
            }
            finally
            {
                _checkCompleted = true;
            }
        }

        private async Task RunAsync(Func<CancellationToken, Task> work)
        {
            // If a run is already in progress, the call returns at once without queuing.
            if (Interlocked.CompareExchange(ref _running, 1, 0) != 0) return;
            _operation = new CancellationTokenSource();
            _busy = true;
            Error = "";
            HasError = false;
            // Error state is cleared before the work starts, and the primary button becomes Cancel
            // for the length of the run.
            ApplyChrome();
            bool cancelled = false;
            try { await work(_operation.Token).ConfigureAwait(true); }
            catch (OperationCanceledException) { cancelled = true; ShowProgress = false; }
            catch (Exception e)
            {
                Error = Friendly(e);
                HasError = true;
                ShowProgress = false;
                Log.Error(Error, e);
            }
            finally
            {
                // The busy flags are released before ApplyGate, because ApplyDecision only
                // rewrites the headline, detail and button while _busy is false.
                _busy = false;
                Interlocked.Exchange(ref _running, 0);
                ApplyGate();
                // Set after ApplyGate, which rewrites the detail once idle, so a cancel stays shown.
                if (cancelled) Detail = T("cancelled");
            }
        }

        /// <summary>
        /// Runs whatever ApplyDecision last chose. UiAction.None does nothing.
        /// </summary>
        private async Task PrimaryAsync()
        {
            switch (_action)
            {
                case UiAction.Play: await PlayAsync().ConfigureAwait(true); break;
                case UiAction.Update: await UpdateAsync().ConfigureAwait(true); break;
                case UiAction.Check: await CheckAsync().ConfigureAwait(true); break;
                case UiAction.Settings: await OpenSettingsAsync().ConfigureAwait(true); break;
                case UiAction.Browse: await OpenBrowseAsync().ConfigureAwait(true); break;
                case UiAction.Cancel: Cancel(); break;
            }
        }

        private async Task OpenSettingsAsync()
        {
            if (_busy || EditSettings == null) return;
            await EditSettings().ConfigureAwait(true);
        }

        private async Task OpenBrowseAsync()
        {
            if (_busy || Browse == null) return;
            await Browse().ConfigureAwait(true);
        }

        /// <summary>
        /// Handler for Progress&lt;T&gt;. Each report updates the bar, the headline, the detail and
        /// the counter text.
        /// </summary>
        private void OnProgress(InstallProgress progress)
        {
            ShowProgress = true;
            ProgressValue = progress.Fraction;
            // Keeps only the last path segment. For example, Modules\Pack\bin\a.dll becomes a.dll.
            // A path ending in a slash is left whole.
            string name = progress.Detail.Replace('\\', '/');
            int cut = name.LastIndexOf('/');
            if (cut >= 0 && cut < name.Length - 1) name = name.Substring(cut + 1);
            // These two fixed detail strings are swapped for localized text. The check reads the
            // original Detail, which has no slash, so trimming does not affect it.
            if (progress.Detail == "Copying into the game folder") name = T("copying");
            else if (progress.Detail == "Removing old files") name = T("removingOld");

            // Downloads show byte, speed and time detail. The other phases show only a file
            // counter, such as "3 / 10".
            if (progress.Phase == InstallPhase.Downloading)
            {
                ShowWorking(T("downloading"), name);
                ProgressText = DownloadStatus(progress);
                return;
            }

            string headline = progress.Phase switch
            {
                InstallPhase.Scanning => T("checkingFiles"),
                InstallPhase.Cleaning => T("cleaning"),
                _ => CurrentInstallTarget().Workshop ? T("unpackingWorkshop") : T("unpackingModules")
            };
            ShowWorking(headline, name);
            ProgressText = progress.TotalFiles > 0 ? progress.CompletedFiles + " / " + progress.TotalFiles : "";
        }

        /// <summary>
        /// Puts the window in its busy state: the primary button cancels, the side panel is locked,
        /// and the join and remove states are refreshed.
        /// </summary>
        private void ApplyChrome()
        {
            _action = UiAction.Cancel;
            PrimaryLabel = T("cancel");
            PrimaryEnabled = true;
            SideEnabled = false;
            Notify(nameof(CanJoin), nameof(CanRemoveServer), nameof(JoinHint));
        }

        /// <summary>
        /// Rebuilds the whole display from a fresh CurrentDecision.
        /// </summary>
        private void ApplyGate()
        {
            ApplyDecision(CurrentDecision());
        }

        /// <summary>
        /// Shared by idle refreshes and by a launch the gate refused. The version and path texts
        /// are always updated. Headline, status and button are rewritten only when no run is
        /// active.
        /// </summary>
        private void ApplyDecision(GateDecision decision)
        {
            string? installed = InstalledModpackVersion();
            string? latest = _manifest?.Version;
            InstalledVersionText = string.IsNullOrEmpty(installed) ? T("notInstalledShort") : installed!;
            RemoteVersionText = string.IsNullOrEmpty(latest) ? "—" : latest!;
            // A match needs an installed version that is equal, by ordinal comparison, to the feed
            // version. When neither exists, both the match and the versions row are off.
            VersionsMatch = !string.IsNullOrEmpty(installed) && string.Equals(installed, latest, StringComparison.Ordinal);
            ShowVersions = !string.IsNullOrEmpty(installed) || !string.IsNullOrEmpty(latest);

            if (!_busy)
            {
                var text = Describe(decision);
                Headline = text.Headline;
                Detail = text.Detail;
            }

            string? native = GameLocator.IsGameRoot(Settings.GamePath) ? GameLocator.ReadNativeVersion(Settings.GamePath) : null;
            GameVersionText = string.IsNullOrEmpty(native) ? "—" : native!;
            GamePathText = string.IsNullOrWhiteSpace(Settings.GamePath) ? T("notSelected") : Settings.GamePath;
            SteamPathText = string.IsNullOrWhiteSpace(Settings.SteamPath) ? T("notSelected") : Settings.SteamPath;
            RefreshModules();
            FeedHost = FeedLabel();
            // Pack size is the sum of every manifest file size.
            PackSizeText = _manifest == null ? "—" : FormatBytes(_manifest.Files.Sum(file => file.Size));
            PublishedText = _manifest?.PublishedAt?.ToLocalTime().ToString("dd MMM yyyy HH:mm", UiText.S.Culture) ?? "—";
            Notes = _manifest?.Notes ?? "";
            HasNotes = Notes.Length > 0;

            IsOk = decision.CanPlay;

            // Blocks the user can fix (install, update, repair, retry) count as a warning, not a
            // hard failure.
            IsWarn = decision.Block switch
            {
                PlayBlock.UpdateRequired or PlayBlock.NotInstalled or PlayBlock.FilesChanged
                    or PlayBlock.GameVersionMismatch or PlayBlock.AlreadyRunning => true,
                _ => false
            };

            // Checking and Busy are neither warning nor failure. For them all three flags are
            // false, so IsIdle is true and the status reads "working".
            IsBad = !decision.CanPlay && !IsWarn && decision.Block is not (PlayBlock.Checking or PlayBlock.Busy);
            IsIdle = !IsOk && !IsWarn && !IsBad;

            if (!_busy)
                StatusLabel = IsOk ? T("statusReady") : IsWarn ? T("statusAction") : IsBad ? T("statusBlocked") : T("statusWorking");

            // While a run is active, the Cancel action set by ApplyChrome stays in place. Only the
            // join and remove states are refreshed.
            if (_busy)
            {
                Notify(nameof(CanJoin), nameof(CanRemoveServer), nameof(JoinHint));
                return;
            }

            // Each block is mapped to what the primary button will do and to its label. A block
            // without an entry leaves the button disabled with "please wait".
            SideEnabled = true;
            (_action, PrimaryLabel) = decision.Block switch
            {
                PlayBlock.None => (UiAction.Play, T("play")),
                PlayBlock.NotInstalled => (UiAction.Update, T("download")),
                PlayBlock.UpdateRequired => (UiAction.Update, T("update")),
                PlayBlock.FilesChanged => (UiAction.Update, T("repair")),
                PlayBlock.NoFeed => (UiAction.Settings, T("settings")),
                PlayBlock.NoGame => (UiAction.Browse, T("selectSteamBtn")),
                PlayBlock.GameVersionMismatch or PlayBlock.Offline or PlayBlock.AlreadyRunning => (UiAction.Check, T("retry")),
                _ => (UiAction.None, T("pleaseWait"))
            };
            PrimaryEnabled = _action != UiAction.None;
            Notify(nameof(CanJoin), nameof(CanRemoveServer), nameof(JoinHint));
        }

        private GateDecision CurrentDecision()
        {
            string? feed = FeedAddress.Resolve();
            // The gate is always built with Busy false and no game versions. Busy handling is left
            // to the _busy checks in ApplyDecision.
            return VersionGate.Decide(new GateInput
            {
                FeedConfigured = !string.IsNullOrWhiteSpace(feed),
                GameFound = GameLocator.IsGameRoot(Settings.GamePath),
                CheckCompleted = _checkCompleted,
                CheckSucceeded = _checkSucceeded,
                CheckError = _checkError,
                RequireOnlineCheck = Settings.RequireOnlineCheck,
                InstalledVersion = InstalledModpackVersion(),
                RemoteVersion = _manifest?.Version,
                FilesIntact = FilesLookIntact(),
                InstalledGameVersion = null,
                RequiredGameVersion = null,
                Busy = false,
                GameRunning = GameLauncher.IsBannerlordRunning(),
                JustLaunched = _justLaunched
            });
        }

        /// <summary>
        /// Called only after UpdateAsync has checked _manifest for null. Each file path is mapped
        /// to its place under the chosen install target.
        /// </summary>
        private InstallRecord RecordFromManifest(InstallTarget target)
        {
            return new InstallRecord
            {
                Version = _manifest!.Version,
                ManifestUrl = _manifestUri?.ToString() ?? "",
                GamePath = target.Root,
                Files = _manifest.Files.Select(file => new RecordedFile
                {
                    Path = target.Map(file.Path),
                    Size = file.Size,
                    Sha256 = file.Sha256
                }).ToList()
            };
        }

        private InstallTarget CurrentInstallTarget()
        {
            return GameLocator.ChooseInstallTarget(Settings.GamePath, Settings.SteamPath);
        }

        private void RefreshModules()
        {
            // Both lists are rebuilt from disk on each gate pass. Saved ticks and favourites are
            // reapplied from Settings.
            Modules.Clear();
            LaunchMods.Clear();
            if (!GameLocator.IsGameRoot(Settings.GamePath))
            {
                ShowFound = false; FoundText = ""; UnpackPathText = T("selectSteamFirst"); return;
            }
            var found = GameLocator.LocateModpack(Settings.GamePath, Settings.SteamPath);
            var target = CurrentInstallTarget();
            ShowFound = true;
            UnpackPathText = target.Workshop ? target.Root : Path.Combine(Settings.GamePath, "Modules");

            // Id sets compare ignoring case. A missing list in Settings counts as empty.
            var chosen = new HashSet<string>(Settings.SelectedModuleIds ?? new List<string>(), StringComparer.OrdinalIgnoreCase);
            var favourites = new HashSet<string>(Settings.FavouriteModuleIds ?? new List<string>(), StringComparer.OrdinalIgnoreCase);
            // Rank records discovery order and is the last sort key, so equal items keep their
            // listed order.
            int rank = 0;
            foreach (var mod in GameLocator.ListLaunchModules(Settings.GamePath, Settings.SteamPath))
                LaunchMods.Add(new LaunchModChoice(
                    mod.Id,
                    mod.Name,
                    mod.Id.Equals("CI_EVENT", StringComparison.OrdinalIgnoreCase),
                    chosen.Contains(mod.Id),
                    favourites.Contains(mod.Id),
                    rank++,
                    SaveLaunchSelection));
            SortLaunchMods();

            // No modpack was found in the game folder. The message depends on whether the target
            // is a workshop folder.
            if (found == null)
            {
                FoundText = target.Workshop ? T("foundWorkshopPending") : T("foundNotInstalled"); return;
            }
            Modules.Add(found.Module);
            FoundText = T("foundTick");
        }

        /// <summary>
        /// Persists ticked and favourite ids, leaving out required modules, then re-sorts so a new
        /// favourite moves up.
        /// </summary>
        private void SaveLaunchSelection()
        {
            Settings.SelectedModuleIds = LaunchMods.Where(mod => mod.Selected && !mod.Required).Select(mod => mod.Id).ToList();
            Settings.FavouriteModuleIds = LaunchMods.Where(mod => mod.Favourite && !mod.Required).Select(mod => mod.Id).ToList();
            LauncherSettingsStore.Save(Settings);
            SortLaunchMods();
        }

        /// <summary>
        /// Orders required entries first, then favourites, then by rank. Items are moved in place
        /// with Move instead of a clear and refill. For example, with A at rank 0 and favourite B
        /// at rank 1, B is moved to index 0.
        /// </summary>
        private void SortLaunchMods()
        {
            var ranked = LaunchMods
                .OrderByDescending(mod => mod.Required)
                .ThenByDescending(mod => mod.Favourite)
                .ThenBy(mod => mod.Order)
                .ToList();
            for (int i = 0; i < ranked.Count; i++)
            {
                int current = LaunchMods.IndexOf(ranked[i]);
                if (current != i) LaunchMods.Move(current, i);
            }
        }

        /// <summary>
        /// Returns null when the game path is not a valid root or no modpack module is located
        /// there.
        /// </summary>
        private string? InstalledModpackVersion()
        {
            if (!GameLocator.IsGameRoot(Settings.GamePath)) return null;
            return GameLocator.LocateModpack(Settings.GamePath, Settings.SteamPath)?.Module.Version;
        }

        /// <summary>
        /// An installed modpack with a known manifest but no install record counts as changed,
        /// because its files cannot be checked against sizes. Otherwise the stored three-state
        /// result is returned, null included.
        /// </summary>
        private bool? FilesLookIntact()
        {
            if (_filesIntact == false) return false;
            if (_manifest != null && InstalledModpackVersion() != null && _record == null) return false;
            return _filesIntact;
        }

        private string FeedLabel()
        {
            var configured = FeedAddress.Resolve();
            if (string.IsNullOrWhiteSpace(configured)) return "Not set";
            // A value that is not an absolute URI is shown as typed. Otherwise only the host is
            // shown.
            if (!Uri.TryCreate(configured, UriKind.Absolute, out var uri)) return configured;
            return uri.Host;
        }

        private static string DownloadStatus(InstallProgress progress)
        {
            // Speed is shown in MB/s from 1 MiB/s up and in KB/s from 1 KiB/s up. Below that it is
            // left out. For example, 2,621,440 B/s shows as 2.5 MB/s.
            string speed = progress.BytesPerSecond >= 1024.0 * 1024 ? (progress.BytesPerSecond / 1048576.0).ToString("0.0") + " MB/s"
                : progress.BytesPerSecond >= 1024 ? (progress.BytesPerSecond / 1024.0).ToString("0") + " KB/s" : "";
            string left = "";
            // Time left is shown only with a measurable speed and bytes still to go. For example,
            // 300 MiB left at 2.5 MiB/s is 120 s, which shows as "2m 00s".
            if (progress.BytesPerSecond > 1 && progress.TotalBytes > progress.CompletedBytes)
            {
                var remaining = TimeSpan.FromSeconds((progress.TotalBytes - progress.CompletedBytes) / progress.BytesPerSecond);
                string timeLeft = remaining.TotalHours >= 1 ? (int)remaining.TotalHours + "h " + remaining.Minutes.ToString("00") + "m"
                    : remaining.TotalMinutes >= 1 ? (int)remaining.TotalMinutes + "m " + remaining.Seconds.ToString("00") + "s" : remaining.Seconds + "s";
                left = T("timeLeft", timeLeft);
            }
            return FormatBytes(progress.CompletedBytes) + " / " + FormatBytes(progress.TotalBytes)
                + (speed.Length == 0 ? "" : " · " + speed)
                + left
                + " · " + progress.CompletedFiles + "/" + progress.TotalFiles;
        }

        private static string FormatBytes(long bytes)
        {
            // Binary units. For example, 5,242,880 bytes shows as 5.0 MB and 1023 bytes as 1023 B.
            if (bytes >= 1024L * 1024 * 1024) return (bytes / 1073741824.0).ToString("0.00") + " GB";
            if (bytes >= 1024 * 1024) return (bytes / 1048576.0).ToString("0.0") + " MB";
            if (bytes >= 1024) return (bytes / 1024.0).ToString("0") + " KB";
            return bytes + " B";
        }

        private static string Friendly(Exception exception)
        {
            // Unwraps AggregateExceptions that hold exactly one inner exception, however deeply
            // they are nested, so the real cause picks the message.
            while (exception is AggregateException aggregate && aggregate.InnerExceptions.Count == 1 && aggregate.InnerException != null)
                exception = aggregate.InnerException;
            return exception switch
            {
                ManifestException => exception.Message,
                HttpRequestException => T("downloadFailed", exception.Message),
                UnauthorizedAccessException => T("folderLocked"),
                IOException io when InstalledFile.IsLocked(io) => T("folderLocked"),
                _ => exception.Message
            };
        }

        private Task SelectTabAsync(bool servers)
        {
            // The servers tab does nothing until UnlockServerBrowser has been called. Opening it
            // starts a refresh.
            if (servers && !ShowServerTab) return Task.CompletedTask;
            ShowSettings = false;
            ShowServers = servers;
            ShowModpack = !servers;
            return servers ? RefreshServersAsync() : Task.CompletedTask;
        }

        private async Task RefreshServersAsync()
        {
            // Skipped while a run is active or another refresh is in progress. The flag is
            // released in finally, so a failed load does not block later refreshes.
            if (_busy || Interlocked.CompareExchange(ref _refreshingServers, 1, 0) != 0) return;
            try { await LoadServersAsync().ConfigureAwait(true); }
            finally { Interlocked.Exchange(ref _refreshingServers, 0); }
        }

        private async Task LoadServersAsync()
        {
            IReadOnlyList<ServerEntry> remote = Array.Empty<ServerEntry>();
            _serverFail = null;
            try
            {
                // Uses CancellationToken.None, so Cancel does not stop this fetch. A failure
                // leaves the remote list empty, but local entries are still merged below.
                remote = await CiLiveServers.FetchAsync(_http, CancellationToken.None).ConfigureAwait(true);
                _serverOnline = remote.Count(server => server.Online);
                _serverTotal = remote.Count;
                _serversLoaded = true;
            }
            catch (Exception e)
            {
                _serverFail = e.Message;
                _serversLoaded = true;
                Log.Error("servers", e);
            }

            // The selection is kept across the rebuild by matching port and host. If it is gone,
            // the first entry is selected, or none when the list is empty.
            var selected = SelectedServer;
            var merged = ServerCatalog.Merge(remote, ServerCatalog.LoadLocal());
            Servers.Clear();
            foreach (var server in merged) Servers.Add(server);
            SelectedServer = selected == null
                ? Servers.FirstOrDefault()
                : Servers.FirstOrDefault(server => server.Port == selected.Port && ServerEndpoint.SameHost(server.Address, selected.Address)) ?? Servers.FirstOrDefault();
            _serverAdded = Servers.Count(server => server.Local);
            PublishServerStatus();
        }

        private void AddServer()
        {
            // The input is validated by ServerCatalog.TryCreate. Its error key is localized
            // through UiText.
            if (!ServerCatalog.TryCreate(AddName, AddAddress, AddPort, AddPassword, out var server, out string? error) || server == null)
            {
                Error = UiText.S.ServerError(error);
                HasError = true;
                return;
            }

            // A duplicate is not added. The existing entry is selected instead and the error says
            // it already exists.
            if (Servers.Any(existing => ServerCatalog.Same(existing, server)))
            {
                Error = T("serverExists");
                HasError = true;
                SelectedServer = Servers.First(existing => ServerCatalog.Same(existing, server));
                return;
            }

            Servers.Add(server);
            // The whole Servers list is passed to SaveLocal after each change.
            ServerCatalog.SaveLocal(Servers);
            SelectedServer = server;
            // Clears the add form only after the server has been stored.
            AddName = AddAddress = AddPort = AddPassword = "";
            Error = "";
            HasError = false;
            _serverAdded = Servers.Count(entry => entry.Local);
            PublishServerStatus();
        }

        private void RemoveServer()
        {
            // Only entries marked Local can be removed. Fetched servers return on the next load.
            if (!(SelectedServer is { Local: true } server)) return;
            Servers.Remove(server);
            ServerCatalog.SaveLocal(Servers);
            SelectedServer = Servers.FirstOrDefault();
            Error = "";
            HasError = false;
            _serverAdded = Servers.Count(entry => entry.Local);
            PublishServerStatus();
        }

        private void SetLanguage(string? code)
        {
            // Codes are normalized first. If the result matches the current language, nothing is
            // saved or refreshed.
            string next = UiText.Normalize(code);
            if (next == UiText.S.Language) return;
            Settings.Language = next;
            LauncherSettingsStore.Save(Settings);
            UiText.S.Set(next);
            Notify(nameof(LangEn), nameof(LangEs), nameof(LangFr), nameof(LangDe), nameof(LangRu));
            foreach (var mod in LaunchMods) mod.RefreshTip();
            PublishServerStatus();

            // The texts rebuilt here follow the current screen. The setup guide retranslates its
            // stored raw error. A busy run keeps its working labels. The idle screen is rebuilt in
            // full by ApplyGate.
            if (ShowSetup)
            {
                if (_setupRawError != null) SetupError = UiText.S.LocateError(_setupRawError);
                return;
            }
            if (_busy)
            {
                PrimaryLabel = T("cancel");
                StatusLabel = T("statusWorking");
                return;
            }
            ApplyGate();
        }

        /// <summary>
        /// Shows the neutral working state: the headline and detail are replaced and all status
        /// colours are cleared.
        /// </summary>
        private void ShowWorking(string headline, string detail)
        {
            Headline = headline;
            Detail = detail;
            IsOk = false;
            IsWarn = false;
            IsBad = false;
            IsIdle = true;
            StatusLabel = T("statusWorking");
        }

        /// <summary>
        /// Maps a gate block to its headline and detail text. For Offline, the detail is the
        /// timeout message if the feed timed out, the fallback if there is no error text, and
        /// otherwise the raw error.
        /// </summary>
        private (string Headline, string Detail) Describe(GateDecision decision) =>
            decision.Block switch
            {
                PlayBlock.Busy => (T("working"), T("workingDetail")),
                PlayBlock.NoGame => (T("selectSteam"), T("selectSteamDetail")),
                PlayBlock.NoFeed => (T("feedMissing"), T("feedMissingDetail")),
                PlayBlock.Checking => (T("checking"), T("checkingDetail")),
                PlayBlock.Offline => (T("offline"), _feedTimedOut ? T("feedTimeout") : string.IsNullOrEmpty(_checkError) ? T("offlineFallback") : _checkError!),
                PlayBlock.NotInstalled => (T("notInstalled"), T("notInstalledDetail", _manifest?.Version ?? "")),
                PlayBlock.UpdateRequired => (T("updateRequired"), T("updateRequiredDetail", InstalledModpackVersion() ?? "", _manifest?.Version ?? "")),
                PlayBlock.FilesChanged => _checkSucceeded
                    ? (T("filesChanged"), T("filesChangedDetail"))
                    : (T("filesChangedOffline"), T("filesChangedOfflineDetail")),
                PlayBlock.AlreadyRunning => _justLaunched
                    ? (T("starting"), T("startingDetail"))
                    : (T("gameOpen"), T("gameOpenDetail")),
                PlayBlock.None when !_checkSucceeded => (T("readyOffline"), T("readyOfflineDetail", InstalledModpackVersion() ?? "")),
                _ => (T("ready"), T("readyDetail", string.IsNullOrEmpty(_manifest?.Version) ? InstalledModpackVersion() ?? "" : _manifest!.Version!))
            };

        private void PublishServerStatus()
        {
            // The count of locally added servers is appended to each loaded status, not to the
            // pending one.
            string added = _serverAdded > 0 ? " " + T("serversAdded", _serverAdded) : "";
            // Before the first load attempt the status reads as pending, whether or not that
            // attempt later fails.
            if (!_serversLoaded)
            {
                ServerStatus = T("serversPending");
                return;
            }
            ServerStatus = _serverFail != null
                ? T("serversFailDetail", _serverFail) + added
                : (_serverTotal == 0 ? T("serversEmpty") : T("serversOnline", _serverOnline, _serverTotal)) + added;
        }

        #endregion

        /// <summary>
        /// Formats a localized string by key, with optional arguments.
        /// </summary>
        private static string T(string key, params object[] args) => UiText.S.Format(key, args);

        private enum UiAction
        {
            /// <summary>
            /// None leaves the primary button disabled.
            /// </summary>
            None,
            Play,
            Update,
            Check,
            Settings,
            Browse,
            Cancel
        }
    }
}
