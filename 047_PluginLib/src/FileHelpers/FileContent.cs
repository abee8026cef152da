/*
 * Represents a file by its path and builds operations as wrappers around another FileContent.
 * FileGetNameWithoutExtension strips known extensions, and FileRenamer renames the file on disk.
 */
using System;
using System.IO;

using CSharpFunctionalExtensions;
using System.Diagnostics;

namespace PluginLib.FileHelpers
{
	public class FileContent : IFileWorker
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly string _path;

		protected IFileWorker _file;

		public FileContent(string path)
		{
			// Only this constructor checks that the file exists; the wrapping constructor copies
			// the path unchecked.
			if (!File.Exists(path))
				throw new FileNotFoundException(path);
			_path = path;
		}

		public FileContent(IFileWorker file)
		{
			_path = file.Path;
			_file = file;
		}

		public string Path => _path;

		public static Result<FileContent> Create(string imagePath)
		{
			try
			{
				return new FileContent(imagePath);
			}
			catch (Exception e)
			{
				// Failures, including a missing file, become a failed Result that carries the
				// exception text.
				return Result.Failure<FileContent>(e.ToString());
			}
		}
	}


	public class FileGetNameWithoutExtension : FileContent
	{
		public FileGetNameWithoutExtension(FileContent content) : base(content)
		{
			_file = content;
		}

		public string GetFileNameWithoutExtension()
		{
			var txt = Path;
			// Strips a trailing .rvt, .json, .xlsx, .xls, .xlt, .cs or .txt, case-sensitively,
			// before taking the name: C:\a\plan.rvt gives plan, but plan.dwg stays whole.
			var text = System.IO.Path.GetFileName(System.Text.RegularExpressions.Regex.Replace(txt, @"\.(rvt|json|xlsx|xls|xlt|cs|txt)$", string.Empty));

			return text;
		}
	}

	public class FileRenamer : FileContent
	{
		public FileRenamer(FileContent content) : base(content)
		{
			_file = content;
		}

		public FileContent RenameFile(string newFileName)
		{
			var text = _file.Decorate<FileGetNameWithoutExtension>().GetFileNameWithoutExtension();
			var directory = System.IO.Path.GetDirectoryName(Path);
			// The bare name is replaced inside the file name, so renaming plan.rvt to final gives
			// final.rvt in the same folder.
			var text2 = System.IO.Path.Combine(directory, System.IO.Path.GetFileName(Path).Replace(text, newFileName));
			if (string.Equals(text2, Path, StringComparison.Ordinal))
				return new FileContent(text2);
			// Any existing file at the target is deleted first, because File.Move fails when the
			// destination exists.
			if (File.Exists(text2))
			{
				File.Delete(text2);
			}

			File.Move(Path, text2);
			var fsd = new FileContent(text2);
			return fsd;
		}
	}

}
