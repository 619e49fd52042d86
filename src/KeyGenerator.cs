using System.Security.Cryptography;
using System.Text;

namespace FlowInspector3
{
    /// <summary>
    /// Cryptographically random keys, used as generated passphrases.
    /// </summary>
    public static class KeyGenerator
    {
        /// <summary>
        /// Letters and digits only: those are the keys the decrypt passphrase boxes accept.
        /// </summary>
        private const string KeyCharacters = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";

        /// <summary>
        /// A key of the given length. A random byte is used only below the largest multiple of the
        /// number of characters, so every character is equally likely.
        /// </summary>
        public static string GetUniqueKey(int length)
        {
            StringBuilder key = new StringBuilder(length);
            byte[] random = new byte[1];
            int limit = 256 - 256 % KeyCharacters.Length;

            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                while (key.Length < length)
                {
                    rng.GetBytes(random);
                    if (random[0] < limit)
                    {
                        key.Append(KeyCharacters[random[0] % KeyCharacters.Length]);
                    }
                }
            }
            return key.ToString();
        }
    }
}
