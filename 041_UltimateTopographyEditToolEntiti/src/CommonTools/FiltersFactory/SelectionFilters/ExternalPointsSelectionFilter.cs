/*
 * Allows picking elements that carry extensible storage under the external points storage Guid,
 * except those in a forbidden id list. Any pending zoom-to-fit runs on each hover, and reference
 * picks are rejected.
 */
using System.Linq;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI.Selection;
using UltimateTopographyEditTool.Entities.CommonTools.JournalListener.CommonBoundingBoxCalculator.ZoomToFitManager;
using UltimateTopographyEditTool.Entities.Storages.ExternalPointsStorage;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.CommonTools.FiltersFactory.SelectionFilters;

internal class ExternalPointsSelectionFilter : ISelectionFilter
{
    private readonly HashSet<ElementId> _forbiddenIds;
    /// <summary>
    /// The Guid is read from the main container when the field initializes, before the constructor
    /// body runs.
    /// </summary>
    private readonly ElementFilter _filter = new ExtensibleStorageFilter(IoCContainer.ResolveMain<IExternalPointsStorage>().Guid);
    private readonly IZoomToFitManager _zoomToFitManager;

    public ExternalPointsSelectionFilter(IList<ElementId> forbiddenIds)
    {
        _forbiddenIds = forbiddenIds.ToHashSet();
        _zoomToFitManager = IoCContainer.ResolveMain<IZoomToFitManager>();
    }

    public bool AllowElement(Element elem)
    {
        if(_zoomToFitManager.NeedToBeLaunch())
        {
            _zoomToFitManager.ZoomToFit();
        }

        // Forbidden ids are turned away before the storage filter runs.
        if(_forbiddenIds.Contains(elem.Id))
        {
            return false;
        }

        return _filter.PassesFilter(elem);
    }

    public bool AllowReference(Reference reference, XYZ position) => false;
}
