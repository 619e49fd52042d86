/*
 * Declares the modes for encrypting and for decrypting, and three crypto background states.
 */
namespace FlowInspector3
{
    public enum CryptoEncryptModes
    {
        PUBLIC_KEY,
        PRIVATE_KEY,
        PASSPHRASE,
    }

    public enum CryptoDecryptModes
    {
        PRIVATE_KEY,
        PASSPHRASE,
    }



    public enum CryptoBackgrounds
    {
        DEFAULT,
        READY,
        REQUIRED,
    }

}
