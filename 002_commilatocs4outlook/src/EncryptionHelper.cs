using com.milato.cs4outlook.Utils;
using NLog;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace com.milato.cs4outlook
{
    /// <summary>
    /// Provides functions for the encryption of passwords and messages with AES and TripleDES that should be used during the the existence of the session.
    /// The encryption is symmetrical.
    /// </summary>
    public class EncryptionHelper
    {
        private static Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// AES-256 encryption of a UTF-8 string. Empty input is rejected with
        /// ArgumentNullException, the same as null. Output length is a multiple of 16 bytes.
        /// </summary>
        public static byte[] EncryptStringToBytes_Aes(string plainText, byte[] Key, byte[] IV)
        {

            // Check arguments.
            if (plainText == null || plainText.Length <= 0)
                throw new ArgumentNullException("plainText");
            // The check only sets a lower bound. The AesManaged Key setter accepts only valid AES
            // sizes, so with this check only a 32-byte key gets through.
            if (Key == null || Key.Length < 32)
                throw new ArgumentNullException("Key");
            // AES needs a 16-byte IV. Any other non-empty length passes this check and then fails
            // in the IV setter.
            if (IV == null || IV.Length <= 0)
                throw new ArgumentNullException("IV");
            byte[] encrypted;

            // Create an AesManaged object
            // with the specified key and IV.
            using (AesManaged aesAlg = new AesManaged())
            {
                // Assigning Key below also sets KeySize from the key's length.
                aesAlg.KeySize = 256;
                aesAlg.Key = Key;
                aesAlg.IV = IV;

                // Create an encryptor to perform the stream transform.
                ICryptoTransform encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);

                // Create the streams used for encryption.
                using (MemoryStream msEncrypt = new MemoryStream())
                {
                    using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                    {
                        // StreamWriter with Encoding.UTF8 writes the UTF-8 byte-order mark before
                        // the text, so the mark is encrypted too. DecryptStringFromBytes_Aes
                        // strips it; other decryptors will see it.
                        using (StreamWriter swEncrypt = new StreamWriter(csEncrypt, Encoding.UTF8))
                        {

                            //Write all data to the stream.
                            swEncrypt.Write(plainText);
                        }
                        // Read only after the writer is disposed. Disposing it closes the
                        // CryptoStream, which writes the final padded block. ToArray still works
                        // on the closed MemoryStream.
                        encrypted = msEncrypt.ToArray();
                    }
                }
            }


            // Return the encrypted bytes from the memory stream.
            return encrypted;
        }

        /// <summary>
        /// Needs the same Key and IV as the encryption. A wrong key usually fails the padding check
        /// and throws CryptographicException.
        /// </summary>
        public static string DecryptStringFromBytes_Aes(byte[] cipherText, byte[] Key, byte[] IV)
        {
            // Check arguments.
            if (cipherText == null || cipherText.Length <= 0)
                throw new ArgumentNullException("cipherText");
            if (Key == null || Key.Length < 32)
                throw new ArgumentNullException("Key");
            if (IV == null || IV.Length <= 0)
                throw new ArgumentNullException("IV");

            // Declare the string used to hold
            // the decrypted text.
            string plaintext = null;

            // Create an AesManaged object
            // with the specified key and IV.
            using (AesManaged aesAlg = new AesManaged())
            {
                aesAlg.KeySize = 256;
                aesAlg.Key = Key;
                aesAlg.IV = IV;

                // Create a decrytor to perform the stream transform.
                ICryptoTransform decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);

                // Create the streams used for decryption.
                using (MemoryStream msDecrypt = new MemoryStream(cipherText))
                {
                    using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                    {
                        // Detects and removes the byte-order mark written by
                        // EncryptStringToBytes_Aes.
                        using (StreamReader srDecrypt = new StreamReader(csDecrypt, Encoding.UTF8))
                        {
                            // Read the decrypted bytes from the decrypting stream
                            // and place them in a string.
                            plaintext = srDecrypt.ReadToEnd();
                        }
                    }
                }
            }
            return plaintext;
        }

        /// <summary>
        /// Encrypts the plainMessage with the given password.
        /// </summary>
        /// <param name="plainMessage"></param>
        /// <param name="password"></param>
        /// <returns>Encrypted string with. Contains only characters that supports Base64 encoding.</returns>
        public static string EncryptMessage(string plainMessage, string password)
        {

            // Returned unchanged for null or empty input and on a CryptographicException, so
            // callers cannot tell those cases apart.
            string retStr = "";

            try
            {
                if (!string.IsNullOrEmpty(plainMessage))
                {
                    TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider();
                    // DecryptMessage must use the identical IV and key derivation, or it cannot
                    // read this output.
                    tdes.IV = new byte[8];

                    PasswordDeriveBytes pdb = new PasswordDeriveBytes(password, new byte[0]);
                    // Derives a 16-byte key from the password with an empty salt. TripleDES
                    // accepts 16-byte keys.
                    tdes.Key = pdb.CryptDeriveKey("RC2", "MD5", 128, new byte[8]);

                    // The capacity is only an initial size; the stream grows as needed.
                    MemoryStream ms = new MemoryStream((plainMessage.Length * 2));

                    CryptoStream encStream = new CryptoStream(ms, tdes.CreateEncryptor(), CryptoStreamMode.Write);

                    byte[] plainBytes = Encoding.UTF8.GetBytes(plainMessage);
                    encStream.Write(plainBytes, 0, plainBytes.Length);
                    // Must run before ms is read, or the final padded block is missing. Output is
                    // the UTF-8 byte count rounded up to the next multiple of 8, e.g. 5 bytes
                    // become 8 and 8 bytes become 16.
                    encStream.FlushFinalBlock();
                    byte[] encryptedBytes = new byte[ms.Length];
                    ms.Position = 0;
                    ms.Read(encryptedBytes, 0, (int)ms.Length);
                    encStream.Close();

                    // For example, 16 encrypted bytes give 24 Base64 characters.
                    retStr = Convert.ToBase64String(encryptedBytes);
                }

            }
            catch (CryptographicException ex)
            {
                // Only cryptographic failures are caught; other exceptions reach the caller.
                log.Error(ex, "Encrypt Message Exception");
            }
            return retStr;
        }


        /// <summary>
        /// Decrypt the encrypted message with the given password.
        /// </summary>
        /// <param name="encryptedBase64"></param>
        /// <param name="password"></param>
        public static string DecryptMessage(string encryptedBase64, string password)
        {
            string retStr = "";

            try
            {
                if (!string.IsNullOrEmpty(encryptedBase64))
                {
                    TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider();
                    tdes.IV = new byte[8];

                    PasswordDeriveBytes pdb = new PasswordDeriveBytes(password, new byte[] { });
                    tdes.Key = pdb.CryptDeriveKey("RC2", "MD5", 128, new byte[8]);

                    // Invalid Base64 throws FormatException, which the catch below does not
                    // handle.
                    byte[] EncryptedPassword = Convert.FromBase64String(encryptedBase64);

                    // The capacity is only a hint; the stream grows as needed.
                    MemoryStream ms = new MemoryStream(encryptedBase64.Length);

                    CryptoStream decStream = new CryptoStream(ms, tdes.CreateDecryptor(), CryptoStreamMode.Write);
                    decStream.Write(EncryptedPassword, 0, EncryptedPassword.Length);
                    // Removes the padding. A wrong password typically fails here with
                    // CryptographicException, and "" is returned.
                    decStream.FlushFinalBlock();

                    byte[] decryptedBytes = new byte[ms.Length];
                    ms.Position = 0;
                    ms.Read(decryptedBytes, 0, (int)ms.Length);
                    decStream.Close();

                    // Decodes as UTF-8, matching Encoding.UTF8.GetBytes in EncryptMessage.
                    retStr = UTF8Encoding.UTF8.GetString(decryptedBytes);
                }

            }
            catch (CryptographicException ex)
            {
                log.Error(ex, "Decrypt Message Exception");
            }
            return retStr;
        }

        /// <summary>
        /// Generates a hash of the password and the salt value with SHA-2.
        /// </summary>
        /// <param name="password">Password in plaintext.</param>
        /// <param name="salt">Salt as a Byte-Array encoded to a Base64-String.</param>
        public static string GenerateHashWithSalt(string password, string salt)
        {

            // The salt is appended as Base64 text, not as decoded bytes, so it must be passed as
            // exactly the same string each time. A null password concatenates as empty.
            string saltedPassowrd = password + salt;
            byte[] saltedPassowrdBytes = Encoding.UTF8.GetBytes(saltedPassowrd);
            HashAlgorithm hashAlgorithm = new SHA256Cng();
            byte[] hashSaltedPassword = hashAlgorithm.ComputeHash(saltedPassowrdBytes);
            // 32 hash bytes give 44 Base64 characters.
            return Convert.ToBase64String(hashSaltedPassword);
        }

        /// <summary>
        /// Creates a reproduceable hash code from a given password that can be saved anywhere visible to the user. 
        /// </summary>
        /// <param name="text">Password which has to be hashed</param>
        /// <returns>Hash code as string</returns>
        public static string GetHashCode(string text)
        {
            Args.AsRequired(text, "text");

            // The decimal form of a 32-bit int, which may be negative. Different texts can produce
            // the same value.
            return text.GetHashCode().ToString();
        }
    }
}
