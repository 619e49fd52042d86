/*
 * Tests the passphrase file encryption and the random key generator of
 * Cryptography.CryptoFunctions. Each test instance gets its own empty folder under the temp path:
 * the constructor creates it, and Dispose, which xUnit calls after each test, deletes it with its
 * contents. The private encrypt and decrypt methods are found by name through reflection, so
 * renaming them or changing their parameters breaks these tests at run time, not at compile time.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

namespace FlowInspector3.Tests
{
    /// <summary>
    /// Passphrase encryption through Cryptography.CryptoFunctions. Its public file operations pass
    /// through GetOutputFilenameForSourceAndOperation_FalseIfFileExists and InitializeEncryptFile /
    /// InitializeDecryptFile, whose bodies use MessageBoxResult and so can't be compiled here; the
    /// file transforms they call (SymmetricPassword_EncryptFile / _DecryptFile) are called
    /// directly. The output names and the key-pair paths (Windows key containers) are read through.
    /// </summary>
    public class CryptoTests : IDisposable
    {
        /// <summary>
        /// A fresh GUID in N format (32 hex digits, no dashes) keeps runs from sharing a folder
        /// with leftovers of another.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "FlowInspector3.CryptoTests." + Guid.NewGuid().ToString("N"));

        public CryptoTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// The fourth parameter is given null, and nothing it might return through the arguments
        /// array is read. If no private instance method has that name, GetMethod returns null and
        /// the Invoke line throws.
        /// </summary>
        private static bool Transform(string method, string source, string destination, string passphrase)
        {
            object[] arguments = { new FileInfo(source), new FileInfo(destination), passphrase, null };
            MethodInfo transform = typeof(Cryptography.CryptoFunctions).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance);
            return (bool)transform.Invoke(new Cryptography.CryptoFunctions(), arguments);
        }

        [Fact]
        public void PassphraseFileDecryptsOnlyWithItsPassphraseAndUnchanged()
        {
            string source = Path.Combine(folder, "run.dlf2");
            string encrypted = Path.Combine(folder, "run_passphrase.dlfs2");
            string decrypted = Path.Combine(folder, "run_passphrase.dlf2");
            // A thousand bytes of multiples of seven, so the first sixteen differ from one another
            // and their hex string is unlikely to turn up in ciphertext by chance.
            byte[] data = Enumerable.Range(0, 1000).Select(i => (byte)(i * 7)).ToArray();
            File.WriteAllBytes(source, data);

            Assert.True(Transform("SymmetricPassword_EncryptFile", source, encrypted, "Passphrase1"));
            // A coarse sign that the data was transformed: the first sixteen plaintext bytes must
            // not appear as they are in the output.
            Assert.DoesNotContain(Convert.ToHexString(data, 0, 16), Convert.ToHexString(File.ReadAllBytes(encrypted)));
            Assert.True(Transform("SymmetricPassword_DecryptFile", encrypted, decrypted, "Passphrase1"));
            Assert.Equal(data, File.ReadAllBytes(decrypted));

            // The decrypted file is removed first, so the final File.Exists check shows that a
            // failed decryption leaves no output behind.
            File.Delete(decrypted);
            Assert.False(Transform("SymmetricPassword_DecryptFile", encrypted, decrypted, "Passphrase2"));
            byte[] changed = File.ReadAllBytes(encrypted);
            // Flipping the low bit of one byte in the middle of the ciphertext must make
            // decryption fail even with the right passphrase.
            changed[changed.Length / 2] ^= 1;
            File.WriteAllBytes(encrypted, changed);
            Assert.False(Transform("SymmetricPassword_DecryptFile", encrypted, decrypted, "Passphrase1"));
            Assert.False(File.Exists(decrypted));
        }

        [Fact]
        public void GeneratedPassphraseIsRandomLettersAndDigitsOfTheLengthAsked()
        {
            Cryptography.CryptoFunctions crypto = new Cryptography.CryptoFunctions();

            // Without a length the key has 32 characters. Two calls must give different keys, and
            // every character must be an ASCII letter or digit.
            Assert.True(crypto.SymmetricKey_CreateCryptographiallySecureKey(out string first));
            Assert.True(crypto.SymmetricKey_CreateCryptographiallySecureKey(out string second));
            Assert.True(crypto.SymmetricKey_CreateCryptographiallySecureKey(out string longer, 64));

            Assert.Equal(32, first.Length);
            Assert.Equal(64, longer.Length);
            Assert.NotEqual(first, second);
            Assert.All(first + second + longer, c => Assert.True(char.IsAsciiLetterOrDigit(c)));
        }
    }
}
