/*
 * Picks a caption string for a location window from the current Revit UI language. Both methods
 * ask Validators.GetCurrentRevitLanguage for the language and switch on it to pick a
 * ValidatorCodes value. That value is cast to int and passed to LanguageHelper.GetLabel, and the
 * label comes back unchanged. The two methods differ only in which codes they map each language
 * to. Neither looks at anything but the language, so choosing between them is left to the caller.
 */
using Autodesk.Revit.DB;

namespace SetProjectBasePoint.Common
{
    public static class LocationWindowCaptionTranslator
    {
        /// <summary>
        /// Returns the label for the current language. EN, IT and any unlisted language share the
        /// LoadFamFromLibNecessity code, so a language value without its own case still gets a
        /// caption instead of an exception.
        /// </summary>
        public static string GetTranslatedCaptionAfter21()
        {
            // Both locals start at EN but are overwritten right away by the detected language, so
            // the EN starting value never reaches the switch.
            ValidatorForBigValues.CurLanguage curCurrentRevitLanguage = ValidatorForBigValues.CurLanguage.EN;
            ValidatorForBigValues.CurLanguage curLanguage = ValidatorForBigValues.CurLanguage.EN;
            curCurrentRevitLanguage = Validators.GetCurrentRevitLanguage();
            curLanguage = curCurrentRevitLanguage;
            switch (curLanguage)
            {
                // EN and IT fall through to one shared label.
                case ValidatorForBigValues.CurLanguage.EN:
                case ValidatorForBigValues.CurLanguage.IT:
                    return LanguageHelper.GetLabel((int)ValidatorCodes.LoadFamFromLibNecessity);
                case ValidatorForBigValues.CurLanguage.TU:
                    return LanguageHelper.GetLabel((int)ValidatorCodes.MinorStruct);
                case ValidatorForBigValues.CurLanguage.PO_BR:
                    return LanguageHelper.GetLabel((int)ValidatorCodes.MajorStruct);
                case ValidatorForBigValues.CurLanguage.DE:
                    return LanguageHelper.GetLabel((int)ValidatorCodes.UimanderorebitingUimanderorebitingKwanLy);
                case ValidatorForBigValues.CurLanguage.FRA:
                    return LanguageHelper.GetLabel((int)ValidatorCodes.UimanderpayResumeUimanderpayKwanLy);
                case ValidatorForBigValues.CurLanguage.ES:
                    return LanguageHelper.GetLabel((int)ValidatorCodes.UimanderpaidTrialChargeUndGunGunPayStatus);
                case ValidatorForBigValues.CurLanguage.POL_FU:
                    return LanguageHelper.GetLabel((int)ValidatorCodes.UimanderpaidEnergyEditionUndGunGunPayStatus);
                case ValidatorForBigValues.CurLanguage.RUS:
                    return LanguageHelper.GetLabel((int)ValidatorCodes.UimanderpaidEmptyUndGunGunPayStatus);
                case ValidatorForBigValues.CurLanguage.CN:
                    return LanguageHelper.GetLabel((int)ValidatorCodes.UimanderMassFileUndGunGunPayStatus);
                case ValidatorForBigValues.CurLanguage.KO:
                    return LanguageHelper.GetLabel((int)ValidatorCodes.UimanderQuantityAchUndGunGYSyncStatus);
                case ValidatorForBigValues.CurLanguage.JP:
                    return LanguageHelper.GetLabel((int)ValidatorCodes.UimanderpaWhiteUndGunGunPayStatus);
                // Uses the same code as EN/IT, so any unmapped language is shown the
                // English/Italian caption.
                default:
                    return LanguageHelper.GetLabel((int)ValidatorCodes.LoadFamFromLibNecessity);
            }
        }

        /// <summary>
        /// Follows the same language-to-code pattern as the method above, with a separate set of
        /// codes.
        /// </summary>
        public static string GetTranslatedCaptionBefore21Including()
        {
            // The language is read once and switched on directly, with no intermediate locals.
            switch (Validators.GetCurrentRevitLanguage())
            {
                case ValidatorForBigValues.CurLanguage.EN:
                case ValidatorForBigValues.CurLanguage.IT:
                    return LanguageHelper.GetLabel((int)ValidatorCodes.TableOfContentsWPFWindowTitle);
                case ValidatorForBigValues.CurLanguage.TU:
                    return LanguageHelper.GetLabel((int)ValidatorCodes.FilePathAfterUpdate);
                case ValidatorForBigValues.CurLanguage.PO_BR:
                    return LanguageHelper.GetLabel((int)ValidatorCodes.WPFPanel);
                case ValidatorForBigValues.CurLanguage.DE:
                    return LanguageHelper.GetLabel((int)ValidatorCodes.ThereIsRevitConflict);
                case ValidatorForBigValues.CurLanguage.FRA:
                    return LanguageHelper.GetLabel((int)ValidatorCodes.ThereIsPointSetConflict);
                case ValidatorForBigValues.CurLanguage.ES:
                    return LanguageHelper.GetLabel((int)ValidatorCodes.ThereIsCreatorConflict);
                case ValidatorForBigValues.CurLanguage.POL_FU:
                    return LanguageHelper.GetLabel((int)ValidatorCodes.ThereIsEasierConflict);
                case ValidatorForBigValues.CurLanguage.RUS:
                    return LanguageHelper.GetLabel((int)ValidatorCodes.ThereIsLibrariesToStoreConflict);
                case ValidatorForBigValues.CurLanguage.CN:
                    return LanguageHelper.GetLabel((int)ValidatorCodes.ThereIsTemplatesConflict);
                case ValidatorForBigValues.CurLanguage.KO:
                    return LanguageHelper.GetLabel((int)ValidatorCodes.ThereIsViewConflict);
                case ValidatorForBigValues.CurLanguage.JP:
                    return LanguageHelper.GetLabel((int)ValidatorCodes.ThereIsStepForCreatingConflict);
                // Unlike the method above, the fallback here is ThereIsPointCloudSub rather than
                // the EN/IT code, so an unlisted language gets a different caption from English.
                default:
                    return LanguageHelper.GetLabel((int)ValidatorCodes.ThereIsPointCloudSub);
            }
        }
    }
}
