/*
 * Encrypts and decrypts byte arrays with AES under a key derived from a password. Each EncryptAES
 * call draws a fresh random salt and IV and writes them ahead of the ciphertext, so the output
 * carries everything except the password. DecryptAES reads them back in the same order to rebuild
 * the key and the decryptor. With bitSize 256, the layout is 32 salt bytes, then 16 IV bytes, then
 * the padded ciphertext.
 */
using System.IO;
using System.Security.Cryptography;

namespace Fennotor.WorkPlan.Startup.Utils
{
    internal static class CryptoUtils
    {
        /// <summary>
        ///     Encrypts plaintext using AES
        /// </summary>
        /// <seealso cref="http://stackoverflow.com/questions/1220751/how-to-choose-an-aes-encryption-mode-cbc-ecb-ctr-ocb-cfb" />
        public static byte[] EncryptAES(byte[] data, string password, int bitSize = 256)
        {
            using (var rndSource = new RNGCryptoServiceProvider())
            using (var aesManaged = new AesCryptoServiceProvider())
            using (var dataStream = new MemoryStream())
            {
                var salt = new byte[bitSize / 8];
                rndSource.GetBytes(salt);
                // Because the salt is random, the key differs for each message even when the
                // password is the same.
                var key = CreateKey(password, bitSize, salt);
                aesManaged.GenerateIV();

                dataStream.Write(salt, 0, salt.Length);
                dataStream.Write(aesManaged.IV, 0, aesManaged.IV.Length);

                using (var encryptor = new CryptoStream(dataStream, aesManaged.CreateEncryptor(key, aesManaged.IV), CryptoStreamMode.Write))
                {
                    encryptor.Write(data, 0, data.Length);
                    // Writes the final padded block before the buffer is read; without this step,
                    // the last block would be missing from the output.
                    encryptor.FlushFinalBlock();
                }

                // MemoryStream.ToArray still works after the CryptoStream has closed the
                // underlying stream.
                return dataStream.ToArray();
            }
        }

        /// <summary>
        ///     Decrypts data using AES
        /// </summary>
        /// <seealso cref="http://stackoverflow.com/questions/1220751/how-to-choose-an-aes-encryption-mode-cbc-ecb-ctr-ocb-cfb" />
        public static byte[] DecryptAES(byte[] data, string password, int bitSize = 256)
        {
            using (var managed = new AesCryptoServiceProvider())
            using (var cipherStream = new MemoryStream(data))
            {
                using (var ms = new MemoryStream())
                {
                    var salt = new byte[bitSize / 8];
                    cipherStream.Read(salt, 0, salt.Length);

                    var key = CreateKey(password, bitSize, salt);

                    // AES has a 128-bit block size, which gives the same 16-byte IV length that
                    // GenerateIV produced.
                    var iv = new byte[managed.BlockSize / 8];
                    cipherStream.Read(iv, 0, iv.Length);
                    using (var decryptionStream = new CryptoStream(ms, managed.CreateDecryptor(key, iv), CryptoStreamMode.Write))
                    {
                        var buffer = new byte[managed.BlockSize / 8];
                        int readed;
                        // Feeds the rest of the input, everything after the salt and IV, through
                        // the decryptor in 16-byte chunks.
                        while ((readed = cipherStream.Read(buffer, 0, buffer.Length)) != 0)
                        {
                            decryptionStream.Write(buffer, 0, readed);
                        }
                        decryptionStream.FlushFinalBlock();
                    }
                    return ms.ToArray();
                }
            }
        }

        private static byte[] CreateKey(string password, int bitSize, byte[] salt)
        {
            // Derives the key with PBKDF2 over 300 iterations and takes bitSize / 8 bytes, so 256
            // gives a 32-byte AES-256 key.
            using (var rfc2898DeriveBytes = new Rfc2898DeriveBytes(password, salt, 300))
            {
                return rfc2898DeriveBytes.GetBytes(bitSize / 8);
            }
        }


    }
}
