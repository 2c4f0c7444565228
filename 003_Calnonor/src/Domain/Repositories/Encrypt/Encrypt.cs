/*
 * Encrypts and decrypts strings with Rijndael at its default sizes, a 256-bit key and a 128-bit
 * block, using Base64 for ciphertext and UTF-8 for text. Key and IV are derived again on every
 * call from a fixed password and salt with PBKDF2, so the same input always gives the same output.
 * DoDecrypt reverses DoEncrypt only while both keep using the same derivation.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Calnonor.Domain.Repositories.Encrypt
{
    public class Encrypt
    {

        private const string Pswd = @"YOUR_PASSWORD_HERE";

        /// <summary>
        /// 文字列をAES暗号化する
        /// </summary>
        /// <param name="src">暗号化対象文字列</param>
        /// <returns>暗号化済文字列</returns>
        public static string DoEncrypt(string src)
        {
            var rijndael = new RijndaelManaged();
            GenerateKeyFromPassword(rijndael.KeySize, out var key, rijndael.BlockSize, out var iv);

            rijndael.Key = key;
            rijndael.IV = iv;

            var strBytes = Encoding.UTF8.GetBytes(src);
            var encryptor = rijndael.CreateEncryptor();
            var secBytes = encryptor.TransformFinalBlock(strBytes, 0, strBytes.Length);
            encryptor.Dispose();
            return Convert.ToBase64String(secBytes);

        }

        /// <summary>
        /// 文字列をAES復号化する
        /// </summary>
        /// <param name="src">暗号化済文字列</param>
        /// <returns>複合済文字列</returns>
        public static string DoDecrypt(string src)
        {
            var rijndael = new RijndaelManaged();
            GenerateKeyFromPassword(rijndael.KeySize, out var key, rijndael.BlockSize, out var iv);

            rijndael.Key = key;
            rijndael.IV = iv;

            // Input that is not Base64 throws FormatException; ciphertext made with another key
            // usually fails the padding check with a CryptographicException.
            var secBytes = Convert.FromBase64String(src);
            var decryptor = rijndael.CreateDecryptor();
            var strBytes = decryptor.TransformFinalBlock(secBytes, 0, secBytes.Length);
            decryptor.Dispose();
            return Encoding.UTF8.GetString(strBytes);

        }
        
        /// <summary>
        /// パスワードな塩から暗号鍵とIV(初期化ベクトル)を生成します。
        /// 実行する度に同じキーの値が生成される
        /// </summary>
        /// <param name="keySize">bit単位のキー長</param>
        /// <param name="key">生成した暗号鍵</param>
        /// <param name="blockSize">bit単位のブロック長</param>
        /// <param name="iv">生成したIV</param>
        private static void GenerateKeyFromPassword(int keySize, out byte[] key, int blockSize, out byte[] iv)
        {
            var salt = Encoding.UTF8.GetBytes(@"YOUR_SALT_HERE");
            var bytesTime = new Rfc2898DeriveBytes(Pswd, salt);
            // Changing the count, salt or password gives a different key and IV, and strings
            // stored earlier no longer decrypt.
            bytesTime.IterationCount = 1000;

            // Key and IV are consecutive bytes of one derived stream: with sizes 256 and 128, the
            // first 32 bytes become the key and the next 16 the IV, so the call order matters.
            key = bytesTime.GetBytes(keySize / 8);
            iv = bytesTime.GetBytes(blockSize / 8);
        }
    }
}
