/// <summary>
/// The file-based translator is built once and reused; without that file, resource strings are
/// used.
/// </summary>
internal static class Localizer
{
    private static MultiLan translator;
    internal static string Translate(string text)
    {
        var result = string.Empty;
        if (System.IO.File.Exists(AppConfig.GetLogPath()))
        {
            if (translator == null)
            {
                translator = new MultiLan(AppConfig.GetLogPath());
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
