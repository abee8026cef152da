/*
 * Static extension helpers for a Revit add-in that work with walls, curves, faces, solids, points
 * and element ids. Many helpers wrap Revit curves and walls in the iCurve type and compare points
 * in plan by rounding X and Y to a number of decimals, ignoring Z; these comparisons drive
 * endpoint tests, touch classification between curves and profile sorting. Methods that change the
 * model create a VTransaction with the caller's useTransaction flag, then start it, make the
 * change and commit. Other helpers join ids, strings and points into "@"-separated text, parse
 * strings into numbers, points and element ids, and keep settings in the current user's registry
 * hive.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.Architecture;

public static partial class GeometryHelpers
{
    /// <summary>
    /// Builds a new XYZ from p's X and Y with the given Z; ProjectToZeroPlane and SetZValue are
    /// built on it.
    /// </summary>
    public static XYZ CopyWithZ(XYZ p, double Z)
    {
        var pnt = new XYZ(p.X, p.Y, Z);
        return pnt;
    }

    /// <summary>
    /// Drops a point onto the Z = 0 plane so that later distances and comparisons measure plan
    /// position only, e.g. (3, 4, 7) becomes (3, 4, 0).
    /// </summary>
    public static XYZ ProjectToZeroPlane(XYZ p)
    {
        return CopyWithZ(p, 0);
    }

    /// <summary>
    /// Extension form of ProjectToZeroPlane, used in chained calls such as
    /// prof[i].ProjectToZeroPlaneThis().
    /// </summary>
    public static XYZ ProjectToZeroPlaneThis(this XYZ p)
    {
        XYZ pz = CopyWithZ(p, 0);
        return pz;
    }

    /// <summary>
    /// Extension form of CopyWithZ: keeps p's plan position and takes the height from Z.
    /// </summary>
    public static XYZ SetZValue(this XYZ p, double Z)
    {
        XYZ pz = CopyWithZ(p, Z);
        return pz;
    }

    /// <summary>
    /// Gives the same result as the Curve overload of ToiCurve: an iCurve made from C with null as
    /// its second constructor argument.
    /// </summary>
    public static iCurve WrapCurve(Curve C)
    {
        var s = new iCurve(C, null);
        return s;
    }

    /// <summary>
    /// True when p matches either end of iCrvZ0 in plan. X and Y are rounded to znak decimals and
    /// compared exactly, and XYCompare never looks at Z, so the heights of p and the curve do not
    /// affect the result.
    /// </summary>
    public static bool IsEndpoint(XYZ p, iCurve iCrvZ0, int znak = 10)
    {
        XYZ pz = ProjectToZeroPlane(p);
        bool bl = XYCompare(pz, iCrvZ0.StartPoint(), znak) || XYCompare(pz, iCrvZ0.EndPoint(), znak);
        return bl;
    }

    /// <summary>
    /// Returns three points in order: start, middle and end of the wall's iCurve. Start and end are
    /// read straight from the wrapped Curve (GetEndPoint 0 and 1), not through
    /// iCurve.StartPoint/EndPoint.
    /// </summary>
    public static List<XYZ> GetThreeWallPoint(this Wall wall)
    {
        var lst = new List<XYZ>();
        iCurve iC = wall.ToiCurve();
        lst.Add(iC.StartPointFn());
        lst.Add(iC.MidPoint());
        lst.Add(iC.EndPointFn());
        return lst;
    }

    /// <summary>
    /// Finds the free start of a chain of walls. With one wall it is that wall's start. Otherwise
    /// it takes whichever end of the first wall is farther from the second wall's curve. Example:
    /// wall 0 runs (0,0)–(10,0) and wall 1 starts at (10,0); the distances are 10 and 0, so (0,0)
    /// is returned. An empty list throws on walls[0].
    /// </summary>
    public static XYZ GetStartPoint(List<Wall> walls)
    {
        if (walls.Count == 1)
        {
            return walls[0].ToiCurve().StartPoint();
        }
        XYZ f1 = walls[0].ToiCurve().StartPoint();
        XYZ f2 = walls[0].ToiCurve().EndPoint();
        iCurve l2 = walls[1].ToiCurve();
        // Only a strictly greater distance selects the start point; equal distances return the end
        // point f2.
        if (l2.Distance(f1) > l2.Distance(f2))
        {
            return f1;
        }
        return f2;
    }

    /// <summary>
    /// Mirror of GetStartPoint for the other end of the chain: picks the end of the last wall that
    /// lies farther from the second-to-last wall's curve, or the end point when only one wall is
    /// given.
    /// </summary>
    public static XYZ GetEndPoint(List<Wall> walls)
    {
        if (walls.Count == 1)
        {
            return walls[0].ToiCurve().EndPoint();
        }
        XYZ f1 = walls[walls.Count - 1].ToiCurve().StartPoint();
        XYZ f2 = walls[walls.Count - 1].ToiCurve().EndPoint();
        iCurve l2 = walls[walls.Count - 2].ToiCurve();
        if (l2.Distance(f1) > l2.Distance(f2))
        {
            return f1;
        }
        return f2;
    }

    # region Вспомогательные функции

    /// <summary> Установка метода, подавляющего предупреждения. </summary>
    public static void SetSwallowOption(this Transaction trans)
    {
        // The options object is read, given a WarningSwallower as its failures preprocessor, and
        // written back with SetFailureHandlingOptions so the transaction uses it. Call this after
        // creating the transaction and before it commits.
        FailureHandlingOptions failOpt = trans.GetFailureHandlingOptions();
        failOpt.SetFailuresPreprocessor(new WarningSwallower());
        trans.SetFailureHandlingOptions(failOpt);
    }

    /// <summary>
    /// Renames only the family's first type, the first id from GetFamilySymbolIds; any other types
    /// keep their names. A family with no types throws on idsc[0].
    /// </summary>
    public static void RenameFamilySymbol(this Family family, string value, bool useTransaction = true)
    {
        Document doc = family.Document;
        List<ElementId> idsc = family.GetFamilySymbolIds().Cast<ElementId>().ToList();

        VTransaction tg = new VTransaction(doc, "RenameFamilySymbol", useTransaction);
        tg.Start();

        // Setting Name changes the document, so the VTransaction has to be started before this
        // line.
        doc.GetElement(idsc[0]).Name = value;
        tg.Commit();
    }

    /// <summary>
    /// Creates a Generic Model DirectShape whose only geometry is the given solid. The new element
    /// is not returned; callers that need it must collect it from the document.
    /// </summary>
    public static void CreateDirectShape(this Solid solid, Document doc, bool useTransaction = true)
    {
        IList<GeometryObject> lst = new List<GeometryObject>();
        lst.Add(solid);

        VTransaction v = new VTransaction(doc, "CreateDirectShape", useTransaction);
        v.Start();

        // The category is passed as the ElementId of BuiltInCategory.OST_GenericModel.
        DirectShape ds = DirectShape.CreateElement(doc, new ElementId(BuiltInCategory.OST_GenericModel));
        ds.SetShape(lst);

        v.Commit();
    }

    /// <summary>
    /// Turns a solid into a void inside a family document. fdoc must be a family document, because
    /// OwnerFamily is read from it. The same fdoc is returned, so the call can be chained, for
    /// example after GetFamilyDocument.
    /// </summary>
    public static Document CreateVoid(this Solid solid, Document fdoc, bool useTransaction = true)
    {
        VTransaction tv = new VTransaction(fdoc, "CreateVoid", useTransaction);
        tv.Start();

        // The element must exist before its ELEMENT_IS_CUTTING parameter can be set further down.
        FreeFormElement createdElement = FreeFormElement.Create(fdoc, solid);

        Family family = fdoc.OwnerFamily;
        // Two settings are made: the family is allowed to be cut by voids, and the new free-form
        // element is marked as cutting. Both are set to 1 (true).
        family.get_Parameter(BuiltInParameter.FAMILY_ALLOW_CUT_WITH_VOIDS).Set(1);
        createdElement.get_Parameter(BuiltInParameter.ELEMENT_IS_CUTTING).Set(1);

        tv.Commit();
        return fdoc;
    }

    /// <summary>
    /// Accepts only straight iCurves (isLine) and throws for any other curve. MakeUnbound is
    /// applied to the clone, not to iC, and the result is cast back to iCurve.
    /// </summary>
    public static iCurve MakeUnboundClone(this iCurve iC)
    {
        if (iC.isLine() == false)
        {
            throw new Exception("vqDQGISqgdHE9qSBB");
        }
        iCurve iCC = (iCurve)iC.Clone();
        iCC = (iCurve)iCC.MakeUnbound();
        return iCC;
    }

    public static ElementId GetAnyMaterial(this Document doc)
    {
        // Returns the id of whichever Material the collector yields first; the Where(1 == 1)
        // filter keeps every element. First() throws InvalidOperationException when the document
        // has no materials.
        Element elem = new FilteredElementCollector(doc)
            .OfClass(typeof(Material))
            .ToElements()
            .Cast<Material>()
            .Where(q => 1 == 1)
            .First();
        return elem.Id;
    }

    public static void EraseSchemaAndAllEntities(Document doc, string sGuid, bool useTransaction = true)
    {
        VTransaction v = new VTransaction(doc, "EraseSchemaAndAllEntities", useTransaction);
        v.Start();

        // new Guid throws FormatException when sGuid is not a well-formed GUID string.
        Schema schema1 = Schema.Lookup(new Guid(sGuid));
        doc.EraseSchemaAndAllEntities(schema1);

        v.Commit();
    }


    /// <summary>
    /// Функция поиска пересечения между линией и плоскостью
    /// </summary>
    /// <param name="line">Линия</param>
    /// <param name="plane">Плоскость</param>
    /// <param name="lineParameter">Параметр пересечения. 0, если отрезок на стороне N плоскости, 1 - если на стороне N+1</param>
    /// <returns></returns>
    public static XYZ LinePlaneIntersection(Line line, Plane plane, out double lineParameter)
    {
        // lineParameter is the signed distance from the line's first endpoint, measured along its
        // unit direction, to the hit point. It is not limited to the bound segment: a plane beyond
        // either end still gives a point, with a parameter below 0 or above the line length.
        var planeNormal = plane.Normal;
        var planePoint = plane.Origin;
        var linePoint1 = line.GetEndPoint(0);
        var lineDir = (line.GetEndPoint(1) - linePoint1).Normalize();

        //Проверяем не паралельны ли по направлению плоскость и линия
        if (IsZero(planeNormal.DotProduct(lineDir), 1e-9))
        {
            // A direction within 1e-9 of perpendicular to the normal counts as parallel. That
            // includes a line lying in the plane. Callers must check for null and NaN.
            lineParameter = double.NaN;
            return null; // Они параллельны - нет пересечений      
        }

        //Находим растояние от изначальной точки вдоль линии до точки пересения, построив прямоугольный треугольник
        lineParameter = (planeNormal.DotProduct(planePoint) - planeNormal.DotProduct(linePoint1))
            / planeNormal.DotProduct(lineDir);
        // Example: a line from (0,0,0) to (0,0,10) and a plane with origin (0,0,4) and normal
        // (0,0,1). The dot product with the direction is 1, so the parameter is (4 − 0) / 1 = 4
        // and the point is (0,0,4). A plane at z = 15 would give 15.
        return linePoint1 + lineParameter * lineDir;
    }

    /// <summary>
    /// The comparison is strict: |a| equal to the tolerance counts as non-zero.
    /// </summary>
    public static bool IsZero(double a, double tolerance = 1e-9)
    {
        return tolerance > Math.Abs(a);
    }

    /// <summary>
    /// Swaps Y and Z and keeps X, e.g. (1, 2, 3) becomes (1, 3, 2).
    /// </summary>
    public static XYZ YZChange(this XYZ p)
    {
        return new XYZ(p.X, p.Z, p.Y);
    }

    /// <summary>Получение геометрии Mesh</summary>
    public static Mesh GetMesh(this DirectShape ds)
    {
        // Returns the first Mesh among the top-level geometry objects, or null when there is none.
        // Objects nested inside a GeometryInstance are not searched.
        Options opt = new Options();
        opt.ComputeReferences = true;
        foreach (GeometryObject o in ds.get_Geometry(opt))
        {
            Mesh msh = o as Mesh;
            if (msh != null) return msh;
        }
        return null;
    }

    /// <summary>Получение геометрии Solid.</summary>
    public static Solid GetSolid(this DirectShape ds)
    {
        // Same search as GetMesh, but for a Solid, and it throws when none is found. Any Solid
        // object is accepted, with no check on its volume or faces.
        Options opt = new Options();
        opt.ComputeReferences = true;
        foreach (GeometryObject o in ds.get_Geometry(opt))
        {
            Solid solid = o as Solid;
            if (solid != null) return solid;
        }
        throw new Exception("b8yVaL1W3UC5zjAT3");
    }

    /// <summary>Получение геометрии Solid.</summary>
    public static bool TryGetSolid(this DirectShape ds, out Solid geomSolid)
    {
        // Non-throwing form of GetSolid for a DirectShape. It returns false when the element has
        // no geometry or no Solid. On false, geomSolid is always null, because each loop step
        // overwrites it with the result of the as-cast.
        geomSolid = null;
        Options opt = new Options();
        opt.ComputeReferences = true;
        GeometryElement geomElement = ds.get_Geometry(opt);
        if (geomElement == null) return false;
        foreach (GeometryObject geomObj in geomElement)
        {
            // The as-cast gives null for non-solid objects, so the loop keeps going until a Solid
            // appears.
            geomSolid = geomObj as Solid;
            if (geomSolid != null) return true; // we found the shape
        }
        return false;
    }

    /// <summary>
    /// Takes the wall's first top-level Solid and throws a plain Exception when there is none. Some
    /// other wall helpers return empty lists in that case.
    /// </summary>
    public static Solid GetSolid(this Wall wall)
    {
        Options opt = new Options();
        opt.ComputeReferences = true;
        foreach (GeometryObject gmtOb in wall.get_Geometry(opt))
        {
            Solid solid = gmtOb as Solid;
            if (solid != null) return solid;
        }
        throw new Exception();
    }

    /// <summary>
    /// Collects every top-level Solid in enumeration order. It returns an empty list rather than
    /// null when there are none.
    /// </summary>
    public static List<Solid> GetSolids(this GeometryElement ge)
    {
        List<Solid> lstSolids = new List<Solid>();

        foreach (GeometryObject geom in ge)
        {
            Solid solid = geom as Solid;
            if (solid != null)
            {
                lstSolids.Add(solid);
            }
        }
        return lstSolids;
    }

    /// <summary>
    /// Returns the faces of the wall's first Solid only. When the wall has no solid the list is
    /// simply empty; GetSolid(Wall) throws in the same case.
    /// </summary>
    public static List<Face> GetFaces(this Wall wall)
    {
        var lstFaceWall = new List<Face>();
        Options opt = new Options();
        opt.ComputeReferences = true;
        foreach (GeometryObject gmtOb in wall.get_Geometry(opt))
        {
            Solid solid = gmtOb as Solid;
            if (solid != null)
            {
                foreach (Face f in solid.Faces)
                {
                    lstFaceWall.Add(f);
                }
                // Stopping here means later solids of the wall never add faces.
                break; // we found the Solid
            }
        }
        return lstFaceWall;
    }

    /// <summary>
    /// Copies the solid's FaceArray into a List so LINQ and indexing can be used on the faces.
    /// </summary>
    public static List<Face> GetFaces(this Solid solid)
    {
        var lstFaceWall = new List<Face>();
        foreach (Face f in solid.Faces)
        {
            lstFaceWall.Add(f);
        }
        return lstFaceWall;
    }

    /// <summary>
    /// Same first-solid pattern as GetFaces(Wall), collecting edges instead. An empty list means no
    /// solid was found.
    /// </summary>
    public static List<Edge> GetEdges(this Wall wall)
    {
        var lstEdgesWall = new List<Edge>();
        Options opt = new Options();
        opt.ComputeReferences = true;
        foreach (GeometryObject gmtOb in wall.get_Geometry(opt))
        {
            Solid solid = gmtOb as Solid;
            if (solid != null)
            {
                foreach (Edge eg in solid.Edges)
                {
                    lstEdgesWall.Add(eg);
                }
                break; // we found the Solid
            }
        }
        return lstEdgesWall;
    }

    # endregion

    /// <summary>
    /// iC --> iCrvZ0 = 2D
    /// </summary>
    /// <param name="iC">2D</param>
    /// <param name="iCrvZ0">3D</param>
    /// <returns></returns>
    public static iCurve ProjectCurveTo2D(iCurve iC, iCurve iCrvZ0, double OffsetX = 0)
    {
        // Passes iC's curve, the reference curve iCrvZ0 and OffsetX to CurveLengths.ConformCurve,
        // with false as its last argument, and wraps the returned Curve in a new iCurve.
        var iC2D = WrapCurve(CurveLengths.ConformCurve(iC.C, iCrvZ0.C, OffsetX, false));
        return iC2D;
    }

    //Конвертация 3д в 2д профиля
    public static List<XYZ> ProjectProfileTo2D(List<XYZ> prof, iCurve iCrvZ0, double OffsetX = 0)
    {
        // Produces one output point per profile point, in the same order. Each point is turned
        // into a flat segment, the segment is converted with ProjectCurveTo2D against iCrvZ0, one
        // end of the result is kept, and that end gets the original point's height back from lstZ.
        // An empty profile returns an empty list, because the loop body never runs.
        double eps = 0.000001;
        List<double> lstZ = prof.Select(q => q.Z).ToList();
        List<XYZ> res = new List<XYZ>();
        for (int i = 0; i < prof.Count; i++)
        {
            bool IsClosedCurve = false;
            XYZ p0;
            XYZ p1;
            // Two points count as separate when they are more than eps (1e-6) apart in plan. A
            // point separate from the last point gives a segment from itself to the last point,
            // and the start of the converted segment is kept. Otherwise, as for the last point
            // itself, the segment runs from the first point to this point and its end is kept.
            if (prof[i].ProjectToZeroPlaneThis().DistanceTo(prof.LastElem().ProjectToZeroPlaneThis()) > eps)
            {
                p0 = Clone(prof[i]).ProjectToZeroPlaneThis();
                p1 = Clone(prof.LastElem()).ProjectToZeroPlaneThis();
                IsClosedCurve = true;
            }
            else
            {
                p0 = Clone(prof[0]).ProjectToZeroPlaneThis();
                p1 = Clone(prof[i]).ProjectToZeroPlaneThis();
            }
            // The segment is built from the flattened copies and carries iCrvZ0 and 0.001 as its
            // remaining constructor arguments.
            iCurve iCrvNew = new iCurve(p0, p1, iCrvZ0, 0.001);
            iCurve iC2D = ProjectCurveTo2D(iCrvNew, iCrvZ0, OffsetX);
            if (IsClosedCurve)
            {
                // The height is restored from the original profile because p0 and p1 were
                // flattened to Z = 0 before the conversion.
                res.Add(CopyWithZ(iC2D.StartPoint(), lstZ[i]));
            }
            else
            {
                res.Add(CopyWithZ(iC2D.EndPoint(), lstZ[i]));
            }
        }
        return res;
    }

    /// <summary>
    /// Forwards the document and both points to DistanceChecks.IsBeyondTolerance and returns its
    /// answer unchanged.
    /// </summary>
    public static bool isTolerance(Document doc, XYZ p0, XYZ p1)
    {
        return DistanceChecks.IsBeyondTolerance(doc, p0, p1);
    }

    /// <summary>
    /// Measures how far a plan point lies along the reference curve: the length of an iCurve from
    /// the curve's start to p, built on iCrvZ0.
    /// </summary>
    public static double GetLengthByCurve(Document doc, XYZ p, iCurve iCrvZ0)
    {
        p = ProjectToZeroPlane(p);

        iCrvZ0 = iCrvZ0.iCurveUp();

        // When isTolerance reports false for the curve start and p, the result is 0 and no curve
        // is built.
        if (isTolerance(doc, iCrvZ0.StartPoint(), p) == false)
        {
            return 0;
        }

        double d = new iCurve(iCrvZ0.StartPoint(), p, iCrvZ0, eps: 0.001).Length();
        return d;
    }

    public enum Trend { Flat, Increases, Decreases }

    /// <summary>
    /// Compares the two heights exactly, with no tolerance, so even a tiny floating-point
    /// difference gives Increases or Decreases instead of Flat.
    /// </summary>
    public static Trend GetTrend(XYZ p0, XYZ p1)
    {
        if (p0.Z < p1.Z)
        {
            return Trend.Increases;
        }
        else if (p0.Z > p1.Z)
        {
            return Trend.Decreases;
        }
        else
        {
            return Trend.Flat;
        }
    }

    /// <summary>
    /// The step h divides the curve length by the rounded number of segments, so the segments come
    /// out equal and close to SegmentLenth. Example: length 10 and segment 3 give 10/3 ≈ 3.33,
    /// which rounds to 3, so h ≈ 3.333. Math.Round rounds halves to even: length 5 and segment 2
    /// give 2.5, which rounds to 2, so h = 2.5. When the length is under half of SegmentLenth the
    /// count rounds to 0 and h becomes infinite.
    /// </summary>
    public static List<XYZ> MagicTessellateEqualSegment(iCurve iC, double SegmentLenth)
    {
        //calc
        double h = iC.Length() / Math.Round(iC.Length() / SegmentLenth);
        var lst = iC.MagicTessellate(h);

        //correction
        //если в конце, два сегмента - неравной длины
        if (lst.Count >= 3)
        {
            // Compares the plan lengths of the last two segments produced by MagicTessellate. This
            // check needs at least three points.
            double dist12 = ProjectToZeroPlane(lst.PrevPrevLastElem()).DistanceTo(ProjectToZeroPlane(lst.PrevLastElem()));
            double dist23 = ProjectToZeroPlane(lst.PrevLastElem()).DistanceTo(ProjectToZeroPlane(lst.LastElem()));
            // Example: last gaps of 3.33 and 1.67 differ by more than 0.001, so the midpoint of
            // the last gap is inserted before the final point. Only this one correction is made,
            // even if earlier segments are also unequal.
            if (Math.Abs(dist12 - dist23) > 0.001)
            {
                // The midpoint is taken between the flattened last two points, so its height comes
                // from that flat segment and not from the original points.
                XYZ mid = new iCurve(ProjectToZeroPlane(lst[lst.Count - 2]), ProjectToZeroPlane(lst[lst.Count - 1]), (Document)null, eps: 0.0001).MidPoint();
                lst.Insert(lst.Count - 1, mid);
            }
        }
        return lst;
    }

    // InstanceStorageSaver's names: the second curve meets the first one's start, by its end (start)
    // or by its own start (overlap).
    public enum TouchPlaceValue { EndToStart, EndToEnd, StartToEnd, StartToStart, noConnect,
        /// <summary>
        /// Each extra name is an alias for one of the five base values. NONE, NoTouch, NotTouch,
        /// chainBreak and non all equal noConnect, so they compare equal; a switch cannot list two
        /// aliases of the same value as separate cases.
        /// </summary>
        EndStart = EndToStart, EndEnd = EndToEnd, StartEnd = StartToEnd, StartStart = StartToStart, NONE = noConnect, NoTouch = noConnect, NotTouch = noConnect, chainBreak = noConnect,
        non = noConnect, start = StartToEnd, overlap = StartToStart }; //Где точки соприкосновения

    /// <summary>
    /// Extension form of TouchPlace. It passes the two curves and digit to the static overload.
    /// </summary>
    public static TouchPlaceValue TouchPlace(this iCurve iCurve1, iCurve iCurve2, int digit = 3, bool noLog = false)
    {
        // The noLog parameter exists only to separate this extension overload from the static one
        // below, and it is ignored.
        return TouchPlace(iCurve1, iCurve2, digit);
    }

    public static TouchPlaceValue TouchPlace(iCurve iCurve1, iCurve iCurve2, int digit)
    {
        // The four end pairings are tested in a fixed order, and the first match wins. Two curves
        // that touch at both ends, such as a closed pair, are therefore reported as EndToStart.
        // Points are compared in plan after rounding to digit decimals.
        if (XYCompare(iCurve1.EndPoint(), iCurve2.StartPoint(), digit))
            return TouchPlaceValue.EndToStart;
        if (XYCompare(iCurve1.EndPoint(), iCurve2.EndPoint(), digit))
            return TouchPlaceValue.EndToEnd;
        if (XYCompare(iCurve1.StartPoint(), iCurve2.EndPoint(), digit))
            return TouchPlaceValue.StartToEnd;
        if (XYCompare(iCurve1.StartPoint(), iCurve2.StartPoint(), digit))
            return TouchPlaceValue.StartToStart;
        return TouchPlaceValue.noConnect;
    }

    public static TouchPlaceValue TouchPlaceByMinDistance(iCurve iCurve1, iCurve iCurve2)
    {
        TouchPlaceValue touchPlaceValue;
        // Unlike TouchPlace, the distances here are full 3D distances with no tolerance. The
        // closest end pair is returned, so noConnect is never produced.
        double dist = iCurve1.EndPoint().DistanceTo(iCurve2.StartPoint());
        touchPlaceValue = TouchPlaceValue.EndToStart;
        double dist2 = iCurve1.EndPoint().DistanceTo(iCurve2.EndPoint());
        // The strict < keeps the earlier pairing on ties, in the order EndToStart, EndToEnd,
        // StartToEnd, StartToStart.
        if (dist2 < dist)
        {
            touchPlaceValue = TouchPlaceValue.EndToEnd;
            dist = dist2;
        }
        dist2 = iCurve1.StartPoint().DistanceTo(iCurve2.EndPoint());
        if (dist2 < dist)
        {
            touchPlaceValue = TouchPlaceValue.StartToEnd;
            dist = dist2;
        }
        dist2 = iCurve1.StartPoint().DistanceTo(iCurve2.StartPoint());
        if (dist2 < dist)
        {
            touchPlaceValue = TouchPlaceValue.StartToStart;
            dist = dist2;
        }
        return touchPlaceValue;
    }

    /// <summary>
    /// prof будет отсортирован в соответствии с iC и возвращен
    /// </summary>
    public static List<XYZ> SortPointsByCurve(this List<XYZ> prof, iCurve iC)
    {
        //как линия
        if (iC.isLine())
        {
            // For a straight curve, points are ordered by their plan distance from the curve's
            // start. OrderBy is stable, so points at equal distance keep their input order. A new
            // list is returned; prof itself keeps its order.
            XYZ wallStart = GeometryHelpers.ProjectToZeroPlaneThis(iC.StartPoint());
            var sortedm = prof
                .Select(u => new
                {
                    xyz = u,
                    dist = wallStart.DistanceTo(GeometryHelpers.ProjectToZeroPlaneThis(u))
                })
                .ToList()
                .OrderBy(u => u.dist)
                .ToList()
                .Select(u => u.xyz)
                .ToList();
            return sortedm;
        }
        //как кривая
        List<XYZ> d3ToD2 = GeometryHelpers.ProjectProfileTo2D(prof, iC);
        var sortedc = prof
            .Select((u, i) => new
            {
                xyz = u,
                a = d3ToD2[i]
            })
            .ToList()
            .OrderBy(u => u.a.X)
            .ToList()
            .Select(u => u.xyz)
            .ToList();

        return sortedc;
    }

    public static XYZ StartPointFn(this iCurve iC)
    {
        // Reads endpoint 0 straight from the wrapped Curve, bypassing iCurve.StartPoint.
        // EndPointFn below does the same for endpoint 1.
        return iC.C.GetEndPoint(0);
    }

    public static XYZ EndPointFn(this iCurve iC)
    {
        return iC.C.GetEndPoint(1);
    }

    public static XYZ IntersectionWithMathMetod(this iCurve iC0, iCurve iC1)
    {
        // задаём первую прямую
        double x1 = iC0.StartPointFn().X;
        // Intersects the two infinite lines through the segments, in plan only. The input Z values
        // are ignored and the result has Z = 0. The point may lie outside both segments.
        double y1 = iC0.StartPointFn().Y;
        double x2 = iC0.EndPointFn().X;
        double y2 = iC0.EndPointFn().Y;
        // задаём вторую прямую
        double x3 = iC1.StartPointFn().X;
        double y3 = iC1.StartPointFn().Y;
        double x4 = iC1.EndPointFn().X;
        double y4 = iC1.EndPointFn().Y;

        // производим вычисления
        double _x1 = ((x1 * y2 - y1 * x2) * (x3 - x4) - (x1 - x2) * (x3 * y4 - y3 * x4)) /
                    ((x1 - x2) * (y3 - y4) - (y1 - y2) * (x3 - x4));
        // Example: lines (0,0)–(2,2) and (0,2)–(2,0) give a denominator of −8 and numerators of
        // −8, so the result is (1, 1, 0).
        double _y1 = ((x1 * y2 - y1 * x2) * (y3 - y4) - (y1 - y2) * (x3 * y4 - y3 * x4)) /
                    ((x1 - x2) * (y3 - y4) - (y1 - y2) * (x3 - x4));
        // _x1, _y1 — точка пересечения
        XYZ _new = new XYZ(_x1, _y1, 0);
        // Parallel lines make the denominator 0. Double division does not throw; it yields
        // infinite or NaN coordinates.
        return _new;
    }

    public static List<iCurve> GetPolygon(this Wall wall)
    {
        //получаем face-ы начальной стены
        //удаляем вертикальные face-ы
        //если есть face, у которого ровно 1 уникальный Z вершин - это рамка стены
        //= контур стены

        var isd = wall.GetFaces();
        // IsVertical is true for any face with a vertical edge, so only faces without vertical
        // edges survive this filter.
        isd = isd
            .Where(f => f.IsVertical() == false)
            .ToList();
        Face fround = null;
        for (int i = 0; i < isd.Count; i++)
        {
            // A face whose edge start points all share one Z is horizontal. The first such face in
            // the list is used, whether it is the top or the bottom of the wall.
            int cntUniqueZ = isd[i].ToListiCurve().Select(qq => qq.StartPoint().Z).Distinct().ToList().Count;
            if (cntUniqueZ == 1)
            {
                fround = isd[i];
                break;
            }
        }

        // Throws when the wall has no horizontal face, for example when its first solid has no
        // faces.
        if (fround == null)
        {
            throw new Exception("EKoUft70qMCxIxJpY");
        }

        return fround.ToListiCurve();
    }

    /// <summary>
    /// Copies a FaceArray into a List&lt;Face&gt; in iteration order.
    /// </summary>
    public static List<Face> ToList(this FaceArray faceArray)
    {
        var faceLst = new List<Face>();
        foreach (Face face in faceArray)
        {
            faceLst.Add(face);
        }
        return faceLst;
    }

// JoinType

    public static JoinType GetJoinTypeStart(this Wall wall)
    {
        // The cast throws InvalidCastException for a wall that is not driven by a LocationCurve.
        // Index 0 is the start join here; GetJoinTypeEnd reads index 1.
        LocationCurve lc = (LocationCurve)wall.Location;
        JoinType type = lc.get_JoinType(0);
        return type;
    }

    public static JoinType GetJoinTypeEnd(this Wall wall)
    {
        LocationCurve lc = (LocationCurve)wall.Location;
        JoinType type = lc.get_JoinType(1);
        return type;
    }

    public static void SetJoinType(this Wall wall, JoinType joinType, bool useTransaction = true)
    {
        // Both wall ends receive the same join type inside one transaction. A wall whose Location
        // is not a LocationCurve makes the as-cast null and throws.
        VTransaction tg = new VTransaction(wall.Document, "SetJoinType", useTransaction);
        tg.Start();

        (wall.Location as LocationCurve).set_JoinType(0, joinType);
        (wall.Location as LocationCurve).set_JoinType(1, joinType);

        tg.Commit();
    }


    //iCurve

    public static iCurve ResizeLine(this iCurve iC, double resizeKoef)
    {
        if (iC.isLine() == false)
        {
            throw new Exception("M9YxqYK7KjyMOsUb2");
        }
        // Builds a new line centred on the old start point, not on the old midpoint. It runs from
        // StartPoint − GetVector()·resizeKoef to StartPoint + GetVector()·resizeKoef. Example:
        // start (0,0,0), vector (1,0,0) and factor 5 give (−5,0,0) to (5,0,0). Only straight
        // curves are accepted.
        var iCnew = new iCurve(iC.StartPoint() - iC.GetVector() * resizeKoef, iC.StartPoint() + iC.GetVector() * resizeKoef, (Document)null, 0.0001);
        return iCnew;
    }

    public static void CorrectionStartEndPointCordinateByWall(this List<XYZ> prof, iCurve iWallCurve, double eps = 0.001)
    {

        // Changes prof in place. Any point within eps of a wall end in plan gets that end's exact
        // X and Y and keeps its own Z, which removes small gaps between the profile and the wall
        // line.
        XYZ wallStart = ProjectToZeroPlaneThis(iWallCurve.StartPoint());
        XYZ wallEnd = ProjectToZeroPlaneThis(iWallCurve.EndPoint());

        for (int k = 0; k < prof.Count; k++)
        {
            XYZ CopyPrK = ProjectToZeroPlaneThis(Clone(prof[k]));
            if (CopyPrK.DistanceTo(wallStart) < eps)
            {
                // Both ends are tested for every point. If the wall is shorter than eps and a
                // point matches both ends, the later end check wins.
                prof[k] = SetZValue(wallStart, prof[k].Z);
            }
            if (CopyPrK.DistanceTo(wallEnd) < eps)
            {
                prof[k] = SetZValue(wallEnd, prof[k].Z);
            }
        }
    }

    public static void GetMaxMinZ(this List<Solid> solid, out double maxZ, out double minZ)
    {
        // Starts from the opposite extremes and narrows per solid. An empty list, or solids
        // without faces, leaves maxZ = double.MinValue and minZ = double.MaxValue, so callers must
        // check for these values.
        maxZ = double.MinValue;
        minZ = double.MaxValue;
        foreach (Solid solidRes in solid)
        {
            GetMaxMinZ(solidRes, out var max, out var min);
            if (max > maxZ)
            {
                maxZ = max;
            }
            if (min < minZ)
            {
                minZ = min;
            }
        }
    }

    /// <summary>Получение максимального и минимального значения высоты (Z) solid</summary>
    public static void GetMaxMinZ(this Solid solid, out double maxZ, out double minZ)
    {
        maxZ = double.MinValue;
        minZ = double.MaxValue;

        // Only edge endpoints are checked. A curved edge that rises above or dips below its
        // endpoints, such as an arc, does not widen the range.
        foreach (Face f in solid.Faces)
        {
            foreach (EdgeArray edgeArr in f.EdgeLoops)
            {
                foreach (Edge edge in edgeArr)
                {
                    XYZ p1 = edge.ToiCurve().StartPoint();
                    XYZ p2 = edge.ToiCurve().EndPoint();
                    if (p1.Z > maxZ) maxZ = p1.Z;
                    if (p2.Z > maxZ) maxZ = p2.Z;
                    if (p1.Z < minZ) minZ = p1.Z;
                    if (p2.Z < minZ) minZ = p2.Z;
                }
            }
        }
    }

    public static double AngleToCounterClockwise(this XYZ oldVec, XYZ newVec)
    {
        double s = oldVec.DotProduct(newVec);
        double lv1 = oldVec.GetLength();
        double lv2 = newVec.GetLength();
        // The cosine is clamped to [−1, 1] so that rounding such as 1.0000000002 cannot make Acos
        // return NaN. A zero-length vector still gives NaN through 0/0.
        double val = Math.Acos(Math.Min(Math.Max(s / (lv1 * lv2), -1), 1));
        // The sign comes from the Z of the cross product: positive means counter-clockwise seen
        // from +Z. Example: (1,0,0) to (0,1,0) gives +π/2, and the reverse gives −π/2. Opposite
        // vectors give +π.
        double d = oldVec.CrossProduct(newVec).Z;
        if (d < 0)
        {
            val = -val;
        }
        return val;
    }

    public static bool XYZCompare(XYZ p1, XYZ p2, int znak = 10)
    {
        // Each coordinate is rounded to znak decimals and then compared exactly. Two very close
        // values on opposite sides of a rounding boundary therefore differ. Math.Round accepts at
        // most 15 digits.
        int a = Math.Round(p1.X, znak) == Math.Round(p2.X, znak) ? 1 : 0;
        int b = Math.Round(p1.Y, znak) == Math.Round(p2.Y, znak) ? 1 : 0;
        int c = Math.Round(p1.Z, znak) == Math.Round(p2.Z, znak) ? 1 : 0;
        bool res = (a & b & c) == 1;
        return res;
    }

    public static bool XYCompare(this XYZ p1, XYZ p2, int znak = 10)
    {
        // Example with znak 3: 1.0004 and 1.0001 both round to 1.000 and match, but 1.0004 and
        // 1.0006 round to 1.000 and 1.001 and do not match, although they are closer together.
        int a = Math.Round(p1.X, znak) == Math.Round(p2.X, znak) ? 1 : 0;
        int b = Math.Round(p1.Y, znak) == Math.Round(p2.Y, znak) ? 1 : 0;
        bool res = (a & b) == 1;
        return res;
    }

    public static bool XYZCompareE(this XYZ p1, XYZ p2, int znak = 10)
    {
        // Extension-call forms of XYZCompare and XYCompare with the same rounding rule.
        return XYZCompare(p1, p2, znak);
    }

    public static bool XYCompareE(this XYZ p1, XYZ p2, int znak = 10)
    {
        return XYCompare(p1, p2, znak);
    }

    public static bool CompareEx(this List<XYZ> list1, List<XYZ> list2, double eps = 0.0001)
    {
        // Lists of different length are never equal. Otherwise points are compared pairwise by 3D
        // distance in list order, so the same points in another order fail.
        if (list1.Count != list2.Count)
        {
            return false;
        }
        for (int i = 0; i < list1.Count; i++)
        {
            XYZ p1 = list1[i];
            XYZ p2 = list2[i];
            if (p1.DistanceTo(p2) > eps)
            {
                return false;
            }
        }
        return true;
    }

    #region List

    public static List<List<ElementId>> LLEToLLEId(List<List<Element>> lst)
    {
        // Converts each inner list separately, keeping the nesting and the order.
        return lst.Select(insC => ElementsToElementIds(insC)).ToList();
    }

    #endregion

    #region CurveLoop-Preparation

    /// <summary>Из CurveLoop-а -> List<iCurve>. </summary>
    public static List<iCurve> ToListiCurve(this List<CurveLoop> lcl)
    {
        // All loops are flattened into one list in loop order, so the boundaries between loops are
        // lost.
        var res = lcl
            .SelectMany(cl => cl.ToList())
            .ToList()
            .Select(c => c.ToiCurve())
            .ToList();
        return res;
    }

    public static List<XYZ> ToListXYZ(this List<iCurve> iCurves)
    {
        // Takes only each curve's start point. For a closed chain this gives each vertex once; the
        // last curve's end is not added.
        return iCurves.Select(ic => ic.StartPoint()).ToList();
    }
    /// <summary>Из CurveArray-а -> List<iCurve>. </summary>
    public static List<iCurve> ToListiCurve(this CurveArray curveArray)
    {
        var res = new List<iCurve>();
        for (int i = 0; i < curveArray.Size; i++)
        {
            res.Add(curveArray[i].ToiCurve());
        }
        return res;
    }

    public static CurveArray ToCurveArray(this List<iCurve> iCrvs)
    {
        CurveArray res = new CurveArray();
        for (int i = 0; i < iCrvs.Count; i++)
        {
            // Appends each iCurve's underlying Curve in list order.
            res.Append(iCrvs[i].C);
        }
        return res;
    }

    public static List<iCurve> ToListiCurve(this Face face)
    {
        // Covers every edge loop of the face, outer and inner, flattened into one list.
        return ToListiCurve(face.GetEdgesAsCurveLoops().ToList()); // face - это всегда замкнутая кривая, поэтому cl sync
    }

    public static List<iCurve> ToListiCurve(this List<Curve> curves)
    {
        return curves.Select(c => c.ToiCurve()).ToList(); // кривые в списке не обязательно соеденены :(
    }

    public static List<Curve> ToListCurve(this List<iCurve> iCurves)
    {
        return iCurves.Select(c => c.C).ToList(); //iCs to lst
    }
    /// <returns>Плоскость вертикальна?</returns>
    public static bool IsVertical(this Face face)
    {
        // A face counts as vertical as soon as any of its edge curves reports isVertical. A sloped
        // face with one vertical side edge therefore counts.
        if (face.ToListiCurve().Any(q => q.isVertical()) == false)
        {
            return false;
        }
        return true;
    }

    public static iCurve GetNearestiCurveToPoint(this Face face, XYZ p)
    {
        iCurve iCMinDist = null;
        double min = double.PositiveInfinity;
        List<iCurve> iCurves = face.ToListiCurve();
        for (int i = 0; i < iCurves.Count; i++)
        {
            // The strict < keeps the first of several equally near edges. A face without edges
            // returns null.
            if (iCurves[i].Distance(p) < min)
            {
                min = iCurves[i].Distance(p);
                iCMinDist = iCurves[i];
            }
        }
        return iCMinDist;
    }

    #endregion

    public static iCurve ToiCurve(this Curve curve)
    {
        // Wraps the Curve with null as the second iCurve constructor argument; the Wall overload
        // below does the same.
        var iC = new iCurve(curve, null);
        return iC;
    }

    public static iCurve ToiCurve(this Wall wall)
    {
        iCurve iC = new iCurve(wall, null);
        return iC;
    }

#region списки CurveLoop, iCurve, CurveArray
    public static List<iCurve> ToListiCurve(this CurveLoop curveLoop)
    {
        var lst = curveLoop.ToList(); // IEnumerable<Curve> to  List<Curve>
        return lst.Select(x => x.ToiCurve()).ToList();
    }

    public static CurveLoop ToCurveLoop(this List<iCurve> lst)
    {
        CurveLoop cl = new CurveLoop();
        lst.ForEach((c => cl.Append(c.C)));
        return cl;
    }
#endregion

    public static XYZ StartPoint(this Wall wall)
    {
        return new iCurve(wall, null).StartPoint();
    }

    public static XYZ EndPoint(this Wall wall)
    {
        return new iCurve(wall, null).EndPoint();
    }

    #region ToXYZ, ToDouble, ToElementId, ToWall, ToElement, ToListFromElement<T>
    public static XYZ ToXYZ(this string str)
    {
        List<string> lst = str.Replace("(", "").Replace(")", "").Split(',').ToList();
        var xyz1 = new XYZ(lst[0].ToDouble(), lst[1].ToDouble(), lst[2].ToDouble());
        return xyz1;
    }

    public static double ToDouble(this string str)
    {
        // A decimal comma is turned into a dot, and the text is then parsed with the invariant
        // culture, so "2,5" gives 2.5 on any system culture. Text with more than one separator,
        // such as "1.234,5", throws FormatException.
        str = str.Replace(',', '.');
        return double.Parse(str, NumberFormatInfo.InvariantInfo);
    }

    public static ElementId ToElementId(this string str)
    {
        // The text must be a whole number in Int32 range, or Convert throws.
        var id = new ElementId(Convert.ToInt32(str));
        return id;
    }

    /// <summary>
    /// Метод преобразует строку в элемент Wall.
    /// </summary>
    public static Wall ToWall(this string str, Document doc)
    {
        // The final cast throws InvalidCastException when the element is not a Wall; a null
        // element passes through as null.
        return ToElement(ToElementId(str), doc).ToWall();
    }

    /// <summary> ElementId => Element </summary>
    public static Element ToElement(this string str, Document doc)
    {
        var id = new ElementId(Convert.ToInt32(str));
        Element element = doc.GetElement(id);
        return element;
    }

    public static List<Element> ToElements(this List<string> lst, Document doc)
    {
        return lst.Select(str => str.ToElement(doc)).ToList();
    }

    public static List<Wall> ToWalls(this List<Element> elements)
    {
        // Cast runs during ToList, so the first non-wall element throws InvalidCastException.
        return elements.Cast<Wall>().ToList();
    }

    public static Element ToElement(this ElementId elementId, Document doc)
    {
        Element element = doc.GetElement(elementId);
        return element;
    }

    /// <summary> Element => Wall </summary>
    public static Wall ToWall(this Element element)
    {
        Wall wall = (Wall)element;
        return wall;
    }

    public static FamilyInstance ToFamilyInstance(this Element element)
    {
        FamilyInstance wall = (FamilyInstance)element;
        return wall;
    }
#endregion

    public static List<ElementId> ToIds<T>(this List<T> elements)
    {
        // T is not constrained to Element. An item that is not an Element makes the as-cast null,
        // and reading Id then throws NullReferenceException.
        return elements.Select(element => ((object)element as Element).Id).ToList();
    }

    public static List<XYZ> ToXYZs(this List<string> sPnts)
    {
        return sPnts.Select(xyzStr => xyzStr.ToXYZ()).ToList();
    }

/// <summary>
/// перевод из List<Element> в List<ElementId>
/// </summary>
    public static List<ElementId> ElementsToElementIds(List<Element> elements)
    {
        // Keeps the input order, one id per element.
        var lst = new List<ElementId>();
        foreach (var element in elements)
        {
            lst.Add(element.Id);
        }
        return lst;
    }

    public static List<Element> ToElements(this List<ElementId> elementIds, Document doc)
    {
        return elementIds.Select(elementId => doc.GetElement(elementId)).ToList();
    }

    /// <summary>Получение  List<T> из коллекции Doc </summary>
    public static List<T> GetElements<T>(this Document doc) where T : Element
    {
        List<T> lstFn = new List<T>();
        FilteredElementCollector fec = new FilteredElementCollector(doc);
        // OfClass(typeof(T)) narrows the collector to elements of class T, so the cast below
        // succeeds for each element it yields.
        fec.OfClass(typeof(T));
        foreach (Element elem in fec)
        {
            T fn = (T)elem;
            lstFn.Add(fn);
        }
        return lstFn;
    }

    public static string ToStringIds(this List<Element> elements)
    {
        // All ToStringIds overloads end up in ElementIdsToString(List<Element>), so they share the
        // same "@" format.
        return ElementIdsToString(elements);
    }

    public static string ToStringIds(this List<Blend> blends)
    {
        return ElementIdsToString(blends.Cast<Element>().ToList());
    }

    public static string ToStringIds(this List<Wall> walls)
    {
        return ElementIdsToString(walls.Cast<Element>().ToList());
    }

    public static XYZ LastElem(this List<XYZ> lst)
    {
        XYZ xyz = lst[lst.Count - 1];
        return xyz;
    }

    public static T LastElem<T>(this List<T> lst)
    {
        T L = lst[lst.Count - 1];
        return L;
    }

    public static XYZ PrevLastElem(this List<XYZ> lst)
    {
        // Needs at least two items; PrevPrevLastElem needs three.
        XYZ xyz = lst[lst.Count - 2];
        return xyz;
    }

    public static T PrevLastElem<T>(this List<T> lst)
    {
        T L = lst[lst.Count - 2];
        return L;
    }

    public static T PrevPrevLastElem<T>(this List<T> lst)
    {
        T L = lst[lst.Count - 3];
        return L;
    }

    public static XYZ ZeroElem(this List<XYZ> lst)
    {
        XYZ xyz = lst[0];
        return xyz;
    }

    public static T ZeroElem<T>(this List<T> lst)
    {
        T L = lst[0];
        return L;
    }

    public static XYZ FirstElem(this List<XYZ> lst)
    {
        // FirstElem returns index 1, the second item. ZeroElem is the one that returns index 0.
        XYZ xyz = lst[1];
        return xyz;
    }

    public static T FirstElem<T>(this List<T> lst)
    {
        T L = lst[1];
        return L;
    }

    public static List<iCurve> ToiCurves(this EdgeArray edgeArray)
    {
        List<iCurve> lstEdLoop = new List<iCurve>();
        foreach (Edge edge in edgeArray)
        {
            // Each edge is turned into its curve with AsCurve before being wrapped.
            lstEdLoop.Add(edge.AsCurve().ToiCurve());
        }
        return lstEdLoop;
    }

    public static List<iCurve> ToiCurves(this List<Edge> edges)
    {
        return edges.Select(e => e.ToiCurve()).ToList();
    }

    public static iCurve ToiCurve(this Edge edge)
    {
        return edge.AsCurve().ToiCurve();
    }

    public static string ToStringIds(this List<Family> families)
    {
        return ElementIdsToString(families.Cast<Element>().ToList());
    }

   /// <summary>перевод списка ElementId в строку - для соединения @ </summary>
   /// <returns> string </returns>
    public static string ElementIdsToString(List<Element> elements)
    {
        // Builds "@id" for each element and then removes the leading "@". Example: ids 101 and 205
        // give "@101@205", then "101@205". An empty list returns string.Empty.
        string str = string.Empty;
        foreach (Element element in elements)
        {
            str += @"@" + element.Id; //"@" это будет делит в строке
        }
        if (str != string.Empty)
        {
            str = str.Remove(0, 1); //уберает принудительно
        }
        return str;
    }

   /// <summary>перевод списка ElementId в строку - для сохранения @ </summary>
   /// <returns> string </returns>
    public static string ElementIdsToString(this IList<ElementId> ids)
    {
        // ToList() yields a List<ElementId>, so overload resolution picks the List<ElementId>
        // overload below instead of calling this method again.
        return ElementIdsToString(ids.ToList());
    }

   /// <summary>перевод списка ElementId в строку - для сохранения @ </summary>
   /// <returns> string </returns>
    public static string ElementIdsToString(this List<ElementId> ids)
    {
        string str = string.Empty;
        foreach (ElementId id in ids)
        {
            str += @"@" + id; //"@" это будет делит в строке
        }
        if (str != string.Empty)
        {
            str = str.Remove(0, 1); //уберает принудительно
        }
        return str;
    }

    public static string ToStringValues(this List<string> lst)
    {
        string str = string.Empty;
        foreach (string s in lst)
        {
            // Uses the same "@" joining as the id lists. A value that itself contains "@" cannot
            // be told apart from two values once joined.
            str += @"@" + s;    //"@" это будет делит в строке
        }
        if (str != string.Empty)
        {
            str = str.Remove(0, 1); //уберает принудительно
        }
        return str;
    }

    public static List<string> ToListOfString(this string str, char separator = ',')
    {
        // Splits on the separator and trims each part. An empty string gives a list with one empty
        // item.
        return str.Split(separator).ToList().Trim();
    }


    public static List<string> Trim(this List<string> lst)
    {
        return lst.Select(s => s.Trim()).ToList();
    }

    /// <summary>Документ удаляет элемент по идентификатору </summary>
    /// <param name="doc">Документ, в котором будет производится удаление</param>
    /// <param name="id">Идентификатор элемента, который требуется удалить</param>
    public static void DeleteWithTransaction(this Document doc, ElementId id)
    {
        // Always opens its own Transaction; unlike the VTransaction helpers, it has no
        // useTransaction switch.
        Transaction trans = new Transaction(doc, "Удаление элемета");
        trans.Start();
        doc.Delete(id);
        trans.Commit();
    }

    public static string ToStringXYZ(this List<XYZ> pnts)
    {
        // перевод списка XYZ в строку
        string str = string.Empty;
        foreach (XYZ pnt in pnts)
        {
            // The parentheses are stripped from each point's ToString text, and the points are
            // joined with "@".
            str += @"@" + pnt.ToString().Replace("(", "").Replace(")", ""); //"@" это будет делит в строке
        }
        if (str != string.Empty)
        {
            str = str.Remove(0, 1); //уберает принудительно
        }
        return str;
    }

    public static List<iCurve> ToListiCurve(this List<Wall> walls)
    {
        return walls.Select(w => new iCurve(w, null)).ToList();
    }

    public static double ToRadians(this double degree)
    {
        return GradToRad(degree);
    }

    public static double ToDegrees(this double radians)
    {
        return RadToGrad(radians);
    }

    public static double RadToGrad(double AngleRad) //радианы -> градусы
    {
        double AngleGrad = 180 * AngleRad / Math.PI;
        return AngleGrad;
    }

    public static double GradToRad(double AngleGrad) //градусы -> радианы
    {
        double AngleRad = (AngleGrad * Math.PI) / 180;
        return AngleRad;
    }

    public static IList<T> ToIList<T>(this List<T> lst)
    {
        // Returns the same list instance typed as IList<T>; nothing is copied.
        return lst;
    }

    public static void SaveValueToRegister(string folderPath, string parName, string value)
    {
        // записываем значение в реестр \ ключ folderName \ параметр prmName
        Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.CurrentUser;
        // folderPath is relative to HKEY_CURRENT_USER. The key is opened for writing, and it is
        // created when it does not exist yet.
        Microsoft.Win32.RegistryKey sk1 = rk.OpenSubKey(folderPath, true);

        // если подраздела нет - создаем его
        if (sk1 == null)
        {
            sk1 = rk.CreateSubKey(folderPath);
        }

        // The value is written as a string.
        sk1.SetValue(parName, value);
    }

        /// <summary>Функция проверяет существование папки в реестре</summary>
    /// <param name="folderPath">Путь к разделу реестра</param>
    public static bool Folder_Exist(string folderPath)
    {
        bool Res = false;
        Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.CurrentUser;
        // Opened read-only only to test that the key exists, then closed.
        Microsoft.Win32.RegistryKey skA = rk.OpenSubKey(folderPath);  // если папки нет

        if (skA == null)
        {
            return Res;
        }
        Res = true;
        skA.Close();
        return Res;
    }

    public static string ReadValueFromRegister(string folderPath, string prmName)
    {
        Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.CurrentUser;
        Microsoft.Win32.RegistryKey sk1 = rk.OpenSubKey(folderPath);
        // Returns string.Empty both when the key is missing and when the value is missing, so
        // neither case can be told apart from a stored empty string. Values are returned through
        // ToString.
        if (Folder_Exist(folderPath))
        {
            if (sk1.GetValue(prmName) != null)
            {
                return sk1.GetValue(prmName).ToString();
            }
            return string.Empty;
        }
        return string.Empty;
    }

    public static string ReadValueFromRegisterAndCreateIfNotExist(string folderPath, string prmName, string defaultValue)
    {
        Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.CurrentUser;
        Microsoft.Win32.RegistryKey sk1 = rk.OpenSubKey(folderPath);
        // A missing key or a missing value makes the default be written and then returned. An
        // existing value is returned unchanged.
        if (Folder_Exist(folderPath))
        {
            if (sk1.GetValue(prmName) != null)
            {
                return sk1.GetValue(prmName).ToString();
            }
            SaveValueToRegister(folderPath, prmName, defaultValue);
            return defaultValue;
        }
        SaveValueToRegister(folderPath, prmName, defaultValue);
        return defaultValue;
    }

    public static string LowerTrim(this string x)
    {
        // Removes every space, not just leading and trailing ones, and lowercases with the current
        // culture. Example: " Ab C " gives "abc". Tabs are kept.
        return x.Replace(" ", string.Empty).ToLower();
    }

    public static List<FamilyInstance> GetFamilyInstances(this Document doc)
    {
        ElementClassFilter filter = new ElementClassFilter(typeof(FamilyInstance));
        FilteredElementCollector collector = new FilteredElementCollector(doc);
        // Each of these getters collects elements of exactly one class and casts them. The
        // collector's order is kept.
        collector.WherePasses(filter);
        return collector.ToList().Cast<FamilyInstance>().ToList();
    }

    public static List<Railing> GetRailings(this Document doc)
    {
        ElementClassFilter filter = new ElementClassFilter(typeof(Railing));
        FilteredElementCollector collector = new FilteredElementCollector(doc);
        collector.WherePasses(filter);
        return collector.ToList().Cast<Railing>().ToList();
    }

    public static List<FamilyInstance> GetFamilyInstancesGenericModel(this Document doc)
    {
        ElementClassFilter filter = new ElementClassFilter(typeof(FamilyInstance));
        FilteredElementCollector collector = new FilteredElementCollector(doc);
        // Category and class filters are combined, so only Generic Model family instances are
        // returned.
        collector.OfCategory(BuiltInCategory.OST_GenericModel);
        collector.WherePasses(filter);
        return collector.ToList().Cast<FamilyInstance>().ToList();
    }

    public static List<Family> GetFamily(this Document doc)
    {
        ElementClassFilter filter = new ElementClassFilter(typeof(Family));
        FilteredElementCollector collector = new FilteredElementCollector(doc);
        collector.WherePasses(filter);
        return collector.ToList().Cast<Family>().ToList();
    }

    public static List<Blend> GetBlends(this Document doc)
    {
        ElementClassFilter filter = new ElementClassFilter(typeof(Blend));
        FilteredElementCollector collector = new FilteredElementCollector(doc);
        collector.WherePasses(filter);
        return collector.ToList().Cast<Blend>().ToList();
    }

    public static List<FreeFormElement> GetFreeFormElement(this Document doc)
    {
        ElementClassFilter filter = new ElementClassFilter(typeof(FreeFormElement));
        FilteredElementCollector collector = new FilteredElementCollector(doc);
        collector.WherePasses(filter);
        return collector.ToList().Cast<FreeFormElement>().ToList();
    }

    public static Family GetFamily(this FamilyInstance fi)
    {
        return fi.Symbol.Family;
    }

    public static Document GetFamilyDocument(this FamilyInstance fi)
    {
        Family family = fi.Symbol.Family;
        // Returns a separate family document for editing. CreateVoid expects this kind of
        // document, since it reads OwnerFamily.
        Document famdoc = family.Document.EditFamily(family);
        return famdoc;
    }

    public static List<Wall> GetWalls(this Document doc)
    {
        ElementClassFilter filter = new ElementClassFilter(typeof(Wall));
        FilteredElementCollector collector = new FilteredElementCollector(doc);
        collector.WherePasses(filter);
        return collector.ToList().Cast<Wall>().ToList();
    }

    public static void RegenarateDoc(Document doc)
    {
        // Runs Regenerate inside its own transaction.
        Transaction transaction = new Transaction(doc, "RegenarateDoc");
        transaction.Start();
        doc.Regenerate();
        transaction.Commit();
    }

    /// <summary>Разделение списка на два</summary>
    /// <param name="lst">Общий список</param>
    /// <param name="val">Разделяющий элемент</param>
    /// <param name="lst1">Первый список</param>
    /// <param name="lst2">Второй список</param>
    public static void SeparateList(this List<string> lst, string val, ref List<string> lst1, ref List<string> lst2)
    {
        // Example: [a, b, c, d] split at "b" gives [a, b] and [c, d]. If val occurs more than
        // once, the first occurrence splits. If val is missing, IndexOf returns −1, so lst1 is
        // empty and lst2 is the whole list.
        int index = lst.IndexOf(val) + 1; // индекс разделителя +1 - чтобы в первом списке был и искомый элемент
        lst1 = lst.GetRange(0, index);    // список [0; индекс разделителя]
        lst2 = lst.GetRange(index, lst.Count - index);  // список [индекс разделителя; конец]
    }

    /// <summary>Копируем Blends из одного rvt в другой</summary>
    public static void CopyBlends(Document sourceDoc, Document destinationDoc, List<ElementId> blendIds)
    {
        // An empty id list returns before any transaction is opened.
        if (blendIds.Count == 0)
        {
            return;
        }
        Transaction t = new Transaction(destinationDoc, "CopyBlends");
        t.Start();
        // A zero translation keeps the copies at the source positions. Passing null as the options
        // uses the default copy behaviour, and the new ids are not returned.
        Transform trans = Transform.CreateTranslation(XYZ.Zero);
        ElementTransformUtils.CopyElements(sourceDoc, blendIds, destinationDoc, trans, null);
        t.Commit();
    }

    /// <summary>Клонируем List<XYZ></summary>
    public static List<XYZ> Clone(this List<XYZ> pnts)
    {
        // Builds a new list of new XYZ objects with the same coordinates.
        return pnts.Select(z => new XYZ(z.X, z.Y, z.Z)).ToList();
    }

    /// <summary>Клонируем XYZ</summary>
    public static XYZ Clone(this XYZ p)
    {
        return new XYZ(p.X, p.Y, p.Z);
    }

    public static XYZ Round(this XYZ p, int digits)
    {
        // Rounds each coordinate separately with Math.Round.
        return new XYZ(Math.Round(p.X, digits), Math.Round(p.Y, digits), Math.Round(p.Z, digits));
    }

    public static double Round(this double d, int digits)
    {
        return Math.Round(d, digits);
    }

    public static void MoveTo(this FamilyInstance fi, XYZ insertPoint, bool setRotationZero = true, bool useTransaction = true)
    {
        Document doc = fi.Document;
        // The transaction is named after the current method ("MoveTo") through reflection.
        VTransaction t1 = new VTransaction(doc, MethodBase.GetCurrentMethod().Name, useTransaction);
        t1.Start();

        LocationPoint loc = fi.Location as LocationPoint;
        loc.Point = insertPoint;
        // The rotation is read after the move and negated, so rotating by it brings the instance
        // back to zero rotation. Example: a rotation of 0.5 rad gives a turn of −0.5 rad. A
        // non-point-based instance makes loc null and throws.
        double rotationAngle = -loc.Rotation;
        if (setRotationZero)
        {
            // The axis is vertical, running 10 units below insertPoint up to it, so the instance
            // turns in plan about its new insertion point.
            Line axis = Line.CreateBound(insertPoint - new XYZ(0, 0, 10), insertPoint);
            ElementTransformUtils.RotateElement(doc, fi.Id, axis, rotationAngle);
        }
        t1.Commit();
    }

    /// <summary>Получение итератора из файла</summary>
    public static int GetIteratorNumber(string path)
    {
        StreamReader reader = new StreamReader(path);
        string str = string.Empty;
        // Only the first line is read. An empty file gives null, which Convert.ToInt32 turns into
        // 0. Text that is not an integer throws.
        str = reader.ReadLine();
        reader.Close();
        int res = Convert.ToInt32(str);
        return res;
    }

    public static double GetIteratorNumberDouble(string path)
    {
        StreamReader reader = new StreamReader(path);
        string str = string.Empty;
        str = reader.ReadLine();
        reader.Close();
        double res = Convert.ToDouble(str);
        return res;
    }

    #region CurveWatching

    public static string CurveWatchListXYZ(List<XYZ> lst, double Z = 100) // list of curve
    {
        // Wraps each point with new iCurve(p, Z) and adds its CurveWatching text followed by a
        // newline. CurveWatching(List<XYZ>) below builds the same text.
        string curveWatchingh = string.Empty;
        foreach (XYZ p in lst)
        {
            curveWatchingh += new iCurve(p, Z).CurveWatching();
            curveWatchingh += System.Environment.NewLine;
        }
        return curveWatchingh;
    }

    public static string ListCurveWatching(this List<Curve> lst) // list of curve
    {
        string curveWatching = string.Empty;
        for (int i = 0; i < lst.Count; i++)
        {
            // Each curve's text is followed by a newline, including the last one.
            curveWatching += lst[i].CurveWatching() + System.Environment.NewLine;
        }
        return curveWatching;
    }

    public static string ListCurveWatching(this List<iCurve> lst) // list of curve
    {
        string curveWatching = string.Empty;
        for (int i = 0; i < lst.Count; i++)
        {
            curveWatching += lst[i].CurveWatching() + System.Environment.NewLine;
        }
        return curveWatching;
    }

    public static string CurveWatching(this Curve curve)
    {
        return new iCurve(curve, null).CurveWatching();
    }

    public static string CurveWatching(this XYZ p, double Z = 100)
    {
        return new iCurve(p, Z).CurveWatching();
    }

    public static string CurveWatching(this List<XYZ> lst, double Z = 100) // list of curve
    {
        string curveWatching = string.Empty;
        for (int i = 0; i < lst.Count; i++)
        {
            curveWatching += new iCurve(lst[i], Z).CurveWatching() + System.Environment.NewLine;
        }
        return curveWatching;
    }

    public static string CurveWatchingLining(this List<XYZ> lst, double Z = 100) // list of curve
    {
        string curveWatching = string.Empty;
        // Draws segments between neighbouring points, so n points give n − 1 lines. Fewer than two
        // points give an empty string.
        for (int i = 0; i < lst.Count - 1; i++)
        {
            curveWatching += new iCurve(lst[i], lst[i + 1], (Document)null, eps: 0.0001).CurveWatching() + System.Environment.NewLine;
        }
        return curveWatching;
    }

    public static string CurveWatchingLiningClosed(this List<XYZ> lst, double Z = 100)// list of curve
    {
        string curveWatching = string.Empty;
        for (int i = 0; i < lst.Count - 1; i++)
        {
            curveWatching += new iCurve(lst[i], lst[i + 1], (Document)null, eps: 0.0001).CurveWatching() + System.Environment.NewLine;
        }
        // Adds the closing segment from the last point back to the first. An empty list throws
        // here.
        curveWatching += new iCurve(lst.LastElem(), lst.ZeroElem(), (Document)null, eps: 0.0001).CurveWatching() + System.Environment.NewLine;
        return curveWatching;
    }
    #endregion
}
