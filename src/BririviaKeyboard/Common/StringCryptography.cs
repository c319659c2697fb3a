/*
 * Encrypts strings and SecureString values to Base64 DES ciphertext, decrypts them back to either
 * form, and builds a masked display string for a stored password. Each public method creates its
 * own DES provider via CreateDESCryptoServiceProvider. Its key and IV are deterministic, so output
 * from either Encrypt overload is readable by both decrypt methods. Plaintext is written as one
 * line and read back up to the first line break. The SecureString paths wipe their unmanaged and
 * char-array copies in finally blocks, and Decrypt rebuilds a SecureString one character at a time
 * without creating a managed string. MakeDisplayPassword decrypts only to learn the length.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.IO;
using System.Security;
using System.Runtime.InteropServices;

namespace Bririvia.Keyboard.Common
{
    /// <summary>暗号化用のクラス</summary>
    public static class StringCryptography
    {
        /// <summary>例外メッセージ</summary>
        private const string Caption = "エラー";

        /// <summary>SALT 用の値</summary>
        private static byte[] s_salt = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 };

        /// <summary>文字列を暗号化する。</summary>
        /// <param name="value">暗号化対象の文字列</param>
        /// <returns>暗号化された文字列</returns>
        public static string Encrypt(string value)
        {
            // Null or empty input returns an empty string rather than ciphertext, and both decrypt
            // methods map empty input back to an empty result.
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }

            DESCryptoServiceProvider des = null;
            MemoryStream memStream = null;
            CryptoStream cryStream = null;
            StreamWriter writer = null;
            string ret = string.Empty;

            try
            {
                des = CreateDESCryptoServiceProvider();
                memStream = new MemoryStream();
                cryStream = new CryptoStream(memStream, des.CreateEncryptor(), CryptoStreamMode.Write);
                writer = new StreamWriter(cryStream);
                // The appended line terminator marks the end of the plaintext for Decrypt and
                // DecryptToString, which both stop at the first CR or LF.
                writer.WriteLine(value);
                // The writer's buffered characters must reach the CryptoStream before the final
                // padded block is written; otherwise the ciphertext would be truncated.
                writer.Flush();
                cryStream.FlushFinalBlock();
                ret = Convert.ToBase64String(memStream.ToArray());
            }
            catch (ArgumentException ex)
            {
                // These four types are rewrapped with Caption as the message. A
                // CryptographicException from the cipher passes through as is.
                throw new CryptographicException(Caption, ex);
            }
            catch (IOException ex)
            {
                throw new CryptographicException(Caption, ex);
            }
            catch (ObjectDisposedException ex)
            {
                throw new CryptographicException(Caption, ex);
            }
            catch (NotSupportedException ex)
            {
                throw new CryptographicException(Caption, ex);
            }
            finally
            {
                // Objects are closed in reverse order of creation, and the null checks handle a
                // failure that happens before later objects exist.
                if (writer != null)
                {
                    writer.Close();
                    writer = null;
                }

                if (cryStream != null)
                {
                    cryStream.Close();
                    cryStream = null;
                }

                if (memStream != null)
                {
                    memStream.Close();
                    memStream = null;
                }

                if (des != null)
                {
                    des.Clear();
                    des = null;
                }
            }

            return ret;
        }

        /// <summary>安全な文字列を暗号化する。</summary>
        /// <param name="value">暗号化対象の文字列</param>
        /// <returns>暗号化された文字列</returns>
        public static string Encrypt(SecureString value)
        {
            // A null SecureString and a zero-length one both give an empty string, matching the
            // string overload.
            if ((value == null) || (value.Length <= 0))
            {
                return string.Empty;
            }

            IntPtr ptr = IntPtr.Zero;
            char[] buffer = null;
            DESCryptoServiceProvider des = null;
            MemoryStream memStream = null;
            CryptoStream cryStream = null;
            StreamWriter writer = null;
            string ret = string.Empty;

            try
            {
                // The streams are created before the unmanaged copy, so if their creation fails,
                // ptr is still IntPtr.Zero and the finally block skips the free.
                des = CreateDESCryptoServiceProvider();
                memStream = new MemoryStream();
                cryStream = new CryptoStream(memStream, des.CreateEncryptor(), CryptoStreamMode.Write);
                writer = new StreamWriter(cryStream);
                // SecureStringToCoTaskMemUnicode places the characters as UTF-16 in unmanaged
                // memory. Marshal.Copy then moves exactly value.Length chars into the managed
                // buffer, leaving out the terminating null.
                ptr = System.Runtime.InteropServices.Marshal.SecureStringToCoTaskMemUnicode(value);
                buffer = new char[value.Length];
                System.Runtime.InteropServices.Marshal.Copy(ptr, buffer, 0, buffer.Length);
                // WriteLine(char[]) writes the same text and terminator as the string overload, so
                // the result decrypts the same way with Decrypt or DecryptToString.
                writer.WriteLine(buffer);
                writer.Flush();
                cryStream.FlushFinalBlock();
                ret = Convert.ToBase64String(memStream.ToArray());
            }
            catch (ArgumentException ex)
            {
                throw new CryptographicException(Caption, ex);
            }
            catch (IOException ex)
            {
                throw new CryptographicException(Caption, ex);
            }
            catch (ObjectDisposedException ex)
            {
                throw new CryptographicException(Caption, ex);
            }
            catch (NotSupportedException ex)
            {
                throw new CryptographicException(Caption, ex);
            }
            finally
            {
                if (ptr != IntPtr.Zero)
                {
                    // ZeroFreeCoTaskMemUnicode zeroes the unmanaged copy before freeing it.
                    System.Runtime.InteropServices.Marshal.ZeroFreeCoTaskMemUnicode(ptr);
                }

                if (buffer != null)
                {
                    // The managed copy is overwritten with zeros too, so the plaintext characters
                    // do not remain in the array after the call.
                    for (int i = 0; i < buffer.Length; i++)
                    {
                        buffer[i] = (char)0;
                    }
                }

                if (writer != null)
                {
                    writer.Close();
                    writer = null;
                }

                if (cryStream != null)
                {
                    cryStream.Close();
                    cryStream = null;
                }

                if (memStream != null)
                {
                    memStream.Close();
                    memStream = null;
                }

                if (des != null)
                {
                    des.Clear();
                    des = null;
                }
            }

            return ret;
        }

        /// <summary>暗号化された文字列を安全な文字列に戻す。</summary>
        /// <param name="value">【暗号化された値】</param>
        /// <returns>安全な文字列</returns>
        public static SecureString Decrypt(string value)
        {
            // The SecureString is created up front, so null or empty input returns an empty
            // instance rather than null.
            SecureString ret = new SecureString();

            if (string.IsNullOrEmpty(value))
            {
                return ret;
            }

            DESCryptoServiceProvider des = null;
            MemoryStream memStream = null;
            CryptoStream cryStream = null;
            StreamReader reader = null;

            try
            {
                // Invalid Base64 raises FormatException here, and it is rewrapped below.
                byte[] src = Convert.FromBase64String(value);

                des = CreateDESCryptoServiceProvider();
                memStream = new MemoryStream(src);
                cryStream = new CryptoStream(memStream, des.CreateDecryptor(), CryptoStreamMode.Read);
                reader = new StreamReader(cryStream);

                // Characters are read one at a time and appended directly, stopping at end of
                // stream or at the first CR or LF; this mirrors ReadLine without building a
                // managed string. For example, decrypted text "ab" followed by CR LF yields a
                // SecureString of length 2.
                int c = reader.Read();

                while ((c != -1) && (c != '\r') && (c != '\n'))
                {
                    ret.AppendChar((char)c);
                    c = reader.Read();
                }
            }
            catch (ArgumentException ex)
            {
                throw new CryptographicException(Caption, ex);
            }
            catch (FormatException ex)
            {
                throw new CryptographicException(Caption, ex);
            }
            catch (IOException ex)
            {
                throw new CryptographicException(Caption, ex);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                    reader = null;
                }

                if (cryStream != null)
                {
                    cryStream.Close();
                    cryStream = null;
                }

                if (memStream != null)
                {
                    memStream.Close();
                    memStream = null;
                }

                if (des != null)
                {
                    des.Clear();
                    des = null;
                }
            }

            return ret;
        }

        /// <summary>暗号化された文字列を文字列に戻す。</summary>
        /// <param name="value">【暗号化された値】</param>
        /// <returns>复号された文字列</returns>
        public static string DecryptToString(string value)
        {
            string ret = string.Empty;

            if (string.IsNullOrEmpty(value))
            {
                return ret;
            }

            DESCryptoServiceProvider des = null;
            MemoryStream memStream = null;
            CryptoStream cryStream = null;
            StreamReader reader = null;

            try
            {
                byte[] src = Convert.FromBase64String(value);

                des = CreateDESCryptoServiceProvider();
                memStream = new MemoryStream(src);
                cryStream = new CryptoStream(memStream, des.CreateDecryptor(), CryptoStreamMode.Read);
                reader = new StreamReader(cryStream);
                // ReadLine returns the text up to the first line break and drops the terminator
                // that Encrypt appended.
                ret = reader.ReadLine();
            }
            catch (ArgumentException ex)
            {
                throw new CryptographicException(Caption, ex);
            }
            catch (FormatException ex)
            {
                throw new CryptographicException(Caption, ex);
            }
            catch (IOException ex)
            {
                throw new CryptographicException(Caption, ex);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                    reader = null;
                }

                if (cryStream != null)
                {
                    cryStream.Close();
                    cryStream = null;
                }

                if (memStream != null)
                {
                    memStream.Close();
                    memStream = null;
                }

                if (des != null)
                {
                    des.Clear();
                    des = null;
                }
            }

            return ret;
        }

        /// <summary>DESCryptoServiceProvider のインスタンスを生成する。</summary>
        /// <returns>DESCryptoServiceProvider のインスタンス</returns>
        private static DESCryptoServiceProvider CreateDESCryptoServiceProvider()
        {
            // The key and IV depend only on this passphrase and s_salt, so every provider, in
            // every method and on every run, encrypts and decrypts alike.
            string pass = "PLACEHOLDER_PASSPHRASE";
            Rfc2898DeriveBytes deriveBytes = new Rfc2898DeriveBytes(pass, s_salt);
            DESCryptoServiceProvider des = new DESCryptoServiceProvider();
            // Successive GetBytes calls continue the derived stream: the 64-bit DES key takes the
            // first 8 bytes, and the 64-bit block size takes the next 8 as the IV.
            des.Key = deriveBytes.GetBytes(des.KeySize / 8);
            des.IV = deriveBytes.GetBytes(des.BlockSize / 8);

            return des;
        }

        /// <summary>表示用のパスワード（文字列長のタブ文字）を生成する。</summary>
        /// <param name="encryptedPassword">暗号化されたパスワード</param>
        /// <returns>表示用のパスワード</returns>
        public static string MakeDisplayPassword(string encryptedPassword)
        {
            // Null or empty input returns null, unlike the empty results returned by the other
            // methods of this class.
            if (!string.IsNullOrEmpty(encryptedPassword))
            {
                // Decryption is done only to learn the length; a corrupt value throws from Decrypt
                // instead of producing a mask.
                var pass = Decrypt(encryptedPassword);
                int len = pass.Length;
                StringBuilder buffer = new StringBuilder();

                // One tab is appended per character, so a decrypted password of 6 characters gives
                // a string of six tab characters.
                for (int i = 0; i < len; i++)
                {
                    buffer.Append('\t');
                }

                return buffer.ToString();
            }

            return null;
        }
    }
}
