/*
 * Reads, writes and deletes string values under keys of HKEY_CURRENT_USER, with key paths relative
 * to that hive. Each method opens the key through Visual Basic late binding of
 * RegistryKey.OpenSubKey, read-only for the readers and writable for DeleteValue, WriteValue and
 * CreateKey. Each one also calls KeyExists separately to decide whether the key is present.
 * WriteValue falls back to CreateKey when the key is missing and then reopens the key before
 * writing.
 */
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using Microsoft.Win32;
using System.Runtime.CompilerServices;

internal sealed class RegistryHelper2
{
	/// <summary>
	/// Opens the key read-only. OpenSubKey returns null for a missing key, so the result is true
	/// only when a handle came back, and that handle is closed at once.
	/// </summary>
	public static bool KeyExists(string maId)
	{
		RegistryKey reg_flds;
		bool flag = false;
		checked
		{
			object expression = Registry.CurrentUser;
			string memberName = "OpenSubKey";
			
			object[] args = new object[]
			{
				maId,
				false
			};
			object[] array = args;
			bool[] array2 = new bool[]
			{
				true,
				false
			};
			bool[] array3 = array2;
			// The copy-back flags {true, false} let the late binder write the first argument back
			// into maId after the call. OpenSubKey takes its name by value, so the string comes
			// back unchanged; the other methods repeat this pattern.
			object o = NewLateBinding.LateGet(expression, null, memberName, args, null, null, array2);
			if (array3[0])
			{
				maId = (string)Conversions.ChangeType(RuntimeHelpers.GetObjectValue(array[0]), typeof(string));
			}
			reg_flds = (RegistryKey)o;
			bool flag2 = Information.IsNothing(reg_flds);
			bool result;
			if (flag2)
			{
				result = flag;
			}
			else
			{
				flag = true;
				reg_flds.Close();
				result = flag;
			}
			return result;
		}
	}

	/// <summary>
	/// Returns true only when the key exists and the named value is non-null, and only then does it
	/// assign maValue.
	/// </summary>
	public static bool TryReadValue(string maId, string maValueName, ref string maValue)
	{
		bool flag = false;
		checked
		{
			object expression = Registry.CurrentUser;
			string memberName = "OpenSubKey";
			
			object[] args = new object[]
			{
				maId,
				false
			};
			object[] array = args;
			bool[] array2 = new bool[]
			{
				true,
				false
			};
			bool[] array3 = array2;
			object obj = NewLateBinding.LateGet(expression, null, memberName, args, null, null, array2);
			if (array3[0])
			{
				maId = (string)Conversions.ChangeType(RuntimeHelpers.GetObjectValue(array[0]), typeof(string));
			}
			RegistryKey registryKey = (RegistryKey)obj;
			// KeyExists is tested first, so for a missing key the && stops before GetValue is
			// called on the null handle.
			flag = RegistryHelper2.KeyExists(maId) && !Information.IsNothing(RuntimeHelpers.GetObjectValue(registryKey.GetValue(maValueName)));
			bool flag2 = flag;
			if (flag2)
			{
				bool flag3 = !Information.IsNothing(RuntimeHelpers.GetObjectValue(registryKey.GetValue(maValueName)));
				if (flag3)
				{
					// On any false result the caller's maValue keeps its previous value.
					// Conversions.ToString turns non-string data, such as a DWORD 5, into "5".
					maValue = Conversions.ToString(registryKey.GetValue(maValueName));
					flag = true;
				}
			}
			if (registryKey != null)
			{
				registryKey.Close();
			}
			bool result = flag;
			return result;
		}
	}

	/// <summary>
	/// Returns true only when the key exists and holds at least one value. rgs is replaced whenever
	/// the key exists, so a key with no values leaves rgs empty and returns false, while a key with
	/// two values returns true with rgs.Length 2.
	/// </summary>
	public static bool TryReadValueNames(string maId, ref string[] rgs)
	{
		bool flag = false;
		checked
		{
			object expression = Registry.CurrentUser;
			string memberName = "OpenSubKey";
			
			object[] args = new object[]
			{
				maId,
				false
			};
			object[] array = args;
			bool[] array2 = new bool[]
			{
				true,
				false
			};
			bool[] array3 = array2;
			object obj = NewLateBinding.LateGet(expression, null, memberName, args, null, null, array2);
			if (array3[0])
			{
				maId = (string)Conversions.ChangeType(RuntimeHelpers.GetObjectValue(array[0]), typeof(string));
			}
			RegistryKey registryKey = (RegistryKey)obj;
			flag = RegistryHelper2.KeyExists(maId);
			bool flag2 = flag;
			if (flag2)
			{
				rgs = registryKey.GetValueNames();
				bool flag3 = rgs.Length > 0;
				flag = (flag3 ? true : false);
			}
			bool flag4 = Information.IsNothing(registryKey);
			bool result;
			if (flag4)
			{
				result = flag;
			}
			else
			{
				registryKey.Close();
				result = flag;
			}
			return result;
		}
	}

	/// <summary>
	/// Opens the key writable and deletes the value only when it is present, so a missing value or
	/// missing key raises no error.
	/// </summary>
	public static bool DeleteValue(string maId, string maValueName)
	{
		RegistryKey reg_w;
		bool flag = false;
		checked
		{
			object expression = Registry.CurrentUser;
			string memberName = "OpenSubKey";
			
			object[] args = new object[]
			{
				maId,
				true
			};
			object[] array = args;
			bool[] array2 = new bool[]
			{
				true,
				false
			};
			bool[] array3 = array2;
			object obj = NewLateBinding.LateGet(expression, null, memberName, args, null, null, array2);
			if (array3[0])
			{
				maId = (string)Conversions.ChangeType(RuntimeHelpers.GetObjectValue(array[0]), typeof(string));
			}
			reg_w = (RegistryKey)obj;
			flag = RegistryHelper2.KeyExists(maId);
			bool flag2 = flag;
			if (flag2)
			{
				bool flag3 = !Information.IsNothing(RuntimeHelpers.GetObjectValue(reg_w.GetValue(maValueName)));
				if (flag3)
				{
					reg_w.DeleteValue(maValueName);
				}
			}
			
			if (reg_w != null)
			{
				reg_w.Close();
			}
			// The result is true on every path that reaches this point, whether or not anything
			// was deleted.
			flag = true;
			bool result = flag;
			
			return result;
		}
	}

	/// <summary>
	/// Writes maValue as a string value, replacing any existing data under maValueName. If
	/// KeyExists reports the key missing, it creates the key first and then reopens it writable.
	/// </summary>
	public static bool WriteValue(string maId, string maValueName, string maValue)
	{
		checked
		{
			object expression = Registry.CurrentUser;
			string memberName = "OpenSubKey";
			string keyName = maId;
			
			object[] array = new object[]
			{
				keyName,
				true
			};
			object[] array2 = array;
			bool[] array3 = new bool[]
			{
				true,
				false
			};
			bool[] array4 = array3;
			object obj = NewLateBinding.LateGet(expression, null, memberName, array, null, null, array3);
			if (array4[0])
			{
				keyName = (string)Conversions.ChangeType(RuntimeHelpers.GetObjectValue(array2[0]), typeof(string));
			}
			RegistryKey registryKey = (RegistryKey)obj;
			bool flag = false;
			flag = RegistryHelper2.KeyExists(maId);
			bool flag2 = flag;
			if (flag2)
			{
				Information.IsNothing(RuntimeHelpers.GetObjectValue(registryKey.GetValue(maValueName)));
			}
			else
			{
				bool flag3 = RegistryHelper2.CreateKey(maId);
				if (!flag3)
				{
					// The first open found no key here, so this handle is normally null and the
					// check keeps Close from running on it.
					if (registryKey != null)
					{
						registryKey.Close();
					}
					flag = flag3;
					return flag;
				}
				// The earlier writable open returned null for the missing key, so a fresh handle
				// is needed before SetValue.
				registryKey = Registry.CurrentUser.OpenSubKey(maId, true);
			}
			
			registryKey.SetValue(maValueName, maValue);
			registryKey.Close();
			flag = true;
			return flag;
		}
	}

	/// <summary>
	/// CreateSubKey creates any missing parent keys along the path, and it is called only when
	/// KeyExists is false. Its returned handle is not kept.
	/// </summary>
	public static bool CreateKey(string maId)
	{
		checked
		{
			object expression = Registry.CurrentUser;
			string memberName = "OpenSubKey";
			string keyName = maId;
			object[] array = new object[]
			{
				keyName,
				true
			};
			object[] array2 = array;
			bool[] array3 = new bool[]
			{
				true,
				false
			};
			bool[] array4 = array3;
			object obj = NewLateBinding.LateGet(expression, null, memberName, array, null, null, array3);
			if (array4[0])
			{
				keyName = (string)Conversions.ChangeType(RuntimeHelpers.GetObjectValue(array2[0]), typeof(string));
			}
			RegistryKey registryKey = (RegistryKey)obj;
			// keyName rather than maId is tested, holding whatever the late binder copied back.
			bool flag = RegistryHelper2.KeyExists(keyName);
			if (!flag)
			{
				object expression2 = Registry.CurrentUser;
				string memberName2 = "CreateSubKey";
				string createName = keyName;
				object[] array5 = new object[]
				{
					createName
				};
				array2 = array5;
				bool[] array6 = new bool[]
				{
					true
				};
				array4 = array6;
				NewLateBinding.LateCall(expression2, null, memberName2, array5, null, null, array6, true);
				if (array4[0])
				{
					keyName = (string)Conversions.ChangeType(RuntimeHelpers.GetObjectValue(array2[0]), typeof(string));
				}
			}
			object expression3 = Registry.CurrentUser;
			string memberName3 = "OpenSubKey";
			string reopenName = keyName;
			object[] array7 = new object[]
			{
				reopenName,
				true
			};
			array2 = array7;
			bool[] array8 = new bool[]
			{
				true,
				false
			};
			array4 = array8;
			// The key is reopened writable and closed, and true is returned once that succeeds.
			object obj2 = NewLateBinding.LateGet(expression3, null, memberName3, array7, null, null, array8);
			if (array4[0])
			{
				keyName = (string)Conversions.ChangeType(RuntimeHelpers.GetObjectValue(array2[0]), typeof(string));
			}
			RegistryKey registryKey2 = (RegistryKey)obj2;
			registryKey2.Close();
			flag = true;
			bool result = flag;
			return result;
		}
	}
}
