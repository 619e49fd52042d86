using Microsoft.Win32;
using System;
using System.IO;
using System.Windows.Controls;
using System.Windows.Media;

namespace FlowInspector3
{
    /// <summary>
    /// Helpers of the encrypt/decrypt window.
    /// </summary>
    public static partial class Utilities
    {
        /// <summary>
        /// The pack URI of an image the program carries as a resource, e.g. "images/copy_disabled.png".
        /// </summary>
        public static Uri GetResourceImage(string ResourcePath)
        {
            return new Uri("pack://application:,,,/FlowInspector3;component/" + ResourcePath, UriKind.Absolute);
        }

        /// <summary>
        /// Colours a row of the window: none by default, green when its input is ready, red when
        /// one is required.
        /// </summary>
        public static void UpdateCryptoBorderBackground(Border CryptoBorder, CryptoBackgrounds Background)
        {
            switch (Background)
            {
                case CryptoBackgrounds.READY:
                    CryptoBorder.Background = Brushes.Honeydew;
                    break;
                case CryptoBackgrounds.REQUIRED:
                    CryptoBorder.Background = Brushes.MistyRose;
                    break;
                default:
                    CryptoBorder.Background = Brushes.Transparent;
                    break;
            }
        }

        /// <summary>
        /// Asks where to export the public key (.asc). Returns "" when the operator cancels or
        /// names a file that already exists: an export never replaces a file.
        /// </summary>
        public static string GetNewPublicKeyFileName_OnlyIfItDoesntExist()
        {
            SaveFileDialog dlg = new SaveFileDialog
            {
                Title = "Export Public Key",
                Filter = "Public Key (*.asc)|*.asc",
                DefaultExt = ".asc",
                FileName = "FlowInspector3_PublicKey.asc",
                InitialDirectory = Globals.GetDataFolderBasedOnSettings(),
                OverwritePrompt = false
            };

            if (dlg.ShowDialog() != true)
            {
                return "";
            }

            if (File.Exists(dlg.FileName))
            {
                Messages.ShowAndLogMessage("Public Key File already exists:\n\n" + dlg.FileName + "\n\nSelect a new File Name to Export the Public Key.", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                return "";
            }

            return dlg.FileName;
        }
    }
}
