/*
 * Declares the state of the encrypt and decrypt window and the timer loop that applies it. The
 * constructor sets the starting view mode and title, clears backgrounds and starts a 100 ms
 * dispatcher timer. Each tick stops the timer, configures the view on the first tick, and runs
 * UpdateDisplay when bUpdateDisplay is set. It then restarts unless the window is unloading.
 * SetDisplayForEncrypt shows one half of the window and hides the other.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;


namespace FlowInspector3
{
    public partial class EncryptDecryptWindow : Window
    {
        // If decrypted file should be opened when window closed
        public string DecryptedFileToOpenWhenClosed { get; private set; } = "";

        /// <summary>
        /// Which half is on show; changed only through ConfigureDisplayForMode, which toggle and
        /// the first tick both call.
        /// </summary>
        private CryptoViewModes DisplayMode;

        /// <summary>
        /// Paths in this window use an empty string for "none"; every check tests Length, so they
        /// must not be null.
        /// </summary>
        private string _fileToEncrypt = "";
        /// <summary>
        /// Modes start from the last ones stored in Globals, which the mode selectors update.
        /// </summary>
        private CryptoEncryptModes _encryptMode = Globals.Crypto_LastEncryptMode;

        /// <summary>
        /// Key file chosen for public-key encryption; read by IsEncryptPublicKeyFileValid and
        /// EncryptFile.
        /// </summary>
        private string _encryptPublicKeyFile = "";

        /// <summary>
        /// Output of the last successful encryption; cleared whenever an input or mode changes.
        /// </summary>
        private string _encryptedFile = "";
 

        private string _fileToDecrypt = "";
        private CryptoDecryptModes _decryptMode = Globals.Crypto_LastDecryptMode;
 

        /// <summary>
        /// Output of the last successful decryption; it enables the Open button and can end up in
        /// DecryptedFileToOpenWhenClosed.
        /// </summary>
        private string _decryptedFile = "";

        /// <summary>
        /// Target name for an export; set by SelectFile and cleared after each export attempt.
        /// </summary>
        private string _exportPublicKeyFile = "";
        /// <summary>
        /// Path written by the last successful export, shown in the export row.
        /// </summary>
        private string _exportedPublicKeyFile = "";


        /// <summary>
        /// Set by any handler that changes state; cleared by the tick that then runs UpdateDisplay.
        /// </summary>
        private bool bUpdateDisplay = false;

        /// <summary>
        /// Once true, the tick handler stops restarting the timer.
        /// </summary>
        bool bUnloading = false;

        DispatcherTimer TimerUpdateDisplay = null;

        const string EncryptHeading = "Select an existing DLF1/DLF2 file to Encrypt using either any Public key, your Private Key, or a secure Passphrase.";

        const string EncryptMore = "In order to Decrypt the file, use your Private Key (if encrypted with your Public Key), or the Passphrase used to Encrypt the file.";

        const string DecryptHeading = "Select an existing DLFA/DLFS file to Decrypt using either your Private Key (DLFA: encrypted wih Asymmetric Public/Private Key) or a Passphrase (DLFS: encrypted with Symmetric Passphrase).";

        const string DecryptMore = "Flow Inspector will generate and secure the required Public/Private keys; Export the Public Key to allow others to Encrypt files to send to you.";


        /// <summary>
        /// Sets the starting view; the mode-dependent layout is applied on the first timer tick
        /// rather than here.
        /// </summary>
        public EncryptDecryptWindow(CryptoViewModes InitialMode)
        {
            InitializeComponent();

            DisplayMode = InitialMode;

            Title = Globals.EncryptDecryptWindowTitle;

            ClearAllBackgrounds();

            InitializeTimers();
        }


        private void InitializeTimers()
        {
            TimerUpdateDisplay = new DispatcherTimer();
            TimerUpdateDisplay.Tick += new EventHandler(TimerUpdateDisplay_Tick);
            // TimeSpan with days, hours, minutes, seconds and milliseconds, giving 100 ms.
            TimerUpdateDisplay.Interval = new TimeSpan(0, 0, 0, 0, 100); // Every 1/10th Second (ms)
            TimerUpdateDisplay.Start();
        }


        /// <summary>
        /// Makes the first tick run ConfigureDisplayForMode once, after construction has finished.
        /// </summary>
        bool bFirstTickDone = false;
        private void TimerUpdateDisplay_Tick(object sender, EventArgs e)
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                // Stopped while the handler works so no further tick fires during a refresh.
                TimerUpdateDisplay.Stop();
                if (!bFirstTickDone)
                {
                    ConfigureDisplayForMode(DisplayMode);
                    bFirstTickDone = true;
                }

                if (bUpdateDisplay)
                {
                    // Cleared before the refresh so a request made during UpdateDisplay is kept
                    // for the next tick.
                    bUpdateDisplay = false;
                    UpdateDisplay();
                }

            }
            catch (Exception ex)
            {
                string ErrorCaption = $"Crypto Update Display Timer Event Handler";
                LogFile.LogError(MethodName, ErrorCaption, ex);
            }

            // The restart sits outside the try block, so an exception in a refresh does not stop
            // the loop.
            if (!bUnloading)
            {
                TimerUpdateDisplay.Start();
            }
        }


        /// <summary>
        /// Records the mode, shows the matching half's controls and requests a full refresh.
        /// </summary>
        private void ConfigureDisplayForMode(CryptoViewModes NewMode)
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                DisplayMode = NewMode;

                SetDisplayForEncrypt(DisplayMode == CryptoViewModes.ENCRYPT);

                bUpdateDisplay = true;
            }
            catch (Exception ex)
            {
                LogFile.LogError(MethodName, ex);
            }
        }


        /// <summary>
        /// Switches the heading, status and toggle text and shows one half's controls while hiding
        /// the other's. Passphrase icons and reveal labels are always hidden here; UpdateDisplay
        /// shows them later by mode. Path text blocks are blanked and refilled by the refresh that
        /// ConfigureDisplayForMode requests.
        /// </summary>
        private void SetDisplayForEncrypt(bool EncryptIsActiveIsTrue)
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                // Heading, status and toggle button
                UpdateLabel_Content(LabelCryptoHeader, EncryptIsActiveIsTrue, " Encrypt DLF1/DLF2 File:  ", " Decrypt DLFA1/DLFS1 or DLFA2/DLFS2 File:  ");
                UpdateTextBlock_Text(TextBlock_Heading_Description, EncryptIsActiveIsTrue, EncryptHeading, DecryptHeading);
                UpdateTextBlock_Text(TextBlock_Heading_MoreDescription, EncryptIsActiveIsTrue, EncryptMore, DecryptMore);
                UpdateLabel_Content(Label_Status, EncryptIsActiveIsTrue, "Select File to Encrypt", "Select File to Decrypt");
                // The toggle button names the half it switches to, not the one on show.
                UpdateButton_Content(ButtonToggle, EncryptIsActiveIsTrue, "Decrypt  F5", "Encrypt  F5");

                // Encrypt: file to encrypt
                UpdateBorder_Visible(Border_EncryptSelectFileToEncrypt, EncryptIsActiveIsTrue);
                UpdateButton_Visible(ButtonEncryptSelectFileToEncrypt, EncryptIsActiveIsTrue);
                UpdateLabel_Visible(Label_EncryptSelectFileToEncrypt, EncryptIsActiveIsTrue);
                UpdateTextBlock_Visible(TextBlock_EncryptSelectFileToEncryptUnderscoreSafe, EncryptIsActiveIsTrue);

                // Encrypt: public key
                UpdateBorder_Visible(Border_EncryptSelectPublicKey, EncryptIsActiveIsTrue);
                UpdateButton_Visible(ButtonEncryptSelectPublicKey, EncryptIsActiveIsTrue);
                UpdateLabel_Visible(Label_EncryptSelectPublicKey, EncryptIsActiveIsTrue);
                UpdateTextBlock_Visible(TextBlock_EncryptSelectPublicKeyUnderscoreSafe, EncryptIsActiveIsTrue);

                // Encrypt: passphrase (icons and reveal labels stay hidden until UpdateDisplay decides)
                UpdateBorder_Visible(Border_EncryptSelectPassphrase, EncryptIsActiveIsTrue);
                UpdateButton_Visible(ButtonEncryptSelectPassphrase, EncryptIsActiveIsTrue);
                UpdatePasswordBox_Visible(PasswordBox_EncryptSelectPassphrase, EncryptIsActiveIsTrue);
                UpdatePasswordBox_Visible(PasswordBox_EncryptConfirmPassphrase, EncryptIsActiveIsTrue);
                UpdateImage_Visible(Image_EncryptGeneratePassphrase, false);
                UpdateLabel_Visible(Label_EncryptSelectPassphrase_Reveal, false);
                UpdateImage_Visible(Image_EncryptSelectViewPassphrase, false);
                UpdateImage_Visible(Image_EncryptSelectCopyPassphrase, false);
                UpdateImage_Visible(Image_EncryptSelectPastePassphrase, false);
                UpdateLabel_Visible(Label_EncryptConfirmPassphrase_Reveal, false);
                UpdateImage_Visible(Image_EncryptConfirmViewPassphrase, false);
                UpdateImage_Visible(Image_EncryptConfirmCopyPassphrase, false);
                UpdateImage_Visible(Image_EncryptConfirmPastePassphrase, false);

                // Encrypt: private key
                UpdateBorder_Visible(Border_EncryptSelectPrivateKey, EncryptIsActiveIsTrue);
                UpdateButton_Visible(ButtonEncryptSelectPrivateKey, EncryptIsActiveIsTrue);
                UpdateLabel_Visible(Label_EncryptSelectPrivateKey, EncryptIsActiveIsTrue);
                UpdateTextBlock_Visible(TextBlock_EncryptSelectPrivateKeyUnderscoreSafe, EncryptIsActiveIsTrue);

                // Encrypt: encrypted file
                UpdateBorder_Visible(Border_EncryptEncryptedFile, EncryptIsActiveIsTrue);
                UpdateButton_Visible(ButtonEncryptSelectedFile, EncryptIsActiveIsTrue);
                UpdateLabel_Visible(Label_EncryptEncryptedFile, EncryptIsActiveIsTrue);
                UpdateTextBlock_Visible(TextBlock_EncryptEncryptedFileUnderscoreSafe, EncryptIsActiveIsTrue);

                // Encrypt path displays are emptied; UpdateDisplay writes the current paths back.
                UpdateTextBlock_Text(TextBlock_EncryptSelectFileToEncryptUnderscoreSafe, true, "", "");
                UpdateTextBlock_Text(TextBlock_EncryptSelectPublicKeyUnderscoreSafe, true, "", "");
                UpdateTextBlock_Text(TextBlock_EncryptSelectPrivateKeyUnderscoreSafe, true, "", "");
                UpdateTextBlock_Text(TextBlock_EncryptEncryptedFileUnderscoreSafe, true, "", "");

                // Decrypt: file to decrypt
                UpdateBorder_Visible(Border_DecryptSelectFileToDecrypt, !EncryptIsActiveIsTrue);
                UpdateButton_Visible(ButtonDecryptSelectFileToDecrypt, !EncryptIsActiveIsTrue);
                UpdateLabel_Visible(Label_DecryptSelectFileToDecrypt, !EncryptIsActiveIsTrue);
                UpdateTextBlock_Visible(TextBlock_DecryptSelectFileToDecryptUnderscoreSafe, !EncryptIsActiveIsTrue);

                // Decrypt: private key
                UpdateBorder_Visible(Border_DecryptSelectPrivateKey, !EncryptIsActiveIsTrue);
                UpdateButton_Visible(ButtonDecryptSelectPrivateKey, !EncryptIsActiveIsTrue);
                UpdateLabel_Visible(Label_DecryptSelectPrivateKey, !EncryptIsActiveIsTrue);
                UpdateTextBlock_Visible(TextBlock_DecryptSelectPrivateKeyUnderscoreSafe, !EncryptIsActiveIsTrue);

                // Decrypt: passphrase
                UpdateBorder_Visible(Border_DecryptSelectPassphrase, !EncryptIsActiveIsTrue);
                UpdateButton_Visible(ButtonDecryptSelectPassphrase, !EncryptIsActiveIsTrue);
                UpdatePasswordBox_Visible(PasswordBox_DecryptSelectPassphrase, !EncryptIsActiveIsTrue);
                UpdatePasswordBox_Visible(PasswordBox_DecryptConfirmPassphrase, !EncryptIsActiveIsTrue);
                UpdateImage_Visible(Image_DecryptSelectViewPassphrase, false);
                UpdateImage_Visible(Image_DecryptSelectCopyPassphrase, false);
                UpdateImage_Visible(Image_DecryptSelectPastePassphrase, false);
                UpdateLabel_Visible(Label_DecryptSelectPassphrase_Reveal, false);
                UpdateImage_Visible(Image_DecryptConfirmViewPassphrase, false);
                UpdateImage_Visible(Image_DecryptConfirmCopyPassphrase, false);
                UpdateImage_Visible(Image_DecryptConfirmPastePassphrase, false);
                UpdateLabel_Visible(Label_DecryptConfirmPassphrase_Reveal, false);

                // Decrypt: decrypted file
                UpdateBorder_Visible(Border_DecryptDecryptedFile, !EncryptIsActiveIsTrue);
                UpdateButton_Visible(ButtonDecryptSelectedFile, !EncryptIsActiveIsTrue);
                UpdateLabel_Visible(Label_DecryptDecryptedFile, !EncryptIsActiveIsTrue);
                UpdateTextBlock_Visible(TextBlock_DecryptDecryptedFileUnderscoreSafe, !EncryptIsActiveIsTrue);

                UpdateTextBlock_Text(TextBlock_DecryptSelectFileToDecryptUnderscoreSafe, true, "", "");
                UpdateTextBlock_Text(TextBlock_DecryptSelectPrivateKeyUnderscoreSafe, true, "", "");
                UpdateTextBlock_Text(TextBlock_DecryptDecryptedFileUnderscoreSafe, true, "", "");

                // The Open button follows the decrypt half; its enabled state is set separately by
                // UpdateDisplay.
                UpdateButton_Visible(ButtonOpenDecryptedFile, !EncryptIsActiveIsTrue);
            }
            catch (Exception ex)
            {
                LogFile.LogError(MethodName, ex);
            }
        }
    }
}
