/*
 * The passcode of an online review, between the parts that meet over it: the core encrypts
 * the published document with the passcode, and the web review client decrypts it when the
 * reviewer enters the passcode and encrypts and decrypts every comment it posts or receives. Both
 * encryption classes are internal to their assemblies and are reached by reflection. The core's
 * public SymmetricEncryption, which keeps saved passwords, is checked alongside.
 */
using System;
using System.Reflection;
using Xunit;

namespace Ralbevio.LannoRex.Dna.Tests
{
	public class WebReviewTests
	{
		const string Passcode = "open sesame";

		static object Create(Assembly assembly, string typeName)
		{
			return Activator.CreateInstance(assembly.GetType(typeName, true), Passcode);
		}

		internal static T Call<T>(object encryption, string method, T value)
		{
			return (T)encryption.GetType().GetMethod(method, new[] { typeof(T) }).Invoke(encryption, new object[] { value });
		}

		static object WebClientEncryption()
		{
			return Create(typeof(Ralbevio.LannoRex.Dna.Ors.WebReviewClient.InnerComment).Assembly, "Ralbevio.LannoRex.Dna.Ors.WebReviewClient.SymmetricEncryption");
		}

		[Fact]
		public void ADocumentPublishedWithAPasscodeOpensInTheWebClient()
		{
			var document = new byte[100003];
			new Random(7).NextBytes(document);

			byte[] published = Call(Create(typeof(Project).Assembly, "Ralbevio.LannoRex.Dna.SymmetricEncryptionAes"), "Encrypt", document);
			Assert.NotEqual(document, published);

			Assert.Equal(document, Call(WebClientEncryption(), "Decrypt", published));
		}

		[Fact]
		public void CommentsAreEncryptedForTheServiceAndReadBack()
		{
			const string comment = "<InnerComment><Comment>Ünïcode – ok?</Comment></InnerComment>";
			string sent = Call(WebClientEncryption(), "Encrypt", comment);

			Assert.DoesNotContain("InnerComment", sent);
			Assert.Equal(comment, Call(WebClientEncryption(), "Decrypt", sent));
			Assert.Equal(string.Empty, Call(WebClientEncryption(), "Encrypt", string.Empty));
		}

		[Fact]
		public void StoredPasswordsAndDataDecryptUnchanged()
		{
			var encryption = new SymmetricEncryption(Passcode);
			Assert.Equal("Pässwörd", encryption.Decrypt(encryption.Encrypt("Pässwörd")));

			var data = new byte[] { 1, 2, 3 };
			Assert.Equal(data, encryption.Decrypt(encryption.Encrypt(data)));
		}
	}
}
