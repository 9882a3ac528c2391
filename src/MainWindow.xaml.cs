/*
 * Code-behind for the main window. It gives the view model delegates for folder browsing and for
 * opening settings, passes settings-pane events back to it, and starts it once the window has
 * loaded. Saving and dismissing both hide the settings page, but only saving then awaits
 * SettingsClosedAsync. Closing cancels pane work and then view-model work before the base handler
 * runs.
 */
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace DraveVel;

public partial class MainWindow : Window
{
    private readonly MainWindowViewModel _viewModel = new();

    public MainWindow()
    {
        InitializeComponent();
        DataContext = _viewModel;
        _viewModel.Browse = BrowseAsync;
        _viewModel.EditSettings = EditSettingsAsync;

        // Both close paths pass any admin unlock on to the view model before hiding the page, so
        // an unlock made during the edit is kept even when the changes are dismissed.
        SettingsPane.Saved += async (_, _) =>
        {
            if (SettingsPane.AdminUnlocked)
            {
                _viewModel.UnlockServerBrowser();
            }

            _viewModel.HideSettingsPage();
            await _viewModel.SettingsClosedAsync(saved: true);
        };
        SettingsPane.Dismissed += (_, _) =>
        {
            if (SettingsPane.AdminUnlocked)
            {
                _viewModel.UnlockServerBrowser();
            }

            _viewModel.HideSettingsPage();
        };
        SettingsPane.AdminUnlockedChanged += (_, _) => _viewModel.UnlockServerBrowser();
        SettingsPane.ErrorChanged += (_, _) => SettingsFooterError.Text = SettingsPane.FormError;

        Loaded += async (_, _) => await _viewModel.StartAsync();
    }

    protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
    {
        SettingsPane.CancelWork();
        _viewModel.Cancel();
        base.OnClosing(e);
    }

    private void OnHeaderPressed(object sender, MouseButtonEventArgs e)
    {
        // IsInsideButton walks up from the element that was hit, so a press on a button's inner
        // text or icon is left to that button and does not start a window drag.
        if (IsInsideButton(e.OriginalSource as DependencyObject))
        {
            return;
        }

        // DragMove needs the left button to be held down, so presses with other buttons are
        // ignored.
        if (e.ChangedButton == MouseButton.Left)
        {
            DragMove();
        }
    }

    private static bool IsInsideButton(DependencyObject? source)
    {
        for (; source != null; source = VisualTreeHelper.GetParent(source))
        {
            if (source is System.Windows.Controls.Button)
            {
                return true;
            }
        }

        return false;
    }

    private void OnMinimize(object sender, RoutedEventArgs e) => WindowState = WindowState.Minimized;

    private void OnClose(object sender, RoutedEventArgs e) => Close();

    private async Task BrowseAsync()
    {
        using var dialog = new System.Windows.Forms.FolderBrowserDialog
        {
            Description = UiText.S.Get("selectSteam"),
            ShowNewFolderButton = false
        };

        var suggestedFolder = _viewModel.SuggestedSteamFolder;
        // The suggestion is used only when it names a directory that exists; otherwise the dialog
        // opens at its default location.
        if (!string.IsNullOrWhiteSpace(suggestedFolder) && Directory.Exists(suggestedFolder))
        {
            dialog.SelectedPath = suggestedFolder;
        }

        // Cancelling or closing the dialog leaves the current directory unchanged.
        if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
        {
            return;
        }

        if (!string.IsNullOrWhiteSpace(dialog.SelectedPath))
        {
            await _viewModel.SetSteamDirectoryAsync(dialog.SelectedPath);
        }
    }

    private void OnOpenSite(object sender, MouseButtonEventArgs e)
    {
        // With UseShellExecute the shell passes the address to the default browser. Without it,
        // Process.Start would try to run the address as an executable.
        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
        {
            FileName = "https://modpack-site.example/",
            UseShellExecute = true
        });
    }

    private void OnOpenWorkshop(object sender, MouseButtonEventArgs e)
    {
        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
        {
            FileName = "https://steamcommunity.com/sharedfiles/filedetails/?id=3245522442",
            UseShellExecute = true
        });
    }

    private void OnSettingsCancel(object sender, RoutedEventArgs e) => SettingsPane.Dismiss();

    private void OnSettingsSave(object sender, RoutedEventArgs e) => SettingsPane.Commit();

    private Task EditSettingsAsync()
    {
        // While the page is already open, the pane is not reloaded from the view model's settings.
        if (!_viewModel.ShowSettings)
        {
            SettingsPane.Load(_viewModel.Settings);
            _viewModel.ShowSettingsPage();
        }

        return Task.CompletedTask;
    }
}
