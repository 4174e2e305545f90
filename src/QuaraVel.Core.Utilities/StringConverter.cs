/*
 * Turns a hyphen-separated hex string back into text by RSA-decrypting its bytes with the key held
 * in the container named by key.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace QuaraVel.Core.Utilities
{
    public static class StringConverter
    {
        #region Conversion Extensions

        public static string ConvertFrom(this string txt, string key)
        {
            if (string.IsNullOrEmpty(txt))
                throw new ArgumentException("An empty string value cannot be converted.");
            if (string.IsNullOrEmpty(key))
                throw new ArgumentException("Cannot convert using an empty key. Please supply a key.");

            var _cspp = new CspParameters { KeyContainerName = key };
            // The named container is opened, or created with a new key if absent, and kept after
            // use.
            var _rsa = new RSACryptoServiceProvider(_cspp) { PersistKeyInCsp = true };


            // Each hyphen-separated token is parsed as hex, so "0A-FF" yields bytes 10 and 255.
            byte[] _bytes = Array.ConvertAll<string, byte>(txt.Split(new string[] { "-" }, StringSplitOptions.None), s => Convert.ToByte(byte.Parse(s, System.Globalization.NumberStyles.HexNumber)));
            // false selects PKCS#1 v1.5 padding rather than OAEP.
            byte[] plaintextBytes = _rsa.Decrypt(_bytes, false);
            return Encoding.UTF8.GetString(plaintextBytes);
        }
        #endregion
    }
}
