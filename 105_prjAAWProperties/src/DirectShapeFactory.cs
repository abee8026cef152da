/*
 * Builds a DirectShape element of a chosen built-in category from several kinds of input (raw
 * geometry, points, curves, curve loops, solids), names it, and returns it, or returns null if any
 * step throws. Every overload follows the same two-branch pattern. When the document is already
 * modifiable, the work runs inside the caller's open transaction, and a half-built element is
 * deleted on failure. Otherwise the overload opens its own transaction named "New". Collections
 * are converted item by item through ViewHelpers or CreateObj helpers, while a single curve or
 * solid is passed to SetShape as is.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

/// <summary>
/// Callers must check the returned DirectShape for null, since every failure is swallowed and
/// reported only that way.
/// </summary>
internal static class DirectShapeFactory
{
    /// <summary>
    /// Takes geometry objects that are already built and passes the list to SetShape unchanged.
    /// </summary>
    public static DirectShape CreateDirectShape(Document doc, IList<GeometryObject> data, string othername, BuiltInCategory category)
    {
        // A modifiable document is already inside an edit, and starting another Transaction then
        // fails, so this branch reuses the caller's edit instead of opening its own.
        bool flag = doc.IsModifiable;
        DirectShape ds = null;
        if (flag)
        {
            try
            {
                // Converting the BuiltInCategory to an ElementId gives the category's id.
                // CreateElement adds the element to the document before any geometry is set, so a
                // later failure would leave an empty shape behind.
                ds = DirectShape.CreateElement(doc, new ElementId(category));
                ds.SetShape(data);
                ds.Name = othername;
            }
            catch
            {
                // A non-null ds here means CreateElement succeeded but SetShape or the name
                // assignment threw. The element is deleted so the caller's transaction does not
                // keep an empty shape. If CreateElement itself threw, ds is still null and nothing
                // is deleted.
                if (ds != null)
                {
                    doc.Delete(ds.Id);
                }
                ds = null;
            }
        }
        else
        {
            // The using block disposes the transaction whether it was committed or rolled back.
            using (Transaction transaction = new Transaction(doc))
            {
                // The commit runs only if creation succeeded; otherwise the work is rolled back.
                transaction.Start("New");
                try
                {
                    ds = DirectShape.CreateElement(doc, new ElementId(category));
                    ds.SetShape(data);
                    ds.Name = othername;
                }
                catch
                {
                    // No Delete is needed in this branch, because RollBack below discards the
                    // element created inside the transaction.
                    ds = null;
                }
                if (ds != null)
                {
                    transaction.Commit();
                }
                else
                {
                    transaction.RollBack();
                }
            }
        }
        // The result is the new element, or null if creation, shaping or naming threw.
        return ds;
    }

    /// <summary>
    /// Wraps a single point in a one-item list after converting it with ViewHelpers.ToPoint.
    /// </summary>
    public static DirectShape CreateDirectShape(Document doc, XYZ data, string othername, BuiltInCategory category)
    {
        bool flag = doc.IsModifiable;
        DirectShape ds = null;
        if (flag)
        {
            try
            {
                ds = DirectShape.CreateElement(doc, new ElementId(category));
                ds.SetShape(new List<GeometryObject>()
                {
                    ViewHelpers.ToPoint(data)
                });
                ds.Name = othername;
            }
            catch
            {
                if (ds != null)
                {
                    doc.Delete(ds.Id);
                }
                ds = null;
            }
        }
        else
        {
            using (Transaction transaction = new Transaction(doc))
            {
                transaction.Start("New");
                try
                {
                    ds = DirectShape.CreateElement(doc, new ElementId(category));
                    ds.SetShape(new List<GeometryObject>()
                    {
                        ViewHelpers.ToPoint(data)
                    });
                    ds.Name = othername;
                }
                catch
                {
                    ds = null;
                }
                if (ds != null)
                {
                    transaction.Commit();
                }
                else
                {
                    transaction.RollBack();
                }
            }
        }
        return ds;
    }

    /// <summary>
    /// Makes one geometry object per input point, in input order.
    /// </summary>
    public static DirectShape CreateDirectShape(Document doc, IList<XYZ> data, string othername, BuiltInCategory category)
    {
        bool flag = doc.IsModifiable;
        DirectShape ds = null;
        if (flag)
        {
            try
            {
                ds = DirectShape.CreateElement(doc, new ElementId(category));
                // A null list makes Select throw ArgumentNullException, which the catch below
                // turns into a null result after deleting the new element.
                ds.SetShape(data.Select<XYZ, GeometryObject>(x => ViewHelpers.ToPoint(x)).ToList());
                ds.Name = othername;
            }
            catch
            {
                if (ds != null)
                {
                    doc.Delete(ds.Id);
                }
                ds = null;
            }
        }
        else
        {
            using (Transaction transaction = new Transaction(doc))
            {
                transaction.Start("New");
                try
                {
                    ds = DirectShape.CreateElement(doc, new ElementId(category));
                    // This branch converts each point with CreateObj.CreateVertex, while the
                    // branch above uses ViewHelpers.ToPoint, so the two paths build their geometry
                    // through different helpers.
                    ds.SetShape(data.Select<XYZ, GeometryObject>(x => CreateObj.CreateVertex(x)).ToList());
                    ds.Name = othername;
                }
                catch
                {
                    ds = null;
                }
                if (ds != null)
                {
                    transaction.Commit();
                }
                else
                {
                    transaction.RollBack();
                }
            }
        }
        return ds;
    }

    /// <summary>
    /// Passes the single curve straight to SetShape without any conversion.
    /// </summary>
    public static DirectShape CreateDirectShape(Document doc, Curve data, string othername, BuiltInCategory category)
    {
        bool flag = doc.IsModifiable;
        DirectShape ds = null;
        if (flag)
        {
            try
            {
                ds = DirectShape.CreateElement(doc, new ElementId(category));
                ds.SetShape(new List<GeometryObject>()
                {
                    data
                });
                ds.Name = othername;
            }
            catch
            {
                if (ds != null)
                {
                    doc.Delete(ds.Id);
                }
                ds = null;
            }
        }
        else
        {
            using (Transaction transaction = new Transaction(doc))
            {
                transaction.Start("New");
                try
                {
                    ds = DirectShape.CreateElement(doc, new ElementId(category));
                    ds.SetShape(new List<GeometryObject>()
                    {
                        data
                    });
                    ds.Name = othername;
                }
                catch
                {
                    ds = null;
                }
                if (ds != null)
                {
                    transaction.Commit();
                }
                else
                {
                    transaction.RollBack();
                }
            }
        }
        return ds;
    }

    /// <summary>
    /// Makes one geometry object per curve through CreateObj.CreateEdge, the same helper in both
    /// branches, keeping the input order.
    /// </summary>
    public static DirectShape CreateDirectShape(Document doc, IList<Curve> data, string othername, BuiltInCategory category)
    {
        bool flag = doc.IsModifiable;
        DirectShape ds = null;
        if (flag)
        {
            try
            {
                ds = DirectShape.CreateElement(doc, new ElementId(category));
                // For example, three curves in give a three-item shape list.
                ds.SetShape(data.Select<Curve, GeometryObject>(x => CreateObj.CreateEdge(x)).ToList());
                ds.Name = othername;
            }
            catch
            {
                if (ds != null)
                {
                    doc.Delete(ds.Id);
                }
                ds = null;
            }
        }
        else
        {
            using (Transaction transaction = new Transaction(doc))
            {
                transaction.Start("New");
                try
                {
                    ds = DirectShape.CreateElement(doc, new ElementId(category));
                    ds.SetShape(data.Select<Curve, GeometryObject>(x => CreateObj.CreateEdge(x)).ToList());
                    ds.Name = othername;
                }
                catch
                {
                    ds = null;
                }
                if (ds != null)
                {
                    transaction.Commit();
                }
                else
                {
                    transaction.RollBack();
                }
            }
        }
        return ds;
    }

    /// <summary>
    /// Treats the loop as a sequence of its curves. ToList copies them in loop order, so a
    /// rectangular loop of four lines becomes four geometry objects.
    /// </summary>
    public static DirectShape CreateDirectShape(Document doc, CurveLoop data, string othername, BuiltInCategory category)
    {
        bool flag = doc.IsModifiable;
        DirectShape ds = null;
        if (flag)
        {
            try
            {
                ds = DirectShape.CreateElement(doc, new ElementId(category));
                // Edges made in the caller's transaction go through CreateObj.CreateEdge.
                ds.SetShape(data.ToList().Select<Curve, GeometryObject>(x => CreateObj.CreateEdge(x)).ToList());
                ds.Name = othername;
            }
            catch
            {
                if (ds != null)
                {
                    doc.Delete(ds.Id);
                }
                ds = null;
            }
        }
        else
        {
            using (Transaction transaction = new Transaction(doc))
            {
                transaction.Start("New");
                try
                {
                    ds = DirectShape.CreateElement(doc, new ElementId(category));
                    // In its own transaction this overload uses CreateObj.CreateEdge_Transform
                    // instead of CreateEdge.
                    ds.SetShape(data.ToList().Select<Curve, GeometryObject>(x => CreateObj.CreateEdge_Transform(x)).ToList());
                    ds.Name = othername;
                }
                catch
                {
                    ds = null;
                }
                if (ds != null)
                {
                    transaction.Commit();
                }
                else
                {
                    transaction.RollBack();
                }
            }
        }
        return ds;
    }

    /// <summary>
    /// SelectMany flattens all loops into one curve list, so the loop boundaries are not kept. For
    /// example, loops of 4 and 3 curves give 7 objects in a single shape.
    /// </summary>
    public static DirectShape CreateDirectShape(Document doc, List<CurveLoop> data, string othername, BuiltInCategory category)
    {
        bool flag = doc.IsModifiable;
        DirectShape ds = null;
        if (flag)
        {
            try
            {
                ds = DirectShape.CreateElement(doc, new ElementId(category));
                // Curves are converted with CreateObj.CreateEdge when running inside the caller's
                // transaction.
                ds.SetShape(data.SelectMany(x => x.ToList()).Select<Curve, GeometryObject>(x => CreateObj.CreateEdge(x)).ToList());
                ds.Name = othername;
            }
            catch
            {
                if (ds != null)
                {
                    doc.Delete(ds.Id);
                }
                ds = null;
            }
        }
        else
        {
            using (Transaction transaction = new Transaction(doc))
            {
                transaction.Start("New");
                try
                {
                    ds = DirectShape.CreateElement(doc, new ElementId(category));
                    // The self-managed transaction converts with CreateObj.CreateEdge_Transform
                    // instead.
                    ds.SetShape(data.SelectMany(x => x.ToList()).Select<Curve, GeometryObject>(x => CreateObj.CreateEdge_Transform(x)).ToList());
                    ds.Name = othername;
                }
                catch
                {
                    ds = null;
                }
                if (ds != null)
                {
                    transaction.Commit();
                }
                else
                {
                    transaction.RollBack();
                }
            }
        }
        return ds;
    }

    /// <summary>
    /// Passes one solid unchanged. This is the only overload that calls Regenerate after building
    /// the shape.
    /// </summary>
    public static DirectShape CreateDirectShape(Document doc, Solid data, string othername, BuiltInCategory category)
    {
        bool flag = doc.IsModifiable;
        DirectShape ds = null;
        if (flag)
        {
            try
            {
                ds = DirectShape.CreateElement(doc, new ElementId(category));
                ds.SetShape(new List<GeometryObject>()
                {
                    data
                });
                ds.Name = othername;
            }
            catch
            {
                if (ds != null)
                {
                    doc.Delete(ds.Id);
                }
                ds = null;
            }
            // Regenerate runs whether or not creation succeeded, bringing the document up to date
            // before control returns to the caller's transaction.
            doc.Regenerate();
        }
        else
        {
            using (Transaction transaction = new Transaction(doc))
            {
                transaction.Start("New");
                try
                {
                    ds = DirectShape.CreateElement(doc, new ElementId(category));
                    ds.SetShape(new List<GeometryObject>()
                    {
                        data
                    });
                    ds.Name = othername;
                }
                catch
                {
                    ds = null;
                }
                // Regeneration happens before the commit-or-rollback decision and runs even when
                // ds is null.
                doc.Regenerate();
                if (ds != null)
                {
                    transaction.Commit();
                }
                else
                {
                    transaction.RollBack();
                }
            }
        }
        return ds;
    }

    /// <summary>
    /// Each solid is converted before shaping, and the helper used depends on which branch runs.
    /// </summary>
    public static DirectShape CreateDirectShape(Document doc, IList<Solid> data, string othername, BuiltInCategory category)
    {
        bool flag = doc.IsModifiable;
        DirectShape ds = null;
        if (flag)
        {
            try
            {
                ds = DirectShape.CreateElement(doc, new ElementId(category));
                // Inside the caller's transaction each solid goes through CreateObj.CreateSolid.
                ds.SetShape(data.Select<Solid, GeometryObject>(x => CreateObj.CreateSolid(x)).ToList());
                ds.Name = othername;
            }
            catch
            {
                if (ds != null)
                {
                    doc.Delete(ds.Id);
                }
                ds = null;
            }
        }
        else
        {
            using (Transaction transaction = new Transaction(doc))
            {
                transaction.Start("New");
                try
                {
                    ds = DirectShape.CreateElement(doc, new ElementId(category));
                    // In its own transaction each solid goes through
                    // CreateObj.CreateSolidFromTransform.
                    ds.SetShape(data.Select<Solid, GeometryObject>(x => CreateObj.CreateSolidFromTransform(x)).ToList());
                    ds.Name = othername;
                }
                catch
                {
                    ds = null;
                }
                if (ds != null)
                {
                    transaction.Commit();
                }
                else
                {
                    transaction.RollBack();
                }
            }
        }
        return ds;
    }
}
