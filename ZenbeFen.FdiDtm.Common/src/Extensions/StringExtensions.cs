using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Security;
using System.Security.Cryptography;
using System.Runtime.InteropServices;

namespace ZenbeFen.FdiDtm.Common.Extensions
{
    /// <summary>
    /// Provides extension methods for <see cref="String"/>.
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// Determines whether this instance contains the specified part.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="part">The part.</param>
        /// <param name="options">The options.</param>
        /// <returns>
        ///   <c>true</c> if the source contains the specified part; otherwise, <c>false</c>.
        /// </returns>
        public static bool Contains(this string source, string part, StringComparison options)
        {
            return source.IndexOf(part, options) >= 0;
        }

        /// <summary>
        /// Formats a hexadecimal number specified in a string, to a format internally used by this library.
        /// </summary>
        /// <param name="source">The source (may already be in correct format).</param>
        /// <returns>The formatted number or the source itself.</returns>
        public static string FormatNumberHex(this string source)
        {
            // Every "0x" is removed, then the rest is read as hex; "0x00ff" and "ff" both become
            // "0xFF". Non-hex input is returned unchanged.
            if (Int64.TryParse(source.Replace("0x", ""),
                System.Globalization.NumberStyles.HexNumber,
                System.Globalization.NumberFormatInfo.InvariantInfo, out Int64 value))
            {
                return $"0x{value:X}";
            }
            return source;
        }

        /// <summary>
        /// Replaces invalid XML chars.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="replacement">The replacement.</param>
        /// <returns>The value with all invalid XML chars replaced.</returns>
        public static string ReplaceInvalidXmlCharsBy(this string value, string replacement)
        {
            if (value == null)
            {
                return value;
            }
            return InvalidXmlChars.Replace(value, replacement);
        }

        /// <summary>
        /// version pattern.
        /// Access via <see cref="ToMajorVersion"/> instead.
        /// </summary>
        private static readonly Regex MajorVersionRegex = new Regex(@"^\s*(\d+)",
                RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.IgnorePatternWhitespace | RegexOptions.CultureInvariant);

        /// <summary>
        /// Invalids the XML chars.
        /// </summary>
        private static readonly Regex InvalidXmlChars = new Regex(@"[\u0000-\u0008\u000B\u000C\u000E-\u001F\u007F\uFFFE-\uFFFF]|[\uD800-\uDBFF](?![\uDC00-\uDFFF])|(?<![\uD800-\uDBFF])[\uDC00-\uDFFF]",
                RegexOptions.Compiled | RegexOptions.IgnorePatternWhitespace);

        /// <summary>
        /// Converts an arbitrary version string to the major version.
        /// </summary>
        /// <param name="version">The source version.</param>
        /// <returns>The major version or the source <see cref="string"/> itself.</returns>
        public static string ToMajorVersion(this string version)
        {
            // Takes leading digits after optional whitespace, so " 12.3" gives "12"; input without
            // leading digits is returned as is.
            var match = MajorVersionRegex.Match(version);
            if (match.Success)
            {
                return match.Groups[1].Value;
            }

            return version;
        }

        /// <summary>
        /// Determines whether two string are equal ignoring the case.
        /// </summary>
        /// <param name="s1">S1.</param>
        /// <param name="s2">S2.</param>
        /// <returns>
        ///   <c>true</c> if the specified S1 is equal ignore case; otherwise, <c>false</c>.
        /// </returns>
        public static bool EqualIgnoreCase(this string s1, string s2)
        {
            // Null compares equal only to null.
            return String.Equals(s1, s2, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Generate random bytes for salt and initialization vector.
        /// </summary>
        /// <param name="length">The number of bytes.</param>
        /// <returns>The random bytes.</returns>
        private static byte[] GenerateRandomBytes(int length)
        {
            var bytes = new byte[length];
            using (var rngCsp = new RNGCryptoServiceProvider())
            {
                rngCsp.GetBytes(bytes);
            }
            return bytes;
        }

        /// <summary>
        /// Read bytes from a stream.
        /// </summary>
        /// <param name="stream">The stream.</param>
        /// <param name="length">The number of bytes.</param>
        /// <returns>The bytes read.</returns>
        private static byte[] ReadBytes(Stream stream, int length)
        {
            var bytes = new byte[length];
            stream.Read(bytes, 0, length);
            return bytes;
        }

        /// <summary>
        /// helper to extract a secure string.
        /// </summary>
        private static void ExtractSecureString(SecureString str, Action<string> action)
        {
            // The decoded text lives in a managed string only for the duration of the callback;
            // the unmanaged copy is zeroed and freed in the finally block.
            var ptr = IntPtr.Zero;
            string insecure = String.Empty;
            GCHandle pinned = GCHandle.Alloc(insecure, GCHandleType.Pinned);
            try
            {
                // we use SecureStringToGlobalAllocUnicode instead of SecureStringToGlobalAllocAnsi
                // because .NET (the CLR) stores strings in UTF-16 LE encoding internally anyway
                // therefore using any other encoding would end up in SecureStringToGlobalAllocAnsi, inefficiently
                // doing the convertion from UTF-16 LE to ANSI, while SecureStringToGlobalAllocUnicode
                // is just a copy operation
                ptr = Marshal.SecureStringToGlobalAllocUnicode(str);
                insecure = Marshal.PtrToStringUni(ptr);
                action(insecure);
            }
            finally
            {
                insecure = null;
                pinned.Free();

                if (ptr != IntPtr.Zero)
                {
                    Marshal.ZeroFreeGlobalAllocUnicode(ptr);
                }
            }

        }

        /// <summary>
        /// check equality of 2 <see cref="SecureString"/>
        /// </summary>
        /// <param name="str">The first secure string.</param>
        /// <param name="other">The second secure string.</param>
        /// <returns><c>true</c> if both contain the same text; otherwise, <c>false</c>.</returns>
        public static bool IsEqual(this SecureString str, SecureString other)
        {
            bool isEqual = false;

            // Both strings are decoded one inside the other so each plaintext exists only while
            // the comparison runs.
            ExtractSecureString(str, x =>
            {
                ExtractSecureString(other, y =>
                {
                    isEqual = x.Equals(y);
                });
            });

            return isEqual;
        }

        /// <summary>
        /// Encrypt a secure string with a specified key.
        /// </summary>
        /// <param name="data">data to encrypt</param>
        /// <param name="key">password used to encrypt</param>
        /// <returns>A base64-encoded encrypted string</returns>
        public static string Encrypt(this SecureString data, SecureString key)
        {
            // Output layout is salt, then IV, then ciphertext, each of salt and IV one block long
            // (16 bytes for the default 128-bit block); Decrypt reads them in that order.
            byte[] salt;
            var aesAlg = new RijndaelManaged();
            int blockSize = aesAlg.BlockSize / 8;
            try
            {
                using (var ms = new MemoryStream())
                {
                    // create salt and save it
                    salt = GenerateRandomBytes(blockSize);
                    ms.Write(salt, 0, blockSize);

                    // create iv and save it
                    var iv = GenerateRandomBytes(blockSize);
                    ms.Write(iv, 0, blockSize);

                    // extract the key
                    ExtractSecureString(key, insecure =>
                    {
                        // derive key
                        using (var deriveBytes = new Rfc2898DeriveBytes(insecure, salt, 1000))
                        {
                            aesAlg.Key = deriveBytes.GetBytes(aesAlg.KeySize / 8);
                        }
                    });

                    aesAlg.IV = iv;

                    // extract the data and encrypt it
                    using (var encryptor = aesAlg.CreateEncryptor())
                    {
                        // Disposing the writer and crypto stream flushes the final padded block
                        // into the memory stream, so ToArray must come after these blocks close.
                        using (var cryptoStream = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
                        {
                            using (var cryptoWriter = new StreamWriter(cryptoStream))
                            {
                                // Characters are written one by one to avoid building a second
                                // plaintext string; the writer encodes them as UTF-8.
                                ExtractSecureString(data, insecure =>
                                {
                                    foreach (var c in insecure)
                                    {
                                        cryptoWriter.Write(c);
                                    }
                                });
                            }
                        }
                    }

                    return Convert.ToBase64String(ms.ToArray());
                }
            }
            finally
            {
                // Clear wipes the key and IV from the algorithm object even when encryption fails.
                aesAlg.Clear();
            }
        }

        /// <summary>
        /// Decrypt a string with a specified key.
        /// </summary>
        /// <param name="str">string to decrypt</param>
        /// <param name="key">password used to encrypt</param>
        /// <returns>The decrypted <see cref="SecureString"/></returns>
        public static SecureString Decrypt(this string str, SecureString key)
        {
            // Expects the salt, IV and ciphertext layout written by Encrypt and the same password;
            // a wrong key usually surfaces as a CryptographicException on padding.
            byte[] salt;
            var aesAlg = new RijndaelManaged();
            int blockSize = aesAlg.BlockSize / 8;
            var decrypted = new SecureString();
            try
            {
                using (var ms = new MemoryStream(Convert.FromBase64String(str)))
                {
                    // read the salt
                    salt = ReadBytes(ms, blockSize);

                    // extract the key
                    ExtractSecureString(key, insecure =>
                    {
                        // derive key
                        using (var deriveBytes = new Rfc2898DeriveBytes(insecure, salt, 1000))
                        {
                            aesAlg.Key = deriveBytes.GetBytes(aesAlg.KeySize / 8);
                        }
                    });

                    // read the iv
                    aesAlg.IV = ReadBytes(ms, blockSize);

                    // decrypt the data
                    using (var decryptor = aesAlg.CreateDecryptor())
                    {
                        using (var cryptoStream = new CryptoStream(ms, decryptor, CryptoStreamMode.Read))
                        {
                            using (var cryptoReader = new StreamReader(cryptoStream))
                            {
                                while (!cryptoReader.EndOfStream)
                                {
                                    // Chars are appended one at a time so the plaintext never
                                    // forms a managed string; the result is made read-only before
                                    // return.
                                    decrypted.AppendChar((char)cryptoReader.Read());
                                }
                                decrypted.MakeReadOnly();
                                return decrypted;
                            }
                        }
                    }
                }
            }
            finally
            {
                aesAlg.Clear();
            }
        }
    }

}
