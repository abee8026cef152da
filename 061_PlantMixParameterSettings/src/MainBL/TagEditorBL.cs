/*
 * Creates a new annotation family from a template beside the assembly, saves it to the given path
 * and opens it, then waits through application events for it to be loaded back into the project.
 * ApplicationSettings holds the shared state: the project and family documents recorded here are
 * what both handlers compare paths against. Each handler, on its matching case, detaches both, so
 * the first match ends the watch; a matching load issues a MainContinue request, and closing
 * either document resets all settings.
 */
using System.IO;
using System.Reflection;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using PlantMixParameterSettings.Handlers;

namespace PlantMixParameterSettings.MainBL
{
    public static class TagEditorBL
    {
        public static void EditFamilyMode(Document activeDoc, string fileName)
        {
            Application app = activeDoc.Application;
            UIApplication uiapp = new UIApplication(app);
            string codeBase = Assembly.GetExecutingAssembly().Location;
            string dirPath = Path.GetDirectoryName(codeBase);
            string templateName = ApplicationSettings.TemplateFileName;
            // Without a configured template name, the generic annotation template is used.
            if (string.IsNullOrEmpty(templateName))
                templateName = "generic annotation.rft";

            var templatePath = Path.Combine(dirPath, templateName);
            Document doc = app.NewFamilyDocument(templatePath); //создание нового семейства.
            SaveAsOptions options = new SaveAsOptions();
            options.OverwriteExistingFile = true; //Перезаписать файл, если он существует
            // Saving with overwrite writes the new family to fileName, giving it the path the load
            // handler later compares against.
            doc.SaveAs(fileName, options);
            ApplicationSettings.ResetPath();
            ApplicationSettings.LastDocument = activeDoc;
            ApplicationSettings.LastFamilyDocument = doc;
            // The handlers are attached after the documents are recorded, since both compare
            // against them.
            app.FamilyLoadedIntoDocument += App_FamilyLoadedIntoDocument;
            app.DocumentClosing += App_DocumentClosing;
            uiapp.OpenAndActivateDocument(fileName);
        }

        private static void DeselectActiveElements(UIApplication app)
        {
            WindowHandler.CancelSelection(app);
        }

        /// <summary>
        /// Runs for every closing document but acts only when the closing one is the recorded
        /// project or family, then detaches both handlers and resets all settings.
        /// </summary>
        public static void App_DocumentClosing(object sender, DocumentClosingEventArgs e)
        {
            Application app = e.Document.Application;
            bool isSkipped = false;
            if (ApplicationSettings.LastDocument != null)
            {
                if (e.Document.PathName == ApplicationSettings.LastDocument.PathName)
                    isSkipped = true;
            }

            if (!isSkipped)
            {
                if (ApplicationSettings.LastFamilyDocument != null)
                {
                    if (e.Document.PathName == ApplicationSettings.LastFamilyDocument.PathName)
                        isSkipped = true;
                }
            }

            if (isSkipped)
            {
                app.FamilyLoadedIntoDocument -= App_FamilyLoadedIntoDocument;
                app.DocumentClosing -= App_DocumentClosing;
                ApplicationSettings.ResetAllSettings();
            }
        }

        public static void App_FamilyLoadedIntoDocument(object sender, FamilyLoadedIntoDocumentEventArgs e)
        {
            Application app = e.Document.Application;
            if (ApplicationSettings.LastFamilyDocument != null && ApplicationSettings.LastDocument != null)
            {
                // The loaded family's path is rebuilt from folder and name, e.g. folder "Tags\"
                // and name "MixTag" give "Tags\MixTag.rfa", and must equal the saved family's
                // path.
                if (e.Document.PathName == ApplicationSettings.LastDocument.PathName &&
                    e.FamilyPath + e.FamilyName + ".rfa" == ApplicationSettings.LastFamilyDocument.PathName)
                {
                    app.FamilyLoadedIntoDocument -= App_FamilyLoadedIntoDocument;
                    app.DocumentClosing -= App_DocumentClosing;
                    ApplicationSettings.ResetLastPathes();
                    ApplicationSettings.LoadedFamilyName = e.FamilyName;
                    ApplicationSettings.CurrentState = RequestId.MainContinue;

                    // Issues the continuation request without showing a form.
                    ApplicationFacade.MakeRequestWithoutForm(ApplicationSettings.CurrentState);
                }
                else
                {
                    // Any other family load, or a load into a different document, while the
                    // handlers are attached shows an error and leaves them attached.
                    TaskDialog.Show(Localizer.GetLocalizedText("Ошибка"),
                        Localizer.GetLocalizedText("Неизвестная ошибка."));
                }
            }
        }
    }
}
