/*
 * Runs the contour extraction command in Revit. It stores the active application and document,
 * then lets the user pick toposurfaces or toposolids, or curves, in a loop that
 * SelectionResultHolder steers. Each pick toggles the shape between selected and hidden in its own
 * small transaction. All of these visual edits sit inside one transaction group that is rolled
 * back at the end, and the saved view state is then restored. Contour curves are built only if the
 * dialog returns true and the registry holds at least one shape. InitializeVariables must run
 * before any step that reads the document fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using EnvExtractSurfaceContours.Entities.MultilangManagerNS;
using EnvExtractSurfaceContours.Entities.ViewNavigatorNS;
using static EnvExtractSurfaceContours.Configs.CommonValues;

internal sealed class ContourExtractionWorkflow : CommandBase2
{
  private readonly IContourWindowHost _windowHost;
  private readonly SelectionFilterSource _elementSelectionFilter;
  private readonly IContourRegistry _contourRegistry;
  private readonly CurveResolver _curveResolver;
  private readonly ElementHighlighter _elementHighlighter;
  private readonly SchemaRegistry _referenceHandler;
  private readonly ContourBuilder _contourBuilder;
  private readonly IViewNavigator _viewNavigator;
  private readonly ILocalizer _langManager;
  private readonly ToposolidSettings _activeToposolidChangerHandler;
  /// <summary>
  /// Filled by InitializeVariables on each Execute call; the later steps read these fields instead
  /// of taking parameters.
  /// </summary>
  private UIApplication _uiApplication;
  private Document _document;
  private Selection _selection;
  private UIDocument _uiDocument;

  public ContourExtractionWorkflow(IContourWindowHost windowHost, SelectionFilterSource elementSelectionFilter,
    IContourRegistry contourRegistry, CurveResolver curveResolver, ElementHighlighter elementHighlighter,
    SchemaRegistry referenceHandler, ContourBuilder contourBuilder, IViewNavigator viewNavigator, ILocalizer langManager,
    ToposolidSettings activeToposolidChangerHandler)
  {
    _windowHost = windowHost;
    _elementSelectionFilter = elementSelectionFilter;
    _contourRegistry = contourRegistry;
    _curveResolver = curveResolver;
    _elementHighlighter = elementHighlighter;
    _referenceHandler = referenceHandler;
    _contourBuilder = contourBuilder;
    _viewNavigator = viewNavigator;
    _langManager = langManager;
    _activeToposolidChangerHandler = activeToposolidChangerHandler;
  }

  /// <summary>
  /// Order matters: the fields are set first, picking happens before the dialog appears, and a
  /// false dialog result ends the command without creating anything.
  /// </summary>
  public void Execute(UIApplication uiApplication)
  {
    InitializeVariables(uiApplication);
    PrepareDataCont();

    if (!IsExecuteCommand())
    {
      return;
    }

    CreateContours();
  }


  private void InitializeVariables(UIApplication uiApplication)
  {
    _uiApplication = uiApplication;
    _document = uiApplication.ActiveUIDocument.Document;
    _selection = uiApplication.ActiveUIDocument.Selection;
    _uiDocument = uiApplication.ActiveUIDocument;
  }

  private void CreateContours()
  {
    var toposOrCurves = _contourRegistry.GetToposOrCurves();
    if (!toposOrCurves.Any())
    {
      return;
    }

    var dataContSettings = _windowHost.GetDataContSettings();
    _contourBuilder.CreateCurves(_document, dataContSettings, toposOrCurves);
  }

  private bool IsExecuteCommand()
  {
    return _windowHost.ShowDialog();
  }

  private void PrepareDataCont()
  {
    // One group wraps the highlighting and every select or hide transaction, so the single
    // RollBack below undoes all of them together.
    var transGroup = new TransactionGroup(_document);
    try
    {
      transGroup.Start("Make view visible");

      MakeElementsVisible();

      ContinueSelecting();

      // The view state is captured while the picking edits are still in place; Restore runs only
      // after the group has been rolled back.
      _viewNavigator.Save(_uiDocument);

      transGroup.RollBack();
      _viewNavigator.Restore();
    }
    finally
    {
      // Disposing in finally releases the group even when picking or highlighting throws.
      transGroup.Dispose();
    }
  }

  private void MakeElementsVisible()
  {
    var transMod = new Transaction(_document);
    try
    {
      transMod.Start(TransactionName);
      // Both highlight calls share one transaction, so they are committed together.
      _elementHighlighter.Highlight(_uiApplication);
      _elementHighlighter.Highlight(BuiltInCategory.OST_GenericModel);
      transMod.Commit();
    }
    finally
    {
      transMod.Dispose();
    }
  }

  private void ContinueSelecting()
  {
    // Each Add method keeps picking until the step changes, so this loop only switches between
    // modes. It returns on Finish and throws on any other step value.
    while (true)
    {
      switch (SelectionResultHolder.GetCurrentResult())
      {
        case PickStep.Finish:
          return;
        case PickStep.Elements:
          AddElements();
          break;
        case PickStep.Contours:
          AddCurves();
          break;
        default:
          throw new ArgumentOutOfRangeException();
      }
    }
  }

  private void AddCurves()
  {
    // Every shape already in the registry is hidden before picking in this mode begins.
    HideToposOrCurves();
    while (SelectionResultHolder.GetCurrentResult() == PickStep.Contours)
    {
      // The count is refreshed before every pick, so the window shows the running total.
      UpdateSelectedCount();
      PickCurve();
    }
  }

  private void PickCurve()
  {
    // Any exception during a pick is swallowed, including the OperationCanceledException that
    // PickObject throws when the user cancels. The outer loop then re-reads the current step.
    try
    {
      var prompt = _langManager.Translate2(MultiLangKey.SlTxtSelectContours);
      var curveRefFilter = _elementSelectionFilter.CreateSelectionFilter(_document, true);

      var curveRef = _selection.PickObject(ObjectType.PointOnElement, curveRefFilter, prompt);
      // A marked element skips curve resolution and passes a null curve on. An unmarked element
      // must resolve to a curve, or the pick is ignored.
      var isMarked = _referenceHandler.IsMarked(_document.GetElement(curveRef));

      var cloudCurve = isMarked ? null : _curveResolver.GetCurveFromReference(curveRef);
      if (!isMarked && cloudCurve == null)
      {
        return;
      }

      var curve = _contourRegistry.CreateSurfaceCurve(curveRef, cloudCurve);
      AddToposOrCurves(curve);
    }
    catch
    {
    }
  }

  private void AddElements()
  {
    HideToposOrCurves();
    while (SelectionResultHolder.GetCurrentResult() == PickStep.Elements)
    {
      UpdateSelectedCount();
      PickElement();
    }
  }

  private void PickElement()
  {
    try
    {
      var prompt = GetPromptString();

      var elementRefFilter = _elementSelectionFilter.CreateSelectionFilter(_document, false);
      var toposOrToposolidRef = _selection.PickObject(ObjectType.PointOnElement, elementRefFilter, prompt);
      // A null result means the picked reference gave no usable topo or toposolid, so nothing is
      // added.
      var topoOrToposolid = _contourRegistry.AccessToNeededTopoOrToposolids(toposOrToposolidRef);

      if (topoOrToposolid == null)
      {
        return;
      }

      AddToposOrCurves(topoOrToposolid);
    }
    catch
    {
    }
  }

  private string GetPromptString()
  {
    // The toposolid prompt is used only when toposolid handling is active; otherwise the
    // toposurface prompt is used.
    var langKey = _activeToposolidChangerHandler.ShouldActivateToposolid()
      ? MultiLangKey.SlTxtSelectTopoOrToposolid
      : MultiLangKey.SlTxtSelectTopo;
    return _langManager.Translate2(langKey);
  }

  private void UpdateSelectedCount()
  {
    // The total is summed over the ElementCount of each registered shape. For example, shapes with
    // 3 and 2 elements show 5.
    var count = _contourRegistry.GetToposOrCurves().Sum(a => a.ElementCount);
    _windowHost.SetItemsSelected(count);
  }

  /// <summary>
  /// Acts as a toggle: picking a shape that is already selected hides it, and picking any other
  /// shape selects it. A null shape is ignored.
  /// </summary>
  private void AddToposOrCurves(IContourShape selectedTopoOrCurve)
  {
    if (selectedTopoOrCurve == null)
    {
      return;
    }

    var selectedToposOrCurves = new List<IContourShape> { selectedTopoOrCurve };
    if (selectedTopoOrCurve.IsSelected())
    {
      HideToposOrCurves(selectedToposOrCurves);
    }
    else
    {
      SelectToposOrCurves(selectedToposOrCurves);
    }
  }

  private void SelectToposOrCurves(List<IContourShape> selectedToposOrCurves)
  {
    // Returns without opening a transaction when CollectionHelper.IsValid rejects the list.
    if (!CollectionHelper.IsValid(selectedToposOrCurves))
    {
      return;
    }

    // This transaction is committed inside the outer group, so the group's RollBack still undoes
    // it.
    var transMod = new Transaction(_document);
    try
    {
      transMod.Start(TransactionName);
      foreach (var value in selectedToposOrCurves)
      {
        value.Select();
      }

      transMod.Commit();
    }
    finally
    {
      transMod.Dispose();
    }
  }

  private void HideToposOrCurves()
  {
    var toposOrCurves = _contourRegistry.GetToposOrCurves();
    HideToposOrCurves(toposOrCurves);
  }

  private void HideToposOrCurves(IList<IContourShape> toposOrCurves)
  {
    // An empty list starts no transaction.
    if (!toposOrCurves.Any())
    {
      return;
    }

    var transMod = new Transaction(_document);
    try
    {
      transMod.Start(TransactionName);
      foreach (var topoOrCurve in toposOrCurves)
      {
        topoOrCurve.Hide();
      }

      transMod.Commit();
    }
    finally
    {
      transMod.Dispose();
    }
  }
}
