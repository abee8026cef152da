/*
 * Loads a XAML resource dictionary once, when the class is first used, and hands out DataTemplate
 * entries from it by key.
 */
using System;
using System.Windows;

namespace SoftscapeArea.View.Controls
{
    public static class IconProvider
    {
        private static readonly ResourceDictionary _resources;

        static IconProvider()
        {
            _resources = new ResourceDictionary();
            var uri = new Uri("View/Controls/IconsResources.xaml", UriKind.Relative);
            _resources.Source = uri;
        }

        public static DataTemplate? GetIcon(string key)
        {
            // Returns null when the key is missing or its entry is not a DataTemplate.
            return _resources[key] as DataTemplate;
        }
    }
}
