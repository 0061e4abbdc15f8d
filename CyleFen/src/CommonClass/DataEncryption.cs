/*
 * Encrypts and decrypts strings with AES and returns the ciphertext as Base64 text that
 * DecryptString reverses. CreateKey loads the key from the app's persisted Properties, or creates
 * a random one and stores it there. Either way it puts the key in SavingData.KeyEncrypt.
 */
using CyleFen.Constants;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Xamarin.Forms;

namespace CyleFen.CommonClass
{
    public class DataEncryption
    {
        public static string EncryptString(string key, string plainText)
        {
            byte[] array;
            // Both methods build the same fixed 16-byte IV, so text from EncryptString decrypts
            // with the matching key alone.
            byte[] iv = new byte[16];

            using (Aes aes = Aes.Create())
            {
                // The UTF-8 bytes of the key string become the AES key, so there must be 16, 24 or
                // 32 of them or the assignment throws. A key from CreateKey is 32 Base64
                // characters, which gives AES-256.
                aes.Key = Encoding.UTF8.GetBytes(key);
                aes.IV = iv;

                ICryptoTransform encryptor = aes.CreateEncryptor(aes.Key, aes.IV);

                using (System.IO.MemoryStream memoryStream = new System.IO.MemoryStream())
                {
                    using (CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                    {
                        using (System.IO.StreamWriter streamWriter = new System.IO.StreamWriter(cryptoStream))
                        {
                            streamWriter.Write(plainText);
                        }
                        // Taken after the writer is disposed, because that closes the CryptoStream
                        // and writes the final padded block. Reading earlier would miss that
                        // block.
                        array = memoryStream.ToArray();
                    }
                }
            }

            return Convert.ToBase64String(array);
        }

        public static string DecryptString(string key, string cipherText)
        {
            byte[] iv = new byte[16];

            // Throws FormatException if cipherText is not valid Base64. A wrong key or damaged
            // data can throw CryptographicException when padding is removed.
            byte[] buffer = Convert.FromBase64String(cipherText);

            using (Aes aes = Aes.Create())
            {
                aes.Key = Encoding.UTF8.GetBytes(key);
                aes.IV = iv;

                ICryptoTransform decryptor = aes.CreateDecryptor(aes.Key, aes.IV);

                using (System.IO.MemoryStream memoryStream = new System.IO.MemoryStream(buffer))
                {
                    using (CryptoStream cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
                    {
                        using (System.IO.StreamReader streamReader = new System.IO.StreamReader(cryptoStream))
                        {
                            return streamReader.ReadToEnd();
                        }
                    }
                }
            }
        }

        public static void CreateKey()
        {
            // nameof yields "KeyEncrypt", the same name the branches below use. A key stored once
            // is therefore reused, and data encrypted earlier stays readable.
            if (Application.Current.Properties.TryGetValue(nameof(SavingData.KeyEncrypt), out _))
            {
                SavingData.KeyEncrypt = Convert.ToString(Xamarin.Forms.Application.Current.Properties["KeyEncrypt"]);
            }
            else
            {
                // 24 random bytes encode to exactly 32 Base64 characters with no padding, and
                // these become a 32-byte key in the methods above.
                var keyBytes = new byte[24];
                using (var rng = RandomNumberGenerator.Create())
                {
                    rng.GetBytes(keyBytes);
                }

                var str = Convert.ToBase64String(keyBytes);

                SavingData.KeyEncrypt = str;

                Application.Current.Properties["KeyEncrypt"] = str;
            }

        }
    }
}
