/*
 * Runs one region-selection pass: it gets a border polygon from the borders manager and, if the
 * border has at least three points, finds the highlightable topo elements inside it and marks them
 * as highlighted. The temporary points storage is refreshed whether the pass finishes or stops
 * early. InitVariables must run first, because the later steps read the cached UI document and
 * document.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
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
  /// Filled from the active document on every Start call and unset before the first call.
  /// </summary>
  private UIDocument _uiDoc = null!;
  private Document _doc = null!;

  public SpecifySurfaceRegionManager(ISpecifySurfaceRegionBordersManager specifySurfaceRegionBordersManager,
    ISpecifySurfaceRegionPointsGetter surfaceRegionPointsGetter,
    IHighlightedTopoElementsManager highlightedTopoElementsManager,
    ITemporaryPointsStorage temporaryPointsStorage)
  {
    _specifySurfaceRegionBordersManager = specifySurfaceRegionBordersManager;
    _surfaceRegionPointsGetter = surfaceRegionPointsGetter;
    _highlightedTopoElementsManager = highlightedTopoElementsManager;
    _temporaryPointsStorage = temporaryPointsStorage;
  }

  public void Start(UIApplication uiapp)
  {
    InitVariables(uiapp);
    SetLabelToView();
    IList<XYZ> borders = GetBorders(uiapp);

    if (!AreBordersValid(borders))
    {
      _temporaryPointsStorage.UpdateAll();
      return;
    }

    // The lookup runs before UpdateAll, so it works against the temporary points as they were when
    // the border was finished.
    IList<IHighlightElement> topoPoints = GetTopoPointsInsideBorders(borders);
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
    // Anything under three points, or no list at all, counts as an unfinished border, so the caller
    // clears the preview and stops without highlighting.
    return !(borderPoints is null) && borderPoints.Count > 2;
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
    using Transaction tr = new Transaction(_doc);
    tr.Start("Specify surface region.");
    _highlightedTopoElementsManager.SetHighlightedTopoElements(topoPoints);
    tr.Commit();
  }
}
