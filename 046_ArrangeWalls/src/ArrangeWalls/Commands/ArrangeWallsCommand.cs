/*
 * Starts the wall-arranging tool: a static guard blocks a second start, and the command rejects
 * family documents and sessions with no open 3D view. It then resets shared static state and wires
 * the window, view model and UIControlHandler together. The handler is wrapped in an ExternalEvent
 * and raised once, so its work runs later in Revit's API context. IsStarted is cleared on every
 * exit after it is set, except a successful start.
 */
using ArrangeWalls.BL.UIControl;
using ArrangeWalls.Common;
using ArrangeWalls.UI.ViewModels;
using ArrangeWalls.UI.Views;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CheckMulti;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace ArrangeWalls.Commands
{
    [Transaction(TransactionMode.Manual)]
    public class ArrangeWallsCommand : IExternalCommand, IExternalCommandAvailability
    {
        /// <summary>
        /// Static, so it is shared by every instance; while it is true, Execute returns Cancelled
        /// at once.
        /// </summary>
        public static bool IsStarted;

        /// <summary>
        /// Enables the command only for a non-family document whose active graphical view is a
        /// valid View3D; the null-conditional chain makes a missing document or view evaluate to
        /// false.
        /// </summary>
        public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            return applicationData?.ActiveUIDocument?.Document?.IsFamilyDocument == false &&
                   applicationData?.ActiveUIDocument?.ActiveGraphicalView?.IsValidObject == true &&
                   applicationData.ActiveUIDocument.ActiveGraphicalView is View3D;
        }

        Result IExternalCommand.Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            if (IsStarted)
                return Result.Cancelled;

            new clCheck(commandData.Application, Assembly.GetExecutingAssembly().Location);

            IsStarted = true;

            var uiApp = commandData.Application;
            var uiDoc = uiApp.ActiveUIDocument;

            if (uiDoc?.IsValidObject != true)
            {
                IsStarted = false;

                return Result.Cancelled;
            }

            var currentDoc = uiDoc.Document;

            if (currentDoc.IsFamilyDocument)
            {
                IsStarted = false;

                return Result.Cancelled;
            }

            LocalizationHelper.LoadLocalization();

            // Execute accepts any open 3D view, not only the active one; the projection is lazy,
            // and Any stops at the first View3D.
            var windows = uiDoc.GetOpenUIViews().Select(ui => currentDoc.GetElement(ui.ViewId));
            if (!windows.Any(selectedView => selectedView is View3D))
            {
                var taskDialog = new TaskDialog(LocalizationHelper.Translate("taskDialogTitle"))
                {
                    MainIcon = TaskDialogIcon.TaskDialogIconWarning,
                    CommonButtons = TaskDialogCommonButtons.Ok,
                    DefaultButton = TaskDialogResult.Ok,
                };
                taskDialog.MainInstruction = LocalizationHelper.Translate("msg3DViewOnlyText");
                taskDialog.Show();
                IsStarted = false;

                return Result.Cancelled;
            }

            Initialize(currentDoc);

            ArrangeWallsWindow view;
            try
            {
                view = new ArrangeWallsWindow(uiApp);
                var viewModel = new ArrangeWallsViewModel(currentDoc, view);
                var handler = new UIControlHandler(currentDoc, viewModel);

                view.SetUIControlHandler(handler);

                // Raise only queues the request, and Revit runs the handler after Execute has
                // returned.
                UIControlHandler.Instance = ExternalEvent.Create(handler);
                view.DataContext = viewModel;

                UIControlHandler.Instance?.Raise();
            }
            catch
            {
                // A failure while building the window clears the guard so the command can be
                // started again, but Execute still returns Succeeded.
                IsStarted = false;
            }

            return Result.Succeeded;
        }

        /// <summary>
        /// Clears the pick mode, the picker and the cached wall curves kept in static fields, so
        /// nothing carries over from an earlier run, and copies the application's
        /// ShortCurveTolerance into UnitConversion.MetricTolerance.
        /// </summary>
        private void Initialize(Document document)
        {
            document.Application.FailuresProcessing += WallFailureHandler.OnFailuresProcessing;

            UnitConversion.MetricTolerance = document.Application.ShortCurveTolerance;
            UIControlHandler.ArrangeAction = ArrangeWallsAction.None;
            UIControlHandler.PickProcessor = null;
            WallReferenceFinder.CachedCurves = new List<(ElementId, BoundingBoxXYZ, IEnumerable<Curve>)>();
        }
    }
}
