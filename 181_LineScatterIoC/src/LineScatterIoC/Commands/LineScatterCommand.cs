/*
 * Entry point Revit calls when the user runs the command. It cancels unless a non-family project
 * is open that holds a family type named exactly "Scatter Element" and at least one Level, and
 * shows a translated error for either missing item. If the current selection holds an element that
 * AssemblySelectionFilter accepts, a Reference to it goes to WindowEventHandler. AppState is then
 * initialized from the document and the external event is raised, so the real work runs later in
 * that event's handler while Execute returns at once.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CheckMulti;
using System;
using System.Linq;
using System.Reflection;
using LineScatterIoC.Commands.Common;

namespace LineScatterIoC.Commands
{
    /// <inheritdoc />
    /// <summary>
    ///     Точка входа в плагин - внешняя Revit-команда.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    // ReSharper disable once InconsistentNaming
    public class LineScatterCommand : IExternalCommand
    {
        /// <summary>
        ///     Основной метод, выполняющий действия на старте плагина.
        /// </summary>
        /// <returns>Результат выполнения - Успех/Отмена/Ошибка.</returns>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            new clCheck(commandData.Application, Assembly.GetExecutingAssembly().Location);
            try
            {
                var uiDoc = commandData.Application.ActiveUIDocument;
                if (uiDoc == null || !uiDoc.IsValidObject) return Result.Cancelled;
                var doc = uiDoc.Document;
                if (doc.IsFamilyDocument) return Result.Cancelled;

                // Loaded before every Localizer.Translate call below, including those in the error
                // dialogs.
                Localizer.LoadTranslator();
                // Only presence is checked: any number of matching types passes, and the name
                // comparison is exact and case-sensitive.
                var scatterElements = new FilteredElementCollector(uiDoc.Document)
                    .OfClass(typeof(FamilySymbol))
                    .Where(q => q.Name == "Scatter Element").ToList();
                if (!scatterElements.Any())
                {
                    TaskDialog.Show(Localizer.Translate("Error"),
                        Localizer.Translate(ProjectGuid.ScatterElementDoesntExistErrorMessage));
                    return Result.Cancelled;
                }

                var levels = new FilteredElementCollector(doc)
                    .OfClass(typeof(Level))
                    .ToList();
                if (!levels.Any())
                {
                    var dialog = new TaskDialog(Localizer.Translate("Error"))
                    {
                        MainIcon = TaskDialogIcon.TaskDialogIconWarning,
                        MainContent = Localizer.Translate(ProjectGuid.LevelDoesntExistErrorMessage),
                        TitleAutoPrefix = false
                    };

                    dialog.Show();
                    return Result.Cancelled;
                }

                // Only elements selected before the command started are considered; with an empty
                // selection SelectedReference is left untouched.
                var ids = uiDoc.Selection
                    .GetElementIds();
                if (ids.Any())
                {
                    var selectionFilter = new AssemblySelectionFilter();
                    // Any exception while resolving or wrapping the element is swallowed, so
                    // SelectedReference keeps its previous value and the command goes on without a
                    // preselected element.
                    try
                    {
                        var element = ids.Select(doc.GetElement)
                            .Where(el => selectionFilter.AllowElement(el))
                            .FirstOrDefault();
                        WindowEventHandler.SelectedReference = new Reference(element);
                    }
                    catch (Exception)
                    {
                        // ignored
                    }
                }

                AppState.InitializeFromDocument(doc);
                // InitializeFromDocument runs first so the state is in place before the request is
                // queued; the value returned by Raise is stored as the pending request.
                AppState.SetPendingRequest(WindowEventHandler.RevitEvent.Raise());

                return Result.Succeeded;
            }
            catch (Exception e)
            {
                // Any unexpected exception shows its message and stack trace, and Failed is
                // reported to Revit.
                TaskDialog.Show(Localizer.Translate("Error"), e.Message + "\n\n" + e.StackTrace);
                return Result.Failed;
            }
        }
    }
}
