/*
 * Reads and writes per-user settings under HKEY_CURRENT_USER, creating the given subkey path when
 * it is missing. Each read method opens the key writable and falls back to a caller-supplied
 * default when the key or the named value is absent. The result goes into a string, a TextBox or a
 * CheckBox, while saveValueToReestr writes values back as strings.
 */
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using Microsoft.Win32;

namespace clChooseRailingType
{
	public class clReestrParam
	{
		// The program's own folder in the user's registry (the key the updater's code names).
		public static string putProg = "Software\\Evderio";

		public clReestrParam()
		{
		}

		/// <summary>
		/// Opens the path writable, creating it first when absent, so a missing path yields a
		/// freshly opened key rather than null.
		/// </summary>
		public static RegistryKey MakeReestrFolder(string sFolderPath)
		{
			RegistryKey registryKey = MyServices2.Computer.Registry.CurrentUser;
			RegistryKey registryKey2 = registryKey.OpenSubKey(sFolderPath, true);
			if (Information.IsNothing(registryKey2))
			{
				registryKey.CreateSubKey(sFolderPath);
			}
			registryKey2 = registryKey.OpenSubKey(sFolderPath, true);
			return registryKey2;
		}

		public static void GetValueToTextBox(string parName, TextBox tb, string sFolderPath, string defaultValue = "1")
		{
			RegistryKey registryKey = MyServices2.Computer.Registry.CurrentUser;
			RegistryKey registryKey2 = registryKey.OpenSubKey(sFolderPath, true);
			if (Information.IsNothing(registryKey2))
			{
				registryKey.CreateSubKey(sFolderPath);
				// A key created just now holds no values, so the default is shown without a
				// lookup.
				tb.Text = defaultValue;
				return;
			}
			if (!Information.IsNothing(registryKey2.GetValue(parName)))
			{
				tb.Text = Conversions.ToString(registryKey2.GetValue(parName));
				return;
			}
			tb.Text = defaultValue;
		}

		public static void GetValueToCheckBox(string parName, CheckBox cb, string sFolderPath, bool defaultValue = false)
		{
			RegistryKey registryKey = MyServices2.Computer.Registry.CurrentUser;
			RegistryKey registryKey2 = registryKey.OpenSubKey(sFolderPath, true);
			if (Information.IsNothing(registryKey2))
			{
				registryKey.CreateSubKey(sFolderPath);
				cb.Checked = defaultValue;
				return;
			}
			if (!Information.IsNothing(registryKey2.GetValue(parName)))
			{
				// Uses Visual Basic comparison rules: a stored value equal to 1 checks the box,
				// any other stored value clears it, and only a missing value falls back to the
				// default.
				if (Operators.ConditionalCompareObjectEqual(registryKey2.GetValue(parName), 1, false))
				{
					cb.Checked = true;
					return;
				}
				cb.Checked = false;
				return;
			}
			else
			{
				cb.Checked = defaultValue;
			}
		}

		public static void saveValueToReestr(string parName, string sFolderPath, string Value)
		{
			RegistryKey registryKey = MyServices2.Computer.Registry.CurrentUser;
			RegistryKey registryKey2 = registryKey.OpenSubKey(sFolderPath, true);
			if (Information.IsNothing(registryKey2))
			{
				registryKey2 = registryKey.CreateSubKey(sFolderPath);
			}
			// The value is stored as a registry string, so a flag saved as "1" later reads back as
			// text.
			registryKey2.SetValue(parName, Value);
		}

		public static string GetValue(string parName, string sFolderPath, string defaultValue)
		{
			// Example: if the key exists but parName is unset, the default is returned; if parName
			// holds 5, "5" is returned.
			string result = defaultValue;
			RegistryKey registryKey = MyServices2.Computer.Registry.CurrentUser;
			RegistryKey registryKey2 = registryKey.OpenSubKey(sFolderPath, true);
			if (Information.IsNothing(registryKey2))
			{
				registryKey.CreateSubKey(sFolderPath);
				result = defaultValue;
			}
			else if (!Information.IsNothing(registryKey2.GetValue(parName)))
			{
				result = Conversions.ToString(registryKey2.GetValue(parName));
			}
			else
			{
				result = defaultValue;
			}
			return result;
		}
	}
}
