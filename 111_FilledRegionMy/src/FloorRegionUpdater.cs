/*
 * Runs as an external event handler that finds topography surfaces carrying the identity storage
 * schema whose current boundary points no longer match the points saved by BorderPointsStorage,
 * then rebuilds the filled regions tied to them. Execute stores the active document in _doc, which
 * every helper reads, so none of the helpers may run before it. Execute then narrows the surfaces
 * through NeedsUpdateFilter and gets permission from the remembered answer or a dialog. It passes
 * the surface ids to DeleteFilledNonMatchAndCreateNew. That step deletes and recreates the regions
 * inside one transaction group, so the whole update can be undone as a single step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using CreateFilledRegionFromSurface_2019.Command;
using FilledRegionMy.Common;

internal sealed partial class FloorRegionUpdater : IExternalEventHandler
{
    private Document _doc;

    public void Execute(UIApplication app)
    {
        var activeUiDocument = app.ActiveUIDocument;

        _doc = activeUiDocument.Document;

        var filledRegionNonMatch = GetFilledRegionNonMatch();

        filledRegionNonMatch = SelectNeedingUpdate(filledRegionNonMatch);

        if (!filledRegionNonMatch.Any()) return;

        // A remembered answer in Data.savedStatusModify is used without asking; only when it is
        // null does the dialog appear.
        var canMd = Data.savedStatusModify != null ? Data.savedStatusModify.GetValueOrDefault() : CanModifyRegions();

        if (!canMd) return;
        DeleteFilledNonMatchAndCreateNew(filledRegionNonMatch.Select(fr => fr.Id).ToList());

    }

    private List<Element> SelectNeedingUpdate(List<Element> filledRegionNonMatch)
    {
        var source = filledRegionNonMatch.Where(NeedsUpdateFilter);

        return source.ToList();
    }

    private void DeleteFilledNonMatchAndCreateNew(List<ElementId> fdIds)
    {
        var transactionGroup = new TransactionGroup(_doc);

        try
        {
            var actionGroup = transactionGroup;
            var value = "Modify Filled Regions from Surface";

            actionGroup.Start(Localizer.Translate(value));

            // The view ids are read before deletion, while each surface's hosted regions still
            // exist; viewIdGroups[i] lines up with regionIds[i] for the recreation loop.
            List<List<ElementId>> viewIdGroups = new List<List<ElementId>>();

            List<ElementId> regionIds = new List<ElementId>();

            fdIds.ForEach(fid =>
            {
                regionIds.Add(fid);
                viewIdGroups.Add(GetFilledRegionViewIds(fid));
            });


            using (var transaction = new Transaction(_doc))
            {
                transaction.Start("Delete Filled Regions");

                // Pruning the hosted elements and deleting the regions share one transaction, so
                // they are committed together.
                IdentityStorage.PruneAllHostedElements
                (
                    regionIds
                    .Select(d =>
                        _doc.GetElement(d))
                            .ToList()
                );

                DeleteFilledRegions(regionIds);

                transaction.Commit();
            }

            for (var i = 0; i < regionIds.Count; i++)
            {
                // Each surface's regions are recreated in the views its old regions belonged to.
                CreateFilledRegionFromSurface_2019Command.CreateFilledRegion(_doc, viewIdGroups[i], regionIds[i]);
            }

            // Assimilate merges the delete transaction and the creation transactions into one undo
            // entry.
            transactionGroup.Assimilate();
        }
        finally
        {
            // Dispose ends the group in every case, including when Assimilate was never reached.
            transactionGroup.Dispose();
        }
    }

    private List<ElementId> GetFilledRegionViewIds(ElementId fdId)
    {
        var element = _doc.GetElement(fdId);

        var hostedElements = IdentityStorage.GetHostedElements(element);

        // Each hosted element that passes both filters adds its owner view id, so duplicate view
        // ids are kept.
        return hostedElements
            .Where(SurfaceSubRegionFilter)
            .Where(SurfaceBoundaryFilter)
            .Select(GetOwnerViewId)
            .ToList();
    }

    private void DeleteFilledRegions(List<ElementId> regionIds)
    {
        ElementFilter filter = new LogicalAndFilter(
            new ExtensibleStorageFilter(new Guid(Data.IdentityStorageGuid)),
            new ElementClassFilter(typeof(FilledRegion)));

        // Candidate regions are FilledRegions carrying the identity storage, narrowed by
        // RegionClassFilter and then by BelongsToRegions against the surface ids.
        var filledRegions = new FilteredElementCollector(_doc).WherePasses(filter).Where(RegionClassFilter).ToList();

        filledRegions = filledRegions.Where(fr => BelongsToRegions(fr, regionIds)).ToList();

        // Delete is called only when at least one region matched.
        if (filledRegions.Any())
        {
            _doc.Delete(filledRegions.Select(DeleteIdSelector).ToList());
        }
    }

    private List<Element> GetFilledRegionNonMatch()
    {
        ElementFilter filter = new LogicalAndFilter(
            new ExtensibleStorageFilter(new Guid(Data.IdentityStorageGuid)),
            new ElementClassFilter(typeof(TopographySurface)));

        var surfaces = new FilteredElementCollector(_doc).WherePasses(filter).ToList();

        // The storage and class filters select the candidate surfaces, and IsBoundaryModified
        // keeps only those whose points changed.
        return surfaces.Where(IsBoundaryModified).ToList();
    }

    private List<XYZ> GetSurfacePoints(Element element)
    {
        // An element that is not a TopographySurface yields an empty point list. A subregion
        // contributes the points of its boundary curves, and any other surface goes through
        // GetCornerPoints.
        if (!(element is TopographySurface topographySurface))
        {
            return new List<XYZ>();
        }

        return topographySurface.IsSiteSubRegion
            ? GetSubRegionPoints(topographySurface)
            : GetCornerPoints(topographySurface);
    }

    private List<XYZ> GetSubRegionPoints(TopographySurface topo)
    {
        var boundary = topo.AsSiteSubRegion().GetBoundary().ToList();

        return boundary.SelectMany(BoundaryPointsSelector).ToList();
    }

    /// <summary>
    /// Keeps only boundary points that have at least one other point within 0.01. For A and B 0.005
    /// apart and C far away, the result is A and B. Exact duplicates keep each other, because their
    /// distance is 0. The input order is preserved.
    /// </summary>
    private List<XYZ> GetCornerPoints(TopographySurface topo)
    {
        var source = topo.GetBoundaryPoints().ToList();
        var nearPoints = new List<XYZ>();

        for (var i = 0; i < source.Count; i++)
        {
            for (var j = 0; j < source.Count; j++)
            {
                if (i == j) continue;
                if (source[i].DistanceTo(source[j]) <= 0.01)
                {
                    nearPoints.Add(source[i]);
                }
            }
        }

        source = source.Where(point => nearPoints.Contains(point)).ToList();

        return source;
    }

    private bool CanModifyRegions()
    {
        // The dialog defaults to No and cannot be cancelled. Ticking the verification box stores
        // the Yes or No answer, so later runs skip the dialog.
        var taskDialog = new TaskDialog(Localizer.Translate("Modify"))
        {
            MainContent = Localizer.Translate("Surface that Based Filled Regions Modified. Do you want to Update Filled Regions."),
            MainIcon = TaskDialogIcon.TaskDialogIconWarning,
            CommonButtons = TaskDialogCommonButtons.Yes | TaskDialogCommonButtons.No,
            DefaultButton = TaskDialogResult.No,
            AllowCancellation = false,
            VerificationText = Localizer.Translate("Remember To Update Selected"),
            TitleAutoPrefix = false
        };

        var taskDialogResult = taskDialog.Show();

        var flag = taskDialogResult == TaskDialogResult.Yes;

        if (taskDialog.WasVerificationChecked())
        {
            Data.savedStatusModify = flag ;
        }

        var flag2 = flag;

        return flag2;
    }

    public string GetName()
    {
        return "FilledRegionNonMatchModifier";
    }

    private ElementId GetOwnerViewId(Element element)
    {
        // The owner view is looked up in the document and its Id is returned.
        return _doc.GetElement(element.OwnerViewId).Id;
    }

    private bool IsBoundaryModified(Element element)
    {
        var storedPoints = BorderPointsStorage.GetBorderPoints(element);

        var currentPoints = GetSurfacePoints(element);

        // Returns true when XYZListComparer.Compare reports that the stored and current points
        // differ.
        return !XYZListComparer.Compare(storedPoints, currentPoints);
    }
}
