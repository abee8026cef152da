/*
 * Reads and writes keys and string values under the current user's registry hive
 * (HKEY_CURRENT_USER), reached through MyServices2.Computer. Each method opens the key with a
 * late-bound call on the hive, using a member name that StringResolver returns at run time, and
 * casts the result to RegistryKey. KeyExists is the base check the other methods call before they
 * touch a value. CreateKey and WriteValue open the key with true as the second argument,
 * KeyExists, ReadValue and ListValueNames with false. Each method closes the handles it uses
 * before it returns.
 */
using System.Runtime.CompilerServices;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

internal sealed class RegistryStore
{
    public RegistryStore()
    {
    }

    /// <summary>
    /// Returns true only when the late-bound open returns a key, and closes that key again; a null
    /// result gives false.
    /// </summary>
    public static bool KeyExists(string keyPath)
    {
        bool flag = false;
        Microsoft.Win32.RegistryKey registryKey = MyServices2.Computer.Registry.CurrentUser;
        string text = StringResolver.GetString(657137973);
        object[] args =
        {
            keyPath,
            false
        };
        // The late binder sets an argsCopyBack entry to true only when that argument matched a
        // ByRef parameter, so keyPath is replaced only in that case.
        object[] array = args;
        bool[] argsCopyBack =
        {
            true,
            false
        };
        bool[] array2 = argsCopyBack;
        object obj = NewLateBinding.LateGet(registryKey, null, text, args, null, null, argsCopyBack);
        bool flag2 = array2[0];
        if (flag2)
        {
            keyPath = (string)Conversions.ChangeType(RuntimeHelpers.GetObjectValue(array[0]), typeof(string));
        }

        Microsoft.Win32.RegistryKey registryKey2 = (Microsoft.Win32.RegistryKey)obj;
        bool result;
        if (Information.IsNothing(registryKey2))
        {
            result = flag;
        }
        else
        {
            flag = true;
            registryKey2.Close();
            result = flag;
        }

        return result;
    }

    /// <summary>
    /// Creates the key when KeyExists reports it missing, then opens it again with true and closes
    /// it. The only return gives true; if the final open returns null, the cast and Close throw
    /// NullReferenceException instead.
    /// </summary>
    public static bool CreateKey(string keyPath)
    {
        object obj = MyServices2.Computer.Registry.CurrentUser;
        object obj2 = obj;
        string text = StringResolver.GetString(657137973);
        object[] args =
        {
            keyPath,
            true
        };
        object[] array = args;
        bool[] argsCopyBack =
        {
            true,
            false
        };
        bool[] array2 = argsCopyBack;
        object obj3 = NewLateBinding.LateGet(obj2, null, text, args, null, null, argsCopyBack);
        bool flag = array2[0];
        if (flag)
        {
            keyPath = (string)Conversions.ChangeType(RuntimeHelpers.GetObjectValue(array[0]), typeof(string));
        }

        _ = (Microsoft.Win32.RegistryKey)obj3;
        // The late-bound creating call runs only for a missing key, so an existing key and its
        // values are left as they are.
        if (!KeyExists(keyPath))
        {
            object obj4 = obj;
            string text2 = StringResolver.GetString(657137956);
            object[] args2 =
            {
                keyPath
            };
            array = args2;
            bool[] argsCopyBack2 =
            {
                true
            };
            array2 = argsCopyBack2;
            NewLateBinding.LateCall(obj4, null, text2, args2, null, null, argsCopyBack2, true);
            bool flag2 = array2[0];
            if (flag2)
            {
                keyPath = (string)Conversions.ChangeType(RuntimeHelpers.GetObjectValue(array[0]), typeof(string));
            }
        }

        object obj5 = obj;
        string text3 = StringResolver.GetString(657137973);
        object[] args3 =
        {
            keyPath,
            true
        };
        array = args3;
        bool[] argsCopyBack3 =
        {
            true,
            false
        };
        array2 = argsCopyBack3;
        object obj6 = NewLateBinding.LateGet(obj5, null, text3, args3, null, null, argsCopyBack3);
        bool flag3 = array2[0];
        if (flag3)
        {
            keyPath = (string)Conversions.ChangeType(RuntimeHelpers.GetObjectValue(array[0]), typeof(string));
        }

        ((Microsoft.Win32.RegistryKey)obj6).Close();
        return true;
    }

    /// <summary>
    /// Returns the KeyExists result, so an existing key gives true even when valueName is absent,
    /// and value is then left unchanged. value is set only when GetValue returns non-null, after
    /// Conversions.ToString converts it.
    /// </summary>
    public static bool ReadValue(string keyPath, string valueName, ref string value)
    {
        bool flag = false;
        Microsoft.Win32.RegistryKey registryKey = MyServices2.Computer.Registry.CurrentUser;
        string text = StringResolver.GetString(657137973);
        object[] args =
        {
            keyPath,
            false
        };
        object[] array = args;
        bool[] argsCopyBack =
        {
            true,
            false
        };
        bool[] array2 = argsCopyBack;
        object obj = NewLateBinding.LateGet(registryKey, null, text, args, null, null, argsCopyBack);
        bool flag2 = array2[0];
        if (flag2)
        {
            keyPath = (string)Conversions.ChangeType(RuntimeHelpers.GetObjectValue(array[0]), typeof(string));
        }

        Microsoft.Win32.RegistryKey registryKey2 = (Microsoft.Win32.RegistryKey)obj;
        // This check is what keeps GetValue from being called on a null handle when the key is
        // missing.
        flag = KeyExists(keyPath);
        if (flag && !Information.IsNothing(RuntimeHelpers.GetObjectValue(registryKey2.GetValue(valueName))))
        {
            value = Conversions.ToString(registryKey2.GetValue(valueName));
            flag = true;
        }

        registryKey2?.Close();
        return flag;
    }

    /// <summary>
    /// valueNames is replaced whenever the key exists, even with an empty array, but the result is
    /// true only when at least one value name was found. A missing key leaves valueNames untouched
    /// and returns false.
    /// </summary>
    public static bool ListValueNames(string keyPath, ref string[] valueNames)
    {
        bool flag = false;
        Microsoft.Win32.RegistryKey registryKey = MyServices2.Computer.Registry.CurrentUser;
        string text = StringResolver.GetString(657137973);
        object[] args =
        {
            keyPath,
            false
        };
        object[] array = args;
        bool[] argsCopyBack =
        {
            true,
            false
        };
        bool[] array2 = argsCopyBack;
        object obj = NewLateBinding.LateGet(registryKey, null, text, args, null, null, argsCopyBack);
        bool flag2 = array2[0];
        if (flag2)
        {
            keyPath = (string)Conversions.ChangeType(RuntimeHelpers.GetObjectValue(array[0]), typeof(string));
        }

        Microsoft.Win32.RegistryKey registryKey2 = (Microsoft.Win32.RegistryKey)obj;
        flag = KeyExists(keyPath);
        if (flag)
        {
            valueNames = registryKey2.GetValueNames();
            checked
            {
                if (valueNames.Length > 0)
                {
                    flag = true;
                }
                else
                {
                    flag = false;
                }
            }
        }

        registryKey2?.Close();
        return flag;
    }

    /// <summary>
    /// Removes valueName only when both the key and the value exist. Every path that returns gives
    /// true, so a missing key or value is not reported to the caller.
    /// </summary>
    public static bool DeleteValue(string keyPath, string valueName)
    {
        Microsoft.Win32.RegistryKey registryKey = MyServices2.Computer.Registry.CurrentUser;
        string text = StringResolver.GetString(657137973);
        object[] args =
        {
            keyPath,
            true
        };
        object[] array = args;
        bool[] argsCopyBack =
        {
            true,
            false
        };
        bool[] array2 = argsCopyBack;
        object obj = NewLateBinding.LateGet(registryKey, null, text, args, null, null, argsCopyBack);
        bool flag = array2[0];
        if (flag)
        {
            keyPath = (string)Conversions.ChangeType(RuntimeHelpers.GetObjectValue(array[0]), typeof(string));
        }

        Microsoft.Win32.RegistryKey registryKey2 = (Microsoft.Win32.RegistryKey)obj;
        if (KeyExists(keyPath) && !Information.IsNothing(RuntimeHelpers.GetObjectValue(registryKey2.GetValue(valueName))))
        {
            registryKey2.DeleteValue(valueName);
        }

        registryKey2?.Close();
        return true;
    }

    /// <summary>
    /// The key must already exist when the handle is opened. If it is created inside this call, the
    /// handle is opened again before the value is written.
    /// </summary>
    public static bool WriteValue(string keyPath, string valueName, string value)
    {
        bool result = false;
        Microsoft.Win32.RegistryKey registryKey = MyServices2.Computer.Registry.CurrentUser;
        string text = StringResolver.GetString(657137973);
        object[] args =
        {
            keyPath,
            true
        };
        object[] array = args;
        bool[] argsCopyBack =
        {
            true,
            false
        };
        bool[] array2 = argsCopyBack;
        object obj = NewLateBinding.LateGet(registryKey, null, text, args, null, null, argsCopyBack);
        bool flag = array2[0];
        if (flag)
        {
            keyPath = (string)Conversions.ChangeType(RuntimeHelpers.GetObjectValue(array[0]), typeof(string));
        }

        Microsoft.Win32.RegistryKey registryKey2 = (Microsoft.Win32.RegistryKey)obj;
        // result stays false only on the branch where CreateKey fails. Every other path ends with
        // the value written and true returned.
        result = KeyExists(keyPath);
        bool flag2 = result;
        if (!flag2)
        {
            flag2 = CreateKey(keyPath);
            if (!flag2)
            {
                registryKey2.Close();
                return result;
            }

            registryKey2 = (Microsoft.Win32.RegistryKey)NewLateBinding.LateGet(registryKey, null, text, new object[] { keyPath, true }, null, null, null);
        }

        // Because a string is passed, SetValue stores it with the registry's string value kind.
        registryKey2.SetValue(valueName, value);
        registryKey2.Close();
        result = true;

        return result;
    }
}
