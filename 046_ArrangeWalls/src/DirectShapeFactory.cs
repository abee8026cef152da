/*
 * Creates DirectShape elements in a chosen built-in category from several kinds of geometry, with
 * one overload per input type. Every overload follows the same pattern: when the document is
 * already modifiable, the element is created inside the caller's transaction; otherwise a
 * transaction named "Создать DirectShape" is started, committed and disposed here. CreateElement,
 * SetShape and naming share one try whose errors are swallowed. The result is null if
 * CreateElement failed, or an element possibly lacking its shape or name if a later step failed.
 * Only the single-Solid overload regenerates the document.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;


static class DirectShapeFactory
{
    /// <summary>
    /// Passes the geometry list straight to SetShape, so every object in it must be a kind
    /// DirectShape accepts. An unacceptable object makes SetShape throw after the element already
    /// exists.
    /// </summary>
    public static DirectShape CreateDirectShape(Document document, IList<GeometryObject> geometryObjects, string Name, BuiltInCategory builtInCategory)
    {
        DirectShape ds = null;
        if (document.IsModifiable)
        {
            try
            {
                ds = DirectShape.CreateElement(document, new ElementId(builtInCategory));
                ds.SetShape(geometryObjects);

                // Name is set last, so a SetShape failure leaves the element with its default
                // name.
                ds.Name = Name;
            }
            catch
            { }
        }
        else
        {
            // No transaction is open here, so one is started for the creation. Dispose in finally
            // ends it even if Start or Commit throws.
            Transaction t = new Transaction(document);
            try
            {
                t.Start("Создать DirectShape");
                try
                {
                    ds = DirectShape.CreateElement(document, new ElementId(builtInCategory));
                    ds.SetShape(geometryObjects);

                    ds.Name = Name;
                }
                catch
                { }

                // Commit runs even when the inner try swallowed an error, so an element created
                // before the failure is kept in the document.
                t.Commit();
            }
            finally
            {
                t.Dispose();
            }
        }

        return ds;
    }

    /// <summary>
    /// Wraps a single XYZ in point geometry via ToPoint, producing a one-point shape.
    /// </summary>
    public static DirectShape CreateDirectShape(Document document, XYZ XYZ, string Name, BuiltInCategory builtInCategory)
    {
        DirectShape ds = null;
        if (document.IsModifiable)
        {
            try
            {
                ds = DirectShape.CreateElement(document, new ElementId(builtInCategory));
                ds.SetShape(new List<GeometryObject>() { XYZ.ToPoint() });

                ds.Name = Name;
            }
            catch
            { }
        }
        else
        {
            Transaction t = new Transaction(document);
            try
            {
                t.Start("Создать DirectShape");
                try
                {
                    ds = DirectShape.CreateElement(document, new ElementId(builtInCategory));
                    ds.SetShape(new List<GeometryObject>() { XYZ.ToPoint() });

                    ds.Name = Name;
                }
                catch
                { }

                t.Commit();
            }
            finally
            {
                t.Dispose();
            }
        }

        return ds;
    }

    /// <summary>
    /// Converts each XYZ to a point in input order, so n coordinates give one shape holding n
    /// points.
    /// </summary>
    public static DirectShape CreateDirectShape(Document document, IList<XYZ> XYZs, string Name, BuiltInCategory builtInCategory)
    {
        DirectShape ds = null;
        if (document.IsModifiable)
        {
            try
            {
                ds = DirectShape.CreateElement(document, new ElementId(builtInCategory));
                ds.SetShape(XYZs.Select<XYZ, GeometryObject>(x => x.ToPoint()).ToList());

                ds.Name = Name;
            }
            catch
            { }
        }
        else
        {
            Transaction t = new Transaction(document);
            try
            {
                t.Start("Создать DirectShape");
                try
                {
                    ds = DirectShape.CreateElement(document, new ElementId(builtInCategory));
                    ds.SetShape(XYZs.Select<XYZ, GeometryObject>(x => x.ToPoint()).ToList());

                    ds.Name = Name;
                }
                catch
                { }

                t.Commit();
            }
            finally
            {
                t.Dispose();
            }
        }

        return ds;
    }

    /// <summary>
    /// Stores the one curve as the whole shape.
    /// </summary>
    public static DirectShape CreateDirectShape(Document document, Curve curve, string Name, BuiltInCategory builtInCategory)
    {
        DirectShape ds = null;
        if (document.IsModifiable)
        {
            try
            {
                ds = DirectShape.CreateElement(document, new ElementId(builtInCategory));
                ds.SetShape(new List<GeometryObject>() { curve });

                ds.Name = Name;
            }
            catch
            { }
        }
        else
        {
            Transaction t = new Transaction(document);
            try
            {
                t.Start("Создать DirectShape");
                try
                {
                    ds = DirectShape.CreateElement(document, new ElementId(builtInCategory));
                    ds.SetShape(new List<GeometryObject>() { curve });

                    ds.Name = Name;
                }
                catch
                { }
                t.Commit();
            }
            finally
            {
                t.Dispose();
            }
        }

        return ds;
    }

    /// <summary>
    /// Each curve is upcast into a new List of GeometryObject, because SetShape takes that list
    /// type and an IList of Curve cannot be passed as one.
    /// </summary>
    public static DirectShape CreateDirectShape(Document document, IList<Curve> curves, string Name, BuiltInCategory builtInCategory)
    {
        DirectShape ds = null;
        if (document.IsModifiable)
        {
            try
            {
                ds = DirectShape.CreateElement(document, new ElementId(builtInCategory));
                ds.SetShape(curves.Select<Curve, GeometryObject>(x => x).ToList());

                ds.Name = Name;
            }
            catch
            { }
        }
        else
        {
            Transaction t = new Transaction(document);
            try
            {
                t.Start("Создать DirectShape");
                try
                {
                    ds = DirectShape.CreateElement(document, new ElementId(builtInCategory));
                    ds.SetShape(curves.Select<Curve, GeometryObject>(x => x).ToList());

                    ds.Name = Name;
                }
                catch
                { }

                t.Commit();
            }
            finally
            {
                t.Dispose();
            }
        }

        return ds;
    }

    /// <summary>
    /// Enumerates the loop's curves in loop order; the shape receives loose curves, not a
    /// CurveLoop.
    /// </summary>
    public static DirectShape CreateDirectShape(Document document, CurveLoop curveLoop, string Name, BuiltInCategory builtInCategory)
    {
        DirectShape ds = null;
        if (document.IsModifiable)
        {
            try
            {
                ds = DirectShape.CreateElement(document, new ElementId(builtInCategory));
                ds.SetShape(curveLoop.ToList().Select<Curve, GeometryObject>(x => x).ToList());

                ds.Name = Name;
            }
            catch
            { }
        }
        else
        {
            Transaction t = new Transaction(document);
            try
            {
                t.Start("Создать DirectShape");
                try
                {
                    ds = DirectShape.CreateElement(document, new ElementId(builtInCategory));
                    ds.SetShape(curveLoop.ToList().Select<Curve, GeometryObject>(x => x).ToList());

                    ds.Name = Name;
                }
                catch
                { }

                t.Commit();
            }
            finally
            {
                t.Dispose();
            }
        }

        return ds;
    }

    /// <summary>
    /// Flattens all loops into one curve list. For example, two loops of four lines each give a
    /// shape of eight separate curves, with no record of which loop each came from.
    /// </summary>
    public static DirectShape CreateDirectShape(Document document, List<CurveLoop> curveLoops, string Name, BuiltInCategory builtInCategory)
    {
        DirectShape ds = null;
        if (document.IsModifiable)
        {
            try
            {
                ds = DirectShape.CreateElement(document, new ElementId(builtInCategory));
                ds.SetShape(curveLoops.SelectMany<CurveLoop, Curve>(x => x).Select<Curve, GeometryObject>(x => x).ToList());

                ds.Name = Name;
            }
            catch
            { }
        }
        else
        {
            Transaction t = new Transaction(document);
            try
            {
                t.Start("Создать DirectShape");
                try
                {
                    ds = DirectShape.CreateElement(document, new ElementId(builtInCategory));
                    ds.SetShape(curveLoops.SelectMany<CurveLoop, Curve>(x => x).Select<Curve, GeometryObject>(x => x).ToList());

                    ds.Name = Name;
                }
                catch
                { }

                t.Commit();
            }
            finally
            {
                t.Dispose();
            }
        }

        return ds;
    }

    /// <summary>
    /// Regenerate is called after the swallowed try in both branches, so the document is
    /// regenerated even when creation failed.
    /// </summary>
    public static DirectShape CreateDirectShape(Document document, Solid solid, string Name, BuiltInCategory builtInCategory)
    {
        DirectShape ds = null;
        if (document.IsModifiable)
        {
            try
            {
                ds = DirectShape.CreateElement(document, new ElementId(builtInCategory));
                ds.SetShape(new List<GeometryObject>() { solid });

                ds.Name = Name;
            }
            catch
            { }

            document.Regenerate();
        }
        else
        {
            Transaction t = new Transaction(document);
            try
            {
                t.Start("Создать DirectShape");
                try
                {
                    ds = DirectShape.CreateElement(document, new ElementId(builtInCategory));
                    ds.SetShape(new List<GeometryObject>() { solid });

                    ds.Name = Name;
                }
                catch
                { }
                // Regenerate comes before Commit, inside the transaction opened here.
                document.Regenerate();
                t.Commit();
            }
            finally
            {
                t.Dispose();
            }
        }

        return ds;
    }

    /// <summary>
    /// Unlike the single-Solid overload, this one never regenerates; the solids are upcast to
    /// GeometryObject in input order.
    /// </summary>
    public static DirectShape CreateDirectShape(Document document, IList<Solid> solids, string Name, BuiltInCategory builtInCategory)
    {
        DirectShape ds = null;
        if (document.IsModifiable)
        {
            try
            {
                ds = DirectShape.CreateElement(document, new ElementId(builtInCategory));
                ds.SetShape(solids.Select<Solid, GeometryObject>(x => x).ToList());

                ds.Name = Name;
            }
            catch
            { }

        }
        else
        {
            Transaction t = new Transaction(document);
            try
            {
                t.Start("Создать DirectShape");
                try
                {
                    ds = DirectShape.CreateElement(document, new ElementId(builtInCategory));
                    ds.SetShape(solids.Select<Solid, GeometryObject>(x => x).ToList());

                    ds.Name = Name;
                }
                catch
                { }

                t.Commit();
            }
            finally
            {
                t.Dispose();
            }
        }

        return ds;
    }
}
