using System;
using System.Security.Cryptography;
using System.Text;
using System.IO;

namespace Ralbevio.LannoRex.Dna.Ors.WebReviewClient
{
    internal class SymmetricEncryption
    {
        private byte[] mKey;
        private byte[] mVector;

        /// <summary>
        /// Creates a new Encryption helper class.
        /// </summary>
        public SymmetricEncryption()
        {
        }

        /// <summary>
        /// Creates a new SymmetricEncryption class and sets the encyption password.
        /// </summary>
        /// <param name="password">The password.</param>
        public SymmetricEncryption(string password)
        {
            GenerateKey(password);
        }

        /// <summary>
        /// Private function to generate the key and vector from the password.
        /// </summary>
        /// <param name="password">The password to use for encrypting and decrypting.</param>
        private void GenerateKey(string password)
        {
            using (SHA256 sha = new SHA256Managed())
            {
                byte[] buffer = sha.ComputeHash(new UnicodeEncoding().GetBytes(password));

                this.mKey = new byte[16];
                this.mVector = new byte[16];

                Array.Copy(buffer, 0, mKey, 0, 16);
                Array.Copy(buffer, 16, mVector, 0, 16);
            }
        }

        /// <summary>
        /// Encrypts the plain text using the specified password to generate a key.
        /// </summary>
        /// <param name="plaintext">Text to be encrypted.</param>
        /// <param name="password">the password to use to encrypt the string.</param>
        /// <returns>Encrypted string.</returns>
        public string Encrypt(string plaintext, string password)
        {
            // Encrypt using the supplied password.
            GenerateKey(password);
            return this.Encrypt(plaintext);
        }

        /// <summary>
        /// Encrypts the plain text.
        /// </summary>
        /// <param name="plaintext">The string to be encrypted.</param>
        /// <returns>The encrypted string.</returns>
        public string Encrypt(string plaintext)
        {
            if (String.IsNullOrEmpty(plaintext))
            {
                return String.Empty;
            }

            // Check key.
            if (this.mKey == null)
            {
                throw new InvalidOperationException("Password must be provided or set.");
            }
    
            byte[] buffer = new UnicodeEncoding().GetBytes(plaintext);
            
            using (AesManaged rijndael = new AesManaged())
            {
                ICryptoTransform encryptor = rijndael.CreateEncryptor(this.mKey, mVector);
                using (MemoryStream msEncrypt = new MemoryStream())
                {
                    using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                    {
                        csEncrypt.Write(buffer, 0, buffer.Length);
                        csEncrypt.FlushFinalBlock();
                    }

                    return Convert.ToBase64String(msEncrypt.ToArray());
                }
            }
        }

        /// <summary>
        /// Encrypts the specified plain bytes and returns the encrypted bytes.
        /// </summary>
        /// <param name="plainBytes">The plain bytes.</param>
        /// <returns>Encrypted bytes.</returns>
        public byte[] Encrypt(byte[] plainBytes)
        {
            if (plainBytes == null)
            {
                return null;
            }

            // Check key.
            if (this.mKey == null)
            {
                throw new InvalidOperationException("Password must be provided or set.");
            }

            byte[] buffer = plainBytes;

            using (AesManaged rijndael = new AesManaged())
            {
                ICryptoTransform encryptor = rijndael.CreateEncryptor(this.mKey, mVector);
                using (MemoryStream msEncrypt = new MemoryStream())
                {
                    using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                    {
                        csEncrypt.Write(buffer, 0, buffer.Length);
                        csEncrypt.FlushFinalBlock();
                    }

                    return msEncrypt.ToArray();
                }
            }
        }

        /// <summary>
        /// Decrypts the encrypted string using a password to generate a key.
        /// </summary>
        /// <param name="encryptedText">The encrypted string.</param>
        /// <param name="password">The password.</param>
        /// <returns>The decrypted string.</returns>
        public string Decrypt(string encryptedText, string password)
        {
            // Decrypt using the supplied password.
            GenerateKey(password);
            return this.Decrypt(encryptedText);
        }

        /// <summary>
        /// Decrypts the encrypted string.
        /// </summary>
        /// <param name="encryptedText">The encrypted string.</param>
        /// <returns>The decrypted string.</returns>
        public string Decrypt(string encryptedText)
        {
            if (String.IsNullOrEmpty(encryptedText))
            {
                return String.Empty;
            }

            // Check key.
            if (this.mKey == null)
            {
                throw new InvalidOperationException("Password must be provided or set.");
            }

            byte[] buffer = Convert.FromBase64String(encryptedText);
                        
            using (AesManaged rijndael = new AesManaged())
            {
                ICryptoTransform decryptor = rijndael.CreateDecryptor(this.mKey, mVector);
                using (MemoryStream msDecrypt = new MemoryStream(buffer))
                {
                    using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                    {
                        byte[] clearBytes = new byte[buffer.Length];
                        int bytesRead = csDecrypt.Read(clearBytes, 0, clearBytes.Length);
                        return new UnicodeEncoding().GetString(clearBytes, 0, bytesRead);
                    }
                }
            }
        }

        /// <summary>
        /// Decrypts the specified encrypted bytes and returns the plain bytes.
        /// </summary>
        /// <param name="encryptedBytes">The encrypted bytes.</param>
        /// <returns>The decrypted bytes.</returns>
        public byte[] Decrypt(byte[] encryptedBytes)
        {
            if (encryptedBytes == null)
            {
                return null;
            }

            // Check key.
            if (this.mKey == null)
            {
                throw new InvalidOperationException("Password must be provided or set.");
            }

            byte[] buffer = encryptedBytes;

            using (AesManaged rijndael = new AesManaged())
            {
                ICryptoTransform decryptor = rijndael.CreateDecryptor(this.mKey, mVector);
                using (MemoryStream msDecrypt = new MemoryStream(buffer))
                {
                    using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                    {
                        byte[] clearBytes = new byte[buffer.Length];
                        int bytesRead = csDecrypt.Read(clearBytes, 0, clearBytes.Length);
                        Array.Resize(ref clearBytes, bytesRead);
                        return clearBytes;
                    }
                }
            }
        }
    }
}
