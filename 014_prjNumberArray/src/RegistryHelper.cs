/*
 * Reads string settings from subkeys of HKEY_CURRENT_USER, creating a missing subkey on the way,
 * and falls back to a caller-supplied default when the key or value is absent.
 */
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Microsoft.VisualBasic.CompilerServices;
using Microsoft.Win32;

internal sealed partial class RegistryHelper
{
	/// <summary>
	/// The reopen after CreateSubKey makes the result the same writable handle whether or not the
	/// subkey existed before.
	/// </summary>
	public static RegistryKey OpenOrCreateKey(string keyPath)
	{
		RegistryKey registryKey = MyServices2.Computer.Registry.CurrentUser;
		RegistryKey registryKey2 = registryKey.OpenSubKey(keyPath, writable: true);
		if (Microsoft.VisualBasic.Information.IsNothing(registryKey2))
		{
			registryKey.CreateSubKey(keyPath);
		}
		registryKey2 = registryKey.OpenSubKey(keyPath, writable: true);
		RegistryKey result = registryKey2;
		return result;
	}

	public static void LoadTextBoxValue(string valueName, TextBox textBox, string keyPath, string defaultValue)
	{
		RegistryKey registryKey = MyServices2.Computer.Registry.CurrentUser;
		RegistryKey registryKey2 = registryKey.OpenSubKey(keyPath, writable: true);
		if (Microsoft.VisualBasic.Information.IsNothing(registryKey2))
		{
			// A freshly created key holds no values, so the default is shown at once.
			registryKey.CreateSubKey(keyPath, RegistryKeyPermissionCheck.ReadWriteSubTree);
			textBox.Text = defaultValue;
		}
		else if (Microsoft.VisualBasic.Information.IsNothing(RuntimeHelpers.GetObjectValue(registryKey2.GetValue(valueName))))
		{
			textBox.Text = defaultValue;
		}
		else
		{
			textBox.Text = Conversions.ToString(registryKey2.GetValue(valueName));
		}
	}

	public static string ReadStringValue(string valueName, string keyPath, string defaultValue)
	{
		string result = defaultValue;
		RegistryKey registryKey = MyServices2.Computer.Registry.CurrentUser;
		RegistryKey registryKey2 = registryKey.OpenSubKey(keyPath, writable: true);
		if (Microsoft.VisualBasic.Information.IsNothing(registryKey2))
		{
			registryKey.CreateSubKey(keyPath);
			result = defaultValue;
		}
		else
		{
			// An existing value goes through Conversions.ToString, so a stored number comes back
			// as its digits.
			result = (Microsoft.VisualBasic.Information.IsNothing(RuntimeHelpers.GetObjectValue(registryKey2.GetValue(valueName))) ? defaultValue : Conversions.ToString(registryKey2.GetValue(valueName)));
		}
		return result;
	}
}
