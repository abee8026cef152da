/*
 * Picks the family resource for the running Revit version and writes it from the assembly's
 * embedded resources to a file under the temp folder, returning that file's path.
 * StoreRevitVersion must run first, because both the resource name and the file name are built
 * from the stored family name.
 */
using System.Globalization;
using System.IO;
using System.Reflection;

internal sealed class EmbeddedFamilyExtractor
{
	private static string familyName;

	public static string GetFamilyName()
	{
		return familyName;
	}

	private static void SetFamilyName(string name)
	{
		familyName = name;
	}

	public static void StoreRevitVersion(string version)
	{
		string supportedVersion = GetSupportedVersion(version);
		SetFamilyName("" + supportedVersion);
	}

	public static string GetFamilyFilePath()
	{
		return ExtractResource(GetFamilyName() + "", GetFamilyName() + "");
	}

	/// <summary>
	/// Non-numeric versions and versions up to 2027 pass through unchanged; later versions map to a
	/// fixed fallback name.
	/// </summary>
	private static string GetSupportedVersion(string version)
	{
		if (!int.TryParse(version, NumberStyles.Any, CultureInfo.InvariantCulture, out int number))
		{
			return version;
		}
		if (number <= 2027)
		{
			return version;
		}
		return "";
	}

	private static string ExtractResource(string resourceName, string fileName)
	{
		string folder = GetTempFolder();
		if (!Directory.Exists(folder))
		{
			Directory.CreateDirectory(folder);
		}
		string filePath = Path.Combine(folder, fileName);
		using (Stream stream = GetResourceStream(resourceName))
		{
			byte[] buffer = new byte[stream.Length];
			stream.Read(buffer, 0, buffer.Length);
			// File.Create overwrites any file left by an earlier run.
			using (FileStream fileStream = File.Create(filePath))
			{
				fileStream.Write(buffer, 0, buffer.Length);
			}
		}
		return filePath;
	}

	private static Stream GetResourceStream(string resourceName)
	{
		return Assembly.GetExecutingAssembly().GetManifestResourceStream("" + resourceName);
	}

	private static string GetTempFolder()
	{
		return Path.Combine(Path.GetTempPath(), "");
	}
}
