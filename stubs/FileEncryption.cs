// Stand-in for the outside component library's file encryption, written from its callers.
// AES-GCM with a key derived from the password and a random salt by PBKDF2; the encrypted file's
// header holds the salt, the nonce and the tag.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Rebex.Security
{
	public class FileEncryption
	{
		private static readonly byte[] Magic = Encoding.ASCII.GetBytes("FENC1");
		private const int SaltSize = 16, NonceSize = 12, TagSize = 16;
		private static readonly int HeaderSize = Magic.Length + SaltSize + NonceSize + TagSize;

		private string _password;

		public bool OverwriteExistingFile { get; set; }

		public void SetPassword(string password)
		{
			_password = password;
		}

		public void Encrypt(string source, string destination)
		{
			byte[] plain = File.ReadAllBytes(source);
			byte[] salt = RandomNumberGenerator.GetBytes(SaltSize);
			byte[] nonce = RandomNumberGenerator.GetBytes(NonceSize);
			byte[] tag = new byte[TagSize];
			byte[] cipher = new byte[plain.Length];
			using (AesGcm aes = Cipher(salt))
				aes.Encrypt(nonce, plain, cipher, tag);
			Write(destination, Magic, salt, nonce, tag, cipher);
		}

		// A wrong password, or a source not encrypted here, is found before the destination is written.
		public void Decrypt(string source, string destination)
		{
			byte[] data = File.ReadAllBytes(source);
			if (data.Length < HeaderSize || !data.AsSpan(0, Magic.Length).SequenceEqual(Magic))
				throw new InvalidOperationException("The source file was not encrypted by FileEncryption.");
			byte[] plain = new byte[data.Length - HeaderSize];
			try
			{
				using (AesGcm aes = Cipher(data.AsSpan(Magic.Length, SaltSize)))
					aes.Decrypt(data.AsSpan(Magic.Length + SaltSize, NonceSize), data.AsSpan(HeaderSize), data.AsSpan(HeaderSize - TagSize, TagSize), plain);
			}
			catch (AuthenticationTagMismatchException)
			{
				throw new InvalidOperationException("The password is wrong, or the encrypted file is damaged.");
			}
			Write(destination, plain);
		}

		private AesGcm Cipher(ReadOnlySpan<byte> salt)
		{
			return new AesGcm(Rfc2898DeriveBytes.Pbkdf2(_password, salt, 100000, HashAlgorithmName.SHA256, 32), TagSize);
		}

		// An existing destination throws IOException unless OverwriteExistingFile is true.
		private void Write(string destination, params byte[][] parts)
		{
			using (var file = new FileStream(destination, OverwriteExistingFile ? FileMode.Create : FileMode.CreateNew))
			{
				foreach (byte[] part in parts)
					file.Write(part);
			}
		}
	}
}
