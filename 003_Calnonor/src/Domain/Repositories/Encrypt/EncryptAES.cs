/*
 * Encrypts and decrypts strings with AES-128 in CBC mode with PKCS7 padding, using a key and IV
 * fixed as the UTF-8 bytes of two constants, and passes ciphertext as Base64. Text is encoded as
 * UTF-16 on both sides, so the output differs from the Encrypt class for the same text, and
 * neither class can read the other's results.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Calnonor.Domain.Repositories.Encrypt
{
    public class EncryptAES
    {

        private const string AesIV = @"AES_IV__16_BYTES";
        private const string AesKey = @"AES_KEY_16_BYTES";

        /// <summary>
        /// 文字列をAES暗号化する
        /// </summary>
        /// <param name="text">平文</param>
        /// <returns>暗号化された文字列</returns>
        public static string Encrypt(string text)
        {
            var objAes = new AesCryptoServiceProvider();
            objAes.BlockSize = 128;
            objAes.KeySize = 128;
            // The IV must encode to 16 bytes to match the 128-bit block, and the key's byte length
            // sets the key size, so the key must stay 16 bytes for AES-128.
            objAes.IV = Encoding.UTF8.GetBytes(AesIV);
            objAes.Key = Encoding.UTF8.GetBytes(AesKey);
            objAes.Mode = CipherMode.CBC;
            objAes.Padding = PaddingMode.PKCS7;

            // 文字列をByte配列に変換
            var src = Encoding.Unicode.GetBytes(text);

            // 暗号化処理
            using (ICryptoTransform encrypto = objAes.CreateEncryptor())
            {
                // Example: 'ab' is 4 UTF-16 bytes, which padding brings to one 16-byte block, so
                // the Base64 result is 24 characters.
                var destBytes = encrypto.TransformFinalBlock(src, 0, src.Length);

                // 暗号化された結果をBase64形式の文字列に変換
                return Convert.ToBase64String(destBytes);
            }

        }

        /// <summary>
        /// 文字列をAES複合化する
        /// </summary>
        /// <param name="text">暗号文</param>
        /// <returns>複合化された文字列</returns>
        public static string Decrypt(string text)
        {
            var objAes = new AesCryptoServiceProvider();
            objAes.BlockSize = 128;
            objAes.KeySize = 128;
            objAes.IV = Encoding.UTF8.GetBytes(AesIV);
            objAes.Key = Encoding.UTF8.GetBytes(AesKey);
            objAes.Mode = CipherMode.CBC;
            objAes.Padding = PaddingMode.PKCS7;

            // 暗号化された文字列を元に戻す
            var encryptedText = Convert.FromBase64String(text);

            // 複合化処理
            using (ICryptoTransform decryption = objAes.CreateDecryptor())
            {
                var plainText = decryption.TransformFinalBlock(encryptedText, 0, encryptedText.Length);
                return Encoding.Unicode.GetString(plainText);
            }
        }
    }
}
