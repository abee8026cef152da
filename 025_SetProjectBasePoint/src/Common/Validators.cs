using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.UI;
using ValidatorForBigValues;

namespace SetProjectBasePoint.Common
{
    public static class Validators
    {
        /// <summary>
        /// Maps the host's one-letter interface language code to a CurLanguage value. Any code not
        /// listed below, including null, yields English, so callers always get a usable language.
        /// </summary>
        internal static CurLanguage GetCurrentRevitLanguage()
        {
            // Read on every call rather than cached, so the result follows the language the host
            // is running in at the time of the call.
            var LanguageByUser =
            global::UIFrameworkServices.RibbonControlService
            .getRevitLanguageName();
            // Starts as English so the result is English even before the switch assigns a value.
            CurLanguage language = CurLanguage.EnglishUSA;

            switch (LanguageByUser)
            {
                case "E":
                    language = CurLanguage.EnglishUSA;
                    break;
                case "C":
                    language = CurLanguage.SimplChinese;
                    break;
                case "K":
                    language = CurLanguage.Korean;
                    break;
                case "F":
                    language = CurLanguage.French;
                    break;
                case "G":
                    language = CurLanguage.German;
                    break;
                // The letters do not always match the language's initial, so each mapping must be
                // kept exactly as written.
                case "B":
                    language = CurLanguage.Italian;
                    break;
                case "I":
                    language = CurLanguage.Russian;
                    break;
                case "J":
                    language = CurLanguage.Japanese;
                    break;
                case "P":
                    language = CurLanguage.EnglishBrit;
                    break;
                case "S":
                    language = CurLanguage.Spanish;
                    break;
                case "T":
                    language = CurLanguage.TraditChinese;
                    break;
                case "D":
                    language = CurLanguage.Czech;
                    break;
                case "U":
                    language = CurLanguage.Polish;
                    break;
                case "N":
                    language = CurLanguage.BrazilianPortug;
                    break;
                default:
                    language = CurLanguage.EnglishUSA;
                    break;
            }

            return language;
        }
    }
}
