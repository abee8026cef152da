/*
 * Supplies localized strings keyed by MultiLangKey, plus an icon, from a MultiLan instance. Init
 * locates a Lang folder inside an ancestor directory named Environment and opens the Ultima data
 * there. GetValue translates a key by its enum name, falling back to _defaultDict and then to an
 * empty string. Until Init runs, every lookup uses the fallback.
 */
using MultiLan;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS
{
    internal class MultiLangManager : IMultiLangManager
    {
        #region Fields

        /// <summary>
        /// Null until Init; GetValue tolerates this through its null-conditional call.
        /// </summary>
        private MultiLan.MultiLan _multiLang;
        private const string FileName = "Ultima";
        private const string EnvironmentDirectoryName = "Environment";
        private const string LangDirectoryName = "Lang";
        /// <summary>
        /// Fallback texts for keys MultiLan cannot translate, and the only source Export writes
        /// from.
        /// </summary>
        private Dictionary<MultiLangKey, string> _defaultDict = new Dictionary<MultiLangKey, string>();
        #endregion Fields

        #region Methods

        public ImageSource GetIconImageSource()
        {
            try
            {
                // Any exception while building the copy, including a missing icon, returns null
                // instead.
                BitmapImage bitmapImage = MultiLan.ResourceConfigurator.Icon;

                BitmapImage icon = new BitmapImage();
                icon.BeginInit();
                icon.UriSource = bitmapImage.UriSource;
                icon.EndInit();
                return icon;
            }
            catch
            {
                return null;
            }
        }

        private string GetLangFolderPath()
        {
            string addInPath =
                Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            // Checks the assembly's own folder and up to eight ancestors. For example, an assembly
            // in C:\A\Environment\Plugins\bin sees bin, then Plugins, then Environment, and
            // returns C:\A\Environment\Lang. The name match is case-sensitive, and reaching the
            // root or running out of checks yields an empty string.
            for (int i = 1; i < 10; i++)
            {
                string folderName = Path.GetFileName(addInPath);
                if (string.IsNullOrWhiteSpace(folderName)) // дошли до конца пути
                {
                    return string.Empty;
                }

                if (!folderName.Equals(EnvironmentDirectoryName)) // если не дошли до папки "Environment", то поднимаемся в папку выше
                {
                    addInPath = Directory.GetParent(addInPath)?.FullName;
                    if (string.IsNullOrWhiteSpace(addInPath)) // дошли до конца пути
                    {
                        return string.Empty;
                    }
                    continue;
                }
                else // если дошли до папки "Environment" возвращаем путь
                {
                    return Path.Combine(addInPath, LangDirectoryName);
                }                    
            }
            return string.Empty;
        }

        public void Init()
        {
            string langFolderPath = GetLangFolderPath();
            // With an empty folder path, Path.Combine returns just Ultima, a path relative to the
            // current directory.
            _multiLang = new
                MultiLan.MultiLan(Path.Combine(langFolderPath, FileName));
        }

        public string GetValue(MultiLangKey multiLangKey)
        {
            string translatedKey = _multiLang?.Translate(multiLangKey.ToString());

            // Whitespace-only translations count as missing too.
            if (string.IsNullOrWhiteSpace(translatedKey))
            {
                return GetDefaultValue(multiLangKey);
            }
            
            return translatedKey;
        }

        private string GetDefaultValue(MultiLangKey multiLangKey)
        {
            if (_defaultDict.ContainsKey(multiLangKey))
            {
                return _defaultDict[multiLangKey];
            }
            return string.Empty;
        }

        public void Export()
        {
            StringBuilder sb = new StringBuilder();
            foreach (var item in _defaultDict)
            {
                // Writes one Key,Value line per default entry, with the key as its enum name; each
                // call overwrites the file at the fixed path.
                sb.AppendLine($"{item.Key.ToString()},{item.Value}");
            }
            File.WriteAllText(@"c:\temp\MultilangKeys.csv", sb.ToString());
        }

        #endregion Methods

        #region Constructors

        public MultiLangManager()
        {
        }

        #endregion Constructors
    }
}
