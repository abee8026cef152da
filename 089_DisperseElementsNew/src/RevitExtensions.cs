/*
 * Extension helpers for the scattering code. They convert between Revit XYZ, g3 vectors and
 * System.Numerics vectors, clean point lists by rounding or by minimum spacing, and do angle,
 * clamp and area math. The override and DirectShape option helpers start their own Transaction
 * only when the document is not already modifiable, and commit it only if they started it, so they
 * work inside or outside a caller's transaction. GetSymbolWidth reads and fills the
 * ScatterState.elementScaleFactors cache, adding at most one entry per symbol id.
 * viewTypePriorities is built from the order of acceptedViewTypes and ranks fallback views in
 * GetActiveOrFirstView, which EnsureActiveView relies on.
 */
using DisperseElementsNew.Common;
using View = Autodesk.Revit.DB.View;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.UI.Selection;
using g3;
using System.Numerics;

internal static partial class RevitExtensions
{

    /// <summary>
    /// Shifts the whole loop vertically so the start point of its first curve lands at Z = offset,
    /// and other points keep their Z relative to it. Example: a start Z of 3 and an offset of 10
    /// give a translation of +7. An empty loop makes First() throw.
    /// </summary>
    public static CurveLoop MoveCurveLoopToHeight(this CurveLoop loop, double offset)
    {
        var moved = CurveLoop.CreateViaTransform(loop, Transform.CreateTranslation(XYZ.BasisZ * (offset - loop.First().GetEndPoint(0).Z)));
        return moved;
    }


    /// <summary>
    /// Keeps the first vertex of each group whose X and Y match after rounding to roundedDigits,
    /// returning it unrounded and in input order. Example with 2 digits: (1.004, 2) is kept and a
    /// later (1.001, 2) is dropped, since both round to (1.00, 2).
    /// </summary>
    public static List<Vector2d> DistinctByRounding2d(this IEnumerable<Vector2d> vertexList, int roundedDigits)
    {
        var vertexCoordinateHashSet = new HashSet<(double, double)>();

        var singleVertices = new List<Vector2d>();
        foreach (var v in vertexList)
        {
            (double, double) vertexTuple = (Math.Round(v.x, roundedDigits),
                                                            Math.Round(v.y, roundedDigits));
            // HashSet.Add returns false for a tuple already seen, and that is what marks a
            // duplicate.
            bool unique = vertexCoordinateHashSet.Add(vertexTuple);
            if (unique)
            {
                singleVertices.Add(v);
            }
        }
        return singleVertices;
    }
    /// <summary>
    /// Same as the Vector2d overload but for Revit points. Z is ignored, so points stacked
    /// vertically count as duplicates and only the first one survives.
    /// </summary>
    public static List<XYZ> DistinctByRounding2d(this IEnumerable<XYZ> vertexList, int roundedDigits)
    {
        var vertexCoordinateHashSet = new HashSet<(double, double)>();

        var singleVertices = new List<XYZ>();
        foreach (var v in vertexList)
        {
            (double, double) vertexTuple = (Math.Round(v.X, roundedDigits),
                                                            Math.Round(v.Y, roundedDigits));
            bool unique = vertexCoordinateHashSet.Add(vertexTuple);
            if (unique)
            {
                singleVertices.Add(v);
            }
        }
        return singleVertices;
    }
    /// <summary>
    /// Like DistinctByRounding2d, except all three coordinates must match after rounding for a
    /// point to count as a duplicate.
    /// </summary>
    public static List<XYZ> DistinctByRoundingXYZ(this IEnumerable<XYZ> vertexList, int roundedDigits)
    {
        var vertexCoordinateHashSet = new HashSet<(double, double, double)>();

        var singleVertices = new List<XYZ>();
        foreach (var v in vertexList)
        {
            (double, double, double) vertexTuple = (Math.Round(v.X, roundedDigits),
                                                            Math.Round(v.Y, roundedDigits),
                                                            Math.Round(v.Z, roundedDigits));
            bool unique = vertexCoordinateHashSet.Add(vertexTuple);
            if (unique)
            {
                singleVertices.Add(v);
            }
        }
        return singleVertices;
    }
    /// <summary>
    /// Treats the list as a closed loop, with the last vertex followed by the first. It removes the
    /// next vertex whenever that vertex lies closer than distanceTolerance to the current one. The
    /// index only advances past a long enough segment, so a run of close vertices is dropped
    /// entirely. Stops once one vertex remains.
    /// </summary>
    public static List<XYZ> RemoveShortSegments(this IEnumerable<XYZ> vertexList, double distanceTolerance)
    {
        var exVertices = vertexList.ToList();
        int i = 0;
        while (i < exVertices.Count && exVertices.Count > 1)
        {
            // Example with tolerance 0.01: (0,0), (0.001,0), (1,0) loses (0.001,0) at i = 0, then
            // both remaining segments are 1 long, so two vertices are returned. If the closing
            // segment is short, index 0 is removed and i then equals Count, which ends the loop.
            int nextIndex = i.Equals(exVertices.Count - 1) ? 0 : i + 1;
            double distance = exVertices[i].DistanceTo(exVertices[nextIndex]);
            if (distance >= distanceTolerance)
                i++;
            else
                exVertices.RemoveAt(nextIndex);
        }
        return exVertices;
    }
    public static List<Point> ToPoints (this List<XYZ> positions)
    {
        return positions.Select(p => p.ToPoint()).ToList();
    }
    /// <summary>
    /// Uses the first element's document for one transaction that covers all elements. Because the
    /// document is then modifiable, each ApplyOverridesToViews call reuses that transaction instead
    /// of opening its own.
    /// </summary>
    public static void ApplyOverridesToElements(this UIDocument uidoc, IEnumerable<Element> elementList, OverrideGraphicSettings overrideGraphicSettings)
    {
        if (!(uidoc?.IsValidObject ?? false) || !elementList.Any() || overrideGraphicSettings is null) { return; }
        Document doc = elementList.First().Document;
        Transaction transaction = new Transaction(doc);
        if (!doc.IsModifiable) { transaction.Start("Override color for element"); }
        foreach (Element element in elementList)
        {
            ApplyOverridesToViews(uidoc, element, overrideGraphicSettings,false);
        }
        if (transaction.HasStarted()) { transaction.Commit(); }
    }
    /// <summary>
    /// Changes override color of the element in the open views.
    /// </summary>
    public static void ApplyOverridesToViews(this UIDocument uidoc, Element element, OverrideGraphicSettings overrideGraphicSettings, bool duplicateProtection)
    {
        if (!(uidoc?.IsValidObject ?? false) || !(element?.IsValidObject ?? false) || overrideGraphicSettings is null) { return; }
        var uiViews = uidoc.GetOpenUIViews();
        IEnumerable<View> openViews = uiViews.Select(x => (View)element.Document.GetElement(x.ViewId))
                                                 .Where(x => x.IsSupportedView());
        // Returning here, before any transaction starts, avoids an empty commit when no open view
        // qualifies.
        if (!openViews.Any()) { return; }
        var doc = element.Document;
        var transaction = new Transaction(doc);
        if (!doc.IsModifiable) { transaction.Start("Override color for element"); }
        foreach (var view in openViews)
        {
            // A view that rejects the override is skipped silently, and the remaining views are
            // still updated.
            try
            {
                view.SetElementOverrides(element.Id, overrideGraphicSettings);
            }
            catch (Exception)
            {
            }
        }
        if (transaction.HasStarted()) { transaction.Commit(); }
    }
    /// <summary>
    /// View types the program works with; their listed order also serves as the fallback priority.
    /// </summary>
    static HashSet<ViewType> acceptedViewTypes = new HashSet<ViewType>() { ViewType.ThreeD ,
                                                                                        ViewType.FloorPlan ,
                                                                                        ViewType.Section ,
                                                                                        ViewType.CeilingPlan ,
                                                                                        ViewType.AreaPlan ,
                                                                                        ViewType.Elevation,
                                                                                        ViewType.Legend,
                                                                                        ViewType.DraftingView,
                                                                                        ViewType.EngineeringPlan,
                                                                                        ViewType.Detail,
                                                                                        ViewType.Walkthrough};
    /// <summary>
    /// Maps each accepted type to its position in the list, so ThreeD ranks 0, FloorPlan 1 and
    /// Walkthrough 10. Lower values are preferred in GetActiveOrFirstView.
    /// </summary>
    static Dictionary<ViewType, int> viewTypePriorities = acceptedViewTypes.Select((item, index) => (item, index))
                                                                    .ToDictionary(x => x.item, x => x.index);
    /// <summary>
    /// With setForFreeform the shape is set with the default target view type. Otherwise it is set
    /// for PlanOrSection and then AnalyticalOnly, each only where IsValidShape accepts it, so a
    /// shape valid for neither is not set at all. Any exception falls back to the default SetShape.
    /// </summary>
    public static void SetDirectShapeGeometry(this DirectShape element, IList<GeometryObject> theShape, bool setForFreeform)
    {
        if (!(element?.IsValidObject ?? false)) { return; }
        if (setForFreeform) { element.SetShape(theShape); }
        else
        {
            try
            {
                if (element.IsValidShape(theShape, DirectShapeTargetViewType.PlanOrSection)) { element.SetShape(theShape, DirectShapeTargetViewType.PlanOrSection); }
                if (element.IsValidShape(theShape, DirectShapeTargetViewType.AnalyticalOnly)) { element.SetShape(theShape, DirectShapeTargetViewType.AnalyticalOnly); }
            }
            catch (Exception)
            {
                element.SetShape(theShape);
            }
        }
    }
    public static bool IsSameReference(this Reference linkedRef, Reference ref2)
    {
        // References obtained from different operations may not be equal by Reference.Equals,
        // so only the element ids and linked element ids are compared.
        return linkedRef.ElementId.Equals(ref2.ElementId) && linkedRef.LinkedElementId.Equals(ref2.LinkedElementId);
    }
    #region MeshToDMesh3Things
    // ToDMesh, ToIndex3i, ToVector3d and ToXYZ are built as 046's GeometryExtensions.ToDMesh and 055's
    // MeshGeometryExtensions (the same conversions); WithZ and ToPoint as 195's CurveSampling, IsSupportedView
    // as 039's ViewSupport (the same view types).
    #endregion
    public static double Clamp(this double value, double min, double max)
    {
        // Example: Clamp(5, 0, 3) gives 3 and Clamp(-1, 0, 3) gives 0. If min exceeds max, values
        // below min still return min.
        return (value < min) ? min : (value > max) ? max : value;
    }


    /// <summary>
    /// Turns each CurveArray into one CurveLoop, in the same order. CurveLoop.Append throws when a
    /// curve does not continue from the previous one, and such an array is left out without notice,
    /// so the result can be shorter than the input.
    /// </summary>
    public static List<CurveLoop> ToCurveLoops(this CurveArrArray curveArrArray)
    {
        var list = new List<CurveLoop>();
        foreach (CurveArray item in curveArrArray)
        {
            try
            {
                var curveLoop = new CurveLoop();
                foreach (Curve curve in item)
                {
                    curveLoop.Append(curve);
                }
                list.Add(curveLoop);
            }
            catch (Exception) { }
        }
        return list;
    }


    /// <summary>
    /// Lifts a 2D vector into 3D at the given height, 0 by default.
    /// </summary>
    public static Vector3d ToVector3dAtHeight(this Vector2d vector2D, double z=0)
    {
        return new Vector3d(vector2D.x, vector2D.y,z);
    }
    public static Vector2d ToVector2d(this XYZ point)
    {
        return new Vector2d(point.X, point.Y);
    }
    public static Vector2d ToVector2d(this Point3D point)
    {
        return new Vector2d(point.X, point.Y);
    }
    public static XYZ ConvertToXYZ(this Point3D point)
    {
        return new XYZ(point.X, point.Y, point.Z);
    }
    /// <summary>
    /// Places the vector in the Z = 0 plane, so it reverses ToVector2d only for points that already
    /// had Z of 0.
    /// </summary>
    public static XYZ AsXYZ(this Vector2d vector)
    {
        return new XYZ(vector.x, vector.y, 0);
    }
    /// <summary>
    /// The points along the curve, its ends included.
    /// </summary>
    public static IList<XYZ> Points(this Curve curve)
    {
        return curve.Tessellate();
    }
    /// <summary>
    /// No id, the invalid id or id 0: no element.
    /// </summary>
    public static bool IsInvalidOrEmpty(this ElementId id)
    {
        return id == null || id == ElementId.InvalidElementId || id.Value == 0;
    }
    public static bool IsValidWithoutEmpty(this ElementId id)
    {
        return !id.IsInvalidOrEmpty();
    }
    public static Vector2d ToVector2d(this Vector3d vector3d)
    {
        return new Vector2d(vector3d.x, vector3d.y);
    }

    /// <summary>
    /// Takes half the absolute 2D cross product of two edge vectors from V0, so vertex order does
    /// not matter. Example: (0,0), (2,0), (0,2) gives v1 = (2,0) and v2 = (0,2), a cross product of
    /// 4 and an area of 2.
    /// </summary>
    public static double TriangleArea(this Triangle2d triangle2D)
    {
        var v1 = triangle2D.V1 - triangle2D.V0;
        var v2 = triangle2D.V2 - triangle2D.V0;
        var area = 0.5 * Math.Abs(v1.Cross(v2));
        return area;
    }

    public static XYZ NumericsToXYZ (this Vector3 nvector)
    {
        return new XYZ(nvector.X, nvector.Y, nvector.Z);
    }
    /// <summary>
    /// Narrows each coordinate to float, so values beyond about seven significant digits lose
    /// precision.
    /// </summary>
    public static Vector3 ToNumericsVector3(this XYZ nvector)
    {
        return new Vector3((float)nvector.X, (float)nvector.Y, (float)nvector.Z);
    }

    /// <summary>
    /// Rotates the vector in the XY plane by angle radians about a Z-parallel line through the
    /// point axis, which is the centre point of Matrix4x4.CreateRotationZ. Only the X and Y of axis
    /// affect the result. The work is done in float, so the result has single precision.
    /// </summary>
    public static Vector2d RotateAroundZ(this Vector2d vector, XYZ axis, double angle)
    {
        Matrix4x4 rotationMatrix = Matrix4x4.CreateRotationZ((float)angle, axis.ToNumericsVector3());
        Vector3 v = Vector3.Transform(new Vector3((float)vector.x, (float)vector.y, 0), rotationMatrix);
        Vector2d rotatedVector = new Vector2d(v.X, v.Y);

        return rotatedVector;
    }

    /// <summary>
    /// Example: 180 gives π and 90 gives π/2.
    /// </summary>
    public static double ToRadians(this double angle)
    {
        return (angle * Math.PI) / 180;
    }
    /// <summary>
    /// Example: π gives 180.
    /// </summary>
    public static double ToDegrees(this double angle)
    {
        return 180 / Math.PI * angle;
    }

    /// <summary>
    /// Shuffles the array in place with the Fisher–Yates method, walking n down from the end and
    /// swapping each slot with a random slot at or before it. The same array instance is returned,
    /// and a new Random is created on each call.
    /// </summary>
    public static int[] Shuffle(this int[] array)
    {
        Random rnd = new Random();
        for (int n = array.Length - 1; n >= 1; --n)
        {
            int k = rnd.Next(n + 1);
            // Swap
            int tmp = array[k];
            array[k] = array[n];
            array[n] = tmp;
        }
        return array;
    }

    /// <summary>
    /// Returns the smaller plan extent of the symbol, cached per symbol id; an invalid symbol gives
    /// 0 and is not cached. It tries the cached value first, then the IFC exporter's minimum symbol
    /// width if that exceeds UnitConstants.Precision, and finally measures a temporary instance.
    /// </summary>
    public static double GetSymbolWidth(this FamilySymbol symbol)
    {
        if (!(symbol?.IsValidObject ?? false))
            return 0;
        if (ScatterState.elementScaleFactors.TryGetValue(symbol.Id, out double length))
            return length;
        try
        {
            double width = Autodesk.Revit.DB.IFC.ExporterIFCUtils.GetMinSymbolWidth(symbol);
            // A width at or below the precision is treated as unusable, so control falls through
            // to the measurement.
            if (width > UnitConstants.Precision)
            {
                if (!ScatterState.elementScaleFactors.TryGetValue(symbol.Id, out _))
                {
                    ScatterState.elementScaleFactors?.Add(symbol.Id, width);
                }
                return width;
            }
        }
        catch (Exception)
        {
        }
        Document doc = symbol.Document;
        BoundingBoxXYZ boundingBox = null;
        Transaction transaction = new Transaction(doc);
        // The temporary instance exists only inside this transaction, which is rolled back below
        // so the model is not changed. If a caller's transaction is already running, the instance
        // is made inside a sub-transaction that is rolled back instead.
        SubTransaction subTransaction = null;
        if (!doc.IsModifiable)
            transaction.Start(ConstantPool.adp(469154961));
        else
        {
            subTransaction = new SubTransaction(doc);
            // A failure to start the sub-transaction is ignored, and the later HasStarted check
            // then skips its rollback.
            try { subTransaction.Start(); } catch (Exception) { }
        }
        try
        {
            // An inactive symbol must be activated before an instance can be created from it, and
            // the regeneration lets the activation take effect.
            if (!symbol.IsActive)
            {
                symbol.Activate();
                doc?.Regenerate();
            }
            // The instance is placed at the origin with no level; only its extent matters, since
            // it is rolled back afterwards.
            FamilyInstance instance = doc.Create.NewFamilyInstance(XYZ.Zero, symbol, level: null, StructuralType.NonStructural);
            doc?.Regenerate();
            var uidoc = new UIDocument(doc);
            if (uidoc?.ActiveGraphicalView?.IsValidObject ?? false)
            {
                try
                {
                    // Bounding box sources are tried from most to least specific: view-dependent
                    // geometry in the active view, then all geometry including non-visible
                    // objects, then the element bounding box in the active view, then its model
                    // bounding box.
                    var inst_geo = instance.get_Geometry(new Options()
                    {
                        ComputeReferences = true,
                        IncludeNonVisibleObjects = false,
                        View = uidoc.ActiveGraphicalView,
                    });
                    if (inst_geo == null)
                        inst_geo = instance.get_Geometry(new Options()
                        {
                            ComputeReferences = true,
                            IncludeNonVisibleObjects = true,
                        });
                    if (inst_geo != null)
                        boundingBox = inst_geo.GetBoundingBox();
                }
                catch (Exception)
                {
                }
            }
            try
            {
                if (boundingBox == null)
                    boundingBox = instance.get_BoundingBox(uidoc.ActiveGraphicalView);
                if (boundingBox == null)
                    boundingBox = instance.get_BoundingBox(null);
            }
            catch (Exception)
            {
            }
        }
        catch (Exception)
        {
            ;
        }
        // These rollbacks discard the temporary instance and any symbol activation. Only the
        // transaction or sub-transaction started here can be rolled back.
        if (transaction.HasStarted())
            transaction.RollBack();
        if (subTransaction?.HasStarted() ?? false)
            subTransaction.RollBack();
        // Starts at UnitConstants.MinimumSize, so a failed measurement still yields a usable
        // width.
        double min_width = UnitConstants.MinimumSize;
        if (boundingBox != null)
        {
            // Corners are mapped through the box's transform into model coordinates before the
            // extents are taken.
            XYZ min = boundingBox.Transform.OfPoint(boundingBox.Min);
            XYZ max = boundingBox.Transform.OfPoint(boundingBox.Max);
            double w1 = Math.Abs(max.X - min.X);
            double w2 = Math.Abs(max.Y - min.Y);
            // The narrower of the X and Y extents is the width, and Z is ignored. Example: a 2 by
            // 0.5 box gives 0.5, which is raised to MinimumSize if it is smaller.
            min_width = Math.Min(w1, w2);
            if (min_width < UnitConstants.MinimumSize)
            {
                min_width = UnitConstants.MinimumSize;
            }
        }
        // The measured width is cached, so later calls for this symbol skip the temporary
        // instance.
        if (!ScatterState.elementScaleFactors.TryGetValue(symbol.Id, out _))
        {
            ScatterState.elementScaleFactors?.Add(symbol.Id, min_width);
        }
        return min_width;
    }

    /// <summary>
    /// A numeric string is parsed directly as an id, without checking that the element exists. Any
    /// other string is looked up in doc as a unique id. On failure typeId is null and false is
    /// returned.
    /// </summary>
    public static bool TryParseElementId(this string str, Document doc, out ElementId typeId)
    {
        if (ElementId.TryParse(str, out typeId))
            return true;
        try
        {
            if (doc?.IsValidObject ?? false)
            {
                var element = doc.GetElement(str);
                if (element?.IsValidObject ?? false)
                {
                    typeId = element.Id;
                    return true;
                }
            }
        }
        catch (Exception)
        {
        }

        typeId = null;
        return false;
    }

    /// <summary>
    /// Prefers the first supported view among the open UI views, in the order GetOpenUIViews
    /// reports them. If none qualifies, it falls back to the document's supported views ordered by
    /// viewTypePriorities, so a 3D view beats a floor plan. Returns null for an invalid document or
    /// when there is no supported view.
    /// </summary>
    public static View GetActiveOrFirstView(this UIDocument _uiDoc)
    {
        if (!_uiDoc?.IsValidObject ?? true)
            return null;
        var uiViews = _uiDoc.GetOpenUIViews();
        IEnumerable<View> openViews = uiViews.Select(x => _uiDoc.Document.GetElement(x.ViewId))
                                                 .Cast<View>()
                                                 .Where(x => x.IsSupportedView());
        View check_view = openViews.FirstOrDefault();
        if (check_view == null)
        {
            IOrderedEnumerable<View> views = new FilteredElementCollector(_uiDoc.Document)
                .OfClass(typeof(View))
                .Cast<View>()
                .Where(x => x.IsSupportedView())
                .OrderBy(x => viewTypePriorities[x.ViewType]);
            check_view = views.FirstOrDefault();
        }
        return check_view;
    }
    /// <summary>
    /// Replaces the active view only when there is no active graphical view or the current one is
    /// not supported. Any exception from switching views is swallowed, leaving the current view in
    /// place.
    /// </summary>
    public static void EnsureActiveView(this UIDocument _uiDoc)
    {
        try
        {
            if (!_uiDoc?.IsValidObject ?? true)
                return;
            if (!(_uiDoc?.ActiveGraphicalView?.IsSupportedView() ?? false))
            {
                _uiDoc.ActiveView = _uiDoc.GetActiveOrFirstView();
            }
        }
        catch (Exception)
        {
        }
    }
    /// <summary>
    /// Does nothing below version 2021. Otherwise it finds a non-public instance property of
    /// DirectShapeOptions by reflection, sets it to 1 or 0 from value, and writes the options back.
    /// If the property is not found, the options are written back unchanged.
    /// </summary>
    public static void SetDirectShapeOptionAsInt(this DirectShape ds, bool value)
    {
        if (int.Parse(ds.Document.Application.VersionNumber) < 2021)
            return;
        var options = ds.GetOptions();
        if (options == null)
            return;
        var prop = typeof(DirectShapeOptions).GetProperty(ConstantPool.adp(469154995),
                                                                    System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        Transaction transaction = new Transaction(ds.Document);
        if (!ds.Document.IsModifiable)
            transaction.Start(ConstantPool.adp(469154984));
        try
        {
            prop?.SetValue(options, Convert.ToInt32(value));
            ds?.SetOptions(options);
        }
        catch (Exception) { }
        if (transaction.HasStarted())
            transaction.Commit();
    }
    /// <summary>
    /// Same as SetDirectShapeOptionAsInt, except the reflected property receives the bool itself.
    /// </summary>
    public static void SetDirectShapeOptionAsBool(this DirectShape ds, bool value)
    {
        if (int.Parse(ds.Document.Application.VersionNumber) < 2021)
            return;
        var options = ds.GetOptions();
        if (options == null)
            return;
        var prop = typeof(DirectShapeOptions).GetProperty(ConstantPool.adp(469154882),
                                                                    System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        Transaction transaction = new Transaction(ds.Document);
        if (!ds.Document.IsModifiable)
            transaction.Start(ConstantPool.adp(469154933));
        // Errors from setting or writing the options are swallowed, and a transaction started here
        // is still committed.
        try
        {
            prop?.SetValue(options, value);
            ds?.SetOptions(options);
        }
        catch (Exception) { }
        if (transaction.HasStarted())
            transaction.Commit();
    }

}
