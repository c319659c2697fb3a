/*
 * Turns a string into Base64 text of its DES encryption and back again, for install information.
 * Both public methods build a fresh DES provider through CreateDESCryptoServiceProvider. That
 * provider's key and IV come from a fixed passphrase and salt, so every call uses the same pair
 * and Encrypt output always decrypts in DecryptToString. Encrypt writes the text plus a line break
 * through a StreamWriter over a CryptoStream, and DecryptToString reads the first line back.
 * Argument and stream errors raised on the way are rewrapped as CryptographicException carrying
 * the Caption message.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace Bririvia.Keyboard.Common
{
    /// <summary>暗号化用のクラス（インストール情報ファイル用）</summary>
    public static class InstallStringCryptography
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
            // Null and empty input short-circuit to an empty string, so no ciphertext is ever
            // produced for empty text; DecryptToString maps empty back to empty the same way.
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
                // Each call builds its own provider and clears it in the finally block, so no
                // cipher state is shared between calls.
                des = CreateDESCryptoServiceProvider();
                memStream = new MemoryStream();
                cryStream = new CryptoStream(memStream, des.CreateEncryptor(), CryptoStreamMode.Write);
                writer = new StreamWriter(cryStream);
                // WriteLine appends a line terminator after the text, and DecryptToString uses
                // ReadLine to strip it again; text that contains its own line break comes back cut
                // at the first one.
                writer.WriteLine(value);
                // Flush must come first so characters held in the writer's buffer reach the
                // CryptoStream. FlushFinalBlock then pads and writes the last DES block; without
                // it, ToArray would miss the tail of the ciphertext.
                writer.Flush();
                cryStream.FlushFinalBlock();
                // ToArray copies every byte written so far, and Base64 makes the binary ciphertext
                // storable as text. Because the key and IV are fixed, the same input always yields
                // the same output.
                ret = Convert.ToBase64String(memStream.ToArray());
            }
            catch (ArgumentException ex)
            {
                // Only these four exception types are converted. A CryptographicException raised
                // by the cipher itself passes through unchanged, and any other type escapes
                // unwrapped.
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
                // Resources are released in reverse order of creation. The null checks cover a
                // failure partway through the try block, when later objects were never created.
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
                // Malformed Base64 throws FormatException here, and it is rewrapped below. Bytes
                // that were not produced by Encrypt can instead fail in the decryptor with a
                // CryptographicException, which propagates as is.
                byte[] src = Convert.FromBase64String(value);

                des = CreateDESCryptoServiceProvider();
                memStream = new MemoryStream(src);
                cryStream = new CryptoStream(memStream, des.CreateDecryptor(), CryptoStreamMode.Read);
                reader = new StreamReader(cryStream);
                // ReadLine returns the first line without its terminator, which undoes the line
                // break Encrypt added.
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
            // Rfc2898DeriveBytes gives the same output for the same passphrase and salt, so every
            // provider built here has the same key and IV.
            string pass = "PLACEHOLDER_PASSPHRASE";
            Rfc2898DeriveBytes deriveBytes = new Rfc2898DeriveBytes(pass, s_salt);
            DESCryptoServiceProvider des = new DESCryptoServiceProvider();
            // GetBytes continues from where the previous call stopped. The DES KeySize is 64 bits,
            // so the first 8 derived bytes become the key, and the next 8 (BlockSize 64 / 8)
            // become the IV.
            des.Key = deriveBytes.GetBytes(des.KeySize / 8);
            des.IV = deriveBytes.GetBytes(des.BlockSize / 8);

            return des;
        }
    }
}
