/*
 * Turns an object into a command-line-friendly string and back by converting it to camel-case
 * JSON, then UTF-8 bytes, then AES encryption under a fixed password, then Base64.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Text;

namespace Fennotor.WorkPlan.Startup.Utils
{
    internal static class ArgumentUtils
    {
        private static readonly JsonSerializerSettings SerializerSettings = new JsonSerializerSettings { ContractResolver = new CamelCasePropertyNamesContractResolver() };

        private const string EncryptionKey = "ENCRYPTION_KEY_PLACEHOLDER";
        /// <summary>
        /// Passed as bitSize, so both the salt and the derived key are 32 bytes long.
        /// </summary>
        private const int EncryptionBits = 256;

        public static string ToArgs<T>(T argsObject)
        {
            var argAsJson = JsonConvert.SerializeObject(argsObject, SerializerSettings);
            return System.Convert.ToBase64String(CryptoUtils.EncryptAES(Encoding.UTF8.GetBytes(argAsJson), EncryptionKey, EncryptionBits));
        }

        /// <summary>
        /// Reverses ToArgs step by step, so the string can only be read back if it was produced by
        /// ToArgs with the same password and bit size.
        /// </summary>
        public static T FromArgs<T>(string args)
        {
            var decryptedJson = CryptoUtils.DecryptAES(System.Convert.FromBase64String(args), EncryptionKey, EncryptionBits);
            return JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(decryptedJson), SerializerSettings);
        }
    }
}
