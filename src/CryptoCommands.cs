/*
 * Defines the encrypt/decrypt window's routed UI commands as shared static instances, each
 * carrying the text a bound control can show and its own field name as the command name. A routed
 * command has no handler of its own, so what each one does comes from the command bindings of the
 * window that uses it. Only Toggle carries a key gesture.
 */
using System.Windows.Input;

namespace FlowInspector3
{
    /// <summary>
    /// The commands of the encrypt/decrypt window (EncryptDecryptWindow.xaml binds each one).
    /// </summary>
    public static class CryptoCommands
    {
        public static readonly RoutedUICommand EncryptSelectFile = new RoutedUICommand("Select File to Encrypt", nameof(EncryptSelectFile), typeof(CryptoCommands));
        public static readonly RoutedUICommand EncryptSelectPublicKeyFile = new RoutedUICommand("Select Public Key", nameof(EncryptSelectPublicKeyFile), typeof(CryptoCommands));
        public static readonly RoutedUICommand EncryptSelectPassphrase = new RoutedUICommand("Passphrase", nameof(EncryptSelectPassphrase), typeof(CryptoCommands));
        /// <summary>
        /// EncryptSelectPrivateKeyFile and DecryptSelectPrivateKey share the text "Your Private
        /// Key", and the two passphrase commands share "Passphrase", so the text alone doesn't tell
        /// encrypt from decrypt; the names stay distinct.
        /// </summary>
        public static readonly RoutedUICommand EncryptSelectPrivateKeyFile = new RoutedUICommand("Your Private Key", nameof(EncryptSelectPrivateKeyFile), typeof(CryptoCommands));
        public static readonly RoutedUICommand EncryptSelectedFile = new RoutedUICommand("Encrypt File", nameof(EncryptSelectedFile), typeof(CryptoCommands));
        public static readonly RoutedUICommand EncryptExportPublicKey = new RoutedUICommand("Export Public Key", nameof(EncryptExportPublicKey), typeof(CryptoCommands));
        public static readonly RoutedUICommand DecryptSelectFile = new RoutedUICommand("Select File to Decrypt", nameof(DecryptSelectFile), typeof(CryptoCommands));
        public static readonly RoutedUICommand DecryptSelectPrivateKey = new RoutedUICommand("Your Private Key", nameof(DecryptSelectPrivateKey), typeof(CryptoCommands));
        public static readonly RoutedUICommand DecryptEnterPassphrase = new RoutedUICommand("Passphrase", nameof(DecryptEnterPassphrase), typeof(CryptoCommands));
        public static readonly RoutedUICommand DecryptSelectedFile = new RoutedUICommand("Decrypt File", nameof(DecryptSelectedFile), typeof(CryptoCommands));
        /// <summary>
        /// The name Close matches Window.Close, so code inside a window must write
        /// CryptoCommands.Close to reach this command.
        /// </summary>
        public static readonly RoutedUICommand Close = new RoutedUICommand("Close", nameof(Close), typeof(CryptoCommands));
        public static readonly RoutedUICommand OpenDecryptedFile = new RoutedUICommand("Open Decrypted File", nameof(OpenDecryptedFile), typeof(CryptoCommands));

        /// <summary>
        /// F5, as the toggle button's text says.
        /// </summary>
        public static readonly RoutedUICommand Toggle = new RoutedUICommand("Toggle Encrypt/Decrypt", nameof(Toggle), typeof(CryptoCommands),
            new InputGestureCollection { new KeyGesture(Key.F5) });
    }
}
