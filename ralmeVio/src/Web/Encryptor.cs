/*
 * Encrypts and decrypts strings with Rijndael, using a key and IV derived by Rfc2898DeriveBytes
 * from the pwd password and salt. Text is encoded as UTF-16 and the ciphertext is carried as
 * Base64. The public methods derive the key material, and the private overloads run the cipher
 * through a CryptoStream into memory. Its output cannot be read by EncryptDecrypt, nor the
 * reverse.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace ralmeVio.Web
{
    public class Encryptor
    {
        static string pwd = "ENCRYPTION_PASSWORD_PLACEHOLDER";
        static byte[] salt = new byte[]  {
    0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
    0x00, 0x00, 0x00, 0x00, 0x00 };

        public static string Decrypt(string cipherText)
        {
            byte[] cipherBytes = Convert.FromBase64String(cipherText);
            // GetBytes returns successive bytes of one derived stream, so the first 32 become the
            // key and the next 16 the IV; Encrypt requests them in the same order, which
            // decryption depends on.
            Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(pwd, salt);
            byte[] decryptedData = Decrypt(cipherBytes, pdb.GetBytes(32), pdb.GetBytes(16));
            // Encoding.Unicode matches the UTF-16 encoding that Encrypt applies to the clear text.
            return System.Text.Encoding.Unicode.GetString(decryptedData);
        }

        public static string Encrypt(string clearText)
        {
            byte[] clearBytes = System.Text.Encoding.Unicode.GetBytes(clearText);
            Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(pwd, salt);
            byte[] encryptedData = Encrypt(clearBytes, pdb.GetBytes(32), pdb.GetBytes(16));
            return Convert.ToBase64String(encryptedData);
        }


        private static byte[] Decrypt(byte[] cipherData, byte[] key, byte[] iv)
        {
            // Rijndael.Create defaults to a 128-bit block, CBC mode and PKCS7 padding, so the
            // 16-byte IV fits.
            using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
            using (Rijndael alg = Rijndael.Create())
            {
                alg.Key = key;
                alg.IV = iv;
                using (CryptoStream cs = new CryptoStream(ms, alg.CreateDecryptor(), CryptoStreamMode.Write))
                {
                    cs.Write(cipherData, 0, cipherData.Length);
                    // FlushFinalBlock pushes the last block through the transform; reading ms
                    // before it would miss that final block.
                    cs.FlushFinalBlock();
                    return ms.ToArray();
                }
            }
        }


        private static byte[] Encrypt(byte[] clearData, byte[] key, byte[] iv)
        {

            using (MemoryStream ms = new System.IO.MemoryStream())
            using (Rijndael alg = Rijndael.Create())
            {
                alg.Key = key;
                alg.IV = iv;
                using (CryptoStream cs = new CryptoStream(ms, alg.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    cs.Write(clearData, 0, clearData.Length);
                    cs.FlushFinalBlock();
                    return ms.ToArray();
                }
            }
        }
    }
}
