using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;

namespace prjSettings.Common.MultilangManagerNS
{
    /// <summary>
    /// Texts of the settings windows: the language file beside the assembly, else the built-in
    /// defaults.
    /// </summary>
    public static class MultiLangManager
    {
        private const string FileName = nameof(prjSettings);

        private static MultiLan.MultiLan _multiLang;

        private static readonly Dictionary<MultiLangKey, string> _defaultDict = new Dictionary<MultiLangKey, string>()
        {
            { MultiLangKey.mlkCancel, "Cancel" },
            { MultiLangKey.mlkNew, "New" },
            { MultiLangKey.mlkOk, "OK" },
            { MultiLangKey.mlkSelectLine, "Select line" },
            { MultiLangKey.mlkSelectLineStyle, "Select line style" },
            { MultiLangKey.MPGroupFormTitle, "Line style" },
        };

        public static Icon GetIcon()
        {
            return MultiLan.ResourceConfigurator.WinIcon;
        }

        /// <summary>
        /// A blank translation counts as missing and gives the built-in text.
        /// </summary>
        public static string GetValue(MultiLangKey multiLangKey)
        {
            string res = _multiLang?.Translate(multiLangKey.ToString());
            if (!string.IsNullOrWhiteSpace(res) && res != multiLangKey.ToString())
            {
                return res;
            }
            return _defaultDict.TryGetValue(multiLangKey, out string text) ? text : string.Empty;
        }

        public static void Init()
        {
            _multiLang = new MultiLan.MultiLan(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), FileName));
        }
    }
}
