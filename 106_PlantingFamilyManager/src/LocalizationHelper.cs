using System.IO;
using PlantingFamilyManager.Handlers;

internal static class LocalizationHelper
{
private static MultiLan translator;

internal static string Localize(string key)
{
	string result = string.Empty;
	// The language file wins when present; the translator is built once from it and not reloaded
	// if the file later changes.
	if (File.Exists(ApplicationSettings.LangJsonFile))
	{
		if (translator == null)
		{
			translator = new MultiLan(ApplicationSettings.LangJsonFile);
		}
		result = translator.Translate(key);
	}
	else
	{
		result = ResourceStrings.ResourceManager().GetString(key);
	}
	return result;
}
}
