/*
 * External event handler that refreshes curbs. It narrows curb type ids to the used ones, gathers
 * railings of those types plus opening ids, and passes both to RefreshCurbs; it does nothing when
 * both are empty.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using PasteCurb.Common.DTOClasses;
using PasteCurb.Entities.CurbCreatorNS.OpeningCreatorNS;
using PasteCurb.Entities.CurbCreatorNS.RailingCreatorNS;
using PasteCurb.Entities.StoragesClearerNS;
using System.Collections.Generic;
using System.Linq;

internal sealed partial class RailingRefreshHandler : IExternalEventHandler
{
    private IList<ElementId> _ids;
    private Document _doc;
    private Dictionary<ElementId, ProfileInfoPair> _profileInfos;
    /// <summary>
    /// The creator and clearer helpers are built once with the handler and reused across every
    /// Execute.
    /// </summary>
    private IOpeningCreator _openingCreator = new OpeningCreator();
    private IRailingCreator _railingCreator = new RailingCreator();
    private IStoragesClearer _storagesClearer = new StoragesClearer();

    public void Execute(UIApplication app)
    {
        // A fresh dictionary on each run keeps profile data from a previous event out of this
        // refresh.
        _profileInfos = new Dictionary<ElementId, ProfileInfoPair>();

        var curbTypeIds = CollectCurbTypeIds();
        var usedTypeIds = SelectUsedTypeIds(curbTypeIds);
        var railingIds = CollectRailingIds(usedTypeIds);
        var openingIds = CollectOpeningIds();
        var railings = GetRailings(railingIds);

        if (!railings.Any() && !openingIds.Any())
        {
            return;
        }

        RefreshCurbs(railings, openingIds);
    }

    public string GetName()
    {
        return "Railing refresh handler";
    }
}
