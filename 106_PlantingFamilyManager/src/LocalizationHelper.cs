namespace PlantingFamilyManager; // the tool's own text lookup: other parts hold global classes of the same name
using System.IO;
using PlantingFamilyManager.Handlers;

internal static class LocalizationHelper
{
private static MultiLan.MultiLan translator;

internal static string Localize(string key)
{
	string result = string.Empty;
	// The language file wins when present; the translator is built once from it and not reloaded
	// if the file later changes.
	if (File.Exists(ApplicationSettings.LangJsonFile))
	{
		if (translator == null)
		{
			translator = new MultiLan.MultiLan(ApplicationSettings.LangJsonFile);
		}
		result = translator.Translate(key);
	}
	else
	{
		result = ResourceStrings.ResourceManager().GetString(key);
	}
	return result;
}

/// <summary>
/// The name the groups' window and floor entries call Localize by.
/// </summary>
internal static string Translate(string key) => Localize(key);
}
