/*
 * Collects two user-picked points for a mid-point insertion and returns them as a list. If either
 * pick gives nothing, or any exception is thrown, it returns an empty list instead. InsertPoints
 * stores the application and document, subscribes to view activation so that switching views sends
 * an Esc key press, and then runs the picks. Its finally block resets the sketch plane inside its
 * own transaction, resets the preview creator and unsubscribes the view handler. Temporary point
 * storage is refreshed after picking and again after the reset.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using System.Collections.Generic;
using UltimateTopographyEditTool.Common.CommonVariablesNS;
using UltimateTopographyEditTool.Common.CommonVariablesNS.LangNamesNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CurrentStateNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SketchPlaneManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TemporaryPointIdsStorageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TemporaryPointsSelectionManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ViewNavigatorNS;
using UltimateTopographyEditTool.Entities.InsertMidPointsNS.InsertMidPointsSelectionPreviewCreatorNS;
using UltimateTopographyEditTool.IoC;
using UltimateTopographyEditTool.Common.CommonVariablesNS.MessageTextNS.ErrorMessagesNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.PressKeyNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.InsertLineFamilyNS.FamilyInserterNS
{
    internal partial class InsertMidPointsPointsBySelection : IFamilyInserter
    {
        private readonly IFiltersFactory _filtersFactory;
        private readonly IInsertMidPointsSelectionPreviewCreator _previewCreator;
        private readonly ISketchPlaneManager _sketchPlaneManager;
        private readonly IPressKey _pressKey;
        private readonly IMultiLangManager _multiLangManager;
        private readonly ITemporaryPointsSelectionManager _temporaryPointsSelectionManager;
        private readonly IViewNavigator _viewNavigator;
        private readonly ITemporaryPointsStorage _temporaryPointsStorage;
        private readonly ICurrentState _currentState;
        /// <summary>
        /// Set by InitVariables on each call; the reset transaction and the handler removal in the
        /// finally block use them.
        /// </summary>
        private UIDocument _uiDoc;
        private Document _doc;
        private UIApplication _uiApp;

        public InsertMidPointsPointsBySelection(IFiltersFactory filtersFactory, IInsertMidPointsSelectionPreviewCreator previewCreator, ISketchPlaneManager sketchPlaneManager, IPressKey pressKey, IMultiLangManager multiLangManager, ITemporaryPointsSelectionManager temporaryPointsSelectionManager, IViewNavigator viewNavigator, ITemporaryPointsStorage temporaryPointsStorage, ICurrentState currentState)
        {
            _filtersFactory = filtersFactory;
            _previewCreator = previewCreator;
            _sketchPlaneManager = sketchPlaneManager;
            _pressKey = pressKey;
            _multiLangManager = multiLangManager;
            _temporaryPointsSelectionManager = temporaryPointsSelectionManager;
            _viewNavigator = viewNavigator;
            _temporaryPointsStorage = temporaryPointsStorage;
            _currentState = currentState;
        }

        /// <summary>
        /// Result is either exactly two points or an empty list, since every exception is swallowed
        /// here; the cleanup in finally runs on both the normal and the failing path.
        /// </summary>
        public IList<XYZ> InsertPoints(UIApplication uiapp)
        {
            try
            {
                InitVariables(uiapp);
                // While picking is underway, activating another view triggers SendEsc, so a view
                // switch acts as an Esc key press.
                SetEscToViewChange();
                return GetPoints();
            }
            catch
            {
                return new List<XYZ>();
            }
            finally
            {
                ResetSketchPlaneFactory();
                ResetPreviewCreator();
                // Unsubscribing on every call keeps a later view switch, outside picking, from
                // sending Esc, and keeps handlers from piling up across calls.
                RemoveEscFromViewChanged();
            }
        }

        private void RemoveEscFromViewChanged()
        {
            _uiApp.ViewActivated -= SendEsc;
        }

        private void SetEscToViewChange()
        {
            _uiApp.ViewActivated += SendEsc;
        }

        private void SendEsc(object sender, ViewActivatedEventArgs e)
        {
            _pressKey.Esc();
        }

        private void ResetPreviewCreator()
        {
            _previewCreator.Reset();
        }

        /// <summary>
        /// The sketch-plane reset runs in its own transaction, which is committed before the
        /// temporary points are refreshed.
        /// </summary>
        private void ResetSketchPlaneFactory()
        {
            using Transaction transaction = new(_doc);
            transaction.Start("ResetSketchPlaneFactoryByInsertMidPointsPointBySelection");
            _sketchPlaneManager.Reset();
            transaction.Commit();
            _temporaryPointsStorage.UpdateAll();
        }

        private IList<XYZ> GetPoints()
        {
            XYZ secondPoint = null;
            var firstPoint = GetFirstPoint();

            // A missing first point returns before the sketch plane is activated, so only the
            // storage refresh happens.
            if (firstPoint == null)
            {
                _temporaryPointsStorage.UpdateAll();
                return new List<XYZ>();
            }

            // The sketch plane manager receives the first point's Z before the second pick starts.
            _sketchPlaneManager.Activate(firstPoint.Z);

            secondPoint = GetSecondPoint(firstPoint);
            // Storage is refreshed whether or not the second pick produced a point.
            _temporaryPointsStorage.UpdateAll();

            if (secondPoint is null)
            {
                _temporaryPointsStorage.UpdateAll();
                return new List<XYZ>();
            }

            // Order is fixed: the first picked point, then the second.
            return new List<XYZ> { firstPoint, secondPoint };
        }

        private void InitVariables(UIApplication uiapp)
        {
            _uiDoc = uiapp.ActiveUIDocument;
            _doc = uiapp.ActiveUIDocument.Document;
            // The sketch plane manager is initialised with the application before any pick uses
            // it.
            _sketchPlaneManager.Init(uiapp);
            _uiApp = uiapp;
        }
    }
}
