using System;
using System.Diagnostics;
using System.Globalization;
using System.Net.Http;
using System.Reflection;
using System.Windows;
using System.Windows.Input;

namespace FlowInspector3
{
    /// <summary>
    /// Asks the update address held in the settings for the application's latest version (see
    /// Utilities.TryParseUpdateAnswer) and offers its download when it is newer than this one.
    /// ReturnValue is true when the operator takes the update: its address is opened in the
    /// browser and the program exits for it. An automatic check closes itself unless it has an
    /// update to offer.
    /// </summary>
    public partial class CheckUpdateWindow : Window
    {
        public bool ReturnValue { get; private set; } = false;

        private readonly CheckUpdateApplications Application;
        private readonly bool Automatic;
        private Version LatestVersion;
        private string DownloadAddress = "";

        public CheckUpdateWindow(CheckUpdateApplications Application, bool Automatic)
        {
            this.Application = Application;
            this.Automatic = Automatic;
            InitializeComponent();
            Label_CurrentVersion.Content = Globals.GetAssemblyVersion();
            TextBlock_Address_UnderscoreSafe.Text = Globals.Settings_UpdateCheckAddress;
        }

        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            TextBlock_Status.Text = "Checking for an Update ..";
            try
            {
                string answer;
                using (HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(15) })
                {
                    answer = await client.GetStringAsync(Globals.Settings_UpdateCheckAddress);
                }
                Globals.LastUpdateCheck = DateTime.Now.ToString("s", CultureInfo.InvariantCulture);

                if (!Utilities.TryParseUpdateAnswer(answer, Application, out LatestVersion, out DownloadAddress))
                {
                    LogFile.LogWarning(MethodName, "The update answer holds no version and download for " + Application + ":\n" + answer);
                    ShowResultOrClose("The Update Server's Answer holds no Version for " + Application + ".");
                }
                else if (Utilities.IsNewerVersion(LatestVersion, Version.Parse(Globals.GetAssemblyVersion())))
                {
                    LogFile.LogInfo(MethodName, "Update available: " + LatestVersion + ", " + DownloadAddress);
                    Label_LatestVersion.Content = LatestVersion;
                    TextBlock_Status.Text = "An Update is Available: v" + LatestVersion;
                    ButtonDownload.IsEnabled = true;
                }
                else
                {
                    Label_LatestVersion.Content = LatestVersion;
                    ShowResultOrClose("This is the Latest Version.");
                }
            }
            catch (Exception ex)
            {
                LogFile.LogWarning(MethodName, "Update check at " + Globals.Settings_UpdateCheckAddress + " failed: " + ex.Message);
                ShowResultOrClose("Unable to Check for an Update: " + ex.Message);
            }
        }

        private void ShowResultOrClose(string Result)
        {
            TextBlock_Status.Text = Result;
            // The operator may have closed the window while the answer was awaited.
            if (Automatic && IsVisible)
            {
                Close();
            }
        }

        private void ButtonDownload_Click(object sender, RoutedEventArgs e)
        {
            if (Messages.PromptLaunchBrowserToDownload_YesNo(LatestVersion.ToString()) == MessageBoxResult.Yes)
            {
                Process.Start(DownloadAddress);
                ReturnValue = true;
                Close();
            }
        }

        private void ButtonClose_Click(object sender, ExecutedRoutedEventArgs e) { Close(); }
    }
}
