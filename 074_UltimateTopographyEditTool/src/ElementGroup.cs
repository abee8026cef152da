/*
 * Wraps a list of geometry matchers for one document and answers questions across the whole list:
 * whether any matcher holds a given geometry object or point, whether every matcher has exactly
 * one entry in Rebars, and which topo points the matchers feed. It can also delete the ids
 * gathered from all matchers in one Document.Delete call, or ask each matcher to release its
 * collection.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class ElementGroup
{
    private readonly Document _document;
    private readonly IList<IGeometryMatcher> _collection;

    public ElementGroup(Document document, IList<IGeometryMatcher> collection)
    {
        _document = document;
        _collection = collection;
    }

    public IList<IGeometryMatcher> GetGroups()
    {
        return _collection;
    }

    public bool ContainsGeometry(GeometryObject geometryObject)
    {
        return _collection.Any(i => i.Geometry == geometryObject);
    }

    public bool ContainsPoint(XYZ point)
    {
        // IsAlmostEqualTo uses Revit's default tolerance, so nearly coincident points count as
        // contained.
        return _collection.Any(i => i.Point.IsAlmostEqualTo(point));
    }

    public bool AllElementsMatch()
    {
        return _collection.All(i => i.Rebars.Count == 1);
    }

    public void DeleteElements()
    {
        var ids = _collection.SelectMany(i => i.CoherentCollectionIds).ToList();
        // When NotEmpty reports false for the gathered ids, Document.Delete is not called.
        if (!ids.NotEmpty())
            return;
        _document.Delete(ids);
    }

    public void ReleaseElements()
    {
        // A matcher whose first release returns false is asked to release once more.
        foreach (var context in _collection)
            if (!context.ReleaseCoherentCollection())
                context.ReleaseCoherentCollection();
    }

    public bool HasFilteredElements()
    {
        return _collection.Where(i => i.IsBound()).Any(i => i.IsSelectable());
    }

    public IList<ITopoPoint> GetTransactions()
    {
        return _collection.SelectMany(i => i.Feeds).ToList();
    }
}
