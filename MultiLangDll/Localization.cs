using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace MultiLangDll
{
    /// <summary>
    /// The maker's translation library: reads a flat JSON file of "name": "text" pairs and returns
    /// the text of a name (the name itself when the file does not hold it).
    /// </summary>
    public class Localization
    {
        private readonly Dictionary<string, string> _texts = new Dictionary<string, string>();

        public Localization(string jsonFile)
        {
            foreach (Match m in Regex.Matches(File.ReadAllText(jsonFile), "\"((?:[^\"\\\\]|\\\\.)*)\"\\s*:\\s*\"((?:[^\"\\\\]|\\\\.)*)\""))
                _texts[Regex.Unescape(m.Groups[1].Value)] = Regex.Unescape(m.Groups[2].Value);
        }

        public string Translate(string name) => _texts.TryGetValue(name, out var text) ? text : name;
    }
}
