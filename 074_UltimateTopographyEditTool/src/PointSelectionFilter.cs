/*
 * Two selection filters for picking topography point elements. ElementSelectionFilter passes
 * elements that clear the factory's extensible-storage check and accepts every reference.
 * PointSelectionFilter drives the move of a key point: each candidate it accepts updates the point
 * cache, regenerates the document, updates the selection mode with the cursor position and
 * repaints.
 */
#region

using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

#endregion

internal sealed class ElementSelectionFilter : ISelectionFilter
{
    private readonly ISelectionFilterFactory _parfor;

    public ElementSelectionFilter(ISelectionFilterFactory parfor)
    {
        _parfor = parfor;
    }

    public bool AllowElement(Element element)
    {
        return _parfor.ExtensibleStoragePassingFilter(element);
    }

    public bool AllowReference(Reference refer, XYZ point) => true;
}

internal sealed class PointSelectionFilter : ISelectionFilter
{
    private readonly IList<ITopoPoint> _inheritedTopoInfos;
    private readonly HashSet<ITopoPoint> _horstExceptKey;
    private readonly ITopoPoint _keyInherited;
    private readonly ISelectionFilterFactory _selectionFilter;

    public PointSelectionFilter(ISelectionFilterFactory selectionFilter,
        IList<ITopoPoint> inheritedTopoInfos, ITopoPoint keyInherited)
    {
        _selectionFilter = selectionFilter;
        _keyInherited = keyInherited;
        _inheritedTopoInfos = inheritedTopoInfos;
        // Holds every inherited point, the key included; SelectionFilters rejects the key itself
        // with a separate comparison.
        _horstExceptKey = new HashSet<ITopoPoint>(inheritedTopoInfos);
    }

    /// <summary>
    /// Revit calls this for elements under the cursor, so each call changes state: the key's focus
    /// state toggles, and a pending cache replacement is replayed once and its flag cleared before
    /// any filtering.
    /// </summary>
    public bool AllowElement(Element element)
    {
        _keyInherited.ChangeFocusedState();
        if (ServiceLocator.ModeState().IfNeedReplaceCache())
        {
            ServiceLocator.PointCacheStorage().ReplaceFromCache();
            ServiceLocator.ModeState().IfNeedReplaceCache(false);
        }

        if (!_selectionFilter.SelectionFilter(element, _horstExceptKey, _keyInherited)) return false;
        ITopoPoint candidateHorst = TryGetHorst(element);
        if (candidateHorst == null) return false;
        ServiceLocator.PointCacheStorage().ReplaceFromCache(_keyInherited, candidateHorst, _inheritedTopoInfos);
        element.Document.Regenerate();

        ServiceLocator.ModeState().SelectionMode(System.Windows.Forms.Cursor.Position);
        ServiceLocator.Painter().Repaint();
        return true;
    }

    /// <summary>
    /// Looks up the coordinate of the element's first Point geometry in the point registry; an
    /// element without Point geometry passes null to the lookup.
    /// </summary>
    private ITopoPoint TryGetHorst(Element element)
    {
        var point = (element.get_Geometry(new Options()).FirstOrDefault(i => i is Point) as Point)?.Coord;
        return ServiceLocator.PointRegistry().TryGetTopoData(point);
    }

    public bool AllowReference(Reference refer, XYZ point) => true;
}
