/*
 * Keeps a path string and an on/off status in the current user's registry, three key levels deep.
 * The writers open the top key for writing and do nothing if it is absent. They create the second
 * and third levels when missing and reopen each one for writing. The readers walk the same chain
 * read-only. They return an empty string for the path, and true for the status, when any level or
 * value is missing.
 */
using Microsoft.Win32;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS.RegistryManagerNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class RegistryStore : IRegistryManager
{
	public void SavePath(string path)
	{
		// The top key is only opened, never created. If it does not exist, the path is not saved.
		RegistryKey rootKey = Registry.CurrentUser.OpenSubKey(StringResolver.Lookup2(-1193608642), true);
		if (rootKey == null)
			return;
		RegistryKey appKey = rootKey.OpenSubKey(StringResolver.Lookup2(-1193608689), true);
		if (appKey == null)
		{
			// CreateSubKey's result is not used. The key is opened again with write access.
			rootKey.CreateSubKey(StringResolver.Lookup2(-1193608689));
			appKey = rootKey.OpenSubKey(StringResolver.Lookup2(-1193608689), true);
		}
		if (appKey == null)
			return;
		RegistryKey settingsKey = appKey.OpenSubKey(StringResolver.Lookup2(-1193609677), true);
		if (settingsKey == null)
		{
			appKey.CreateSubKey(StringResolver.Lookup2(-1193609677));
			settingsKey = appKey.OpenSubKey(StringResolver.Lookup2(-1193609677), true);
		}
		// The value is written only if the settings key could be opened.
		settingsKey?.SetValue(StringResolver.Lookup2(-1193609702), path);
	}
	public string GetPath()
	{
		RegistryKey appKey = Registry.CurrentUser.OpenSubKey(StringResolver.Lookup2(-1193608642))?.OpenSubKey(StringResolver.Lookup2(-1193608689));
		RegistryKey settingsKey = appKey?.OpenSubKey(StringResolver.Lookup2(-1193609677));
		object value = settingsKey?.GetValue(StringResolver.Lookup2(-1193609702));
		// A missing value, or one that is not a string, gives string.Empty.
		return value as string ?? string.Empty;
	}
	public void SaveStatus(bool status)
	{
		RegistryKey rootKey = Registry.CurrentUser.OpenSubKey(StringResolver.Lookup2(-1193608642), true);
		if (rootKey == null)
			return;
		RegistryKey appKey = rootKey.OpenSubKey(StringResolver.Lookup2(-1193608689), true);
		if (appKey == null)
		{
			rootKey.CreateSubKey(StringResolver.Lookup2(-1193608689));
			appKey = rootKey.OpenSubKey(StringResolver.Lookup2(-1193608689), true);
		}
		if (appKey == null)
			return;
		RegistryKey settingsKey = appKey.OpenSubKey(StringResolver.Lookup2(-1193609677), true);
		if (settingsKey == null)
		{
			appKey.CreateSubKey(StringResolver.Lookup2(-1193609677));
			settingsKey = appKey.OpenSubKey(StringResolver.Lookup2(-1193609677), true);
		}
		// The status is stored as the integer 1 for true or 0 for false.
		settingsKey?.SetValue(StringResolver.Lookup2(-1193609500), status ? 1 : 0);
	}
	public bool GetStatus()
	{
		RegistryKey appKey = Registry.CurrentUser.OpenSubKey(StringResolver.Lookup2(-1193608642))?.OpenSubKey(StringResolver.Lookup2(-1193608689));
		RegistryKey settingsKey = appKey?.OpenSubKey(StringResolver.Lookup2(-1193609677));
		object value = settingsKey?.GetValue(StringResolver.Lookup2(-1193609500));
		// A missing value, or one that is not an int, counts as 1 and gives true. A stored 0 gives
		// false, and any other integer gives true.
		return (value is int status ? status : 1) != 0;
	}
}
