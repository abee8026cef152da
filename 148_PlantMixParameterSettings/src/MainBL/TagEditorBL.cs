/*
 * Starts tag editing by creating a family from a template, saving it to the given path and opening
 * it. It records the project and family documents in the static ApplicationSettings and hooks two
 * application events. When that family is loaded back into the recorded project, it unhooks both
 * events and requests RequestId.MainContinue through ApplicationFacade. Closing either recorded
 * document also unhooks them and resets all settings.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using PlantMixParameterSettings.Handlers;
using System.IO;
using System.Reflection;

namespace PlantMixParameterSettings.MainBL;

public static class TagEditorBL
{
    public static void EditFamilyMode(Document activeDoc, string fileName)
    {
        //we need to check revit version to find proper template file
        Application app = activeDoc.Application;
        FileInfo fileInfo = new FileInfo(Assembly.GetExecutingAssembly().Location);
        string pathForTemlate = fileInfo.DirectoryName;
        UIApplication uIApplication = new UIApplication(app);
        int currentVer = int.Parse(activeDoc.Application.VersionNumber);
        // Same version rule as in Main: from 2026 the template comes from the sibling folder named
        // with the version number.
        if (currentVer > 2025)
        {
            pathForTemlate = Directory.GetParent(pathForTemlate)?.FullName;
            pathForTemlate = Path.Combine(pathForTemlate, $"PlantMixParameterSettings_{currentVer}");
        }
        string pathForTempFile = ApplicationSettings.TemplateFileName;
        if (string.IsNullOrEmpty(pathForTempFile))
        {
            pathForTempFile = "Ag_TagTemplate.rfa";
        }
        string pathForStartFamily = Path.Combine(pathForTemlate, pathForTempFile);
        Document doc1 = app.NewFamilyDocument(pathForStartFamily);
        SaveAsOptions options1 = new SaveAsOptions();
        options1.OverwriteExistingFile = true;
        // OverwriteExistingFile replaces any file already at fileName. PathName of doc1 then
        // becomes fileName, which the event handlers compare against.
        doc1.SaveAs(fileName, options1);
        ApplicationSettings.ResetPath();
        ApplicationSettings.LastDocument = activeDoc;
        ApplicationSettings.LastFamilyDocument = doc1;
        // The handlers are static methods, so the -= in either handler removes these exact
        // subscriptions. Each extra call to this method adds another copy.
        app.FamilyLoadedIntoDocument += App_FamilyLoadedIntoDocument;
        app.DocumentClosing += App_DocumentClosing;
        uIApplication.OpenAndActivateDocument(fileName);
    }

    /// <summary>
    /// Forwards the application to WindowHandler.CancelSelection.
    /// </summary>
    private static void SubscribeFamilyLoadCancelling(UIApplication app)
    {
        WindowHandler.CancelSelection(app);
    }

    /// <summary>
    /// Unhooks both events and resets settings when the closing document has the same PathName as
    /// either recorded document. Other documents closing are ignored.
    /// </summary>
    public static void App_DocumentClosing(object sender, Autodesk.Revit.DB.Events.DocumentClosingEventArgs e)
    {
        Application app = e.Document.Application;
        bool shouldClear = false;
        if (ApplicationSettings.LastDocument != null)
            if (e.Document.PathName == ApplicationSettings.LastDocument.PathName)
            {
                shouldClear = true;
            }
        if (!shouldClear)
        {
            if (ApplicationSettings.LastFamilyDocument != null)
                if (e.Document.PathName == ApplicationSettings.LastFamilyDocument.PathName)
                {
                    shouldClear = true;
                }
        }
        if (shouldClear)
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
            // The loaded file path is rebuilt by plain concatenation. For family "MyTag",
            // FamilyPath plus "MyTag.rfa" must equal the saved family's PathName, so FamilyPath
            // must end with a separator to match.
            bool isNeedToCallDialog = e.Document.PathName == ApplicationSettings.LastDocument.PathName
                && e.FamilyPath + e.FamilyName + ".rfa" == ApplicationSettings.LastFamilyDocument.PathName;
            if (isNeedToCallDialog)
            {
                app.FamilyLoadedIntoDocument -= App_FamilyLoadedIntoDocument;
                app.DocumentClosing -= App_DocumentClosing;
                ApplicationSettings.ResetLastPathes();
                ApplicationSettings.LoadedFamilyName = e.FamilyName;
                ApplicationSettings.CurrentState = RequestId.MainContinue;
                ApplicationFacade.MakeRequestWithoutForm(ApplicationSettings.CurrentState);
            }
            else
            {
                // Any other family load while both documents are recorded only shows this warning
                // and keeps the subscriptions.
                TaskDialog.Show("Warning", "We are sorry, but we get new family, we need to restart Revit to solve this situation.");
            }
        }
    }
}
