/*
 * Builds sample.zip from a small folder tree inside a temporary folder. It then runs the
 * ZipExtract program there with relative paths, and checks what it prints and the files it
 * extracts.
 */
using System.IO;
using System.IO.Compression;
using Xunit;

namespace Samples.Tests
{
	public class ZipExtractTests
	{
		private readonly string _folder = Directory.CreateTempSubdirectory().FullName;

		// sample.zip holds a.txt and docs/b.txt.
		public ZipExtractTests()
		{
			// Parent of source/docs is source, the folder that gets zipped.
			string source = Directory.CreateDirectory(Path.Combine(_folder, "source", "docs")).Parent.FullName;
			File.WriteAllText(Path.Combine(source, "a.txt"), "hello");
			File.WriteAllText(Path.Combine(source, "docs", "b.txt"), "world, and more");
			ZipFile.CreateFromDirectory(source, Path.Combine(_folder, "sample.zip"));
		}

		private string Run(params string[] args)
		{
			var info = Programs.Info(Programs.Built("ZipExtract"), args);
			// Relative archive and target names resolve against the test folder.
			info.WorkingDirectory = _folder;
			return Programs.Run(info);
		}

		[Fact]
		public void ExtractsEveryFileIntoTheTargetFolder()
		{
			string output = Run("sample.zip", "target");

			// 20 bytes is 5 for "hello" plus 15 for "world, and more".
			Assert.Contains("Extracted 2 file(s), 20 byte(s) from " + Path.Combine(_folder, "sample.zip"), output);
			Assert.Equal("hello", File.ReadAllText(Path.Combine(_folder, "target", "a.txt")));
			Assert.Equal("world, and more", File.ReadAllText(Path.Combine(_folder, "target", "docs", "b.txt")));
		}

		[Fact]
		public void ExtractsIntoTheWorkingFolderWithoutATarget()
		{
			// With no target, files are extracted into the working folder, here _folder.
			Assert.Contains("Extracted 2 file(s)", Run("sample.zip"));
			Assert.Equal("world, and more", File.ReadAllText(Path.Combine(_folder, "docs", "b.txt")));
		}

		[Fact]
		public void PrintsWhyItCannotExtract()
		{
			File.WriteAllText(Path.Combine(_folder, "plain.zip"), "not a ZIP archive");

			Assert.Contains("'plain.zip' is not a ZIP archive", Run("plain.zip"));
			Assert.Contains("Could not find file", Run("missing.zip"));
			// A third argument is one too many, and the program also prints its syntax.
			string output = Run("sample.zip", "target", "more");
			Assert.Contains("Error: Too many arguments.", output);
			Assert.Contains("Syntax: ZipExtract", output);
		}
	}
}
