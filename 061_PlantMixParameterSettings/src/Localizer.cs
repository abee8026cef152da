using System.IO;
using PlantMixParameterSettings.Handlers;

namespace PlantMixParameterSettings
{
    /// <summary>
    /// Translates the tool's texts through the language file beside the add-in
    /// (ApplicationSettings.MultiLangJsonFile); a text the file lacks, or every text while there is
    /// no file, comes back as it is.
    /// </summary>
    public static class Localizer
    {
        private static MultiLan.MultiLan _multiLan;
        private static string _multiLanPath;

        public static string GetLocalizedText(string text)
        {
            string path = ApplicationSettings.MultiLangJsonFile;
            if (path == null || !File.Exists(path))
                return text;
            // The file is read once per path.
            if (_multiLan == null || _multiLanPath != path)
            {
                _multiLan = new MultiLan.MultiLan(path);
                _multiLanPath = path;
            }
            return _multiLan.Translate(text);
        }
    }
}
