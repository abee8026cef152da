using System;
using System.Collections.Generic;
using Microsoft.VisualBasic.CompilerServices;
using Microsoft.Win32;

/// <summary>
/// The loader's user settings: the values under its own key of the current user hive (the key that
/// RegistryStore works on), read once at start by Initialize. GetValue gives a value's text, or an
/// empty string when the value is absent or Initialize has not run.
/// </summary>
internal sealed class UIConfig
{
    private static readonly Dictionary<string, string> Values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

    public static void Initialize()
    {
        Values.Clear();
        RegistryKey key = RegistryStore.OpenOrCreateKey(StringDecoder.jb(1483169222));
        foreach (string name in key.GetValueNames())
        {
            Values[name] = Conversions.ToString(key.GetValue(name));
        }
    }

    public static string GetValue(string name)
    {
        return Values.TryGetValue(name, out string value) ? value : string.Empty;
    }
}
