/*
 * Loads and serves translated UI strings. LoadTranslator first looks for a language folder near
 * the assembly, then for the subfolder named after lang.Culture, and builds a MultiLan translator
 * from the language file there. If that fails, it tries the same folder and file under the parent
 * directory of a path held in an environment variable. Translate uses the translator when one was
 * loaded, otherwise the lang resource strings, and returns an empty string on any failure.
 */
using System;
using System.Reflection;
using RotateElement.Properties;
using System.IO;
using System.Linq;

namespace RotateElement; // the rotate tool's own localizer: other parts hold global classes of the same name

internal static class Localizer
{
	private static string languageFolder = StringTable.ba(-1552261578);

	private static string languageFile = StringTable.ba(-1552261571);

	public static MultiLan.MultiLan Translator;

	public static void LoadTranslator()
	{
		DirectoryInfo rootDirectory = FindDirectory(StringTable.ba(-1552261606), 10);
		if (rootDirectory?.Exists == true)
		{
			DirectoryInfo directoryInfo = rootDirectory.GetDirectories().FirstOrDefault((DirectoryInfo w) => w?.Name?.Equals(lang.Culture?.Name) == true);
			if (directoryInfo?.Exists == true)
			{
				string text = Path.Combine(directoryInfo.FullName, languageFile);
				if (File.Exists(text))
				{
					Translator = new MultiLan.MultiLan(text);
				}
			}
		}
		if (Translator == null)
		{
			string environmentVariable = System.Environment.GetEnvironmentVariable(StringTable.ba(-1552261624));
			if (!string.IsNullOrWhiteSpace(environmentVariable))
			{
				DirectoryInfo directoryInfo2 = Directory.GetParent(environmentVariable);
				if (directoryInfo2?.Exists == true)
				{
					string text2 = Path.Combine(directoryInfo2.FullName, languageFolder, languageFile);
					if (File.Exists(text2))
					{
						Translator = new MultiLan.MultiLan(text2);
					}
				}
			}
		}
	}

	/// <summary>
	/// Checks the assembly's folder and then its ancestors, up to depth folders in total. For
	/// example, depth 10 tests the assembly folder plus nine parents, and the search stops early
	/// once the root has no parent.
	/// </summary>
	private static DirectoryInfo FindDirectory(string name, int depth)
	{
		string location = Assembly.GetExecutingAssembly()?.Location;
		if (string.IsNullOrWhiteSpace(location))
		{
			return null;
		}
		string directoryName = Path.GetDirectoryName(location);
		if (string.IsNullOrWhiteSpace(directoryName))
		{
			return null;
		}
		DirectoryInfo directoryInfo = new DirectoryInfo(directoryName);
		for (int i = 0; i < depth; i++)
		{
			if (directoryInfo == null)
			{
				break;
			}
			string text = Path.Combine(directoryInfo.FullName, name);
			if (Directory.Exists(text))
			{
				return new DirectoryInfo(text);
			}
			directoryInfo = directoryInfo.Parent;
		}
		return null;
	}

	public static string Translate(string source)
	{
		try
		{
			if (Translator != null)
			{
				return Translator.Translate(source);
			}
			string s = string.Empty;
			try
			{
				s = lang.ResourceManager?.GetString(source);
			}
			catch
			{
			}
			// Missing or blank resource entries come back as empty strings rather than null.
			return string.IsNullOrWhiteSpace(s) ? string.Empty : s;
		}
		catch
		{
		}
		return string.Empty;
	}
}
