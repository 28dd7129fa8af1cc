using System.Security.Cryptography;
using System.Text;

namespace AquaMaster.Core.Encryption
{
    /// <summary>
    /// The device key and the cipher of the DOAP payload: AES-128-CBC with PKCS7 padding.
    /// </summary>
    public static class DoapEncryptor
    {
        public const int KeyLength = 16;

        /// <summary>
        /// The 16-byte key of a password the user typed: the first 16 bytes of its SHA-256.
        /// </summary>
        public static byte[] GetHashFromUserInputPassword(string password)
        {
            using (var sha = SHA256.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(password ?? string.Empty));
                var key = new byte[KeyLength];
                System.Array.Copy(hash, key, KeyLength);
                return key;
            }
        }

        public static byte[] EncryptPayload(byte[] plain, byte[] key, byte[] iv)
        {
            using (var aes = CreateAes(key, iv))
            using (var encryptor = aes.CreateEncryptor())
            {
                return encryptor.TransformFinalBlock(plain, 0, plain.Length);
            }
        }

        /// <summary>
        /// Throws CryptographicException when the payload does not decrypt with that key.
        /// </summary>
        public static byte[] DecryptPayload(byte[] payload, byte[] key, byte[] iv)
        {
            using (var aes = CreateAes(key, iv))
            using (var decryptor = aes.CreateDecryptor())
            {
                return decryptor.TransformFinalBlock(payload, 0, payload.Length);
            }
        }

        public static byte[] CreateIv()
        {
            var iv = new byte[16];
            using (var rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(iv);
            }

            return iv;
        }

        private static Aes CreateAes(byte[] key, byte[] iv)
        {
            var aes = Aes.Create();
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            aes.Key = key != null && key.Length == KeyLength ? key : new byte[KeyLength];
            aes.IV = iv;
            return aes;
        }
    }
}
