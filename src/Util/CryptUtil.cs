/*
 * Encrypts text into a URL-safe string and decrypts it back. Both methods derive the same Rijndael
 * key and IV from the fixed Password through PasswordDeriveBytes, so a string from EncryptString
 * decrypts with DecryptString only while Password stays unchanged. Text is turned into bytes as
 * UTF-16 (Encoding.Unicode) on both sides, and the cipher bytes are carried as Base64Url.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using Microsoft.IdentityModel.Tokens;
using MPenChartEditor.Common;

namespace MPenChartEditor.Util
{
    public static class CryptUtil
    {
        private static readonly string Password = "PLACEHOLDER";

        #region EncryptString(string inputText)
        /// <summary>
        /// 텍스트  암호화
        /// </summary>
        /// <param name="inputText"></param>
        /// <returns></returns>
        public static string EncryptString(string inputText)
        {
            var rijndaelCipher = new RijndaelManaged();
            var plainText = Encoding.Unicode.GetBytes(inputText);
            // The salt is the ASCII digits of the password's length, so it changes when the
            // password's length changes; DecryptString must build it the same way.
            var salt = Encoding.ASCII.GetBytes(Password.Length.ToString());
            var secretKey = new PasswordDeriveBytes(Password, salt);
            // The first 32 derived bytes become the key and the next 16 become the IV.
            // DecryptString repeats these two GetBytes calls in the same order, and swapping them
            // would give a different key and IV.
            var encryptor = rijndaelCipher.CreateEncryptor(secretKey.GetBytes(32), secretKey.GetBytes(16));
            var memoryStream = new MemoryStream();
            var cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write);

            cryptoStream.Write(plainText, 0, plainText.Length);
            // FlushFinalBlock writes the padded last block, so memoryStream must not be read
            // before this call or the tail of the cipher text is lost.
            cryptoStream.FlushFinalBlock();

            var cipherBytes = memoryStream.ToArray();

            memoryStream.Close();
            cryptoStream.Close();

            // Base64Url leaves out '+', '/' and '=' padding, so the result can go into a URL or
            // query string without escaping.
            return Base64UrlEncoder.Encode(cipherBytes);
        }
        #endregion

        #region DecryptString(string inputText)
        /// <summary>
        /// 텍스트  복호화
        /// </summary>
        /// <param name="inputText"></param>
        /// <returns></returns>
        public static string DecryptString(string inputText)
        {
            try
            {
                // Null, empty or whitespace input gives an empty string. Null is returned only
                // when the catch below handles an error.
                if (string.IsNullOrWhiteSpace(inputText))
                {
                    return string.Empty;
                }

                // The input may have been URL-encoded more than once, so it is decoded again until
                // no '%' is left. The loop also stops when a pass changes nothing, such as a lone
                // '%' that UrlDecode leaves as it is.
                while (inputText.Contains("%"))
                {
                    var tempText = HttpUtility.UrlDecode(inputText);

                    if (tempText == inputText)
                    {
                        break;
                    }

                    inputText = tempText;
                }

                var rijndaelCipher = new RijndaelManaged();
                var plainText = Base64UrlEncoder.DecodeBytes(inputText);
                var salt = Encoding.ASCII.GetBytes(Password.Length.ToString());
                var secretKey = new PasswordDeriveBytes(Password, salt);
                var decryptor = rijndaelCipher.CreateDecryptor(secretKey.GetBytes(32), secretKey.GetBytes(16));
                var memoryStream = new MemoryStream(plainText);
                var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read);
                // Padding only adds bytes on encryption, so a buffer the size of the cipher text
                // is large enough for the plain text.
                var plainTextBytes = new byte[plainText.Length];
                var decryptedLength = cryptoStream.Read(plainTextBytes, 0, plainTextBytes.Length);

                memoryStream.Close();
                cryptoStream.Close();

                // Only the first decryptedLength bytes are decoded, which drops the unused end of
                // the larger buffer.
                return Encoding.Unicode.GetString(plainTextBytes, 0, decryptedLength);
            }
            catch (Exception ex)
            {
                // Any failure, such as malformed Base64Url or data made with another key, is
                // logged and reported to the caller as null.
                LogService.Instance.Error(ex);

                return null;
            }
        }
        #endregion
    }
}
