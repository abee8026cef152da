/*
 * Keeps a list of string values as named values under one per-user registry key, and single named
 * settings under a second key, doing all registry access through RegistryHelper.
 * EnsureProjectRegistered stores a value under the next free index-based name unless an equal
 * value is already there, ValidateProjectEntry deletes the first matching entry, and LoadAllValues
 * reads every entry back. Apart from the registry, it collects one-level-based family types from a
 * Revit document. It also drops a value from a string array kept in the document through
 * ClDataStorage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Microsoft.VisualBasic;
using Storage;
using Cls_ChooseFamily;

internal static class ProjectRegistryHelpers
{
    /// <summary>
    /// Subkey of HKEY_CURRENT_USER that holds the registered values, each stored under a name made
    /// by GetNextIndexedName.
    /// </summary>
    private static string g_uuid = "5CA9FB90-7C69-48E1-B725-5E45B4F51DE8";
    /// <summary>
    /// Subkey that holds the named settings written by SaveSetting and read by LoadSetting.
    /// </summary>
    private static string g_projectUuid = "FE2F5215-68FD-4B4E-95B0-F407BAAD2D89";

    /// <summary>
    /// While true, the exception filters catch errors and pass them to LogException. Once false,
    /// the filters fail, so the exceptions reach the caller.
    /// </summary>
    public static bool ReportErrors = true;

    public static void ResetDocumentState(Document doc)
    {
    }

    /// <summary>
    /// Gathers element types from every model category. It keeps those whose runtime type is
    /// exactly FamilySymbol, so subclasses are dropped, and whose family is OneLevelBased, then
    /// returns them as Element.
    /// </summary>
    public static List<Element> GetFamilySymbols(Document doc)
    {
        List<BuiltInCategory> list_cts = new List<BuiltInCategory>();
        foreach (Category item in doc.Settings.Categories)
        {
            if (item.CategoryType == CategoryType.Model)
            {
                // The category's integer id is reinterpreted as a BuiltInCategory so it can feed
                // the multicategory filter.
                list_cts.Add((BuiltInCategory)item.Id.IntegerValue);
            }
        }

        FilteredElementCollector filter = new FilteredElementCollector(doc);
        ElementMulticategoryFilter cats = new ElementMulticategoryFilter(list_cts);
        List<Element> elements = filter.WherePasses(cats).WhereElementIsElementType().ToList().Where(f => f.GetType() == typeof(FamilySymbol)).ToList().Cast<FamilySymbol>().Where(f => f.Family.FamilyPlacementType == FamilyPlacementType.OneLevelBased).ToList().Cast<Element>().ToList();

        return elements;
    }

    /// <summary>
    /// Returns true when there is nothing to delete, because the key or the value is absent.
    /// Otherwise it returns the result of the deletion. After a caught exception it returns
    /// whatever ret held when the exception was thrown.
    /// </summary>
    public static bool ValidateProjectEntry(string value)
    {
        bool ret = false;
        string key = string.Empty;
        try
        {
            ret = RegistryHelper.RegistryKeyExists(g_uuid);
            if (ret)
            {
                // A false result means either no match or a key with no values; both count as
                // nothing to remove.
                ret = FindProjectKeyByValue(value, ref key);
                if (ret)
                {
                    ret = RegistryHelper.DeleteRegistryValue(g_uuid, key);
                }
                else
                {
                    ret = true;
                }
            }
            else
            {
                ret = true;
            }
        }
        catch (Exception ex) when (ReportErrors)
        {
            LogException(ex);
        }
        return ret;
    }

    /// <summary>
    /// Drops every element equal to value, so duplicates go too, and writes the filtered list back.
    /// If the stored field is not a List&lt;string&gt;, the cast throws.
    /// </summary>
    public static void RemoveStoredValue(Document doc, string fieldName, string value)
    {
        try
        {
            ClDataStorage storage = new ClDataStorage(doc);
            List<string> values = (List<string>)storage.ReadArrayField(fieldName);
            values = values.ToArray().Where(v => v != value).ToList();
            storage.WriteArrayField(fieldName, values);
        }
        catch (Exception ex) when (ReportErrors)
        {
            LogException(ex);
        }
    }

    /// <summary>
    /// Creates the key when it is missing. A value that is already stored is not written again.
    /// Because the key then has no values, the first value lands on index 0. The write's own result
    /// is ignored.
    /// </summary>
    public static bool EnsureProjectRegistered(string value)
    {
        bool ret = false;
        string key = string.Empty;
        ret = CheckRegistryKey(g_uuid);
        if (ret)
        {
            ret = FindProjectKeyByValue(value, ref key);
            if (!ret)
            {
                ret = GetNextIndexedName(g_uuid, ref key);
                if (ret)
                {
                    RegistryHelper.WriteRegistryValue(g_uuid, key, value);
                }
            }
        }
        return ret;
    }

    /// <summary>
    /// Returns whether the key exists or could be created, not whether the write succeeded.
    /// </summary>
    public static bool SaveSetting(string value, string name)
    {
        bool ret = CheckRegistryKey(g_projectUuid);
        if (ret)
        {
            RegistryHelper.WriteRegistryValue(g_projectUuid, name, value);
        }
        return ret;
    }

    /// <summary>
    /// Never creates the key. If the key or the name is missing, it returns false and leaves value
    /// unchanged.
    /// </summary>
    public static bool LoadSetting(ref string value, string name)
    {
        bool ret = false;
        ret = RegistryHelper.RegistryKeyExists(g_projectUuid);
        if (ret)
        {
            ret = RegistryHelper.ReadRegistryValue(g_projectUuid, name, ref value);
        }
        return ret;
    }

    public static bool CheckRegistryKey(string subkey)
    {
        bool ret = false;
        ret = RegistryHelper.RegistryKeyExists(subkey);
        if (!ret)
        {
            ret = RegistryHelper.EnsureRegistryKey(subkey);
            if (!ret)
            {
                Interaction.MsgBox(Translator.GetTranslator().Translate(""), MsgBoxStyle.Critical, Translator.GetTranslator().Translate(""));
            }
        }
        return ret;
    }

    /// <summary>
    /// Counts up from 0 until the prefix followed by the index is not an existing name. For
    /// example, with indices 0, 1 and 3 taken, the result uses 2. A missing or empty key gives 0.
    /// It always returns true.
    /// </summary>
    public static bool GetNextIndexedName(string subkey, ref string name)
    {
        string[] names = null;
        string prefix = "";
        int index = 0;
        try
        {
            if (RegistryHelper.GetRegistryValueNames(subkey, ref names))
            {
                while (Array.IndexOf(names, prefix + index.ToString()) >= 0)
                {
                    index = checked(index + 1);
                }
            }
        }
        catch (Exception ex) when (ReportErrors)
        {
            LogException(ex);
        }
        name = prefix + index.ToString();
        return true;
    }

    /// <summary>
    /// Scans names in the order the registry returns them. On the first exact, case-sensitive match
    /// it sets key and returns true.
    /// </summary>
    public static bool FindProjectKeyByValue(string value, ref string key)
    {
        string[] names = null;
        bool ret = false;
        string stored = string.Empty;
        ret = RegistryHelper.GetRegistryValueNames(g_uuid, ref names);
        if (ret)
        {
            foreach (string name in names)
            {
                ret = RegistryHelper.ReadRegistryValue(g_uuid, name, ref stored);
                if (ret)
                {
                    if (value == stored)
                    {
                        key = name;
                        return true;
                    }
                    // Resetting here stops a readable but non-matching last value from being
                    // reported as a match.
                    ret = false;
                }
            }
        }
        return ret;
    }

    /// <summary>
    /// Appends to the caller's list without clearing it, so values must not be null. The result
    /// reflects only the read of the last name.
    /// </summary>
    public static bool LoadAllValues(ref List<string> values)
    {
        bool ret = false;
        string stored = string.Empty;
        string[] names = null;
        ret = RegistryHelper.GetRegistryValueNames(g_uuid, ref names);
        if (ret)
        {
            foreach (string name in names)
            {
                ret = RegistryHelper.ReadRegistryValue(g_uuid, name, ref stored);
                if (ret)
                {
                    values.Add(stored);
                }
            }
        }
        return ret;
    }

    public static void LogException(Exception ex)
    {
    }

    public static string BuildKeyPath(string first, string second)
    {
        return first + "" + second + "";
    }
}
