/*
 * Works out which topography host the current selection refers to. It first looks for exactly one
 * selected element that passes the factory's host test and is not monitored, and returns that
 * element's id. Failing that, it looks for exactly one copyable, unmonitored element and walks to
 * its host. That host is a toposolid's HostTopoId, a site subregion's host, or the host of the
 * building pad tied to the surface. Null means there was no single candidate or no host was found.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using System.Linq;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class SelectedHostResolver : IElementIdProvider2
{
    private readonly ISelectionFilterFactory validateElementsHelper;

    public SelectedHostResolver(ISelectionFilterFactory validateElementsHelper)
    {
        this.validateElementsHelper = validateElementsHelper;
    }

    public ElementId GetElementId(UIApplication uiApp)
    {
        // Selecting the host itself takes priority over selecting an element that sits on it.
        var id = this.GetSelectedHostId(uiApp);
        if (id != null)
        {
            return id;
        }

        var id2 = GetHostIdOfSelected(uiApp);
        if (id2 != null)
        {
            return id2;
        }

        return null;
    }

    private ElementId GetHostIdOfSelected(UIApplication uiApp)
    {
        var elems = uiApp.ActiveUIDocument.Selection.GetElementIds()
                .Select(uiApp.ActiveUIDocument.Document.GetElement)
                .Where(this.validateElementsHelper.IsCopyable)
                .Where(this.IsNotMonitored)
                .ToList();

        // Zero candidates and two or more candidates both give null, so an ambiguous selection
        // resolves to nothing.
        if (elems.Count != 1)
        {
            return null;
        }

        return this.GetHostId(elems[0]);
    }

    private ElementId GetHostId(Element elem)
    {
        {
            // Element types other than these two fall through to null.
            if (elem is TopographySurface topographySurface)
            {
                return this.GetHostId(topographySurface);
            }

            if (elem is Toposolid toposolid)
            {
                return this.GetHostId(toposolid);
            }
        }

        return null;
    }

    private ElementId GetHostId(Toposolid toposolid)
    {
        // InvalidElementId is mapped to null, so callers only need to test for null.
        if (!toposolid.HostTopoId.Equals(Autodesk.Revit.DB.ElementId.InvalidElementId))
        {
            return toposolid.HostTopoId;
        }

        return null;
    }

    private ElementId GetHostId(Autodesk.Revit.DB.Architecture.TopographySurface topographySurface)
    {
        // The subregion case is checked before the building pad link; a surface that matches
        // neither yields null.
        if (topographySurface.IsSiteSubRegion)
        {
            return this.GetSubRegionHostId(topographySurface);
        }

        if (topographySurface.IsAssociatedWithBuildingPad)
        {
            return this.GetBuildingPadHostId(topographySurface);
        }

        return null;
    }

    private ElementId GetBuildingPadHostId(Autodesk.Revit.DB.Architecture.TopographySurface topographySurface)
    {
        var padId = topographySurface.AssociatedBuildingPadId;
        // Null when the pad id does not resolve to a BuildingPad.
        return (topographySurface.Document.GetElement(padId) as BuildingPad)?.HostId;
    }

    private ElementId GetSubRegionHostId(Autodesk.Revit.DB.Architecture.TopographySurface topographySurface)
    {
        return topographySurface.AsSiteSubRegion().HostId;
    }

    private ElementId GetSelectedHostId(UIApplication uiApp)
    {
        var elems = uiApp.ActiveUIDocument.Selection.GetElementIds()
            .Select(uiApp.ActiveUIDocument.Document.GetElement)
            .Where(this.validateElementsHelper.IsTopoHost)
            .Where(this.IsUnmonitored)
            .ToList();

        if (elems.Count != 1)
        {
            return null;
        }

        return elems[0].Id;
    }

    private bool IsNotMonitored(Element e)
    {
        return !this.validateElementsHelper.IsMonitored(e);
    }

    /// <summary>
    /// Performs the same test as IsNotMonitored and is used by the host-selection pass.
    /// </summary>
    private bool IsUnmonitored(Element e)
    {
        return !this.validateElementsHelper.IsMonitored(e);
    }
}
