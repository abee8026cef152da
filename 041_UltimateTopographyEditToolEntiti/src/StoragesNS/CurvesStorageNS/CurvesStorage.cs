/*
 * Persists a list of Revit curves on an element through extensible storage and rebuilds them
 * later. Save tessellates each curve, moves the points into the topography coordinate system and
 * writes them as one flat XYZ array. A separator entry sits before the first curve and after each
 * curve, and an int array records where those separators are. Get reads both arrays back, cuts out
 * the points between neighbouring separator positions and transforms them back. Each run of points
 * becomes a line, an arc or a Hermite spline, and runs that cannot be built are dropped. Save and
 * Get share one schema, found by its GUID or created on first use.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using System;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Entities.StoragesNS.TopographyCoordinateSystemStorageNS;

namespace UltimateTopographyEditTool.Entities.StoragesNS.CurvesStorageNS;

internal class CurvesStorage : ICurvesStorage
{
    /// <summary>
    /// Matches elements that carry an entity of this schema's GUID, which lets IsMarked answer
    /// without reading the stored data.
    /// </summary>
    private readonly ExtensibleStorageFilter _filter;
    private Guid _guid = new Guid("A01D4DEC-6629-42E3-B8AF-EADB58E36D65");
    /// <summary>
    /// Written between curves as a placeholder only; reading relies on the separator index array
    /// rather than comparing point values, so a real point at the origin does not split a curve.
    /// </summary>
    private readonly XYZ _pointsSeparator = XYZ.Zero;

    public CurvesStorage()
    {
        _filter = new ExtensibleStorageFilter(_guid);
    }

    /// <summary>
    /// Schema.Lookup gives null when no schema with this GUID exists yet, and only then is it
    /// built, so Save and Get share one schema.
    /// </summary>
    private Schema GetOrCreateSchema()
    {
        Schema schema = GetSchema();

        if (schema is null)
        {
            schema = CreateSchema();
        }

        return schema;
    }

    private Schema CreateSchema()
    {
        SchemaBuilder schemaBuilder = new(_guid);
        schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
        schemaBuilder.SetWriteAccessLevel(AccessLevel.Public);

        schemaBuilder.SetSchemaName(nameof(UltimateTopographyEditTool));

        FieldBuilder arrayFieldBuilder = schemaBuilder.AddArrayField("TesPoints", typeof(XYZ));
        arrayFieldBuilder.SetSpec(SpecTypeId.Length);

        // Named from the Field enum so that the Set and Get calls using Field.ToString() find the
        // same field.
        FieldBuilder importedCurvesIndexes = schemaBuilder.AddArrayField(nameof(Field.SeparatorIndexes), typeof(int));

        return schemaBuilder.Finish();
    }

    private Schema GetSchema()
    {
        return Schema.Lookup(_guid);
    }

    public void Save(Element elem, IList<Curve> curves, TopographyCoordinateSystem topographyCoordinateSystem)
    {
        var schema = GetOrCreateSchema();

        Entity entity = new Entity(schema);
        var (globalPoints, separatorIndexes) = GetTesPoints(curves, topographyCoordinateSystem);

        // The point field was declared with the Length spec, so Set needs a unit; points are
        // written in feet and read back in feet in CollectCurves.
        entity.Set(Field.TesPoints.ToString(), (IList<XYZ>)globalPoints, UnitTypeId.Feet);
        entity.Set(Field.SeparatorIndexes.ToString(), (IList<int>)separatorIndexes);
        elem.SetEntity(entity);
    }

    /// <summary>
    /// Example: two curves tessellated to 3 points (a, b, c) and 2 points (d, e) give the points
    /// [sep, a, b, c, sep, d, e, sep] and separator indexes [0, 4, 7].
    /// </summary>
    private (IList<XYZ> globalPoints, IList<int> separatorIndexes) GetTesPoints(IList<Curve> curves, TopographyCoordinateSystem topographyCoordinateSystem)
    {
        List<int> separatorIndexes = new() { 0 };
        List<XYZ> globalPoints = new() { _pointsSeparator };

        foreach (var curve in curves)
        {
            var globalCurvePoints = curve.Tessellate().Select(topographyCoordinateSystem.TransformToSystem).ToList();

            globalPoints.AddRange(globalCurvePoints);
            globalPoints.Add(_pointsSeparator);
            separatorIndexes.Add(globalPoints.Count - 1);
        }

        return (globalPoints, separatorIndexes);
    }

    public IList<Curve> Get(Element elem, TopographyCoordinateSystem topographyCoordinateSystem)
    {
        var schema = GetOrCreateSchema();
        Entity entity = elem.GetEntity(schema);

        // An element without stored curves yields an empty list rather than null.
        if (!IsEntityValid(entity)) return new List<Curve>();
        
        return CollectCurves(entity, topographyCoordinateSystem);
    }

    public Guid Guid => _guid;

    public bool IsMarked(Element element)
    {
        return _filter.PassesFilter(element);
    }

    private bool IsEntityValid(Entity entity)
        => entity is not null && entity.IsValidObject && entity.IsValid() && entity.Schema is not null;

    private IList<Curve> CollectCurves(Entity entity, TopographyCoordinateSystem topographyCoordinateSystem)
    {
        IList<Curve> curves = new List<Curve>();
        var tesPoints = entity.Get<IList<XYZ>>(Field.TesPoints.ToString(), UnitTypeId.Feet).ToList();
        var separatorIndexes = entity.Get<IList<int>>(Field.SeparatorIndexes.ToString());

        // Each neighbouring pair of separator positions bounds one curve. With [0, 4, 7], i = 0
        // gives count 3 starting at 1 (a, b, c), and i = 1 gives count 2 starting at 5 (d, e).
        for (int i = 0; i < separatorIndexes.Count - 1; i++)
        {
            int count = separatorIndexes[i + 1] - separatorIndexes[i] - 1;

            // Fewer than two points cannot form any curve, so such a run is skipped.
            if (count < 2) continue;

            int pointindex = separatorIndexes[i] + 1;
            var localPoints = tesPoints.GetRange(pointindex, count).Select(topographyCoordinateSystem.TransformFromSystem).ToList();
            var curve = GetCurve(localPoints);

            if (curve is not null)
                curves.Add(curve);
        }

        return curves;
    }

    private Curve? GetCurve(List<XYZ> globalCurvePoints)
    {
        if (globalCurvePoints.Count == 2)
        {
            return CreateLine(globalCurvePoints);
        }

        return CreateArcOrHermite(globalCurvePoints);
    }

    private Curve? CreateArcOrHermite(List<XYZ> points)
    {
        if (points.Count < 3) return null;

        var curve = TryToCreateArc(points);

        if (curve is null)
        {
            curve = CreateHermiteSpline(points);
        }

        return curve;
    }

    /// <summary>
    /// Fits an arc through the first point, the last point and the second point. The arc is kept
    /// only if every point lies within 1/304.8 foot (about 0.00328 ft) of it. Any exception from
    /// Arc.Create returns null, which sends the points on to the spline.
    /// </summary>
    private Curve? TryToCreateArc(List<XYZ> points)
    {
        if (points.Count < 3) return null;

        try
        {
            var arc = Arc.Create(points.FirstOrDefault(), points.LastOrDefault(), points[1]);

            return points.All(x => arc.Project(x).XYZPoint.DistanceTo(x) < 1 / 304.8) ? arc : null;
        }
        catch { return null; }
    }

    private Curve? CreateHermiteSpline(List<XYZ> globalCurvePoints)
    {
        try
        {
            // Builds a non-periodic spline through the points; if creation throws, null comes back
            // and the run is left out of the result.
            return HermiteSpline.Create(globalCurvePoints, false);
        }
        catch { return null; }
    }

    private Curve? CreateLine(List<XYZ> globalCurvePoints)
    {
        if (globalCurvePoints.Count < 2) return null;

        // Endpoints closer than the same 1/304.8 foot threshold produce no line, so the pair is
        // dropped.
        if (globalCurvePoints[0].DistanceTo(globalCurvePoints[1]) < 1 / 304.8)
        {
            return null;
        }

        return Line.CreateBound(globalCurvePoints[0], globalCurvePoints[1]);
    }

    private enum Field
    {
        TesPoints,
        SeparatorIndexes
    }
}
