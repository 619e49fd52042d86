/*
 * Encrypts and decrypts files either with a passphrase or with an RSA key pair kept in a named
 * Windows key container, and always builds the result in a temporary file before copying it to a
 * destination name derived from the source extension. The public encrypt, decrypt and export
 * methods first check a validation flag that only the matching self-test sets. They then call
 * InitializeEncryptFile or InitializeDecryptFile, which ask for a file when none is given, compute
 * the output name with GetOutputFilenameForSourceAndOperation_FalseIfFileExists, and hand off to
 * the passphrase routine or to the AES-with-RSA-wrapped-key routine. The rsa field is shared
 * state: CreateAsymmetricKeys and GetPrivateKey load the container pair, ImportPublicKey swaps in
 * a key read from a file, and whichever ran last decides what the RSA routines can do.
 * AsymmetricKey_DecryptFileWithPrivateKey reloads the pair through GetPrivateKey before
 * decrypting, so an earlier public-key import does not stop it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Security;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;


namespace FlowInspector3
{
    /// <summary>
    /// Holds no state of its own and only wraps the nested CryptoFunctions class. The validation
    /// flags, the CspParameters and the rsa key object are all instance members there, so each
    /// CryptoFunctions object has to pass its own self-tests before its encrypt and decrypt methods
    /// will run.
    /// </summary>
    public static class Cryptography
    {

        //################## CryptoFunctions Class

        public class CryptoFunctions
        {

            //################## Public Global Vars

            public bool AsymmetricEncryptionValidated { get; private set; } = false;

            /// <summary>
            /// Set to true only at the end of a successful
            /// CryptoTest_SingleSequence_SymmetricKeyEncryption, and the asymmetric flag above it
            /// only by the asymmetric self-test. SymmetricKey_EncryptFile and
            /// SymmetricKey_DecryptFile refuse to run while this flag is false. Nothing sets either
            /// flag back to false, so one passing test enables that family of methods for the life
            /// of the instance.
            /// </summary>
            public bool SymmetricEncryptionValidated { get; private set; } = false;

            //################## Private Global Vars

            private CspParameters cspp = new CspParameters();

            /// <summary>
            /// Holds whichever RSA key was loaded last. That is the persisted container pair after
            /// CreateAsymmetricKeys or GetPrivateKey, or the key read from an XML file after
            /// ImportPublicKey. It stays null until one of those runs, and InitializeEncryptFile,
            /// InitializeDecryptFile and ExportPublicKey check for null before using it. Every
            /// encrypt and decrypt call on the RSA path reads this field, so the order of the load
            /// calls decides which key wraps or unwraps the AES key.
            /// </summary>
            private RSACryptoServiceProvider rsa;

            /// <summary>
            /// Key container name copied into cspp.KeyContainerName by each key method. Because the
            /// string is constant, every CryptoFunctions instance opens the same persisted
            /// container, and a pair created by one instance is the pair another instance later
            /// decrypts with.
            /// </summary>
            private const string _keyName = "FlowInspector3-Key01";

            //################## Public Global Functions

            public CryptoFunctions()
            {
            }

            //############## Operation-Specific Functions

            //############## GetOutputFilenameForSourceAndOperation_FalseIfFileExists()

            public bool GetOutputFilenameForSourceAndOperation_FalseIfFileExists(String File, bool EncryptTrue_DecryptFalse, CryptoEncryptModes EncryptMode, CryptoDecryptModes DecryptMode, out String FileToCreate, bool SkipPrompt_AutoOverwrite = true)
            {
                // MethodBase.GetCurrentMethod().Name yields this method's own name. Each method
                // uses it as the source tag for every log entry it writes, including the timing
                // entry in its finally block.
                String NameOfCallingFunction = MethodBase.GetCurrentMethod().Name;

                bool TrueIfOutputFileSelected = false;

                // Captured before any work so the finally block can log the elapsed milliseconds
                // on every exit, early returns included.
                var StartTime = DateTime.Now;

                // An out parameter must be assigned before any return. An empty string is what
                // callers receive when the source extension is not recognised.
                FileToCreate = "";

                String MessageHelper = "";

                //#########

                try
                {

                    // Extension on the returned FileInfo includes the leading dot, which is why
                    // every comparison below is against strings such as ".txt".
                    FileInfo fiSrc = Utilities.GetFileInfoForPath(File);

                    // Lowercased so that RUN.DLF2 and run.dlf2 take the same branch. The table
                    // entries below are all lowercase to match.
                    String OldExtension = fiSrc.Extension.ToLowerInvariant();

                    String NewExtension = "";

                    // The table is read only by index. Indexes 2 and 5 are the plain inputs, 0 and
                    // 3 the passphrase outputs, and 1 and 4 the RSA outputs. The .txt, .sbin and
                    // .abin trio is handled by literal strings alongside them.
                    String[] FileExtensions = { ".dlfs2", ".dlfa2", ".dlf2", ".dlfs1", ".dlfa1", ".dlf1" };

                    if (EncryptTrue_DecryptFalse == true) {

                        // Encryption puts a mode tag in front of the new extension. For example,
                        // run.dlf2 with PASSPHRASE gives run_passphrase.dlfs2, and notes.txt with
                        // PUBLIC_KEY gives notes_publickey.abin. Any other source extension logs a
                        // warning and returns false with FileToCreate still empty.
                        switch (EncryptMode)
                        {
                            case CryptoEncryptModes.PASSPHRASE:

                                if (OldExtension == FileExtensions[2]) {
                                    NewExtension = "_passphrase" + FileExtensions[0];
                                    MessageHelper = "Symmetric Encryption";
                                }
                                else if (OldExtension == FileExtensions[5])
                                {
                                    NewExtension = "_passphrase" + FileExtensions[3];
                                    MessageHelper = "Symmetric Encryption";
                                }
                                else if (OldExtension == ".txt") {
                                    NewExtension = "_passphrase.sbin";
                                    MessageHelper = "Symmetric Encryption";
                                }
                                else {
                                    LogFile.LogWarning(NameOfCallingFunction, "Unknown 'OldExtension': " + OldExtension, false, false);
                                    return false;
                                }
                                break;

                            // PRIVATE_KEY and PUBLIC_KEY produce the same output extensions and
                            // differ only in the tag. That is why the decrypt switch below maps
                            // both back through its single PRIVATE_KEY case.
                            case CryptoEncryptModes.PRIVATE_KEY:

                                if (OldExtension == FileExtensions[2]) {
                                    NewExtension = "_privatekey" + FileExtensions[1];
                                    MessageHelper = "Asymmetric Private Key Encryption";
                                }
                                else if (OldExtension == FileExtensions[5]) {
                                    NewExtension = "_privatekey" + FileExtensions[4];
                                    MessageHelper = "Asymmetric Private Key Encryption";
                                }
                                else if (OldExtension == ".txt") {
                                    NewExtension = "_privatekey.abin";
                                    MessageHelper = "Asymmetric Private Key Encryption";
                                }
                                else {
                                    LogFile.LogWarning(NameOfCallingFunction, "Unknown 'OldExtension': " + OldExtension, false, false);
                                    return false;
                                }
                                break;

                            case CryptoEncryptModes.PUBLIC_KEY:

                                if (OldExtension == FileExtensions[2]) {
                                    NewExtension = "_publickey" + FileExtensions[1];
                                    MessageHelper = "Asymmetric Public Key Encryption";
                                }
                                else if (OldExtension == FileExtensions[5]) {
                                    NewExtension = "_publickey" + FileExtensions[4];
                                    MessageHelper = "Asymmetric Public Key Encryption";
                                }
                                else if (OldExtension == ".txt") {
                                    NewExtension = "_publickey.abin";
                                    MessageHelper = "Asymmetric Public Key Encryption";
                                }
                                else {
                                    LogFile.LogWarning(NameOfCallingFunction, "Unknown 'OldExtension': " + OldExtension, false, false);
                                    return false;
                                }
                                break;
                        }
                    }
                    else
                    {
                        // Decryption swaps only the extension and does not strip the mode tag, so
                        // run_passphrase.dlfs2 becomes run_passphrase.dlf2. The tag disappears
                        // only when that file is encrypted again, through the cleanup step further
                        // down. EncryptMode is ignored on this path.
                        switch (DecryptMode)
                        {
                            // .dlfa2, .dlfa1 and .abin map back to .dlf2, .dlf1 and .txt
                            // regardless of which key mode produced them, because the extension
                            // does not record whether a private or a public key was used.
                            case CryptoDecryptModes.PRIVATE_KEY:

                                if (OldExtension == FileExtensions[1]) {
                                    NewExtension = FileExtensions[2];
                                    MessageHelper = "Asymmetric Private Key Decryption";
                                }
                                else if (OldExtension == FileExtensions[4]) {
                                    NewExtension = FileExtensions[5];
                                    MessageHelper = "Asymmetric Private Key Decryption";
                                }
                                else if (OldExtension == ".abin") {
                                    NewExtension = ".txt";
                                    MessageHelper = "Asymmetric Private Key Decryption";
                                }
                                else {
                                    LogFile.LogWarning(NameOfCallingFunction, "Unknown 'OldExtension': " + OldExtension, false, false);
                                    return false;
                                }
                                break;

                            // Passphrase files map back the same way: .dlfs2 to .dlf2, .dlfs1 to
                            // .dlf1, and .sbin to .txt. A .dlfa2 file offered here falls into the
                            // unknown-extension branch and returns false.
                            case CryptoDecryptModes.PASSPHRASE:

                                if (OldExtension == FileExtensions[0]) {

                                    NewExtension = FileExtensions[2];
                                    MessageHelper = "Symmetric Decryption";

                                }
                                else if (OldExtension == FileExtensions[3]) {

                                    NewExtension = FileExtensions[5];
                                    MessageHelper = "Symmetric Decryption";

                                }
                                else if (OldExtension == ".sbin") {

                                    NewExtension = ".txt";
                                    MessageHelper = "Symmetric Decryption";

                                }
                                else {
                                    LogFile.LogWarning(NameOfCallingFunction, "Unknown 'OldExtension': " + OldExtension, false, false);
                                    return false;
                                }
                                break;
                        }
                    }


                    // Reached only when the mode value matches none of the case labels. Every case
                    // either sets NewExtension or returns, so a recognised mode never gets here
                    // with an empty extension.
                    if (NewExtension.Length == 0)
                    {
                        Messages.ShowAndLogMessageFunctionDeviceNotImplemented(NameOfCallingFunction, DeviceTypes.UNKNOWN);
                        return false;
                    }

                    // A recognised extension guarantees a dot in the name, so LastIndexOf does not
                    // return -1 here. For C:\data\run.dlf2 this yields C:\data\run, and the new
                    // extension is appended to that.
                    String FullNameWithoutExtension = fiSrc.FullName.Substring(0, fiSrc.FullName.LastIndexOf("."));

                    //********************* Cleanup Before Encrypt or Decrypt

                    if (EncryptTrue_DecryptFalse == true)
                    {

                        //Remove Unnecessary Tags

                        bool TruncationOrOperationOccurred = false;

                        // Contains and Replace work on the whole path, directory part included.
                        // They are case-sensitive and remove every occurrence. Example: encrypting
                        // run_passphrase.dlf2 with a public key strips _passphrase to leave run,
                        // marks the name, and produces run_truncated_publickey.dlfa2.
                        if (FullNameWithoutExtension.Contains("_publickey"))
                        {
                            FullNameWithoutExtension = FullNameWithoutExtension.Replace("_publickey", "");
                            TruncationOrOperationOccurred = true;
                        }

                        if (FullNameWithoutExtension.Contains("_privatekey"))
                        {
                            FullNameWithoutExtension = FullNameWithoutExtension.Replace("_privatekey", "");
                            TruncationOrOperationOccurred = true;
                        }

                        if (FullNameWithoutExtension.Contains("_passphrase"))
                        {
                            FullNameWithoutExtension = FullNameWithoutExtension.Replace("_passphrase", "");
                            TruncationOrOperationOccurred = true;
                        }

                        if (FullNameWithoutExtension.Contains("_truncated"))
                        {
                            FullNameWithoutExtension = FullNameWithoutExtension.Replace("_truncated", "");
                            TruncationOrOperationOccurred = true;
                        }

                        // _truncated is removed along with the mode tags and then added back once,
                        // so repeated encryptions do not pile up tags. Example:
                        // run_truncated_publickey.dlf2 with PASSPHRASE loses both markers and
                        // becomes run_truncated_passphrase.dlfs2.
                        if (TruncationOrOperationOccurred)
                        {
                            FullNameWithoutExtension += "_truncated";
                        }
                    }

                    //********************* End Cleanup

                    FileToCreate = FullNameWithoutExtension + NewExtension;

                    // FileToCreate is already assigned at this point. Even when the source check
                    // fails and false is returned, the caller still receives the computed name.
                    // InitializeEncryptFile and InitializeDecryptFile rely on that name and ignore
                    // the boolean.
                    if (Utilities.IsFileValid(File))
                    {

                        FileInfo fi =  Utilities.GetFileInfoForPath(FileToCreate);

                        // A destination that does not exist yet is always accepted. The remaining
                        // branches decide what happens when a file with the derived name is
                        // already there.
                        if (!fi.Exists)
                        {
                            TrueIfOutputFileSelected = true;
                        }
                        else
                        {
                            // With the default SkipPrompt_AutoOverwrite of true, an existing
                            // output is accepted for overwriting without asking. So despite the
                            // method name, the result is false only for an invalid source, an
                            // unknown extension, an exception, or a declined prompt.
                            if (SkipPrompt_AutoOverwrite)
                            {
                                TrueIfOutputFileSelected = true;
                            }
                            else
                            {
                                // The prompt appears only when a caller passes false for
                                // auto-overwrite. MessageHelper tells the user which operation
                                // wants to replace the file, for example Symmetric Decryption.
                                if (Messages.PromptToReplaceCryptoOperationOutputFile_YesNo(MessageHelper, FileToCreate) == MessageBoxResult.Yes)
                                {
                                    TrueIfOutputFileSelected = true;
                                }
                            }
                        }
                    }

                    return TrueIfOutputFileSelected;
                }
                catch (Exception ex)
                {
                    // Any exception from the path helpers is logged and reported as false.
                    // FileToCreate keeps whatever value it had when the exception was thrown.
                    LogFile.LogError(NameOfCallingFunction, ex);
                    return false;
                }
                finally
                {
                    {
                        // Runs on every exit, including the early returns for unknown extensions.
                        // In those cases MessageHelper and FileToCreate are both empty in the
                        // logged line.
                        LogFile.LogInfo(NameOfCallingFunction, string.Format("Processed New/Existing Output {0} FileName in {1} ms: {2}",MessageHelper,DateTime.Now.Subtract(StartTime).TotalMilliseconds,FileToCreate));
                    }
                }

            }

            //############## SymmetricKey_DecryptFile()

            public bool SymmetricKey_DecryptFile(String FileToDecrypt, String SymmetricKey, out String DecryptedFile)
            {
                String NameOfCallingFunction = MethodBase.GetCurrentMethod().Name;

                bool TrueIfSuccess = false;

                var StartTime = DateTime.Now;

                string ErrorHelper = "Unable to Decrypt file using Symmetric Key: " + FileToDecrypt + "\n";

                DecryptedFile = "";

                //#########

                try
                {

                    // The passphrase path is refused until the symmetric self-test has passed on
                    // this instance. The user sees a message box, not only a log entry.
                    if (SymmetricEncryptionValidated == false)
                    {
                        ShowSymmetricLibraryRequiresInitialization(NameOfCallingFunction);
                        return false;
                    }

                    // An empty key is rejected here with a warning. A null key would throw on
                    // .Length instead and be reported through the catch block below as an error.
                    if (SymmetricKey.Length == 0)
                    {
                        LogFile.LogWarning(NameOfCallingFunction, ErrorHelper + "Password Required to Decrypt File.",false,false);
                        return false;
                    }

                    if (Utilities.IsFileValid(FileToDecrypt) == false)
                    {
                        LogFile.LogWarning(NameOfCallingFunction, ErrorHelper + "File To Decrypt is Invalid: '" + FileToDecrypt + "'.", false, false);
                        return false;
                    }

                    string outDecryptedFile;

                    // Passing false selects the passphrase path. Because FileToDecrypt is
                    // non-empty, no file dialog is shown. The helper decrypts into a temporary
                    // file, copies it to the name derived from the extension, and returns that
                    // final path.
                    if (!InitializeDecryptFile(out outDecryptedFile,false, FileToDecrypt,SymmetricKey))
                    {
                        LogFile.LogWarning(NameOfCallingFunction, ErrorHelper + "Unable to Decrypt file with symmetric key.", false, false);
                        return false;
                    }

                    // The final path is checked again with the same Utilities.IsFileValid test
                    // used for the input before it is handed back to the caller.
                    if (Utilities.IsFileValid(outDecryptedFile) == false)
                    {
                        LogFile.LogWarning(NameOfCallingFunction, ErrorHelper + "Decrypted File is Invalid: '" + outDecryptedFile + "'.", false, false);
                        return false;
                    }

                    TrueIfSuccess = true;
                    // DecryptedFile is assigned only after every check has passed. Any earlier
                    // return leaves the caller with an empty string.
                    DecryptedFile = outDecryptedFile;
                    LogFile.LogInfo(NameOfCallingFunction, "Symmetric Decryption using Key successful.", false, false);

                    return TrueIfSuccess;
                }
                catch (Exception ex)
                {
                    LogFile.LogError(NameOfCallingFunction, ex);
                    return false;
                }
                finally
                {
                    {
                        // Elapsed time is logged on success, on each early return and after an
                        // exception alike.
                        LogFile.LogInfo(NameOfCallingFunction, string.Format("Symmetric Decryption took {0} ms to complete.", DateTime.Now.Subtract(StartTime).TotalMilliseconds));
                    }
                }
            }

            //############## SymmetricKey_EncryptFile()

            public bool SymmetricKey_EncryptFile(String FileToEncrypt, String SymmetricKey, out String EncryptedFile)
            {
                String NameOfCallingFunction = MethodBase.GetCurrentMethod().Name;

                bool TrueIfSuccess = false;

                var StartTime = DateTime.Now;

                String ErrorHelper = "Unable to Encrypt File: " + FileToEncrypt;

                EncryptedFile = "";

                //#########

                try
                {
                    // Same gate as the decrypt method. Without a passed symmetric self-test, the
                    // user is told the library is not initialized and nothing is written.
                    if (SymmetricEncryptionValidated == false)
                    {
                        ShowSymmetricLibraryRequiresInitialization(NameOfCallingFunction);
                        return false;
                    }

                    // Only emptiness is tested. The key's length or content is passed on unchecked
                    // to SymmetricAESThenHMAC through the helpers below.
                    if (SymmetricKey.Length == 0)
                    {
                        LogFile.LogWarning(NameOfCallingFunction, ErrorHelper + "Password Required to Encrypt File.", false, false);
                        return false;
                    }

                    // The source must pass Utilities.IsFileValid before any temporary file is
                    // created, so a missing source produces no leftover output.
                    if (Utilities.IsFileValid(FileToEncrypt) == false)
                    {
                        LogFile.LogWarning(NameOfCallingFunction, ErrorHelper + "File To Encrypt is Invalid: '" + FileToEncrypt + "'.", false, false);
                        return false;
                    }

                    string outEncryptedFile;

                    // The first false selects the passphrase path. The second flag matters only
                    // for RSA, and the non-empty path suppresses the file dialog.
                    if (!InitializeEncryptFile(out outEncryptedFile, false,false, FileToEncrypt, SymmetricKey))
                    {
                        // The log line prints the key as hidden, so the passphrase itself does not
                        // reach the log from this method.
                        LogFile.LogWarning(NameOfCallingFunction, ErrorHelper + "Failed to Encrypt file using Symmetric Key, File to Encrypt: '" + FileToEncrypt + "', Symmetric Key: 'hidden'.", false, false);
                        return false;
                    }

                    if (Utilities.IsFileValid(outEncryptedFile) == false)
                    {
                        LogFile.LogWarning(NameOfCallingFunction, ErrorHelper + "Encrypted File is Invalid: '" + outEncryptedFile + "'.", false, false);
                        return false;
                    }

                    TrueIfSuccess = true;
                    // The caller receives the final destination path, not the temporary one. The
                    // temporary file has already been deleted by the time this line runs.
                    EncryptedFile = outEncryptedFile;
                    LogFile.LogInfo(NameOfCallingFunction, "Symmetric Encryption using Key successful.", false, false);

                    return TrueIfSuccess;
                }
                catch (Exception ex)
                {
                    LogFile.LogError(NameOfCallingFunction, ex);
                    return false;
                }
                finally
                {
                    {
                        // Logged on every exit, so the duration also appears for calls rejected by
                        // the checks above.
                        LogFile.LogInfo(NameOfCallingFunction, string.Format("Symmetric Encryption took {0} ms to complete.", DateTime.Now.Subtract(StartTime).TotalMilliseconds));
                    }
                }
            }

            //############## CreateCryptographiallySecureKey()

            public bool SymmetricKey_CreateCryptographiallySecureKey(out String CreatedKey, int KeyLengthToGenerate = 0)
            {
                String NameOfCallingFunction = MethodBase.GetCurrentMethod().Name;

                CreatedKey = "";

                try
                {
                    // Zero means use the default length. A call with no argument requests 32, and
                    // a call with 48 requests 48. Any other value is passed on to KeyGenerator
                    // unchanged.
                    int RequestedKeyLength = (KeyLengthToGenerate == 0) ? 32 : KeyLengthToGenerate;

                    // Any exception from KeyGenerator.GetUniqueKey is caught below. In that case
                    // the method reports false and leaves CreatedKey empty.
                    CreatedKey = KeyGenerator.GetUniqueKey(RequestedKeyLength);


                    return true;
                }
                catch (Exception ex)
                {
                    LogFile.LogError(NameOfCallingFunction, ex);
                    return false;
                }
            }

            //#############################

            //############## CryptoTest_SingleSequence_SymmetricKeyEncryption()

            public bool CryptoTest_SingleSequence_SymmetricKeyEncryption()
            {
                String NameOfCallingFunction = MethodBase.GetCurrentMethod().Name;

                bool TrueIfSuccess = false;

                var StartTime = DateTime.Now;

                // Every warning in this test starts with this text, so a log reader can tell that
                // the failure disabled the passphrase path rather than failing a user request.
                String ErrorHelper = "Unable to validate Symmetric Key Encryption Library, Symmetric Key Encryption will be disabled.\n";

                //#########

                string testDataPath = "";
                // All three paths are declared outside the try so the finally block can delete
                // whichever ones were actually created. A path still empty means that step never
                // produced a file.
                string outEncryptedFile = "";
                string outDecryptedFile = "";

                try
                {
                    //*************** Create Temp Test Data File

                    bool bCreateFile = Utilities.CreateTemporaryFileInTEMP(".txt", out testDataPath);

                    // CreateTemporaryFileInTEMP reports failure by returning false. The path may
                    // still be logged in the warning even when it is empty.
                    if (!bCreateFile)
                    {
                        LogFile.LogWarning(NameOfCallingFunction, ErrorHelper + "Failed to create test temporary data file '" + testDataPath + "'.",false,false);
                        return false;
                    }

                    // The second line contains the current time, so each run encrypts different
                    // bytes and the checksum comparison cannot pass against a stale file.
                    var testPopulateStrings = new List<string> { "Test Data File to Encrypt/Decrypt with Symmetric Key", "Created " + DateTime.Now };

                    bool bPopFile = Utilities.WriteListStringToFile(testPopulateStrings, testDataPath);

                    if (!bPopFile)
                    {
                        LogFile.LogWarning(NameOfCallingFunction, ErrorHelper + "Failed to populate test temporary data file '" + testDataPath + "'.", false, false);
                        return false;
                    }

                    // Confirms the written test file before a key is generated, so later failures
                    // can be attributed to the crypto steps rather than to file creation.
                    if (!Utilities.IsFileValid(testDataPath))
                    {
                        LogFile.LogWarning(NameOfCallingFunction, ErrorHelper + "Final Test Data File is Invalid: '" + testDataPath + "'.", false, false);
                        return false;
                    }

                    //********************* Create Symmetric Key

                    String SymmetricKey;

                    // Uses the default length of 32 because no argument is given. The key lives
                    // only in this local variable and is never stored.
                    if (!SymmetricKey_CreateCryptographiallySecureKey(out SymmetricKey))
                    {
                        LogFile.LogWarning(NameOfCallingFunction, ErrorHelper + "Failed to create Symmetric Key.", false, false);
                        return false;
                    }

                    //All input params shoud now be valid for actual Encrypt/Decrypt operations.

                    //***************** Encrypt Test Data File with Symmetric Key

                    if (!InitializeEncryptFile(out outEncryptedFile, false, false, testDataPath, SymmetricKey))
                    {
                        // This call goes straight to InitializeEncryptFile, not through
                        // SymmetricKey_EncryptFile. That is necessary because the public method
                        // would refuse to run while SymmetricEncryptionValidated is still false.
                        LogFile.LogWarning(NameOfCallingFunction, ErrorHelper +  "Failed to encrypt test file: '" + testDataPath + "'.", false, false);
                        return false;
                    }

                    // The encrypted output gets a .sbin name next to the temporary .txt file,
                    // because the test data was created with a .txt extension.
                    if (Utilities.IsFileValid(outEncryptedFile) == false)
                    {
                        LogFile.LogWarning(NameOfCallingFunction, ErrorHelper + "Encrypted File is Invalid: '" + outEncryptedFile + "'.", false, false);
                        return false;
                    }

                    //***************** Decrypt Encrypted File with Symmetric Key

                    if (!InitializeDecryptFile(out outDecryptedFile, false, outEncryptedFile,SymmetricKey))
                    {
                        // Decryption of a .sbin file derives a .txt name, which here is the test
                        // data file's own path. The decrypted result therefore overwrites the
                        // original test file.
                        LogFile.LogWarning(NameOfCallingFunction, ErrorHelper + "Failed to decrypt encrypted test file, test file: '" + testDataPath + "', encrypted file: '" + outEncryptedFile + "', decrypted file: '" + outDecryptedFile + "'.", false, false);
                        return false;
                    }

                    // The decrypted file must exist and be valid before the checksum comparison.
                    // Otherwise comparing against a missing file would be meaningless.
                    if (Utilities.IsFileValid(outDecryptedFile) == false)
                    {
                        LogFile.LogWarning(NameOfCallingFunction, ErrorHelper + "Decrypted File is Invalid: '" + outDecryptedFile + "'.", false, false);
                        return false;
                    }

                    //*************** Compare test file to symmetric-key-decrypted file

                    if (Utilities.GetUShortCRC16ForFile(outDecryptedFile, new byte[] { }) != Utilities.GetUShortCRC16ForFile(testDataPath, new byte[] { }))
                    {
                        // Round-trip correctness is judged only by equal CRC16 values of the two
                        // files from Utilities.GetUShortCRC16ForFile. The empty byte array is
                        // passed as that helper's second argument in every call.
                        LogFile.LogWarning(NameOfCallingFunction, ErrorHelper + "Unable to decrypt file with symmetric key '" + SymmetricKey + "', test file: '" + testDataPath + "', and symmetric-key-decrypted file '" + outDecryptedFile + "' do not match.", false, false);

                        // Both checksums are logged on a mismatch so the difference can be
                        // inspected after the fact.
                        LogFile.LogWarning(NameOfCallingFunction, string.Format("UShortCRC16 for Original File .......: {0}", Utilities.GetUShortCRC16ForFile(testDataPath, new byte[] { })));
                        LogFile.LogWarning(NameOfCallingFunction, string.Format("UShortCRC16 for Decrypted File ......: {0}", Utilities.GetUShortCRC16ForFile(outDecryptedFile, new byte[] { })));
                        return false;
                    }

                    // On success the same two checksums are logged at info level, giving a record
                    // of what the comparison saw.
                    LogFile.LogInfo(NameOfCallingFunction, string.Format("UShortCRC16 for Original Test File ..............: {0}", Utilities.GetUShortCRC16ForFile(testDataPath, new byte[] { })));
                    LogFile.LogInfo(NameOfCallingFunction, string.Format("UShortCRC16 for Decrypted Encrypted Test File ...: {0}", Utilities.GetUShortCRC16ForFile(outDecryptedFile, new byte[] { })));
                    LogFile.LogInfo(NameOfCallingFunction, "Symmetric Key Encryption Libraries Verified, Encryption will be enabled.", false, false);

                    TrueIfSuccess = true;

                    // Set only after encryption, decryption and the checksum comparison have all
                    // passed. From here on the public passphrase methods on this instance accept
                    // calls.
                    SymmetricEncryptionValidated = true;

                    return TrueIfSuccess;
                }
                catch (Exception ex)
                {
                    LogFile.LogError(NameOfCallingFunction, ex);
                    return false;
                }
                finally
                {
                    // Runs on every exit. The cleanup below it removes the temporary test files
                    // whether the test passed, failed or threw.
                    LogFile.LogInfo(NameOfCallingFunction, "Symmetric Key Encryption Library Verification took " + DateTime.Now.Subtract(StartTime).TotalMilliseconds.ToString() + " ms to complete.");
                    // The self-test's files in TEMP go with it.
                    foreach (string TestFile in new[] { testDataPath, outEncryptedFile, outDecryptedFile })
                    {
                        // Paths that were never assigned stay empty and are skipped, so a test
                        // that stopped early deletes only the files it actually created.
                        if (TestFile.Length > 0)
                        {
                            Utilities.DeleteFile(TestFile);
                        }
                    }
                }
            }

            //#############################

            private void ShowSymmetricLibraryRequiresInitialization(String Caller)
            {
                // Shared refusal message for the passphrase path. It is shown through
                // Messages.ShowAndLogMessage with an OK button and a stop icon, and the calling
                // method's name is put in front of the text.
                Messages.ShowAndLogMessage(Caller + ": Symmetric Key Library Failure: Symmetric Library not initialized; cannot continue.", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);

                return;
            }

            /// <summary>
            /// Reads the whole source into memory, encrypts it in one call, and writes the result
            /// over the destination. FileMode.Create truncates an existing file, so the temporary
            /// file from the caller is replaced entirely. Memory use grows with the size of the
            /// source file.
            /// </summary>
            private bool SymmetricPassword_EncryptFile(FileInfo SourceFileInfo, FileInfo DestFileInfo, String Password, out String FinalEncryptedFile)
            {

                String NameOfCallingFunction = MethodBase.GetCurrentMethod().Name;

                FinalEncryptedFile = "";

                try
                {

                    Byte[] InFileByteData = new Byte[] { }; //This data array will be used later to encrypt the file.

                    // The helper fills the array through ref. The empty array above is only a
                    // starting value and is replaced with the file's bytes.
                    Utilities.ReadAllFileBytesIntoByteArray(SourceFileInfo.FullName, ref InFileByteData);

                    // Whatever layout SimpleEncryptWithPassword produces is written out as-is. The
                    // file can only be read back through SimpleDecryptWithPassword in
                    // SymmetricPassword_DecryptFile.
                    byte[] encryptedData = SymmetricAESThenHMAC.SimpleEncryptWithPassword(InFileByteData, Password, null);

                    using (FileStream stream = new FileStream(DestFileInfo.FullName, FileMode.Create))
                    {
                        stream.Write(encryptedData, 0, encryptedData.Length);
                        stream.Close();
                    }

                    // Reports the temporary destination path. InitializeEncryptFile then copies it
                    // to the final name.
                    FinalEncryptedFile = DestFileInfo.FullName;

                    return true;
                }
                catch (Exception ex)
                {
                    LogFile.LogError(NameOfCallingFunction, ex);
                    return false;
                }

            }

            /// <summary>
            /// Mirror of SymmetricPassword_EncryptFile. It reads the whole encrypted file, decrypts
            /// it in one call, and writes the plaintext to the destination only when something came
            /// back.
            /// </summary>
            private bool SymmetricPassword_DecryptFile(FileInfo SourceFileInfo, FileInfo DestFileInfo, String Password, out String FinalDecryptedFile)
            {

                String NameOfCallingFunction = MethodBase.GetCurrentMethod().Name;

                bool TrueIfSuccess = false;

                FinalDecryptedFile = "";

                try
                {
                    Byte[] InFileByteData = new Byte[] { }; //This data array will be used later to decrypt the file.

                    Utilities.ReadAllFileBytesIntoByteArray(SourceFileInfo.FullName, ref InFileByteData);

                    // Uses the counterpart of the encrypt call above. The passphrase must be
                    // exactly the one used for encryption.
                    byte[] decryptedData = SymmetricAESThenHMAC.SimpleDecryptWithPassword(InFileByteData, Password, 0);

                    // A null or empty result is treated as failure, and nothing is written to the
                    // destination. The caller then skips the copy step and reports false.
                    if (decryptedData == null || decryptedData.Length==0)
                    {
                        return false;
                    }
                    else
                    {
                        using (FileStream stream = new FileStream(DestFileInfo.FullName, FileMode.Create))
                        {
                            stream.Write(decryptedData, 0, decryptedData.Length);
                            stream.Close();

                        }
                        TrueIfSuccess = true;
                        // The temporary path is returned here. The final name is assigned by
                        // InitializeDecryptFile after it copies this file.
                        FinalDecryptedFile = DestFileInfo.FullName;
                    }

                    return TrueIfSuccess;
                }
                catch (Exception ex)
                {
                    // Exceptions in this helper are logged with extra flags passed to
                    // LogFile.LogError, unlike most other methods in this class. The method then
                    // returns false so the caller abandons the operation.
                    LogFile.LogError(NameOfCallingFunction, ex, false, false, true);
                    return false;
                }

            }

            //############## AsymmetricKey_EncryptFile()

            public bool AsymmetricKey_EncryptFile(String FileToEncrypt,out String EncryptedFile, String PublicKeyFile = "")
            {
                String NameOfCallingFunction = MethodBase.GetCurrentMethod().Name;

                bool TrueIfSuccess = false;

                var StartTime = DateTime.Now;

                String ErrorHelper = "Unable to Encrypt File: " + FileToEncrypt;

                // ErrorHelper names the key source in every later message. An empty PublicKeyFile
                // means the container pair is used.
                if (PublicKeyFile.Length == 0)
                {
                    ErrorHelper += " using Private Key.\n";
                }
                else
                {
                    ErrorHelper += " using Public Key File: '" + PublicKeyFile + "'.\n";
                }

                EncryptedFile = "";

                //#########

                try
                {
                    // The RSA path is refused until
                    // CryptoTest_SingleSequence_AsymmetricKeyEncryption has passed on this
                    // instance.
                    if (AsymmetricEncryptionValidated == false)
                    {
                        ShowAsymmetricKeyRequiresInitialization(NameOfCallingFunction);
                        return false;
                    }

                    // With no key file, GetPrivateKey loads the container pair into rsa. Because
                    // rsa.Encrypt uses only the public parameters of whatever key is loaded, both
                    // branches write the same file layout. They differ in which key object is
                    // loaded and in the _privatekey or _publickey tag in the output name.
                    if (PublicKeyFile.Length == 0)
                    {
                        //Using Private Key to Encrypt

                        if (GetPrivateKey() == false)
                        {
                            LogFile.LogWarning(NameOfCallingFunction, ErrorHelper + "Unable to Load Private Key from Key Store.", false, false);
                            return false;
                        }
                        else
                        {
                            string outEncryptedFile;

                            // true selects RSA and false marks the private-key mode. That choice
                            // only sets the _privatekey tag and the .dlfa2, .dlfa1 or .abin
                            // extension.
                            if (!InitializeEncryptFile(out outEncryptedFile,true,false, FileToEncrypt))
                            {
                                LogFile.LogWarning(NameOfCallingFunction, ErrorHelper + "Unable to encrypt file with private key.", false, false);
                                return false;
                            }

                            if (Utilities.IsFileValid(outEncryptedFile) == false)
                            {
                                LogFile.LogWarning(NameOfCallingFunction, ErrorHelper + "Encrypted File is Invalid: '" + outEncryptedFile + "'.", false, false);
                                return false;
                            }

                            TrueIfSuccess = true;
                            EncryptedFile = outEncryptedFile;
                            LogFile.LogInfo(NameOfCallingFunction, "Asymmetric Encryption using Private Key successful.", false, false);

                        }
                    }
                    else
                    {
                        //Using PublicKey to ENCRYPT - Verify Public Key First

                        if (Utilities.IsFileValid(PublicKeyFile) == false)
                        {
                            // The key file must pass the same validity check as data files before
                            // its contents are parsed.
                            LogFile.LogWarning(NameOfCallingFunction, ErrorHelper + "PublicKey File is Invalid: '" + PublicKeyFile + "'.", false, false);
                            return false;
                        }

                        // ImportPublicKey replaces rsa with a key object that is not stored in the
                        // container. After this call, rsa lacks a private half until GetPrivateKey
                        // or CreateAsymmetricKeys runs again.
                        if (ImportPublicKey(PublicKeyFile) == false)
                        {
                            LogFile.LogWarning(NameOfCallingFunction, ErrorHelper + "PublicKey File is Invalid: '" + PublicKeyFile + "'.", false, false);
                            return false;
                        }

                        string outEncryptedFile;

                        // The second true chooses the _publickey tag. The encryption itself is the
                        // same routine as in the private-key branch.
                        if (!InitializeEncryptFile(out outEncryptedFile,true,true, FileToEncrypt))
                        {
                            LogFile.LogWarning(NameOfCallingFunction, ErrorHelper + "Failed to encrypt test file using Public Key, File to Encrypt: '" + FileToEncrypt + "', PublicKey File: '" + PublicKeyFile + "'.", false, false);
                            return false;
                        }

                        if (Utilities.IsFileValid(outEncryptedFile) == false)
                        {
                            LogFile.LogWarning(NameOfCallingFunction, ErrorHelper + "Encrypted File is Invalid: '" + outEncryptedFile + "'.", false, false);
                            return false;
                        }

                        TrueIfSuccess = true;
                        EncryptedFile = outEncryptedFile;
                        LogFile.LogInfo(NameOfCallingFunction, "Asymmetric Encryption using Public Key successful.", false, false);

                    }

                    // Reached only after one of the branches succeeded. Every failure path returns
                    // false earlier.
                    return TrueIfSuccess;
                }
                catch (Exception ex)
                {
                    LogFile.LogError(NameOfCallingFunction, ex);
                    return false;
                }
                finally
                {
                    {
                        LogFile.LogInfo(NameOfCallingFunction, "Asymmetric Encryption took " + DateTime.Now.Subtract(StartTime).TotalMilliseconds.ToString() + " ms to complete.", false, false);
                    }
                }
            }

            //############## AsymmetricKey_DecryptFileWithPrivateKey()

            public bool AsymmetricKey_DecryptFileWithPrivateKey(String FileToDecrypt, out String DecryptedFile)
            {
                String NameOfCallingFunction = MethodBase.GetCurrentMethod().Name;

                bool TrueIfSuccess = false;

                var StartTime = DateTime.Now;

                string ErrorHelper = "Unable to Decrypt file using Private Key: " + FileToDecrypt + "\n";

                DecryptedFile = "";

                //#########

                try
                {

                    // Same gate as the encrypt method. No key is loaded and no file is touched
                    // until the asymmetric self-test has passed.
                    if (AsymmetricEncryptionValidated == false)
                    {
                        ShowAsymmetricKeyRequiresInitialization(NameOfCallingFunction);
                        return false;
                    }

                    if (Utilities.IsFileValid(FileToDecrypt) == false)
                    {
                        LogFile.LogWarning(NameOfCallingFunction, ErrorHelper + "File To Decrypt is Invalid: '" + FileToDecrypt + "'.", false, false);
                        return false;
                    }

                    // Reloads the container pair even if an earlier public-key import left rsa
                    // without a private half. Unwrapping the AES key in
                    // AsymmetricKeyPair_DecryptFile needs the private half.
                    if (GetPrivateKey() == false)
                    {
                        LogFile.LogWarning(NameOfCallingFunction, ErrorHelper + "Unable to Load Private Key from Key Store.", false, false);
                        return false;
                    }

                    string outDecryptedFile;

                    // The path is non-empty, so no dialog is shown. The output name is derived
                    // from the .dlfa2, .dlfa1 or .abin extension.
                    if (!InitializeDecryptFile(out outDecryptedFile, true, FileToDecrypt))
                    {
                        LogFile.LogWarning(NameOfCallingFunction, ErrorHelper + "Unable to decrypt file with private key.", false, false);
                        return false;
                    }

                    if (Utilities.IsFileValid(outDecryptedFile) == false)
                    {
                        LogFile.LogWarning(NameOfCallingFunction, ErrorHelper + "Decrypted File is Invalid: '" + outDecryptedFile + "'.", false, false);
                        return false;
                    }

                    TrueIfSuccess = true;
                    // As with the other public methods, the out value is set only after the final
                    // validity check passes.
                    DecryptedFile = outDecryptedFile;
                    LogFile.LogInfo(NameOfCallingFunction, "Asymmetric Decryption successful.", false, false);

                    return TrueIfSuccess;
                }
                catch (Exception ex)
                {
                    LogFile.LogError(NameOfCallingFunction, ex);
                    return false;
                }
                finally
                {
                    {
                        LogFile.LogInfo(NameOfCallingFunction, "Asymmetric Decryption took " + DateTime.Now.Subtract(StartTime).TotalMilliseconds.ToString() + " ms to complete.", false, false);
                    }
                }
            }

            //############## ExportPublicKey()

            public bool AsymmetricKey_ExportPublicKeyFile(String PublicKeyFileToCreate, out String PublicKeyFileCreated)
            {
                String NameOfCallingFunction = MethodBase.GetCurrentMethod().Name;

                bool TrueIfSuccess = false;

                var StartTime = DateTime.Now;

                String ErrorHelper = "Unable to Export Public Key to File: " + PublicKeyFileToCreate + "\n";

                PublicKeyFileCreated = "";

                //#########

                try
                {

                    if (AsymmetricEncryptionValidated == false)
                    {
                        ShowAsymmetricKeyRequiresInitialization(NameOfCallingFunction);
                        return false;
                    }

                    // CreateAsymmetricKeys opens the fixed container and generates a pair only if
                    // none is stored. The exported public key therefore matches the pair that
                    // later decrypts files encrypted with it.
                    if (CreateAsymmetricKeys() == false)
                    {
                        LogFile.LogWarning(NameOfCallingFunction, ErrorHelper + "Failed to create Asymmetric Keys.", false, false);
                        return false;
                    }

                    // The target path is always non-empty coming from here, so ExportPublicKey
                    // does not ask the user for a file name.
                    if (ExportPublicKey(PublicKeyFileToCreate) == false)
                    {
                        LogFile.LogWarning(NameOfCallingFunction, ErrorHelper + "Failed to export public key to file: '" + PublicKeyFileToCreate + "'.", false, false);
                        return false;
                    }

                    // Confirms the key file was actually written before reporting its path back to
                    // the caller.
                    if (Utilities.IsFileValid(PublicKeyFileToCreate) == false)
                    {
                        LogFile.LogWarning(NameOfCallingFunction, ErrorHelper + "PublicKey File is Invalid: '" + PublicKeyFileToCreate + "'.", false, false);
                        return false;
                    }

                    TrueIfSuccess = true;
                    // The created path is the requested path, because ExportPublicKey writes
                    // exactly to the name it was given.
                    PublicKeyFileCreated = PublicKeyFileToCreate;
                    LogFile.LogInfo(NameOfCallingFunction, "Asymmetric Public Key File Creation successful.", false, false);

                    return TrueIfSuccess;
                }
                catch (Exception ex)
                {
                    LogFile.LogError(NameOfCallingFunction, ex);
                    return false;
                }
                finally
                {
                    {
                        LogFile.LogInfo(NameOfCallingFunction, "Asymmetric Public Key File Creation took " + DateTime.Now.Subtract(StartTime).TotalMilliseconds.ToString() + " ms to complete.", false, false);
                    }
                }
            }

            //############## CryptoTest()

            public bool CryptoTest_SingleSequence_AsymmetricKeyEncryption()
            {
                String NameOfCallingFunction = MethodBase.GetCurrentMethod().Name;

                bool TrueIfSuccess = false;

                var StartTime = DateTime.Now;

                // Prefix for every warning in this test. A failure leaves
                // AsymmetricEncryptionValidated false, which disables every public RSA method on
                // this instance.
                String ErrorHelper = "Unable to validate Asymmetric Key Encryption Library, Asymmetric Key Encryption will be disabled.\n";

                //#########

                string testDataPath = "";
                // All file paths live outside the try so the finally block can delete each one
                // that was created. Unassigned paths stay empty and are skipped.
                string testPubKeyPath = "";
                string outEncryptedFile = "";
                string outDecryptedFile = "";
                string outEncryptedFile2 = "";
                string outDecryptedFile2 = "";
                string outDecryptedFile3 = "";

                try
                {
                    //*************** Create Temp Test Data File

                    bool bCreateFile = Utilities.CreateTemporaryFileInTEMP(".txt", out testDataPath);

                    if (!bCreateFile)
                    {
                        LogFile.LogWarning(NameOfCallingFunction, ErrorHelper + "Failed to create test temporary data file '" + testDataPath + "'.", false, false);
                        return false;
                    }

                    // The public key is exported into a second temporary .txt file. Later it is
                    // imported back to test encryption with only the public half.
                    bool bCreatePubKeyFile = Utilities.CreateTemporaryFileInTEMP(".txt", out testPubKeyPath);

                    if (!bCreatePubKeyFile)
                    {
                        LogFile.LogWarning(NameOfCallingFunction, ErrorHelper + "Failed to create test temporary public key file '" + testPubKeyPath + "'.", false, false);
                        return false;
                    }

                    // Contains the current time, so the final checksum comparison works on fresh
                    // content for every run.
                    var testPopulateStrings = new List<string> { "Test Data File to Encrypt/Decrypt with Public & Private Keys", "Created " + DateTime.Now };

                    bool bPopFile = Utilities.WriteListStringToFile(testPopulateStrings, testDataPath);

                    if (!bPopFile)
                    {
                        LogFile.LogWarning(NameOfCallingFunction, ErrorHelper + "Failed to populate test temporary data file '" + testDataPath + "'.", false, false);
                        return false;
                    }

                    // The test data must be valid before the key pair is touched, so a file-system
                    // problem is not reported as a key failure.
                    if (!Utilities.IsFileValid(testDataPath))
                    {
                        LogFile.LogWarning(NameOfCallingFunction, ErrorHelper + "Final Test Data File is Invalid: '" + testDataPath + "'.", false, false);
                        return false;
                    }

                    //********************* Create PublicKey and PrivateKey

                    if (CreateAsymmetricKeys() == false)
                    {
                        // Opens or creates the persisted container pair and leaves it in rsa for
                        // the first encryption.
                        LogFile.LogWarning(NameOfCallingFunction, ErrorHelper + "Failed to create Asymmetric Keys.", false, false);
                        return false;
                    }

                    //********************* Export PublicKey to File

                    if (ExportPublicKey(testPubKeyPath) == false)
                    {
                        // Writes only the public parameters of the pair just loaded into the
                        // temporary key file.
                        LogFile.LogWarning(NameOfCallingFunction, ErrorHelper + "Failed to export public key to file: '" + testPubKeyPath + "'.", false, false);
                        return false;
                    }

                    // An export that returned true but left an invalid file still stops the test
                    // here.
                    if (Utilities.IsFileValid(testPubKeyPath) == false)
                    {
                        LogFile.LogWarning(NameOfCallingFunction, ErrorHelper + "PublicKey File is Invalid: '" + testPubKeyPath + "'.", false, false);
                        return false;
                    }

                    //All input params shoud now be exposed and valid.

                    //***************** Encrypt Test Data File with PrivateKey

                    if (!InitializeEncryptFile(out outEncryptedFile,true,false, testDataPath))
                    {
                        // First round trip with the full pair loaded. It goes through
                        // InitializeEncryptFile directly because the public methods are still
                        // locked by the flag.
                        LogFile.LogWarning(NameOfCallingFunction, ErrorHelper + "Failed to encrypt test file: '" + testDataPath + "'.", false, false);
                        return false;
                    }

                    if (Utilities.IsFileValid(outEncryptedFile) == false)
                    {
                        // The encrypted file has a _privatekey .abin name derived from the .txt
                        // test file.
                        LogFile.LogWarning(NameOfCallingFunction, ErrorHelper + "Encrypted File is Invalid: '" + outEncryptedFile + "'.", false, false);
                        return false;
                    }

                    //***************** Decrypt Encrypted File with PrivateKey

                    if (!InitializeDecryptFile(out outDecryptedFile,true, outEncryptedFile))
                    {
                        // Decrypting the .abin file derives a .txt name that is the test data
                        // file's own path. The result overwrites the original with what should be
                        // identical bytes.
                        LogFile.LogWarning(NameOfCallingFunction, ErrorHelper + "Failed to decrypt encrypted test file, test file: '" + testDataPath + "', encrypted file: '" + outEncryptedFile + "', decrypted file: '" + outDecryptedFile + "'.", false, false);
                        return false;
                    }

                    // This first round trip only has to produce a valid file. Its contents are not
                    // compared with the original.
                    if (Utilities.IsFileValid(outDecryptedFile) == false)
                    {
                        LogFile.LogWarning(NameOfCallingFunction, ErrorHelper + "Decrypted File is Invalid: '" + outDecryptedFile + "'.", false, false);
                        return false;
                    }

                    //***************** Encrypt again using only the public key

                    if (ImportPublicKey(testPubKeyPath) == false)
                    {
                        // After a successful import, rsa holds only what the exported XML
                        // contained. That is the public half, because ExportPublicKey wrote it
                        // with ToXmlString(false).
                        LogFile.LogWarning(NameOfCallingFunction, ErrorHelper + "Public Key File is Invalid: '" + testPubKeyPath + "'.", false, false);
                        return false;
                    }

                    // Encrypts the same test data with the imported key, producing a _publickey
                    // .abin file.
                    if (!InitializeEncryptFile(out outEncryptedFile2, true, true, testDataPath))
                    {
                        LogFile.LogWarning(NameOfCallingFunction, ErrorHelper + "Failed to encrypt test file again: '" + testDataPath + "'.", false, false);
                        return false;
                    }

                    if (Utilities.IsFileValid(outEncryptedFile2) == false)
                    {
                        // The second encrypted file must exist before the negative decryption
                        // test, so that test fails for the right reason.
                        LogFile.LogWarning(NameOfCallingFunction, ErrorHelper + "Second Encrypted File is Invalid: '" + outEncryptedFile2 + "'.", false, false);
                        return false;
                    }

                    //***************** Attempt to Decrypt Encrypted File AGAIN using only the public key => THIS SHOULD FAIL

                    if (InitializeDecryptFile(out outDecryptedFile2, true, outEncryptedFile2))
                    {
                        // Reaching this line means decryption worked with a key that should lack
                        // its private half. The expected path is that rsa.Decrypt throws inside
                        // AsymmetricKeyPair_DecryptFile, which logs the error and returns false.
                        LogFile.LogWarning(NameOfCallingFunction, ErrorHelper + "NO ERROR Decrypting second encrypted file, USING ONLY PUBLIC KEY - THIS SHOULD HAVE FAILED ...... , test file: '" + testDataPath + "', encrypted second file: '" + outEncryptedFile2 + "', decrypted second file: '" + outDecryptedFile2 + "'.", false, false);
                        return false;
                    }

                    // Restores the container pair into rsa, undoing the effect of the public-only
                    // import, before the real decryption of the second file.
                    if (GetPrivateKey() == false)
                    {
                        LogFile.LogWarning(NameOfCallingFunction, ErrorHelper + "Unable to Load Private Key from Key Store.", false, false);
                        return false;
                    }

                    // A file encrypted with only the exported public key must decrypt with the
                    // stored pair. This shows that the exported key and the container pair belong
                    // together.
                    if (!InitializeDecryptFile(out outDecryptedFile3, true, outEncryptedFile2))
                    {
                        LogFile.LogWarning(NameOfCallingFunction, ErrorHelper + "Unable to decrypt file with private key, test file: '" + testDataPath + "', encrypted second file: '" + outEncryptedFile2 + "', decrypted third file: '" + outDecryptedFile3 + "'.", false, false);
                        return false;
                    }

                    if (Utilities.IsFileValid(outDecryptedFile3) == false)
                    {
                        // The message names the encrypted input rather than the decrypted output
                        // path.
                        LogFile.LogWarning(NameOfCallingFunction, ErrorHelper + "Third Decrypted File is Invalid: '" + outEncryptedFile2 + "'.", false, false);
                        return false;
                    }

                    //*************** Compare test file to private-key-decrypted file

                    if (Utilities.GetUShortCRC16ForFile(outDecryptedFile3, new byte[] { }) != Utilities.GetUShortCRC16ForFile(testDataPath, new byte[] { }))
                    {
                        // The final check compares CRC16 checksums of the original test data and
                        // the third decrypted file. Equal values count as a successful round trip.
                        LogFile.LogWarning(NameOfCallingFunction, ErrorHelper + "Unable to decrypt file with private key, test file: '" + testDataPath + "', and private-key-decrypted file '" + outDecryptedFile3 + "' do not match.", false, false);

                        LogFile.LogWarning(NameOfCallingFunction, string.Format("UShortCRC16 for Original File .......: {0}", Utilities.GetUShortCRC16ForFile(testDataPath, new byte[] { })));
                        LogFile.LogWarning(NameOfCallingFunction, string.Format("UShortCRC16 for Decrypted File ......: {0}", Utilities.GetUShortCRC16ForFile(outDecryptedFile3, new byte[] { })));
                        return false;
                    }

                    LogFile.LogInfo(NameOfCallingFunction, string.Format("UShortCRC16 for Original Test File ..............: {0}", Utilities.GetUShortCRC16ForFile(testDataPath, new byte[] { })));
                    LogFile.LogInfo(NameOfCallingFunction, string.Format("UShortCRC16 for Decrypted Encrypted Test File ...: {0}", Utilities.GetUShortCRC16ForFile(outDecryptedFile3, new byte[] { })));
                    LogFile.LogInfo(NameOfCallingFunction, "Asymmetric Key Encryption Libraries Verified, Encryption will be enabled.", false, false);

                    TrueIfSuccess = true;

                    // Set only after the positive round trips, the expected failure, and the
                    // checksum match have all come out as required.
                    AsymmetricEncryptionValidated = true;

                    return TrueIfSuccess;
                }
                catch (Exception ex)
                {
                    LogFile.LogError(NameOfCallingFunction, ex);
                    return false;
                }
                finally
                {
                    {
                        LogFile.LogInfo(NameOfCallingFunction, "Asymmetric Encryption Library Verification took " + DateTime.Now.Subtract(StartTime).TotalMilliseconds.ToString() + " ms to complete.", false, false);
                    }
                    // The self-test's files in TEMP go with it.
                    foreach (string TestFile in new[] { testDataPath, testPubKeyPath, outEncryptedFile, outDecryptedFile, outEncryptedFile2, outDecryptedFile2, outDecryptedFile3 })
                    {
                        // Deletes each temporary file that was created. For example, a test that
                        // stopped after the first encryption removes only the data file, the key
                        // file and the first encrypted file.
                        if (TestFile.Length > 0)
                        {
                            Utilities.DeleteFile(TestFile);
                        }
                    }
                }
            }

            //#############################

            private void ShowAsymmetricKeyRequiresInitialization(String Caller)
            {
                // Shared refusal for RSA operations, shown with an OK button and a stop icon. It
                // is used both when the self-test has not passed and when rsa is still null.
                Messages.ShowAndLogMessage(Caller + ": Asymmetric Key Library Failure: Asymmetric Key not set; cannot continue.", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);

                return;
            }

            private bool GetPrivateKey()
            {
                string NameOfCallingFunction = MethodBase.GetCurrentMethod().Name;

                try
                {
                    // Points the shared CspParameters at the fixed container before constructing
                    // the key object, so the container, not a throwaway key, is opened.
                    cspp.KeyContainerName = _keyName;

                    // Constructing RSACryptoServiceProvider with a named container loads the key
                    // stored there, or generates and stores a new one when the container is empty.
                    // So this method can create a pair as well as load one.
                    rsa = new RSACryptoServiceProvider(cspp);

                    // PersistKeyInCsp true keeps the key in the container after this object is
                    // released. Later GetPrivateKey calls then find the same pair.
                    rsa.PersistKeyInCsp = true;

                    String Message;

                    // The PublicOnly check only chooses the wording of the log message. The method
                    // returns true either way.
                    if (rsa.PublicOnly == true)
                    {
                        Message = "Key: " + cspp.KeyContainerName + " - Public Only";
                    }
                    else
                    {
                        Message = "Key: " + cspp.KeyContainerName + " - Full Key Pair";
                    }

                    LogFile.LogInfo(NameOfCallingFunction, Message, false, false);

                    return true;
                }
                catch (Exception ex)
                {
                    LogFile.LogError(NameOfCallingFunction, ex);
                    return false;
                }
            }

            private bool ImportPublicKey(string PublicKeyFileToImport)
            {
                string NameOfCallingFunction = MethodBase.GetCurrentMethod().Name;

                var TrueIfSuccess = false;

                String Message = "";

                try
                {
                    #region Import Key

                    // Reads the whole key file as text. The reader is closed right after
                    // ReadToEnd, before the XML is parsed.
                    StreamReader sr = new StreamReader(PublicKeyFileToImport);

                    // The container name is set here only so it can appear in the log message. The
                    // key object below is created without cspp.
                    cspp.KeyContainerName = _keyName;

                    // The imported key is held apart from the container, so the stored pair keeps
                    // its private half.
                    rsa = new RSACryptoServiceProvider();

                    String keytxt = sr.ReadToEnd();

                    sr.Close();

                    // FromXmlString accepts the XML written by ExportPublicKey. If the XML has no
                    // private parameters, PublicOnly becomes true. Malformed XML throws and is
                    // reported by the catch below as false.
                    rsa.FromXmlString(keytxt);

                    // PersistKeyInCsp false keeps this imported key from being stored anywhere
                    // once the object is released.
                    rsa.PersistKeyInCsp = false;

                    // The log shows Full Key Pair if the imported XML also carried private
                    // parameters. Such a key would then be able to decrypt as well.
                    if (rsa.PublicOnly == true)
                    {
                        Message = "Key: " + cspp.KeyContainerName + " - Public Only";
                    }
                    else
                    {
                        Message = "Key: " + cspp.KeyContainerName + " - Full Key Pair";
                    }

                    #endregion

                    TrueIfSuccess = true;

                    LogFile.LogInfo(NameOfCallingFunction, Message, false, false);

                    return TrueIfSuccess;
                }
                catch (Exception ex)
                {
                    LogFile.LogError(NameOfCallingFunction, ex);
                    return false;
                }
            }

            /// <summary>
            /// The body is the same as GetPrivateKey: it opens the fixed container and generates a
            /// pair only when none is stored. Repeated calls therefore keep returning the same pair
            /// rather than replacing it.
            /// </summary>
            private bool CreateAsymmetricKeys()
            {
                String NameOfCallingFunction = MethodBase.GetCurrentMethod().Name;

                try
                {

                    cspp.KeyContainerName = _keyName;

                    // Like GetPrivateKey, this replaces any key object previously held in rsa,
                    // including one imported from a file.
                    rsa = new RSACryptoServiceProvider(cspp);

                    rsa.PersistKeyInCsp = true;

                    String Message;

                    if (rsa.PublicOnly == true)
                    {
                        Message = "Key: " + cspp.KeyContainerName + " - Public Only";
                    }
                    else
                    {
                        Message = "Key: " + cspp.KeyContainerName + " - Full Key Pair";
                    }

                    LogFile.LogInfo(NameOfCallingFunction, Message, false, false);

                    return true;
                }
                catch (Exception ex)
                {
                    LogFile.LogError(NameOfCallingFunction, ex);
                    return false;
                }
            }

            private bool ExportPublicKey(string ExportToFile = "")
            {
                String NameOfCallingFunction = MethodBase.GetCurrentMethod().Name;

                bool TrueIfSuccess = false;

                try
                {
                    // Exporting needs some key in rsa. A null field means neither
                    // CreateAsymmetricKeys, GetPrivateKey nor ImportPublicKey has run on this
                    // instance.
                    if (rsa == null)
                    {
                        ShowAsymmetricKeyRequiresInitialization(NameOfCallingFunction);
                        return TrueIfSuccess;
                    }

                    string FileName = "";

                    // A caller-supplied path is used as given. Otherwise
                    // Utilities.GetNewPublicKeyFileName_OnlyIfItDoesntExist supplies a name.
                    if (ExportToFile.Length > 0)
                    {
                        FileName = ExportToFile;
                    }
                    else
                    {
                        FileName = Utilities.GetNewPublicKeyFileName_OnlyIfItDoesntExist();
                    }

                    // An empty name from either source cancels the export and returns false
                    // without touching the disk.
                    if (FileName.Length == 0)
                    {
                        LogFile.LogWarning(NameOfCallingFunction, "No File Selected, cancelling export..", false, false);
                        return TrueIfSuccess;
                    }

                    // The false argument makes StreamWriter overwrite an existing file rather than
                    // append to it.
                    StreamWriter sw = new StreamWriter(FileName, false);

                    // ToXmlString(false) writes only the public parameters, modulus and exponent.
                    // The private half never leaves the container through this method.
                    sw.Write(rsa.ToXmlString(false));

                    sw.Close();

                    // The created file is logged at warning level. The method returns true
                    // immediately afterwards.
                    LogFile.LogWarning(NameOfCallingFunction, "PublicKeyFile created: " + FileName + ".", false, false);

                    TrueIfSuccess = true;

                    return TrueIfSuccess;
                }
                catch (Exception ex)
                {
                    LogFile.LogError(NameOfCallingFunction, ex);
                    return false;
                }
            }

            //#####################################

            private bool InitializeEncryptFile(out string EncryptedFileCreated, bool AsymmetricTrue_SymmetricFalse, bool AsymmetricUsingPublicKey = false, String EncryptThisFile = "", String SymmetricEncryptionKey = "")
            {

                // Encrypts one file in five steps: check that a key is available, pick the source,
                // derive the output name, encrypt into a temporary .bin, and copy that to the
                // output name. The finally block deletes the temporary file whether or not the
                // copy happened, so on success the caller gets the final path and on failure an
                // empty string.
                String NameOfCallingFunction = MethodBase.GetCurrentMethod().Name;

                bool TrueIfSuccess = false;

                EncryptedFileCreated = "";

                // Declared before the try so the finally block can delete the temporary file even
                // when encryption or copying throws.
                string TempEncryptedDataFile = "";

                try
                {
                    // The RSA path needs a loaded key object. The passphrase path needs a
                    // non-empty key. Each missing requirement shows its own refusal message and
                    // returns false.
                    if (AsymmetricTrue_SymmetricFalse == true)
                    {
                        if (rsa == null)
                        {
                            ShowAsymmetricKeyRequiresInitialization(NameOfCallingFunction);
                            return TrueIfSuccess;
                        }
                    }
                    else
                    {
                        if (!AsymmetricTrue_SymmetricFalse)
                        {
                            if (SymmetricEncryptionKey.Length == 0)
                            {
                                ShowSymmetricLibraryRequiresInitialization(NameOfCallingFunction);
                                return TrueIfSuccess;
                            }
                        }
                    }

                    string FileSelected = "";

                    // A supplied path is used directly. Otherwise the user is asked to choose a
                    // file, and an empty choice cancels the operation.
                    if (EncryptThisFile.Length > 0)
                    {
                        FileSelected = EncryptThisFile;
                    }
                    else
                    {
                        FileSelected = Utilities.PromptForExistingFI3File("Encrypt");
                    }

                    if (FileSelected.Length == 0)
                    {
                        LogFile.LogWarning(NameOfCallingFunction, "No File Selected, cancelling Encryption..", false, false);
                        return TrueIfSuccess;
                    }

                    // The FileInfo is taken before the existence check, so a path the user
                    // mistyped still gets a derived output name and only then fails the check.
                    FileInfo fiSrc = Utilities.GetFileInfoForPath(FileSelected);

                    //Auto-name
                    String fname_out;

                    // The mode is public key, private key or passphrase, chosen from the two
                    // flags. The decrypt-mode argument is ignored on this path. The boolean result
                    // is discarded, and with the default auto-overwrite an existing output file
                    // gets replaced.
                    GetOutputFilenameForSourceAndOperation_FalseIfFileExists(FileSelected, true, (AsymmetricTrue_SymmetricFalse ? (AsymmetricUsingPublicKey ? CryptoEncryptModes.PUBLIC_KEY : CryptoEncryptModes.PRIVATE_KEY) : CryptoEncryptModes.PASSPHRASE), CryptoDecryptModes.PASSPHRASE, out fname_out);

                    // A source that disappeared between selection and this point stops the
                    // operation with a message box, before any temporary file exists.
                    if (fiSrc.Exists == false)
                    {
                        Messages.ShowAndLogMessage("Warning: Unable to locate selected DLF file to Encrypt:\n\n:\n" + fiSrc.FullName + "\n\nUnable to Continue.", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                        return TrueIfSuccess;
                    }
                    //******************* Use Temp File for Encrypt process

                    bool bCreateFile = Utilities.CreateTemporaryFileInTEMP(".bin", out TempEncryptedDataFile);

                    // Without a temporary file there is nowhere to write the result, so the
                    // operation stops here and the finally block has nothing to delete.
                    if (!bCreateFile)
                    {
                        LogFile.LogWarning(NameOfCallingFunction, "Failed to create temporary data file '" + TempEncryptedDataFile + "', cannot continue, Encryption Cancelled.", false, false);
                        return TrueIfSuccess;
                    }


                    bool EncryptOperationOccurred = false;

                    #region Encrypt and Save File

                    // fname_out is the derived destination, for example run_passphrase.dlfs2
                    // beside run.dlf2. The encryption routines only ever write to the temporary
                    // file.
                    FileInfo fiCryptoFileDest = Utilities.GetFileInfoForPath(fname_out);

                    FileInfo fiTempEncryptedFile = Utilities.GetFileInfoForPath(TempEncryptedDataFile);

                    // The RSA routine and the passphrase routine each report the temporary path
                    // through their out value. That path is what gets copied below.
                    if (AsymmetricTrue_SymmetricFalse)
                    {
                        EncryptOperationOccurred = true;

                        String FinalEncryptedFile;

                        //File transformation occurs here:

                        TrueIfSuccess = AsymmetricKeyPair_EncryptFile(fiSrc, fiTempEncryptedFile, out FinalEncryptedFile);

                        EncryptedFileCreated = FinalEncryptedFile;
                    }
                    else
                    {
                        if (!AsymmetricTrue_SymmetricFalse)
                        {
                            EncryptOperationOccurred = true;

                            String FinalEncryptedFile;

                            //File transformation occurs here:

                            TrueIfSuccess = SymmetricPassword_EncryptFile(fiSrc, fiTempEncryptedFile, SymmetricEncryptionKey, out FinalEncryptedFile);

                            EncryptedFileCreated = FinalEncryptedFile;

                        }
                    }
                    // The copy runs only when a routine actually ran and succeeded. Otherwise the
                    // out value is cleared so no temporary path reaches the caller.
                    if (EncryptOperationOccurred == true && TrueIfSuccess == true)
                    {
                        //*************** Copy Encrypted Temporary File to Final Encrypted Destination File

                        bool TrueIfCopyToFinalDestinationFileSuccessful = false;

                        while (true)
                        {
                            // Copies with overwrite enabled. An empty result string is treated as
                            // a failed copy, typically because the target is in use.
                            String CopyFileWithResult = Utilities.CopyFile(EncryptedFileCreated, fiCryptoFileDest.FullName, true);

                            if (CopyFileWithResult.Length == 0)
                            {
                                // The user may retry as often as they like. Answering No clears
                                // the result, logs the cancellation and returns false. The
                                // temporary file is still deleted by the finally block.
                                if (Messages.ShowTargetFileInUseAndCannotReplaceRetry_YesNo(fiCryptoFileDest.FullName) == MessageBoxResult.Yes)
                                {
                                    continue;
                                }
                                else
                                {
                                    EncryptedFileCreated = "";
                                    LogFile.LogWarning(NameOfCallingFunction, "Cannot replace existing Encrypted file, cancelling..", false, false);
                                    TrueIfSuccess = false;
                                    return TrueIfSuccess;
                                }
                            }
                            TrueIfCopyToFinalDestinationFileSuccessful = true;
                            break;
                        }

                        if (TrueIfCopyToFinalDestinationFileSuccessful == true)
                        {
                            // From here the caller sees the final destination. The temporary path
                            // it replaces is deleted in the finally block.
                            EncryptedFileCreated = fiCryptoFileDest.FullName;
                        }
                        else
                        {
                            EncryptedFileCreated = "";
                        }
                    }
                    else
                    {
                        EncryptedFileCreated = "";
                    }
                    #endregion

                    return TrueIfSuccess;
                }
                catch (Exception ex)
                {
                    // Any exception clears the output path and reports false. Cleanup of the
                    // temporary file still happens in the finally block.
                    LogFile.LogError(NameOfCallingFunction, ex);
                    TrueIfSuccess = false;
                    EncryptedFileCreated = "";
                    return TrueIfSuccess;
                }
                finally
                {
                    // The working copy in TEMP goes once the result is copied or has failed.
                    if (TempEncryptedDataFile.Length > 0)
                    {
                        Utilities.DeleteFile(TempEncryptedDataFile);
                    }
                }
            }

            /// <summary>
            /// Hybrid encryption: a fresh AES key and IV are generated for each file, the AES key
            /// is wrapped with rsa, and the file is written as two 4-byte lengths, the wrapped key,
            /// the IV, then the AES ciphertext. AsymmetricKeyPair_DecryptFile reads back exactly
            /// this layout.
            /// </summary>
            private bool AsymmetricKeyPair_EncryptFile(FileInfo SourceFileInfo, FileInfo DestFileInfo, out String FinalEncryptedFile)
            {

                String NameOfCallingFunction = MethodBase.GetCurrentMethod().Name;

                FinalEncryptedFile = "";

                try
                {

                    // Aes.Create generates a random key and IV. With the defaults that is a
                    // 256-bit key, a 16-byte IV, CBC mode and PKCS7 padding, and the encryptor is
                    // bound to that key and IV.
                    Aes aes = Aes.Create();
                    ICryptoTransform transform = aes.CreateEncryptor();
                    // The false argument selects PKCS#1 v1.5 padding. The wrapped key is as long
                    // as the RSA modulus, for example 128 bytes for a 1024-bit key or 256 bytes
                    // for a 2048-bit key. Only the public half of rsa is needed here.
                    byte[] keyEncrypted = rsa.Encrypt(aes.Key, false);

                    byte[] LenK = new byte[4];
                    byte[] LenIV = new byte[4];

                    int lKey = keyEncrypted.Length;
                    // BitConverter writes in the machine's byte order, little-endian on usual
                    // Windows hardware. A 256-byte wrapped key is therefore recorded as 00 01 00
                    // 00, and a 16-byte IV as 10 00 00 00.
                    LenK = BitConverter.GetBytes(lKey);
                    int lIV = aes.IV.Length;
                    LenIV = BitConverter.GetBytes(lIV);

                    //Write the following to the FS:
                    //
                    //length of encrypted symmetric key = 4 bytes
                    //length of IV = 4 bytes
                    //encrypted symmetric key
                    //IV
                    //encrypted data

                    using (FileStream outFs = new FileStream(DestFileInfo.FullName, FileMode.Create))
                    {
                        //Write the 4 bytes of the encrypted key length first.
                        outFs.Write(LenK, 0, 4);

                        //Followed by the the length of the IV.
                        outFs.Write(LenIV, 0, 4);

                        //Now write the "encrypted, symmetric key".
                        outFs.Write(keyEncrypted, 0, lKey);
                        //Now write the IV.
                        outFs.Write(aes.IV, 0, lIV);


                        //Now write the encrypted data.

                        //Buffer and bytes to be read at a time
                        using (CryptoStream outStreamEncrypted = new CryptoStream(outFs, transform, CryptoStreamMode.Write))
                        {
                            int count = 0;
                            int offset = 0;

                            // BlockSize is in bits, so the default 128 gives 16-byte reads. The
                            // CryptoStream buffers across reads anyway, so this size only sets how
                            // much is read at a time.
                            int blockSizeBytes = aes.BlockSize / 8;

                            byte[] data = new byte[blockSizeBytes];
                            int bytesRead = 0;

                            using (FileStream inFs = new FileStream(SourceFileInfo.FullName, FileMode.Open, FileAccess.Read))
                            {
                                do
                                {
                                    // Reads up to 16 bytes per pass. The last pass reads 0 bytes,
                                    // writes nothing and ends the loop, so the whole input is
                                    // consumed regardless of its length.
                                    count = inFs.Read(data, 0, blockSizeBytes);
                                    offset += count;
                                    outStreamEncrypted.Write(data, 0, count);
                                    bytesRead += blockSizeBytes;
                                }
                                while (count > 0);
                                inFs.Close();
                            }
                            // FlushFinalBlock adds PKCS7 padding and writes the last block. A
                            // 100-byte file becomes 112 bytes of ciphertext, and a 96-byte file
                            // also becomes 112 because a full padding block is added. With a
                            // 2048-bit key the 100-byte case gives a file of 8+256+16+112 = 392
                            // bytes.
                            outStreamEncrypted.FlushFinalBlock();
                            outStreamEncrypted.Close();
                        }
                        outFs.Close();
                    }

                    // The temporary destination path goes back to InitializeEncryptFile, which
                    // copies it to the final name.
                    FinalEncryptedFile = DestFileInfo.FullName;

                    return true;
                }
                catch (Exception ex)
                {
                    LogFile.LogError(NameOfCallingFunction, ex);
                    return false;
                }
            }

            private bool InitializeDecryptFile(out string DecryptedFileCreated, bool AsymmetricTrue_SymmetricFalse, String DecryptThisFile = "", String SymmetricEncryptionKey = "")
            {

                // Decrypts one file in the same five steps as InitializeEncryptFile, but derives
                // the output name from the encrypted file's extension. The result passes through a
                // temporary .bin file that the finally block always deletes, so the caller gets
                // either the final path or an empty string.
                String NameOfCallingFunction = MethodBase.GetCurrentMethod().Name;

                bool TrueIfSuccess = false;

                DecryptedFileCreated = "";

                // Declared before the try so the finally block can remove the temporary file
                // whatever happens inside.
                string TempDecryptedDataFile = "";

                try
                {

                    // Only the presence of a key object is checked here. Whether rsa actually
                    // holds a private half becomes clear only when rsa.Decrypt runs.
                    if (AsymmetricTrue_SymmetricFalse == true)
                    {
                        if (rsa == null)
                        {
                            ShowAsymmetricKeyRequiresInitialization(NameOfCallingFunction);
                            return TrueIfSuccess;
                        }
                    }
                    else
                    {
                        if (!AsymmetricTrue_SymmetricFalse)
                        {
                            if (SymmetricEncryptionKey.Length == 0)
                            {
                                ShowSymmetricLibraryRequiresInitialization(NameOfCallingFunction);
                                return TrueIfSuccess;
                            }
                        }
                    }

                    String FileSelected = "";

                    // A supplied path skips the dialog. Otherwise the prompt is labelled
                    // Asymmetric or Symmetric to match the chosen path.
                    if (DecryptThisFile.Length > 0)
                    {
                        FileSelected = DecryptThisFile;
                    }
                    else
                    {
                        if (AsymmetricTrue_SymmetricFalse)
                        {
                            FileSelected = Utilities.PromptForExistingFI3File("Asymmetric");

                        }
                        else
                        {
                            FileSelected = Utilities.PromptForExistingFI3File("Symmetric");
                        }
                    }

                    if (FileSelected.Length == 0)
                    {
                        LogFile.LogWarning(NameOfCallingFunction, "No File Selected, cancelling Decryption..", false, false);
                        return TrueIfSuccess;
                    }

                    FileInfo fiSrc = Utilities.GetFileInfoForPath(FileSelected);

                    #region Decrypt and Save File

                    //Auto-name
                    String fname_out;

                    // The encrypt-mode argument is ignored when decrypting. The decrypt mode comes
                    // from the asymmetric flag, and the boolean result is discarded the same way
                    // as on the encrypt side.
                    GetOutputFilenameForSourceAndOperation_FalseIfFileExists(FileSelected, false, CryptoEncryptModes.PASSPHRASE, ((AsymmetricTrue_SymmetricFalse == true) ? CryptoDecryptModes.PRIVATE_KEY : CryptoDecryptModes.PASSPHRASE),out fname_out);

                    // The source is checked only after the name has been derived. A vanished file
                    // is reported in a message box before any temporary file is created.
                    if (fiSrc.Exists == false)
                    {
                        Messages.ShowAndLogMessage("Warning: Unable to locate selected Encrypted file to Decrypt:\n\n:\n" + fiSrc.FullName + "\n\nUnable to Continue.", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                        return TrueIfSuccess;
                    }

                    //****************** Use Temporary File for Decrypt process

                    bool bCreateFile = Utilities.CreateTemporaryFileInTEMP(".bin", out TempDecryptedDataFile);


                    // Without a temporary file nothing can be decrypted, so the operation ends
                    // here with false.
                    if (!bCreateFile)
                    {
                        LogFile.LogWarning(NameOfCallingFunction, "Failed to create temporary data file '" + TempDecryptedDataFile + "', cannot continue, Decryption Cancelled.", false, false);
                        return TrueIfSuccess;
                    }

                    bool DecryptOperationOccurred = false;

                    FileInfo fiCryptoFileDest = Utilities.GetFileInfoForPath(fname_out);

                    FileInfo fiTempDecryptedFile = Utilities.GetFileInfoForPath(TempDecryptedDataFile);

                    // Both routines write to the temporary file and report its path. Failure
                    // inside either one leaves TrueIfSuccess false and skips the copy.
                    if (AsymmetricTrue_SymmetricFalse)
                    {
                        DecryptOperationOccurred = true;

                        String FinalDecryptedFile;

                        //File transformation occurs here:

                        TrueIfSuccess = AsymmetricKeyPair_DecryptFile(fiSrc, fiTempDecryptedFile, out FinalDecryptedFile);

                        DecryptedFileCreated = FinalDecryptedFile;
                    }
                    else
                    {
                        if (!AsymmetricTrue_SymmetricFalse)
                        {
                            DecryptOperationOccurred = true;

                            String FinalDecryptedFile;

                            //File transformation occurs here:

                            TrueIfSuccess = SymmetricPassword_DecryptFile(fiSrc, fiTempDecryptedFile, SymmetricEncryptionKey, out FinalDecryptedFile);

                            DecryptedFileCreated = FinalDecryptedFile;
                        }
                    }
                    // Copy stage identical to the encrypt side. It retries while the user answers
                    // Yes and gives up with an empty result on No.
                    if (DecryptOperationOccurred == true && TrueIfSuccess == true)
                    {
                        //*************** Copy Decrypted Temporary File to Final Decrypted Destination File

                        bool TrueIfCopyToFinalDestinationFileSuccessful = false;

                        while (true)
                        {
                            // Overwrites the derived destination. For a test file this can be the
                            // original plaintext path, as the asymmetric self-test does.
                            String CopyFileWithResult = Utilities.CopyFile(DecryptedFileCreated, fiCryptoFileDest.FullName, true);

                            if (CopyFileWithResult.Length == 0)
                            {
                                if (Messages.ShowTargetFileInUseAndCannotReplaceRetry_YesNo(fiCryptoFileDest.FullName) == MessageBoxResult.Yes)
                                {
                                    continue;
                                }
                                else
                                {
                                    DecryptedFileCreated = "";
                                    LogFile.LogWarning(NameOfCallingFunction, "Cannot replace existing Decrypted file, cancelling..", false, false);
                                    TrueIfSuccess = false;
                                    return TrueIfSuccess;
                                }
                            }
                            TrueIfCopyToFinalDestinationFileSuccessful = true;
                            break;
                        }

                        if (TrueIfCopyToFinalDestinationFileSuccessful == true)
                        {
                            // Only now does the caller receive the final path. The temporary copy
                            // is deleted in the finally block.
                            DecryptedFileCreated = fiCryptoFileDest.FullName;
                        }
                        else
                        {
                            DecryptedFileCreated = "";
                        }
                    }
                    else
                    {
                        DecryptedFileCreated = "";
                    }
                    #endregion

                    return TrueIfSuccess;
                }
                catch (Exception ex)
                {
                    // Exceptions clear the output path and report false. The temporary file is
                    // still removed afterwards.
                    LogFile.LogError(NameOfCallingFunction, ex);
                    TrueIfSuccess = false;
                    DecryptedFileCreated = "";
                    return TrueIfSuccess;
                }
                finally
                {
                    // The working copy in TEMP goes once the result is copied or has failed.
                    if (TempDecryptedDataFile.Length > 0)
                    {
                        Utilities.DeleteFile(TempDecryptedDataFile);
                    }
                }
            }

            /// <summary>
            /// Reverses AsymmetricKeyPair_EncryptFile. It reads the two length fields, the wrapped
            /// AES key and the IV from the header, unwraps the key with rsa, and streams the
            /// remaining bytes through an AES decryptor into the destination.
            /// </summary>
            private bool AsymmetricKeyPair_DecryptFile(FileInfo SourceFileInfo, FileInfo DestFileInfo, out String FinalDecryptedFile)
            {
                String NameOfCallingFunction = MethodBase.GetCurrentMethod().Name;

                FinalDecryptedFile = "";

                try
                {
                    // Create a new Aes object to perform the symmetric decryption
                    Aes aes = Aes.Create();

                    byte[] LenK = new byte[4];
                    byte[] LenIV = new byte[4];

                    // The source is opened read-only. Every header field is located with an
                    // absolute Seek, not by relying on the current position.
                    using (FileStream inFs = new FileStream(SourceFileInfo.FullName, FileMode.Open, FileAccess.Read))
                    {
                        inFs.Seek(0, SeekOrigin.Begin);
                        inFs.Seek(0, SeekOrigin.Begin);

                        inFs.Read(LenK, 0, 3);
                        inFs.Seek(4, SeekOrigin.Begin);
                        inFs.Read(LenIV, 0, 3);

                        // The header integers are converted back with BitConverter, using the
                        // machine's byte order as the writer did.
                        int lenK = BitConverter.ToInt32(LenK, 0);
                        int lenIV = BitConverter.ToInt32(LenIV, 0);

                        // The ciphertext starts after the two 4-byte fields, the wrapped key and
                        // the IV. With a 256-byte wrapped key and a 16-byte IV that is 8+256+16 =
                        // 280.
                        int startC = lenK + lenIV + 8;
                        int lenC = (int)inFs.Length - startC;

                        byte[] KeyEncrypted = new byte[lenK];
                        byte[] IV = new byte[lenIV];

                        // The wrapped key starts right after the 8-byte header, and the IV starts
                        // right after the wrapped key, at offset 8+lenK.
                        inFs.Seek(8, SeekOrigin.Begin);
                        inFs.Read(KeyEncrypted, 0, lenK);
                        inFs.Seek(8 + lenK, SeekOrigin.Begin);
                        inFs.Read(IV, 0, lenIV);

                        // Unwrapping needs the private half of rsa. With a public-only key,
                        // rsa.Decrypt throws and the catch below returns false. The asymmetric
                        // self-test relies on exactly this failure.
                        byte[] KeyDecrypted = rsa.Decrypt(KeyEncrypted, false);


                        // The decryptor is built from the recovered key and the stored IV rather
                        // than from the random values Aes.Create generated above.
                        ICryptoTransform transform = aes.CreateDecryptor(KeyDecrypted, IV);


                        // FileMode.Create truncates the temporary destination, so no leftover
                        // bytes from the empty temporary file remain in the result.
                        using (FileStream outFs = new FileStream(DestFileInfo.FullName, FileMode.Create))
                        {

                            int count = 0;
                            int offset = 0;

                            int blockSizeBytes = aes.BlockSize / 8;
                            byte[] data = new byte[blockSizeBytes];

                            // Moves past the header so that only ciphertext is fed to the
                            // decrypting stream.
                            inFs.Seek(startC, SeekOrigin.Begin);

                            using (CryptoStream outStreamDecrypted = new CryptoStream(outFs, transform, CryptoStreamMode.Write))
                            {

                                do
                                {
                                    // Reads the ciphertext in 16-byte pieces. As on the encrypt
                                    // side, the final zero-byte read ends the loop.
                                    count = inFs.Read(data, 0, blockSizeBytes);
                                    offset += count;
                                    outStreamDecrypted.Write(data, 0, count);
                                } while (count > 0);

                                // FlushFinalBlock decrypts the last block and removes the padding
                                // added at encryption, so the 112-byte ciphertext from the earlier
                                // example yields the original 100 bytes.
                                outStreamDecrypted.FlushFinalBlock();
                                outStreamDecrypted.Close();
                            }
                            outFs.Close();
                        }
                        inFs.Close();
                    }


                    // Returns the temporary path. InitializeDecryptFile copies it to the final
                    // name and then deletes it.
                    FinalDecryptedFile = DestFileInfo.FullName;

                    return true;

                }
                catch (Exception ex)
                {
                    // Logged with the same extra flags as the passphrase decrypt helper. The
                    // expected failure of the asymmetric self-test also ends up in this log call.
                    LogFile.LogError(NameOfCallingFunction, ex, false, false, true);
                    return false;
                }

            }

        }
    }
}
