/*
 * Lists the shared recent-file entries from Globals.RecentFilesObject_Current and lets the user
 * pick one to open. Open accepts only a selected entry whose file passes Utilities.IsFileValid. It
 * then sets SelectedFileName and closes with CloseResult OK; otherwise the window stays open with
 * a warning or message. The window restores its saved placement when its handle is created and
 * saves it again on closing.
 */
using Xceed.Wpf.Toolkit;

using System;
using System.ComponentModel;
using System.Security.Policy;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Automation;
using System.Windows.Automation.Provider;
using System.Security.Cryptography;

namespace FlowInspector3
{
    /// <summary>
    /// Interaction logic for RecentFilesWindow.xaml
    /// </summary>
    public partial class RecentFilesWindow : Window
    {
        /// <summary>
        /// Callers should read SelectedFileName only when this is OK; on other paths the name stays
        /// "".
        /// </summary>
        public MessageBoxResult CloseResult { get; private set; } = MessageBoxResult.Cancel;
        public String SelectedFileName { get; private set; } = "";

        /// <summary>
        /// The header counts the path list, while the list box shows RecentFileInfos.
        /// </summary>
        int _count;

        public RecentFilesWindow()
        {
            string methodName = "RecentFilesWindow.Constructor()";
            // Moving focus to the first focusable element once loaded lets the keyboard work
            // without a click.
            Loaded += (sender, e) => MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
            try
            {
                InitializeComponent();

                Title = Globals.RecentFilesWindowTitle;

                // A null RecentFileList throws here; the catch logs it and the window opens with
                // no items bound.
                _count = Globals.RecentFilesObject_Current.RecentFileList.Count;
                LabelRecentFilesHeader.Content = String.Format(" Recent Files: {0}", _count);
                Label_SelectFile_Warning.Visibility = System.Windows.Visibility.Hidden;

                // Binds the shared List directly; a List raises no change notifications, so later
                // edits to it are not reflected while the window is open.
                ListBoxRecentFiles.ItemsSource = Globals.RecentFilesObject_Current.RecentFileInfos;
            }
            catch (Exception ex)
            {
                LogFile.LogError(methodName, ex, false, false, false);
            }
        }

        /// <summary>
        /// The command binding (Return) and the button Click pass different argument types, so each
        /// needs its own handler. Both go to DoOpen.
        /// </summary>
        private void ButtonOpen_Click(object sender, ExecutedRoutedEventArgs e)
        {
            string methodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            try
            {
                DoOpen();
            }
            catch (Exception ex) { LogFile.LogError(methodName, ex, false, false, false); return; }
        }

        private void ButtonOpen_Click(object sender, RoutedEventArgs e)
        {
            string methodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            try
            {
                DoOpen();
            }
            catch (Exception ex) { LogFile.LogError(methodName, ex, false, false, false); return; }
        }

        private void DoOpen()
        {
            string methodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            try
            {
                // With nothing selected, the warning label appears and the window stays open.
                if (ListBoxRecentFiles.SelectedItem != null)
                {
                    SelectedFileName = ((MeterFileInformation)(ListBoxRecentFiles.SelectedItem)).FilePath.ToString();
                    // The file is checked at open time. On failure a message is shown and the name
                    // is reset, leaving the window open for another choice.
                    if (Utilities.IsFileValid(SelectedFileName))
                    {
                        CloseResult = MessageBoxResult.OK;
                        Close();
                    }
                    else
                    {
                        Messages.ShowFileDoesNotExist(SelectedFileName);
                        SelectedFileName = "";
                    }
                }
                else
                {
                    Label_SelectFile_Warning.Visibility = System.Windows.Visibility.Visible;
                }
            }
            catch (Exception ex) { LogFile.LogError(methodName, ex, false, false, false); return; }
        }

        /// <summary>
        /// Only hides the warning; clearing the selection does not bring it back.
        /// </summary>
        private void ListBoxRecentFiles_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            string methodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            try
            {
                if (ListBoxRecentFiles.SelectedItem != null)
                {
                    Label_SelectFile_Warning.Visibility = System.Windows.Visibility.Hidden;
                }
            }
            catch (Exception ex) { LogFile.LogError(methodName, ex, false, false, false); return; }
        }

        private void ButtonCancel_Click(object sender, ExecutedRoutedEventArgs e)
        {
            string methodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            try
            {
                // Closes without touching CloseResult, so it keeps its initial Cancel.
                Close();
            }
            catch (Exception ex) { LogFile.LogError(methodName, ex, false, false, false); return; }
        }


        private void TextBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
            string methodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            try
            {
                // Both single and double clicks are only logged; opening is left to DoOpen.
                if (e.ClickCount >= 2)
                {
                    LogFile.LogInfo("Doubleclick", false, false);
                }
                else
                {
                    LogFile.LogInfo("Click", false, false);
                }
            }
            catch (Exception ex) { LogFile.LogError(methodName, ex, false, false, false); return; }
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            // Applied here, once the window handle exists and before the window is shown, so the
            // restored placement is in effect on first display.
            WindowPlacement.ApplyPlacement(this);
        }

        private void ClosingTrigger(object sender, CancelEventArgs e)
        {
            WindowPlacement.SavePlacement(this);
        }
    }
}
