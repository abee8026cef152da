/*
 * Revit updater that runs when elements passing the curb filter are deleted. Unless a
 * synchronisation is active, it collects the ids from GetBrokenOpeningsIds for the document that
 * raised the change and deletes them within the same update.
 */
using Autodesk.Revit.DB;
using PasteCurb.Common.Filters;
using PasteCurb.Common.MultilangManagerNS;
using PasteCurb.Common.RevitElementsOperationsNS.ElementsFilterNS;
using PasteCurb.Entities.SynchronisationManagerNS;
using PasteCurb.IoC;
using PasteCurb.Updaters;
using System;
using System.Linq;

internal sealed partial class CurbDeletionUpdater : IRevitUpdater
{
    private Document _doc;
    private readonly UpdaterId _updaterId;
    private readonly Guid _id = new Guid(GuidPathHolder.GuidFlashingCreatorUpdaterPath);

    public CurbDeletionUpdater(AddInId id)
    {
        _updaterId = new UpdaterId(id, _id);
    }

    public ElementFilter Filter => FiltersFactory.CurbFilter;

    public ChangeType ChangeType => Element.GetChangeTypeElementDeletion();

    public void Execute(UpdaterData data)
    {
        // While synchronisation is active, no openings are removed, even for curbs deleted during
        // it.
        if (IoCContainer.MainResolve<ISynchronisationManager>().IsSynchronisationActive)
        {
            return;
        }

        // The document is stored before collecting, so the collection step works against the
        // document that raised this change.
        _doc = data.GetDocument();

        var ids = GetBrokenOpeningsIds();
        // Document.Delete is called only when there is something to remove.
        if (ids.Any())
        {
            _doc.Delete(ids);
        }
    }

    public UpdaterId GetUpdaterId()
    {
        return _updaterId;
    }

    public ChangePriority GetChangePriority()
    {
        return ChangePriority.DoorsOpeningsWindows;
    }

    public string GetUpdaterName()
    {
        return GuidPathHolder.PasteCurbUpdaterName;
    }

    public string GetAdditionalInformation()
    {
        return IoCContainer.MainResolve<IMultiLangService>().GetString(MultiLangKey.DeleteOpeningsName);
    }
}
