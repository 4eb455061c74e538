using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace Ralbevio.LannoRex.Dna
{
	/// <summary>
	/// Class for 'encrypting' Object Spreadsheet values.
	/// </summary>
	public class SymmetricEncryption
	{
		#region Fields

		/// <summary>
		/// Encryption Key.
		/// </summary>
		private byte[] mKey;

		/// <summary>
		/// Encryption Vector.
		/// </summary>
		private byte[] mVector;
		#endregion

		#region Ctor

		/// <summary>
		/// Construct an uninitialized encryption object.
		/// </summary>
		/// <remarks>If this constructor is used, the password must be provided to the appropriate 
		/// encrypt or decrypt call.
		/// It will be associated with the 
		/// encryptor at that point.</remarks>
		public SymmetricEncryption() { }

		/// <summary>
		/// Construct an encryption object with an 'initialized'
		/// password.
		/// </summary>
		/// <param name="password">Password.</param>
		public SymmetricEncryption(String password)
		{
			this.GenerateKey(password);
		}

		#endregion

		#region Encryption Functions

		private void GenerateKey(String password)
		{
			using (SHA384Managed sha = new SHA384Managed())
			{
				byte[] data = sha.ComputeHash(new ASCIIEncoding().GetBytes(password));
				mKey = new byte[32];
				mVector = new byte[16];

				Array.Copy(data, 0, mKey, 0, 32);
				Array.Copy(data, 32, mVector, 0, 16);
			}
		}


		/// <summary>
		/// Encrypt the supplied plaintext.
		/// </summary>
		/// <param name="plaintext">Text to be encrypted.</param>
		/// <param name="password">Password associated with the encryption key,</param>
		/// <returns>Encrypted value of <see cref="plaintext"/>.</returns>
		public String Encrypt(String plaintext, String password)
		{
			this.GenerateKey(password);
			return this.Encrypt(plaintext);
		}

		/// <summary>
		/// Encrypt the supplied plaintext.
		/// </summary>
		/// <param name="plaintext">Text to be encrypted.</param>
		/// <returns>Encrypted value of <see cref="plaintext"/>.</returns>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times")]
		public String Encrypt(String plaintext)
		{
			if (String.IsNullOrEmpty(plaintext))
				return String.Empty; // "";

			if (null == mKey)
				throw new InvalidOperationException("Password must be provided or set.");

			byte[] plaintextBytes = new UTF8Encoding().GetBytes(plaintext);

			using (RijndaelManaged cipher = new RijndaelManaged())
			{
				ICryptoTransform txfm = cipher.CreateEncryptor(mKey, mVector);

				using (MemoryStream msEncrypt = new MemoryStream())
				{
					using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, txfm, CryptoStreamMode.Write))
					{
						csEncrypt.Write(plaintextBytes, 0, plaintextBytes.Length);
						csEncrypt.FlushFinalBlock();
					}

					return Convert.ToBase64String(msEncrypt.ToArray());
				}
			}
		}

		/// <summary>
		/// Encrypt the supplied data.
		/// </summary>
		/// <param name="plainData">Data to be encrypted.</param>
		/// <returns>Encrypted value of <see cref="plainData"/>.</returns>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times")]
		public byte[] Encrypt(byte[] plainData)
		{
			if (null == plainData)
				return null;

			if (null == mKey)
				throw new InvalidOperationException("Password must be provided or set.");

			byte[] tmp = plainData;

			using (RijndaelManaged cipher = new RijndaelManaged())
			{
				ICryptoTransform txfm = cipher.CreateEncryptor(mKey, mVector);

				using (MemoryStream msEncrypt = new MemoryStream())
				{
					using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, txfm, CryptoStreamMode.Write))
					{
						csEncrypt.Write(tmp, 0, tmp.Length);
						csEncrypt.FlushFinalBlock();
					}

					return msEncrypt.ToArray();
				}
			}
		}


		/// <summary>
		/// Decrypt the supplied text.
		/// </summary>
		/// <param name="encryptedText">Text to be decrypted.</param>
		/// <param name="password">Password associated with the encryption key,</param>
		/// <returns>Uncrypted value of <see cref="encryptedText"/>.</returns>
		public String Decrypt(String encryptedText, String password)
		{
			this.GenerateKey(password);
			return this.Decrypt(encryptedText);
		}

		/// <summary>
		/// Decrypt the supplied text.
		/// </summary>
		/// <param name="encryptedText">Text to be decrypted.</param>
		/// <returns>Uncrypted value of <see cref="encryptedText"/>.</returns>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times")]
		public String Decrypt(String encryptedText)
		{
			if (String.IsNullOrEmpty(encryptedText))
				return String.Empty; // "";

			if (null == mKey)
				throw new InvalidOperationException("Password must be provided or set.");

			byte[] cipher_text = Convert.FromBase64String(encryptedText);
			using (RijndaelManaged cipher = new RijndaelManaged())
			{
				ICryptoTransform txfm = cipher.CreateDecryptor(mKey, mVector);

				using (MemoryStream msDecrypt = new MemoryStream(cipher_text))
				{
					using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, txfm, CryptoStreamMode.Read))
					{
						byte[] plaintextBytes = new byte[cipher_text.Length];
						int plaintextLength = csDecrypt.Read(plaintextBytes, 0, plaintextBytes.Length);

						return new UTF8Encoding().GetString(plaintextBytes, 0, plaintextLength);
					}
				}
			}
		}

		/// <summary>
		/// Decrypt the supplied data.
		/// </summary>
		/// <param name="encryptedData">Data to be decrypted.</param>
		/// <returns>Uncrypted value of <see cref="encryptedData"/>.</returns>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times")]
		public byte[] Decrypt(byte[] encryptedData)
		{
			if (null == encryptedData)
				return null;

			if (null == mKey)
				throw new InvalidOperationException("Password must be provided or set.");

			byte[] cipher_text = encryptedData;

			using (RijndaelManaged cipher = new RijndaelManaged())
			{
				ICryptoTransform txfm = cipher.CreateDecryptor(mKey, mVector);

				using (MemoryStream msDecrypt = new MemoryStream(cipher_text))
				{
					using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, txfm, CryptoStreamMode.Read))
					{
						byte[] plaintextBytes = new byte[cipher_text.Length];
						int total = 0, n;
						while (total < plaintextBytes.Length && (n = csDecrypt.Read(plaintextBytes, total, plaintextBytes.Length - total)) > 0)
							total += n;
						Array.Resize(ref plaintextBytes, total);

						return plaintextBytes;
					}
				}
			}
		}
		#endregion
	}
}
