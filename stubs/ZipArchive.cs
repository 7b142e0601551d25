// Stand-in for the outside component library's ZIP archive, written from its callers.
// Reading and extracting are handed on to System.IO.Compression.
using System;
using System.IO;
using System.Linq;

namespace Rebex.IO
{
	public enum TransferMethod
	{
		Copy
	}

	public enum ActionOnExistingFiles
	{
		OverwriteAll
	}
}

namespace Rebex.IO.Compression
{
	public enum ArchiveOpenMode
	{
		Open
	}

	public class ArchiveOperationResult
	{
		public int FilesAffected { get; internal set; }
		public long FilesUncompressedLength { get; internal set; }
	}

	public class ZipException : Exception
	{
		public ZipException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}

	public class ZipArchive : IDisposable
	{
		private readonly System.IO.Compression.ZipArchive _archive;

		public string FilePath { get; }

		public ZipArchive(string path, ArchiveOpenMode mode)
		{
			FilePath = Path.GetFullPath(path);
			FileStream file = File.OpenRead(path);
			try
			{
				_archive = new System.IO.Compression.ZipArchive(file);
			}
			catch (InvalidDataException e)
			{
				file.Dispose();
				throw new ZipException(string.Format("'{0}' is not a ZIP archive: {1}", path, e.Message), e);
			}
		}

		// Extracts every entry under the target path, keeping its folders and overwriting files that exist.
		public ArchiveOperationResult ExtractAll(string targetPath, TransferMethod method, ActionOnExistingFiles action)
		{
			System.IO.Compression.ZipFileExtensions.ExtractToDirectory(_archive, targetPath, true);
			var files = _archive.Entries.Where(entry => entry.Name.Length > 0).ToList();
			return new ArchiveOperationResult { FilesAffected = files.Count, FilesUncompressedLength = files.Sum(entry => entry.Length) };
		}

		public void Dispose()
		{
			_archive.Dispose();
		}
	}
}
