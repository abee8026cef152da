/*
 * Extrudes a set of target boundary curves into a solid one unit tall at Z = 0, subtracts
 * extrusions of the sketch profiles of the openings found on a source element, and returns the
 * edges of the first planar face that remains. Openings come from the injected element copier, and
 * their profiles from each opening's Sketch in the source element's document. Every loop is moved
 * to Z = 0 before extrusion and non-planar loops are dropped. An empty target, or a target that
 * yields no solid, returns an empty list.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Tools;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <inheritdoc />
internal sealed class OpeningSolidBuilder : ICurveFetcher2 {
    private readonly IElementCopier _gettingOpenings;
    private readonly IGeometryHost _geometryHost;
    private Document _doc;
    
    public OpeningSolidBuilder(IElementCopier gettingOpenings, IGeometryHost geometryHost) {
        _gettingOpenings  = gettingOpenings;
        _geometryHost = geometryHost;
    }

    public IList<Curve> GetCurves(Element fromElement, IList<Curve> toElement, bool includeEdits) {
        // Must be set before CurveLoopsOpenings, because PrintCurveLoops resolves each opening's
        // SketchId through this document.
        _doc = fromElement.Document;
        IList<CurveLoop> curveLoops = CurveLoopsOpenings(fromElement, includeEdits);
        IList<CurveLoop> curveLoops2 = CreateCurveLoops(toElement);
        if (!curveLoops2.Any()) {
            return new List<Curve>();
        }

        IList<CurveLoop> negativeCurveLoop = NegativeCurveLoops(curveLoops2);
        IList<CurveLoop> positiveCurveLoop = NegativeCurveLoops(curveLoops);
        
        Solid ss = CreateSolidForOpenings(negativeCurveLoop);
        if (ss == null) {
            return new List<Curve>();
        }
        // Each opening loop becomes its own extrusion, so a loop that yields no solid loses only
        // that opening rather than the whole cut.
        List<Solid> cutOuts = positiveCurveLoop.Select(a => CreateSolidForOpenings(new List<CurveLoop>() { a })).Where(a => a != null).ToList();
        Solid cuttedSolid = CutOpenings(ss, cutOuts);
        return ExtractCurves(cuttedSolid);
    }

    private IList<CurveLoop> CreateCurveLoops(IList<Curve> curves) {
        // Each group returned by OrderCurves2 becomes one CurveLoop.
        return curves.OrderCurves2().Select(CurveLoop.Create).ToList();
    }

    /// <summary>
    /// Получить отрезки контура первой плоской грани геометрии
    /// </summary>
    private IList<Curve> ExtractCurves(Solid solid) {
        // The edges of every loop on that face, outer boundary and holes alike, come back in one
        // flat list.
        return ExtractPlanarFace(solid).EdgeLoops.Cast<EdgeArray>().SelectMany(a => a.Cast<Edge>())
            .Select(b => b.AsCurve()).ToList();
    }

    private Face ExtractPlanarFace(Solid solid) {
        return solid.Faces.Cast<Face>().OfType<PlanarFace>().FirstOrDefault();
    }

    /// <summary>
    /// Перенести CurveLoop на нулевую высоту, если он лежит в плоскости
    /// </summary>
    private CurveLoop CheckCurveLoop(CurveLoop a) {
        // Translates by minus the plane origin's Z: a horizontal loop at Z = 12.5 lands at Z = 0;
        // a non-planar loop returns null so callers can filter it out.
        if (a.HasPlane()) {
            double z = a.GetPlane().Origin.Z;
            Transform transform = Transform.CreateTranslation(-XYZ.BasisZ * z);
            return CurveLoop.CreateViaTransform(a, transform);
        } else {
            return null;
        }
    }
    
    private Solid CreateSolidForOpenings(IList<CurveLoop> curveLoopsOpening) {
        IList<CurveLoop> curveLoops1 = NegativeCurveLoops(curveLoopsOpening);
        // Extrudes along +Z by 1.0 internal unit (feet), so target and cutters all span Z 0 to 1
        // and overlap in height.
        return curveLoops1.Any() != true ? null
            : GeometryCreationUtilities.CreateExtrusionGeometry(curveLoops1, XYZ.BasisZ, 1.0);
    }

    /// <summary>
    /// Вырезать пустоты из геометрии поверхности
    /// </summary>
    private Solid CutOpenings(Solid mainSlod, IList<Solid> cutOuts) {
        foreach (Solid solid in cutOuts) {
            // Each difference edits mainSlod in place; a cutter whose Boolean operation throws is
            // skipped, leaving the solid as it stood before that cutter.
            if (mainSlod == null) {
                return null;
            }

            try {
                BooleanOperationsUtils.ExecuteBooleanOperationModifyingOriginalSolid(mainSlod, solid,
                    BooleanOperationsType.Difference);
            } catch {
                // ignored
            }
        }
        return mainSlod;
    }

    /// <summary>
    /// Найти все CurveLoop, которые относятся к отверстиям
    /// </summary>
    private IList<CurveLoop> CurveLoopsOpenings(Element fromElement, bool includeEdits) {
        // includeEdits is passed through unchanged to the copier; each opening may contribute
        // several loops.
        return _gettingOpenings.GetElementOpenings(fromElement, includeEdits).SelectMany(PrintCurveLoops)
            .ToList();
    }

    private IList<CurveLoop> PrintCurveLoops(Opening opening) {
        // An opening whose SketchId does not resolve to a Sketch contributes no loops instead of
        // failing.
        return (_doc.GetElement(opening.SketchId) as Sketch)?.Profile.Cast<CurveArray>()
            .SelectMany(PrintCurveLoopsFromCurveArray).ToList() ?? new List<CurveLoop>();
    }

    private IEnumerable<CurveLoop> PrintCurveLoopsFromCurveArray(CurveArray curveArray) {
        return curveArray.Cast<Curve>().ToList().OrderCurves2().Select(CurveLoop.Create).ToList();
    }

    /// <summary>
    /// Сдвинуть и расположить CurveLoop по Z чтобы создать геометрию
    /// </summary>
    private IList<CurveLoop> NegativeCurveLoops(IList<CurveLoop> a) {
        return a.Select(CheckCurveLoop).Where(aa => aa != null).ToList();
    }
}
