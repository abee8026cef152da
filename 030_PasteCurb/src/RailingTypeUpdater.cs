/*
 * Dynamic updater that watches railing types carrying the RailingTypeStorageV2 schema. On any
 * change it returns during synchronisation. Otherwise it clears railing storages without openings
 * in the changed document and raises CheckProfileInRailingTypeEvent with the update data.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.ExtensibleStorage;
using PasteCurb.Common.Filters;
using PasteCurb.Common.MultilangManagerNS;
using PasteCurb.Entities.Storages;
using PasteCurb.Events.CheckProfileInRailingTypeEventNS;
using PasteCurb.Entities.SynchronisationManagerNS;
using PasteCurb.Entities.StoragesClearerNS;
using PasteCurb.IoC;
using PasteCurb.Updaters;
using Autodesk.Revit.UI;

internal sealed class RailingTypeUpdater : IRevitUpdater
{
    private readonly UpdaterId updId;
    /// <summary>
    /// Fixed GUID paired with the add-in id. It is distinct from the profile and sketch-line
    /// updaters, so the three register separately.
    /// </summary>
    private readonly Guid guid = new Guid("9F39E79B-22B8-4BF3-A407-BE575018E50C");
    private IStoragesClearer _storagesClearer = new StoragesClearer();

    public RailingTypeUpdater(AddInId addInId)
    {
        updId = new UpdaterId(addInId, guid);
    }

    #region Implementation of IRevitUpdater

    public ElementFilter Filter
    {
        get
        {
            // Only RailingType elements holding data under RailingTypeStorageV2.Guid pass. Railing
            // types that carry only other schemas do not trigger this updater.
            var elementClassFilter = new ElementClassFilter(typeof(RailingType));
            var extensibleStorageFilter = new ExtensibleStorageFilter(RailingTypeStorageV2.Guid);
            LogicalAndFilter logicalAndFilter = new LogicalAndFilter(elementClassFilter, extensibleStorageFilter);

            return logicalAndFilter;
        }
    }

    public ChangeType ChangeType => Element.GetChangeTypeAny();

    public void Execute(UpdaterData data)
    {
        // The synchronisation check comes first, so nothing is cleared or raised while
        // synchronisation runs.
        if (IoCContainer.MainResolve<ISynchronisationManager>().IsSynchronisationActive)
            return;
        _storagesClearer.ClearAllRailingsWithoutOpeningsInDocument(data.GetDocument());
        CheckProfileInRailingTypeEvent.Raise(data);

    }

    public UpdaterId GetUpdaterId() => updId;

    public ChangePriority GetChangePriority() => ChangePriority.FloorsRoofsStructuralWalls;

    public string GetUpdaterName() => "Change railing type Updater";

    /// <summary>
    /// The description text comes from the ChangeCurbsName key and is resolved through the
    /// container at call time.
    /// </summary>
    public string GetAdditionalInformation() =>
        IoCContainer.MainResolve<IMultiLangService>().LoadByKey(MultiLangKey.ChangeCurbsName);

    #endregion
}
