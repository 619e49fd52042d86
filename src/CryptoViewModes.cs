/*
 * Declares two enums: whether a crypto view encrypts or decrypts, and which kind of file it asks
 * for, with the usual file pattern noted beside each.
 */
using FlowInspector3.Properties;
using FlowInspector3.Windows.Crypto;
using Microsoft.Win32;
using Serilog;
using System.Security.Cryptography;
using System.Windows;

namespace FlowInspector3
{
    public enum CryptoViewModes
    {
        ENCRYPT,
        DECRYPT,
    }

    public enum CryptoFileTypes
    {
        FILE_TO_ENCRYPT,         // *.*
        FILE_TO_DECRYPT,         // *.pgp                            
        PUBLIC_KEY_FOR_ENCRYPTION,        // *.pub
        PUBLIC_KEY_FOR_EXPORT,        // *.asc
    }
}
