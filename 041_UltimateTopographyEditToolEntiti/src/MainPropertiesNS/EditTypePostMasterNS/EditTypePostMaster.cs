/*
 * Opens Revit's built-in Type Properties dialog for a temporary toposolid, using one external
 * event handler as a two-state machine. Launch sets state 0 and raises the launch event. Execute
 * then creates a toposolid of the last selected type and selects it. SelectionChanged reacts by
 * posting the Type Properties command and then waiting for DialogBoxShowing, which raises the
 * return event. Execute in state 4 deletes the toposolid and restarts the application facade. Init
 * must run before Launch, because it captures the document and creates both events.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;

namespace UltimateTopographyEditTool.Entities.MainPropertiesNS.EditTypePostMasterNS
{
    internal class EditTypePostMaster : IEditTypePostMaster, IExternalEventHandler
    {
        private readonly IMainPropertiesProvider _mainPropertiesProvider;
        private readonly CommonToolsNS.ReferenceToposolidCreatorNS.IReferenceToposolidCreator _referenceToposolidCreator;
        private readonly CommonToolsNS.FailureProcessorsNS.ToposolidFailurePreProcessorNS.IToposolidFailurePreProcessor _toposolidFailurePreProcessor;
        private UIDocument _uiDoc;
        private UIApplication _uiApp;
        private ExternalEvent _returnEvent;
        private Document _doc;
        private ExternalEvent _launchEvent;
        private int _case;
        private ElementId _toposolidId;

        public EditTypePostMaster(
            IMainPropertiesProvider mainPropertiesProvider,
            CommonToolsNS.ReferenceToposolidCreatorNS.IReferenceToposolidCreator referenceToposolidCreator,
            CommonToolsNS.FailureProcessorsNS.ToposolidFailurePreProcessorNS.IToposolidFailurePreProcessor toposolidFailurePreProcessor)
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
            // Both events share this handler, so Execute tells the calls apart only by _case and
            // not by which event was raised.
            _returnEvent = ExternalEvent.Create(this);
            _launchEvent = ExternalEvent.Create(this);
        }

        public void Launch()
        {
            _case = 0;
            _launchEvent.Raise();
        }

        private ElementId CreateTopoSolid()
        {
            ElementId result;
            using (Transaction t = new Transaction(_doc))
            {
                _toposolidFailurePreProcessor.Set(t);
                t.Start(FirstTransactionNS.GetName());
                Toposolid topoSolid = _referenceToposolidCreator.CreateSimpleToposolid(_mainPropertiesProvider.GetLastSelectedTypeId());
                t.Commit();
                // The Id is read after Commit and kept, so that StartProvider can delete the same
                // element later.
                result = topoSolid.Id;
            }

            return result;
        }

        private void SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Changes that leave nothing selected are ignored, and the handler stays subscribed
            // until a real selection arrives.
            if (!e.GetSelectedElements().Any())
            {
                return;
            }

            // The handler unsubscribes before posting the command, so later selection changes
            // cannot post the dialog a second time.
            _uiApp.SelectionChanged -= SelectionChanged;

            LaunchPostCommand();
            ConnectToShowDialogEvent();
        }

        private void ConnectToShowDialogEvent()
        {
            _uiApp.DialogBoxShowing += RaiseReturnEvent;
        }

        private void RaiseReturnEvent(object sender, DialogBoxShowingEventArgs e)
        {
            // This is a one-shot handler: only the first dialog shown after the post leads back
            // into Execute.
            _uiApp.DialogBoxShowing -= RaiseReturnEvent;
            // If the return event is already queued, raising it again would run the state 4 step
            // twice.
            if (_returnEvent.IsPending)
            {
                return;
            }

            var re = _returnEvent;
            if (re == null)
            {
                return;
            }

            re.Raise();
        }

        private void LaunchPostCommand()
        {
            RevitCommandId id = RevitCommandId.LookupPostableCommandId(PostableCommand.TypeProperties);
            // PostCommand runs only after the current API context returns, so the dialog's
            // appearance is caught through DialogBoxShowing.
            _uiApp.PostCommand(id);
        }

        public void Execute(UIApplication uiApp)
        {
            switch (_case)
            {
                case 0:
                    // The state is switched before the work runs, so the next Execute, triggered
                    // by the return event, takes the cleanup branch.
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

            _uiApp.SelectionChanged += SelectionChanged;
            // Setting the selection fires SelectionChanged, which continues the flow outside this
            // Execute call.
            _uiDoc.Selection.SetElementIds(new List<ElementId>() { _toposolidId });
        }

        private void StartProvider()
        {
            // The temporary toposolid is removed before the restart, so it does not remain in the
            // document.
            DeleteToposolid();
            IoC.IoCContainer.ApplicationFacade.Restart(Common.EnumsNS.RestartType.PostMaster);
        }

        private void DeleteToposolid()
        {
            using (Transaction t = new Transaction(_doc))
            {
                _toposolidFailurePreProcessor.Set(t);
                t.Start(FinalTopoDeletionTransactionNS.GetName());
                _doc.Delete(_toposolidId);
                t.Commit();
            }
        }

        public string GetName()
        {
            return nameof(EditTypePostMaster);
        }
    }
}
