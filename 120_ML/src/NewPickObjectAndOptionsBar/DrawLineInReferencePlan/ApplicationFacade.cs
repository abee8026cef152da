/*
 * Runs one region-picking session. Inside a transaction group it prepares the shape creator, the
 * sketch plane manager and the interface manager, then asks the borders manager for the points the
 * user picks. In the finally block the group is always rolled back, so every model change made
 * while picking is discarded, whether picking succeeds or fails. View state saved just before that
 * rollback is restored after the group is disposed.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ML.NewPickObjectAndOptionsBar.Handlers;


namespace ML.NewPickObjectAndOptionsBar.DrawLineInReferencePlan
{
    public class ApplicationFacade
    {
        private readonly SpecifySurfaceRegionBordersManager _specifySurfaceRegionBordersManager;
        private readonly DirectShapeCreator _directShapeCreator;
        private readonly SketchPlaneManager _sketchPlaneManager;
        private readonly DrawLineState _currentState;
        private readonly InterfaceManager _interfaceManager;

        public ApplicationFacade(
            SpecifySurfaceRegionBordersManager specifySurfaceRegionBordersManager,
            DirectShapeCreator directShapeCreator, 
            SketchPlaneManager sketchPlaneManager, 
            DrawLineState currentState,
            InterfaceManager interfaceManager)
        {
            _specifySurfaceRegionBordersManager = specifySurfaceRegionBordersManager;
            _directShapeCreator = directShapeCreator;
            _sketchPlaneManager = sketchPlaneManager;
            _currentState = currentState;
            _interfaceManager = interfaceManager;
        }

        /// <summary>
        /// Returns the picked border points, or an empty list if anything throws during setup or
        /// picking.
        /// </summary>
        public IList<XYZ> StartDrawSelectionRegion(UIApplication uiApp,
            XYZ pickedRevitCoordinate)
        {
            var transactionGroup = new TransactionGroup(uiApp.ActiveUIDocument.Document);
            transactionGroup.Start("Selection Region");
            try
            {
                Initialize(uiApp);
                var borders = _specifySurfaceRegionBordersManager.GetBorders(uiApp, pickedRevitCoordinate);
                return borders;
            }
            catch (System.Exception)
            {
                return new List<XYZ>();
            }
            finally
            {
                // The view-change handler is turned off before the rollback, so the handler does
                // not react to view changes made while the group is undone and restored.
                _sketchPlaneManager.DisableViewChangeHandler(uiApp);
                var viewNavigator = new ViewNavigator();
                viewNavigator.Save(uiApp.ActiveUIDocument);
                transactionGroup.RollBack();
                transactionGroup.Dispose();
                viewNavigator.Restore();
            }
        }

        /// <summary>
        /// Sets EscSender before cancelling, so code that reads the state after the cancel sees
        /// SpecifySurfaceApply as the reason.
        /// </summary>
        public void StopDrawSelection()
        {
            _currentState.EscSender = EscSender.SpecifySurfaceApply;
            WindowHandlers.CancelSelection();
        }
        
        /// <summary>
        /// The interface changes are committed in their own transaction so they take effect while
        /// picking. Because that transaction sits inside the caller's group, the group's rollback
        /// still removes them.
        /// </summary>
        private void Initialize(UIApplication app)
        {
            var doc = app.ActiveUIDocument.Document;
            _directShapeCreator.Init(doc);
            _sketchPlaneManager.Init(app);
            _sketchPlaneManager.EnableViewChangeHandler(app);

            using (var t = new Transaction(doc))
            {
                t.Start("change visibility");

                _interfaceManager.Init(app);

                t.Commit();
            }
        }
    }
}
