/*
 * A Revit dynamic updater that reacts when isogypsum elevation text notes or the tagged curves are
 * added or deleted, and tidies their tags. Execute is skipped while the document synchronizes with
 * central and also skips, once, any change that arrives outside user mode. Otherwise it works
 * through the isogypsums dependent on the active view, creating at most one temporary 3D view for
 * the whole pass and deleting it at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using ML2.Entities;
using ML2.Entities.Updaters;

internal sealed partial class ElevationUpdater : IElementUpdater, IUpdater
{
    #region Fields
    private readonly UpdaterId _updaterId;
    private readonly IModelQueryFactory _queryFactory;
    private Document _document;

    /// <summary>
    /// When this holds a value, it replaces the CreateTemporaryViewAd call in Execute; while it is
    /// null, that call decides whether tag checking can use a temporary view.
    /// </summary>
    private bool? _isTextNoteCreated;
    /// <summary>
    /// Set and cleared only by the synchronization handlers below; while it is true Execute does
    /// nothing.
    /// </summary>
    bool _synchronizationInProgress = false;
    #endregion

    #region Constructors
    public ElevationUpdater(AddInId revitApplicationId, IModelQueryFactory queryFactory)
    {
        _updaterId = new UpdaterId(revitApplicationId, new Guid(AppResources.IsogypsumElevationTextNote_GUID));
        _queryFactory = queryFactory;
        _synchronizationInProgress = false;
    }
    #endregion

    #region IUpdater members
    public void Execute(UpdaterData updaterData)
    {
        if (_synchronizationInProgress) return;

        // A change that arrives in a non-user mode is not processed, and the mode is put back to
        // User, so only the first such trigger is swallowed.
        if (ML2.Common.Data.Mode != ML2.Common.Mode.User)
        {
            ML2.Common.Data.Mode = ML2.Common.Mode.User;
            return;
        }

        _document = updaterData.GetDocument();
        var currentView = _document.ActiveView;
        var logicalViewDependentIsogypsums = FindLogicalViewDependentIsogypsums(currentView);

        // With no view-dependent isogypsums, every isogypsum in the document gets its tags removed
        // with the int.MinValue argument.
        if (!logicalViewDependentIsogypsums.Any())
        {
            var allIsogypsumIds = FindAllIsogypsums();
            foreach (var id in allIsogypsumIds)
            {
                var polylineIds = FindPolylineIds(id);
                RemoveTag(id, polylineIds, int.MinValue);
            }
        }
        else
        {
            bool isViewCreated = _isTextNoteCreated ?? CreateTemporaryViewAd();
            View3D tempView3d = null;
            foreach (var isogypsumId in logicalViewDependentIsogypsums)
            {
                var polylineIds = FindPolylineIds(isogypsumId);

                // If no temporary view could be made, the tags are removed without the
                // intersection check.
                if (!isViewCreated)
                {
                    RemoveTag(isogypsumId, polylineIds, int.MinValue);
                    continue;
                }

                // The 3D view is created lazily on the first isogypsum that needs it and is reused
                // for the rest of the loop.
                tempView3d = tempView3d ?? CreateTemporaryView(_document);
                var pointsToCheck = FindIsogypsumIntersectionPoints(isogypsumId, polylineIds);
                var intersectedElementIds = FindIntersectedElementIds(pointsToCheck, tempView3d);
                var viewSpecificLines = FilterViewSpecificPolyLineIds(isogypsumId, intersectedElementIds, tempView3d);
                var textsToDelete = FindTextsToDelete(isogypsumId, viewSpecificLines);

                // Deleting only when the collection is non-empty avoids a Delete call with nothing
                // to remove.
                if (textsToDelete.Any())
                {
                    _document.Delete(textsToDelete);
                }

                RemoveTag(isogypsumId, viewSpecificLines, int.MinValue);
                RemoveTag(isogypsumId, intersectedElementIds);
            }
            bool isTempViewCreated = tempView3d != null;

            // The temporary view is removed so it does not stay in the model after the updater
            // finishes.
            if (isTempViewCreated)
            {
                _document.Delete(tempView3d.Id);
            }

            ML2.Common.Data.Mode = ML2.Common.Mode.User;
        }
    }

    public UpdaterId GetUpdaterId()
    {
        return _updaterId;
    }

    public ChangePriority GetChangePriority()
    {
        // Annotations priority places this updater with other annotation updaters in Revit's
        // ordering of updaters.
        return ChangePriority.Annotations;
    }

    public string GetUpdaterName()
    {
        return "IGUpdater";
    }

    public string GetAdditionalInformation()
    {
        return StringDecoder.Decode("IGUpdaterAdditional");
    }

    public ElementFilter GetFilter()
    {
        // The three filters are combined with OR; the last matches curve elements that carry
        // extensible storage under the schema GUID also used for the updater id.
        var filterList = new List<ElementFilter>
        {
           _queryFactory.CreateIsogypsumElevationTextNotesFilter(),
           _queryFactory.CreateIsogypsumWithTextNoteIdentityFilter(),
           new LogicalAndFilter(new ElementClassFilter(typeof(CurveElement)),
                new Autodesk.Revit.DB.ExtensibleStorage.ExtensibleStorageFilter(new Guid(AppResources.IsogypsumElevationTextNote_GUID)))
        };

        return new LogicalOrFilter(filterList);
    }

    public ChangeType GetChangeType()
    {           
        // Only additions and deletions trigger the updater; element modifications do not.
        return ChangeType.ConcatenateChangeTypes(Element.GetChangeTypeElementAddition(), 
            Element.GetChangeTypeElementDeletion());
    }
    #endregion

    /// <summary>
    /// Raised as synchronizing with central starts; Execute ignores every trigger until
    /// SynchronisationFinished clears the flag.
    /// </summary>
    public void SynchronisationStarted(object sender, DocumentSynchronizingWithCentralEventArgs synchronizingEvent)
    {
        _synchronizationInProgress = true;
    }

    public void SynchronisationFinished(object sender, DocumentSynchronizedWithCentralEventArgs synchronizedEvent)
    {
        _synchronizationInProgress = false;
    }
}
