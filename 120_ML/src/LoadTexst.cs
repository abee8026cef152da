using System.IO;
using ML.NewPickObjectAndOptionsBar.Handlers;

namespace ML
{
    /// <summary>
    /// Translates the tools' texts through the language file beside the add-in
    /// (ApplicationSettings.MultiLangJsonFile, set at start-up); a text the file lacks, or every text
    /// while there is no file, comes back as it is.
    /// </summary>
    public sealed class LoadTexst
    {
        private MultiLan.MultiLan _multiLan;
        private string _multiLanPath;

        private LoadTexst()
        {
        }

        public static LoadTexst Instance { get; } = new LoadTexst();

        public string GetLangValue(string text)
        {
            var path = ApplicationSettings.MultiLangJsonFile;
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
