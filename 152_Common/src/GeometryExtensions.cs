/*
 * Extension helpers for Revit geometry: reading solids from elements, reading wall solids with
 * their inserts temporarily removed, flattening, extending and sampling curves and loops,
 * projecting a curve into a plan view, unit conversion, rounding and merging points. Most methods
 * only compute on API value objects. GetWallSolidsWithoutInserts opens and rolls back its own
 * transaction, and ProjectCurveToPlan creates elements in the document, so callers must manage
 * transaction state around both. ExtendLoop builds its results through ToCurveLoopModel, and
 * ProjectCurveToPlan finishes with FlattenToGround.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Autodesk.Revit.DB;

internal static partial class GeometryExtensions
{
    /// <summary>
    /// Wraps the loop in a ProfileLoop; ExtendLoop returns its results through this.
    /// </summary>
    public static ProfileLoop ToCurveLoopModel(this CurveLoop curveLoop)
    {
        return new ProfileLoop(curveLoop);
    }

    /// <summary>
    /// Returns the top-level solids of the element, largest volume first; zero-volume solids are
    /// kept and nothing is read from nested geometry instances.
    /// </summary>
    public static List<Solid> GetSolidsByVolume(this Element element)
    {
        var geometryElement = element.get_Geometry(new Options
        {
            ComputeReferences = true,
            IncludeNonVisibleObjects = true
        });

        var solids = geometryElement.OfType<Solid>().OrderByDescending(s => s.Volume).Select(s => s).ToList();
        var result = solids;
        return result;
    }

    /// <summary>
    /// Deletes the wall's model-category family inserts inside a temporary transaction,
    /// regenerates, reads the now uncut wall solids with positive volume, then rolls back so the
    /// deletion never persists. The method starts its own transaction, so it cannot run while
    /// another transaction is open on the document.
    /// </summary>
    public static List<Solid> GetWallSolidsWithoutInserts(this Wall wall, ElementId hostId, bool checkInsert, bool checkVoids, bool checkEmbeddedSlabs, bool checkWrappingSlabs)
    {
        Wall otherwall = wall;
        Options options = new Options
        {
            ComputeReferences = true,
            IncludeNonVisibleObjects = true,
        };
        
        List<Solid> s = new List<Solid>();

        List<Element> lele = ((HostObject)otherwall).FindInserts(checkInsert, checkVoids, checkEmbeddedSlabs, checkWrappingSlabs)
            .Select(otherwall.Document.GetElement)
            .Where(e => e is FamilyInstance)
            .Where(e => e.Category != null && e.Category.CategoryType == CategoryType.Model)
            .ToList();

        // A null or invalid hostId means no insert is spared; otherwise that one element stays in
        // place and keeps cutting the wall.
        var hostselected = hostId != null && hostId != ElementId.InvalidElementId;

        if (hostselected)
        {
            lele = lele.Where(x => x.Id != hostId).ToList();
        }

        var flag = CollectionChecks.rg(lele);
        List<Solid> CollisionSolid;

        // The transaction path is taken only when rg accepts the insert list; otherwise the wall
        // geometry is read as it is.
        if (flag)
        {
            using (Transaction transaction = new Transaction(otherwall.Document))
            {
                transaction.Start("temp solid");

                try
                {
                    // If deletion throws, the early return leaves the using block, which disposes
                    // the uncommitted transaction, and the solids returned still carry the insert
                    // cuts.
                    otherwall.Document.Delete(lele.Select(x => x.Id).ToList());
                }
                catch (Exception)
                {
                    s = otherwall
                        .get_Geometry(options)
                        .Where(g => g is Solid)
                        .Cast<Solid>()
                        .Where(solid => { return solid.Volume > 0; })
                        .Select(solid => solid)
                        .ToList();
                    return s;
                }
                // Regeneration is needed so get_Geometry reflects the deletions before the solids
                // are read.
                otherwall.Document.Regenerate();

                s = otherwall
                        .get_Geometry(options)
                        .Where(g => g is Solid)
                        .Cast<Solid>()
                        .Where(solid => { return solid.Volume > 0; })
                        .Select(solid => solid)
                        .ToList();

                // The solids were collected before this rollback and stay usable as geometry
                // objects after the insert deletion is undone.
                transaction.RollBack();
            }
        }
        else
        {
            s = otherwall
                    .get_Geometry(options)
                    .Where(g => g is Solid)
                    .Cast<Solid>()
                    .Where(solid => { return solid.Volume > 0; })
                    .Select(solid => solid)
                    .ToList();
        }
        CollisionSolid = s;

        return CollisionSolid;
    }

    /// <summary>
    /// Flips the loop in place when it is not counterclockwise seen along +Z and returns the same
    /// instance, so the caller's loop changes too.
    /// </summary>
    public static CurveLoop EnsureCounterclockwise(this CurveLoop cl)
    {
        bool isNotClockwise = !cl.IsCounterclockwise(XYZ.BasisZ);
        if (isNotClockwise)
        {
            cl.Flip();
        }

        CurveLoop println = cl;
        return println;
    }

    public static Point ToPoint(XYZ xyz)
    {
        return Point.Create(xyz);
    }

    public static List<Point> ToPoints(List<XYZ> xyz)
    {
        return xyz.Select(x => x.ToPoint()).ToList();
    }

    /// <summary>
    /// Math.Round uses banker's rounding (MidpointRounding.ToEven) by default, which also holds for
    /// RoundTo.
    /// </summary>
    public static double RoundToThousandths(double x)
    {
        return Math.Round(x,3);
    }

    public static double RoundTo(double x, int decimalPlaces)
    {
        return Math.Round(x, decimalPlaces);
    }

    public static XYZ WithZ(XYZ doc, double value)
    {
        return new XYZ(doc.X, doc.Y, value);
    }

    public static List<XYZ> OffsetPoints(this List<XYZ> list, double value)
    {
        // Keeps X and Y of each point and sets every Z to value, returning a new list.
        return list.Select(xyz => xyz.WithZ(value)).ToList();
    }

    /// <summary>
    /// Returns a new instance with the same coordinates, so later edits to one do not affect the
    /// other; CopyXYZ does the same.
    /// </summary>
    public static UV CopyUV(this UV uv)
    {
        return new UV(uv.U, uv.V);
    }

    public static XYZ CopyXYZ(this XYZ doc)
    {
        return new XYZ(doc.X, doc.Y, doc.Z);
    }

    /// <summary>
    /// Translates the whole curve by the negative Z of its start point, so only that point lands at
    /// Z = 0; a sloped curve keeps its slope.
    /// </summary>
    public static Curve FlattenToGround(this Curve c)
    {
        return c.CreateTransformed(Transform.CreateTranslation(XYZ.BasisZ * (0 - c.GetEndPoint(0).Z)));
    }
    /// <summary>
    /// The shift is offset minus the start Z: a start at Z = 3 with offset 10 moves the curve up by
    /// 7.
    /// </summary>
    public static Curve FlattenToElevation(this Curve c, double offset)
    {
        return c.CreateTransformed(Transform.CreateTranslation(XYZ.BasisZ * (offset - c.GetEndPoint(0).Z)));
    }
    /// <summary>
    /// Moves the loop so the start of its first curve lies at Z = 0.
    /// </summary>
    public static CurveLoop FlattenLoopToGround(this CurveLoop cl, double offset)
    {
        return CurveLoop.CreateViaTransform(cl, Transform.CreateTranslation(XYZ.BasisZ * (0 - cl.First().GetEndPoint(0).Z)));
    }
    public static CurveLoop FlattenLoopToElevation(this CurveLoop cl, double offset)
    {
        return CurveLoop.CreateViaTransform(cl, Transform.CreateTranslation(XYZ.BasisZ * (offset - cl.First().GetEndPoint(0).Z)));
    }

    /// <summary>
    /// Degrees to radians: 180 gives π; ToDegrees is the inverse.
    /// </summary>
    public static double ToRadians(this double x)
    {
        return Math.PI / 180 * x;
    }

    public static double ToDegrees(this double x)
    {
        return 180 / Math.PI * x;
    }

    /// <summary>
    /// Extends the loop's open ends by e times the parameter range of the end spans: a span with
    /// parameters 0..10 and e = 0.1 becomes -1..11.
    /// </summary>
    public static ProfileLoop ExtendLoop(this ProfileLoop mWallLoop, double e)
    {
        ProfileLoop returncurveloop = new ProfileLoop(mWallLoop.SourceLoop);
        // With one span that curve is extended at both ends; if MakeBound fails, a new ProfileLoop
        // over the unchanged source loop is returned.
        if (mWallLoop.Spans.Count.Equals(1))
        {
            Curve curve = mWallLoop.Spans.First().BaseCurve.Clone();
            double curvelength = curve.GetEndParameter(1) - curve.GetEndParameter(0);
            double startvalue = curve.GetEndParameter(0) - curvelength * e;
            double endvalue = curve.GetEndParameter(1) + curvelength * e;
            try
            {
                curve.MakeBound(startvalue, endvalue);
            }
            catch
            {
                return returncurveloop;
            }

            returncurveloop = CurveLoop.Create(new List<Curve> { curve }).ToCurveLoopModel();
        }
        else
        {
            // Indexing the source loop's curves by position assumes the first and last spans
            // correspond to its first and last curves.
            List<Curve> curvelist = mWallLoop.SourceLoop.Select(c => c).ToList();

            Curve curve = mWallLoop.Spans.First().BaseCurve.Clone();
            double curvelength = curve.GetEndParameter(1) - curve.GetEndParameter(0);
            double startvalue = curve.GetEndParameter(0) - curvelength * e;
            try
            {
                // On failure the unextended clone is still written back, so that end silently
                // keeps its original length.
                curve.MakeBound(startvalue, curve.GetEndParameter(1));
            }
            catch
            {

            }
            curvelist[0] = curve;

            //wall end
            curve = mWallLoop.Spans.Last().BaseCurve.Clone();
            curvelength = curve.GetEndParameter(1) - curve.GetEndParameter(0);
            double endvalue = curve.GetEndParameter(1) + curvelength * e;
            try
            {
                curve.MakeBound(curve.GetEndParameter(0), endvalue);
            }
            catch
            {

            }
            curvelist[curvelist.Count - 1] = curve;

            returncurveloop = CurveLoop.Create(curvelist).ToCurveLoopModel();
        }

        return returncurveloop;
    }

    /// <summary>
    /// Returns a clone extended by e of its parameter range at each end, or the unchanged clone if
    /// MakeBound throws; the source curve is never modified.
    /// </summary>
    public static Curve ExtendCurve(this Curve sc, double e)
    {
        Curve curve = sc.Clone();
        double curvelength = curve.GetEndParameter(1) - curve.GetEndParameter(0);
        double startvalue = curve.GetEndParameter(0) - curvelength * e;
        double endvalue = curve.GetEndParameter(1) + curvelength * e;
        try
        {
            curve.MakeBound(startvalue, endvalue);
        }
        catch
        {

        }

        return curve;
    }

    /// <summary>
    /// Lazily yields points at normalized fractions 0, offset, 2·offset, … below 1: offset 0.25
    /// gives fractions 0, 0.25, 0.5 and 0.75 but never the end point. offset must be positive for
    /// the loop to end.
    /// </summary>
    public static IEnumerable<XYZ> SampleCurvePoints(this Curve sc, double offset)
    {
        double interval = 0.0;
        int step = 0;
        while (interval < 1.0)
        {
            double p = sc.GetEndParameter(0) * (1 - interval) + sc.GetEndParameter(1) * interval;
            XYZ pp = sc.Evaluate(p, false);
            yield return pp;
            step++;
            // Multiplying step by offset, rather than adding offset each time, stops rounding
            // error from building up across steps.
            interval = step * offset;
        }
    }

    /// <summary>
    /// Projects the curve into a plan view by converting a model curve to a detail curve; any
    /// exception ends the search and returns null.
    /// </summary>
    public static Curve ProjectCurveToPlan(this Curve mcurve, Document doc)
    {
        Curve returncurve = null;
        try
        {
            Plane plane = CurveLoop.Create(new List<Curve> { mcurve }).GetPlane();

            // Plan views are tried nearest first by sketch-plane elevation relative to the curve's
            // plane; views with no sketch plane sort last.
            List<ViewPlan> viewPlanlist = (from m in new FilteredElementCollector(doc).OfClass(typeof(ViewPlan)).Cast<ViewPlan>()
                                           where m.IsTemplate.Equals(false)
                                           orderby m.SketchPlane == null ? double.MaxValue : Math.Abs(m.SketchPlane.GetPlane().Origin.Z - plane.Origin.Z)
                                           select m).ToList();
            // When the list fails the rg check, a floor plan is created on the first level with
            // the first floor-plan view type.
            if (!CollectionChecks.rg(viewPlanlist))
            {
                Level level = (from m in new FilteredElementCollector(doc).OfClass(typeof(Level)).Cast<Level>()
                               select m).FirstOrDefault<Level>();
                ViewFamilyType viewFamilyType = (from m in new FilteredElementCollector(doc).OfClass(typeof(ViewFamilyType)).Cast<ViewFamilyType>()
                                                 where m.ViewFamily == ViewFamily.FloorPlan
                                                 select m).FirstOrDefault<ViewFamilyType>();

                viewPlanlist.Add(ViewPlan.Create(doc, viewFamilyType.Id, level.Id));
            }
            foreach (ViewPlan viewPlan in viewPlanlist)
            {
                // Each attempt adds a new sketch plane and model curve to the document, so an open
                // transaction is required.
                ModelCurve modelCurve = doc.Create.NewModelCurve(mcurve, SketchPlane.Create(doc, plane));
                ModelCurveArray modelCurveArr = new ModelCurveArray();
                modelCurveArr.Append(modelCurve);
                DetailCurveArray detailCurveArray = doc.ConvertModelToDetailCurves(viewPlan, modelCurveArr);
                if (detailCurveArray != null)
                {
                    if ((from m in detailCurveArray.Cast<DetailCurve>()
                         select m).First<DetailCurve>() != null)
                    {
                        // The first detail curve's geometry is flattened to Z = 0 and the search
                        // stops at the first view that converts.
                        returncurve = (((from m in detailCurveArray.Cast<DetailCurve>()
                                         select m).First<DetailCurve>().GeometryCurve).FlattenToGround());
                        break;
                    }
                }
            }
        }
        catch
        {

        }

        return returncurve;
    }

    /// <summary>
    /// Swaps rows and columns: a 2×3 list gives a 3×2 list. The first row sets the column count, so
    /// at least one row is needed and every row must be at least that long.
    /// </summary>
    public static List<List<T>> Transpose<T>(this List<List<T>> _twoDimensionList)
    {
        int numberOfRows = _twoDimensionList.Count;
        int numberOfColumns = _twoDimensionList[0].Count;

        List<List<T>> afterExchangeRowColumnList = new List<List<T>>();

        for (int columnIndex = 0; columnIndex < numberOfColumns; columnIndex++)
        {
            List<T> rowList = new List<T>();
            for (int rowIndex = 0; rowIndex < numberOfRows; rowIndex++)
                rowList.Add(_twoDimensionList[rowIndex][columnIndex]);
            afterExchangeRowColumnList.Add(rowList);
        }

        return afterExchangeRowColumnList;
    }

    public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> col)
    {
        return new ObservableCollection<T>(col);
    }

    public static List<XYZ> MergeNearbyPoints(this List<XYZ> xyzPoints,int numDec)
    {
        // Groups points by coordinates rounded to numDec places and keeps the first, unrounded,
        // point of each group: with numDec 2, 1.004 and 1.001 merge, but 1.004 and 1.006 do not.
        // The IList and IEnumerable overloads behave the same way.
        return xyzPoints.GroupBy(p => new
        {
            X = Math.Round(p.X, numDec),
            Y = Math.Round(p.Y, numDec),
            Z = Math.Round(p.Z, numDec)
        }).Select(g => g.First()).ToList();
    }

    public static List<XYZ> MergeNearbyPoints(this IList<XYZ> xyzPoints, int numDec)
    {
        return xyzPoints.GroupBy(p => new
        {
            X = Math.Round(p.X, numDec),
            Y = Math.Round(p.Y, numDec),
            Z = Math.Round(p.Z, numDec)
        }).Select(g => g.First()).ToList();
    }

    public static List<XYZ> MergeNearbyPoints(this IEnumerable<XYZ> xyzPoints, int numDec)
    {
        return xyzPoints.GroupBy(p => new
        {
            X = Math.Round(p.X, numDec),
            Y = Math.Round(p.Y, numDec),
            Z = Math.Round(p.Z, numDec)
        }).Select(g => g.First()).ToList();
    }

    /// <summary>
    /// The end points of the loop's curves (their tessellation), rounded to the given number of
    /// decimals.
    /// </summary>
    public static List<XYZ> GetExactPoints(this CurveLoop loop, int numDec)
    {
        // Adjacent curves share end points, so the list contains repeats; nothing here removes
        // them.
        return loop.SelectMany(c => c.Tessellate())
            .Select(p => new XYZ(Math.Round(p.X, numDec), Math.Round(p.Y, numDec), Math.Round(p.Z, numDec))).ToList();
    }

    /// <summary>A vertical direction pointing down; Z is compared rounded to two places.</summary>
    public static bool IsHorDown(this XYZ direction) => Math.Round(direction.Z, 2).Equals(-1.0);

    /// <summary>A vertical direction pointing up; Z is compared rounded to two places.</summary>
    public static bool IsHorUp(this XYZ direction) => Math.Round(direction.Z, 2).Equals(1.0);

    /// <summary>
    /// True for either vertical sense: a Z of 0.996 rounds to 1.0 and counts as up.
    /// </summary>
    public static bool IsVerticalDirection(this XYZ direction) => direction.IsHorUp() || direction.IsHorDown();

    /// <summary>
    /// count points spread evenly over the normalized range start..end, each end moved inward by
    /// offset; (0, 1, 0, 2) gives the curve's two end points.
    /// </summary>
    public static List<XYZ> GetSamplePoints(this Curve curve, double start, double end, double offset, int count)
    {
        // Example: (0, 1, 0.1, 3) evaluates normalized parameters 0.1, 0.5 and 0.9.
        double from = start + offset, to = end - offset;
        // A count of 1 yields only the shifted start, and a count of 0 gives an empty list.
        return Enumerable.Range(0, count)
            .Select(i => curve.Evaluate(count == 1 ? from : from + (to - from) * i / (count - 1), true)).ToList();
    }
}
