namespace FlowInspector3
{
    /// <summary>
    /// The encrypt/decrypt window's values. The last modes used are kept for the rest of the run,
    /// so the window opens again in the mode last chosen.
    /// </summary>
    public static partial class Globals
    {
        public static CryptoEncryptModes Crypto_LastEncryptMode = CryptoEncryptModes.PASSPHRASE;

        public static CryptoDecryptModes Crypto_LastDecryptMode = CryptoDecryptModes.PASSPHRASE;

        /// <summary>
        /// Both passphrase boxes must hold at least this many characters.
        /// </summary>
        public static int Crypto_PassphraseMinimum_Length = 8;

        public static string EncryptDecryptWindowTitle => MessageBoxTitle + " - Encrypt / Decrypt File";
    }
}
