/*
 * Static values shared across the program: two brushes, a localized transaction-name prefix, the
 * roads category id, a curve tolerance, and a version string that is set from outside.
 */
using System.Windows.Media;
using Autodesk.Revit.DB;
using InsertCivilData.Entities.MultilangManagerNS;
using InsertCivilData.IoC;

namespace InsertCivilData.Common
{
    public static class Data
    {
        public static SolidColorBrush ValidBrush = Brushes.AliceBlue;
        public static SolidColorBrush InvalidBrush = Brushes.PaleVioletRed;

        public static string TransactionNamePrefix
        {
            get
            {
                // Rebuilt on every read from the multi-language manager resolved from the
                // container, so the container must be set up before the first read.
                return IoCContainer.ResolveMain<IMultiLangManager>().GetValue(MultiLangKey.TransactionPrefix) +
                       "InsertCivilData";
            }
        }

        public static ElementId DefaultCategoryId
        {
            get
            {
                return new ElementId(BuiltInCategory.OST_Roads);
            }
        }

        public static double ShortCurveTolerance { get; set; }

        public static string VersionNumber { get; set; } //! Номер плагина
    }
}
