/*
 * Extracts every entry of one ZIP archive into a target directory from the command line. Main
 * parses the arguments through Arguments, where the target defaults to the current directory. It
 * creates the target directory if needed, extracts all entries and prints the file count and
 * uncompressed byte total. Argument errors print their message and then the help text, while ZIP,
 * missing-file and missing-directory errors print only their message.
 */
using System;

namespace Rebex.Samples
{
	using System.IO;

	/// <summary>
	/// Sample program.
	/// </summary>
	class Program
	{
		static void Main(string[] args)
		{
			// With no arguments the help text is shown without an error line; Arguments would
			// otherwise throw its "Archive name is missing." exception.
			if (args.Length == 0)
			{
				ShowHelp();
				return;
			}

			try
			{
				Arguments cfg = new Arguments(args);

				// create target directory if it does not exist
				if (!Directory.Exists(cfg.TargetPath))
				{
					Directory.CreateDirectory(cfg.TargetPath);
				}

				// open input zip archive and extract all files
				using (Rebex.IO.Compression.ZipArchive archive = new Rebex.IO.Compression.ZipArchive(cfg.ZipArchivePath, Rebex.IO.Compression.ArchiveOpenMode.Open))
				{
					// Files already present in the target directory are overwritten rather than
					// skipped or reported.
					Rebex.IO.Compression.ArchiveOperationResult result = archive.ExtractAll(cfg.TargetPath, Rebex.IO.TransferMethod.Copy, Rebex.IO.ActionOnExistingFiles.OverwriteAll);

					Console.WriteLine("Extracted {0} file(s), {1} byte(s) from {2}.", result.FilesAffected, result.FilesUncompressedLength, archive.FilePath);
				}
			}
			catch (SampleException ex)
			{
				Console.WriteLine("Error: {0}", ex.Message);
				ShowHelp();
			}
			catch (Rebex.IO.Compression.ZipException ex)
			{
				Console.WriteLine(ex.Message);
			}
			catch (DirectoryNotFoundException ex)
			{
				Console.WriteLine(ex.Message);
			}
			catch (FileNotFoundException ex)
			{
				Console.WriteLine(ex.Message);
			}
			catch (Exception ex)
			{
				// Formatting ex itself rather than ex.Message prints the full exception text,
				// including the stack trace, for unexpected failures.
				Console.WriteLine("Error: {0}", ex);
			}
		}

		static void ShowHelp()
		{
			string name = AppDomain.CurrentDomain.FriendlyName;

			Console.WriteLine("=====================================================================");
			Console.WriteLine(" Rebex {0} - Extracts all files from a ZIP archive", name);
			Console.WriteLine("=====================================================================");
			Console.WriteLine();
			Console.WriteLine("The program is a sample for Rebex ZIP for .NET component.");
			Console.WriteLine("For more info, see http://www.componentvendor.example/zip/");
			Console.WriteLine();
            Console.WriteLine("Syntax: {0} zip-file-path [target-directory]", name);
            Console.WriteLine("Example: {0} C:\\archive.zip ", name);
            Console.WriteLine("Example: {0} C:\\archive.zip C:\\data", name);
        }
	}
}
