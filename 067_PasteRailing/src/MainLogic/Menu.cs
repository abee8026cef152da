/*
 * Holds mutable static settings shared across the add-in: a top-face normal threshold, lengths and
 * height differences in feet, a counter and log string, and reporting and file-save flags.
 */
using Autodesk.Revit.DB;

namespace PasteRailing.MainLogic
{
    internal class Menu
    {
        public static double minTopFaceNormal = 0.3;
        /// <summary>
        /// 3.2808 is feet per metre, so this is two metres, about 6.56 feet.
        /// </summary>
        public static double minSnippetLengthFeet = 2 * 3.2808;
        public static int _counterMinSnippetLengthFeet = 0;
        public static string _logMinSnippetLengthFeet = "";
        public static double maxHeightDifferenceFeet = 8;
        public static bool report_BEEP = false;
        public static bool flag_report_available = false;
        public static string documentName = "";
        public static bool save_to_file = false;
    }
}
