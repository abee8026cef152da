/*
 * Keeps the add-in's settings in the registry through RegistryStore and also lists Revit family
 * types that can be placed. The list key holds stored strings under generated names (a fixed
 * prefix plus a number), which FindSettingKey, GenerateUniqueName, SaveSetting, EnsureSetting and
 * LoadAllSettings work with. The value key holds named strings that SaveValue and
 * ReadFallbackValue write and read. ValidateKey creates a missing key before a write and shows a
 * translated critical message box when that fails. GetPlaceableElementTypes queries the Revit
 * document and does not touch the registry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

[StandardModule]
internal sealed class SettingsStore
{
    private static string listKeyPath = StringResolver.GetString(657138075);

    private static string valueKeyPath = StringResolver.GetString(657138165);

    public static void PrepareDocument(Document document)
    {
    }

    /// <summary>
    /// Collects the ids of all model categories, casts them to BuiltInCategory, and keeps only
    /// element types whose exact runtime type is FamilySymbol, so subclasses are dropped. Of those,
    /// it returns the symbols whose family placement type is OneLevelBased.
    /// </summary>
    public static List<Element> GetPlaceableElementTypes(Document document)
    {
        List<BuiltInCategory> list = new List<BuiltInCategory>();
        foreach (Category category in document.Settings.Categories)
        {
            if (category.CategoryType == CategoryType.Model)
            {
                list.Add((BuiltInCategory)category.Id.IntegerValue);
            }
        }

        return new FilteredElementCollector(document)
            .WherePasses(new ElementMulticategoryFilter(list))
            .WhereElementIsElementType()
            .Where(element => element.GetType() == typeof(FamilySymbol))
            .Cast<FamilySymbol>()
            .ToList()
            .Where(symbol => symbol.Family.FamilyPlacementType == FamilyPlacementType.OneLevelBased)
            .Cast<Element>()
            .ToList();
    }

    /// <summary>
    /// Removes the list entry whose data equals value. It returns true when the list key is missing
    /// or no entry matches. On an exception the message is shown in a box, and the flag returns
    /// with whatever value it last held.
    /// </summary>
    public static bool EnsureSetting(string value)
    {
        bool flag = false;
        string text = string.Empty;
        try
        {
            flag = RegistryStore.KeyExists(listKeyPath);
            if (flag)
            {
                flag = FindSettingKey(value, ref text);
                if (flag)
                {
                    flag = RegistryStore.DeleteValue(listKeyPath, text);
                }
                else
                {
                    flag = true;
                }
            }
            else
            {
                flag = true;
            }
        }
        catch (Exception ex)
        {
            ProjectData.SetProjectError(ex);
            Exception ex2 = ex;
            Interaction.MsgBox(ex2.Message, MsgBoxStyle.OkOnly, null);
            ProjectData.ClearProjectError();
        }

        return flag;
    }

    /// <summary>
    /// When value is already stored, this returns true without writing anything. Otherwise it
    /// writes value under a newly generated name and ignores the result of WriteValue.
    /// </summary>
    public static bool SaveSetting(string value)
    {
        bool flag = false;
        string text = string.Empty;
        flag = ValidateKey(listKeyPath);
        bool result;
        if (flag)
        {
            flag = FindSettingKey(value, ref text);
            if (!flag)
            {
                flag = GenerateUniqueName(listKeyPath, ref text);
                if (flag)
                {
                    RegistryStore.WriteValue(listKeyPath, text, value);
                }
            }

            result = flag;
        }
        else
        {
            result = false;
        }

        return result;
    }

    /// <summary>
    /// Returns the ValidateKey result only. The outcome of the write itself is not checked.
    /// </summary>
    public static bool SaveValue(string value, string name)
    {
        bool flag = ValidateKey(valueKeyPath);
        if (flag)
        {
            RegistryStore.WriteValue(valueKeyPath, name, value);
        }

        return flag;
    }

    /// <summary>
    /// Returns false for a missing value key. Otherwise it returns the ReadValue result, which is
    /// true for an existing key even when name is absent.
    /// </summary>
    public static bool ReadFallbackValue(ref string value, string name)
    {
        bool flag = false;
        flag = RegistryStore.KeyExists(valueKeyPath);
        bool result;
        if (flag)
        {
            flag = RegistryStore.ReadValue(valueKeyPath, name, ref value);
            if (flag)
            {
                flag = true;
            }

            result = flag;
        }
        else
        {
            result = false;
        }

        return result;
    }

    public static bool ValidateKey(string keyPath)
    {
        bool flag = false;
        flag = RegistryStore.KeyExists(keyPath);
        if (!flag)
        {
            flag = RegistryStore.CreateKey(keyPath);
            if (!flag)
            {
                Interaction.MsgBox(Translator.GetTranslator().Translate(StringResolver.GetString(657138135)), MsgBoxStyle.Critical,
                    Translator.GetTranslator().Translate(StringResolver.GetString(657138121)));
            }
        }

        return flag;
    }

    /// <summary>
    /// Each pass compares every name with prefix+index using a case-sensitive binary comparison. A
    /// match raises index and starts the scan again, until a full pass finds no match. Example:
    /// names {prefix1, prefix0} set index to 1 on the first pass and 2 on the second, the third
    /// pass finds nothing, and name becomes prefix2.
    /// </summary>
    public static bool GenerateUniqueName(string keyPath, ref string name)
    {
        string[] array = null;
        string prefix = StringResolver.GetString(657137697);
        int index = 0;
        try
        {
            // A missing key or an empty key leaves index at 0.
            if (RegistryStore.ListValueNames(keyPath, ref array))
            {
                bool found;
                do
                {
                    found = false;
                    string[] array2 = array;
                    for (int i = 0; i < array2.Length; i = checked(i + 1))
                    {
                        if (Operators.CompareString(array2[i],
                            prefix + Conversions.ToString(index), false) == 0)
                        {
                            index = checked(index + 1);
                            found = true;
                            break;
                        }
                    }
                }
                while (found);
            }
        }
        catch (Exception ex)
        {
            ProjectData.SetProjectError(ex);
            Exception ex2 = ex;
            Interaction.MsgBox(ex2.Message, MsgBoxStyle.Critical, Translator.GetTranslator().Translate(StringResolver.GetString(657138121)));
            ProjectData.ClearProjectError();
        }

        // This line also runs after an exception, so name is built from whatever index had been
        // reached. The method has a single return, and it gives true.
        name = prefix + Conversions.ToString(index);
        return true;
    }

    /// <summary>
    /// Reads every entry in the list key and returns the name of the first one whose data exactly
    /// equals value, using binary comparison. If nothing matches, it returns false.
    /// </summary>
    public static bool FindSettingKey(string value, ref string key)
    {
        string[] array = null;
        bool flag = false;
        string text = string.Empty;
        flag = RegistryStore.ListValueNames(listKeyPath, ref array);
        if (flag)
        {
            string[] array2 = array;
            for (int i = 0; i < array2.Length; i = checked(i + 1))
            {
                string text2 = array2[i];
                flag = RegistryStore.ReadValue(listKeyPath, text2, ref text);
                if (flag)
                {
                    if (Operators.CompareString(value, text, false) == 0)
                    {
                        key = text2;
                        flag = true;
                        return flag;
                    }

                    flag = false;
                }
            }
        }

        return flag;
    }

    /// <summary>
    /// Appends each entry's data to values, so values must not be null. The result comes from the
    /// last ReadValue call alone, or is false when the list key has no names.
    /// </summary>
    public static bool LoadAllSettings(ref List<string> values)
    {
        bool flag = false;
        checked
        {
            string[] array = null;
            string text2 = string.Empty;
            flag = RegistryStore.ListValueNames(listKeyPath, ref array);
            if (flag)
            {
                string[] array2 = array;
                for (int i = 0; i < array2.Length; i++)
                {
                    string text = array2[i];
                    flag = RegistryStore.ReadValue(listKeyPath, text, ref text2);
                    if (flag)
                    {
                        values.Add(text2);
                    }
                }
            }

            return flag;
        }
    }
}
