using System.IO;
using System.Security.Cryptography;

namespace updtr.CommonNS
{
    static internal class CommonFn
	{
		internal static string CreateFolder(string sFullFileName)
		{
			string filePath = Path.GetDirectoryName(sFullFileName);
			Directory.CreateDirectory(filePath);

			return filePath;
		}

		internal static string GetCorrectTempPath()
		{
			var path = Path.GetTempPath();
			var folder = new DirectoryInfo(path);

			if (folder.Name == "Temp")
				return path;

			// When the temp path is a subfolder of a folder named Temp, Temp itself is returned,
			// so callers share one base folder.
			if (folder.Parent.ToString() == "Temp")
				return folder.Parent.FullName;
			else
				return path;
		}

	}
}
