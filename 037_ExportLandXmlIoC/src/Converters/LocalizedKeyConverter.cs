/*
 * Turns a MultiLangKey passed as the converter parameter into its message through the localizer.
 * The bound value is ignored, and a missing or non-key parameter yields null.
 */
using ExportLandXmlIoC.Entities.MultilangManagerNS;
using Autodesk.Revit.DB;
using System;
using System.Globalization;
using System.Windows.Data;

namespace Converters
{
    partial class LocalizedKeyConverter : IValueConverter
    {
        private readonly Localizer m_localizer;
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (parameter == null)
            {
                return null;
            }
            if (!(parameter is MultiLangKey))
            {
                return null;
            }
            return m_localizer.GetMsg((MultiLangKey)parameter);
        }
    }
}
