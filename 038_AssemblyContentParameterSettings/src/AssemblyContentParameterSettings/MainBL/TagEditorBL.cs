/*
 * Runs the family-editing step. It builds a new family document from a template file in the add-in
 * assembly's folder, saves it over the target path, and opens it in the Revit UI while two static
 * application event handlers wait. The project document and the family document are kept in
 * ApplicationSettings, and the handlers match events against them by PathName. Loading the
 * matching family into the stored project ends the step and queues the MainContinue request.
 * Closing either stored document ends it and resets all settings, and in both cases the handlers
 * unsubscribe themselves.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using AssemblyContentParameterSettings.Handlers;
using AssemblyContentParameterSettings.Messages;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.ApplicationServices;

namespace AssemblyContentParameterSettings.MainBL
{
    /// <summary>Класс с методами, необходимыми для корректной работы режима настройки семейства с элементами аннотации</summary>
    public static class TagEditorBL
    {
        /// <summary>Метод, автоматизирующий процесс подготовки и запуска рабочих функций режима семейства с элементами аннотации</summary>
        /// <param name="activeDoc">Объект, представляющий собой активный документ Revit</param>
        /// <param name="fileName">Полный путь к создаваемому файлу</param>
        public static void EditFamilyMode(Document activeDoc, string fileName)
        {
            Autodesk.Revit.ApplicationServices.Application app = activeDoc.Application;
            // A UIApplication is built from the document's Application because it is needed to
            // open and activate the saved family file at the end of this method.
            UIApplication uiapp = new UIApplication(app);

            // находим путь к выполняемой программе, что бы положить рядом вспомогательный шаблон семейства
            string executePath = Assembly.GetExecutingAssembly().Location;
            string directory = Path.GetDirectoryName(executePath);
            // The template is looked up by file name in the assembly's own folder, so it has to be
            // deployed next to the add-in.
            string attachTemplatePath = Path.Combine(directory, HelperStrings.TemplateFileForFamily);

            Document famDoc = app.NewFamilyDocument(attachTemplatePath);

            // сохраняем созданный документ по заданному пути
            SaveAsOptions saveOptions = new SaveAsOptions(); // параметры сохранения документа
            saveOptions.OverwriteExistingFile = true; // всегда перезаписывать имеющийся файл
            // The file is saved to fileName first because OpenAndActivateDocument below opens that
            // path, and the handlers later compare against this saved PathName.
            famDoc.SaveAs(fileName, saveOptions);

            ApplicationSettings.ResetPath();
            ApplicationSettings.LastDocument = activeDoc;
            ApplicationSettings.LastFamilyDocument = famDoc;

            // The handlers are attached before the family is opened, so they are in place when the
            // user loads the family back or closes a document.
            app.FamilyLoadedIntoDocument += App_FamilyLoadedIntoDocument;
            app.DocumentClosing += App_DocumentClosing;
            uiapp.OpenAndActivateDocument(fileName);
        }

        #region events
        /// <summary>Метод-обработчик события закрытия документа</summary>
        /// <param name="sender">Объект, инициализировавший событие</param>
        /// <param name="e">Аргумент события</param>
        public static void App_DocumentClosing(object sender, DocumentClosingEventArgs e)
        {
            Autodesk.Revit.ApplicationServices.Application app = e.Document.Application;

            bool isEqual = false;

            if (ApplicationSettings.LastDocument != null)
            {
                // Documents are matched by PathName, not by object reference; the family document
                // is checked only when the project did not match.
                if (e.Document.PathName == ApplicationSettings.LastDocument.PathName)
                {
                    isEqual = true;
                }
            }

            if (!isEqual)
            {
                if (ApplicationSettings.LastFamilyDocument != null)
                {
                    if (e.Document.PathName == ApplicationSettings.LastFamilyDocument.PathName)
                    {
                        isEqual = true;
                    }
                }
            }

            if (isEqual)
            {
                // Both subscriptions are removed together, so neither handler keeps firing once
                // the family step is abandoned.
                app.FamilyLoadedIntoDocument -= App_FamilyLoadedIntoDocument;
                app.DocumentClosing -= App_DocumentClosing;

                ApplicationSettings.ResetAllSettings();
            }
         }

        /// <summary>метод-обработчик, отлавливающий момент загрузки семейства в проект</summary>
        /// <param name="sender">Объект, инициализировавший событие</param>
        /// <param name="e">Аргумент события</param>
        public static void App_FamilyLoadedIntoDocument(object sender, FamilyLoadedIntoDocumentEventArgs e)
        {
            Autodesk.Revit.ApplicationServices.Application app = e.Document.Application;

            if (ApplicationSettings.LastFamilyDocument != null && ApplicationSettings.LastDocument != null)
            {
                // It matches only when the target is the stored project and the family path, the
                // family name and the appended string together rebuild the saved family document's
                // PathName.
                if (e.Document.PathName == ApplicationSettings.LastDocument.PathName &&
                    e.FamilyPath + e.FamilyName + Lookup2.cn(929313198) == ApplicationSettings.LastFamilyDocument.PathName)
                {
                    app.FamilyLoadedIntoDocument -= App_FamilyLoadedIntoDocument;
                    app.DocumentClosing -= App_DocumentClosing;

                    ApplicationSettings.ResetLastPathes();

                    ApplicationSettings.LoadedFamilyName = e.FamilyName;
                    ApplicationSettings.CurrentState = RequestId.MainContinue;
                    // CurrentState is set before the request so that MainContinue is what gets
                    // passed to the facade, which is called without opening a form.
                    ApplicationFacade.MakeRequestWithoutForm(ApplicationSettings.CurrentState);
                }
                else
                {
                    // Shown when a family is loaded while both documents are stored but the target
                    // document or the family path does not match; the handlers stay subscribed.
                    TaskDialog.Show(Localizer.Translate(HelperStrings.Warning), Localizer.Translate(HelperStrings.FamilyCategoryType));
                }
            }
        }
        #endregion
    }
}
