/*
 * Turns an object into one command-line-safe token and back. The object becomes camelCase JSON,
 * then UTF-8 bytes, then AES ciphertext under a key derived from a fixed passphrase, then Base64
 * text. FromArgs undoes these steps in reverse order.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Text;

namespace UniReportInterop.Utils
{
    internal static class ArgumentUtils
    {
        // Secret
        private const string EncryptionKey = "ENCRYPTION_KEY_PLACEHOLDER";
        /// <summary>
        /// 256 bits give a 32-byte key and a 32-byte salt in CryptoUtils.
        /// </summary>
        private const int EncryptionBits = 256;

        /// <summary>
        /// The same settings are used both ways, so camelCase names written by ToArgs map back to
        /// the properties in FromArgs.
        /// </summary>
        private static readonly JsonSerializerSettings SerializerSettings = new JsonSerializerSettings
        {
            ContractResolver = new CamelCasePropertyNamesContractResolver()
        };

        public static string ToArgs<T>(T argsObject)
        {
            var json = JsonConvert.SerializeObject(argsObject, SerializerSettings);
            var data = CryptoUtils.EncryptAES(Encoding.UTF8.GetBytes(json), EncryptionKey, EncryptionBits);
            return Convert.ToBase64String(data);
        }

        public static T FromArgs<T>(string args)
        {
            var decryptedData = CryptoUtils.DecryptAES(Convert.FromBase64String(args), EncryptionKey, EncryptionBits);
            return JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(decryptedData), SerializerSettings);
        }
    }
}
