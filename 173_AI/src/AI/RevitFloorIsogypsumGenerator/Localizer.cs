using System.IO;

namespace AI.RevitFloorIsogypsumGenerator
{
    /// <summary>
    /// Translates the generator's texts through its language file (AppPaths.LanguageFilePath); a text
    /// the file lacks, or every text while there is no file, comes back as it is.
    /// </summary>
    public static class Localizer
    {
        private static MultiLan.MultiLan _multiLan;
        private static string _multiLanPath;

        public static string Translate(string text)
        {
            var path = AppPaths.LanguageFilePath;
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
