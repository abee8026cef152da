using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using WizardPickObjects.MultiPickObject;

/// <summary>
/// Startup handler for the topography export, with seven injected services: selection filters,
/// floor-face resolution, preview shape updates, document processing, lifecycle handling, stored
/// state and localized text. It also keeps per-run fields for the Revit application, UI document,
/// document, pick processor and failed references.
/// </summary>
internal sealed class ToposExporter : IStartupHandler
{
  private readonly ISelectionFilterProvider _selectionFilterProvider;
  private readonly IFloorFaceResolver _floorFaceResolver;
  private readonly IShapeUpdater _shapeUpdater;
  private readonly IDocumentProcessor _documentProcessor;
  private readonly ILifecycleHandler _lifecycleHandler;
  private readonly IStateStore _stateStore;
  private readonly ILocalizer _multiLanProvider;
  private UIApplication _uiapp;
  private UIDocument _uidoc;
  private Document _document;
  private PickProcessor _pickProcessor;
  private List<ElementReference> _failedIds;

  public ToposExporter(
    ISelectionFilterProvider selectionFilterProvider,
    IFloorFaceResolver floorFaceResolver,
    IShapeUpdater shapeUpdater,
    IDocumentProcessor documentProcessor,
    ILifecycleHandler lifecycleHandler,
    IStateStore stateStore,
    ILocalizer multiLanProvider)
  {
    // The seven services are fixed here; the per-run fields start null.
    _selectionFilterProvider = selectionFilterProvider;
    _floorFaceResolver = floorFaceResolver;
    _shapeUpdater = shapeUpdater;
    _documentProcessor = documentProcessor;
    _lifecycleHandler = lifecycleHandler;
    _stateStore = stateStore;
    _multiLanProvider = multiLanProvider;
  }
}
