/*
 * Holds mutable static values shared across the add-in: foot-based length and height thresholds, a
 * normal threshold, a counter with its log text, and report and file-saving flags.
 */
namespace PasteRailing.MainLogic
{
    internal class Menu
    {
        public static double minTopFaceNormal = 0.13;
        public static double minSnippetLengthFeet = 0.18;

        public static int _counterMinSnippetLengthFeet = 0;
        public static string _logMinSnippetLengthFeet = "";

        public static double maxHeightDifferenceFeet = 0.05;


        public static bool report_BEEP = false;
        public static bool flag_report_available = false;
        
        public static string documentName = "";
        public static bool save_to_file = false;
    }
}
