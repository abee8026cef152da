// Stand-in for the host (UIFrameworkServices): the host's ribbon services; the language is the user interface culture.
using System.Globalization;

namespace UIFrameworkServices
{
    public static class RibbonControlService
    {
        public static string getRevitLanguageName() => CultureInfo.CurrentUICulture.Name;
    }
}
