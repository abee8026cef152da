using System;
using System.Reflection;
using System.Windows;

namespace PlantingFamilyManager.Views.PlantingFamilyManagerView.Images.IconTemplates
{
    /// <summary>
    /// Поставщик шаблонов иконок
    /// </summary>
    public static class IconProvider
    {
        /// <summary>
        /// Loaded once per AppDomain in the static constructor, and shared by every caller.
        /// </summary>
        private static readonly ResourceDictionary _iconsProvider;

        static IconProvider()
        {
            _iconsProvider = new ResourceDictionary();
            // The pack URI uses the executing assembly name so the dictionary resolves from this
            // add-in's own resources wherever its DLL is loaded from.
            string assemblyName = Assembly.GetExecutingAssembly().GetName().Name;
            var uri = new Uri($"/{assemblyName};component/Resources/IconTemplates.xaml", UriKind.Relative);
            _iconsProvider.Source = uri;
        }

        /// <summary>
        /// Получает ресурс по ключу и проверяет.
        /// </summary>
        /// <param name="key">Ключ ресурса.</param>
        /// <returns>Возвращает найденный ресурс или null.</returns>
        public static DataTemplate GetTemplate(string key)
        {
            // An unknown key or a resource of another type gives null, so callers must handle a
            // missing template.
            DataTemplate resource = _iconsProvider[key] as DataTemplate;
            return resource;
        }
    }
}
