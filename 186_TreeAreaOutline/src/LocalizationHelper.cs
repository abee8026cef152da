/*
 * Looks up UI text by key, preferring the multilingual JSON file named in GlobalSettings and
 * falling back to the embedded resources when that file is absent.
 */
using System.IO;
using TreeAreaOutline.Settings;

namespace TreeAreaOutline
{
  static class LocalizationHelper
  {
    /// <summary>
    /// Created on the first lookup that finds the file, then reused for every later key.
    /// </summary>
    private static MultiLan.MultiLan multiLan;

    internal static string Localize(string key)
    {
      string text = string.Empty;
      if (File.Exists(GlobalSettings.MultiLangJsonFile))
      {
        if (multiLan == null)
          multiLan = new MultiLan.MultiLan(GlobalSettings.MultiLangJsonFile);
        text = multiLan.Translate(key);
      }
      else
        text = LocalizedResources.GetResourceManager().GetString(key);
      return text;
    }
  }
}
