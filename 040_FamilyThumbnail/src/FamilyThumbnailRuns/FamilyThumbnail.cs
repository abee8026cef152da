/*
 * Runs the thumbnail image routine as a Revit command for project documents only. On Revit 2024
 * and later it may switch the canvas theme first and puts the original theme back afterwards. The
 * version number picks the path: on 2024 and later the current theme is saved, and if it reads 0
 * the user is asked whether to switch to theme 1. After `SetImages` runs, any theme that differs
 * from the saved one is set back. Errors from `SetImages` are logged rather than returned, so the
 * restore step still runs and the command reports success.
 */
using System;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using AfterRevit2020;
using PluginLib.Utils;
using Application = Autodesk.Revit.ApplicationServices.Application;

namespace FamilyThumbnailRuns
{
    using TranslationHelper = global::FamilyThumbnail.TranslationHelper;

    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class FamilyThumbnail : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            UIApplication uiApplication = commandData.Application;
            Application application1 = uiApplication.Application;
            UIDocument uiDocument = uiApplication.ActiveUIDocument;
            Document document = uiDocument.Document;

            // Family documents end the command here, before the translator is initialized or any
            // theme is touched.
            if (document.IsFamilyDocument)
            {
                return Result.Cancelled;
            }

            TranslationHelper.InitializeTranslator();

            int num;
            int revit_int32_version_;
            // Defaults to 1 so that versions before 2024, which never read the theme, keep a
            // defined value; it is only used again inside the 2024 branches.
            num = 1;
            revit_int32_version_ = int.Parse(application1.VersionNumber);
            bool flag;
            if (revit_int32_version_ >= 2024)
            {
                num = RevitApiOverrideAfter2024.GetCurrentCanvasTheme();
                // Only a theme value of 0 leads to the prompt; any other value leaves the theme as
                // it is.
                if (num.Equals(0))
                {
                    TaskDialog taskDialog1 = new TaskDialog(TranslationHelper.Translate("Warning"))
                    {
                        MainIcon = TaskDialogIcon.TaskDialogIconWarning,
                        MainContent = TranslationHelper.Translate("It's suggested to set Revit Color Theme to dark."),
                        CommonButtons = TaskDialogCommonButtons.Yes | TaskDialogCommonButtons.No,
                        DefaultButton = TaskDialogResult.Yes,
                        TitleAutoPrefix = false
                    };
                    flag = taskDialog1.Show() == TaskDialogResult.Yes;
                    if (flag)
                    {
                        RevitApiOverrideAfter2024.SetCanvasTheme(1);
                    }
                }
            }

            // Catching here keeps the restore block below reachable even when image generation
            // fails.
            try
            {
                global::FamilyThumbnail.FamilyThumbnailRun.SetImages(uiApplication);
            }
            catch (Exception e)
            {
                e.LogError();
            }

            if (revit_int32_version_ >= 2024)
            {
                // `num` still holds the theme read before the prompt, so a theme switched to 1
                // after a Yes answer is reverted to the saved value here.
                flag = num != RevitApiOverrideAfter2024.GetCurrentCanvasTheme();
                if (flag)
                {
                    RevitApiOverrideAfter2024.SetCanvasTheme(num);
                }
            }

            return Result.Succeeded;
        }
    }
}
