/*
 * Encrypts and decrypts a string under a key string. It derives an AES key and an HMAC-SHA256 key
 * from the key string with PBKDF2 and a fresh random salt, then packs salt, IV, ciphertext and MAC
 * into one base64 string. Encrypt and Decrypt both get their keys from DeriveKeys, so the salt
 * size, iteration count, hash and key order must stay the same there, or text made before a change
 * no longer decrypts.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Zenvelia.Data
{
    /// <summary>
    /// Encrypts the stored password with a key derived from a key string (the Username).
    /// </summary>
    public static class AES
    {
        private const int SaltSize = 16;
        /// <summary>
        /// HMAC-SHA256 gives 32 bytes, and Decrypt cuts exactly this many from the end as the MAC.
        /// </summary>
        private const int MacSize = 32;

        /// <summary>
        /// Gives base64 text of salt, IV, ciphertext and a MAC over all three.
        /// </summary>
        public static string Encrypt(string text, string key)
        {
            byte[] salt = new byte[SaltSize];
            using (var random = new RNGCryptoServiceProvider())
            {
                random.GetBytes(salt);
            }

            using (var aes = Aes.Create())
            {
                DeriveKeys(key, salt, out byte[] aesKey, out byte[] macKey);
                aes.Key = aesKey;
                aes.GenerateIV();

                byte[] plain = Encoding.UTF8.GetBytes(text);
                byte[] cipher;
                using (var encryptor = aes.CreateEncryptor())
                {
                    cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
                }

                // The layout is 16 bytes of salt, 16 bytes of IV, the padded ciphertext, and then
                // the 32-byte MAC appended below; for example, a 5-byte password pads to one
                // 16-byte block, giving 16+16+16+32 = 80 bytes.
                byte[] body = salt.Concat(aes.IV).Concat(cipher).ToArray();
                using (var hmac = new HMACSHA256(macKey))
                {
                    return Convert.ToBase64String(body.Concat(hmac.ComputeHash(body)).ToArray());
                }
            }
        }

        /// <summary>
        /// Gives the text back; throws when the key or the text is not the one it was made with.
        /// </summary>
        public static string Decrypt(string text, string key)
        {
            byte[] data = Convert.FromBase64String(text);
            using (var aes = Aes.Create())
            {
                int ivSize = aes.BlockSize / 8;
                // ivSize is 16, since the AES block is 128 bits, so input shorter than 64 bytes
                // cannot hold salt, IV and MAC; this check keeps the Take and Skip calls below in
                // range.
                if (data.Length < SaltSize + ivSize + MacSize)
                {
                    throw new CryptographicException("The text is too short.");
                }

                byte[] salt = data.Take(SaltSize).ToArray();
                // body is salt, IV and ciphertext, the same bytes that Encrypt hashed.
                byte[] body = data.Take(data.Length - MacSize).ToArray();
                byte[] mac = data.Skip(data.Length - MacSize).ToArray();

                DeriveKeys(key, salt, out byte[] aesKey, out byte[] macKey);
                using (var hmac = new HMACSHA256(macKey))
                {
                    // The MAC is checked before anything is decrypted, so a wrong key or altered
                    // bytes end here rather than in a padding error or in garbage text.
                    if (!hmac.ComputeHash(body).SequenceEqual(mac))
                    {
                        throw new CryptographicException("The key does not match the text.");
                    }
                }

                aes.Key = aesKey;
                aes.IV = body.Skip(SaltSize).Take(ivSize).ToArray();
                using (var decryptor = aes.CreateDecryptor())
                {
                    int start = SaltSize + ivSize;
                    return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(body, start, body.Length - start));
                }
            }
        }

        private static void DeriveKeys(string key, byte[] salt, out byte[] aesKey, out byte[] macKey)
        {
            // Both GetBytes calls read one continuing output, so the first 32 bytes are the
            // AES-256 key and the next 32 are the MAC key; swapping the two calls would make all
            // stored text unreadable.
            using (var derive = new Rfc2898DeriveBytes(key, salt, 10000, HashAlgorithmName.SHA256))
            {
                aesKey = derive.GetBytes(32);
                macKey = derive.GetBytes(32);
            }
        }
    }
}
