using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace WeltaRa.Utils
{
    /// <summary>
    /// AES encryption of short texts (the saved proxy password, the rule files from the site). The
    /// key is derived from a fixed application value, so text protected by one installation can be
    /// read back by any other. The result is base64 of the random IV followed by the cipher text.
    /// </summary>
    public class EncryptionUtil
    {
        private const string KeyPhrase = "WeltaRa.Utils.EncryptionUtil";
        private static readonly byte[] KeySalt = Encoding.UTF8.GetBytes("Cyvovel.Player");

        public static string ProtectPassword(string password)
        {
            return new EncryptionUtil().Encrypt(password);
        }

        public static string UnprotectPassword(string protectedPassword)
        {
            return new EncryptionUtil().Decrypt(protectedPassword);
        }

        public string Encrypt(string plainText)
        {
            using (Aes aes = CreateAes())
            {
                aes.GenerateIV();
                using (var output = new MemoryStream())
                {
                    output.Write(aes.IV, 0, aes.IV.Length);
                    using (var cryptoStream = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        byte[] plainBytes = Encoding.UTF8.GetBytes(plainText);
                        cryptoStream.Write(plainBytes, 0, plainBytes.Length);
                    }
                    return Convert.ToBase64String(output.ToArray());
                }
            }
        }

        public string Decrypt(string encryptedText)
        {
            byte[] data = Convert.FromBase64String(encryptedText);
            using (Aes aes = CreateAes())
            {
                byte[] iv = new byte[aes.BlockSize / 8];
                Array.Copy(data, iv, iv.Length);
                aes.IV = iv;
                using (var cryptoStream = new CryptoStream(new MemoryStream(data, iv.Length, data.Length - iv.Length), aes.CreateDecryptor(), CryptoStreamMode.Read))
                using (var reader = new StreamReader(cryptoStream, Encoding.UTF8))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        private static Aes CreateAes()
        {
            Aes aes = Aes.Create();
            using (var keyDerivation = new Rfc2898DeriveBytes(KeyPhrase, KeySalt, 1000))
            {
                aes.Key = keyDerivation.GetBytes(32);
            }
            return aes;
        }
    }
}
