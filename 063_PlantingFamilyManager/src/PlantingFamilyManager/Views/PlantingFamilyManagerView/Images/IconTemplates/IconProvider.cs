/*
 * Loads an icon resource dictionary once and hands out its data templates by key.
 */
using System.Reflection;
using System.Windows;

namespace PlantingFamilyManager.Views.PlantingFamilyManagerView.Images.IconTemplates
{
    public static class IconProvider
    {
        private static readonly ResourceDictionary _iconResources;

        /// <summary>
        /// The static constructor runs once, on first use, so the XAML dictionary is loaded only
        /// once.
        /// </summary>
        static IconProvider()
        {
            _iconResources = new ResourceDictionary();
            // The assembly's own name goes into the component URI, so the dictionary is found
            // inside this assembly.
            string appName = Assembly.GetExecutingAssembly().GetName().Name;
            var uri = new System.Uri($"/{appName};component/Views/PlantingFamilyManagerView/Images/IconTemplates/Icons_Ribbon.xaml", System.UriKind.Relative);
            _iconResources.Source = uri;
        }

        public static DataTemplate GetTemplate(string key)
        {
            // The as cast returns null when the entry is not a DataTemplate.
            return _iconResources[key] as DataTemplate;
        }
    }
}
