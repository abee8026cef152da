/*
 * Rebuilds the stored data of a Toposolid from a TopographyBuilder, and a null toposolid is
 * ignored. MarkToposolid reads the solid's document, elevation and sketch curves, and asks the
 * factory for a PlaneTransformer built from them. It then clears the old data on those curves and
 * applies the transformer. Finally it stores excluded points, extra points and base and cut lines,
 * each transformed through that transformer.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Entities.StoragesNS.CreaseInTopoElemStorageNS;
using UltimateTopographyEditTool.Tools;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class ToposolidUpdater2 : IToposolidMarker
{
    private readonly IToposolidFactory _toposolidFactory;
    private readonly IToposolidDataStore _toposolidDataStore;
    private readonly IPointPathBuilder _pointPathBuilder;
    private readonly ITopographyPointSource _pointSource;
    private readonly ILineWriter _lineWriter;
    private readonly IAdditionalCreasesStorage _additionalCreasesStorage;
    /// <summary>
    /// Set per call from the toposolid and used by GetSlabVertices to regenerate the document.
    /// </summary>
    private Document _doc;

    public ToposolidUpdater2(
        IToposolidFactory toposolidFactory,
        IToposolidDataStore toposolidDataStore,
        IPointPathBuilder pointPathBuilder,
        ITopographyPointSource pointSource,
        ILineWriter lineWriter,
        IAdditionalCreasesStorage additionalCreasesStorage
        )
    {
        _toposolidFactory = toposolidFactory;
        _toposolidDataStore = toposolidDataStore;
        _pointPathBuilder = pointPathBuilder;
        _pointSource = pointSource;
        _lineWriter = lineWriter;
        _additionalCreasesStorage = additionalCreasesStorage;
    }

    public void MarkToposolid(Toposolid toposolid, TopographyBuilder builder)
    {
        if (toposolid == null)
        {
            return;
        }

        _doc = toposolid.Document;
        var excludedPoints = builder.GetExcludedPoints();
        var elevation = GetElevation(toposolid);
        var sketchCurves = GeomUtils.GetSketchCurveElements(_doc.GetElement(toposolid.SketchId) as Sketch);

        var transformer = _toposolidFactory.CreateToposolid(sketchCurves, elevation);
        // Old data on the sketch curves is cleared before any new points or lines are stored for
        // this solid.
        _toposolidDataStore.ClearToposolidData(sketchCurves.Cast<Element>().ToList());
        transformer.Apply();

        var transformedExcludedPoints = excludedPoints
            .Select(it => transformer.TransformPoint(it))
            .ToList();
        // Extra points are checked against the slab's current vertices with tolerance 0.002 and a
        // false flag, unlike the surface path, which uses true and 1e-05.
        var transformedExtraPoints = _pointPathBuilder.BuildPath(builder.GetExtraPoints(), GetSlabVertices(toposolid), false, 0.002)
            .Select(it => transformer.TransformPoint(it))
            .ToList();

        // Excluded points are stored both as given and transformed.
        _pointSource.SetPoints(toposolid, excludedPoints, transformedExcludedPoints, transformedExtraPoints);
        StoreLines(toposolid, builder, transformer);
    }

    private void StoreLines(Toposolid toposolid, TopographyBuilder builder, PlaneTransformer transformer)
    {
        // As with the surface, only transformed curves that come out as Line instances are
        // written.
        var baseLines = builder.GetBaseLines()
            .Select(it => transformer.TransformCurve(it))
            .OfType<Line>()
            .ToList();
        _lineWriter.WriteLines(toposolid, baseLines);

        var cutLines = builder.GetCutLines()
            .Select(it => transformer.TransformCurve(it))
            .OfType<Line>()
            .ToList();
        _additionalCreasesStorage.Save(toposolid, cutLines);
    }

    private IList<XYZ> GetSlabVertices(Toposolid toposolid)
    {
        using (var editor = toposolid.GetSlabShapeEditor())
        {
            // Slab shape editing is enabled on demand, and the document is regenerated before the
            // vertex positions are read.
            if (!editor.IsEnabled)
            {
                editor.Enable();
                _doc.Regenerate();
            }

            return editor.SlabShapeVertices
                .Cast<SlabShapeVertex>()
                .Select(it => it.Position)
                .ToList();
        }
    }

    private double GetElevation(Toposolid toposolid)
    {
        var level = toposolid.Document.GetElement(toposolid.LevelId) as Level;
        // A missing level counts as 0 and a missing height parameter as 0; for example, level
        // elevation 3.0 with an offset of 0.5 gives 3.5.
        var levelElevation = level == null ? 0d : level.ProjectElevation;
        var offset = toposolid.get_Parameter(BuiltInParameter.TOPOSOLID_HEIGHTABOVELEVEL_PARAM)?.AsDouble() ?? 0d;

        return levelElevation + offset;
    }
}
