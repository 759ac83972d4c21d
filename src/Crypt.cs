/*
 * Encrypts and decrypts text with Triple DES, producing Base64 output. Both methods rebuild the
 * same 16-byte key on every call from the MD5 hash of the UTF-8 bytes of llave, and use ECB mode
 * with PKCS7 padding. DecryptString only reverses EncryptString while llave and these settings
 * stay identical. Any failure inside the try returns an empty string rather than an exception.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Rensatix.Utilitarios
{
    public class Crypt
    {
        /// <summary>
        /// Both methods hash this value into the key, so changing it makes every stored ciphertext
        /// undecryptable.
        /// </summary>
        private const string llave = "REPLACE_WITH_ENCRYPTION_KEY";

        public string EncryptString(string Message)
        {
            string EncryptString = string.Empty;
            byte[] Results = null;

            System.Text.UTF8Encoding utf8 = new System.Text.UTF8Encoding();
            TripleDESCryptoServiceProvider TDESAlgorithm = null;
            MD5CryptoServiceProvider HashProvider = null;

            try
            {
                HashProvider = new MD5CryptoServiceProvider();
                // MD5 gives 16 bytes, which TripleDES accepts as a two-part key.
                byte[] TDESKey = HashProvider.ComputeHash(utf8.GetBytes(llave));

                TDESAlgorithm = new TripleDESCryptoServiceProvider();
                TDESAlgorithm.Key = TDESKey;
                // ECB needs no IV, and equal 8-byte plaintext blocks give equal ciphertext blocks.
                TDESAlgorithm.Mode = CipherMode.ECB;
                TDESAlgorithm.Padding = PaddingMode.PKCS7;

                byte[] DataToEncrypt = utf8.GetBytes(Message);

                ICryptoTransform Encryptor = TDESAlgorithm.CreateEncryptor();
                // PKCS7 pads to whole 8-byte blocks: a 5-byte message becomes 8 bytes (12 Base64
                // characters), and an empty message still becomes one full 8-byte block.
                Results = Encryptor.TransformFinalBlock(DataToEncrypt, 0, DataToEncrypt.Length);
            }
            catch
            {
                EncryptString = string.Empty;
            }
            finally
            {
                TDESAlgorithm.Clear();
                HashProvider.Clear();
            }

            // Results stays null after any exception, so the empty string is returned.
            if (Results != null)
                EncryptString = Convert.ToBase64String(Results);

            return EncryptString;
        }

        public string DecryptString(string Message)
        {
            string DecryptString = string.Empty;
            byte[] Results = null;

            System.Text.UTF8Encoding utf8 = new System.Text.UTF8Encoding();
            MD5CryptoServiceProvider HashProvider = null;
            TripleDESCryptoServiceProvider TDESAlgorithm = null;

            //fix for some rare problems with replaced "+" spaces
            Message = Message.Replace(" ", "+");

            try
            {
                HashProvider = new MD5CryptoServiceProvider();
                byte[] TDESKey = HashProvider.ComputeHash(utf8.GetBytes(llave));

                TDESAlgorithm = new TripleDESCryptoServiceProvider();
                TDESAlgorithm.Key = TDESKey;
                TDESAlgorithm.Mode = CipherMode.ECB;
                TDESAlgorithm.Padding = PaddingMode.PKCS7;

                byte[] DataToDecrypt = Convert.FromBase64String(Message);

                ICryptoTransform decryptor = TDESAlgorithm.CreateDecryptor();
                // Invalid Base64, a different key or corrupted data throws here and yields an
                // empty string, the same result as decrypting an encrypted empty message.
                Results = decryptor.TransformFinalBlock(DataToDecrypt, 0, DataToDecrypt.Length);
            }
            catch
            {
                DecryptString = string.Empty;
            }
            finally
            {
                TDESAlgorithm.Clear();
                HashProvider.Clear();
            }

            if (Results != null)
                DecryptString = utf8.GetString(Results);

            return DecryptString;
        }
    }
}
