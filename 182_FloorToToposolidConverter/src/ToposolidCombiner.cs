/*
 * Combines several toposolids into one new toposolid made by the injected factory. An empty list
 * gives null, and a single toposolid is returned unchanged. Otherwise the first toposolid's
 * document is used, and each shape editor not yet enabled is enabled. The vertex positions of all
 * toposolids are then gathered into a FloorData that is passed to the factory.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using FloorToToposolidConverter.Entities.ToposolidCombinerNS;
using FloorToToposolidConverter.Tools;
internal sealed class ToposolidCombiner : IToposolidCombiner
{
    private readonly IToposolidFactory _updater;
    private Document _doc;
    public ToposolidCombiner(IToposolidFactory updater)
    {
        _updater = updater;
    }
    public Toposolid Combine(IList<Toposolid> toposolids)
    {
        if (!toposolids.Any())
            return null;
        if (toposolids.Count == 1)
            return toposolids[0];
        var host = toposolids[0];
        SetDoc(host.Document);
        var typeId = host.GetTypeId();
        var points = GetPoints(toposolids);
        OrderedCurveLoops(toposolids);
        var parameters = new FloorData(_doc, points, ElementId.InvalidElementId);
        return _updater.Create(_doc, parameters);
    }
    private IList<CurveLoop> OrderedCurveLoops(IList<Toposolid> toposolids)
    {
        return toposolids.SelectMany(GetCurve).ToList();
    }
    private IEnumerable<CurveLoop> GetCurve(Toposolid toposolid)
    {
        // A toposolid whose sketch id does not resolve to a Sketch adds no loops.
        if (_doc.GetElement(toposolid.SketchId) is not Sketch sketch)
            return new List<CurveLoop>();
        // The curves of all profile arrays are flattened and put in order by OrderCurves2, and
        // each ordered group becomes one CurveLoop.
        return sketch.Profile
            .Cast<CurveArray>()
            .SelectMany(x => x.Cast<Curve>())
            .ToList()
            .OrderCurves2()
            .Select(CurveLoop.Create)
            .ToList();
    }
    private void SetDoc(Document doc)
    {
        _doc = doc;
    }
    private IList<XYZ> GetPoints(IList<Toposolid> toposolids)
    {
        SetElevationsAndMakeEditable(toposolids);
        return toposolids.SelectMany(x =>
                x.GetSlabShapeEditor().SlabShapeVertices.Cast<SlabShapeVertex>().Select(z => z.Position).ToList())
            .ToList();
    }
    private void SetElevationsAndMakeEditable(IList<Toposolid> toposolids)
    {
        var slabs = toposolids.Select(x => x.GetSlabShapeEditor()).Where(x => x.IsEnabled == false).ToList();
        if (!slabs.Any())
            return;
        foreach (var slab in slabs)
        {
            slab.Enable();
        }
        // A single regeneration after all editors are enabled, so the vertices read in GetPoints
        // reflect the enabled state.
        _doc.Regenerate();
    }
}
