using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;

namespace prjShapeProgress.Common.MultilangManagerNS
{
    /// <summary>
    /// Texts of the progress window: the language file beside the assembly, else the window's own texts.
    /// </summary>
    public static class MultiLangManager
    {
        private static readonly Dictionary<MultiLangKey, string> _defaultDict = new Dictionary<MultiLangKey, string>()
        {
            {MultiLangKey.ID_0000, "Отмена"},
            {MultiLangKey.ID_0016, "Добавление на вид"},
            {MultiLangKey.ID_0025, "Точки"},
            {MultiLangKey.ID_0026, "Чтение данных"},
            {MultiLangKey.ID_0027, "Вычисление"},
            {MultiLangKey.ID_0032, "Чтение плана поверхности"},
            {MultiLangKey.ID_0033, "Чтение топографических линий"},
            {MultiLangKey.ID_0034, "Фрагменты линий"},
            {MultiLangKey.ID_0037, "Построение площадки по рельефу"},
        };

        private static MultiLan.MultiLan _multiLang;

        public static Icon GetIcon() => MultiLan.ResourceConfigurator.WinIcon;

        public static string GetValue(MultiLangKey multiLangKey)
        {
            string value = _multiLang?.Translate(multiLangKey.ToString());
            return string.IsNullOrWhiteSpace(value) || value == multiLangKey.ToString() ? _defaultDict[multiLangKey] : value;
        }

        public static void Init()
        {
            string folder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            _multiLang = new MultiLan.MultiLan(Path.Combine(folder, "res", "commonMultiLang.ini"));
        }
    }
}
