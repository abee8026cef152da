/*
 * Creates a temporary toposolid of the last selected type, selects it and posts Revit's Type
 * Properties command for it; when a dialog box then shows, it deletes the toposolid and restarts
 * the application facade with FinishEnginering. Init must run before Launch, because it caches the
 * document and creates both external events. Both events use this same handler, so the _case field
 * decides which step Execute runs, not which event fired. The control path runs from Launch to
 * Execute case 0 (ShowDialog), then to SelectionChanged, which posts the command and hooks
 * DialogBoxShowing, then to RaiseReturnEvent and finally to Execute case 4 (StartProvider).
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FailureProcessorsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FailureProcessorsNS.ToposolidFailurePreProcessorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ReferenceToposolidCreatorNS;
using UltimateTopographyEditTool.IoC;
using RestartType = UltimateTopographyEditTool.Common.EnumsNS.RestartType;

namespace UltimateTopographyEditTool.Entities.MainPropertiesNS.EditTypePostMasterNS;

internal class EditTypePostMaster: IEditTypePostMaster, IExternalEventHandler
{    
    private readonly IMainPropertiesProvider _mainPropertiesProvider;
    private readonly IReferenceToposolidCreator _referenceToposolidCreator;
    private readonly IToposolidFailurePreProcessor _toposolidFailurePreProcessor;
    private UIDocument _uiDoc;
    private UIApplication _uiApp;
    private ExternalEvent _returnEvent;
    private ExternalEvent _launchEvent;
    /// <summary>
    /// A value of 0 means the next Execute creates and selects the toposolid, and 4 means it
    /// deletes the toposolid and restarts; any other value makes Execute do nothing.
    /// </summary>
    private int _case;
    private Document _doc;
    /// <summary>
    /// Set in ShowDialog so that DeleteToposolid later removes that same element.
    /// </summary>
    private ElementId _toposolidId;

    public EditTypePostMaster(
        IMainPropertiesProvider mainPropertiesProvider,
        IReferenceToposolidCreator referenceToposolidCreator,
        IToposolidFailurePreProcessor toposolidFailurePreProcessor)
    {
        _mainPropertiesProvider = mainPropertiesProvider;
        _referenceToposolidCreator = referenceToposolidCreator;
        _toposolidFailurePreProcessor = toposolidFailurePreProcessor;
    }

    public void Init(UIApplication uiApp)
    {
        _uiDoc = uiApp.ActiveUIDocument;
        _uiApp = uiApp;
        _doc = uiApp.ActiveUIDocument.Document;
        CreateEvents();
    }
 
    private void CreateEvents()
    {
        _returnEvent = ExternalEvent.Create(this);
        _launchEvent = ExternalEvent.Create(this);
    }

    public void Launch()
    {
        // Resetting to 0 makes every launch begin at the creation step, even when an earlier run
        // stopped with _case left at 4.
        _case = 0;
        _launchEvent.Raise();
    }

    private ElementId CreateTopoSolid()
    {
        using Transaction preCreateTransaction = new(_doc);
        _toposolidFailurePreProcessor.Set(preCreateTransaction);

        preCreateTransaction.Start("Create Toposolid");
        Toposolid toposolid = _referenceToposolidCreator.CreateSimpleToposolid(_mainPropertiesProvider.GetLastSelectedTypeId());
        preCreateTransaction.Commit();
 
        return toposolid.Id;
    }

    private void SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // Selection changes that leave nothing selected are ignored; the first non-empty one
        // unsubscribes the handler, so it fires only once.
        if(!e.GetSelectedElements().Any())
            return;
        _uiApp.SelectionChanged -= SelectionChanged;
        LaunchPostCommand();
        // The hook is added after the post, and the posted command runs once the current handler
        // returns, so the Type Properties dialog is what raises it.
        ConnectToShowDialogEvent();
    }

    private void ConnectToShowDialogEvent()
    {
        _uiApp.DialogBoxShowing += RaiseReturnEvent;
    }

    private void RaiseReturnEvent(object sender, DialogBoxShowingEventArgs e)
    {
        // Unsubscribing first means only the first dialog after the post triggers the return, and
        // the IsPending check keeps the event from being queued twice.
        _uiApp.DialogBoxShowing -= RaiseReturnEvent;

        if(_returnEvent.IsPending)
            return;
        
        ExternalEvent returnEvent = _returnEvent;
        returnEvent?.Raise();
    }

    private void LaunchPostCommand()
    {
        // Type Properties acts on the current selection, which is why the temporary toposolid is
        // selected beforehand.
        RevitCommandId myPostableCommandId = RevitCommandId.LookupPostableCommandId(PostableCommand.TypeProperties);
        _uiApp.PostCommand(myPostableCommandId);
    }
        
    public void Execute(UIApplication uiApp)
    {

        switch(_case)
        {
            case 0:
                // The next state is set before the work runs, so the following Execute, fired by
                // the return event, goes to case 4.
                _case = 4;
                ShowDialog();
                break;
            case 4:
                _case = 0;
                StartProvider();
                break;
        }
    }

    private void ShowDialog()
    {
        _toposolidId = CreateTopoSolid();
        // The handler is subscribed before the selection is set, so the change made on the next
        // line is the one that triggers it.
        _uiApp.SelectionChanged += SelectionChanged;
        _uiDoc.Selection.SetElementIds(new List<ElementId> { _toposolidId });
    }

    private void StartProvider()
    {
        // The toposolid is removed before Restart, so the temporary element does not outlive this
        // flow.
        DeleteToposolid();
        IoCContainer.ApplicationFacade.Restart(RestartType.FinishEnginering);
    }

    private void DeleteToposolid()
    {
        using Transaction preCreateTransaction = new(_doc);
        _toposolidFailurePreProcessor.Set(preCreateTransaction);

        preCreateTransaction.Start(EditTools.GetName(EditType.transact_0));
        _doc.Delete(_toposolidId);
        preCreateTransaction.Commit();
    }

    public string GetName()
    {
        return EditTools.GetName(EditType.name_3);
    }
}
