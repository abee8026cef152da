/*
 * Runs the add-in's session around the civil data view. Each command run initialises the injected
 * collaborators with the active UI application and document, clears the current selection and then
 * shows the view. Startup and shutdown register and unregister the synchronisation manager with
 * the controlled application. InitVariables has to run first, because the later steps read _uiApp
 * and _uiDoc, which only it assigns. It also writes static Common.Data values that other code
 * reads.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using InsertCivilData.Entities.CurrentStateNS;
using InsertCivilData.Entities.DirectShapeCreatorNS;
using InsertCivilData.Entities.MainRevitEntitiesNS;
using InsertCivilData.Entities.PressKeyNS;
using InsertCivilData.Entities.ReturnEventNS;
using InsertCivilData.Entities.SplitTopoFinishEventNS;
using InsertCivilData.Entities.SynchronisationManagerNS;
using InsertCivilData.Entities.UnitsConverter;
using InsertCivilData.Entities.Views.ExternalCivilDataViewNS;

namespace InsertCivilData.Services;

internal class RevitFacade : IRevitFacade
{
    private readonly IExternalCivilDataView _externalCivilDataView;
    private readonly IDirectShapeCreator _directShapeCreator;
    private readonly IMainRevitEntities _mainRevitEntities;
    private readonly ICurrentState _currentState;
    private readonly IMidEvent _midEvent;
    private readonly IReturnEvent _returnEvent;
    private readonly IPressKey _pressKey;
    private readonly ISplitTopoFinishEvent _splitTopoFinishEvent;
    private readonly IUnitsConverter _unitsConverter;
    private readonly ISynchronisationManager _synchronisationManager;
    /// <summary>
    /// Both stay null until InsertCivilData has run InitVariables, and each later call reassigns
    /// them.
    /// </summary>
    private UIApplication _uiApp;
    private UIDocument _uiDoc;

    public RevitFacade(IExternalCivilDataView externalCivilDataView,
        IDirectShapeCreator directShapeCreator,
        IMainRevitEntities mainRevitEntities,
        ICurrentState currentState,
        IMidEvent midEvent,
        IReturnEvent returnEvent,
        IPressKey pressKey,
        ISplitTopoFinishEvent splitTopoFinishEvent,
        IUnitsConverter unitsConverter,
        ISynchronisationManager synchronisationManager)
    {
        _externalCivilDataView = externalCivilDataView;
        _directShapeCreator = directShapeCreator;
        _mainRevitEntities = mainRevitEntities;
        _currentState = currentState;
        _midEvent = midEvent;
        _returnEvent = returnEvent;
        _pressKey = pressKey;
        _splitTopoFinishEvent = splitTopoFinishEvent;
        _unitsConverter = unitsConverter;
        _synchronisationManager = synchronisationManager;
    }

    public void InsertCivilData(UIApplication uiApplication)
    {
        InitVariables(uiApplication);
        // Passing an empty list clears whatever the user had selected before the view opens.
        ResetCurrentSelection();
        ShowView();
    }

    private void ResetCurrentSelection()
    {
        _uiDoc.Selection.SetElementIds(new List<ElementId>());
    }

    /// <summary>
    /// Pairs with OnShutDown, which removes the same registration from the controlled application.
    /// </summary>
    public void OnStartUp(UIControlledApplication uiControlledApplication)
    {
        _synchronisationManager.Register(uiControlledApplication);
    }

    public void OnShutDown(UIControlledApplication uiControlledApplication)
    {
        _synchronisationManager.UnRegister(uiControlledApplication);
    }

    private void InitVariables(UIApplication uiApplication)
    {
        _uiApp = uiApplication;
        // This needs an open document, because ActiveUIDocument is dereferenced directly here and
        // again below.
        _directShapeCreator.Init(uiApplication.ActiveUIDocument.Document);
        _uiDoc = uiApplication.ActiveUIDocument;
        _mainRevitEntities.Init(uiApplication);
        // StartMode is reset on every invocation rather than once at startup.
        _currentState.StartMode = Common.StartMode.Start;
        _returnEvent.Init();
        _midEvent.Init();
        // These static values are copied from the host application on each run and are shared
        // through Common.Data.
        Common.Data.ShortCurveTolerance = uiApplication.Application.ShortCurveTolerance;
        _pressKey.Init(uiApplication);
        _splitTopoFinishEvent.Init();
        Common.Data.VersionNumber = uiApplication.Application.VersionNumber;
        // The active document's units are captured so that conversions match that document's
        // project units.
        _unitsConverter.SetUnits(uiApplication.ActiveUIDocument.Document.GetUnits());
    }

    private void ShowView()
    {
        try
        {
            _externalCivilDataView.Show(_uiApp);
        }
        finally
        {
        }
    }
}
