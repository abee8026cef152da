/*
 * Dynamic model updater that reacts to any change on elements matched by the curb sketch line
 * filter. Execute does nothing while synchronisation is active. Otherwise it restores the updater
 * flow when deleted elements are found; if none are found, it clears railing storages that have no
 * openings and then continues the flow.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using PasteCurb.Common.Constants;
using PasteCurb.Common.Filters;
using PasteCurb.Common.MultilangManagerNS;
using PasteCurb.Common.Tools.MultilanTools;
using PasteCurb.Entities.CurbCreatorNS.OpeningCreatorNS;
using PasteCurb.Entities.Storages;
using PasteCurb.Entities.StoragesClearerNS;
using PasteCurb.Entities.SynchronisationManagerNS;
using PasteCurb.IoC;
using PasteCurb.Updaters;
using System.Windows.Controls;

internal sealed partial class CurbSketchLineUpdater : IRevitUpdater
{
    private Document doc;

    private readonly UpdaterId updId;

    /// <summary>
    /// Fixed GUID combined with the add-in id into the UpdaterId, so the updater is identified the
    /// same way on every registration.
    /// </summary>
    private readonly Guid guid = new Guid("4DFCF422-51DB-4E97-8A38-63F3BB0BAAC1");

    private readonly IOpeningCreator openingCreator = new OpeningCreator();

    private readonly IStoragesClearer _storagesClearer = new StoragesClearer();
    public CurbSketchLineUpdater(AddInId addInId)
    {
        updId = new UpdaterId(addInId, guid);
    }

    #region Implementation of IRevitUpdater

    public ElementFilter Filter => FiltersFactory.CurbSketchLine;

    public ChangeType ChangeType => Element.GetChangeTypeAny();

    public void Execute(UpdaterData data)
    {
        if (IoCContainer.MainResolve<ISynchronisationManager>().IsSynchronisationActive)
            return;

        doc = data.GetDocument();
        // The deleted-element branch returns without clearing any storages.
        if (IsThereAnyDeleted())
        {
            RestoreUpdaterFlow(data);
            return;
        }

        _storagesClearer.ClearAllRailingsWithoutOpeningsInDocument(data.GetDocument());
        ContinueUpdaterFlow(data);
    }

    public UpdaterId GetUpdaterId() => updId;

    public ChangePriority GetChangePriority() => ChangePriority.FloorsRoofsStructuralWalls;

    public string GetUpdaterName() => "PasteCurb Profiles";

    /// <summary>
    /// The localized description is resolved from the container on each call, not cached.
    /// </summary>
    public string GetAdditionalInformation() =>
        IoCContainer.MainResolve<IMultiLangService>().LoadByKey(MultiLangKey.PreventCurbName);

    #endregion
}
