/*
 * Registers a Revit dynamic updater that fires on any change to Generic Model elements. While the
 * tool's state is marker placement, the updater finds the first modified family instance that
 * IsSlabValid accepts, switches the state to selection, refreshes the view and passes that
 * instance's id to ApplicationOnDocumentSynchronizedWithCentral. InitializeApp must run before
 * Unregister or GetSlabHighlightId, because both of them read the updater it creates. The updater
 * also subscribes to the application's synchronize-with-central events.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class TopographyUpdateRegistrar : IAppInitializer2
{
    private readonly ISelectionFilterFactory _selectionFilterFactory;
    private TopographyUpdater _updater;

    public TopographyUpdateRegistrar(ISelectionFilterFactory selectionFilterFactory)
    {
        _selectionFilterFactory = selectionFilterFactory;
    }

    public void InitializeApp(UIControlledApplication application)
    {
        _updater = new TopographyUpdater(application, _selectionFilterFactory);

        // The true argument registers the updater as optional, so documents edited without this
        // add-in are not flagged for the missing updater.
        UpdaterRegistry.RegisterUpdater(_updater, true);
        // Generic Models include the DirectShape markers that PointMarkerTool creates, so moving a
        // marker also triggers Execute.
        UpdaterRegistry.AddTrigger(_updater.GetUpdaterId(), new ElementCategoryFilter(BuiltInCategory.OST_GenericModel),
                                   Element.GetChangeTypeAny());
    }

    public void Unregister()
    {
        UpdaterRegistry.UnregisterUpdater(_updater.GetUpdaterId());
    }

    public ElementId GetSlabHighlightId()
    {
        // A null id from the updater is mapped to InvalidElementId, so callers get a non-null id.
        return _updater.GetSlabHighlightId() ?? ElementId.InvalidElementId;
    }

    private sealed partial class TopographyUpdater : IUpdater
    {
        /// <summary>
        /// This fixed GUID is combined with the add-in id to form the UpdaterId and must stay
        /// unchanged for Revit to match the registration.
        /// </summary>
        private readonly Guid guid = new Guid("c01c06b7-ee66-4f17-9ff7-70b1f193d0c3");

        private Autodesk.Revit.DB.UpdaterId _updaterId;
        private Document _doc;
        private ISelectionFilterFactory _selectionFilterFactory;
        private ElementId _slabHighlightId;
        private bool _isTransactionRunning;


        public TopographyUpdater(UIControlledApplication application, ISelectionFilterFactory selectionFilterFactory)
        {
            _selectionFilterFactory = selectionFilterFactory;

            _updaterId = new UpdaterId(application.ActiveAddInId, guid);
            _isTransactionRunning = false;

            application.ControlledApplication.DocumentSynchronizingWithCentral += ApplicationOnDocumentSynchronizingWithCentral;
            application.ControlledApplication.DocumentSynchronizedWithCentral += ApplicationOnDocumentSynchronizedWithCentral;
        }

        public void Execute(UpdaterData data)
        {
            // Changes are ignored while _isTransactionRunning is set, and also whenever the tool
            // is not in its marker placement state.
            if (_isTransactionRunning)
            {
                return;
            }

            if (!ServiceLocator.GetStateManager().GetState().Equals(CacheStore.MarkerPlacement))
            {
                return;
            }

            // The invalid id is passed before the scan, so when no instance qualifies, the last id
            // handed to the handler is the invalid one.
            ApplicationOnDocumentSynchronizedWithCentral(ElementId.InvalidElementId);

            _doc = data.GetDocument();

            // Only the first modified family instance that IsSlabValid accepts is used, and any
            // others in the same change are ignored.
            var instance = data.GetModifiedElementIds().Select(_doc.GetElement).Where(x => x is FamilyInstance)
                .Cast<FamilyInstance>().FirstOrDefault(IsSlabValid);

            if (instance == null)
            {
                return;
            }

            // The state switch and the view refresh happen before the instance id is passed on.
            ServiceLocator.GetStateManager().SetState(ElevationMode.Selection);
            ServiceLocator.GetViewRefresher().Refresh();

            ApplicationOnDocumentSynchronizedWithCentral(instance.Id);
        }

        public Autodesk.Revit.DB.UpdaterId GetUpdaterId()
        {
            return _updaterId;
        }

        public ChangePriority GetChangePriority()
        {
            return ChangePriority.FreeStandingComponents;
        }

        public string GetUpdaterName()
        {
            return "Slope Path Name Generator Handler";
        }

        public string GetAdditionalInformation()
        {
            return "Highlights level outline when dynamo changes elevation";
        }
    }
}
