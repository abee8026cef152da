/*
 * Static helpers for arcs and curves in a Revit model. They classify arc endpoints by quadrant to
 * find where an arc starts, merge a face's edge curves into one horizontal arc, lay curves end to
 * end along X, and measure distance along an arc. Other helpers create model curves with generated
 * line styles and write curve points or index lists to temp files. CollectReferencedCurves calls
 * GetFaceLoopsForReference and, for elements other than walls, MergeCurvesIntoArc, which uses
 * UnionArcs and SelectArcAngleRadians in turn. Quadrants are numbered 1 to 4 counterclockwise from
 * the +X+Y quarter, and GetQuadrant, FindOtherQuadrant and GetQuadrantIndex all use that
 * numbering.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using System.IO;
using System.Text;

/// <summary>
/// The module attribute makes every member reachable from Visual Basic code without naming the
/// class, and all members are static.
/// </summary>
[Microsoft.VisualBasic.CompilerServices.StandardModule]
sealed class ArcGeometryUtils
{
    /// <summary>
    /// Registry subkey path under the current user's hive, read once from StringLookup; it is a
    /// public mutable field, so assigning to it redirects later SaveRegistryValue calls.
    /// </summary>
    public static string SettingsKeyPath = StringLookup.bu(-1105305807);
    /// <summary>
    /// Stores a string value under SettingsKeyPath in the current user's hive. If the key does not
    /// exist it is created first, then opened again with write access before the value is set, so
    /// the first call on a machine also creates the key.
    /// </summary>
    public static void SaveRegistryValue(string name, string value)
    {
        Microsoft.Win32.RegistryKey userKey = Microsoft.Win32.Registry.CurrentUser;
        if (Microsoft.VisualBasic.Information.IsNothing(userKey.OpenSubKey(SettingsKeyPath, true)))
        {
            userKey.CreateSubKey(SettingsKeyPath);
        }
        userKey.OpenSubKey(SettingsKeyPath, true).SetValue(name, value);
    }

    /// <summary>
    /// Returns, as a boxed double in radians, the polar angle of whichever endpoint the arc starts
    /// from when it is swept counterclockwise in the XY plane. The choice depends on the quadrant
    /// pair of the endpoints and on the sweep. Example: centre (0,0), start (1,1) at 45°, end
    /// (-1,1) at 135°, sweep 90°. That gives key 12 with a sweep under 180, so the result is π/4.
    /// Atan2 gives values in (-π, π], so endpoints below the centre give negative results.
    /// </summary>
    public static object SelectArcAngleRadians(Arc arc)
    {
        double result = default, startAngle, endAngle, sweepDegrees;
        int startQuadrant, endQuadrant;
        XYZ startPoint = arc.GetEndPoint(0);
        XYZ endPoint = arc.GetEndPoint(1);
        int quadrantKey;

        double startDx = startPoint.X - arc.Center.X;
        startAngle = Math.Atan2((startPoint.Y - arc.Center.Y), startDx) * 180 / Math.PI;

        endAngle = Math.Atan2((endPoint.Y - arc.Center.Y), (endPoint.X - arc.Center.X)) * 180 / Math.PI;

        startQuadrant = GetQuadrant(arc.Center, startPoint);
        endQuadrant = GetQuadrant(arc.Center, endPoint);
        // The sweep in degrees comes from length divided by radius. Rounding it to 8 digits lets a
        // half circle compare exactly equal to 180 despite floating-point noise.
        sweepDegrees = arc.Length / arc.Radius * 180 / Math.PI;

        sweepDegrees = Math.Round(sweepDegrees, 8);

        // Encodes the pair as a two-digit key, tens digit the start quadrant and units digit the
        // end quadrant. For example, start in quadrant 3 and end in quadrant 1 gives 31.
        quadrantKey = 10 * startQuadrant + endQuadrant;
        switch (quadrantKey)
        {
            // Both endpoints share a quadrant. A short arc runs counterclockwise from the smaller
            // angle. An arc of 180° or more goes almost all the way round, so it starts at the
            // larger angle. Example: start at 80°, end at 10°, sweep 70°: the end's 10° is chosen.
            case 11: case 22: case 33: case 44:
                {
                    if (sweepDegrees < 180d)
                    {
                        if (startAngle < endAngle)
                        {
                            result = startAngle * Math.PI / 180d;
                        }
                        else
                        {
                            result = endAngle * Math.PI / 180d;
                        }
                    }
                    else if (startAngle > endAngle)
                    {
                        result = startAngle * Math.PI / 180d;
                    }
                    else
                    {
                        result = endAngle * Math.PI / 180d;
                    }
                    break;
                }

            // Adjacent quadrants. For a sweep under 180 the arc goes counterclockwise from
            // quadrant 1 to 2, so it starts at the start point. For a larger sweep it goes the
            // long way and starts at the end point.
            case 12:
                {
                    // An exact half circle cannot be told apart by the sweep alone. The quadrant
                    // of the second tessellated point, the first one after the start point, shows
                    // which side the arc bulges to.
                    if (sweepDegrees == 180d)
                    {
                        if (GetQuadrant(arc.Center, arc.Tessellate()[1]) == 1)
                        {
                            result = startAngle * Math.PI / 180d;
                        }
                        else
                        {
                            result = endAngle * Math.PI / 180d;
                        }
                    }
                    else if (sweepDegrees < 180d)
                    {
                        result = startAngle * Math.PI / 180d;
                    }
                    else
                    {
                        result = endAngle * Math.PI / 180d;
                    }
                    break;
                }

            // Opposite quadrants always sweep through one of the other two quadrants. If an
            // interior point lies in quadrant 2, the arc runs 1→2→3 counterclockwise and begins at
            // the start point. Otherwise it passes through 4 and begins at the end point.
            case 13:
                {
                    if (FindOtherQuadrant(arc, startQuadrant, endQuadrant) == 2)
                    {
                        result = startAngle * Math.PI / 180d;
                    }
                    else
                    {
                        result = endAngle * Math.PI / 180d;
                    }
                    break;
                }

            case 14:
                {
                    if (sweepDegrees == 180d)
                    {
                        if (GetQuadrant(arc.Center, arc.Tessellate()[1]) == 2)
                        {
                            result = startAngle * Math.PI / 180d;
                        }
                        else
                        {
                            result = endAngle * Math.PI / 180d;
                        }
                    }
                    else if (sweepDegrees < 180d)
                    {
                        result = endAngle * Math.PI / 180d;
                    }
                    else
                    {
                        result = startAngle * Math.PI / 180d;
                    }
                    break;
                }

            // Mirrors case 12 with the endpoints swapped, so each branch picks the opposite
            // endpoint.
            case 21:
                {
                    if (sweepDegrees == 180d)
                    {
                        if (GetQuadrant(arc.Center, arc.Tessellate()[1]) == 2)
                        {
                            result = endAngle * Math.PI / 180d;
                        }
                        else
                        {
                            result = startAngle * Math.PI / 180d;
                        }
                    }
                    else if (sweepDegrees < 180d)
                    {
                        result = endAngle * Math.PI / 180d;
                    }
                    else
                    {
                        result = startAngle * Math.PI / 180d;
                    }
                    break;
                }

            case 23:
                {
                    if (sweepDegrees == 180d)
                    {
                        if (GetQuadrant(arc.Center, arc.Tessellate()[1]) == 2)
                        {
                            result = startAngle * Math.PI / 180d;
                        }
                        else
                        {
                            result = endAngle * Math.PI / 180d;
                        }
                    }
                    else if (sweepDegrees < 180d)
                    {
                        result = startAngle * Math.PI / 180d;
                    }
                    else
                    {
                        result = endAngle * Math.PI / 180d;
                    }
                    break;
                }

            case 24:
                {
                    if (FindOtherQuadrant(arc, startQuadrant, endQuadrant) == 3)
                    {
                        result = startAngle * Math.PI / 180d;
                    }
                    else
                    {
                        result = endAngle * Math.PI / 180d;
                    }
                    break;
                }

            // Mirrors case 13: passing through quadrant 2 means the arc runs counterclockwise from
            // the end point, which lies in quadrant 1.
            case 31:
                {
                    if (FindOtherQuadrant(arc, startQuadrant, endQuadrant) == 2)
                    {
                        result = endAngle * Math.PI / 180d;
                    }
                    else
                    {
                        result = startAngle * Math.PI / 180d;
                    }
                    break;
                }

            case 32:
                {
                    if (sweepDegrees == 180d)
                    {
                        if (GetQuadrant(arc.Center, arc.Tessellate()[1]) == 3)
                        {
                            result = endAngle * Math.PI / 180d;
                        }
                        else
                        {
                            result = startAngle * Math.PI / 180d;
                        }
                    }
                    else if (sweepDegrees < 180d)
                    {
                        result = endAngle * Math.PI / 180d;
                    }
                    else
                    {
                        result = startAngle * Math.PI / 180d;
                    }
                    break;
                }

            case 34:
                {
                    if (sweepDegrees == 180d)
                    {
                        if (GetQuadrant(arc.Center, arc.Tessellate()[1]) == 3)
                        {
                            result = startAngle * Math.PI / 180d;
                        }
                        else
                        {
                            result = endAngle * Math.PI / 180d;
                        }
                    }
                    else if (sweepDegrees < 180d)
                    {
                        result = startAngle * Math.PI / 180d;
                    }
                    else
                    {
                        result = endAngle * Math.PI / 180d;
                    }
                    break;
                }

            case 41:
                {
                    if (sweepDegrees == 180d)
                    {
                        if (GetQuadrant(arc.Center, arc.Tessellate()[1]) == 3)
                        {
                            result = endAngle * Math.PI / 180d;
                        }
                        else
                        {
                            result = startAngle * Math.PI / 180d;
                        }
                    }
                    else if (sweepDegrees < 180d)
                    {
                        result = startAngle * Math.PI / 180d;
                    }
                    else
                    {
                        result = endAngle * Math.PI / 180d;
                    }
                    break;
                }

            case 42:
                {
                    if (FindOtherQuadrant(arc, startQuadrant, endQuadrant) == 3)
                    {
                        result = endAngle * Math.PI / 180d;
                    }
                    else
                    {
                        result = startAngle * Math.PI / 180d;
                    }
                    break;
                }

            case 43:
                {
                    if (sweepDegrees == 180d)
                    {
                        if (GetQuadrant(arc.Center, arc.Tessellate()[1]) == 4)
                        {
                            result = endAngle * Math.PI / 180d;
                        }
                        else
                        {
                            result = startAngle * Math.PI / 180d;
                        }
                    }
                    else if (sweepDegrees < 180d)
                    {
                        result = endAngle * Math.PI / 180d;
                    }
                    else
                    {
                        result = startAngle * Math.PI / 180d;
                    }

                    break;
                }

            // These keys and any key without a case (for example one holding a 0 quadrant) change
            // nothing, so the method returns 0.
            case 15:
            case 16:
            case 17:
            case 18:
            case 19:
            case 20:
            case 35:
            case 36:
            case 37:
            case 38:
            case 39:
            case 40:
                {
                    break;
                }
        }

        return result;
    }

    /// <summary>
    /// Classifies a point by its position relative to the centre, comparing X and Y only. The tests
    /// run in order with inclusive bounds, so ties go to the first match. A point on the +X or +Y
    /// axis, or the centre itself, is quadrant 1. A point on the -X axis is 2 and one on the -Y
    /// axis is 3. Only NaN coordinates fail every test and leave 0.
    /// </summary>
    public static int GetQuadrant(XYZ center, XYZ point)
    {
        int quadrant = default;

        if (point.X >= center.X & point.Y >= center.Y)
        {
            quadrant = 1;
        }
        else if (point.X <= center.X & point.Y >= center.Y)
        {
            quadrant = 2;
        }
        else if (point.X <= center.X & point.Y <= center.Y)
        {
            quadrant = 3;
        }
        else if (point.X >= center.X & point.Y <= center.Y)
        {
            quadrant = 4;
        }

        return quadrant;
    }

    /// <summary>
    /// Walks the tessellated points from the second one onward. It returns the quadrant of the
    /// first point lying in neither of the two given quadrants, or 0 if every point stays within
    /// them. The caller uses this to tell which way an arc between opposite quadrants goes round.
    /// </summary>
    public static int FindOtherQuadrant(Arc arc, int firstQuadrant, int secondQuadrant)
    {
        int index, quadrant;
        int result = default;
        var points = arc.Tessellate().ToList();
        int lastIndex = points.Count() - 1;
        index = 1;
        for (; index <= lastIndex; index++)
        {
            quadrant = GetQuadrant(arc.Center, points[index]);

            if (!(quadrant == firstQuadrant) & !(quadrant == secondQuadrant))
            {
                result = quadrant;
                break;
            }
        }

        return result;
    }

    /// <summary>
    /// Drops the Z coordinate, keeping the point's X and Y in the Z=0 plane.
    /// </summary>
    public static XYZ FlattenToPlane(XYZ point)
    {
        return new XYZ(point.X, point.Y, 0d);
    }

    public static double RadiansToDegrees(double radians)
    {
        return 180d * radians / Math.PI;
    }

    public static double DegreesToRadians(double degrees)
    {
        return degrees * Math.PI / 180d;
    }

    /// <summary>
    /// Moves the point's Z into the Y slot, giving its view in the XZ plane as a flat XY point.
    /// </summary>
    public static XYZ ProjectToXZPlane(XYZ point)
    {
        return new XYZ(point.X, point.Z, 0d);
    }

    /// <summary>
    /// Compares only X and Y, each rounded to the given number of decimals, so points differing
    /// only in Z count as equal.
    /// </summary>
    public static bool AreEqualXYRounded(XYZ first, XYZ second, int digits)
    {
        return Math.Round(first.X, digits) == Math.Round(second.X, digits) & Math.Round(first.Y, digits) == Math.Round(second.Y, digits);
    }

    /// <summary>
    /// Builds one curve list from several face references. A wall contributes every curve of its
    /// face's first edge loop as is. Any other element has that loop merged into a single arc. The
    /// type test is an exact runtime type match, so only Wall itself takes the first branch. A
    /// reference whose face yields no loop makes loops[0] throw.
    /// </summary>
    public static List<Curve> CollectReferencedCurves(List<Reference> references, Document document)
    {
        int index;
        List<Curve> curves = new List<Curve>();
        List<CurveLoop> loops;
        foreach (Reference reference in references)
        {
            loops = GetFaceLoopsForReference(document, reference);
            if ((object)document.GetElement(reference.ElementId).GetType() == typeof(Wall))
            {
                var lastIndex = loops[0].Count() - 1;
                for (index = 0; index <= lastIndex; index++)
                {
                    curves.Add(loops[0].ToList()[index]);
                }
            }
            else
            {
                curves.Add(MergeCurvesIntoArc(loops[0].ToList(), document));
            }
        }

        return curves;
    }

    /// <summary>
    /// Returns the edge loops of the face that the reference points to. The element's geometry is
    /// read for the active view with ComputeReferences on, so faces carry references that can be
    /// compared. Each face's stable representation string is matched against the reference's. Only
    /// Solids at the top level of the element's geometry are searched, and an empty list comes back
    /// when no face matches.
    /// </summary>
    public static List<CurveLoop> GetFaceLoopsForReference(Document document, Reference reference)
    {
        var faceEnumerator = default(System.Collections.IEnumerator);
        IEnumerator<CurveLoop> loopEnumerator = default;
        Options options;
        List<CurveLoop> loops = new List<CurveLoop>();
        Element element = document.GetElement(reference.ElementId);
        options = new Options();
        options.ComputeReferences = true;
        options.View = document.ActiveView;
        string stableReference = reference.ConvertToStableRepresentation(document);

        foreach (GeometryObject geometryObject in element.get_Geometry(options))
        {
            if (geometryObject is Solid solid)
            {
                faceEnumerator = solid.Faces.GetEnumerator();
                while (faceEnumerator.MoveNext())
                {
                    Face face = (Autodesk.Revit.DB.Face)faceEnumerator.Current;
                    Reference faceReference = face.Reference;
                    if (faceReference != null && faceReference.ConvertToStableRepresentation(document).Equals(stableReference))
                    {
                        loopEnumerator = face.GetEdgesAsCurveLoops().GetEnumerator();
                        while (loopEnumerator.MoveNext())
                        {
                            CurveLoop loop = loopEnumerator.Current;
                            loops.Add(loop);
                        }
                    }
                }
            }
        }

        return loops;
    }

    /// <summary>
    /// Same geometry walk as GetFaceLoopsForReference, but it collects the edge loops of every face
    /// that has a reference, not just the referenced one. The list is returned typed as object.
    /// </summary>
    public static object GetAllFaceEdgeLoops(Document document, Reference reference)
    {
        var faceEnumerator = default(System.Collections.IEnumerator);
        IEnumerator<CurveLoop> loopEnumerator = default;
        Options options;
        List<CurveLoop> loops = new List<CurveLoop>();
        Element element = document.GetElement(reference.ElementId);
        options = new Options();
        options.ComputeReferences = true;
        options.View = document.ActiveView;

        foreach (GeometryObject geometryObject in element.get_Geometry(options))
        {
            if (geometryObject is Solid solid)
            {
                faceEnumerator = solid.Faces.GetEnumerator();
                while (faceEnumerator.MoveNext())
                {
                    Face face = (Autodesk.Revit.DB.Face)faceEnumerator.Current;
                    if ((object)face.Reference != null)
                    {
                        loopEnumerator = face.GetEdgesAsCurveLoops().GetEnumerator();
                        while (loopEnumerator.MoveNext())
                        {
                            CurveLoop loop = loopEnumerator.Current;
                            loops.Add(loop);
                        }
                    }
                }
            }
        }

        return loops;
    }

    /// <summary>
    /// Flattens each curve into a three-point arc at one common height, then unions them into a
    /// single arc. The height starts at the first curve's start Z and is lowered to any curve's
    /// maximum Z that is smaller. Example: the first curve starts at Z=5 and the curves' maxima are
    /// 5 and 4, so every arc is built at Z=4. The list must be non-empty.
    /// </summary>
    public static Curve MergeCurvesIntoArc(List<Curve> curves, Document document)
    {
        int index;
        double baseZ = curves[0].GetEndPoint(0).Z;
        int curveIndex;
        List<Curve> arcs;
        int arcIndex;
        Arc merged, arc;
        var lastCurveIndex = curves.Count() - 1;
        for (curveIndex = 0; curveIndex <= lastCurveIndex; curveIndex++)
        {
            if (GetMaxZ(curves[curveIndex]) < baseZ)
            {
                baseZ = GetMaxZ(curves[curveIndex]);
            }
        }

        arcs = new List<Curve>();
        var lastIndex = curves.Count() - 1;
        for (index = 0; index <= lastIndex; index++)
        {
            var curve = curves[index];
            XYZ start = new XYZ(curve.GetEndPoint(0).X, curve.GetEndPoint(0).Y, baseZ);
            XYZ end = new XYZ(curve.GetEndPoint(1).X, curve.GetEndPoint(1).Y, baseZ);
            // The second tessellated point serves as the arc's interior point. A straight segment
            // tessellates to just its two endpoints, so this point equals its end, Arc.Create
            // throws, and the catch below drops that curve silently. If no curve yields an arc,
            // arcs[0] throws.
            XYZ middle = new XYZ(curve.Tessellate()[1].X, curve.Tessellate()[1].Y, baseZ);
            try
            {
                arc = Arc.Create(start, end, middle);
                arcs.Add(arc);
            }
            catch (Exception ex)
            {
                Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(ex);
                Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
            }
        }

        // Folds the arcs left to right, so each union starts from the accumulated arc's centre and
        // radius.
        merged = (Autodesk.Revit.DB.Arc)arcs[0];
        int lastArcIndex = arcs.Count - 1;
        arcIndex = 1;
        for (; arcIndex <= lastArcIndex; arcIndex++)
        {
            merged = UnionArcs(merged, (Autodesk.Revit.DB.Arc)arcs[arcIndex], document);
        }

        return merged;
    }

    /// <summary>
    /// Shifts an angle up by one full turn; SubtractTwoPi below is the inverse.
    /// </summary>
    public static double AddTwoPi(double angle)
    {
        return angle + 2d * Math.PI;
    }

    public static double SubtractTwoPi(double angle)
    {
        return angle - 2d * Math.PI;
    }

    /// <summary>
    /// Joins two arcs into one arc on the first arc's centre and radius. Each arc's start angle
    /// comes from SelectArcAngleRadians and its end angle is start plus sweep (length divided by
    /// radius). A negative start, and its end with it, is lifted by 2π so both ranges use
    /// non-negative angles. The result spans the smaller start to the larger end. Example: [π/4,
    /// 3π/4] and [π/2, π] give [π/4, π]. The second arc's centre and radius are not used.
    /// </summary>
    public static Arc UnionArcs(Arc first, Arc second, Document document)
    {
        double firstStart = Microsoft.VisualBasic.CompilerServices.Conversions.ToDouble(SelectArcAngleRadians(first));
        double secondStart = Microsoft.VisualBasic.CompilerServices.Conversions.ToDouble(SelectArcAngleRadians(second));
        double firstEnd = firstStart + first.Length / first.Radius;
        double secondEnd = secondStart + second.Length / second.Radius;
        double startAngle;
        double endAngle;
        if (firstStart < 0d)
        {
            firstStart = AddTwoPi(firstStart);
            firstEnd = AddTwoPi(firstEnd);
        }

        if (secondStart < 0d)
        {
            secondStart = AddTwoPi(secondStart);
            secondEnd = AddTwoPi(secondEnd);
        }

        if (firstStart <= secondStart)
        {
            startAngle = firstStart;
        }
        else
        {
            startAngle = secondStart;
        }

        if (firstEnd >= secondEnd)
        {
            endAngle = firstEnd;
        }
        else
        {
            endAngle = secondEnd;
        }

        // The angles are measured from world X towards world Y, so the new arc lies horizontal at
        // the first arc's centre height.
        XYZ xAxis = new XYZ(1d, 0d, 0d);
        XYZ yAxis = new XYZ(0d, 1d, 0d);
        return Arc.Create(first.Center, first.Radius, startAngle, endAngle, xAxis, yAxis);
    }

    /// <summary>
    /// Rebuilds the arc through the same three points but from its end point to its start point,
    /// reversing its direction.
    /// </summary>
    public static Arc ReverseArc(Arc arc)
    {
        return Arc.Create(arc.GetEndPoint(1), arc.GetEndPoint(0), arc.Tessellate().ToList()[1]);
    }

    /// <summary>
    /// Returns true at the first cyclic curve found, and false for an empty list or one without
    /// such a curve.
    /// </summary>
    public static bool ContainsCyclicCurve(List<Curve> curves)
    {
        int lastIndex = curves.Count() - 1;

        for (int index = 0; index <= lastIndex; index++)
        {
            if (curves[index].IsCyclic)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Takes the highest Z among the curve's tessellated points. For a line these are just its two
    /// endpoints.
    /// </summary>
    public static double GetMaxZ(Curve curve)
    {
        double maxZ = curve.Tessellate()[0].Z;
        int lastIndex = curve.Tessellate().Count() - 1;

        for (int index = 1; index <= lastIndex; index++)
        {
            if (maxZ < curve.Tessellate()[index].Z)
            {
                maxZ = curve.Tessellate()[index].Z;
            }
        }

        return maxZ;
    }

    /// <summary>
    /// Writes the curves' tessellated end points to a temp file named after the given file name.
    /// The name is cut at the last occurrence of a separator string and a suffix is appended, so
    /// the name must contain the separator or Substring throws. File.Create overwrites an existing
    /// file. The encoder's byte-order-mark flag does not affect GetBytes, so no mark is written.
    /// </summary>
    public static void WriteCurvesToTempFile(List<Curve> curves, string fileName)
    {
        string text;
        FileStream file = File.Create(Path.GetTempPath() + fileName.Substring(0, fileName.LastIndexOf(StringLookup.bu(-1105305840))) + StringLookup.bu(-1105305832));

        text = string.Empty;
        foreach (Curve curve in curves)
        {
            // A cyclic curve's first and last tessellated points can coincide, so the second point
            // is written too, giving three points on its line instead of two.
            if (curve.IsCyclic)
            {
                text = text + curve.Tessellate()[0].ToString() + StringLookup.bu(-1105305620) + curve.Tessellate()[curve.Tessellate().Count() - 1].ToString() + StringLookup.bu(-1105305620) + curve.Tessellate()[1].ToString() + StringLookup.bu(-1105305961);
            }
            else
            {
                text = text + curve.Tessellate()[0].ToString() + StringLookup.bu(-1105305620) + curve.Tessellate()[curve.Tessellate().Count() - 1].ToString() + StringLookup.bu(-1105305961);
            }
        }

        byte[] bytes = new UTF8Encoding(true).GetBytes(text);
        file.Write(bytes, 0, bytes.Length);
        file.Close();
    }

    /// <summary>
    /// Returns the document path after its last separator. If no separator occurs, LastIndexOf
    /// gives -1 and the whole path comes back.
    /// </summary>
    public static string GetDocumentFileName(Document document)
    {
        return document.PathName.Substring(document.PathName.LastIndexOf(StringLookup.bu(-1105305612)) + 1);
    }

    /// <summary>
    /// Lays the curves out end to end along X, each as a straight line as long as the curve. The
    /// running offset makes each line start where the last one ended. Example: lengths 2 and 3 give
    /// X spans [0,2] and [2,5]. Each point passes through ProjectOntoXZ with Z=0, so its Y becomes
    /// 0 and all lines lie on the X axis.
    /// </summary>
    public static List<Curve> BuildLinesAlongX(List<Curve> curves)
    {
        double offset = 0d;
        List<Curve> lines = new List<Curve>();
        int lastIndex = curves.Count() - 1;

        for (int index = 0; index <= lastIndex; index++)
        {
            XYZ start = ProjectOntoXZ(new XYZ(offset, curves[index].Tessellate()[0].Y, 0d));
            XYZ end = ProjectOntoXZ(new XYZ(offset + curves[index].Length, curves[index].Tessellate()[curves[index].Tessellate().Count() - 1].Y, 0d));
            Curve line = Line.CreateBound(start, end);
            lines.Add(line);
            offset += curves[index].Length;
        }

        return lines;
    }

    /// <summary>
    /// Places the point's Z in the Y slot and drops the original Y.
    /// </summary>
    public static XYZ ProjectOntoXZ(XYZ point)
    {
        return new XYZ(point.X, point.Z, 0d);
    }

    /// <summary>
    /// Returns the distance along the arc from startAngle to endAngle, as the angle between them
    /// times the radius. Each angle is first brought into [0, 2π] by at most one shift of a full
    /// turn, then both are classed by GetQuadrantIndex. Same-quadrant pairs use the plain
    /// difference when start is smaller, or else the rest of the circle. Example: start π/4, end
    /// 3π/4, radius 2 gives key 12, angle π/2, distance π.
    /// </summary>
    public static double GetArcAngularDistance(double startAngle, double endAngle, Arc arc)
    {
        double angle = default;
        object quadrantKey;
        int startQuadrant, endQuadrant;
        double radius = arc.Radius;
        XYZ arcStart = arc.GetEndPoint(0);
        XYZ arcEnd = arc.GetEndPoint(1);
        // These are the quadrants of the arc's own endpoints. The diagonal cases below pass them
        // to FindOtherQuadrant to see which way the arc passes, independently of the two angle
        // arguments.
        startQuadrant = GetQuadrant(arc.Center, arcStart);
        endQuadrant = GetQuadrant(arc.Center, arcEnd);
        if (endAngle < 0d)
        {
            endAngle += 2d * Math.PI;
        }

        if (endAngle > 2d * Math.PI)
        {
            endAngle -= 2d * Math.PI;
        }

        if (startAngle < 0d)
        {
            startAngle += 2d * Math.PI;
        }

        if (startAngle > 2d * Math.PI)
        {
            startAngle -= 2d * Math.PI;
        }

        int endQuadrantIndex = Microsoft.VisualBasic.CompilerServices.Conversions.ToInteger(GetQuadrantIndex(endAngle));
        // GetQuadrantIndex returns a boxed int, so the key is built and compared through
        // late-bound runtime helpers. The comparisons with 11, 12 and so on are numeric.
        quadrantKey = Microsoft.VisualBasic.CompilerServices.Operators.AddObject(Microsoft.VisualBasic.CompilerServices.Operators.MultiplyObject(10, GetQuadrantIndex(startAngle)), endQuadrantIndex);
        if (Microsoft.VisualBasic.CompilerServices.Conversions.ToBoolean(Microsoft.VisualBasic.CompilerServices.Conversions.ToBoolean(Microsoft.VisualBasic.CompilerServices.Operators.CompareObjectEqual(quadrantKey, 11, false)) || Microsoft.VisualBasic.CompilerServices.Conversions.ToBoolean(Microsoft.VisualBasic.CompilerServices.Operators.CompareObjectEqual(quadrantKey, 22, false)) || Microsoft.VisualBasic.CompilerServices.Conversions.ToBoolean(Microsoft.VisualBasic.CompilerServices.Operators.CompareObjectEqual(quadrantKey, 33, false)) || Microsoft.VisualBasic.CompilerServices.Conversions.ToBoolean(Microsoft.VisualBasic.CompilerServices.Operators.CompareObjectEqual(quadrantKey, 44, false))))
        {
            if (startAngle < endAngle)
            {
                angle = endAngle - startAngle;
            }
            else
            {
                angle = 2d * Math.PI - (startAngle - endAngle);
            }
        }
        else if (Microsoft.VisualBasic.CompilerServices.Operators.ConditionalCompareObjectEqual(quadrantKey, 12, false))
        {
            angle = endAngle - startAngle;
        }
        else if (Microsoft.VisualBasic.CompilerServices.Operators.ConditionalCompareObjectEqual(quadrantKey, 13, false))
        {
            // For opposite quadrants 1 and 3, an arc passing through quadrant 2 means
            // counterclockwise travel with the plain difference. Otherwise the distance is the
            // complement of the reverse difference.
            if (FindOtherQuadrant(arc, startQuadrant, endQuadrant) == 2)
            {
                angle = endAngle - startAngle;
            }
            else
            {
                angle = 2d * Math.PI - (startAngle - endAngle);
            }
        }
        else if (Microsoft.VisualBasic.CompilerServices.Operators.ConditionalCompareObjectEqual(quadrantKey, 14, false))
        {
            angle = endAngle - startAngle;
        }
        else if (Microsoft.VisualBasic.CompilerServices.Operators.ConditionalCompareObjectEqual(quadrantKey, 21, false))
        {
            angle = endAngle - startAngle;
        }
        else if (Microsoft.VisualBasic.CompilerServices.Operators.ConditionalCompareObjectEqual(quadrantKey, 23, false))
        {
            angle = endAngle - startAngle;
        }
        else if (Microsoft.VisualBasic.CompilerServices.Operators.ConditionalCompareObjectEqual(quadrantKey, 24, false))
        {
            if (FindOtherQuadrant(arc, startQuadrant, endQuadrant) == 3)
            {
                angle = endAngle - startAngle;
            }
            else
            {
                angle = 2d * Math.PI - (startAngle - endAngle);
            }
        }
        else if (Microsoft.VisualBasic.CompilerServices.Operators.ConditionalCompareObjectEqual(quadrantKey, 31, false))
        {
            if (FindOtherQuadrant(arc, startQuadrant, endQuadrant) == 2)
            {
                angle = endAngle - startAngle;
            }
            else
            {
                angle = 2d * Math.PI - (startAngle - endAngle);
            }
        }
        else if (Microsoft.VisualBasic.CompilerServices.Operators.ConditionalCompareObjectEqual(quadrantKey, 32, false))
        {
            angle = endAngle - startAngle;
        }
        else if (Microsoft.VisualBasic.CompilerServices.Operators.ConditionalCompareObjectEqual(quadrantKey, 34, false))
        {
            angle = endAngle - startAngle;
        }
        else if (Microsoft.VisualBasic.CompilerServices.Operators.ConditionalCompareObjectEqual(quadrantKey, 41, false))
        {
            // From quadrant 4 to 1 the end angle is numerically smaller, so the distance wraps
            // past 2π. Example: start 7π/4, end π/4 gives 2π − 3π/2 = π/2.
            angle = 2d * Math.PI - (startAngle - endAngle);
        }
        else if (Microsoft.VisualBasic.CompilerServices.Operators.ConditionalCompareObjectEqual(quadrantKey, 42, false))
        {
            if (FindOtherQuadrant(arc, startQuadrant, endQuadrant) == 3)
            {
                angle = endAngle - startAngle;
            }
            else
            {
                angle = 2d * Math.PI - (startAngle - endAngle);
            }
        }
        else if (Microsoft.VisualBasic.CompilerServices.Operators.ConditionalCompareObjectEqual(quadrantKey, 43, false))
        {
            angle = endAngle - startAngle;
        }

        // Any key without a branch leaves the angle at 0 and the result at 0. Math.Abs makes a
        // negative difference count as a positive length.
        return Math.Abs(angle * radius);
    }


    /// <summary>
    /// Creates a model curve in its own transaction, so it cannot be called while another
    /// transaction is open on the document. The sketch plane is horizontal through the curve's
    /// start point, so the curve must lie at that height. The curve gets a newly made line style in
    /// the given colour with projection weight 15.
    /// </summary>
    public static ModelCurve CreateColoredModelCurve(Curve curve, Document document, Color color)
    {
        Transaction transaction = new Transaction(document, StringLookup.bu(-1105305604));
        transaction.Start();
        Plane plane = Plane.CreateByNormalAndOrigin(new XYZ(0d, 0d, 1d), curve.GetEndPoint(0));
        SketchPlane sketchPlane = SketchPlane.Create(document, plane);
        ModelCurve modelCurve = document.Create.NewModelCurve(curve, sketchPlane);
        modelCurve.LineStyle = CreateColoredLineStyle(document, color, 15);
        transaction.Commit();
        return modelCurve;
    }

    /// <summary>
    /// Creates a model curve like CreateColoredModelCurve but keeps its default line style. It sets
    /// projection weight 1 on that style's category, which changes the weight for every curve drawn
    /// with that category.
    /// </summary>
    public static ModelCurve CreateModelCurve(Curve curve, Document document)
    {
        Transaction transaction = new Transaction(document, StringLookup.bu(-1105305604));
        transaction.Start();
        Plane plane = Plane.CreateByNormalAndOrigin(new XYZ(0d, 0d, 1d), curve.GetEndPoint(0));
        SketchPlane sketchPlane = SketchPlane.Create(document, plane);
        var modelCurve = document.Create.NewModelCurve(curve, sketchPlane);
        var lineStyle = (Autodesk.Revit.DB.GraphicsStyle)modelCurve.LineStyle;
        lineStyle.GraphicsStyleCategory.SetLineWeight(1, Autodesk.Revit.DB.GraphicsStyleType.Projection);

        transaction.Commit();
        return modelCurve;
    }

    /// <summary>
    /// Adds a new subcategory of Lines with the given colour and projection weight and returns its
    /// projection graphics style. It opens no transaction, so the caller must already be inside
    /// one. The name is a fixed base plus the first unused number from 1 up: if base1 and base2
    /// exist, base3 is created.
    /// </summary>
    public static Element CreateColoredLineStyle(Document document, Color color, int lineWeight)
    {
        var categories = document.Settings.Categories;
        string styleName = StringLookup.bu(-1105305905);
        var linesCategory = document.Settings.Categories[BuiltInCategory.OST_Lines];
        int suffix = 1;
        while (linesCategory.SubCategories.Contains(styleName + Microsoft.VisualBasic.CompilerServices.Conversions.ToString(suffix)))
        {
            suffix += 1;
        }

        styleName += Microsoft.VisualBasic.CompilerServices.Conversions.ToString(suffix);
        var subcategory = categories.NewSubcategory(linesCategory, styleName);
        subcategory.LineColor = color;
        subcategory.SetLineWeight(lineWeight, Autodesk.Revit.DB.GraphicsStyleType.Projection);
        return subcategory.GetGraphicsStyle(Autodesk.Revit.DB.GraphicsStyleType.Projection);
    }

    /// <summary>
    /// Returns a 2D point whose X is a distance from the arc's start and whose Y is the input
    /// point's Z, comparing in plan only. A point matching the arc's start to 10 decimals, or one
    /// for which no connector can be built, gets distance 0.
    /// </summary>
    public static XYZ ComputeArcOffsetPoint(XYZ point, Arc arc, Document document, bool flag)
    {
        XYZ arcStart = new XYZ(arc.GetEndPoint(0).X, arc.GetEndPoint(0).Y, 0);
        XYZ result;
        Autodesk.Revit.DB.Curve connector;
        var flatPoint = new XYZ(point.X, point.Y, 0);
        if (AreEqualXYRounded(arcStart, flatPoint, 10))
        {
            result = new XYZ(0, point.Z, 0);
        }
        else
        {
            var target = new XYZ(point.X, point.Y, 0);
            connector = GetShorterConnector(arc, target);
            if (!Microsoft.VisualBasic.Information.IsNothing(connector))
            {
                double length = connector.Length;
                result = new XYZ(length, point.Z, 0);
            }
            else
            {
                result = new XYZ(0, point.Z, 0);
            }
        }

        return result;
    }

    /// <summary>
    /// Builds a plan connector from the arc's first tessellated point to the given point. If the
    /// point coincides with that start, Line.CreateBound throws and null is returned. If the first
    /// tessellation segment is no longer than the straight distance, the connector is a three-point
    /// arc from start to the point through the second tessellated point. Otherwise it is the
    /// straight line.
    /// </summary>
    public static Curve GetShorterConnector(Arc arc, XYZ point)
    {
        Curve result;
        XYZ start = new XYZ(arc.Tessellate()[0].X, arc.Tessellate()[0].Y, 0);
        XYZ next = new XYZ(arc.Tessellate()[1].X, arc.Tessellate()[1].Y, 0d);
        var firstSegment = Autodesk.Revit.DB.Line.CreateBound(start, next);
        Line connector;
        try
        {
            connector = Autodesk.Revit.DB.Line.CreateBound(start, point);
        }
        catch (Exception ex)
        {
            Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(ex);
            Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
            return null;
        }

        var arcThroughPoint = Arc.Create(start, point, next);
        if (firstSegment.Length <= connector.Length)
        {
            result = arcThroughPoint;
        }
        else
        {
            result = Autodesk.Revit.DB.Line.CreateBound(start, point);
        }

        return result;
    }

    /// <summary>
    /// Maps an angle in radians to its quarter turn, 1 for [0, π/2) through 4 for [3π/2, 2π). A
    /// negative angle is lifted once by 2π, so -π/4 gives 4. Angles of 2π or more, or below -2π,
    /// match no range and give 0.
    /// </summary>
    public static object GetQuadrantIndex(double angle)
    {
        int quadrant = 0;
        if (angle < 0d)
        {
            angle += 2d * Math.PI;
        }

        if (angle >= 0d & angle < Math.PI / 2d)
        {
            quadrant = 1;
        }

        if (angle >= Math.PI / 2d & angle < Math.PI)
        {
            quadrant = 2;
        }

        if (angle >= Math.PI & angle < 3d * Math.PI / 2d)
        {
            quadrant = 3;
        }

        if (angle >= 3d * Math.PI / 2d & angle < 2d * Math.PI)
        {
            quadrant = 4;
        }

        return quadrant;
    }

    /// <summary>
    /// Builds a one-line text with both endpoints' X and Y and the curve's runtime type name,
    /// joined by fixed pieces from StringLookup; Z is left out.
    /// </summary>
    public static string DescribeCurveEndpoints(Curve curve)
    {
        return StringLookup.bu(-1105305649) + Microsoft.VisualBasic.CompilerServices.Conversions.ToString(curve.GetEndPoint(0).X) + StringLookup.bu(-1105305645) + Microsoft.VisualBasic.CompilerServices.Conversions.ToString(curve.GetEndPoint(0).Y) + StringLookup.bu(-1105305690) + Microsoft.VisualBasic.CompilerServices.Conversions.ToString(curve.GetEndPoint(1).X) + StringLookup.bu(-1105305645) + Microsoft.VisualBasic.CompilerServices.Conversions.ToString(curve.GetEndPoint(1).Y) + StringLookup.bu(-1105305674) + curve.GetType().ToString();
    }

    /// <summary>
    /// Converts a value in the document's display length unit into Revit's internal length unit,
    /// feet. For a document in millimetres, 304.8 becomes 1.0.
    /// </summary>
    public static double ToInternalLength(Document document, double value)
    {
        ForgeTypeId unitTypeId = document.GetUnits().GetFormatOptions(SpecTypeId.Length).GetUnitTypeId();
        return UnitUtils.ConvertToInternalUnits(value, unitTypeId);
    }

    /// <summary>
    /// Converts an internal length back through a new clOldConnector built for the document,
    /// passing the length unit kind.
    /// </summary>
    public static double ConvertFromInternalLength(Document document, double value)
    {
        clOldConnector connector = new clOldConnector(document);
        return connector.ConvertFromInternalUnits(document, value, InternalUnitType.Length);
    }

    /// <summary>
    /// Appends the indices, each followed by a fixed terminator, to a temp file whose name comes
    /// from the given file name. As in WriteCurvesToTempFile, the name is cut at the last
    /// separator, which must be present. AppendAllText creates the file if it is missing and
    /// otherwise adds to its end.
    /// </summary>
    public static void AppendIndicesToFile(List<int> indices, string fileName)
    {
        string filePath = System.IO.Path.GetTempPath() + fileName.Substring(0, fileName.LastIndexOf(StringLookup.bu(-1105305840))) + StringLookup.bu(-1105305726);
        string text = string.Empty;
        foreach (var index in indices)
        {
            text = text + Microsoft.VisualBasic.CompilerServices.Conversions.ToString(index) + StringLookup.bu(-1105305961);
        }

        System.IO.File.AppendAllText(filePath, text);
    }
}
