/*
 * Geometry and view helpers for placing family instances along curves in Revit. They convert
 * angles, move curves and points in Z, sample points along a curve at a spacing, drop
 * near-duplicate points and split wide arcs. Other helpers apply graphic overrides in open views,
 * choose a usable active view, and set DirectShape geometry and options. GetSymbolWidth measures a
 * family type and caches the result in AppState.ElementWidths. Each method that edits the document
 * starts its own transaction only when none is open, so calls can nest inside a caller's
 * transaction.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.IFC;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
namespace LineScatterIoC; // the line scatter tool's own classes: other parts hold global classes of the same names

internal static class GeometryExtensions
{
    /// <summary>
    /// The view types treated as usable: IsSupportedView accepts only these, and their enumeration
    /// order sets the ranks in IndexingViewTypes.
    /// </summary>
    private static readonly HashSet<ViewType> ValidViewTypes = new HashSet<ViewType>()
    {
        ViewType.ThreeD,
        ViewType.FloorPlan,
        ViewType.Section,
        ViewType.CeilingPlan,
        ViewType.AreaPlan,
        ViewType.Elevation,
        ViewType.Legend,
        ViewType.DraftingView,
        ViewType.EngineeringPlan,
        ViewType.Detail,
        ViewType.Walkthrough
    };

    /// <summary>
    /// Ranks are the positions at which the set yields its items; GetDefaultView sorts fallback
    /// views by them, and types missing here rank 99.
    /// </summary>
    private static readonly Dictionary<ViewType, int> IndexingViewTypes = ValidViewTypes.Select((f, i) => new { k = f, v = i }).ToDictionary(s => s.k, s => s.v);

    /// <summary>
    /// Multiplies by π/180, so 90 becomes about 1.5708 and 180 becomes π.
    /// </summary>
    public static double ToRadians(this double x)
    {
        return 3.1415926535897931 / 180 * x;
    }

    public static double ToDegrees(this double x)
    {
        return 180 / 3.1415926535897931 * x;
    }

    public static Point ToPoint(this XYZ x)
    {
        return Point.Create(x);
    }

    public static List<Point> ToPoints(this List<XYZ> x)
    {
        return x.Select(s => s.ToPoint()).ToList();
    }

    public static XYZ WithZ(this XYZ x, double y)
    {
        return new XYZ(x.X, x.Y, y);
    }

    public static List<XYZ> ListWithZ(this List<XYZ> x, double y)
    {
        return x.Select(st => st.WithZ(y)).ToList();
    }

    /// <summary>
    /// The whole curve is shifted by minus its start point's Z, so a sloped line from Z 2 to Z 5
    /// ends up running from 0 to 3.
    /// </summary>
    public static Curve FlattenToZero(this Curve x)
    {
        return x.CreateTransformed(Transform.CreateTranslation(XYZ.BasisZ * (-x.GetEndPoint(0).Z)));
    }

    public static Curve MoveCurveToZ(this Curve x, double y)
    {
        // The shift is the target minus the start Z: a start at Z 2 with y = 10 moves every point
        // up by 8.
        return x.CreateTransformed(Transform.CreateTranslation(XYZ.BasisZ * (y - x.GetEndPoint(0).Z)));
    }

    public static CurveLoop MoveCurveLoopToZ(this CurveLoop x, double y)
    {
        // The first curve's start Z sets the shift for the whole loop, so an empty loop makes
        // First throw.
        return CurveLoop.CreateViaTransform(x, Transform.CreateTranslation(XYZ.BasisZ * (y - x.First().GetEndPoint(0).Z)));
    }

    public static XYZ RoundCoordinates(this XYZ x, int y)
    {
        return new XYZ(Math.Round(x.X, y), Math.Round(x.Y, y), Math.Round(x.Z, y));
    }

    /// <summary>
    /// Samples points about y apart along the curve and returns each span's midpoint or, for short
    /// spans, its start. The loop steps the parameter by y divided by the first-derivative length,
    /// which approximates a step of arc length y; with a derivative length of 2 and y = 1 the
    /// parameter advances 0.5. y must be positive, or the parameter never advances and the loop
    /// never ends.
    /// </summary>
    public static IEnumerable<XYZ> EnumeratePointsAlongCurve(this Curve x, double y)
    {
        var myPoints = new List<XYZ>();
        Curve prevcur = null;
        double length;
        double myDistance = y;
        List<double> parameters = new List<double>();

        double param = x.GetEndParameter(0);
        length = x.ComputeDerivatives(param, false).BasisX.GetLength();
        while (param < x.GetEndParameter(1))
        {
            parameters.Add(param);
            param = param + 1 / length * myDistance;
            length = x.ComputeDerivatives(param, false).BasisX.GetLength();
        }

        // Each sample starts a span that runs to the next sample, or to the curve's end parameter
        // for the last sample.
        for (int j = 0; j < parameters.Count; j++)
        {
            Curve cur = x.Clone();
            double nextParam = j + 1 < parameters.Count ? parameters[j + 1] : x.GetEndParameter(1);
            if (prevcur != null)
            {
                cur.MakeBound(parameters[j], nextParam);
            }
            else
            {
                cur.MakeBound(parameters[j], nextParam);
            }

            // dis is the straight-line chord of the span; param is reused to hold half of it.
            double dis = myDistance;
            if (j + 1 < parameters.Count)
            {
                XYZ pdf = x.ComputeDerivatives(parameters[j + 1], true).Origin;
                XYZ pds = x.ComputeDerivatives(parameters[j], true).Origin;
                dis = pdf.DistanceTo(pds);
                // Half the chord to the next sample (or the curve end), compared against y
                // below.
                param = dis / 2;
            }
            else
            {
                XYZ pdf = x.ComputeDerivatives(x.GetEndParameter(1), true).Origin;
                XYZ pds = x.ComputeDerivatives(parameters[j], true).Origin;
                dis = pdf.DistanceTo(pds);
                param = dis / 2;
            }

            // A span whose half chord is under a fifth of y is too short for a midpoint: with y =
            // 1, a chord of 0.3 gives 0.15 < 0.2, so the sample point itself is added instead.
            if (param < myDistance / 5)
            {
                if (j + 1 < parameters.Count)
                {
                    Curve cur2 = x.Clone();
                    cur2.MakeBound(parameters[j], parameters[j + 1]);
                    myPoints.Add(cur2.Evaluate(cur2.GetEndParameter(0), true));
                }
                else
                {
                    // For the last sample, the curve is bounded from its start up to that sample
                    // and the piece's end is taken, which is the sample point.
                    Curve cur2 = x.Clone();
                    cur2.MakeBound(cur2.GetEndParameter(0), parameters[j]);
                    myPoints.Add(cur2.Evaluate(cur2.GetEndParameter(1), false));
                }

                continue;
            }
            else
            {
                // Normalized evaluation at 0.5 gives the span's midpoint.
                myPoints.Add(cur.Evaluate(0.5, true));
            }

            // When the last sample received a midpoint, the curve ends are added as well: both
            // ends if the chord is under 1e-4 or longer than y/5, otherwise the last sample and
            // the end.
            if (parameters[parameters.Count - 1] == parameters[j])
            {
                if (dis < 10e-5 || dis > myDistance / 5)
                {
                    myPoints.Add(x.Evaluate(x.GetEndParameter(0), true));
                    myPoints.Add(x.Evaluate(x.GetEndParameter(1), true));
                }
                else
                {
                    myPoints.Add(x.Evaluate(parameters[j], true));
                    myPoints.Add(x.Evaluate(x.GetEndParameter(1), true));
                }
            }

            prevcur = x.Clone();
            prevcur.MakeBound(parameters[j], x.GetEndParameter(1));
        }

        return myPoints.Distinct().ToList();
    }

    /// <summary>
    /// Returns the four corners at Min.Z, going min/min, min/max, max/max, max/min in X/Y, and then
    /// the same four at Max.Z. When y is true, each corner is mapped through the box's Transform
    /// into model coordinates; otherwise the corners stay in the box's own coordinates.
    /// </summary>
    public static List<XYZ> BoxCorners(this BoundingBoxXYZ x, bool y)
    {
        List<XYZ> rt = new List<XYZ>();
        rt.Add(new XYZ(x.Min.X, x.Min.Y, x.Min.Z));
        rt.Add(new XYZ(x.Min.X, x.Max.Y, x.Min.Z));
        rt.Add(new XYZ(x.Max.X, x.Max.Y, x.Min.Z));
        rt.Add(new XYZ(x.Max.X, x.Min.Y, x.Min.Z));
        rt.Add(new XYZ(x.Min.X, x.Min.Y, x.Max.Z));
        rt.Add(new XYZ(x.Min.X, x.Max.Y, x.Max.Z));
        rt.Add(new XYZ(x.Max.X, x.Max.Y, x.Max.Z));
        rt.Add(new XYZ(x.Max.X, x.Min.Y, x.Max.Z));
        if (y)
        {
            rt = rt.Select((s) => x.Transform.OfPoint(s)).ToList();
        }

        return rt;
    }

    /// <summary>
    /// y must be non-null, and its elements are taken to share the first element's document.
    /// Opening one transaction here means the per-element calls find the document modifiable and
    /// start none of their own.
    /// </summary>
    public static void ApplyElementOverrides(this UIDocument x, IEnumerable<Element> y, OverrideGraphicSettings rr)
    {
        if (x?.IsValidObject != true || !y.Any() || rr == null)
        {
            return;
        }

        Document doc = y.First().Document;
        Transaction tr = new Transaction(doc);
        bool isnotweitingtrans = !doc.IsModifiable;
        if (isnotweitingtrans)
        {
            tr.Start("config wall view");
        }

        foreach (Element r in y)
        {
            x.ApplyElementOverridesToOpenViews(r, rr, false);
        }

        if (tr.HasStarted())
        {
            tr.Commit();
        }
    }

    /// <summary>
    /// Open UI views whose element is not a View become null, and IsSupportedView, an extension
    /// method, returns false for null, so they are filtered out. A view that rejects the override
    /// is skipped, so one failure doesn't stop the others.
    /// </summary>
    public static void ApplyElementOverridesToOpenViews(this UIDocument x, Element y, OverrideGraphicSettings @as, bool by)
    {
        if (x?.IsValidObject != true || y?.IsValidObject != true || @as == null)
        {
            return;
        }

        Document doc = y.Document;
        IEnumerable<View> va = x.GetOpenUIViews().Select(t => doc.GetElement(t.ViewId) as View).Where(f => f.IsSupportedView());
        if (!va.Any())
        {
            return;
        }

        Transaction tr = new Transaction(doc);
        bool isnotweitingtrans = !doc.IsModifiable;
        if (isnotweitingtrans)
        {
            tr.Start("config wall view");
        }

        foreach (View r in va)
        {
            try
            {
                r.SetElementOverrides(y.Id, @as);
            }
            catch (Exception)
            {
            }
        }

        if (tr.HasStarted())
        {
            tr.Commit();
        }
    }

    /// <summary>
    /// Accepts null and returns false for it, as it does for deleted views and templates.
    /// </summary>
    public static bool IsSupportedView(this View x)
    {
        if (((Element)x)?.IsValidObject != true || x.IsTemplate)
        {
            return false;
        }

        if (x.IsTemplate)
        {
            return false;
        }

        return ValidViewTypes.Contains(x.ViewType);
    }

    /// <summary>
    /// Prefers the first supported view open in the UI; otherwise it takes the document's supported
    /// views ranked by IndexingViewTypes, where the stable OrderBy keeps collector order among
    /// equal ranks. Returns null when no view qualifies.
    /// </summary>
    public static View GetDefaultView(this UIDocument x)
    {
        if (x?.IsValidObject != true)
        {
            return null;
        }

        View doc = x.GetOpenUIViews().Select(f => x.Document.GetElement(f.ViewId) as View).Where(s => s.IsSupportedView()).FirstOrDefault();
        if (doc == null)
        {
            IOrderedEnumerable<View> vi = new FilteredElementCollector(x.Document).OfClass(typeof(View)).Cast<View>().Where(s => s.IsSupportedView()).OrderBy(s => IndexingViewTypes.TryGetValue(s.ViewType, out int i) ? i : 99);
            doc = vi.FirstOrDefault();
        }

        return doc;
    }

    public static void EnsureValidActiveView(this UIDocument x)
    {
        try
        {
            if (x?.IsValidObject != true)
            {
                return;
            }

            // The view changes only when the active graphical view is missing or unsupported; a
            // missing default throws, and the catch leaves the active view as it was.
            if (x?.ActiveGraphicalView?.IsSupportedView() != true)
            {
                x.ActiveView = x.GetDefaultView() ?? throw new ArgumentNullException();
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Returns 0 for a null or invalid symbol without caching anything. Otherwise the order is: the
    /// cached width, then the IFC minimum width if above Epsilon, then a measurement of a temporary
    /// instance. Whatever is found is cached per symbol id.
    /// </summary>
    public static double GetSymbolWidth(this FamilySymbol x)
    {
        if (x?.IsValidObject != true)
        {
            return 0;
        }

        if (AppState.ElementWidths.TryGetValue(x.Id, out double mw))
        {
            return mw;
        }

        try
        {
            double t = ExporterIFCUtils.GetMinSymbolWidth(x);
            if (t > UnitConstants.Epsilon)
            {
                // Dictionary.Add throws on a duplicate key, so the key is checked again before
                // adding.
                if (!AppState.ElementWidths.TryGetValue(x.Id, out double ua))
                {
                    AppState.ElementWidths?.Add(x.Id, t);
                }

                return t;
            }
        }
        catch (Exception)
        {
        }

        Document doc = x.Document;
        BoundingBoxXYZ myBb = null;
        Transaction tr = new Transaction(doc);
        SubTransaction str = null;
        bool isnotweitingtrans = !doc.IsModifiable;
        if (isnotweitingtrans)
        {
            tr.Start("get symbol box");
        }
        else
        {
            // Inside an outer transaction the temporary instance is made in a sub-transaction,
            // which is rolled back below.
            str = new SubTransaction(doc);
            try { str.Start(); } catch (Exception) { }
        }

        try
        {
            // A symbol must be active before an instance can be placed; regeneration brings its
            // geometry up to date.
            if (!x.IsActive)
            {
                x.Activate();
                doc?.Regenerate();
            }

            FamilyInstance fi = doc.Create.NewFamilyInstance(XYZ.Zero, x, null, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
            doc?.Regenerate();
            UIDocument ui = new UIDocument(doc);
            View ach = ui?.ActiveGraphicalView;
            if (ach?.IsValidObject == true)
            {
                try
                {
                    // Geometry as seen in the active view is tried first, then geometry including
                    // non-visible objects, then the element's bounding box in that view, then its
                    // model bounding box.
                    GeometryElement myGeometry = fi.get_Geometry(new Options() { ComputeReferences = true, IncludeNonVisibleObjects = false, View = ui.ActiveGraphicalView });

                    if (myGeometry == null)
                    {
                        myGeometry = fi.get_Geometry(new Options() { ComputeReferences = true, IncludeNonVisibleObjects = true });
                    }

                    if (myGeometry != null)
                    {
                        myBb = myGeometry.GetBoundingBox();
                    }
                }
                catch (Exception)
                {
                }
            }

            try
            {
                if (myBb == null)
                {
                    myBb = fi.get_BoundingBox(ui.ActiveGraphicalView);
                }

                if (myBb == null)
                {
                    myBb = fi.get_BoundingBox(null);
                }
            }
            catch (Exception)
            {
            }
        }
        catch (Exception)
        {
        }

        // Rolling back discards the temporary instance and any activation done inside this
        // transaction.
        if (tr.HasStarted())
        {
            tr.RollBack();
        }

        if (str?.HasStarted() == true)
        {
            str.RollBack();
        }

        double rt = UnitConstants.MinSpacing;
        if (myBb != null)
        {
            // Both corners are mapped into model coordinates, and the absolute differences give
            // the extents whatever their order.
            XYZ sp = myBb.Transform.OfPoint(myBb.Min);
            XYZ ep = myBb.Transform.OfPoint(myBb.Max);
            double x1 = Math.Abs(ep.X - sp.X);
            double y1 = Math.Abs(ep.Y - sp.Y);
            // Width is the smaller plan extent, raised to at least MinSpacing: a 2 × 0.5 box gives
            // 0.5, or MinSpacing if that is larger.
            rt = Math.Min(x1, y1);
            rt = rt < UnitConstants.MinSpacing ? UnitConstants.MinSpacing : rt;
        }

        // The fallback MinSpacing is cached too when no box was found, so later calls skip the
        // measurement.
        if (!AppState.ElementWidths.TryGetValue(x.Id, out mw))
        {
            AppState.ElementWidths?.Add(x.Id, rt);
        }

        return rt;
    }

    /// <summary>
    /// Keeps the first point for each X/Y pair rounded to y decimals, ignores Z and preserves input
    /// order. With y = 2, (1.004, 2, 0) and (1.001, 2, 5) share the key (1.00, 2.00), so the second
    /// point is dropped.
    /// </summary>
    public static List<XYZ> DistinctByRoundedXY(this IEnumerable<XYZ> x, int y)
    {
        HashSet<(double X, double Y)> moji = new HashSet<(double X, double Y)>();
        List<XYZ> myXyzList = new List<XYZ>();
        foreach (XYZ xyz in x)
        {
            (double X, double Y) stkey = (Math.Round(xyz.X, y), Math.Round(xyz.Y, y));
            bool noHike = moji.Add(stkey);
            if (noHike)
            {
                myXyzList.Add(xyz);
            }
        }

        return myXyzList;
    }

    /// <summary>
    /// Treats the list as a closed ring, comparing the last point with the first. When a point's
    /// neighbour is nearer than y, the neighbour is removed and the same point is compared again.
    /// With y = 1 and X values 0, 0.5, 2, the point at 0.5 goes, and 0 and 2 stay.
    /// </summary>
    public static List<XYZ> RemoveClosePoints(this IEnumerable<XYZ> x, double y)
    {
        List<XYZ> myXYZList = x.ToList();
        int num = 0;
        while (num < myXYZList.Count)
        {
            int p2 = num.Equals(myXYZList.Count - 1) ? 0 : num + 1;
            double disx = myXYZList[num].DistanceTo(myXYZList[p2]);
            if (disx >= y)
            {
                num++;
            }
            else
            {
                myXYZList.RemoveAt(p2);
            }
        }

        return myXYZList;
    }

    public static void SetShapeOption(this DirectShape x, bool y)
    {
        // The application's version number is parsed as an integer, and before 2021 the options
        // are left untouched.
        bool isnot1開 = int.Parse(x.Document.Application.VersionNumber) < 2021;
        if (isnot1開)
        {
            return;
        }

        DirectShapeOptions options = x.GetOptions();
        if (options == null)
        {
            return;
        }

        // HostModel is read as a non-public property. If it is absent, the null-conditional skips
        // the set, SetOptions still runs, and y goes in as 0 or 1.
        PropertyInfo hostModelProperty = typeof(DirectShapeOptions).GetProperty("HostModel", BindingFlags.NonPublic | BindingFlags.Instance);
        Transaction tr = new Transaction(x.Document);
        bool isnotmode = !x.Document.IsModifiable;
        if (isnotmode)
        {
            tr.Start("modeltanni");
        }

        try
        {
            hostModelProperty?.SetValue(options, Convert.ToInt32(y));
            x?.SetOptions(options);
        }
        catch (Exception)
        {
        }

        if (tr.HasStarted())
        {
            tr.Commit();
        }
    }

    public static void SetShapeForViewTypes(this DirectShape x, IList<GeometryObject> y)
    {
        if (x?.IsValidObject != true)
        {
            return;
        }

        try
        {
            // The shape is set separately for the plan and elevation target types, each only when
            // it validates. Any exception falls back to SetShape with no target type, and that
            // call has no catch of its own.
            bool isPlan = x.IsValidShape(y, DirectShapeTargetViewType.Plan);
            if (isPlan)
            {
                x.SetShape(y, DirectShapeTargetViewType.Plan);
            }

            bool isModel = x.IsValidShape(y, DirectShapeTargetViewType.Elevation);
            if (isModel)
            {
                x.SetShape(y, DirectShapeTargetViewType.Elevation);
            }
        }
        catch (Exception)
        {
            x.SetShape(y);
        }
    }

    /// <summary>
    /// Length divided by radius gives the arc's angle in radians. An arc of π or more is split at
    /// its midpoint parameter into two arcs; for example, radius 2 and length 8 give 4 radians. If
    /// the split throws, the list comes back empty.
    /// </summary>
    public static List<Arc> SplitLargeArc(this Arc x)
    {
        var rt = new List<Arc>();
        double l = x.ApproximateLength / x.Radius;

        if (l >= Math.PI)
        {
            var mp = x.Project(x.Evaluate(0.5, true)).Parameter;

            try
            {
                Curve zcur1 = x.Clone(), zcur2 = x.Clone();
                zcur1.MakeBound(x.GetEndParameter(0), mp);
                zcur2.MakeBound(mp, x.GetEndParameter(1));
                rt.AddRange(new List<Arc>() { (Arc)zcur1, (Arc)zcur2 });
            }
            catch
            {
            }
        }
        else
        {
            rt.Add(x);
        }

        return rt;
    }
}
