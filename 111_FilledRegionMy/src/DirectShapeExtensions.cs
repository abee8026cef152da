/*
 * Wraps Revit geometry (points, curves, curve loops or solids) in a DirectShape element of a given
 * category and name. Every Create method follows one pattern. If the document is already
 * modifiable, the element is built straight away; otherwise the method opens, and then commits,
 * its own transaction. Exceptions are swallowed, so a method returns null only when
 * DirectShape.CreateElement itself fails; if SetShape or the name assignment fails, the new
 * element is still returned. ToPoint turns an XYZ into Point geometry for the overloads that take
 * points.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

/// <summary>
/// GeometryObject扩展方法
/// </summary>
internal static class DirectShapeExtensions
{
    /// <summary>
    /// A raw XYZ is not a GeometryObject, so it is wrapped in a Point before SetShape can accept
    /// it.
    /// </summary>
    public static Point ToPoint(this XYZ xyz)
    {
        Point retVal = Point.Create(xyz);
        return retVal;
    }

    /// <summary>
    /// Gives one Point per XYZ, in the same order.
    /// </summary>
    public static List<Point> ToPoints(this List<XYZ> xyzs)
    {
        List<Point> points = xyzs.Select(o => o.ToPoint()).ToList();
        return points;
    }

    /// <summary>
    /// This overload takes ready-made GeometryObjects and passes the list to SetShape unchanged.
    /// </summary>
    public static DirectShape CreateShapeFromCurves(Document document, IList<GeometryObject> geometry
        , string name, BuiltInCategory category)
    {
        DirectShape retVal = null;
        var t = document.IsModifiable;
        // IsModifiable being true means the caller already has a transaction open, and Revit will
        // not start a second one inside it, so the element is created within the caller's
        // transaction.
        if (t)
        {
            try
            {
                retVal = DirectShape.CreateElement(document, new ElementId(category));
                retVal.SetShape(geometry);
                retVal.Name = name;
            }
            catch
            {
                // ignored
            }
        }
        else
        {
            using (Transaction trans = new Transaction(document))
            {
                // The name string only labels the transaction in the undo history.
                trans.Start("正在创建临时图元");
                try
                {
                    retVal = DirectShape.CreateElement(document, new ElementId(category));
                    retVal.SetShape(geometry);
                    retVal.Name = name;
                }
                catch
                {
                    // ignored
                }

                // Commit runs even after a swallowed failure, so an element made by CreateElement
                // stays in the model even when its shape or name was never set.
                trans.Commit();
            }
        }

        // Null here means CreateElement threw; any non-null result may still be missing its shape
        // or name.
        return retVal;
    }

    /// <summary>
    /// The single point becomes one Point, so the element holds exactly one geometry object.
    /// </summary>
    public static DirectShape CreateShapeFromPoint(Document document, XYZ point
        , string name, BuiltInCategory category)
    {
        DirectShape retVal = null;
        var t = document.IsModifiable;
        if (t)
        {
            try
            {
                retVal = DirectShape.CreateElement(document, new ElementId(category));
                // The list is built at this call, so the caller's XYZ stays untouched.
                retVal.SetShape(new List<GeometryObject> { point.ToPoint() });
                retVal.Name = name;
            }
            catch
            {
                // ignored
            }
        }
        else
        {
            using (Transaction trans = new Transaction(document))
            {
                trans.Start("正在创建临时图元");
                try
                {
                    retVal = DirectShape.CreateElement(document, new ElementId(category));
                    retVal.SetShape(new List<GeometryObject> { point.ToPoint() });
                    retVal.Name = name;
                }
                catch
                {
                    // ignored
                }

                trans.Commit();
            }
        }

        return retVal;
    }

    /// <summary>
    /// This overload takes a list of XYZ, and each one becomes a Point, so the shape is a point
    /// cloud and not curves.
    /// </summary>
    public static DirectShape CreateShapeFromCurves(Document document, IList<XYZ> points
        , string name, BuiltInCategory category)
    {
        DirectShape retVal = null;
        var t = document.IsModifiable;
        if (t)
        {
            try
            {
                retVal = DirectShape.CreateElement(document, new ElementId(category));
                // The cast is needed because SetShape takes IList<GeometryObject> and ToPoint
                // returns Point.
                retVal.SetShape(points.Select(o => (GeometryObject)o.ToPoint()).ToList());
                retVal.Name = name;
            }
            catch
            {
                // ignored
            }
        }
        else
        {
            using (Transaction trans = new Transaction(document))
            {
                trans.Start("正在创建临时图元");
                try
                {
                    retVal = DirectShape.CreateElement(document, new ElementId(category));
                    retVal.SetShape(points.Select(o => (GeometryObject)o.ToPoint()).ToList());
                    retVal.Name = name;
                }
                catch
                {
                    // ignored
                }

                trans.Commit();
            }
        }

        return retVal;
    }

    /// <summary>
    /// Wraps a single curve as the element's only geometry object.
    /// </summary>
    public static DirectShape CreateShapeFromCurve(Document document, Curve curve
        , string name, BuiltInCategory category)
    {
        DirectShape retVal = null;
        var t = document.IsModifiable;
        if (t)
        {
            try
            {
                retVal = DirectShape.CreateElement(document, new ElementId(category));
                retVal.SetShape(new List<GeometryObject> { curve });
                retVal.Name = name;
            }
            catch
            {
                // ignored
            }
        }
        else
        {
            using (Transaction trans = new Transaction(document))
            {
                trans.Start("正在创建临时图元");
                try
                {
                    retVal = DirectShape.CreateElement(document, new ElementId(category));
                    retVal.SetShape(new List<GeometryObject> { curve });
                    retVal.Name = name;
                }
                catch
                {
                    // ignored
                }

                trans.Commit();
            }
        }

        return retVal;
    }

    /// <summary>
    /// IList&lt;Curve&gt; cannot be passed as IList&lt;GeometryObject&gt; because generic lists are
    /// invariant, so each curve is cast into a new list.
    /// </summary>
    public static DirectShape CreateShapeFromCurves(Document document, IList<Curve> curves
        , string name, BuiltInCategory category)
    {
        DirectShape retVal = null;
        var t = document.IsModifiable;
        if (t)
        {
            try
            {
                retVal = DirectShape.CreateElement(document, new ElementId(category));
                retVal.SetShape(curves.Select(o => (GeometryObject)o).ToList());
                retVal.Name = name;
            }
            catch
            {
                // ignored
            }
        }
        else
        {
            using (Transaction trans = new Transaction(document))
            {
                trans.Start("正在创建临时图元");
                try
                {
                    retVal = DirectShape.CreateElement(document, new ElementId(category));
                    retVal.SetShape(curves.Select(o => (GeometryObject)o).ToList());
                    retVal.Name = name;
                }
                catch
                {
                    // ignored
                }

                trans.Commit();
            }
        }

        return retVal;
    }

    /// <summary>
    /// Only the curves of the loop are stored; the element does not keep them grouped as a loop.
    /// </summary>
    public static DirectShape CreateShapeFromCurveLoop(Document document, CurveLoop curveLoop
        , string name, BuiltInCategory category)
    {
        DirectShape retVal = null;
        var t = document.IsModifiable;
        if (t)
        {
            try
            {
                retVal = DirectShape.CreateElement(document, new ElementId(category));
                // ToList enumerates the loop's curves in their loop order.
                retVal.SetShape(curveLoop.ToList().Select(o => (GeometryObject)o).ToList());
                retVal.Name = name;
            }
            catch
            {
                // ignored
            }
        }
        else
        {
            using (Transaction trans = new Transaction(document))
            {
                trans.Start("正在创建临时图元");
                try
                {
                    retVal = DirectShape.CreateElement(document, new ElementId(category));
                    retVal.SetShape(curveLoop.ToList().Select(o => (GeometryObject)o).ToList());
                    retVal.Name = name;
                }
                catch
                {
                    // ignored
                }

                trans.Commit();
            }
        }

        return retVal;
    }

    /// <summary>
    /// All loops are flattened into one list, so a single element holds the curves of every loop,
    /// with no record of where one loop ends.
    /// </summary>
    public static DirectShape CreateShapeFromCurveLoops(Document document, List<CurveLoop> curveLoops
        , string name, BuiltInCategory category)
    {
        DirectShape retVal = null;
        var t = document.IsModifiable;
        if (t)
        {
            try
            {
                retVal = DirectShape.CreateElement(document, new ElementId(category));
                retVal.SetShape(curveLoops.SelectMany(o => o.ToList()).Select(o => (GeometryObject)o).ToList());
                retVal.Name = name;
            }
            catch
            {
                // ignored
            }
        }
        else
        {
            using (Transaction trans = new Transaction(document))
            {
                trans.Start("正在创建临时图元");
                try
                {
                    retVal = DirectShape.CreateElement(document, new ElementId(category));
                    retVal.SetShape(curveLoops.SelectMany(o => o.ToList()).Select(o => (GeometryObject)o).ToList());
                    retVal.Name = name;
                }
                catch
                {
                    // ignored
                }

                trans.Commit();
            }
        }

        return retVal;
    }

    /// <summary>
    /// Wraps a single solid as the element's only geometry object.
    /// </summary>
    public static DirectShape CreateShapeFromSolid(Document document, Solid solid
        , string name, BuiltInCategory category)
    {
        DirectShape retVal = null;
        var t = document.IsModifiable;
        if (t)
        {
            try
            {
                retVal = DirectShape.CreateElement(document, new ElementId(category));
                retVal.SetShape(new List<GeometryObject> { solid });
                retVal.Name = name;
            }
            catch
            {
                // ignored
            }
        }
        else
        {
            using (Transaction trans = new Transaction(document))
            {
                trans.Start("正在创建临时图元");
                try
                {
                    retVal = DirectShape.CreateElement(document, new ElementId(category));
                    retVal.SetShape(new List<GeometryObject> { solid });
                    retVal.Name = name;
                }
                catch
                {
                    // ignored
                }

                trans.Commit();
            }
        }

        return retVal;
    }

    /// <summary>
    /// This overload takes solids, and each one is cast to GeometryObject for SetShape.
    /// </summary>
    public static DirectShape CreateShapeFromCurves(Document document, IList<Solid> solids
        , string name, BuiltInCategory category)
    {
        DirectShape retVal = null;
        var t = document.IsModifiable;
        if (t)
        {
            try
            {
                retVal = DirectShape.CreateElement(document, new ElementId(category));
                retVal.SetShape(solids.Select(o => (GeometryObject)o).ToList());
                retVal.Name = name;
            }
            catch
            {
                // ignored
            }
        }
        else
        {
            using (Transaction trans = new Transaction(document))
            {
                trans.Start("正在创建临时图元");
                try
                {
                    retVal = DirectShape.CreateElement(document, new ElementId(category));
                    retVal.SetShape(solids.Select(o => (GeometryObject)o).ToList());
                    retVal.Name = name;
                }
                catch
                {
                    // ignored
                }

                trans.Commit();
            }
        }

        return retVal;
    }
}
