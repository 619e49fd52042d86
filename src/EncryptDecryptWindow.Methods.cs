/*
 * Drives a WPF window that encrypts files by passphrase, private key or a chosen public key,
 * decrypts them by passphrase or private key, and exports the public key. Keyboard commands and
 * buttons come in pairs that call one shared method. These methods change the window's path and
 * mode fields and set bUpdateDisplay instead of redrawing. The dispatcher timer in the window's
 * other partial file then calls UpdateDisplay, which rebuilds visibility, enabled state, border
 * colours and the status line from those fields. Each crypto operation runs a self test first,
 * then passes its success flag and output path to a Show...Results method that reports it and
 * records the path.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace FlowInspector3
{
    public partial class EncryptDecryptWindow
    {
        /// <summary>
        /// The select-file command and the select-file button both end in SelectFile with the
        /// encrypt input type, so keyboard and mouse take the same path; every command and button
        /// pair below follows this pattern.
        /// </summary>
        private void CommandEncryptSelectFile_Execute(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            SelectFile(CryptoFileTypes.FILE_TO_ENCRYPT);
        }


        private void ButtonEncryptSelectFileToEncrypt_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            SelectFile(CryptoFileTypes.FILE_TO_ENCRYPT);
        }

        /// <summary>
        /// Choosing a public key also switches encryption to public-key mode before the file prompt
        /// opens, so the mode changes even if the prompt is cancelled.
        /// </summary>
        private void CommandEncryptSelectPublicKeyFile_Execute(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            SelectPublicKeyForEncryption();
        }

        private void ButtonEncryptSelectPublicKeyFile_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            SelectPublicKeyForEncryption();
        }


        /// <summary>
        /// Switches encryption to passphrase mode; the passphrase itself is typed, pasted or
        /// generated in the password boxes, not chosen here.
        /// </summary>
        private void CommandEncryptSelectPassphrase_Execute(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            SelectPassphraseForEncryption();
        }

        private void ButtonEncryptSelectPassphrase_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            SelectPassphraseForEncryption();
        }


        /// <summary>
        /// Private-key encryption needs no file choice, so this pair only switches the encrypt mode
        /// and clears the previous output.
        /// </summary>
        private void CommandEncryptSelectPrivateKeyFile_Execute(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            SelectPrivateKeyForEncryption();
        }

        private void ButtonEncryptSelectPrivateKey_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            SelectPrivateKeyForEncryption();
        }


        /// <summary>
        /// Runs the encryption for whichever encrypt mode is current; UpdateDisplay only enables
        /// the button when the inputs for that mode pass its checks.
        /// </summary>
        private void CommandEncryptSelectedFile_Execute(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            EncryptFile();
        }

        private void ButtonEncryptSelectedFile_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            EncryptFile();
        }


        /// <summary>
        /// Prompts for a new file name and writes the public key there, then shows the result.
        /// </summary>
        private void CommandEncryptExportPublicKey_Execute(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            ExportPublicKey();
        }

        private void ButtonEncryptExportPublicKey_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ExportPublicKey();
        }


        /// <summary>
        /// Choosing a new file to decrypt also clears any earlier decrypted output, inside
        /// SelectFile.
        /// </summary>
        private void CommandDecryptSelectFile_Execute(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            SelectFile(CryptoFileTypes.FILE_TO_DECRYPT);
        }

        private void ButtonDecryptSelectFileToDecrypt_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            SelectFile(CryptoFileTypes.FILE_TO_DECRYPT);
        }


        /// <summary>
        /// Switches decryption to private-key mode; no key file is chosen, because private-key
        /// decryption takes only the file to decrypt.
        /// </summary>
        private void CommandDecryptSelectPrivateKey_Execute(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            SelectPrivateKeyForDecryption();
        }

        private void ButtonDecryptSelectPrivateKey_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            SelectPrivateKeyForDecryption();
        }


        /// <summary>
        /// Switches decryption to passphrase mode, which makes UpdateDisplay show the two decrypt
        /// password boxes and their icons.
        /// </summary>
        private void CommandDecryptEnterPassphrase_Execute(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            EnterPassphraseForDecryption();
        }

        private void ButtonDecryptSelectPassphrase_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            EnterPassphraseForDecryption();
        }


        /// <summary>
        /// Runs the decryption for whichever decrypt mode is current.
        /// </summary>
        private void CommandDecryptSelectedFile_Execute(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            DecryptFile();
        }

        private void ButtonDecryptSelectedFile_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            DecryptFile();
        }


        /// <summary>
        /// Switches the window between its encrypt half and its decrypt half.
        /// </summary>
        private void ButtonToggle_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            DoToggle();
        }

        private void CommandToggle_Execute(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            DoToggle();
        }

        /// <summary>
        /// The close command goes through DoClose, the same method OpenDecryptedFile uses after it
        /// records which file to open.
        /// </summary>
        private void CommandClose_Execute(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            DoClose();
        }



        /// <summary>
        /// Flips the view mode. Any value other than ENCRYPT becomes ENCRYPT, and ENCRYPT becomes
        /// DECRYPT.
        /// </summary>
        private void DoToggle()
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                DisplayMode = DisplayMode == CryptoViewModes.ENCRYPT ? CryptoViewModes.DECRYPT : CryptoViewModes.ENCRYPT;
                // ConfigureDisplayForMode shows and hides the controls of each half at once;
                // status text, enabled buttons and backgrounds wait for the timer.
                ConfigureDisplayForMode(DisplayMode);

                // Asks the next timer tick to run UpdateDisplay so the newly shown half gets its
                // status message and border colours.
                bUpdateDisplay = true;
            }
            catch (Exception ex)
            {
                LogFile.LogError(MethodName, ex);
            }
        }


        /// <summary>
        /// Prepares the window for closing and closes it; exceptions are logged, not rethrown.
        /// </summary>
        private void DoClose()
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                // With bUnloading set, the timer tick does not restart the timer after its current
                // run, so the update loop ends.
                bUnloading = true;
                // Drops any pending refresh so UpdateDisplay does not run against a window that is
                // closing.
                bUpdateDisplay = false;

                this.Close();
            }
            catch (Exception ex)
            {
                LogFile.LogError(MethodName, ex);
            }
        }


        /// <summary>
        /// Returns every input and output border of both halves to the default background and
        /// empties the four reveal labels, so no passphrase text is left in them; the constructor
        /// calls it once before the timer starts.
        /// </summary>
        private void ClearAllBackgrounds()
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                // Encrypt

                Utilities.UpdateCryptoBorderBackground(this.Border_EncryptSelectFileToEncrypt, CryptoBackgrounds.DEFAULT);

                Utilities.UpdateCryptoBorderBackground(this.Border_EncryptSelectPublicKey, CryptoBackgrounds.DEFAULT);

                Utilities.UpdateCryptoBorderBackground(this.Border_EncryptSelectPassphrase, CryptoBackgrounds.DEFAULT);

                Utilities.UpdateCryptoBorderBackground(this.Border_EncryptSelectPrivateKey, CryptoBackgrounds.DEFAULT);

                Utilities.UpdateCryptoBorderBackground(this.Border_EncryptEncryptedFile, CryptoBackgrounds.DEFAULT);

                Utilities.UpdateCryptoBorderBackground(this.Border_EncryptExportPublicKey, CryptoBackgrounds.DEFAULT);

                // Each reveal label takes the background of the password box it replaces while
                // viewing, so swapping one for the other keeps the same look.
                this.Label_EncryptSelectPassphrase_Reveal.Background = this.PasswordBox_EncryptSelectPassphrase.Background;
                this.Label_EncryptConfirmPassphrase_Reveal.Background = this.PasswordBox_EncryptConfirmPassphrase.Background;
                // The labels are filled again by the PasswordChanged handlers whenever a box's
                // password changes.
                this.Label_EncryptSelectPassphrase_Reveal.Content = "";
                this.Label_EncryptConfirmPassphrase_Reveal.Content = "";


                // Decrypt

                Utilities.UpdateCryptoBorderBackground(this.Border_DecryptSelectFileToDecrypt, CryptoBackgrounds.DEFAULT);

                Utilities.UpdateCryptoBorderBackground(this.Border_DecryptSelectPrivateKey, CryptoBackgrounds.DEFAULT);

                Utilities.UpdateCryptoBorderBackground(this.Border_DecryptSelectPassphrase, CryptoBackgrounds.DEFAULT);

                Utilities.UpdateCryptoBorderBackground(this.Border_DecryptDecryptedFile, CryptoBackgrounds.DEFAULT);

                // Same background matching and emptying for the decrypt pair of reveal labels.
                this.Label_DecryptSelectPassphrase_Reveal.Background = this.PasswordBox_DecryptSelectPassphrase.Background;
                this.Label_DecryptConfirmPassphrase_Reveal.Background = this.PasswordBox_DecryptConfirmPassphrase.Background;
                this.Label_DecryptSelectPassphrase_Reveal.Content = "";
                this.Label_DecryptConfirmPassphrase_Reveal.Content = "";
            }
            catch (Exception ex)
            {
                LogFile.LogError(MethodName, ex);
            }
        }


        /// <summary>
        /// Recomputes the whole visible state from the fields; the timer calls it only when
        /// bUpdateDisplay was set. Both halves are evaluated on every call whatever the view mode,
        /// and each half builds a status message where later steps overwrite earlier ones. The
        /// label then gets the message of the half on show. Example: in decrypt view with a valid
        /// ".dlfs" file, passphrase mode, matching valid passwords and a non-empty _decryptedFile,
        /// the message ends as "Decryption Complete".
        /// </summary>
        private void UpdateDisplay(bool HighlightRequired = false)
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                // The decrypt password boxes and their view, copy and paste icons are shown only
                // in decrypt view with passphrase mode; Hidden keeps their layout space, unlike
                // Collapsed.
                PasswordBox_DecryptSelectPassphrase.Visibility = ((DisplayMode == CryptoViewModes.DECRYPT) && (_decryptMode == CryptoDecryptModes.PASSPHRASE)) ? Visibility.Visible : Visibility.Hidden;
                
                PasswordBox_DecryptConfirmPassphrase.Visibility = ((DisplayMode == CryptoViewModes.DECRYPT) && (_decryptMode == CryptoDecryptModes.PASSPHRASE)) ? Visibility.Visible : Visibility.Hidden;
                
                this.Image_DecryptSelectViewPassphrase.Visibility = ((DisplayMode == CryptoViewModes.DECRYPT) && (_decryptMode == CryptoDecryptModes.PASSPHRASE)) ? Visibility.Visible : Visibility.Hidden;
                
                this.Image_DecryptSelectCopyPassphrase.Visibility = ((DisplayMode == CryptoViewModes.DECRYPT) && (_decryptMode == CryptoDecryptModes.PASSPHRASE)) ? Visibility.Visible : Visibility.Hidden;
                
                this.Image_DecryptSelectPastePassphrase.Visibility = ((DisplayMode == CryptoViewModes.DECRYPT) && (_decryptMode == CryptoDecryptModes.PASSPHRASE)) ? Visibility.Visible : Visibility.Hidden;
                
                this.Image_DecryptConfirmViewPassphrase.Visibility = ((DisplayMode == CryptoViewModes.DECRYPT) && (_decryptMode == CryptoDecryptModes.PASSPHRASE)) ? Visibility.Visible : Visibility.Hidden;
                
                this.Image_DecryptConfirmCopyPassphrase.Visibility = ((DisplayMode == CryptoViewModes.DECRYPT) && (_decryptMode == CryptoDecryptModes.PASSPHRASE)) ? Visibility.Visible : Visibility.Hidden;
                
                this.Image_DecryptConfirmPastePassphrase.Visibility = ((DisplayMode == CryptoViewModes.DECRYPT) && (_decryptMode == CryptoDecryptModes.PASSPHRASE)) ? Visibility.Visible : Visibility.Hidden;


                // Tooltips are set on every pass, but UpdateImageTooltip writes only when the text
                // differs, so repeated ticks cost little.
                UpdateImageTooltip(Image_DecryptSelectViewPassphrase, "View PassPhrase: Select to Unmask PassPhrase Characters");
                UpdateImageTooltip(Image_DecryptSelectCopyPassphrase, "Copy PassPhrase: Select to Copy PassPhrase Characters to Clipboard");
                UpdateImageTooltip(Image_DecryptSelectPastePassphrase, "Paste PassPhrase: Select to Paste PassPhrase Characters from Clipboard");
                UpdateImageTooltip(Image_DecryptConfirmViewPassphrase, "View PassPhrase: Select to Unmask Confirmation PassPhrase Characters");
                UpdateImageTooltip(Image_DecryptConfirmCopyPassphrase, "Copy PassPhrase: Select to Copy Confirmation PassPhrase Characters to Clipboard");
                UpdateImageTooltip(Image_DecryptConfirmPastePassphrase, "Paste PassPhrase: Select to Paste Confirmation PassPhrase Characters from Clipboard");



                // Same rule for the encrypt side: the generate icon, both password boxes and six
                // icons show only in encrypt view with passphrase mode.
                Image_EncryptGeneratePassphrase.Visibility = ((DisplayMode == CryptoViewModes.ENCRYPT) && (_encryptMode == CryptoEncryptModes.PASSPHRASE)) ? Visibility.Visible : Visibility.Hidden;

                PasswordBox_EncryptSelectPassphrase.Visibility = ((DisplayMode == CryptoViewModes.ENCRYPT) && (_encryptMode == CryptoEncryptModes.PASSPHRASE)) ? Visibility.Visible : Visibility.Hidden;

                PasswordBox_EncryptConfirmPassphrase.Visibility = ((DisplayMode == CryptoViewModes.ENCRYPT) && (_encryptMode == CryptoEncryptModes.PASSPHRASE)) ? Visibility.Visible : Visibility.Hidden;

                this.Image_EncryptSelectViewPassphrase.Visibility = ((DisplayMode == CryptoViewModes.ENCRYPT) && (_encryptMode == CryptoEncryptModes.PASSPHRASE)) ? Visibility.Visible : Visibility.Hidden;

                this.Image_EncryptSelectCopyPassphrase.Visibility = ((DisplayMode == CryptoViewModes.ENCRYPT) && (_encryptMode == CryptoEncryptModes.PASSPHRASE)) ? Visibility.Visible : Visibility.Hidden;

                this.Image_EncryptSelectPastePassphrase.Visibility = ((DisplayMode == CryptoViewModes.ENCRYPT) && (_encryptMode == CryptoEncryptModes.PASSPHRASE)) ? Visibility.Visible : Visibility.Hidden;

                this.Image_EncryptConfirmViewPassphrase.Visibility = ((DisplayMode == CryptoViewModes.ENCRYPT) && (_encryptMode == CryptoEncryptModes.PASSPHRASE)) ? Visibility.Visible : Visibility.Hidden;

                this.Image_EncryptConfirmCopyPassphrase.Visibility = ((DisplayMode == CryptoViewModes.ENCRYPT) && (_encryptMode == CryptoEncryptModes.PASSPHRASE)) ? Visibility.Visible : Visibility.Hidden;

                this.Image_EncryptConfirmPastePassphrase.Visibility = ((DisplayMode == CryptoViewModes.ENCRYPT) && (_encryptMode == CryptoEncryptModes.PASSPHRASE)) ? Visibility.Visible : Visibility.Hidden;


                // Encrypt-side tooltips, again written only when they change.
                UpdateImageTooltip(Image_EncryptGeneratePassphrase, "Generate PassPhrase: Select Generate NEW Secure PassPhrase");
                UpdateImageTooltip(Image_EncryptSelectViewPassphrase, "View PassPhrase: Select to Unmask PassPhrase Characters");
                UpdateImageTooltip(Image_EncryptSelectCopyPassphrase, "Copy PassPhrase: Select to Copy PassPhrase Characters to Clipboard");
                UpdateImageTooltip(Image_EncryptSelectPastePassphrase, "Paste PassPhrase: Select to Paste PassPhrase Characters from Clipboard");
                UpdateImageTooltip(Image_EncryptConfirmViewPassphrase, "View PassPhrase: Select to Unmask Confirmation PassPhrase Characters");
                UpdateImageTooltip(Image_EncryptConfirmCopyPassphrase, "Copy PassPhrase: Select to Copy Confirmation PassPhrase Characters to Clipboard");
                UpdateImageTooltip(Image_EncryptConfirmPastePassphrase, "Paste PassPhrase: Select to Paste Confirmation PassPhrase Characters from Clipboard");



                //
                // CryptoViewModes.DECRYPT
                //
                bool DialogInvalid = false;
                // DialogInvalid collects any condition that must keep the decrypt button disabled;
                // this second flag records that the file's extension needs the decryption mode
                // that is not selected.
                bool DecryptMethodForSelectedFileToDecryptInvalid = false;
                string Msg = "";
                // An empty path means no file has been chosen yet; the paths are empty strings,
                // not null, when unset.
                if (_fileToDecrypt.Length > 0)
                {
                    // The FileInfo is used only for its Extension, which decides the required
                    // decryption method.
                    System.IO.FileInfo FileToDecrypt = Utilities.GetFileInfoForPath(_fileToDecrypt);
                    if (Utilities.IsFileValid(_fileToDecrypt))
                    {
                        // Shows the chosen path and marks the file border ready once the file
                        // passes Utilities.IsFileValid.
                        UpdateTextBlock_Text(TextBlock_DecryptSelectFileToDecryptUnderscoreSafe, (_fileToDecrypt.Length > 0), _fileToDecrypt, "");
                        Utilities.UpdateCryptoBorderBackground(Border_DecryptSelectFileToDecrypt, CryptoBackgrounds.READY);
                        // Matching uses Contains on the lower-cased extension, so ".DLFS1" and
                        // ".dlfs2" both select passphrase decryption. Example: "data.DLFA2" gives
                        // ".dlfa2", which fails the "dlfs" test and passes the "dlfa" test below.
                        bool bIsDLFS = FileToDecrypt.Extension.ToLowerInvariant().Contains("dlfs");
                        if (bIsDLFS)
                        {                 
                            // Only the button for the method this file type needs stays enabled;
                            // here that is the passphrase button.
                            UpdateButton_Enabled(ButtonDecryptSelectPassphrase, true);

                            UpdateButton_Enabled(ButtonDecryptSelectPrivateKey, false);
   
                            // A mode mismatch is only flagged here; the mode branch below turns it
                            // into a REQUIRED border and a blocking state.
                            if (_decryptMode != CryptoDecryptModes.PASSPHRASE)
                            {
                                Msg = "Encrypted File Requires Passphrase to Decrypt";
                                DecryptMethodForSelectedFileToDecryptInvalid = true;
                            }
                            else
                            {
                                Msg = "Selected File to Decrypt is Valid and Matches Decryption Method Selected";
                            }
                        }
                        else if (FileToDecrypt.Extension.ToLowerInvariant().Contains("dlfa"))
                        {                            
                            // Files with "dlfa" in the extension need private-key decryption, so
                            // only that button stays enabled.
                            UpdateButton_Enabled(ButtonDecryptSelectPassphrase, false);
                            
                            UpdateButton_Enabled(ButtonDecryptSelectPrivateKey, true);

                            // Flags a mismatch when passphrase mode is selected for a file that
                            // needs the private key.
                            if (_decryptMode != CryptoDecryptModes.PRIVATE_KEY)
                            {
                                DecryptMethodForSelectedFileToDecryptInvalid = true;

                                Msg = "Encrypted File Requires Private Key to Decrypt";
                            }
                            else
                            {
                                Msg = "Selected File to Decrypt is Valid and Matches Decryption Method Selected";
                            }
                        }
                        else
                        {
                            // An extension with neither "dlfs" nor "dlfa" disables both method
                            // buttons and marks the file border as required, with the extension
                            // quoted in the message.
                            UpdateButton_Enabled(ButtonDecryptSelectPassphrase, false);
                            UpdateButton_Enabled(ButtonDecryptSelectPrivateKey, false);

                            Utilities.UpdateCryptoBorderBackground(Border_DecryptSelectFileToDecrypt, CryptoBackgrounds.REQUIRED);
                            DialogInvalid = true;
                            Msg = $"Unknown File to Decrypt, Extension = {FileToDecrypt.Extension.ToLowerInvariant()}";
                        }
                    }
                    else
                    {
                        // A non-empty path that fails IsFileValid leaves both method buttons
                        // enabled, blanks the path text and marks the border required.
                        UpdateButton_Enabled(ButtonDecryptSelectPassphrase, true);
                        UpdateButton_Enabled(ButtonDecryptSelectPrivateKey, true);
                        UpdateTextBlock_Text(TextBlock_DecryptSelectFileToDecryptUnderscoreSafe, true, "", "");
                        Utilities.UpdateCryptoBorderBackground(Border_DecryptSelectFileToDecrypt, CryptoBackgrounds.REQUIRED);
                        DialogInvalid = true;
                        Msg = "Select File to Decrypt is NOT Valid";
                    }
                }
                else
                {
                    // With no file chosen the border stays at the default background rather than
                    // REQUIRED, but DialogInvalid still keeps the decrypt button disabled.
                    UpdateButton_Enabled(ButtonDecryptSelectPassphrase, true);
                    UpdateButton_Enabled(ButtonDecryptSelectPrivateKey, true);
                    UpdateTextBlock_Text(TextBlock_DecryptSelectFileToDecryptUnderscoreSafe, true, "", "");
                    Utilities.UpdateCryptoBorderBackground(Border_DecryptSelectFileToDecrypt, CryptoBackgrounds.DEFAULT);
                    DialogInvalid = true;

                    Msg = "Select File to Decrypt";
                }

                // The mode branch can overwrite Msg from the file checks. Example: a valid ".dlfs"
                // file with passwords shorter than the minimum ends with "Valid Decryption
                // Passphrase Required".
                if (_decryptMode == CryptoDecryptModes.PASSPHRASE)
                {
                    // AreDecryptPasswordsValid requires both boxes to match and each to reach the
                    // minimum length in Globals.
                    if (AreDecryptPasswordsValid())
                    {
                        // Valid passwords still block decryption when the file needs the private
                        // key; the passphrase border turns REQUIRED.
                        if (DecryptMethodForSelectedFileToDecryptInvalid)
                        {
                            Utilities.UpdateCryptoBorderBackground(Border_DecryptSelectPassphrase, CryptoBackgrounds.REQUIRED);
                            DialogInvalid = true;
                            Msg = "Symmetric Decryption Does Not Support Selected File";
                        }
                        else
                        {
                            Utilities.UpdateCryptoBorderBackground(Border_DecryptSelectPassphrase, CryptoBackgrounds.READY);
                        }
                    }
                    else
                    {
                        Msg = "Valid Decryption Passphrase Required";
                        Utilities.UpdateCryptoBorderBackground(Border_DecryptSelectPassphrase, CryptoBackgrounds.REQUIRED);
                        DialogInvalid = true;
                    }
                    
                    // The border of the unused method is reset, so only the active method's border
                    // is coloured.
                    Utilities.UpdateCryptoBorderBackground(this.Border_DecryptSelectPrivateKey, CryptoBackgrounds.DEFAULT);
                }
                else // "Asymmetric"
                {
                    // Private-key decryption needs no further input, so its border is READY unless
                    // the file's extension requires a passphrase.
                    if (DecryptMethodForSelectedFileToDecryptInvalid)
                    {
                        Utilities.UpdateCryptoBorderBackground(Border_DecryptSelectPrivateKey, CryptoBackgrounds.REQUIRED);
                        DialogInvalid = true;
                        Msg = "Asmmetric Decryption Does Not Support Selected File";
                    }
                    else
                    {
                        Utilities.UpdateCryptoBorderBackground(Border_DecryptSelectPrivateKey, CryptoBackgrounds.READY);
                    }

                    Utilities.UpdateCryptoBorderBackground(Border_DecryptSelectPassphrase, CryptoBackgrounds.DEFAULT);
                }

                // The decrypt button is enabled only when no step above set DialogInvalid.
                UpdateButton_Enabled(ButtonDecryptSelectedFile, !DialogInvalid);
                // Opening is offered only after a decryption has produced an output path; the
                // tooltip names that path or is emptied.
                UpdateButton_Enabled(ButtonOpenDecryptedFile, _decryptedFile.Length > 0);

                UpdateButtonTooltip(ButtonOpenDecryptedFile, _decryptedFile.Length > 0 ? $"Open Decrypted DLF File: {_decryptedFile}" : "");

                // A completed decryption overrides any earlier message, since _decryptedFile is
                // cleared whenever an input or mode changes.
                if (_decryptedFile.Length > 0)
                {
                    UpdateTextBlock_Text(TextBlock_DecryptDecryptedFileUnderscoreSafe, (_decryptedFile.Length > 0), _decryptedFile, "");
                    Utilities.UpdateCryptoBorderBackground(Border_DecryptDecryptedFile, CryptoBackgrounds.READY);
                    Msg = "Decryption Complete";
                }
                else
                {
                    UpdateTextBlock_Text(TextBlock_DecryptDecryptedFileUnderscoreSafe, true, "", "");
                    Utilities.UpdateCryptoBorderBackground(Border_DecryptDecryptedFile, CryptoBackgrounds.DEFAULT);
                }

                // The decrypt message is kept here because Msg is reused for the encrypt half
                // below.
                string DecryptMsg = Msg;

                //Encrypt
                DialogInvalid = false;
                // The encrypt half starts from an empty message and, on the line above, a cleared
                // DialogInvalid.
                Msg = "";
                if (_fileToEncrypt.Length > 0)
                {
                    // As on the decrypt side, the FileInfo supplies the extension that decides
                    // whether the file is accepted.
                    System.IO.FileInfo FileToEncrypt = Utilities.GetFileInfoForPath(_fileToEncrypt);
                    if (Utilities.IsFileValid(_fileToEncrypt))
                    {
                        // Only extensions containing "dlf1" or "dlf2" count as plain input.
                        // Example: ".dlf2" passes and enables all three method buttons, while
                        // ".dlfs1" and ".dlfa2" contain neither and are refused.
                        bool bIsInputTypeDecrypted = (FileToEncrypt.Extension.ToLowerInvariant().Contains("dlf2") ||
                            FileToEncrypt.Extension.ToLowerInvariant().Contains("dlf1"));

                        if (bIsInputTypeDecrypted)
                        {
                            UpdateButton_Enabled(ButtonEncryptSelectPassphrase, true);
                            UpdateButton_Enabled(ButtonEncryptSelectPrivateKey, true);
                            UpdateButton_Enabled(ButtonEncryptSelectPublicKey, true);
                            UpdateTextBlock_Text(TextBlock_EncryptSelectFileToEncryptUnderscoreSafe, (_fileToEncrypt.Length > 0), _fileToEncrypt, "");
                            Utilities.UpdateCryptoBorderBackground(Border_EncryptSelectFileToEncrypt, CryptoBackgrounds.READY);
                            Msg = "Selected File to Encrypt is Valid";
                        }
                        else
                        {
                            // Any other extension disables all three method buttons, blanks the
                            // path and marks the file border required.
                            UpdateButton_Enabled(ButtonEncryptSelectPassphrase, false);
                            UpdateButton_Enabled(ButtonEncryptSelectPrivateKey, false);
                            UpdateButton_Enabled(ButtonEncryptSelectPublicKey, false);
                            UpdateTextBlock_Text(TextBlock_EncryptSelectFileToEncryptUnderscoreSafe, true, "", "");
                            Utilities.UpdateCryptoBorderBackground(Border_EncryptSelectFileToEncrypt, CryptoBackgrounds.REQUIRED);
                            DialogInvalid = true;
                            Msg = $"Unknown File to Encrypt, Extension = {FileToEncrypt.Extension.ToLowerInvariant()}";
                        }
                    }
                    else
                    {
                        // A path that fails IsFileValid is handled like an unknown type: method
                        // buttons disabled, border REQUIRED.
                        UpdateButton_Enabled(ButtonEncryptSelectPassphrase, false);
                        UpdateButton_Enabled(ButtonEncryptSelectPrivateKey, false);
                        UpdateButton_Enabled(ButtonEncryptSelectPublicKey, false);
                        UpdateTextBlock_Text(TextBlock_EncryptSelectFileToEncryptUnderscoreSafe, true, "", "");
                        Utilities.UpdateCryptoBorderBackground(Border_EncryptSelectFileToEncrypt, CryptoBackgrounds.REQUIRED);
                        DialogInvalid = true;

                        Msg = "Selected File to Encrypt is NOT VALID";
                    }
                }
                else
                {
                    // Unlike the decrypt side, an empty file to encrypt already marks its border
                    // as required.
                    UpdateButton_Enabled(ButtonEncryptSelectPassphrase, false);
                    UpdateButton_Enabled(ButtonEncryptSelectPrivateKey, false);
                    UpdateButton_Enabled(ButtonEncryptSelectPublicKey, false);
                    UpdateTextBlock_Text(TextBlock_EncryptSelectFileToEncryptUnderscoreSafe, true, "", "");
                    Utilities.UpdateCryptoBorderBackground(Border_EncryptSelectFileToEncrypt, CryptoBackgrounds.REQUIRED);
                    DialogInvalid = true;

                    Msg = "Select File to Encrypt";
                }

                //
                // Clear TextBlock for PublicKeyFile: isn't applicable until Public Key Encrypt method is selected!
                //
                UpdateTextBlock_Text(TextBlock_EncryptSelectPublicKeyUnderscoreSafe, true, "", "");

                // In passphrase mode, both encrypt boxes must match and reach the minimum length
                // before the border turns READY.
                if (_encryptMode == CryptoEncryptModes.PASSPHRASE)
                {
                    if (AreEncryptPasswordsValid())
                    {
                        // This message replaces the file message only when the file and
                        // passphrases are both in order; an invalid file still has DialogInvalid
                        // set.
                        Utilities.UpdateCryptoBorderBackground(Border_EncryptSelectPassphrase, CryptoBackgrounds.READY);
                        Msg = "Selected File to Encrypt is Valid and Encryption PassPhrases are Valid";
                    }
                    else
                    {
                        // Mismatched or short passphrases block encryption and overwrite the file
                        // message.
                        Msg = "Valid Encryption Passphrases are Required and Must Match";
                        Utilities.UpdateCryptoBorderBackground(Border_EncryptSelectPassphrase, CryptoBackgrounds.REQUIRED);
                        DialogInvalid = true;
                    }

                    // Borders of the two unused methods are reset so only the passphrase border is
                    // coloured.
                    Utilities.UpdateCryptoBorderBackground(this.Border_EncryptSelectPrivateKey, CryptoBackgrounds.DEFAULT);

                    Utilities.UpdateCryptoBorderBackground(this.Border_EncryptSelectPublicKey, CryptoBackgrounds.DEFAULT);
                }
                else if (_encryptMode == CryptoEncryptModes.PRIVATE_KEY)
                {
                    // Private Key has no file selection
                    Utilities.UpdateCryptoBorderBackground(this.Border_EncryptSelectPrivateKey, CryptoBackgrounds.READY);

                    // Private-key encryption needs no input besides the file, so its border is
                    // READY and the others return to default.
                    Utilities.UpdateCryptoBorderBackground(this.Border_EncryptSelectPassphrase, CryptoBackgrounds.DEFAULT);

                    Utilities.UpdateCryptoBorderBackground(this.Border_EncryptSelectPublicKey, CryptoBackgrounds.DEFAULT);
                }
                else // "PublicKeyEncrypt"
                {
                    // The public key path is shown only in public-key mode; the other modes leave
                    // it blank because of the clear above.
                    UpdateTextBlock_Text(TextBlock_EncryptSelectPublicKeyUnderscoreSafe, (_encryptPublicKeyFile.Length > 0), _encryptPublicKeyFile, "");

                    // IsEncryptPublicKeyFileValid needs a non-empty path that also passes
                    // Utilities.IsFileValid.
                    if (IsEncryptPublicKeyFileValid())
                    {
                        Utilities.UpdateCryptoBorderBackground(Border_EncryptSelectPublicKey, CryptoBackgrounds.READY);
                    }
                    else
                    {
                        // A missing or invalid key file blocks encryption and overwrites the file
                        // message.
                        Msg = "Valid Public Key Encryption File Required";
                        Utilities.UpdateCryptoBorderBackground(Border_EncryptSelectPublicKey, CryptoBackgrounds.REQUIRED);
                        DialogInvalid = true;
                    }

                    Utilities.UpdateCryptoBorderBackground(this.Border_EncryptSelectPassphrase, CryptoBackgrounds.DEFAULT);

                    Utilities.UpdateCryptoBorderBackground(this.Border_EncryptSelectPrivateKey, CryptoBackgrounds.DEFAULT);
                }

                // The encrypt button is enabled only when neither the file checks nor the mode
                // checks set DialogInvalid.
                UpdateButton_Enabled(ButtonEncryptSelectedFile, !DialogInvalid);

                //
                // CryptoViewModes.ENCRYPT -> Encrypted File
                //
                if (_encryptedFile.Length > 0)
                {
                    // A completed encryption shows its output path and overrides the status
                    // message.
                    UpdateTextBlock_Text(TextBlock_EncryptEncryptedFileUnderscoreSafe, (_encryptedFile.Length > 0), _encryptedFile, "");
                    Utilities.UpdateCryptoBorderBackground(Border_EncryptEncryptedFile, CryptoBackgrounds.READY);
                    Msg = "Encryption Complete";
                }
                else
                {
                    UpdateTextBlock_Text(TextBlock_EncryptEncryptedFileUnderscoreSafe, true, "", "");
                    Utilities.UpdateCryptoBorderBackground(Border_EncryptEncryptedFile, CryptoBackgrounds.DEFAULT);
                }
                //
                // CryptoViewModes.Encrypt -> Exported Public Key
                //
                if (_exportedPublicKeyFile.Length > 0)
                {
                    // The exported key path is shown with a ready border but does not change the
                    // status message.
                    UpdateTextBlock_Text(TextBlock_EncryptExportPublicKeyUnderscoreSafe, (_exportedPublicKeyFile.Length > 0), _exportedPublicKeyFile, "");
                    Utilities.UpdateCryptoBorderBackground(Border_EncryptExportPublicKey, CryptoBackgrounds.READY);
                }
                else
                {
                    UpdateTextBlock_Text(TextBlock_EncryptExportPublicKeyUnderscoreSafe, true, "", "");
                    Utilities.UpdateCryptoBorderBackground(Border_EncryptExportPublicKey, CryptoBackgrounds.DEFAULT);
                }

                // The label gets the decrypt message in decrypt view and the encrypt message
                // otherwise; UpdateLabel_Content writes and logs only when the text changes, so
                // repeated ticks do not repeat log lines.
                UpdateLabel_Content(Label_Status, (DisplayMode == CryptoViewModes.DECRYPT), DecryptMsg, Msg);

            }
            catch (Exception ex)
            {
                LogFile.LogError(MethodName, ex);
            }
        }



        /// <summary>
        /// Sets public-key mode, stores it in Globals, where new windows read their starting
        /// encrypt mode, and clears the earlier output so it is not shown as the result for the new
        /// settings.
        /// </summary>
        private void SelectPublicKeyForEncryption()
        {
            _encryptMode = CryptoEncryptModes.PUBLIC_KEY;
            Globals.Crypto_LastEncryptMode = _encryptMode;
            _encryptedFile = "";
            // The prompt runs after the mode change; a cancelled or invalid choice keeps the
            // previous key path.
            SelectFile(CryptoFileTypes.PUBLIC_KEY_FOR_ENCRYPTION);
            bUpdateDisplay = true;
        }


        /// <summary>
        /// Private-key mode has no file to pick, so the method only records the mode, clears the
        /// old output and asks for a refresh.
        /// </summary>
        private void SelectPrivateKeyForEncryption()
        {
            _encryptMode = CryptoEncryptModes.PRIVATE_KEY;
            Globals.Crypto_LastEncryptMode = _encryptMode;
            _encryptedFile = "";
            bUpdateDisplay = true;
        }


        /// <summary>
        /// Records passphrase mode in the field and in Globals and clears the old output, so the
        /// next refresh checks the encrypt password boxes.
        /// </summary>
        private void SelectPassphraseForEncryption()
        {
            _encryptMode = CryptoEncryptModes.PASSPHRASE;
            Globals.Crypto_LastEncryptMode = _encryptMode;
            _encryptedFile = "";
            bUpdateDisplay = true;
        }


        /// <summary>
        /// Records private-key decryption in the field and in Globals and clears the old decrypted
        /// output.
        /// </summary>
        private void SelectPrivateKeyForDecryption()
        {
            _decryptMode = CryptoDecryptModes.PRIVATE_KEY;
            Globals.Crypto_LastDecryptMode = _decryptMode;
            _decryptedFile = "";
            bUpdateDisplay = true;
        }


        /// <summary>
        /// Records passphrase decryption in the field and in Globals and clears the old decrypted
        /// output.
        /// </summary>
        private void EnterPassphraseForDecryption()
        {
            _decryptMode = CryptoDecryptModes.PASSPHRASE;
            Globals.Crypto_LastDecryptMode = _decryptMode;
            _decryptedFile = "";
            bUpdateDisplay = true;
        }


        /// <summary>
        /// Prompts for one kind of file and stores the choice in the field that kind uses. A choice
        /// is kept only when it passes the validity check, or for export when it is non-empty, so a
        /// cancelled prompt leaves the earlier selection as it was.
        /// </summary>
        private void SelectFile(CryptoFileTypes FileType)
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;

            try
            {
                string PromptedFile = "";

                switch (FileType)
                {
                    case CryptoFileTypes.FILE_TO_DECRYPT:
                        {
                            // The prompt is given "Decrypt" as its tag; a new input clears
                            // _decryptedFile so an old result is not shown for a new file.
                            PromptedFile = Utilities.PromptForExistingFI3File("Decrypt");
                            if (Utilities.IsFileValid(PromptedFile))
                            {
                                _fileToDecrypt = PromptedFile;
                                _decryptedFile = "";
                                bUpdateDisplay = true;
                            }
                        }
                        break;
                    case CryptoFileTypes.FILE_TO_ENCRYPT:
                        {
                            // A new file to encrypt clears the previous encrypted output and
                            // triggers a refresh.
                            PromptedFile = Utilities.PromptForExistingFI3File("Encrypt");
                            if (Utilities.IsFileValid(PromptedFile))
                            {
                                _fileToEncrypt = PromptedFile;
                                _encryptedFile = "";
                                bUpdateDisplay = true;
                            }
                        }
                        break;

                    case CryptoFileTypes.PUBLIC_KEY_FOR_ENCRYPTION:
                        {
                            // A new key file clears the previous encrypted output, since that
                            // output came from the earlier key or mode.
                            PromptedFile = Utilities.PromptForExistingFI3File("PublicKey");
                            if (Utilities.IsFileValid(PromptedFile))
                            {
                                _encryptPublicKeyFile = PromptedFile;
                                _encryptedFile = "";
                                bUpdateDisplay = true;
                            }
                        }
                        break;

                    case CryptoFileTypes.PUBLIC_KEY_FOR_EXPORT:
                        {
                            // Export uses a name generator instead of an open-file prompt; an
                            // empty result leaves _exportPublicKeyFile empty, and ExportPublicKey
                            // then does nothing.
                            PromptedFile = Utilities.GetNewPublicKeyFileName_OnlyIfItDoesntExist();
                            if (PromptedFile.Length > 0)
                            {
                                // No refresh is requested here; ExportPublicKey requests one after
                                // the export attempt.
                                _exportPublicKeyFile = PromptedFile;
                            }
                        }
                        break;

                    default:

                        // A file type without a case shows and logs a message that names it.
                        Messages.ShowAndLogMessage(string.Format("{0}: Implement SelectFile.Constructor Switch() Case for FileType: {1}", MethodName, FileType), MessageBoxButton.OK, MessageBoxImage.Hand);

                        break;
                }
            }
            catch (Exception ex)
            {
                LogFile.LogError(MethodName, ex);
            }
        }


        /// <summary>
        /// Shown when the asymmetric self test fails, before any file is read or written.
        /// </summary>
        private void ShowAsymmetricCryptoUnavailable()
        {
            Messages.ShowAndLogMessage("Crytographic Library Error\n\nAsymmetric Encryption Services Not Available.", MessageBoxButton.OK, MessageBoxImage.Hand);
        }


        /// <summary>
        /// Shown when the symmetric self test fails or a new passphrase cannot be created.
        /// </summary>
        private void ShowSymmetricCryptoUnavailable()
        {
            Messages.ShowAndLogMessage("Crytographic Library Error\n\nSymmetric Encryption Services Not Available.", MessageBoxButton.OK, MessageBoxImage.Hand);
        }


        /// <summary>
        /// Reports an export and records the exported path for UpdateDisplay. The message includes
        /// the new file's name and folder only on success, and the icon follows the success flag.
        /// </summary>
        private void ShowAsymmmetricKeyExportResults(bool Success, string NewFileExported)
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                System.IO.FileInfo FileExported = Utilities.GetFileInfoForPath(NewFileExported);
                Messages.ShowAndLogMessage(
                    $"Asymmetric Encryption Public Key Export {(Success ? "complete." : "failed.")}{(Success ? $"\n\nNew Public Key File '{FileExported.Name}'\n\ncreated in Folder:\n{FileExported.Directory}" : "")}",
                    MessageBoxButton.OK, Success ? MessageBoxImage.Information : MessageBoxImage.Error);

                // Cleared first so a failed export leaves no earlier path on show.
                _exportedPublicKeyFile = "";

                if (Success)
                {
                    _exportedPublicKeyFile = NewFileExported;
                }
            }
            catch (Exception ex)
            {
                LogFile.LogError(MethodName, ex);
            }
        }


        /// <summary>
        /// Returns true when both encrypt boxes are empty or the user answers Yes, false when the
        /// user answers No, and false if anything throws.
        /// </summary>
        private bool PromptToGenerateNewSymmetricKey()
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                bool bCompleted = true;

                // If an existing PassPhrase exists, warn the user
                if (PasswordBox_EncryptSelectPassphrase.Password.Length > 0 || PasswordBox_EncryptConfirmPassphrase.Password.Length > 0)
                {
                    if (Messages.ShowAndLogMessage("A Symmetric Encryption Passphrase already exists, do you want to generate a NEW Passphrase?\n\nSelect YES to continue or NO to cancel and use the existing Passphrase.", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        bCompleted = true;
                    }
                    else
                    {
                        bCompleted = false;
                    }
                }

                return bCompleted;
            }
            catch (Exception ex)
            {
                LogFile.LogError(MethodName, ex);
            }

            // Reached only after an exception has been logged, so a failure never leads to a
            // passphrase being overwritten.
            return false;
        }

        /// <summary>
        /// Reports a passphrase encryption and records its output path. The FileInfo is built only
        /// for a non-empty path and is read only in the success text; a failure message tells the
        /// user to check the passphrase.
        /// </summary>
        private void ShowSymmmetricKeyEncryptResults(bool Success, string NewFileEncrypted)
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                System.IO.FileInfo FileEncrypted = null;
                if (NewFileEncrypted.Length > 0)
                {
                    FileEncrypted = Utilities.GetFileInfoForPath(NewFileEncrypted);
                }

                Messages.ShowAndLogMessage(
                    $"Symmetric PassPhrase Encryption {(Success ? "complete." : "failed.")}\n\nThe PassPhrase you supplied was used.{(Success ? $"\n\nEncrypted File:\n'{FileEncrypted.Name}'\n\nCreated in Folder:\n{FileEncrypted.Directory}" : "\n\nVerify that the PassPhrase entered is correct.\n\nThe Passphrase you have entered CANNOT be used to Encrypt the file you have selected.")}",
                    MessageBoxButton.OK, Success ? MessageBoxImage.Information : MessageBoxImage.Error);

                // Cleared first, so _encryptedFile holds a path only after a reported success.
                _encryptedFile = "";

                if(Success)
                {
                    _encryptedFile = NewFileEncrypted;
                }
            }
            catch (Exception ex)
            {
                LogFile.LogError(MethodName, ex);
            }
        }


        /// <summary>
        /// Reports a passphrase decryption the same way, keeping _decryptedFile empty unless
        /// decryption succeeded; the Open button and the "Decryption Complete" status depend on
        /// that field.
        /// </summary>
        private void ShowSymmmetricKeyDecryptResults(bool Success, string NewFileDecrypted)
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                System.IO.FileInfo FileDecrypted = null;
                if (NewFileDecrypted.Length > 0)
                {
                    FileDecrypted = Utilities.GetFileInfoForPath(NewFileDecrypted);
                }

                Messages.ShowAndLogMessage(
                    $"Symmetric PassPhrase Decryption {(Success ? "complete." : "failed.")}\n\nThe PassPhrase you supplied was used.{(Success ? $"\n\nDecrypted File:\n'{FileDecrypted.Name}'\n\nCreated in Folder:\n{FileDecrypted.Directory}" : "\n\nVerify that the PassPhrase entered is correct.\n\nThe Passphrase you have entered CANNOT be used to Decrypt the file you have selected.")}",
                    MessageBoxButton.OK, Success ? MessageBoxImage.Information : MessageBoxImage.Error);

                _decryptedFile = "";

                if (Success)
                {
                    _decryptedFile = NewFileDecrypted;
                }
            }
            catch (Exception ex)
            {
                LogFile.LogError(MethodName, ex);
            }
        }


        /// <summary>
        /// Reports a private-key encryption; on success the name and folder of the new file are
        /// shown and the path is stored.
        /// </summary>
        private void ShowAsymmmetricPrivateKeyEncryptResults(bool Success, string NewFileEncrypted)
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                System.IO.FileInfo FileEncrypted = null;
                if (NewFileEncrypted.Length > 0)
                {
                    FileEncrypted = Utilities.GetFileInfoForPath(NewFileEncrypted);
                }

                Messages.ShowAndLogMessage(
                    $"Asymmetric PrivateKey Encryption {(Success ? "complete." : "failed.")}\n\nYour Private Key was used.{(Success ? $"\n\nEncrypted File:\n'{FileEncrypted.Name}'\n\nCreated in Folder:\n{FileEncrypted.Directory}" : "")}",
                    MessageBoxButton.OK, Success ? MessageBoxImage.Information : MessageBoxImage.Error);

                _encryptedFile = "";

                if (Success)
                {
                    _encryptedFile = NewFileEncrypted;
                }
            }
            catch (Exception ex)
            {
                LogFile.LogError(MethodName, ex);
            }
        }


        /// <summary>
        /// Reports a public-key encryption, naming the key file in both outcomes and the output
        /// file only on success.
        /// </summary>
        private void ShowAsymmmetricPublicKeyEncryptResults(bool Success, string NewFileEncrypted, string PublicKeyFile)
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                System.IO.FileInfo FileEncrypted = null;
                if (NewFileEncrypted.Length > 0)
                {
                    FileEncrypted = Utilities.GetFileInfoForPath(NewFileEncrypted);
                }

                Messages.ShowAndLogMessage(
                    $"Asymmetric PublicKey Encryption {(Success ? "complete." : "failed.")}\n\nPublic Key File:\n{PublicKeyFile}\n\n{(Success ? $"Encrypted File:\n'{FileEncrypted.Name}'\n\nCreated in Folder:\n{FileEncrypted.Directory}" : "")}",
                    MessageBoxButton.OK, Success ? MessageBoxImage.Information : MessageBoxImage.Error);

                _encryptedFile = "";

                if (Success)
                {
                    _encryptedFile = NewFileEncrypted;
                }
            }
            catch (Exception ex)
            {
                LogFile.LogError(MethodName, ex);
            }
        }


        /// <summary>
        /// Reports a private-key decryption; the failure text explains that only files encrypted
        /// with this user's public or private key can be decrypted.
        /// </summary>
        private void ShowAsymmmetricKeyDecryptResults(bool Success, string NewFileDecrypted)
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                System.IO.FileInfo FileDecrypted = null;
                if (NewFileDecrypted.Length > 0)
                {
                    FileDecrypted = Utilities.GetFileInfoForPath(NewFileDecrypted);
                }

                Messages.ShowAndLogMessage(
                    $"Asymmetric PrivateKey Decryption {(Success ? "complete." : "failed.")}{(Success ? $"\n\nDecrypted File:\n'{FileDecrypted.Name}'\n\nCreated in Folder:\n{FileDecrypted.Directory}" : "\n\nEnsure that either a) your Public Key, or b) your Private Key were used to Encrypt the File you select.\n\nYour Private Key CANNOT decrypt the file you have selected.")}",
                    MessageBoxButton.OK, Success ? MessageBoxImage.Information : MessageBoxImage.Error);

                _decryptedFile = "";

                if (Success)
                {
                    _decryptedFile = NewFileDecrypted;
                }
            }
            catch (Exception ex)
            {
                LogFile.LogError(MethodName, ex);
            }
        }


        /// <summary>
        /// Obtains a target name through SelectFile, checks that asymmetric crypto works, then
        /// exports the public key to that name. The export call returns the actual file written
        /// through its out parameter, and that path is what the result message shows and stores.
        /// </summary>
        private void ExportPublicKey()
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                SelectFile(CryptoFileTypes.PUBLIC_KEY_FOR_EXPORT);
                // An empty name means the name generator gave nothing, so no export is attempted.
                if (_exportPublicKeyFile.Length > 0)
                {
                    Cryptography.CryptoFunctions Crypto = new Cryptography.CryptoFunctions();

                    if (!Crypto.CryptoTest_SingleSequence_AsymmetricKeyEncryption())
                    {
                        ShowAsymmetricCryptoUnavailable();
                    }
                    else
                    {
                        string NewFileExported;
                        ShowAsymmmetricKeyExportResults(Crypto.AsymmetricKey_ExportPublicKeyFile(_exportPublicKeyFile, out NewFileExported), NewFileExported);
                    }
                }

                // Cleared after every attempt so the next export asks for a name again; the result
                // lives separately in _exportedPublicKeyFile.
                _exportPublicKeyFile = "";

                // The refresh shows the exported path, or clears it after a failure.
                bUpdateDisplay = true;
            }
            catch (Exception ex)
            {
                LogFile.LogError(MethodName, ex);
            }
        }


        /// <summary>
        /// Fills both encrypt boxes with one new passphrase from the crypto library, so they always
        /// match; on any failure both boxes are emptied and a message is shown. Filling the boxes
        /// raises PasswordChanged, which copies the text into the reveal labels.
        /// </summary>
        private void Encrypt_GeneratePassphrase()
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                Cryptography.CryptoFunctions Crypto = new Cryptography.CryptoFunctions();

                // The symmetric self test runs first; a failure skips generation entirely.
                bool bCryptoIsAvailable = Crypto.CryptoTest_SingleSequence_SymmetricKeyEncryption();

                string NewRandomPassPhrase = "";
                if (bCryptoIsAvailable)
                {
                    // Securely generate new random. That means we need to use something other than System.Random, which is seeded from the system clock (a reasonable amount of entropy, but still exploitable).
                    if (Crypto.SymmetricKey_CreateCryptographiallySecureKey(out NewRandomPassPhrase, 0))
                    {
                        // Writing the same value into both boxes lets AreEncryptPasswordsValid
                        // pass its match check on the next refresh.
                        PasswordBox_EncryptSelectPassphrase.Password = NewRandomPassPhrase;
                        PasswordBox_EncryptConfirmPassphrase.Password = NewRandomPassPhrase;
                    }
                    else
                    {
                        ShowSymmetricCryptoUnavailable();
                        // Both boxes are emptied after a failed generation, so a previous
                        // passphrase is not left looking current.
                        PasswordBox_EncryptSelectPassphrase.Password = "";
                        PasswordBox_EncryptConfirmPassphrase.Password = "";
                    }
                }
                else
                {
                    ShowSymmetricCryptoUnavailable();
                    PasswordBox_EncryptSelectPassphrase.Password = "";
                    PasswordBox_EncryptConfirmPassphrase.Password = "";
                }

                // Requests a refresh so the passphrase border and the encrypt button reflect the
                // new contents.
                bUpdateDisplay = true;
            }
            catch (Exception ex)
            {
                LogFile.LogError(MethodName, ex);
            }
        }


        /// <summary>
        /// Encrypts _fileToEncrypt with the current mode. Each branch checks the file, runs the
        /// matching self test, asks the library about the output name and encrypts only when that
        /// call returns true. The result then goes to the matching Show...Results method. Any mode
        /// other than private or public key takes the passphrase branch.
        /// </summary>
        private void EncryptFile()
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                // Cleared before anything else so a failed or skipped run leaves no earlier output
                // on show.
                _encryptedFile = "";

                //
                // Encrypt
                //
                if (_encryptMode == CryptoEncryptModes.PRIVATE_KEY)
                {
                    if (_fileToEncrypt.Length > 0)
                    {
                        if (Utilities.IsFileValid(_fileToEncrypt))
                        {
                            Cryptography.CryptoFunctions Crypto = new Cryptography.CryptoFunctions();

                            bool bCryptoIsAvailable = Crypto.CryptoTest_SingleSequence_AsymmetricKeyEncryption();
                            if (!bCryptoIsAvailable)
                            {
                                ShowAsymmetricCryptoUnavailable();
                            }
                            else
                            {
                                string SuggestedFileForEncryptedFileToWrite;
                                // The second argument is true on encrypt calls and false on
                                // decrypt calls; encryption goes ahead only when this call returns
                                // true.
                                if (Crypto.GetOutputFilenameForSourceAndOperation_FalseIfFileExists(_fileToEncrypt, true,
                                    _encryptMode, _decryptMode, out SuggestedFileForEncryptedFileToWrite, false))
                                {
                                    string NewFileEncrypted;
                                    // Private-key encryption passes an empty key path, while the
                                    // public-key branch passes the chosen key file in the same
                                    // position.
                                    ShowAsymmmetricPrivateKeyEncryptResults(Crypto.AsymmetricKey_EncryptFile(_fileToEncrypt, out NewFileEncrypted, ""), NewFileEncrypted);
                                }
                            }
                        }
                        else
                        {
                            // UpdateDisplay disables the encrypt button when the file is invalid,
                            // so this state is only logged, not shown to the user.
                            LogFile.LogWarning(MethodName, $"Encrypt -> PrivateKey -> FileToEncrypt.IsValid = false: shouldn't get here..", false, false);
                        }
                    }
                    else
                    {
                        LogFile.LogWarning(MethodName, $"Encrypt -> PrivateKey -> FileToEncrypt.Length = 0: shouldn't get here..", false, false);
                    }
                }
                else if (_encryptMode == CryptoEncryptModes.PUBLIC_KEY)
                {
                    if (_fileToEncrypt.Length > 0)
                    {
                        // Public-key mode needs both the file to encrypt and a key path before the
                        // self test runs.
                        if (_encryptPublicKeyFile.Length > 0)
                        {
                            if (Utilities.IsFileValid(_fileToEncrypt))
                            {
                                if (Utilities.IsFileValid(_fileToEncrypt))
                                {
                                    Cryptography.CryptoFunctions Crypto = new Cryptography.CryptoFunctions();

                                    bool bCryptoIsAvailable = Crypto.CryptoTest_SingleSequence_AsymmetricKeyEncryption();
                                    if (!bCryptoIsAvailable)
                                    {
                                        ShowAsymmetricCryptoUnavailable();
                                    }
                                    else
                                    {
                                        string SuggestedFileForEncryptedFileToWrite;
                                        if (Crypto.GetOutputFilenameForSourceAndOperation_FalseIfFileExists(_fileToEncrypt, true, _encryptMode, _decryptMode, out SuggestedFileForEncryptedFileToWrite, false))
                                        {
                                            string NewFileEncrypted;
                                            // The key path is passed both to the encryption call
                                            // and to the result message, which names it in both
                                            // outcomes.
                                            ShowAsymmmetricPublicKeyEncryptResults(Crypto.AsymmetricKey_EncryptFile(_fileToEncrypt, out NewFileEncrypted, _encryptPublicKeyFile), NewFileEncrypted, _encryptPublicKeyFile);
                                        }
                                    }
                                }
                                else
                                {
                                    LogFile.LogWarning(MethodName, $"Encrypt -> PublicKey -> PublicKey.IsValid = false: shouldn't get here..", false, false);
                                }
                            }
                            else
                            {
                                LogFile.LogWarning(MethodName, $"Encrypt -> PublicKey -> PublicKey.Length = 0: shouldn't get here..", false, false);
                            }
                        }
                        else
                        {
                            LogFile.LogWarning(MethodName, $"Encrypt -> PublicKey -> IsValid = false: shouldn't get here..", false, false);
                        }
                    }
                    else
                    {
                        LogFile.LogWarning(MethodName, $"Encrypt -> PublicKey -> FileToEncrypt.Length = 0: shouldn't get here..", false, false);
                    }
                }
                else // Passphrase
                {
                    // Passphrase branch, also taken for any mode value not matched above.
                    if (_fileToEncrypt.Length > 0)
                    {
                        if (Utilities.IsFileValid(_fileToEncrypt))
                        {
                            Cryptography.CryptoFunctions Crypto = new Cryptography.CryptoFunctions();

                            bool bCryptoIsAvailable = Crypto.CryptoTest_SingleSequence_SymmetricKeyEncryption();
                            if (!bCryptoIsAvailable)
                            {
                                ShowSymmetricCryptoUnavailable();
                            }
                            else
                            {
                                string SuggestedFileForEncryptedFileToWrite;
                                if (Crypto.GetOutputFilenameForSourceAndOperation_FalseIfFileExists(_fileToEncrypt, true, _encryptMode, _decryptMode, out SuggestedFileForEncryptedFileToWrite, false))
                                {
                                    // Only the first box is read; the equal confirmation was
                                    // checked by UpdateDisplay before it enabled the button.
                                    string Passphrase = PasswordBox_EncryptSelectPassphrase.Password;
                                    string NewFileEncrypted;
                                    ShowSymmmetricKeyEncryptResults(Crypto.SymmetricKey_EncryptFile(_fileToEncrypt, Passphrase, out NewFileEncrypted), NewFileEncrypted);
                                }
                            }
                        }
                        else
                        {
                            LogFile.LogWarning(MethodName, $"Encrypt -> Passphrase -> FileToEncrypt.IsValid = false: shouldn't get here..", false, false);
                        }
                    }
                    else
                    {
                        LogFile.LogWarning(MethodName, $"Encrypt -> Passphrase -> FileToEncrypt.Length = 0: shouldn't get here..", false, false);
                    }
                }

                // Requests a refresh so the output path and "Encryption Complete" show, or the
                // cleared output after a failure.
                bUpdateDisplay = true;
            }
            catch (Exception ex)
            {
                LogFile.LogError(MethodName, ex);
            }
        }


        /// <summary>
        /// Decrypts _fileToDecrypt with the current mode, using the same sequence as EncryptFile:
        /// file checks, self test, output-name check, then the operation and its report. Private
        /// key is the only mode checked by name; every other mode value decrypts by passphrase.
        /// </summary>
        private void DecryptFile()
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                // Cleared first so the Open button stays disabled unless this run succeeds.
                _decryptedFile = "";

                //
                // Decrypt
                //
                if (_decryptMode == CryptoDecryptModes.PRIVATE_KEY)
                {
                    if (_fileToDecrypt.Length > 0)
                    {
                        if (Utilities.IsFileValid(_fileToDecrypt))
                        {
                            Cryptography.CryptoFunctions Crypto = new Cryptography.CryptoFunctions();

                            bool bCryptoIsAvailable = Crypto.CryptoTest_SingleSequence_AsymmetricKeyEncryption();
                            if (!bCryptoIsAvailable)
                            {
                                ShowAsymmetricCryptoUnavailable();
                            }
                            else
                            {
                                string SuggestedFileForDecryptedFileToWrite;
                                // False as the second argument marks a decrypt operation; the mode
                                // fields are passed as they are.
                                if (Crypto.GetOutputFilenameForSourceAndOperation_FalseIfFileExists(_fileToDecrypt, false, _encryptMode, _decryptMode, out SuggestedFileForDecryptedFileToWrite, false))
                                {
                                    string NewFileDecrypted;
                                    // Private-key decryption takes only the input path; the key
                                    // itself is supplied by the crypto library.
                                    ShowAsymmmetricKeyDecryptResults(Crypto.AsymmetricKey_DecryptFileWithPrivateKey(_fileToDecrypt, out NewFileDecrypted), NewFileDecrypted);
                                }
                            }
                        }
                        else
                        {
                            LogFile.LogWarning(MethodName, $"Decrypt -> PrivateKey -> FileToDecrypt.IsValid = false: shouldn't get here..", false, false);
                        }
                    }
                    else
                    {
                        LogFile.LogWarning(MethodName, $"Decrypt -> PrivateKey -> FileToDecrypt.Length = 0: shouldn't get here..", false, false);
                    }
                }
                else // Passphrase
                {
                    if (_fileToDecrypt.Length > 0)
                    {
                        if (Utilities.IsFileValid(_fileToDecrypt))
                        {
                            Cryptography.CryptoFunctions Crypto = new Cryptography.CryptoFunctions();

                            bool bCryptoIsAvailable = Crypto.CryptoTest_SingleSequence_SymmetricKeyEncryption();
                            if (!bCryptoIsAvailable)
                            {
                                ShowSymmetricCryptoUnavailable();
                            }
                            else
                            {
                                string SuggestedFileForDecryptedFileToWrite;
                                if (Crypto.GetOutputFilenameForSourceAndOperation_FalseIfFileExists(_fileToDecrypt, false, _encryptMode, _decryptMode, out SuggestedFileForDecryptedFileToWrite, false))
                                {
                                    // The decrypt passphrase is read from the first box, after
                                    // UpdateDisplay has checked that both boxes match.
                                    string Passphrase = PasswordBox_DecryptSelectPassphrase.Password;
                                    string NewFileDecrypted;
                                    ShowSymmmetricKeyDecryptResults(Crypto.SymmetricKey_DecryptFile(_fileToDecrypt, Passphrase, out NewFileDecrypted), NewFileDecrypted);
                                }
                            }
                        }
                        else
                        {
                            LogFile.LogWarning(MethodName, $"Decrypt -> Passphrase -> FileToDecrypt.IsValid = false: shouldn't get here..", false, false);
                        }
                    }
                    else
                    {
                        LogFile.LogWarning(MethodName, $"Decrypt -> Passphrase -> FileToDecrypt.Length = 0: shouldn't get here..", false, false);
                    }
                }

                // Requests a refresh to show the decrypted path or the cleared state.
                bUpdateDisplay = true;
            }
            catch (Exception ex)
            {
                LogFile.LogError(MethodName, ex);
            }
        }


        /// <summary>
        /// Sets a button's content to one of two strings by the condition; it writes only when the
        /// current text differs, so calls repeated on every refresh change nothing.
        /// </summary>
        private void UpdateButton_Content(Button b, bool Condition, string sTrue, string sFalse)
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                if (Condition)
                {
                    if (b.Content.ToString() != sTrue)
                        b.Content = sTrue;
                }
                else
                {
                    if (b.Content.ToString() != sFalse)
                        b.Content = sFalse;
                }
            }
            catch (Exception ex)
            {
                LogFile.LogError(MethodName, ex);
            }
        }


        /// <summary>
        /// Sets a button tooltip, ignoring a null button; a missing tooltip is assigned directly,
        /// because there is no text to compare it with.
        /// </summary>
        private void UpdateButtonTooltip(Button b, string t)
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                if (b != null)
                {
                    if (b.ToolTip == null)
                    {
                        b.ToolTip = t;
                    }
                    else if (b.ToolTip.ToString() != t)
                    {
                        b.ToolTip = t;
                    }
                }
            }
            catch (Exception ex)
            {
                LogFile.LogError(MethodName, ex);
            }
        }


        /// <summary>
        /// Same tooltip rule for images: skip a null image, assign when no tooltip exists,
        /// otherwise write only on a change.
        /// </summary>
        private void UpdateImageTooltip(System.Windows.Controls.Image i, string t)
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                if (i != null)
                {
                    if (i.ToolTip == null)
                    {
                        i.ToolTip = t;
                    }
                    else if (i.ToolTip.ToString() != t)
                    {
                        i.ToolTip = t;
                    }
                }
            }
            catch (Exception ex)
            {
                LogFile.LogError(MethodName, ex);
            }
        }


        /// <summary>
        /// Writes IsEnabled only when it differs from the requested state.
        /// </summary>
        private void UpdateButton_Enabled(Button b, bool Enabled)
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                if (b.IsEnabled != Enabled)
                    b.IsEnabled = Enabled;
            }
            catch (Exception ex)
            {
                LogFile.LogError(MethodName, ex);
            }
        }


        /// <summary>
        /// Sets a label to one of two strings and logs the new text as information only when it
        /// actually changes; the status label is fed through here, so the log records each status
        /// change once.
        /// </summary>
        private void UpdateLabel_Content(Label l, bool Condition, string sTrue, string sFalse)
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                if (Condition)
                {
                    if (l.Content.ToString() != sTrue)
                    {
                        l.Content = sTrue;
                        LogFile.LogInfo(sTrue, false, false);
                    }
                }
                else
                {
                    if (l.Content.ToString() != sFalse)
                    {
                        l.Content = sFalse;
                        LogFile.LogInfo(sFalse, false, false);
                    }
                }
            }
            catch (Exception ex)
            {
                LogFile.LogError(MethodName, ex);
            }
        }


        /// <summary>
        /// Sets a text block to one of two strings, writing only on a change. Callers clear a block
        /// by passing true with an empty first string. Passing a length test with an empty second
        /// string shows a path only while it is non-empty.
        /// </summary>
        private void UpdateTextBlock_Text(TextBlock t, bool Condition, string sTrue, string sFalse)
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                if (Condition)
                {
                    if (t.Text != sTrue)
                        t.Text = sTrue;
                }
                else
                {
                    if (t.Text != sFalse)
                        t.Text = sFalse;
                }
            }
            catch (Exception ex)
            {
                LogFile.LogError(MethodName, ex);
            }
        }


        /// <summary>
        /// Makes a border Visible or Hidden on request, comparing against IsVisible rather than the
        /// Visibility property; IsVisible also reflects whether the element is actually on screen.
        /// </summary>
        private void UpdateBorder_Visible(Border b, bool ConditionForVisible)
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                if (b.IsVisible != ConditionForVisible)
                {
                    b.Visibility = ConditionForVisible ? Visibility.Visible : Visibility.Hidden;
                }
            }
            catch (Exception ex)
            {
                LogFile.LogError(MethodName, ex);
            }
        }


        /// <summary>
        /// Button version of the same visibility rule.
        /// </summary>
        private void UpdateButton_Visible(Button b, bool ConditionForVisible)
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                if (b.IsVisible != ConditionForVisible)
                {
                    b.Visibility = ConditionForVisible ? Visibility.Visible : Visibility.Hidden;
                }
            }
            catch (Exception ex)
            {
                LogFile.LogError(MethodName, ex);
            }
        }


        /// <summary>
        /// Label version; the view icons use it to show and hide the reveal labels.
        /// </summary>
        private void UpdateLabel_Visible(Label l, bool ConditionForVisible)
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                if (l.IsVisible != ConditionForVisible)
                {
                    l.Visibility = ConditionForVisible ? Visibility.Visible : Visibility.Hidden;
                }
            }
            catch (Exception ex)
            {
                LogFile.LogError(MethodName, ex);
            }
        }


        /// <summary>
        /// Image version, used by SetDisplayForEncrypt to hide all passphrase icons.
        /// </summary>
        private void UpdateImage_Visible(Image i, bool ConditionForVisible)
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                if (i.IsVisible != ConditionForVisible)
                {
                    i.Visibility = ConditionForVisible ? Visibility.Visible : Visibility.Hidden;
                }
            }
            catch (Exception ex)
            {
                LogFile.LogError(MethodName, ex);
            }
        }


        /// <summary>
        /// Password box version; viewing a passphrase hides the box while its reveal label is
        /// shown.
        /// </summary>
        private void UpdatePasswordBox_Visible(PasswordBox p, bool ConditionForVisible)
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                if (p.IsVisible != ConditionForVisible)
                {
                    p.Visibility = ConditionForVisible ? Visibility.Visible : Visibility.Hidden;
                }
            }
            catch (Exception ex)
            {
                LogFile.LogError(MethodName, ex);
            }
        }


        /// <summary>
        /// Text block version, used for the path displays in both halves.
        /// </summary>
        private void UpdateTextBlock_Visible(TextBlock t, bool ConditionForVisible)
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                if (t.IsVisible != ConditionForVisible)
                {
                    t.Visibility = ConditionForVisible ? Visibility.Visible : Visibility.Hidden;
                }
            }
            catch (Exception ex)
            {
                LogFile.LogError(MethodName, ex);
            }
        }


        /// <summary>
        /// True only when the two decrypt boxes hold the same text and each is at least
        /// Globals.Crypto_PassphraseMinimum_Length long. Example: "abc" in both boxes fails against
        /// any minimum above 3. Returns false after an exception.
        /// </summary>
        private bool AreDecryptPasswordsValid()
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                if ((PasswordBox_DecryptSelectPassphrase.Password != PasswordBox_DecryptConfirmPassphrase.Password) || (PasswordBox_DecryptSelectPassphrase.Password.Length < Globals.Crypto_PassphraseMinimum_Length) || (PasswordBox_DecryptConfirmPassphrase.Password.Length < Globals.Crypto_PassphraseMinimum_Length))
                {
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                LogFile.LogError(MethodName, ex);
            }

            return false;
        }


        /// <summary>
        /// Same rule for the encrypt boxes: equal text and both at least the minimum length, false
        /// after an exception.
        /// </summary>
        private bool AreEncryptPasswordsValid()
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                if ((PasswordBox_EncryptSelectPassphrase.Password != PasswordBox_EncryptConfirmPassphrase.Password) || (PasswordBox_EncryptSelectPassphrase.Password.Length < Globals.Crypto_PassphraseMinimum_Length) || (PasswordBox_EncryptConfirmPassphrase.Password.Length < Globals.Crypto_PassphraseMinimum_Length))
                {
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                LogFile.LogError(MethodName, ex);
            }

            return false;
        }


        /// <summary>
        /// True when a public key path is set and passes Utilities.IsFileValid; false for an empty
        /// path or an exception.
        /// </summary>
        public bool IsEncryptPublicKeyFileValid()
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                if (_encryptPublicKeyFile.Length > 0 && Utilities.IsFileValid(_encryptPublicKeyFile))
                {
                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                LogFile.LogError(MethodName, ex);
            }

            return false;
        }


        /// <summary>
        /// Marks every key except Tab as handled before it reaches the encrypt passphrase box, so
        /// only Tab passes through. The box is then filled by pasting or by the generate icon. A
        /// key that passes requests a refresh.
        /// </summary>
        private void PasswordBox_EncryptSelectPassphrase_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                if (e.Key == Key.Tab)
                {
                    e.Handled = false;
                }
                else
                {
                    e.Handled = true; // Disabled
                }

                if (!e.Handled)
                {
                    bUpdateDisplay = true;
                }
            }
            catch (Exception ex)
            {
                LogFile.LogError(MethodName, ex);
            }
        }


        /// <summary>
        /// Lets letters, top-row digits, keypad digits and a set of editing and movement keys reach
        /// the decrypt passphrase box and blocks every other key. Example: Space or a punctuation
        /// key is marked handled and never typed.
        /// </summary>
        private void PasswordBox_DecryptSelectPassphrase_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                // Printed characters allowed: digits, keypad digits and letters
                if ((e.Key >= Key.D0 && e.Key <= Key.D9) || (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) || (e.Key >= Key.A && e.Key <= Key.Z))
                {
                    e.Handled = false;
                }
                else
                {
                    e.Handled = true;
                }

                // Specific handling
                if (e.Key == Key.Tab || e.Key == Key.Delete || e.Key == Key.Back || e.Key == Key.Home || e.Key == Key.End)
                {
                    e.Handled = false;
                }

                // Left and right arrows pass, and so do both Shift keys, so capital letters can be
                // typed.
                if (e.Key == Key.Left || e.Key == Key.LeftShift || e.Key == Key.Right || e.Key == Key.RightShift)
                {
                    e.Handled = false;
                }


                // The flag is read on a later timer tick, after the key has reached the box, so
                // validation sees the new text.
                if (!e.Handled)
                {
                    bUpdateDisplay = true;
                }
            }
            catch (Exception ex)
            {
                LogFile.LogError(MethodName, ex);
            }
        }


        /// <summary>
        /// Copies the passphrase into its reveal label on every change, so holding the view icon
        /// shows current text; the label is skipped while its reference is null.
        /// </summary>
        private void PasswordBox_EncryptSelectPassphrase_PasswordChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                if (Label_EncryptSelectPassphrase_Reveal != null)
                {
                    Label_EncryptSelectPassphrase_Reveal.Content = PasswordBox_EncryptSelectPassphrase.Password;
                }
            }
            catch (Exception ex)
            {
                LogFile.LogError(MethodName, ex);
            }
        }


        /// <summary>
        /// Keeps the encrypt confirmation reveal label in step with its box.
        /// </summary>
        private void PasswordBox_EncryptConfirmPassphrase_PasswordChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                if (Label_EncryptConfirmPassphrase_Reveal != null)
                {
                    Label_EncryptConfirmPassphrase_Reveal.Content = PasswordBox_EncryptConfirmPassphrase.Password;
                }
            }
            catch (Exception ex)
            {
                LogFile.LogError(MethodName, ex);
            }
        }


        /// <summary>
        /// Keeps the decrypt reveal label in step with the decrypt box.
        /// </summary>
        private void PasswordBox_DecryptSelectPassphrase_PasswordChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                if (Label_DecryptSelectPassphrase_Reveal != null)
                {
                    Label_DecryptSelectPassphrase_Reveal.Content = PasswordBox_DecryptSelectPassphrase.Password;
                }
            }
            catch (Exception ex)
            {
                LogFile.LogError(MethodName, ex);
            }
        }


        /// <summary>
        /// Keeps the decrypt confirmation reveal label in step with its box.
        /// </summary>
        private void PasswordBox_DecryptConfirmPassphrase_PasswordChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                if (Label_DecryptConfirmPassphrase_Reveal != null)
                {
                    Label_DecryptConfirmPassphrase_Reveal.Content = PasswordBox_DecryptConfirmPassphrase.Password;
                }
            }
            catch (Exception ex)
            {
                LogFile.LogError(MethodName, ex);
            }
        }


        /// <summary>
        /// Selecting text does not change the passphrase, so no refresh is requested.
        /// </summary>
        private void EncryptSelectClickSelectAll(object sender, System.Windows.RoutedEventArgs args)
        {
            PasswordBox_EncryptSelectPassphrase.SelectAll();
        }


        /// <summary>
        /// Clearing changes the passphrase, so validation runs again on the next tick.
        /// </summary>
        private void EncryptSelectClickClear(object sender, System.Windows.RoutedEventArgs args)
        {
            PasswordBox_EncryptSelectPassphrase.Clear();
            bUpdateDisplay = true;
        }


        /// <summary>
        /// Pasting changes the passphrase, so validation runs again on the next tick.
        /// </summary>
        private void EncryptSelectClickPaste(object sender, System.Windows.RoutedEventArgs args)
        {
            PasswordBox_EncryptSelectPassphrase.Paste();
            bUpdateDisplay = true;
        }


        /// <summary>
        /// Confirmation box counterpart of select-all; no refresh is needed.
        /// </summary>
        private void EncryptConfirmClickSelectAll(object sender, System.Windows.RoutedEventArgs args)
        {
            PasswordBox_EncryptConfirmPassphrase.SelectAll();
        }


        /// <summary>
        /// Clears the confirmation box and requests a refresh, which will show the two boxes as not
        /// matching.
        /// </summary>
        private void EncryptConfirmClickClear(object sender, System.Windows.RoutedEventArgs args)
        {
            PasswordBox_EncryptConfirmPassphrase.Clear();
            bUpdateDisplay = true;
        }


        /// <summary>
        /// Pastes into the confirmation box and requests a refresh of the match check.
        /// </summary>
        private void EncryptConfirmClickPaste(object sender, System.Windows.RoutedEventArgs args)
        {
            PasswordBox_EncryptConfirmPassphrase.Paste();
            bUpdateDisplay = true;
        }



        /// <summary>
        /// Select-all in the decrypt box, with no refresh because nothing changes.
        /// </summary>
        private void DecryptSelectClickSelectAll(object sender, System.Windows.RoutedEventArgs args)
        {
            PasswordBox_DecryptSelectPassphrase.SelectAll();
        }


        /// <summary>
        /// Clears the decrypt box and requests a refresh, which disables the decrypt button until
        /// valid text returns.
        /// </summary>
        private void DecryptSelectClickClear(object sender, System.Windows.RoutedEventArgs args)
        {
            PasswordBox_DecryptSelectPassphrase.Clear();
            bUpdateDisplay = true;
        }


        /// <summary>
        /// Pastes into the decrypt box; the paste does not pass through the key filter above.
        /// </summary>
        private void DecryptSelectClickPaste(object sender, System.Windows.RoutedEventArgs args)
        {
            PasswordBox_DecryptSelectPassphrase.Paste();
            bUpdateDisplay = true;
        }


        /// <summary>
        /// Select-all in the decrypt confirmation box.
        /// </summary>
        private void DecryptConfirmClickSelectAll(object sender, System.Windows.RoutedEventArgs args)
        {
            PasswordBox_DecryptConfirmPassphrase.SelectAll();
        }


        /// <summary>
        /// Clears the decrypt confirmation box and requests a refresh.
        /// </summary>
        private void DecryptConfirmClickClear(object sender, System.Windows.RoutedEventArgs args)
        {
            PasswordBox_DecryptConfirmPassphrase.Clear();
            bUpdateDisplay = true;
        }


        /// <summary>
        /// Pastes into the decrypt confirmation box and requests a refresh.
        /// </summary>
        private void DecryptConfirmClickPaste(object sender, System.Windows.RoutedEventArgs args)
        {
            PasswordBox_DecryptConfirmPassphrase.Paste();
            bUpdateDisplay = true;
        }

        /// <summary>
        /// Each icon shows its applied image while the button is down and its disabled image once
        /// released; the action itself runs on release.
        /// </summary>
        private void Image_EncryptGeneratePassphrase_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                Image_EncryptGeneratePassphrase.Source = new System.Windows.Media.Imaging.BitmapImage(Utilities.GetResourceImage("images/generate_key_applied.png"));

                Utilities.Wait(100);
            }
            catch (Exception ex)
            {
                LogFile.LogError(MethodName, ex);
            }

        }


        /// <summary>
        /// On release the icon is restored, and a new passphrase is generated only after
        /// PromptToGenerateNewSymmetricKey allows an overwrite.
        /// </summary>
        private void Image_EncryptGeneratePassphrase_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                Image_EncryptGeneratePassphrase.Source = new System.Windows.Media.Imaging.BitmapImage(Utilities.GetResourceImage("images/generate_key_disabled.png"));

                // If exiting passphrase/key, user must confirm overwrite
                if (PromptToGenerateNewSymmetricKey())
                {
                    Encrypt_GeneratePassphrase();
                }
            }
            catch (Exception ex)
            {
                LogFile.LogError(MethodName, ex);
            }
        }


        /// <summary>
        /// While held, the encrypt box is hidden and its reveal label, mirrored by PasswordChanged,
        /// is shown in its place.
        /// </summary>
        private void Image_EncryptSelectViewPassphrase_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                Image_EncryptSelectViewPassphrase.Source = new System.Windows.Media.Imaging.BitmapImage(Utilities.GetResourceImage("images/unlock_applied.png"));
                UpdatePasswordBox_Visible(PasswordBox_EncryptSelectPassphrase, false);
                UpdateLabel_Visible(Label_EncryptSelectPassphrase_Reveal, true);
            }
            catch (Exception ex)
            {
                LogFile.LogError(MethodName, ex);
            }

        }


        /// <summary>
        /// On release the box returns, the label hides again and the box takes focus so typing or
        /// pasting can continue.
        /// </summary>
        private void Image_EncryptSelectViewPassphrase_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                Image_EncryptSelectViewPassphrase.Source = new System.Windows.Media.Imaging.BitmapImage(Utilities.GetResourceImage("images/unlock_disabled.png"));
                UpdatePasswordBox_Visible(PasswordBox_EncryptSelectPassphrase, true);
                UpdateLabel_Visible(Label_EncryptSelectPassphrase_Reveal, false);
                Utilities.Wait(1);
                PasswordBox_EncryptSelectPassphrase.Focus();
            }
            catch (Exception ex)
            {
                LogFile.LogError(MethodName, ex);
            }
        }


        private void Image_EncryptSelectCopyPassphrase_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                Image_EncryptSelectCopyPassphrase.Source = new System.Windows.Media.Imaging.BitmapImage(Utilities.GetResourceImage("images/copy_applied.png"));

                Utilities.Wait(100);
            }
            catch (Exception ex)
            {
                LogFile.LogError(MethodName, ex);
            }

        }


        /// <summary>
        /// On release the first encrypt passphrase is placed on the clipboard as text.
        /// </summary>
        private void Image_EncryptSelectCopyPassphrase_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                Image_EncryptSelectCopyPassphrase.Source = new System.Windows.Media.Imaging.BitmapImage(Utilities.GetResourceImage("images/copy_disabled.png"));
                System.Windows.Clipboard.SetText(PasswordBox_EncryptSelectPassphrase.Password);
            }
            catch (Exception ex)
            {
                LogFile.LogError(MethodName, ex);
            }
        }


        private void Image_EncryptSelectPastePassphrase_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                Image_EncryptSelectPastePassphrase.Source = new System.Windows.Media.Imaging.BitmapImage(Utilities.GetResourceImage("images/paste_applied.png"));

                Utilities.Wait(100);
            }
            catch (Exception ex)
            {
                LogFile.LogError(MethodName, ex);
            }

        }


        /// <summary>
        /// On release the clipboard text is pasted into the first encrypt box, and validation runs
        /// on the next tick.
        /// </summary>
        private void Image_EncryptSelectPastePassphrase_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                Image_EncryptSelectPastePassphrase.Source = new System.Windows.Media.Imaging.BitmapImage(Utilities.GetResourceImage("images/paste_disabled.png"));
                PasswordBox_EncryptSelectPassphrase.Paste();
                bUpdateDisplay = true;
            }
            catch (Exception ex)
            {
                LogFile.LogError(MethodName, ex);
            }
        }


        /// <summary>
        /// Holding the view icon swaps the confirmation box for its reveal label.
        /// </summary>
        private void Image_EncryptConfirmViewPassphrase_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                Image_EncryptConfirmViewPassphrase.Source = new System.Windows.Media.Imaging.BitmapImage(Utilities.GetResourceImage("images/unlock_applied.png"));
                UpdatePasswordBox_Visible(PasswordBox_EncryptConfirmPassphrase, false);
                UpdateLabel_Visible(Label_EncryptConfirmPassphrase_Reveal, true);
            }
            catch (Exception ex)
            {
                LogFile.LogError(MethodName, ex);
            }

        }


        /// <summary>
        /// Releasing restores the confirmation box, hides the label and moves focus back to the
        /// box.
        /// </summary>
        private void Image_EncryptConfirmViewPassphrase_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                Image_EncryptConfirmViewPassphrase.Source = new System.Windows.Media.Imaging.BitmapImage(Utilities.GetResourceImage("images/unlock_disabled.png"));
                UpdatePasswordBox_Visible(PasswordBox_EncryptConfirmPassphrase, true);
                UpdateLabel_Visible(Label_EncryptConfirmPassphrase_Reveal, false);
                Utilities.Wait(1);
                PasswordBox_EncryptConfirmPassphrase.Focus();
            }
            catch (Exception ex)
            {
                LogFile.LogError(MethodName, ex);
            }
        }


        private void Image_EncryptConfirmCopyPassphrase_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                Image_EncryptConfirmCopyPassphrase.Source = new System.Windows.Media.Imaging.BitmapImage(Utilities.GetResourceImage("images/copy_applied.png"));

                Utilities.Wait(100);
            }
            catch (Exception ex)
            {
                LogFile.LogError(MethodName, ex);
            }

        }


        /// <summary>
        /// Copies the confirmation passphrase to the clipboard on release.
        /// </summary>
        private void Image_EncryptConfirmCopyPassphrase_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                Image_EncryptConfirmCopyPassphrase.Source = new System.Windows.Media.Imaging.BitmapImage(Utilities.GetResourceImage("images/copy_disabled.png"));
                System.Windows.Clipboard.SetText(PasswordBox_EncryptConfirmPassphrase.Password);
            }
            catch (Exception ex)
            {
                LogFile.LogError(MethodName, ex);
            }

        }


        private void Image_EncryptConfirmPastePassphrase_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                Image_EncryptConfirmPastePassphrase.Source = new System.Windows.Media.Imaging.BitmapImage(Utilities.GetResourceImage("images/paste_applied.png"));

                Utilities.Wait(100);
            }
            catch (Exception ex)
            {
                LogFile.LogError(MethodName, ex);
            }
        }


        /// <summary>
        /// Pastes into the confirmation box on release and requests a refresh of the match check.
        /// </summary>
        private void Image_EncryptConfirmPastePassphrase_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                Image_EncryptConfirmPastePassphrase.Source = new System.Windows.Media.Imaging.BitmapImage(Utilities.GetResourceImage("images/paste_disabled.png"));
                PasswordBox_EncryptConfirmPassphrase.Paste();
                bUpdateDisplay = true;
            }
            catch (Exception ex)
            {
                LogFile.LogError(MethodName, ex);
            }
        }






        /// <summary>
        /// Holding the icon shows the decrypt passphrase through its reveal label instead of the
        /// masked box.
        /// </summary>
        private void Image_DecryptSelectViewPassphrase_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                Image_DecryptSelectViewPassphrase.Source = new System.Windows.Media.Imaging.BitmapImage(Utilities.GetResourceImage("images/unlock_applied.png"));
                UpdatePasswordBox_Visible(PasswordBox_DecryptSelectPassphrase, false);
                UpdateLabel_Visible(Label_DecryptSelectPassphrase_Reveal, true);
            }
            catch (Exception ex)
            {
                LogFile.LogError(MethodName, ex);
            }
        }


        /// <summary>
        /// Releasing hides the text again and moves focus back to the decrypt box.
        /// </summary>
        private void Image_DecryptSelectViewPassphrase_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                Image_DecryptSelectViewPassphrase.Source = new System.Windows.Media.Imaging.BitmapImage(Utilities.GetResourceImage("images/unlock_disabled.png"));
                UpdatePasswordBox_Visible(PasswordBox_DecryptSelectPassphrase, true);
                UpdateLabel_Visible(Label_DecryptSelectPassphrase_Reveal, false);
                Utilities.Wait(1);
                PasswordBox_DecryptSelectPassphrase.Focus();
            }
            catch (Exception ex)
            {
                LogFile.LogError(MethodName, ex);
            }
        }


        private void Image_DecryptSelectCopyPassphrase_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                Image_DecryptSelectCopyPassphrase.Source = new System.Windows.Media.Imaging.BitmapImage(Utilities.GetResourceImage("images/copy_applied.png"));

                Utilities.Wait(100);
            }
            catch (Exception ex)
            {
                LogFile.LogError(MethodName, ex);
            }

        }


        /// <summary>
        /// Copies the decrypt passphrase to the clipboard on release.
        /// </summary>
        private void Image_DecryptSelectCopyPassphrase_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                Image_DecryptSelectCopyPassphrase.Source = new System.Windows.Media.Imaging.BitmapImage(Utilities.GetResourceImage("images/copy_disabled.png"));
                System.Windows.Clipboard.SetText(PasswordBox_DecryptSelectPassphrase.Password);
            }
            catch (Exception ex)
            {
                LogFile.LogError(MethodName, ex);
            }
        }


        private void Image_DecryptSelectPastePassphrase_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                Image_DecryptSelectPastePassphrase.Source = new System.Windows.Media.Imaging.BitmapImage(Utilities.GetResourceImage("images/paste_applied.png"));

                Utilities.Wait(100);
            }
            catch (Exception ex)
            {
                LogFile.LogError(MethodName, ex);
            }

        }


        /// <summary>
        /// Pastes into the decrypt box on release; validation runs on the next tick.
        /// </summary>
        private void Image_DecryptSelectPastePassphrase_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                Image_DecryptSelectPastePassphrase.Source = new System.Windows.Media.Imaging.BitmapImage(Utilities.GetResourceImage("images/paste_disabled.png"));
                PasswordBox_DecryptSelectPassphrase.Paste();
                bUpdateDisplay = true;
            }
            catch (Exception ex)
            {
                LogFile.LogError(MethodName, ex);
            }
        }


        /// <summary>
        /// Holding the icon shows the decrypt confirmation text in place of its box.
        /// </summary>
        private void Image_DecryptConfirmViewPassphrase_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                Image_DecryptConfirmViewPassphrase.Source = new System.Windows.Media.Imaging.BitmapImage(Utilities.GetResourceImage("images/unlock_applied.png"));
                UpdatePasswordBox_Visible(PasswordBox_DecryptConfirmPassphrase, false);
                UpdateLabel_Visible(Label_DecryptConfirmPassphrase_Reveal, true);
            }
            catch (Exception ex)
            {
                LogFile.LogError(MethodName, ex);
            }

        }


        /// <summary>
        /// Releasing hides it again and moves focus back to the confirmation box.
        /// </summary>
        private void Image_DecryptConfirmViewPassphrase_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                Image_DecryptConfirmViewPassphrase.Source = new System.Windows.Media.Imaging.BitmapImage(Utilities.GetResourceImage("images/unlock_disabled.png"));
                UpdatePasswordBox_Visible(PasswordBox_DecryptConfirmPassphrase, true);
                UpdateLabel_Visible(Label_DecryptConfirmPassphrase_Reveal, false);
                Utilities.Wait(1);
                PasswordBox_DecryptConfirmPassphrase.Focus();
            }
            catch (Exception ex)
            {
                LogFile.LogError(MethodName, ex);
            }
        }


        private void Image_DecryptConfirmCopyPassphrase_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                Image_DecryptConfirmCopyPassphrase.Source = new System.Windows.Media.Imaging.BitmapImage(Utilities.GetResourceImage("images/copy_applied.png"));

                Utilities.Wait(100);
            }
            catch (Exception ex)
            {
                LogFile.LogError(MethodName, ex);
            }

        }


        /// <summary>
        /// Copies the decrypt confirmation passphrase to the clipboard on release.
        /// </summary>
        private void Image_DecryptConfirmCopyPassphrase_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                Image_DecryptConfirmCopyPassphrase.Source = new System.Windows.Media.Imaging.BitmapImage(Utilities.GetResourceImage("images/copy_disabled.png"));
                System.Windows.Clipboard.SetText(PasswordBox_DecryptConfirmPassphrase.Password);
            }
            catch (Exception ex)
            {
                LogFile.LogError(MethodName, ex);
            }

        }


        private void Image_DecryptConfirmPastePassphrase_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                Image_DecryptConfirmPastePassphrase.Source = new System.Windows.Media.Imaging.BitmapImage(Utilities.GetResourceImage("images/paste_applied.png"));

                Utilities.Wait(100);
            }
            catch (Exception ex)
            {
                LogFile.LogError(MethodName, ex);
            }
        }


        /// <summary>
        /// Pastes into the decrypt confirmation box on release and requests a refresh.
        /// </summary>
        private void Image_DecryptConfirmPastePassphrase_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                Image_DecryptConfirmPastePassphrase.Source = new System.Windows.Media.Imaging.BitmapImage(Utilities.GetResourceImage("images/paste_disabled.png"));
                PasswordBox_DecryptConfirmPassphrase.Paste();
                bUpdateDisplay = true;
            }
            catch (Exception ex)
            {
                LogFile.LogError(MethodName, ex);
            }
        }


        /// <summary>
        /// The button is enabled only while a decrypted output exists.
        /// </summary>
        private void ButtonOpenDecryptedFile_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            OpenDecryptedFile();
        }

        private void OpenDecryptedFile_Execute(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            OpenDecryptedFile();
        }

        /// <summary>
        /// Stores the decrypted path in the public property and closes the window; nothing happens
        /// while no decryption has succeeded.
        /// </summary>
        private void OpenDecryptedFile()
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                if (_decryptedFile.Length > 0)
                {
                    DecryptedFileToOpenWhenClosed = _decryptedFile;
                    DoClose();
                }
            }
            catch (Exception ex)
            {
                LogFile.LogError(MethodName, ex);
            }
        }


        /// <summary>
        /// The base call comes first, so the window's native handle exists before the saved
        /// placement is applied.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            WindowPlacement.ApplyPlacement(this);
        }


        /// <summary>
        /// Stops the timer loop and saves the window placement while the window is closing; errors
        /// are logged rather than allowed to disturb the close.
        /// </summary>
        private void ClosingTrigger(object sender, System.ComponentModel.CancelEventArgs e)
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                // Same flag DoClose sets; it also covers closes that bypass DoClose.
                bUnloading = true; // Tell timers to stop

                WindowPlacement.SavePlacement(this);
            }
            catch (Exception ex)
            {
                LogFile.LogError(MethodName, ex);
            }
        }
    }
}
