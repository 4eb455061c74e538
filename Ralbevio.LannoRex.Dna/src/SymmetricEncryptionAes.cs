using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Ralbevio.LannoRex.Dna
{
	/// <summary>
	///  Symmetric encryption using AES
	/// </summary>
	internal class SymmetricEncryptionAes
	{
		private byte[] mKey;
		private byte[] mVector;

		/// <summary>
		/// Initializes a new SymmetricEncryptionAes instance.
		/// </summary>
		public SymmetricEncryptionAes()
		{
		}

		/// <summary>
		/// Initializes a new SymmetricEncryptionAes instance
		/// with the specified <paramref name="password"/>.
		/// </summary>
		/// <param name="password">The password to use when encrypting or decrypting.</param>
		public SymmetricEncryptionAes(string password)
		{
			GenerateKey(password);
		}

		private void GenerateKey(string password)
		{
			// Hash the password with SHA256
			using (SHA256Managed sha256 = new SHA256Managed())
			{
				byte[] rawKey = sha256.ComputeHash(new UnicodeEncoding().GetBytes(password));

				mKey = new byte[16];
				mVector = new byte[16];

				Array.Copy(rawKey, 0, mKey, 0, 16);
				Array.Copy(rawKey, 16, mVector, 0, 16);
			}
		}

		/// <summary>
		/// Uses the specified <paramref name="password"/> to encrypt the string <paramref name="plaintext"/>.
		/// </summary>
		/// <param name="plaintext">Message to encrypt</param>
		/// <param name="password">Password</param>
		/// <returns>Encrypted message</returns>
		public string Encrypt(string plaintext, string password)
		{
			GenerateKey(password);
			return Encrypt(plaintext);
		}

		/// <summary>
		/// Uses the current password to encrypt the string <paramref name="plaintext"/>.
		/// </summary>
		/// <param name="plaintext">Message to encrypt</param>
		/// <returns>Encrypted message</returns>
		[SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times")]
		public string Encrypt(string plaintext)
		{
			if (string.IsNullOrEmpty(plaintext))
				return "";

			if (mKey == null)
				throw new InvalidOperationException("Password must be provided or set.");

			byte[] dataStream = new UnicodeEncoding().GetBytes(plaintext);
			
			using (AesManaged aes = new AesManaged())
			{
				ICryptoTransform encryptor = aes.CreateEncryptor(mKey, mVector);

				using (MemoryStream memoryStream = new MemoryStream())
				{
					using (CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
					{
						cryptoStream.Write(dataStream, 0, dataStream.Length);
						cryptoStream.FlushFinalBlock();
					}

					return Convert.ToBase64String(memoryStream.ToArray());
				}
			}
		}

		/// <summary>
		/// Uses the current password to encrypt the byte array <paramref name="plainBytes"/>.
		/// </summary>
		/// <param name="plainBytes">Message to encrypt</param>
		/// <returns>Encrypted message</returns>
		[SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times")]
		public byte[] Encrypt(byte[] plainBytes)
		{
			if (plainBytes == null)
				return null;

			if (mKey == null)
				throw new InvalidOperationException("Password must be provided or set.");

			byte[] dataStream = plainBytes;

			using (AesManaged aes = new AesManaged())
			{
				ICryptoTransform encryptor = aes.CreateEncryptor(mKey, mVector);

				using (MemoryStream memoryStream = new MemoryStream())
				{
					using (CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
					{
						cryptoStream.Write(dataStream, 0, dataStream.Length);
						cryptoStream.FlushFinalBlock();
					}

					return memoryStream.ToArray();
				}
			}
		}

		/// <summary>
		/// Uses the specified <paramref name="password"/> to decrypt the string <paramref name="encryptedText"/>.
		/// </summary>
		/// <param name="encryptedText">Encrypted message</param>
		/// <param name="password">Password</param>
		/// <returns>Plaintext message</returns>
		public string Decrypt(string encryptedText, string password)
		{
			GenerateKey(password);
			return Decrypt(encryptedText);
		}
		
		/// <summary>
		/// Uses the current password to decrypt the string <paramref name="encryptedText"/>.
		/// </summary>
		/// <param name="encryptedText">Encrypted message</param>
		/// <returns>Plaintext message</returns>
		[SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times")]
		public string Decrypt(string encryptedText)
		{
			if (string.IsNullOrEmpty(encryptedText))
				return "";

			if (mKey == null)
				throw new InvalidOperationException("Password must be provided or set.");

			byte[] dataStream = Convert.FromBase64String(encryptedText);

			using (AesManaged aes = new AesManaged())
			{
				ICryptoTransform decryptor = aes.CreateDecryptor(mKey, mVector);

				using (MemoryStream memoryStream = new MemoryStream(dataStream))
				using (CryptoStream cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
				{
					byte[] buffer = new byte[dataStream.Length];
					int count = cryptoStream.Read(buffer, 0, buffer.Length);
					return new UnicodeEncoding().GetString(buffer, 0, count);
				}
			}
		}

		/// <summary>
		/// Uses the current password to decrypt the byte array <paramref name="encryptedBytes"/>.
		/// </summary>
		/// <param name="encryptedBytes">Encrypted message bytes</param>
		/// <returns>Decrypted bytes</returns>
		[SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times")]
		public byte[] Decrypt(byte[] encryptedBytes)
		{
			if (encryptedBytes == null)
				return null;

			if (mKey == null)
				throw new InvalidOperationException("Password must be provided or set.");

			byte[] dataStream = encryptedBytes;

			using (AesManaged aes = new AesManaged())
			{
				ICryptoTransform decryptor = aes.CreateDecryptor(mKey, mVector);

				using (MemoryStream memoryStream = new MemoryStream(dataStream))
				using (CryptoStream cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
				{
					byte[] buffer = new byte[dataStream.Length];
					int count = cryptoStream.Read(buffer, 0, buffer.Length);
					Array.Resize(ref buffer, count);
					return buffer;
				}
			}
		}
	}
}
