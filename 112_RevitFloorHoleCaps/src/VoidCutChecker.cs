using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
using System;

namespace RevitFloorHoleCaps; // the floor hole caps' own classes: other parts hold global classes of the same names

/// <summary>
/// Accepts a picked outline only when the overlap check passes and its extrusion lies almost
/// entirely inside the extrusion of the hole contours.
/// </summary>
internal sealed class VoidCutChecker : ProfileValidator
{
    private readonly IOverlapChecker overlapChecker;
    private readonly TreeBuilderBase treeBuilder;

    private  Document document;

    public VoidCutChecker(IOverlapChecker interSectionEditor, TreeBuilderBase curvesCreator)
    {
        overlapChecker = interSectionEditor;
        treeBuilder = curvesCreator;
    }

    /// <summary>
    /// Возвращает true, если извлеченный объект находится внутри фигуры, ограничивающей отверстия пола.
    /// </summary>
    public bool IsVoidCutValid(Document doc, IList<CurveLoop> holeLoops, IList<CurveLoop> floorLoops, double tolerance)
    {
        SetDocument(doc);

        // The overlap check runs first, and a false result skips the solid construction below.
        return CheckOverlaps(floorLoops) && IsInsideHole(holeLoops, floorLoops);
    }

    /// <summary>
    /// Упрощенный алгоритм, проверяющий, является ли объект внутри отверстия или полности отсутствует вне.
    /// </summary>
    private bool IsInsideHole(IList<CurveLoop> holeLoops, IList<CurveLoop> pickedLoops)
    {
        var holeSolid = CreateSolid(holeLoops);
        if (holeSolid == null) return false;

        var pickedSolid = CreateSolid(pickedLoops);
        if (pickedSolid == null) return false;

        // A picked solid larger than the hole cannot fit, so this rejects it before the Boolean
        // operation.
        if (pickedSolid.Volume > holeSolid.Volume) return false;

        try
        {
            var a = BooleanOperationsUtils.ExecuteBooleanOperation(
            holeSolid, pickedSolid, BooleanOperationsType.Intersect).Volume;

            // Passes when the intersection volume is within 1% of the picked volume. For example,
            // picked 10.0 and intersection 9.95 give 0.005, which passes.
            return Math.Abs(a - pickedSolid.Volume) / pickedSolid.Volume < 0.01;
        }
        catch { return false; }
    }

    /// <summary>
    /// Создает тело выдавливанием контуров на единичную высоту.
    /// </summary>
    private Solid CreateSolid(IList<CurveLoop> holeLoops)
    {
        // Extruding to a height of 1 makes the volume numerically equal to the loop area. Invalid
        // loops throw, and the resulting null is treated as a failed check.
        try { return GeometryCreationUtilities.CreateExtrusionGeometry(holeLoops, XYZ.BasisZ, 1); }
        catch { return null; }
    }

    /// <summary>
    /// Проверяет, лежат ли все точки выбранных контуров вблизи кривых отверстия.
    /// </summary>
    private bool AreAllPointsNearCurves(IList<CurveLoop> holeLoops, IList<CurveLoop> pickedLoops, double maximumDistance)
    {
        var arcs = holeLoops.SelectMany(x => x).ToList();

        var r = treeBuilder.BuildTree(arcs, maximumDistance);

        var arcPoints = pickedLoops.SelectMany(x => GetPoints(x)).ToList();

        foreach (var b in arcPoints)
        {
            // Rectangle hits are only a coarse filter. The exact distance test below decides the
            // result.
            var rect = treeBuilder.GetBounds(b, maximumDistance);

            var intersections = r.Intersects(rect);

            if (!intersections.Any((x) => x.Distance(b) < maximumDistance))
            {
                // A single sample farther than maximumDistance from every hole curve fails the
                // whole set.
                return false;
            }
        }
        return true;
    }

    private IList<XYZ> GetPoints(CurveLoop curveLoop)
    {
        return curveLoop.SelectMany(x => GetPoints(x)).ToList();
    }

    private IList<XYZ> GetPoints(Curve curve)
    {
        // Lines are sampled at even spacing because a tessellated line yields only its two
        // endpoints.
        if (curve is Line line) return GetPoints(line);

        return curve.Tessellate();
    }

    private IList<XYZ> GetPoints(Line line)
    {
        // Ten segments give 11 points, including both ends. For example, a line of length 5 gives
        // points every 0.5.
        int numberOfPoints = 10;
        var distance = line.Length / numberOfPoints;

        var arrayCount = numberOfPoints + 1;
        var result = new XYZ[arrayCount];

        var origin = line.Origin;
        var direction = line.Direction.Normalize();

        for (int i = 0; i < arrayCount; i++)
        {
            var point = origin + distance * i * direction;
            result[i] = point;
        }

        return result;
    }
    private void SetDocument(Document document)
    {
        this.document = document;
    }

    private bool CheckOverlaps(IList<CurveLoop> holeLoops)
    {
        return overlapChecker.HasNoOverlaps(document, holeLoops);
    }
    private void CreateHoleShape(IList<CurveLoop> holeLoops)
    {
        var direct = holeLoops.SelectMany(x => x).Cast<GeometryObject>().ToList();
        GeometryHelpers.CreateDirectShape(direct, document);
    }
}
