/*
 * Accepts elements that carry extensible-storage data under the external points storage schema,
 * unless their id is in the forbidden list. A pending zoom-to-fit runs before each check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI.Selection;
using UltimateTopographyEditTool.Entities.CommonToolsNS.JournalListenerNS.CommonBoundingBoxCalculatorNS.ZoomToFitManagerNS;
using UltimateTopographyEditTool.Entities.StoragesNS.ExternalPointsStorageNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory.SelectionFilters;

internal class ExternalPointsSelectionFilter : ISelectionFilter
{
    private readonly HashSet<ElementId> _forbiddenIds;
    /// <summary>
    /// This field initializer runs before the constructor body. It resolves the storage's schema
    /// Guid once for each filter instance.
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
        if (_zoomToFitManager.NeedToBeLaunch())
        {
            _zoomToFitManager.ZoomToFit();
        }

        // Forbidden ids are rejected before the schema filter runs, even if they carry the storage
        // data.
        if (_forbiddenIds.Contains(elem.Id))
        {
            return false;
        }

        return _filter.PassesFilter(elem);
    }

    public bool AllowReference(Reference reference, XYZ position) => true;
}
