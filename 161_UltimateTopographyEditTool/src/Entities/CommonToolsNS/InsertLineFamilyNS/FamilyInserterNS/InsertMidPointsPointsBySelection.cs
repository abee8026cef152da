/*
 * Asks the user for two points in the active Revit document and returns them as a list, or an
 * empty list when either pick yields null or anything throws. InsertPoints stores the application
 * and document, hooks view activation to an Esc key press, then runs GetPoints. The first point's
 * Z is passed to the sketch plane manager before the second pick. Cleanup in the finally block
 * resets the sketch plane inside a transaction, resets the preview creator and unhooks the view
 * handler.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CurrentStateNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.PressKeyNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SketchPlaneManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TemporaryPointIdsStorageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TemporaryPointsSelectionManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ViewNavigatorNS;
using UltimateTopographyEditTool.Entities.InsertMidPointsNS.InsertMidPointsSelectionPreviewCreatorNS;
using UltimateTopographyEditTool.IoC;
using UltimateTopographyEditTool.Properties;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.InsertLineFamilyNS.FamilyInserterNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS; // here, not above: other parts hold global types of the same names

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
    /// Set by InitVariables on each InsertPoints call and read by the picking and cleanup steps.
    /// </summary>
    private UIDocument _uiDoc;
    private Document _doc;
    private UIApplication _uiApp;



    public InsertMidPointsPointsBySelection(IFiltersFactory filtersFactory,
        IInsertMidPointsSelectionPreviewCreator previewCreator,
        ISketchPlaneManager sketchPlaneManager, 
        IPressKey pressKey, 
        IMultiLangManager multiLangManager,
        ITemporaryPointsSelectionManager temporaryPointsSelectionManager,
        IViewNavigator viewNavigator,
        ITemporaryPointsStorage temporaryPointsStorage,
        ICurrentState currentState)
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


    public IList<XYZ> InsertPoints(UIApplication uiapp)
    {
        // Any exception from setup or picking is swallowed and becomes an empty list, and the
        // finally block still runs cleanup.
        try
        {
            InitVariables(uiapp);
            SetEscToViewChange();
            return GetPoints();
        }
        catch
        {
           return new List<XYZ>();
        }
        finally
        {
            // Cleanup runs after a success, an empty result and a failure alike, so the sketch
            // plane, preview state and ViewActivated handler are undone each call.
            ResetSketchPlaneFactory();
            ResetPreviewCreator();
            RemoveEscFromViewChanged();
        }
    }

    private void RemoveEscFromViewChanged()
    {
        // Removes the handler that SetEscToViewChange added. Without this, every call would leave
        // another subscriber pressing Esc on later view switches.
        _uiApp.ViewActivated -= SendEsc;
    }

    private void SetEscToViewChange()
    {
        _uiApp.ViewActivated += SendEsc;
    }

    /// <summary>
    /// Switching views while picking sends Esc, so the pending pick ends instead of carrying on in
    /// the newly activated view.
    /// </summary>
    private void SendEsc(object sender, Autodesk.Revit.UI.Events.ViewActivatedEventArgs e)
    {
        _pressKey.Esc();
    }

    private void ResetPreviewCreator()
    {
        _previewCreator.Reset();
    }


    private void ResetSketchPlaneFactory()
    {
        // The reset is wrapped in a transaction named for the cancel and committed before the
        // temporary point graphics are refreshed.
        using var transaction = new Transaction(_doc);
        transaction.Start("Canceling InsertMidPoints");
        _sketchPlaneManager.Reset();
        transaction.Commit();
        _temporaryPointsStorage.UpdateAll();
    }



    private IList<XYZ> GetPoints()
    {
        XYZ secondPoint = default;

        var firstPoint = GetFirstPoint();

        // With no first point, the sketch plane is never activated and the result is empty.
        if (firstPoint == null)
        {
            _temporaryPointsStorage.UpdateAll();
            return new List<XYZ>();
        }
        // Activate receives only the first point's Z, for example 12.5 for a point at (3, 4,
        // 12.5).
        _sketchPlaneManager.Activate(firstPoint.Z);

        secondPoint = GetSecondPoint(firstPoint);

        // The temporary points are refreshed whether or not a second point was picked.
        _temporaryPointsStorage.UpdateAll();

        if (secondPoint == null)
        {
            _temporaryPointsStorage.UpdateAll();
            return new List<XYZ>();
        }

        // Callers get either both points in pick order or none at all.
        return new List<XYZ> { firstPoint, secondPoint };
    }

    private void InitVariables(UIApplication uiapp)
    {
        _uiDoc = uiapp.ActiveUIDocument;
        _doc = uiapp.ActiveUIDocument.Document;
        _uiApp = uiapp;
        // The sketch plane manager receives the application here, before GetPoints or cleanup
        // calls Activate or Reset on it.
        _sketchPlaneManager.Init(uiapp);
    }
}
