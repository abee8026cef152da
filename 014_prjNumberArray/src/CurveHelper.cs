/*
 * Finds where a given curve meets a Revit element, after both are passed through SetCurveZ,
 * SetCurveX or SetCurveY. Which of the three is used depends on an axis code held in
 * RevitCurveHelpers.NumberSet.ZAxis, and GetSketchAxisName can produce such a code by probing the
 * active view. CollectElementCurves and CollectGeometryCurves gather curves and solid edges from
 * geometry. The two TryGet methods compare those curves, a wall or pipe curve, or a bounding-box
 * rectangle, against the given curve through IntersectCurves, which calls Curve's intersection
 * method by reflection. Exceptions are caught and come back as false, null or an empty list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

/// <summary>
/// Every member is static and the class has no fields. The state these methods share is
/// RevitCurveHelpers.NumberSet.ZAxis, which is read again on each call. In the collecting methods,
/// a value that matches none of the three codes adds curves unchanged.
/// </summary>
internal sealed class CurveHelper
{
    /// <summary>
    /// Returns the Id of the level whose Name equals the string value of a parameter on the active
    /// view, or null when no level matches. The loop has no break, so if several levels share that
    /// name, the last one enumerated wins.
    /// </summary>
    public static ElementId FindLevelIdByViewParameter(Document e)
    {
        IEnumerator<Element> enumerator = null;
        ElementId result = null;
        // If the view lacks this parameter, parameter is null and no level can match.
        Parameter parameter = e.ActiveView.LookupParameter(StringResolver.dj(1772142300));
        if (parameter == null)
        {
            return null;
        }
        FilteredElementCollector filteredElementCollector = new FilteredElementCollector(e);
        // OfClass(typeof(Level)) limits the collection to levels, so the cast below always yields
        // a Level.
        ICollection<Element> elements = filteredElementCollector.OfClass(typeof(Level)).ToElements();
        try
        {
            enumerator = elements.GetEnumerator();
            while (enumerator.MoveNext())
            {
                Element current = enumerator.Current;
                Level level = current as Level;
                // With the text-compare flag false, CompareString does a binary comparison, so
                // "Level 1" and "level 1" do not match.
                if (Operators.CompareString(level.Name, parameter.AsString(), false) == 0)
                {
                    result = level.Id;
                }
            }
        }
        finally
        {
            if (enumerator != null)
            {
                enumerator.Dispose();
            }
        }
        // This is still null when nothing matched.
        return result;
    }

    /// <summary>
    /// Returns true when Revit refuses to create a detail curve along p in the active view, and
    /// false when it accepts it. Creating and deleting elements needs an open transaction. Without
    /// one, the call throws and the method reports the line as rejected.
    /// </summary>
    public static bool IsDetailCurveRejected(Document e, Line p)
    {
        bool result;
        try
        {
            // Any exception from creating the curve, including one for a line the view cannot
            // hold, ends up in the catch below.
            DetailCurve newElementId = e.Create.NewDetailCurve(e.ActiveView, p);
            // The test curve is deleted right away, so an accepted probe leaves no new element
            // behind.
            e.Delete(newElementId.Id);
            result = false;
        }
        catch (Exception)
        {
            // The exception itself is discarded, and only the fact of failure is kept.
            result = true;
        }
        return result;
    }

    /// <summary>
    /// Picks an axis code by trying three 10-unit lines from the origin, along Z, then Y, then X.
    /// The first line the view rejects decides the code. For example, if the Z line is accepted but
    /// (0,0,0)-(0,10,0) throws, the result is the 1772142139 code. If all three lines are accepted,
    /// the same code as a rejected Z line is returned.
    /// </summary>
    public static string GetSketchAxisName(Document e)
    {
        string result;
        // Each probe goes through IsDetailCurveRejected, which creates and deletes a detail curve.
        // This method therefore has the same transaction needs.
        if (CurveHelper.IsDetailCurveRejected(e, Line.CreateBound(new XYZ(0.0, 0.0, 0.0), new XYZ(0.0, 0.0, 10.0))))
        {
            result = StringResolver.dj(1772142131);
        }
        else if (CurveHelper.IsDetailCurveRejected(e, Line.CreateBound(new XYZ(0.0, 0.0, 0.0), new XYZ(0.0, 10.0, 0.0))))
        {
            result = StringResolver.dj(1772142139);
        }
        else if (CurveHelper.IsDetailCurveRejected(e, Line.CreateBound(new XYZ(0.0, 0.0, 0.0), new XYZ(10.0, 0.0, 0.0))))
        {
            result = StringResolver.dj(1772142115);
        }
        else
        {
            // This fallback equals the first branch, so only a rejected Y or X probe can give
            // either of the other codes.
            result = StringResolver.dj(1772142131);
        }
        return result;
    }

    /// <summary>
    /// Appends to p every curve in e's geometry as seen in the active view, plus the edges of any
    /// solids it contains. Nested instances are handed to CollectGeometryCurves. Curves are passed
    /// through SetCurveZ, SetCurveX or SetCurveY according to NumberSet.ZAxis. Nothing is removed
    /// from p, so existing entries stay in front of the new ones.
    /// </summary>
    public static void CollectElementCurves(Element e, ref List<Curve> p)
    {
        IEnumerator<GeometryObject> enumerator = null;
        IEnumerator enumerator2 = null;
        // Non-visible objects are included, so hidden lines of the element also become candidates.
        Options options = new Options();
        options.IncludeNonVisibleObjects = true;
        options.ComputeReferences = true;
        // Tying the options to the active view makes the geometry the one that view shows.
        options.View = e.Document.ActiveView;
        // Elements with no geometry for these options are skipped entirely. The geometry is then
        // fetched a second time for the loop.
        if (!Information.IsNothing(e.get_Geometry(options)))
        {
            GeometryElement geometryElement = e.get_Geometry(options);
            try
            {
                enumerator = geometryElement.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    GeometryObject current = enumerator.Current;
                    Curve curve = current as Curve;
                    try
                    {
                        if (curve != null)
                        {
                            // The first code uses SetCurveZ, the second uses SetCurveX, and the
                            // third uses SetCurveY. Any other code adds the curve as it is.
                            string zAxis = RevitCurveHelpers.NumberSet.ZAxis;
                            if (zAxis == StringResolver.dj(1772142115))
                            {
                                curve = RevitCurveHelpers.SetCurveZ(curve, 0.0, StringResolver.dj(1772142123));
                            }
                            else if (zAxis == StringResolver.dj(1772142139))
                            {
                                curve = RevitCurveHelpers.SetCurveX(curve, 0.0, StringResolver.dj(1772142123));
                            }
                            else if (zAxis == StringResolver.dj(1772142131))
                            {
                                // Under the third code, curves that IsSlantedLine rejects are
                                // skipped, and the continue moves on to the next geometry object.
                                if (!CurveHelper.IsSlantedLine(curve))
                                {
                                    continue;
                                }
                                curve = RevitCurveHelpers.SetCurveY(curve, 0.0, StringResolver.dj(1772142123));
                            }
                            // The continue after this add stops a curve object from also going
                            // through the Solid and GeometryInstance tests.
                            p.Add(curve);
                            continue;
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failed transform drops the curve and leaves the exception unreported.
                        // Control then falls through to the Solid and GeometryInstance casts,
                        // which do not match a Curve.
                        ProjectData.SetProjectError(ex);
                        string message = ex.Message;
                        ProjectData.ClearProjectError();
                    }

                    // Each solid edge is turned into a curve and handled the same way as a free
                    // curve. One edge that fails is caught on its own, and the rest are still
                    // processed.
                    Solid solid = current as Solid;
                    if (solid != null)
                    {
                        try
                        {
                            enumerator2 = solid.Edges.GetEnumerator();
                            while (enumerator2.MoveNext())
                            {
                                Edge edge = (Edge)enumerator2.Current;
                                // The curve variable is reused for the edge curve.
                                curve = edge.AsCurve();
                                try
                                {
                                    if (curve != null)
                                    {
                                        string zAxis = RevitCurveHelpers.NumberSet.ZAxis;
                                        if (zAxis == StringResolver.dj(1772142115))
                                        {
                                            curve = RevitCurveHelpers.SetCurveZ(curve, 0.0, StringResolver.dj(1772142123));
                                        }
                                        else if (zAxis == StringResolver.dj(1772142139))
                                        {
                                            curve = RevitCurveHelpers.SetCurveX(curve, 0.0, StringResolver.dj(1772142123));
                                        }
                                        else if (zAxis == StringResolver.dj(1772142131))
                                        {
                                            if (!CurveHelper.IsSlantedLine(curve))
                                            {
                                                // This continue moves to the next edge, not to the
                                                // next geometry object.
                                                continue;
                                            }
                                            curve = RevitCurveHelpers.SetCurveY(curve, 0.0, StringResolver.dj(1772142123));
                                        }
                                        p.Add(curve);
                                    }
                                }
                                catch (Exception ex2)
                                {
                                    ProjectData.SetProjectError(ex2);
                                    string message2 = ex2.Message;
                                    ProjectData.ClearProjectError();
                                }
                            }
                        }
                        finally
                        {
                            if (enumerator2 is IDisposable)
                            {
                                (enumerator2 as IDisposable).Dispose();
                            }
                        }
                    }
                    // Instance geometry is expanded once through CollectGeometryCurves, which has
                    // no GeometryInstance branch. Instances nested inside it are therefore not
                    // collected.
                    GeometryInstance geometryInstance = current as GeometryInstance;
                    if (geometryInstance != null)
                    {
                        GeometryElement instanceGeometry = geometryInstance.GetInstanceGeometry();
                        if (!Information.IsNothing(instanceGeometry))
                        {
                            // The same list p is passed on, so curves from the instance are
                            // appended after the ones already gathered.
                            CurveHelper.CollectGeometryCurves(instanceGeometry, ref p);
                        }
                    }
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    enumerator.Dispose();
                }
            }
        }
    }

    /// <summary>
    /// Does the same per-object work as the loop in CollectElementCurves, but on a GeometryElement
    /// that is already in hand. It handles free curves and solid edges only. Results are appended
    /// to p.
    /// </summary>
    public static void CollectGeometryCurves(GeometryElement e, ref List<Curve> p)
    {
        IEnumerator<GeometryObject> enumerator = null;
        IEnumerator enumerator2 = null;
        try
        {
            enumerator = e.GetEnumerator();
            while (enumerator.MoveNext())
            {
                GeometryObject current = enumerator.Current;
                Curve curve = current as Curve;
                try
                {
                    if (curve != null)
                    {
                        string zAxis = RevitCurveHelpers.NumberSet.ZAxis;
                        // The branches here are the same as in CollectElementCurves, so a change
                        // to one needs the same change in both.
                        if (zAxis == StringResolver.dj(1772142115))
                        {
                            curve = RevitCurveHelpers.SetCurveZ(curve, 0.0, StringResolver.dj(1772142123));
                        }
                        else if (zAxis == StringResolver.dj(1772142139))
                        {
                            curve = RevitCurveHelpers.SetCurveX(curve, 0.0, StringResolver.dj(1772142123));
                        }
                        else if (zAxis == StringResolver.dj(1772142131))
                        {
                            if (!CurveHelper.IsSlantedLine(curve))
                            {
                                continue;
                            }
                            curve = RevitCurveHelpers.SetCurveY(curve, 0.0, StringResolver.dj(1772142123));
                        }
                        p.Add(curve);
                        continue;
                    }
                }
                catch (Exception ex)
                {
                    ProjectData.SetProjectError(ex);
                    string message = ex.Message;
                    ProjectData.ClearProjectError();
                }

                // After a free curve the code continues, so this point is reached only for
                // non-curve objects or for a curve whose transform threw.
                Solid solid = current as Solid;
                if (solid != null)
                {
                    try
                    {
                        enumerator2 = solid.Edges.GetEnumerator();
                        while (enumerator2.MoveNext())
                        {
                            Edge edge = (Edge)enumerator2.Current;
                            curve = edge.AsCurve();
                            try
                            {
                                if (curve != null)
                                {
                                    string zAxis = RevitCurveHelpers.NumberSet.ZAxis;
                                    if (zAxis == StringResolver.dj(1772142115))
                                    {
                                        curve = RevitCurveHelpers.SetCurveZ(curve, 0.0, StringResolver.dj(1772142123));
                                    }
                                    else if (zAxis == StringResolver.dj(1772142139))
                                    {
                                        curve = RevitCurveHelpers.SetCurveX(curve, 0.0, StringResolver.dj(1772142123));
                                    }
                                    else if (zAxis == StringResolver.dj(1772142131))
                                    {
                                        if (!CurveHelper.IsSlantedLine(curve))
                                        {
                                            continue;
                                        }
                                        curve = RevitCurveHelpers.SetCurveY(curve, 0.0, StringResolver.dj(1772142123));
                                    }
                                    p.Add(curve);
                                }
                            }
                            catch (Exception ex2)
                            {
                                ProjectData.SetProjectError(ex2);
                                string message2 = ex2.Message;
                                ProjectData.ClearProjectError();
                            }
                        }
                    }
                    finally
                    {
                        if (enumerator2 is IDisposable)
                        {
                            (enumerator2 as IDisposable).Dispose();
                        }
                    }
                }
            }
        }
        finally
        {
            if (enumerator != null)
            {
                enumerator.Dispose();
            }
        }
    }

    /// <summary>
    /// Returns false when iCurve.IsVertical(5) holds. It also returns false for an arc whose start
    /// and end X, or start and end Y, differ by less than 0.0001, and returns true otherwise.
    /// Non-arc curves are tested only by IsVertical.
    /// </summary>
    public static bool IsSlantedLine(Curve e)
    {
        iCurve iCurve = mFun.NiC(e);
        bool result;
        // mFun.NiC wraps e in an iCurve, and these tests run on that wrapper.
        if (iCurve.IsVertical(5))
        {
            result = false;
        }
        else if ((iCurve.isArc() & Math.Abs(iCurve.StartPoint().X - iCurve.EndPoint().X) < 0.0001))
        {
            result = false;
        }
        else if ((iCurve.isArc() & Math.Abs(iCurve.StartPoint().Y - iCurve.EndPoint().Y) < 0.0001))
        {
            result = false;
        }
        else
        {
            // For example, an arc from (0,0) to (3,4) differs in both X and Y, so it counts as
            // slanted.
            result = true;
        }
        return result;
    }

    /// <summary>
    /// Sets t to the first point found where p meets e and returns true. It returns false when
    /// nothing is found or anything throws, and in that case t is left as it was. p is only
    /// reassigned locally, because it is not passed by ref.
    /// </summary>
    public static bool TryGetIntersectionPoint(Element e, Curve p, ref XYZ t)
    {
        XYZ corner1 = null;
        XYZ corner2 = null;
        XYZ corner3 = null;
        XYZ corner4 = null;
        Curve curve = null;
        iCurve iCurve = null;
        List<Curve> list = new List<Curve>();
        try
        {
            // The test compares exact runtime types, so a subclass of Wall or Pipe goes to the
            // other branch.
            if (e.GetType() == typeof(Wall) | e.GetType() == typeof(Pipe))
            {
                // The element's curve comes from iCurve.C of a wrapper built with a null document.
                // It and p are transformed with the same axis function.
                iCurve = new iCurve(e, (Document)null);
                string zAxis = RevitCurveHelpers.NumberSet.ZAxis;
                if (zAxis == StringResolver.dj(1772142115))
                {
                    curve = RevitCurveHelpers.SetCurveZ(iCurve.C, 0.0, StringResolver.dj(1772142123));
                    p = RevitCurveHelpers.SetCurveZ(p, 0.0, StringResolver.dj(1772142123));
                }
                else if (zAxis == StringResolver.dj(1772142139))
                {
                    curve = RevitCurveHelpers.SetCurveX(iCurve.C, 0.0, StringResolver.dj(1772142123));
                    p = RevitCurveHelpers.SetCurveX(p, 0.0, StringResolver.dj(1772142123));
                }
                else if (zAxis == StringResolver.dj(1772142131))
                {
                    curve = RevitCurveHelpers.SetCurveY(iCurve.C, 0.0, StringResolver.dj(1772142123));
                    p = RevitCurveHelpers.SetCurveY(p, 0.0, StringResolver.dj(1772142123));
                }
                // If ZAxis matches none of the three codes, curve is still null at this point and
                // null is what gets added.
                list.Add(curve);
            }
            else
            {
                // For other elements, the collected curves are already transformed, so only p
                // needs the same treatment here.
                CurveHelper.CollectElementCurves(e, ref list);
                if (list.Count > 0)
                {
                    string zAxis = RevitCurveHelpers.NumberSet.ZAxis;
                    if (zAxis == StringResolver.dj(1772142115))
                    {
                        p = RevitCurveHelpers.SetCurveZ(p, 0.0, StringResolver.dj(1772142123));
                    }
                    else if (zAxis == StringResolver.dj(1772142139))
                    {
                        p = RevitCurveHelpers.SetCurveX(p, 0.0, StringResolver.dj(1772142123));
                    }
                    else if (zAxis == StringResolver.dj(1772142131))
                    {
                        p = RevitCurveHelpers.SetCurveY(p, 0.0, StringResolver.dj(1772142123));
                    }
                }
                else if (Information.IsNothing(iCurve))
                {
                    // When no curves were collected, the element's active-view bounding box gives
                    // the candidates. An element with no box in that view returns false.
                    BoundingBoxXYZ boundingBox = e.get_BoundingBox(e.Document.ActiveView);
                    if (Information.IsNothing(boundingBox))
                    {
                        // This return happens inside the try, so t is still unchanged.
                        return false;
                    }
                    string zAxis = RevitCurveHelpers.NumberSet.ZAxis;
                    if (zAxis == StringResolver.dj(1772142115))
                    {
                        corner1 = new XYZ(0.0, boundingBox.Max.Y, boundingBox.Max.Z);
                        corner2 = new XYZ(0.0, boundingBox.Min.Y, boundingBox.Max.Z);
                        corner3 = new XYZ(0.0, boundingBox.Min.Y, boundingBox.Min.Z);
                        corner4 = new XYZ(0.0, boundingBox.Max.Y, boundingBox.Min.Z);
                        p = RevitCurveHelpers.SetCurveZ(p, 0.0, StringResolver.dj(1772142123));
                    }
                    else if (zAxis == StringResolver.dj(1772142139))
                    {
                        corner1 = new XYZ(boundingBox.Max.X, 0.0, boundingBox.Max.Z);
                        corner2 = new XYZ(boundingBox.Max.X, 0.0, boundingBox.Min.Z);
                        corner3 = new XYZ(boundingBox.Min.X, 0.0, boundingBox.Min.Z);
                        corner4 = new XYZ(boundingBox.Min.X, 0.0, boundingBox.Max.Z);
                        p = RevitCurveHelpers.SetCurveX(p, 0.0, StringResolver.dj(1772142123));
                    }
                    else if (zAxis == StringResolver.dj(1772142131))
                    {
                        corner1 = new XYZ(boundingBox.Max.X, boundingBox.Max.Y, 0.0);
                        corner2 = new XYZ(boundingBox.Max.X, boundingBox.Min.Y, 0.0);
                        corner3 = new XYZ(boundingBox.Min.X, boundingBox.Min.Y, 0.0);
                        corner4 = new XYZ(boundingBox.Min.X, boundingBox.Max.Y, 0.0);
                        p = RevitCurveHelpers.SetCurveY(p, 0.0, StringResolver.dj(1772142123));
                    }
                    // The four corners form a closed loop, with edges 1-2, 2-3, 3-4 and 4-1. For
                    // example, under the third code a box from (0,0,z) to (4,2,z) gives (4,2,0),
                    // (4,0,0), (0,0,0) and (0,2,0).
                    Line line = Line.CreateBound(corner1, corner2);
                    Line line2 = Line.CreateBound(corner2, corner3);
                    Line line3 = Line.CreateBound(corner3, corner4);
                    Line line4 = Line.CreateBound(corner4, corner1);
                    list.Add(line);
                    list.Add(line2);
                    list.Add(line3);
                    list.Add(line4);
                }
            }
            // Candidates are tried in list order, and the first one with a non-empty result ends
            // the search.
            foreach (Curve current in list)
            {
                List<XYZ> list2 = CurveHelper.IntersectCurves(current, p);
                if (list2 != null && list2.Count > 0)
                {
                    // Only the first point of that result is kept, and any others are dropped.
                    t = list2[0];
                    return true;
                }
            }
        }
        catch (Exception ex)
        {
            // Every exception, including one from IntersectCurves setup, ends as a plain false.
            ProjectData.SetProjectError(ex);
            ex.Message.ToString();
            ProjectData.ClearProjectError();
        }
        return false;
    }

    /// <summary>
    /// Builds candidates the same way as TryGetIntersectionPoint, but appends every point found for
    /// every candidate to t instead of stopping at the first. t must not be null, because the final
    /// Count check runs outside the try.
    /// </summary>
    public static bool TryGetIntersectionPoints(Element e, Curve p, ref List<XYZ> t)
    {
        XYZ corner1 = null;
        XYZ corner2 = null;
        XYZ corner3 = null;
        XYZ corner4 = null;
        Curve curve = null;
        iCurve iCurve = null;
        List<Curve> list = new List<Curve>();
        try
        {
            // This branch and the candidate building below match TryGetIntersectionPoint, so the
            // two methods should change together.
            if (e.GetType() == typeof(Wall) | e.GetType() == typeof(Pipe))
            {
                iCurve = new iCurve(e, (Document)null);
                string zAxis = RevitCurveHelpers.NumberSet.ZAxis;
                if (zAxis == StringResolver.dj(1772142115))
                {
                    curve = RevitCurveHelpers.SetCurveZ(iCurve.C, 0.0, StringResolver.dj(1772142123));
                    p = RevitCurveHelpers.SetCurveZ(p, 0.0, StringResolver.dj(1772142123));
                }
                else if (zAxis == StringResolver.dj(1772142139))
                {
                    curve = RevitCurveHelpers.SetCurveX(iCurve.C, 0.0, StringResolver.dj(1772142123));
                    p = RevitCurveHelpers.SetCurveX(p, 0.0, StringResolver.dj(1772142123));
                }
                else if (zAxis == StringResolver.dj(1772142131))
                {
                    curve = RevitCurveHelpers.SetCurveY(iCurve.C, 0.0, StringResolver.dj(1772142123));
                    p = RevitCurveHelpers.SetCurveY(p, 0.0, StringResolver.dj(1772142123));
                }
                list.Add(curve);
            }
            else
            {
                // Curves collected here are appended to the same list that the loop below walks.
                CurveHelper.CollectElementCurves(e, ref list);
                if (list.Count > 0)
                {
                    string zAxis = RevitCurveHelpers.NumberSet.ZAxis;
                    if (zAxis == StringResolver.dj(1772142115))
                    {
                        p = RevitCurveHelpers.SetCurveZ(p, 0.0, StringResolver.dj(1772142123));
                    }
                    else if (zAxis == StringResolver.dj(1772142139))
                    {
                        p = RevitCurveHelpers.SetCurveX(p, 0.0, StringResolver.dj(1772142123));
                    }
                    else if (zAxis == StringResolver.dj(1772142131))
                    {
                        p = RevitCurveHelpers.SetCurveY(p, 0.0, StringResolver.dj(1772142123));
                    }
                }
                else if (Information.IsNothing(iCurve))
                {
                    // When there is no bounding box, the method returns false even if t already
                    // holds points.
                    BoundingBoxXYZ boundingBox = e.get_BoundingBox(e.Document.ActiveView);
                    if (Information.IsNothing(boundingBox))
                    {
                        return false;
                    }
                    string zAxis = RevitCurveHelpers.NumberSet.ZAxis;
                    if (zAxis == StringResolver.dj(1772142115))
                    {
                        corner1 = new XYZ(0.0, boundingBox.Max.Y, boundingBox.Max.Z);
                        corner2 = new XYZ(0.0, boundingBox.Min.Y, boundingBox.Max.Z);
                        corner3 = new XYZ(0.0, boundingBox.Min.Y, boundingBox.Min.Z);
                        corner4 = new XYZ(0.0, boundingBox.Max.Y, boundingBox.Min.Z);
                        p = RevitCurveHelpers.SetCurveZ(p, 0.0, StringResolver.dj(1772142123));
                    }
                    else if (zAxis == StringResolver.dj(1772142139))
                    {
                        corner1 = new XYZ(boundingBox.Max.X, 0.0, boundingBox.Max.Z);
                        corner2 = new XYZ(boundingBox.Max.X, 0.0, boundingBox.Min.Z);
                        corner3 = new XYZ(boundingBox.Min.X, 0.0, boundingBox.Min.Z);
                        corner4 = new XYZ(boundingBox.Min.X, 0.0, boundingBox.Max.Z);
                        p = RevitCurveHelpers.SetCurveX(p, 0.0, StringResolver.dj(1772142123));
                    }
                    else if (zAxis == StringResolver.dj(1772142131))
                    {
                        corner1 = new XYZ(boundingBox.Max.X, boundingBox.Max.Y, 0.0);
                        corner2 = new XYZ(boundingBox.Max.X, boundingBox.Min.Y, 0.0);
                        corner3 = new XYZ(boundingBox.Min.X, boundingBox.Min.Y, 0.0);
                        corner4 = new XYZ(boundingBox.Min.X, boundingBox.Max.Y, 0.0);
                        p = RevitCurveHelpers.SetCurveY(p, 0.0, StringResolver.dj(1772142123));
                    }
                    Line line2 = Line.CreateBound(corner1, corner2);
                    Line line3 = Line.CreateBound(corner2, corner3);
                    Line line4 = Line.CreateBound(corner3, corner4);
                    Line line = Line.CreateBound(corner4, corner1);
                    list.Add(line2);
                    list.Add(line3);
                    list.Add(line4);
                    list.Add(line);
                }
            }
            // Unlike the single-point method, p is made unbound before intersecting, so it is
            // treated as an infinite line. This alters whatever curve object p refers to at this
            // point. When no code matched, that is the caller's own curve.
            p.MakeUnbound();
            List<Curve>.Enumerator enumerator = list.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    Curve current = enumerator.Current;
                    // Each candidate is intersected with the unbound p. Points from different
                    // candidates are not merged, so a shared corner can appear twice.
                    List<XYZ> list2 = CurveHelper.IntersectCurves(current, p);
                    if (list2 != null && list2.Count > 0)
                    {
                        // The loop copies every returned point, in the order IntersectCurves gave
                        // them.
                        int num = list2.Count - 1;
                        for (int i = 0; i <= num; i++)
                        {
                            XYZ item = list2[i];
                            t.Add(item);
                        }
                    }
                }
            }
            finally
            {
                enumerator.Dispose();
            }
        }
        catch (Exception ex)
        {
            ProjectData.SetProjectError(ex);
            ex.Message.ToString();
            ProjectData.ClearProjectError();
        }
        // The count includes points t held on entry, so a non-empty t returns true even when no
        // new hit was found.
        return (t.Count > 0);
    }

    /// <summary>
    /// Intersects e with p and returns the points found, or an empty list. It first tries a Curve
    /// method looked up by name that takes a second argument of a type found by name in the Curve
    /// assembly. If that method is missing, throws or yields nothing, it tries the same method name
    /// with a by-ref IntersectionResultArray. Every failure is caught and ends in the list built so
    /// far.
    /// </summary>
    private static List<XYZ> IntersectCurves(Curve e, Curve p)
    {
        List<XYZ> list = new List<XYZ>();
        MethodInfo methodInfo = null;
        // GetType returns null when the assembly defines no type of that name, so the first
        // attempt is skipped.
        Type type = typeof(Curve).Assembly.GetType(StringResolver.dj(1772142080));
        if (type != null)
        {
            // The lookup needs an exact parameter list of Curve and the found type, and otherwise
            // returns null.
            methodInfo = typeof(Curve).GetMethod(StringResolver.dj(1772142163), new Type[]
            {
                typeof(Curve),
                type
            });
        }
        if (methodInfo != null)
        {
            try
            {
                // Enum.Parse throws when the name is not a member of that type. The catch then
                // lets the second attempt run.
                object obj = RuntimeHelpers.GetObjectValue(Enum.Parse(type, StringResolver.dj(1772142147)));
                object objectValue = RuntimeHelpers.GetObjectValue(methodInfo.Invoke(e, new object[]
                {
                    p,
                    obj
                }));
                // The returned object's property is read and converted to SetComparisonResult. A
                // missing property makes property null, and the exception that follows goes to the
                // catch.
                PropertyInfo property = objectValue.GetType().GetProperty(StringResolver.dj(1772142512));
                SetComparisonResult setComparisonResult = (SetComparisonResult)Conversions.ToInteger(property.GetValue(RuntimeHelpers.GetObjectValue(objectValue), null));
                // For these four comparison results, the endpoints of e are recorded. Any other
                // result leaves the list empty, and the by-ref overload is tried next.
                switch (setComparisonResult)
                {
                    case SetComparisonResult.Overlap:
                    case SetComparisonResult.Subset:
                    case SetComparisonResult.Superset:
                    case SetComparisonResult.Equal:
                        list.Add(e.GetEndPoint(0));
                        list.Add(e.GetEndPoint(1));
                        break;
                }
                // An empty list here falls through to the second attempt.
                if (list.Count > 0)
                {
                    return list;
                }
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                ProjectData.ClearProjectError();
            }
        }
        try
        {
            // MakeByRefType is needed because the overload's second parameter is by-ref. Without
            // it, GetMethod finds no match.
            Type type2 = typeof(IntersectionResultArray).MakeByRefType();
            MethodInfo method = typeof(Curve).GetMethod(StringResolver.dj(1772142163), new Type[]
            {
                typeof(Curve),
                type2
            });
            // The array starts out null. Invoke writes the by-ref result back into the argument
            // array, not into this local.
            IntersectionResultArray intersectionResultArray = null;
            if (method != null)
            {
                object[] array = new object[]
                {
                    p,
                    intersectionResultArray
                };
                // The return value is a boxed SetComparisonResult, which is converted through an
                // integer.
                object instance = RuntimeHelpers.GetObjectValue(method.Invoke(e, array));
                SetComparisonResult setComparisonResult = (SetComparisonResult)Conversions.ToInteger(instance);
                switch (setComparisonResult)
                {
                    case SetComparisonResult.Overlap:
                    case SetComparisonResult.Subset:
                    case SetComparisonResult.Superset:
                    case SetComparisonResult.Equal:
                        {
                            // For the four overlap-type results, a bound e returns its two
                            // endpoints straight away. An unbound e goes on to read the result
                            // array.
                            bool flag2 = e != null && e.IsBound;
                            if (flag2)
                            {
                                list.Add(e.GetEndPoint(0));
                                list.Add(e.GetEndPoint(1));
                                return list;
                            }
                            break;
                        }
                }
                // array[1] holds what the call wrote back for the by-ref parameter. A null means
                // no result array, and the list stays empty.
                object objectValue2 = RuntimeHelpers.GetObjectValue(array[1]);
                if (objectValue2 != null)
                {
                    Type arrayType = objectValue2.GetType();
                    PropertyInfo property2 = arrayType.GetProperty(StringResolver.dj(1772142525));
                    MethodInfo method2 = arrayType.GetMethod(StringResolver.dj(1772142504));
                    // The count property gives the number of results, and index i runs from 0 to
                    // count minus 1.
                    int num = Conversions.ToInteger(property2.GetValue(RuntimeHelpers.GetObjectValue(objectValue2), null));
                    int num2 = num - 1;
                    int i = 0;
                    while (i <= num2)
                    {
                        object objectValue3 = RuntimeHelpers.GetObjectValue(method2.Invoke(RuntimeHelpers.GetObjectValue(objectValue2), new object[]
                        {
                            i
                        }));
                        // Each item is fetched by index through the looked-up method, and the
                        // named property is read from it as an XYZ. A null item throws, and points
                        // added before the failure are kept.
                        object objectValue4 = RuntimeHelpers.GetObjectValue(objectValue3.GetType().GetProperty(StringResolver.dj(1772142483)).GetValue(RuntimeHelpers.GetObjectValue(objectValue3), null));
                        list.Add((XYZ)objectValue4);
                        i++;
                    }
                }
            }
        }
        catch (Exception ex2)
        {
            ProjectData.SetProjectError(ex2);
            ProjectData.ClearProjectError();
        }
        // Reached after the second attempt, or after it failed. It returns whatever points were
        // added.
        return list;
    }
}
