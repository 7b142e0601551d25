/*
 * Runs the built FileEncryption program as a separate process on files in a temporary folder, then
 * checks both what it prints and the files it leaves behind. Each test starts with plain.txt
 * written. The tests call it with an operation, a source, a destination and a password, plus
 * "overwrite" as an optional fifth argument.
 */
using System.IO;
using Xunit;

namespace Samples.Tests
{
	public class FileEncryptionTests
	{
		/// <summary>
		/// xUnit makes a new instance for each test, so each test gets its own empty folder.
		/// </summary>
		private readonly string _folder = Directory.CreateTempSubdirectory().FullName;
		private readonly string _plain, _encrypted, _decrypted;

		public FileEncryptionTests()
		{
			_plain = Path.Combine(_folder, "plain.txt");
			_encrypted = Path.Combine(_folder, "plain.enc");
			_decrypted = Path.Combine(_folder, "decrypted.txt");
			File.WriteAllText(_plain, "The secret text");
		}

		private static string Run(params string[] args)
		{
			return Programs.Run("FileEncryption", args);
		}

		[Fact]
		public void EncryptsAndDecryptsBackToTheSameBytes()
		{
			Assert.Contains("File successfully encrypted.", Run("encrypt", _plain, _encrypted, "password"));
			// The encrypted file must not hold the plain text in readable form.
			Assert.DoesNotContain("secret text", File.ReadAllText(_encrypted));

			Assert.Contains("File successfully decrypted.", Run("decrypt", _encrypted, _decrypted, "password"));
			Assert.Equal(File.ReadAllBytes(_plain), File.ReadAllBytes(_decrypted));
		}

		[Fact]
		public void DecryptRefusesAWrongPasswordOrAFileNotEncryptedAndWritesNothing()
		{
			Run("encrypt", _plain, _encrypted, "password");

			// Neither failure may create the destination, so _decrypted is still missing after
			// both calls.
			Assert.Contains("The password is wrong", Run("decrypt", _encrypted, _decrypted, "wrong"));
			Assert.Contains("was not encrypted", Run("decrypt", _plain, _decrypted, "password"));
			Assert.False(File.Exists(_decrypted));
		}

		[Fact]
		public void AnExistingDestinationIsReplacedOnlyWithOverwrite()
		{
			File.WriteAllText(_encrypted, "old");

			// Without "overwrite", the existing file must be reported and left as it was.
			Assert.Contains("already exists", Run("encrypt", _plain, _encrypted, "password"));
			Assert.Equal("old", File.ReadAllText(_encrypted));

			Assert.Contains("File successfully encrypted.", Run("encrypt", _plain, _encrypted, "password", "overwrite"));
			Assert.Contains("File successfully decrypted.", Run("decrypt", _encrypted, _decrypted, "password"));
		}

		/// <summary>
		/// The first InlineData value is the expected error, and the rest become the program's
		/// arguments.
		/// </summary>
		[Theory]
		[InlineData("Error: Unknown operation specified: scramble", "scramble", "a", "b", "password")]
		[InlineData("Error: Invalid number of arguments.", "encrypt", "a", "b")]
		public void ArgumentErrorsPrintTheHelpAndTheError(string error, params string[] args)
		{
			string output = Run(args);

			Assert.Contains("Syntax: FileEncryption encrypt|decrypt", output);
			Assert.Contains(error, output);
		}
	}
}
