/*
 * Encrypts and decrypts bytes with AES under a key derived from a password. The output is laid out
 * as a salt of bitSize/8 bytes, then a 16-byte IV, then ciphertext padded to whole 16-byte blocks.
 * The salt and IV are random on each call, so the same input gives a different result every time.
 * DecryptAES reads the salt and IV back in the same order, so both sides must use the same
 * bitSize. For example, with bitSize 256 a 10-byte input becomes 32 salt + 16 IV + 16 ciphertext =
 * 64 bytes.
 */
using System.IO;
using System.Security.Cryptography;

namespace UniReportInterop.Utils
{
    internal static class CryptoUtils
    {
        /// <summary>
        /// bitSize must be a valid AES key length (128, 192 or 256), because the derived key is
        /// bitSize/8 bytes long.
        /// </summary>
        public static byte[] EncryptAES(byte[] data, string password, int bitSize = 256)
        {
            using (var rng = new RNGCryptoServiceProvider())
            using (var aesManaged = new AesCryptoServiceProvider())
            using (var memoryStream = new MemoryStream())
            {
                // Create a random salt with same size as key
                var salt = new byte[bitSize / 8];
                rng.GetBytes(salt);

                var key = CreateKey(password, bitSize, salt);

                // The IV is 16 bytes, one AES block of 128 bits.
                aesManaged.GenerateIV();

                // Write out salt then IV to stream
                memoryStream.Write(salt, 0, salt.Length);
                memoryStream.Write(aesManaged.IV, 0, aesManaged.IV.Length);

                // Encrypt stream and write to memory stream
                using (var cryptoStream = new CryptoStream(memoryStream, aesManaged.CreateEncryptor(key, aesManaged.IV), CryptoStreamMode.Write))
                {
                    cryptoStream.Write(data, 0, data.Length);
                    // Writes the padded last block, so the ciphertext grows to the next multiple
                    // of 16: a 20-byte input gives 32 bytes, and a 16-byte input also gives 32.
                    cryptoStream.FlushFinalBlock();
                }

                // Disposing the CryptoStream also closes memoryStream, but ToArray still works on
                // a closed MemoryStream.
                return memoryStream.ToArray();
            }
        }

        /// <summary>
        /// A wrong password, a different bitSize or altered data can make FlushFinalBlock throw
        /// CryptographicException when the padding does not check out.
        /// </summary>
        public static byte[] DecryptAES(byte[] data, string password, int bitSize = 256)
        {
            using (var aesManaged = new AesCryptoServiceProvider())
            using (var memoryStream = new MemoryStream(data))
            using (var outputStream = new MemoryStream())
            {
                // Read salt from memory stream
                var salt = new byte[bitSize / 8];
                memoryStream.Read(salt, 0, salt.Length);

                var key = CreateKey(password, bitSize, salt);

                // Read IV from memory stream
                var iv = new byte[aesManaged.BlockSize / 8];
                memoryStream.Read(iv, 0, iv.Length);

                // Decrypt stream and write to memory stream
                using (var cryptoStream = new CryptoStream(outputStream, aesManaged.CreateDecryptor(key, iv), CryptoStreamMode.Write))
                {
                    // Decrypt memory stream input and write it to output stream
                    var streamBuffer = new byte[aesManaged.BlockSize / 8];
                    int readBytes;
                    // After the salt and IV, only ciphertext remains, and it is fed to the
                    // decryptor in block-sized chunks.
                    while ((readBytes = memoryStream.Read(streamBuffer, 0, streamBuffer.Length)) != 0)
                    {
                        cryptoStream.Write(streamBuffer, 0, readBytes);
                    }

                    cryptoStream.FlushFinalBlock();
                }

                return outputStream.ToArray();
            }
        }

        /// <summary>
        /// Uses PBKDF2 with 300 iterations. The same password and salt always give the same key,
        /// which lets DecryptAES rebuild it from the stored salt.
        /// </summary>
        private static byte[] CreateKey(string password, int bitSize, byte[] salt)
        {
            using (var derive = new Rfc2898DeriveBytes(password, salt, 300))
            {
                return derive.GetBytes(bitSize / 8);
            }
        }
    }
}
