/*
 * Edits launcher settings and runs the admin modpack upload. Load copies a LauncherSettings into
 * the controls, and Commit checks the Steam folder through GameLocator and writes the values back
 * into that same object before raising Saved; on bad input it sets FormError and raises
 * ErrorChanged instead. Admin login checks the password and loads stored key pairs, which Save key
 * and Upload both merge with typed values through TryResolveCredentials. Only one upload runs at a
 * time; it reports progress into UploadStatus and stops through CancelWork or Dismiss. Language
 * changes re-render labels from the remembered key note and uploaded version.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

using DraveVel.Core;

namespace DraveVel
{
    /// <summary>
    /// The gear panel: Steam folder, download threads, online check, and the
    /// admin section for storage keys and modpack upload.
    /// </summary>
    public partial class SettingsView : UserControl
    {
        private LauncherSettings _settings = new LauncherSettings();
        /// <summary>
        /// Stored key pairs; either can be null when nothing was stored or imported.
        /// </summary>
        private R2Credentials _credentials;
        private R2Credentials _ovhCredentials;
        /// <summary>
        /// Token source of the latest upload; null until the first upload starts.
        /// </summary>
        private CancellationTokenSource _upload;
        /// <summary>
        /// Set to 1 while an upload runs and reset to 0 on every exit path of OnUpload.
        /// </summary>
        private int _uploading;
        /// <summary>
        /// Last published version, kept so ApplyLanguage can rebuild the success text.
        /// </summary>
        private string _uploadedVersion;

        public bool AdminUnlocked { get; private set; }
        public string FormError { get; private set; } = "";

        public event EventHandler Saved;
        public event EventHandler Dismissed;
        public event EventHandler AdminUnlockedChanged;
        public event EventHandler ErrorChanged;

        /// <summary>Which note is showing under the admin keys.</summary>
        private enum KeyNote { None, Paste, Partial, Replace, Saved }
        /// <summary>
        /// Remembered so ApplyLanguage can reproduce the current key message in a new language.
        /// </summary>
        private KeyNote _keyNote;

        public SettingsView()
        {
            InitializeComponent();
            UiText.S.PropertyChanged += (sender, args) => ApplyLanguage();
        }

        private void OnThreadsChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The slider's change handler can run while InitializeComponent is still building the
            // controls, before ThreadsLabel is assigned.
            if (ThreadsLabel != null) ThreadsLabel.Text = LabelFor(e.NewValue);
        }

        public void Load(LauncherSettings settings)
        {
            _settings = settings;
            // SteamPath is shown first, falling back to GamePath, then to an empty box.
            SteamBox.Text = settings.SteamPath ?? settings.GamePath ?? "";
            int threads = settings.DownloadConcurrency;
            // Clamped to 1..16, so a stored 0 shows as 1 and 20 as 16.
            if (threads < 1) threads = 1;
            if (threads > 16) threads = 16;
            Threads.Value = threads;
            OnlineCheck.IsChecked = settings.RequireOnlineCheck;
            ThreadsLabel.Text = LabelFor(Threads.Value);
            SetError("");
            // AdminUnlocked is only ever set to true here, so after a login the admin panel stays
            // visible on later loads.
            AdminPanel.Visibility = AdminUnlocked ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>Stop anything this view started. Discarding just means no Save.</summary>
        public void CancelWork()
        {
            // Signals the token passed to UploadAsync; does nothing when no upload was started.
            _upload?.Cancel();
        }

        private void OnBrowse(object sender, RoutedEventArgs e)
        {
            // The native folder dialog for the Steam install folder.
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                dialog.Description = UiText.S.Get("selectSteam");
                dialog.ShowNewFolderButton = false;
                if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;
                if (!string.IsNullOrWhiteSpace(dialog.SelectedPath)) SteamBox.Text = dialog.SelectedPath;
            }
        }

        private void OnAdminLogin(object sender, RoutedEventArgs e)
        {
            if (!AdminPassword.Verify(AdminPasswordBox.Password))
            {
                SetError(UiText.S.Get("badPassword"));
                return;
            }

            // The password box is cleared only after a successful check.
            AdminPasswordBox.Password = "";
            SetError("");
            AdminUnlocked = true;
            // A stored pair is preferred; otherwise one is imported from the environment.
            _credentials = R2CredentialStore.TryLoad() ?? R2CredentialStore.TryImportEnvironment();
            _ovhCredentials = R2CredentialStore.TryLoadOvh();
            AdminPanel.Visibility = Visibility.Visible;
            // Chooses the key message from which pairs were found.
            ShowKeyNote();
            AdminUnlockedChanged?.Invoke(this, EventArgs.Empty);
        }

        private void OnSaveKey(object sender, RoutedEventArgs e)
        {
            if (!TryResolveCredentials(out var credentials, out var ovhCredentials, out var error))
            {
                SetError(error);
                return;
            }

            // Both pairs are written, replacing whatever was stored.
            R2CredentialStore.Save(credentials);
            R2CredentialStore.SaveOvh(ovhCredentials);
            _credentials = credentials;
            _ovhCredentials = ovhCredentials;
            AccessKeyBox.Text = "";
            SecretBox.Password = "";
            OvhAccessKeyBox.Text = "";
            OvhSecretBox.Password = "";
            SetError("");
            _keyNote = KeyNote.Saved;
            KeyStatus.Text = UiText.S.Get("r2Saved");
        }

        private async void OnUpload(object sender, RoutedEventArgs e)
        {
            // Exchange returns the previous value, so a second click during a running upload sees
            // 1 and leaves.
            if (Interlocked.Exchange(ref _uploading, 1) == 1) return;
            if (!TryResolveCredentials(out var credentials, out var ovhCredentials, out var error))
            {
                SetError(error);
                _uploading = 0;
                return;
            }

            var moduleRoot = ModpackUploader.ModuleDirectory(_settings.GamePath, _settings.SteamPath);
            // Without a module folder there is nothing to upload, so the guard is released and no
            // token is created.
            if (moduleRoot == null) { SetError(UiText.S.Get("modpackMissing")); _uploading = 0; return; }

            _upload = new CancellationTokenSource();
            SetUploadEnabled(false);
            SetError("");

            try
            {
                // Typed keys are stored only when nothing is stored yet; replacing stored keys is
                // left to Save key.
                if (!R2CredentialStore.Exists) R2CredentialStore.Save(credentials);
                if (!R2CredentialStore.OvhExists) R2CredentialStore.SaveOvh(ovhCredentials);
                _credentials = credentials;
                _ovhCredentials = ovhCredentials;
                // Progress created on the UI thread posts its reports back there, and
                // ConfigureAwait(true) resumes there, so the control writes that follow run on the
                // UI thread.
                var published = await ModpackUploader.UploadAsync(moduleRoot, credentials, ovhCredentials,
                    new Progress<string>(text => UploadStatus.Text = text), _upload.Token).ConfigureAwait(true);
                // Cancellation clears this field, so a language change then leaves the cancel
                // message in place.
                _uploadedVersion = published.Version;
                UploadStatus.Text = UiText.S.Format("liveFeedNow", published.Version);
                AccessKeyBox.Text = "";
                SecretBox.Password = "";
                OvhAccessKeyBox.Text = "";
                OvhSecretBox.Password = "";
            }
            catch (OperationCanceledException) { _uploadedVersion = null; UploadStatus.Text = UiText.S.Get("uploadCancelled"); }
            catch (Exception failure) { SetError(failure.Message); Log.Error("admin upload failed", failure); }
            finally { SetUploadEnabled(true); _uploading = 0; }
        }

        /// <summary>
        /// Builds both key pairs from what is typed and what is stored, keeping a
        /// stored key when the field is left blank.
        /// </summary>
        private bool TryResolveCredentials(out R2Credentials credentials, out R2Credentials ovhCredentials, out string error)
        {
            // A blank field falls back to the stored value: with the access box blank, a new
            // secret typed and stored key "A", the result pairs "A" with the new secret.
            string accessKeyId = string.IsNullOrWhiteSpace(AccessKeyBox.Text) ? _credentials?.AccessKeyId : AccessKeyBox.Text.Trim();
            string secretAccessKey = string.IsNullOrWhiteSpace(SecretBox.Password) ? _credentials?.SecretAccessKey : SecretBox.Password.Trim();
            string ovhAccessKeyId = string.IsNullOrWhiteSpace(OvhAccessKeyBox.Text) ? _ovhCredentials?.AccessKeyId : OvhAccessKeyBox.Text.Trim();
            string ovhSecretAccessKey = string.IsNullOrWhiteSpace(OvhSecretBox.Password) ? _ovhCredentials?.SecretAccessKey : OvhSecretBox.Password.Trim();
            // Null parts become empty strings, so both pairs are never null.
            credentials = new R2Credentials { AccessKeyId = accessKeyId ?? "", SecretAccessKey = secretAccessKey ?? "" };
            ovhCredentials = new R2Credentials { AccessKeyId = ovhAccessKeyId ?? "", SecretAccessKey = ovhSecretAccessKey ?? "" };
            // Both pairs must be complete; one complete pair alone still reports r2NeedBoth.
            if (credentials.IsComplete && ovhCredentials.IsComplete) { error = ""; return true; }
            error = UiText.S.Get("r2NeedBoth");
            return false;
        }

        private void ShowKeyNote()
        {
            // Neither pair gives Paste, exactly one gives Partial, both give Replace.
            _keyNote = _credentials == null && _ovhCredentials == null
                ? KeyNote.Paste
                : (_credentials == null || _ovhCredentials == null ? KeyNote.Partial : KeyNote.Replace);
            KeyStatus.Text = UiText.S.Get(_keyNote == KeyNote.Partial ? "keysPartial" : _keyNote == KeyNote.Replace ? "r2Replace" : "r2Paste");
        }

        private void SetUploadEnabled(bool enabled)
        {
            UploadButton.IsEnabled = enabled;
            SaveKeyButton.IsEnabled = enabled;
            LoginButton.IsEnabled = enabled;
        }

        private void ApplyLanguage()
        {
            ThreadsLabel.Text = LabelFor(Threads.Value);
            // None yields an empty status.
            KeyStatus.Text = _keyNote == KeyNote.Paste ? UiText.S.Get("r2Paste")
                           : _keyNote == KeyNote.Partial ? UiText.S.Get("keysPartial")
                           : _keyNote == KeyNote.Replace ? UiText.S.Get("r2Replace")
                           : _keyNote == KeyNote.Saved ? UiText.S.Get("r2Saved") : "";
            if (!string.IsNullOrEmpty(_uploadedVersion)) UploadStatus.Text = UiText.S.Format("liveFeedNow", _uploadedVersion);
        }

        /// <summary>Closes the panel, stopping any running upload.</summary>
        public void Dismiss()
        {
            // The upload is cancelled before listeners learn the panel closed.
            CancelWork();
            Dismissed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Writes the form back, or reports why the input is bad.</summary>
        public void Commit()
        {
            string raw = SteamBox.Text?.Trim();
            // An empty box clears both paths and is not an error.
            if (string.IsNullOrEmpty(raw))
            {
                _settings.SteamPath = null;
                _settings.GamePath = null;
            }
            else
            {
                LocateResult located = GameLocator.Locate(raw);
                // On a failed lookup nothing in _settings has changed yet and Saved is not raised.
                if (!located.Ok || located.Location == null)
                {
                    SetError(UiText.S.LocateError(located.Error));
                    return;
                }
                // When the locator gives no Steam path, the typed text is kept as the Steam path.
                _settings.SteamPath = located.Location.SteamPath ?? raw;
                _settings.GamePath = located.Location.GamePath;
            }

            // The slider value is rounded, so 3.6 is stored as 4.
            _settings.DownloadConcurrency = (int)Math.Round(Threads.Value);
            _settings.RequireOnlineCheck = OnlineCheck.IsChecked == true;
            // Raised only after every field has been written back.
            Saved?.Invoke(this, EventArgs.Empty);
        }

        private void SetError(string message)
        {
            FormError = message;
            ErrorChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The label shows the rounded thread count, so 4.4 shows as 4.
        /// </summary>
        private static string LabelFor(double value) => UiText.S.Format("parallel", (int)Math.Round(value));
    }
}
