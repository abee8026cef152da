namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names
/// <summary>
/// The file-based translator is built once and reused; without that file, resource strings are
/// used.
/// </summary>
internal static class Localizer
{
    private static MultiLan.MultiLan translator;
    internal static string Translate(string text)
    {
        var result = string.Empty;
        if (System.IO.File.Exists(AppConfig.GetLogPath()))
        {
            if (translator == null)
            {
                translator = new MultiLan.MultiLan(AppConfig.GetLogPath());
            }
            result = translator.Translate(text);
        }
        else
        {
            var resourceManager = ResourceStrings2.GetResourceManager();
            // Returns null when the resource has no such key.
            result = resourceManager.GetString(text);
        }
        return result;
    }
}
