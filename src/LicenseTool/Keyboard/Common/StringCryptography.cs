/*
 * Turns text into Base64 DES ciphertext and back. The key and IV are derived on every call from a
 * fixed passphrase and salt through Rfc2898DeriveBytes, so identical input always gives identical
 * output and either decrypt method can read any Encrypt result. Encrypt writes the value followed
 * by a line terminator. Decrypt stops at the first CR or LF and DecryptToString reads one line, so
 * the terminator marks the end of the text and a value holding a line break comes back cut at it.
 * Selected library errors are rewrapped as CryptographicException. MakeDisplayPassword decrypts
 * only to count characters.
 */
using System;
using System.IO;
using System.Security;
using System.Security.Cryptography;
using System.Runtime.InteropServices;

namespace Bririvia.Keyboard.Common
{
    /// <summary>
    /// 文字列を暗号化・複合化する
    /// </summary>
    /// <example>
    /// <code>
    /// string s = "暗号化する文字列";
    /// //暗号化する
    /// string es = StringCryptography.Encrypt(s);
    /// //複合化する
    /// string ds = StringCryptography.Decrypt(es);
    /// </code>
    /// </example>
    public static class StringCryptography
    {
        /// <summary>
        /// 文字列を暗号化する
        /// </summary>
        /// <param name="value">暗号化する文字列</param>
        /// <returns>暗号化された文字列</returns>
        public static string Encrypt(string value)
        {
            //空のときは、nullでなく、String.Emptyを返す
            if (String.IsNullOrEmpty(value))
            {
                // Empty ciphertext also maps back to empty in both decrypt methods, so an empty
                // value round-trips without DES being involved.
                return String.Empty;
            }

            // Every resource starts as null so the finally block can tell which ones were actually
            // created before a failure.
            DESCryptoServiceProvider desProvider = null;
            MemoryStream ms = null;
            CryptoStream encStreem = null;
            StreamWriter sw = null;
            string encryptValue = String.Empty;

            try
            {
                desProvider = CreateDESCryptoServiceProvider();

                //暗号化するためのストリームを構築する
                ms = new MemoryStream();
                // In write mode the CryptoStream encrypts bytes as they pass through and sends the
                // result into ms.
                encStreem = new CryptoStream(ms, desProvider.CreateEncryptor(),
                    CryptoStreamMode.Write);
                // StreamWriter's default UTF-8 encoding decides the plain bytes, and the decrypt
                // methods' StreamReader reads them back with its default encoding.
                sw = new StreamWriter(encStreem);

                //CryptoStreamに書き込む
                sw.WriteLine(value);
                //ストリームをフラッシュしてバッファの内容をBase64エンコードする
                sw.Flush();
                // FlushFinalBlock pads and encrypts the last partial block; reading ms before this
                // call would leave that block out of the result.
                encStreem.FlushFinalBlock();

                encryptValue = Convert.ToBase64String(ms.ToArray());
            }
            catch (ArgumentException ex)
            {
                // Only these four exception types are rewrapped; a CryptographicException raised
                // by DES itself already has the target type and passes through as is.
                throw new CryptographicException("エラー", ex);
            }
            catch (IOException ex)
            {
                throw new CryptographicException("エラー", ex);
            }
            catch (ObjectDisposedException ex)
            {
                throw new CryptographicException("エラー", ex);
            }
            catch (NotSupportedException ex)
            {
                throw new CryptographicException("エラー", ex);
            }
            finally
            {
                // Resources close in reverse order of creation; closing sw also closes the streams
                // beneath it, and the later Close calls on already closed streams have no effect.
                if (sw != null)
                {
                    sw.Close();
                    sw = null;
                }
                if (encStreem != null)
                {
                    encStreem.Close();
                    encStreem = null;
                }
                if (ms != null)
                {
                    ms.Close();
                    ms = null;
                }
                if (desProvider != null)
                {
                    // Clear releases the provider and its key material; every method in this class
                    // ends with the same cleanup.
                    desProvider.Clear();
                    desProvider = null;
                }
            }

            return encryptValue;
        }

        /// <summary>
        /// 文字列を暗号化する
        /// </summary>
        /// <param name="value">暗号化する文字列</param>
        /// <returns>暗号化された文字列</returns>
        public static string Encrypt(SecureString value)
        {
            //空のときは、nullでなく、String.Emptyを返す
            if (value == null || value.Length <= 0)
            {
                // A null SecureString is treated like an empty one instead of throwing.
                return String.Empty;
            }

            IntPtr ptr = IntPtr.Zero;
            Char[] charArray = null;
            DESCryptoServiceProvider desProvider = null;
            MemoryStream ms = null;
            CryptoStream encStreem = null;
            StreamWriter sw = null;
            string encryptValue = String.Empty;

            try
            {
                desProvider = CreateDESCryptoServiceProvider();

                //暗号化するためのストリームを構築する
                ms = new MemoryStream();
                encStreem = new CryptoStream(ms, desProvider.CreateEncryptor(),
                    CryptoStreamMode.Write);
                sw = new StreamWriter(encStreem);

                // The secret is copied into an unmanaged UTF-16 buffer and from there into a char
                // array, so it never becomes a managed string.
                ptr = Marshal.SecureStringToCoTaskMemUnicode(value);
                charArray = new char[value.Length];
                Marshal.Copy(ptr, charArray, 0, charArray.Length);

                //CryptoStreamに書き込む
                sw.WriteLine(charArray);
                //ストリームをフラッシュしてバッファの内容をBase64エンコードする
                sw.Flush();
                encStreem.FlushFinalBlock();

                encryptValue = Convert.ToBase64String(ms.ToArray());
            }
            catch (ArgumentException ex)
            {
                throw new CryptographicException("エラー", ex);
            }
            catch (IOException ex)
            {
                throw new CryptographicException("エラー", ex);
            }
            catch (ObjectDisposedException ex)
            {
                throw new CryptographicException("エラー", ex);
            }
            catch (NotSupportedException ex)
            {
                throw new CryptographicException("エラー", ex);
            }
            finally
            {
                // Both plain copies are wiped: the unmanaged buffer is zeroed before it is freed
                // and the array is overwritten with NULs, even when encryption failed.
                if (ptr != IntPtr.Zero)
                {
                    Marshal.ZeroFreeCoTaskMemUnicode(ptr);
                }
                if (charArray != null)
                {
                    for (int i = 0; i < charArray.Length; i++)
                    {
                        charArray[i] = '\0';
                    }
                }
                if (sw != null)
                {
                    sw.Close();
                    sw = null;
                }
                if (encStreem != null)
                {
                    encStreem.Close();
                    encStreem = null;
                }
                if (ms != null)
                {
                    ms.Close();
                    ms = null;
                }
                if (desProvider != null)
                {
                    desProvider.Clear();
                    desProvider = null;
                }
            }

            return encryptValue;
        }

        /// <summary>
        /// 文字列を複合化する
        /// </summary>
        /// <param name="value">暗号化された文字列</param>
        /// <returns>複合化された文字列</returns>
        public static SecureString Decrypt(string value)
        {
            // The result is created before the empty check so that empty input yields an empty
            // SecureString, never null.
            SecureString decryptValue = new SecureString();

            //空のときは、nullでなく、空のSecureStringを返す
            if (String.IsNullOrEmpty(value))
            {
                return decryptValue;
            }

            DESCryptoServiceProvider desProvider = null;
            MemoryStream ms = null;
            CryptoStream decStremm = null;
            StreamReader sr = null;

            try
            {
                //Base64でエンコードされた文字列をBase64で文字列から、8ビットの符号なし整数型の配列に変換する
                byte[] encrypt = Convert.FromBase64String(value);

                desProvider = CreateDESCryptoServiceProvider();

                //符号なし整数型の配列からMemoryStreamを作成
                ms = new MemoryStream(encrypt);
                decStremm = new CryptoStream(ms, desProvider.CreateDecryptor(),
                    CryptoStreamMode.Read);
                sr = new StreamReader(decStremm);

                // Characters are read one at a time into the SecureString, so the plain text never
                // exists as a managed string. Reading ends at the end of the stream or at the CR
                // or LF that Encrypt's WriteLine appended. For example, ciphertext of "ab"
                // decrypts to a, b and the line terminator, and only "ab" is kept.
                int ch = sr.Read();
                while (ch != -1 && ch != '\r' && ch != '\n')
                {
                    decryptValue.AppendChar((char)ch);
                    ch = sr.Read();
                }
            }
            catch (ArgumentException ex)
            {
                throw new CryptographicException("エラー", ex);
            }
            catch (FormatException ex)
            {
                throw new CryptographicException("エラー", ex);
            }
            catch (IOException ex)
            {
                throw new CryptographicException("エラー", ex);
            }
            finally
            {
                if (sr != null)
                {
                    sr.Close();
                    sr = null;
                }
                if (decStremm != null)
                {
                    decStremm.Close();
                    decStremm = null;
                }
                if (ms != null)
                {
                    ms.Close();
                    ms = null;
                }
                if (desProvider != null)
                {
                    desProvider.Clear();
                    desProvider = null;
                }
            }

            return decryptValue;
        }

        /// <summary>
        /// 文字列を複合化する
        /// </summary>
        /// <param name="value">暗号化された文字列</param>
        /// <returns>複合化された文字列</returns>
        public static string DecryptToString(string value)
        {
            string decryptValue = String.Empty;

            //空のときは、nullでなく、String.Emptyを返す
            if (String.IsNullOrEmpty(value))
            {
                return decryptValue;
            }

            DESCryptoServiceProvider desProvider = null;
            MemoryStream ms = null;
            CryptoStream decStremm = null;
            StreamReader sr = null;

            try
            {
                //Base64でエンコードされた文字列をBase64で文字列から、8ビットの符号なし整数型の配列に変換する
                byte[] encrypt = Convert.FromBase64String(value);

                desProvider = CreateDESCryptoServiceProvider();

                //符号なし整数型の配列からMemoryStreamを作成
                ms = new MemoryStream(encrypt);
                decStremm = new CryptoStream(ms, desProvider.CreateDecryptor(),
                    CryptoStreamMode.Read);
                sr = new StreamReader(decStremm);

                //復号化された文字列を取得する
                decryptValue = sr.ReadLine();
            }
            catch (ArgumentException ex)
            {
                throw new CryptographicException("エラー", ex);
            }
            catch (FormatException ex)
            {
                throw new CryptographicException("エラー", ex);
            }
            catch (IOException ex)
            {
                throw new CryptographicException("エラー", ex);
            }
            finally
            {
                if (sr != null)
                {
                    sr.Close();
                    sr = null;
                }
                if (decStremm != null)
                {
                    decStremm.Close();
                    decStremm = null;
                }
                if (ms != null)
                {
                    ms.Close();
                    ms = null;
                }
                if (desProvider != null)
                {
                    desProvider.Clear();
                    desProvider = null;
                }
            }

            return decryptValue;
        }

        /// <summary>
        /// Builds a fresh provider on each call and caches nothing, so the methods share no mutable
        /// state.
        /// </summary>
        private static DESCryptoServiceProvider CreateDESCryptoServiceProvider()
        {
            // The passphrase and s_salt feed Rfc2898DeriveBytes with its default iteration count;
            // changing either one changes both key and IV, so text encrypted before the change
            // would no longer decrypt.
            string passPhrase = "YOUR_PASSPHRASE";

            //Rfc2898DeriveBytesオブジェクトを作成する
            Rfc2898DeriveBytes deriveBytes = new Rfc2898DeriveBytes(passPhrase,
                s_salt);
            //DESCryptoServiceProviderオブジェクトを作成する
            DESCryptoServiceProvider desProvider = new DESCryptoServiceProvider();
            //パスワードから共有キーと初期化ベクタを作成
            desProvider.Key = deriveBytes.GetBytes(desProvider.KeySize / 8);
            // Successive GetBytes calls continue one derived byte stream. DES has a 64-bit key
            // size and a 64-bit block size, so the key takes the first 8 bytes and the IV the next
            // 8. Swapping these two lines would change both values and make existing ciphertext
            // undecryptable.
            desProvider.IV = deriveBytes.GetBytes(desProvider.BlockSize / 8);

            return desProvider;
        }

        #region Public Method

        /// <summary>
        /// Returns a placeholder of one tab per decrypted character, so a password's length can be
        /// shown without its text; for example, ciphertext of "secret" yields six tabs. Unlike the
        /// other methods, null or empty input returns null rather than an empty string, and invalid
        /// ciphertext throws CryptographicException from Decrypt.
        /// </summary>
        public static string MakeDisplayPassword(string encryptedPassword)
        {
            if (!String.IsNullOrEmpty(encryptedPassword))
            {
                System.Security.SecureString sstr = StringCryptography.Decrypt(encryptedPassword);
                int length = sstr.Length;

                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                for (int i = 0; i < length; i++)
                {
                    sb.Append('\t');
                }

                return sb.ToString();
            }

            return null;
        }

        #endregion

        /// <summary>
        /// The salt is 8 bytes long, the shortest salt this Rfc2898DeriveBytes constructor accepts.
        /// </summary>
        private static byte[] s_salt = new byte[]
        {
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00
        };
    }
}
