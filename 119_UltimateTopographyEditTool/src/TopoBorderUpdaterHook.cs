/*
 * Registers a Revit dynamic updater that fires on any change to generic-model elements and, while
 * the tool's UI state allows it, passes the first qualifying modified family instance on. The hook
 * owns the updater instance, so RegisterUpdaters must run before UnregisterUpdater or
 * CurrentElementId, since both dereference it. Constructing the nested updater also subscribes it
 * to both synchronize-with-central events.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Linq;
using UltimateTopographyEditTool.Entities;
using UltimateTopographyEditTool.Entities.CommonToolsNS;
using UltimateTopographyEditTool.EntryUI;
using UltimateTopographyEditTool.StartUpdaters;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class TopoBorderUpdaterHook : IUpdaterStarter
{
    private readonly ISelectionFilterFactory filterFactory;
    private BorderUpdater updater;

    public TopoBorderUpdaterHook(ISelectionFilterFactory filterFactory)
    {
        this.filterFactory = filterFactory;
    }

    public void RegisterUpdaters(UIControlledApplication uiControlled)
    {
        updater = new BorderUpdater(uiControlled, filterFactory);
        // The second argument registers the updater as optional.
        UpdaterRegistry.RegisterUpdater(updater, true);
        // GetChangeTypeAny makes every kind of change to a generic-model element trigger Execute.
        UpdaterRegistry.AddTrigger(updater.GetUpdaterId(), new ElementCategoryFilter(BuiltInCategory.OST_GenericModel), Element.GetChangeTypeAny());
    }

    public void UnregisterUpdater()
    {
        UpdaterRegistry.UnregisterUpdater(updater.GetUpdaterId());
    }

    public ElementId CurrentElementId()
    {
        // A null from NewScheduleId becomes InvalidElementId, so callers always receive an
        // ElementId.
        return updater.NewScheduleId() ?? ElementId.InvalidElementId;

    }
    private sealed partial class BorderUpdater : IUpdater
    {
        UpdaterId uId;
        Guid uguid = new Guid("GUIDIDSCHEDULER");
        Document doc;
        private readonly ISelectionFilterFactory filterFactory;
        ElementId pickedId;
        bool isCreating;

        public BorderUpdater(UIControlledApplication uiControlled, ISelectionFilterFactory h)
        {
            this.filterFactory = h;
            uId = new UpdaterId(uiControlled.ActiveAddInId, uguid);
            isCreating = false;
            uiControlled.ControlledApplication.DocumentSynchronizingWithCentral += ControlledApplication_DocumentSynchronizingWithCentral;
            uiControlled.ControlledApplication.DocumentSynchronizedWithCentral += ControlledApplication_DocumentSynchronizedWithCentral;
        }



        public void Execute(UpdaterData data)
        {
            // While isCreating is true, every change is ignored, and this check runs before any UI
            // state lookup.
            if (isCreating) return;            
            // Execute only acts while the active UI document reports PickState.Startup; in any
            // other state the change passes through untouched.
            if (!ServiceContainer.GetActiveUIDocument().__n2a479b471759d092a54c01ab().Equals(PickState.Startup))
                return;
            // The handler is called first with InvalidElementId and, once a candidate is found,
            // again with that instance's id. When no candidate exists, only the first call
            // happens.
            ControlledApplication_DocumentSynchronizingWithCentral(ElementId.InvalidElementId);
            doc = data.GetDocument();
            // Only modified elements that are family instances are considered. The first one CanBe
            // accepts is taken.
            var anyNewTopo = data.GetModifiedElementIds().Select(doc.GetElement).Where(m => m.IsNotNull() && m.IsValidObject).OfType<FamilyInstance>().FirstOrDefault(CanBe);
            if (anyNewTopo.IsNull())
                return;
            ServiceContainer.GetActiveUIDocument().__n2a479b471759d092a54c01ab(ToolStatus.ChangeModel);
            ServiceContainer.mkr().__n43466a526ba1926fc98ec5e1();
            ControlledApplication_DocumentSynchronizingWithCentral(anyNewTopo.Id);

        }

       



        public UpdaterId GetUpdaterId()
        {
            return uId;

        }

        public ChangePriority GetChangePriority()
        {
            return ChangePriority.Massing;
        }

        public string GetUpdaterName()
        {
            return "ScheduleUpdater";
        }

        public string GetAdditionalInformation()
        {
            return "ScheduleUpdater - additionalDetails";
        }
        
    


    }

    


}
