/*
 * Lets the user mark a region of a topography surface and highlights the topo points inside it.
 * Start runs the steps in a fixed order: take the active document, set the start label on the view
 * model, get border points from the borders manager, then get the points inside them from the
 * points getter. If there are fewer than two border points, it refreshes the temporary point
 * storage and stops. Otherwise it refreshes the storage and then passes the found points to the
 * highlight manager inside one Revit transaction.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory.SelectionFilters;
using UltimateTopographyEditTool.Entities.CommonToolsNS.HighlightedPointsManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TemporaryPointIdsStorageNS;
using UltimateTopographyEditTool.Entities.StartModeNS.SpecifySurfaceRegionNS.SpecifySurfaceRegionBordersManagerNS;
using UltimateTopographyEditTool.Entities.StartModeNS.SpecifySurfaceRegionNS.SpecifySurfaceRegionPointsGetterNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.StartModeNS.SpecifySurfaceRegionNS;

internal class SpecifySurfaceRegionManager : ISpecifySurfaceRegionManager
{
    private readonly ISpecifySurfaceRegionBordersManager _specifySurfaceRegionBordersManager;
    private readonly ISpecifySurfaceRegionPointsGetter _surfaceRegionPointsGetter;
    private readonly IHighlightedTopoElementsManager _highlightedTopoElementsManager;
    private readonly ITemporaryPointsStorage _temporaryPointsStorage;
    /// <summary>
    /// Both document fields are reassigned from the active document at the start of each Start, so
    /// a run always works on the document that is active then.
    /// </summary>
    private UIDocument _uiDoc;
    private Document _doc;
    public SpecifySurfaceRegionManager(
        ISpecifySurfaceRegionBordersManager specifySurfaceRegionBordersManager, 
        ISpecifySurfaceRegionPointsGetter surfaceRegionPointsGetter, 
        IHighlightedTopoElementsManager highlightedTopoElementsManager, 
        ITemporaryPointsStorage temporaryPointsStorage)
    {
        _specifySurfaceRegionBordersManager = specifySurfaceRegionBordersManager;
        _highlightedTopoElementsManager = highlightedTopoElementsManager;
        _surfaceRegionPointsGetter = surfaceRegionPointsGetter;
        _temporaryPointsStorage = temporaryPointsStorage;
    }

    public void Start(UIApplication uiapp)
    {
        InitVariables(uiapp);
        SetLabelToView();
        var borders = GetBorders(uiapp);
        // Null or a single point bounds no region; for example one picked point returns false and
        // nothing is highlighted.
        if (!AreBordersValid(borders))
        {
            // The storage is refreshed on this early return too, so UpdateAll runs whether or not
            // a region is found.
            _temporaryPointsStorage.UpdateAll();
            return;
        }
        var topoPoints = GetTopoPointsInsideBorders(borders);
        // This refresh happens after the inside points are gathered and before the highlight
        // transaction opens.
        _temporaryPointsStorage.UpdateAll();
        ProceedTopoPoints(topoPoints);
    }
    private void InitVariables(UIApplication uiapp)
    {
        _uiDoc = uiapp.ActiveUIDocument;
        _doc = uiapp.ActiveUIDocument.Document;
    }
    private void SetLabelToView()
    {
        IoCContainer.ViewModelManager.SetSpecifySurfaceRegionStartLabel();
    }

    private bool AreBordersValid(IList<XYZ> borderPoints)
    {
        return borderPoints != null && borderPoints.Count > 1;
    }
    private IList<XYZ> GetBorders(UIApplication uiApplication)
    {
        return _specifySurfaceRegionBordersManager.GetBorders(uiApplication);
    }
    private IList<IHighlightElement> GetTopoPointsInsideBorders(IList<XYZ> borderPoints)
    {
        return _surfaceRegionPointsGetter.Get(_uiDoc, borderPoints);
    }

    private void ProceedTopoPoints(IList<IHighlightElement> topoPoints)
    {
        // The transaction wraps the highlight change. If SetHighlightedTopoElements throws, Commit
        // is skipped and disposing the started transaction rolls it back.
        using (var transaction = new Transaction(_doc))
        {
            transaction.Start("Задать участок поверхности");
            _highlightedTopoElementsManager.SetHighlightedTopoElements(topoPoints);
            transaction.Commit();
            return;

        }
    }
}
