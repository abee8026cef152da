/*
 * Dynamic updater that watches family symbols carrying the railing profile extensible-storage
 * schema. On any change it returns at once during synchronisation. Otherwise it clears railing
 * storages without openings in the changed document and raises CheckProfileEvent with the update
 * data.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.ExtensibleStorage;
using PasteCurb.Common.Constants;
using PasteCurb.Common.Filters;
using PasteCurb.Common.MultilangManagerNS;
using PasteCurb.Entities.Storages;
using PasteCurb.Entities.StoragesClearerNS;
using PasteCurb.Entities.SynchronisationManagerNS;
using PasteCurb.Events.CheckProfileEventNS;
using PasteCurb.IoC;
using PasteCurb.Updaters;

internal sealed class RailingProfileUpdater : IRevitUpdater
{
    private readonly UpdaterId updId;

    /// <summary>
    /// Fixed GUID for the UpdaterId. It differs from the GUIDs of the sketch-line and railing-type
    /// updaters, so each one registers separately.
    /// </summary>
    private readonly Guid guid = new Guid("C5FB716E-0C3F-489D-BE53-18EF386A1D4D");

    private IStoragesClearer _storagesClearer = new StoragesClearer();

    public RailingProfileUpdater(AddInId addInId)
    {
        updId = new UpdaterId(addInId, guid);
    }

    #region Implementation of IRevitUpdater

    public ElementFilter Filter
    {
        get
        {
            // Both conditions must hold: the element is a FamilySymbol and it has data under
            // RailingProfileStorage.Guid. A new filter is built on each read of the property.
            var elementClassFilter = new ElementClassFilter(typeof(FamilySymbol));
            var extensibleStorageFilter = new ExtensibleStorageFilter(RailingProfileStorage.Guid);
            LogicalAndFilter logicalAndFilter = new LogicalAndFilter(elementClassFilter, extensibleStorageFilter);

            return logicalAndFilter;
        }
    }

    public ChangeType ChangeType => Element.GetChangeTypeAny();

    public void Execute(UpdaterData data)
    {
        if (IoCContainer.MainResolve<ISynchronisationManager>().IsSynchronisationActive)
            return;

        // Clearing happens first, inside the updater call, before the event is raised with the
        // same data.
        _storagesClearer.ClearAllRailingsWithoutOpeningsInDocument(data.GetDocument());
        CheckProfileEvent.Raise(data);
    }

    public UpdaterId GetUpdaterId() => updId;

    public ChangePriority GetChangePriority() => ChangePriority.FloorsRoofsStructuralWalls;

    public string GetUpdaterName() => "Change profiles Updater";

    public string GetAdditionalInformation() =>
        IoCContainer.MainResolve<IMultiLangService>().LoadByKey(MultiLangKey.HandleChangesName);

    #endregion
}
