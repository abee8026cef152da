/*
 * Runs thumbnail creation for family types in two ways. One shows the dialog and reports the
 * results. The other takes a document and options, builds the symbol models itself and returns an
 * error string, which is empty on success. Both subscribe FailureHandler to failure processing,
 * then set up RevitContext and ExtEventStorage before creating the view model. Both wrap the work
 * in a transaction group that is assimilated when the run goes ahead and rolled back otherwise.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using FamilyThumbnail.Properties;
using FamilyThumbnail.Properties.FamilyThumbnail.UI.ImageCreation.ViewModel.Enums;
using FamilyThumbnail.UI.ImageCreation.View;
using FamilyThumbnail.UI.ImageCreation.ViewModel;
using FamilyThumbnail.UI.ImageCreation.ViewModel.Enums;
using FamilyThumbnail.UI.ImageCreation.ViewModel.FamilyModels;
using PluginLib.Utils;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using Application = Autodesk.Revit.UI.UIApplication;
using TaskDialog = Autodesk.Revit.UI.TaskDialog;
using UIDocument = Autodesk.Revit.UI.UIDocument;

namespace FamilyThumbnail
{
    public static class FamilyThumbnailRun
    {
        /// <summary>
        /// Interactive entry point. It works on the active UI document, so it needs an open
        /// document in the UI.
        /// </summary>
        public static void SetImages(Application uiapp)
        {
            Autodesk.Revit.ApplicationServices.Application application = uiapp.Application;
            UIDocument uidoc = uiapp.ActiveUIDocument;
            Autodesk.Revit.DB.Document doc = uidoc.Document;

            // This is subscribed outside the try and unsubscribed after the catch. The catch
            // handles every exception, so the handler is removed on both the normal and the error
            // path.
            application.FailuresProcessing += FailureHandler.OnFailuresProcessing;
            RevitContext.InitializeFromUIApplication(uiapp);

            try
            {
                // Set up in the same order as the headless overload: storage first, then the
                // transaction group, then the view model.
                PluginLib.ExtEvents.ExtEventStorage.Initiate();

                using TransactionGroup globalTransGroup = new(doc, TranslationHelper.Translate("titleFamilyThumbnail"));
                globalTransGroup.Start();
                ViewCreationViewModel viewModel = ViewCreationViewModel.Create(uiapp);
                ImageCreationView view = new()
                {
                    DataContext = viewModel
                };

                bool dialogResult = false;
                // The inner group brackets only the modal dialog. Assimilate merges whatever the
                // dialog committed into one step of the outer group, so a later RollBack of the
                // outer group undoes it too.
                using (TransactionGroup transGroup = new(doc, TranslationHelper.Translate("titleFamilyThumbnail")))
                {
                    transGroup.Start();

                    // Blocks until the window closes, and true means the user confirmed.
                    dialogResult = view.ShowDialog().Value;

                    transGroup.Assimilate();
                }

                if (dialogResult)
                {
                    List<(Status status, FamilySymbolModel familySymbol, string msg)> results = viewModel.GetImages();

                    // With no results no message is shown, but the view model is still disposed
                    // and the outer group is assimilated.
                    if (results.Count > 0)
                    {
                        string finalMsg = TranslationHelper.Translate("msgImageCreationFinished");
                        // Any status other than Success routes to the error report, but only
                        // Failed items are listed in it.
                        bool allFinishedSuccessfully = results.All(result => result.status == Status.Success);
                        if (allFinishedSuccessfully)
                        {
                            TaskDialog.Show(TranslationHelper.Translate("titleEnvironment"), finalMsg);
                        }
                        else
                        {
                            // Both texts start with the same crash header. The dialog gets only
                            // names, while the log also gets each message. For example, failed
                            // types A and B show "A" and "B" in the dialog, and the log holds A,
                            // A's message, B and B's message.
                            finalMsg = TranslationHelper.Translate("msgCrash") + Symbols.DoubleLineBreak;
                            string logsForErroredElements = TranslationHelper.Translate("msgCrash") + Symbols.DoubleLineBreak;

                            foreach ((Status status, FamilySymbolModel familySymbol, string msg) familySymbol in results)
                            {
                                Status symbolStatus = familySymbol.status;
                                if (symbolStatus.Equals(Status.Failed))
                                {
                                    finalMsg += familySymbol.familySymbol.FamilySymbol.Name + Symbols.LineBreak;
                                    logsForErroredElements += familySymbol.familySymbol.FamilySymbol.Name + Symbols.LineBreak + familySymbol.msg + Symbols.DoubleLineBreak;
                                }
                            }

                            TaskDialog.Show(TranslationHelper.Translate("titleEnvironment"), finalMsg);
                            Log.WriteLogs(logsForErroredElements);
                        }
                    }

                    viewModel.Dispose();
                    globalTransGroup.Assimilate();
                }
                else
                {
                    // Cancelling the dialog undoes everything done inside the outer group,
                    // including the work merged from the inner group.
                    globalTransGroup.RollBack();
                }
            }
            catch (System.Exception e)
            {
                // The exception is recorded twice, as an error entry and as the generated
                // exception log, and then shown with its message under the crash text.
                Log.LogError(e, string.Empty);

                string finalMsg = lang.msgCrash + Symbols.LineBreak + e.Message;
                Log.WriteLogs(ViewCreationViewModel.GenerateExceptionLogs(e));
                TaskDialog.Show(TranslationHelper.Translate("titleFamilyThumbnail"), finalMsg);
            }

            application.FailuresProcessing -= FailureHandler.OnFailuresProcessing;
        }

        /// <summary>
        /// Headless entry point. It checks the document, then the types, then the folder, and
        /// returns the first failure as text. Otherwise it returns the exception message or an
        /// empty string, and it never shows a dialog.
        /// </summary>
        public static string SetImages(Autodesk.Revit.DB.Document doc, FamilyThumbnailOptions options)
        {
            if (doc?.IsValidObject != true)
            {
                return "Document is not a valid object";
            }

            if (options?.Types?.Any() != true)
            {
                return "FamilyThumbnailOptions is null or there's no element in it";
            }

            // The folder is checked only when the default folder is not used.
            if (!options.UseDefaultFamilyThumbnailFolder && !Directory.Exists(options.ImagesFolderPath))
            {
                return "Invalid thumbnail saving folder";
            }

            // Wraps the document only to reach its UIApplication for the event, the context and
            // the view model.
            UIDocument uidoc = new UIDocument(doc);
            Application uiapp = uidoc.Application;

            // Log.SaveImagesPath is shared static state. It is saved here and restored in finally,
            // so a custom folder applies only during this call.
            string oldPath = Log.SaveImagesPath;
            try
            {
                uiapp.Application.FailuresProcessing += FailureHandler.OnFailuresProcessing;
                RevitContext.InitializeFromUIApplication(uiapp);

                PluginLib.ExtEvents.ExtEventStorage.Initiate();

                using TransactionGroup globalTransGroup = new(doc, TranslationHelper.Translate("titleFamilyThumbnail"));
                globalTransGroup.Start();
                ViewCreationViewModel viewModel = ViewCreationViewModel.Create(uiapp);

                // With the default-folder flag on, whatever SaveImagesPath already holds is used.
                if (!options.UseDefaultFamilyThumbnailFolder)
                {
                    Log.SaveImagesPath = options.ImagesFolderPath;
                }

                // Every type gets the same detail level, display style and projection.
                List<FamilySymbolModel> symbols = options.Types.Select(x => new FamilySymbolModel(x)).ToList();
                foreach (FamilySymbolModel familySymbol in symbols)
                {
                    // The host's detail level and display style are read into the tool's own values
                    // of the same names.
                    familySymbol.SelectedDetailLevel = (ViewDetailLevelX)System.Enum.Parse(typeof(ViewDetailLevelX), options.DetailLevel.ToString());
                    familySymbol.SelectedDisplayStyle = (DisplayStyleX)System.Enum.Parse(typeof(DisplayStyleX), options.DisplayStyle.ToString());
                    // This cast maps by number, not by name, unlike the two lines above.
                    familySymbol.SelectedViewProjection = (ViewProjection)options.ViewDirection;
                }

                // The statuses are not inspected here. Any non-empty result list leads to
                // assimilation, even if some items failed.
                List<(Status status, FamilySymbolModel familySymbol, string msg)> results = viewModel.GetImages(symbols);

                bool hasResults = results.Count > 0;
                if (hasResults)
                {
                    viewModel.Dispose();
                    globalTransGroup.Assimilate();
                }
                else
                {
                    // No results means the changes are rolled back, and the method still returns
                    // an empty string.
                    globalTransGroup.RollBack();
                }
            }
            catch (System.Exception e)
            {
                // The finally block still runs, so the handler is removed and the save path
                // restored before the message returns.
                return e.Message;
            }
            finally
            {
                // The handler is removed only while the application object is still valid.
                if (uiapp.Application?.IsValidObject == true)
                {
                    uiapp.Application.FailuresProcessing -= FailureHandler.OnFailuresProcessing;
                }

                Log.SaveImagesPath = oldPath;
            }

            return string.Empty;
        }
    }
}
