/*
 * Supplies pick filters for Revit selection prompts, and a set of overloads that turn one kind of
 * geometry into a named DirectShape element of a given built-in category. Every overload follows
 * the same path: create the element with the category id, set its shape from a list of
 * GeometryObject, then set its name. When the document is already modifiable, the work joins the
 * caller's open transaction; otherwise the overload starts and commits a transaction of its own,
 * so callers may use it both inside and outside a transaction. Each overload returns the created
 * element, or null when creation itself failed.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

/// <summary>
/// Groups the pick filters; each one admits elements by runtime type only and lets every reference
/// through, so the element test alone decides what can be picked.
/// </summary>
internal sealed class SelectionFilters
{
    public sealed class ModelCurveSelectionFilter : ISelectionFilter
    {
        /// <summary>
        /// Subclasses such as model lines and arcs also pass the is test; any other element is
        /// rejected.
        /// </summary>
        public bool AllowElement(Element element)
        {
            return element is ModelCurve;
        }

        /// <summary>
        /// Returning true places no limit on references, so when a prompt picks faces, edges or
        /// points, this filter does not narrow them.
        /// </summary>
        public bool AllowReference(Reference reference, XYZ position)
        {
            return true;
        }
    }

    public sealed class ToposolidSelectionFilter : ISelectionFilter
    {
        /// <summary>
        /// Admits Toposolid elements and their subclasses only, using the same runtime type test as
        /// the curve filter.
        /// </summary>
        public bool AllowElement(Element element)
        {
            return element is Toposolid;
        }

        /// <summary>
        /// As with the curve filter, every reference is accepted.
        /// </summary>
        public bool AllowReference(Reference reference, XYZ position)
        {
            return true;
        }
    }
}

internal static partial class DirectShapeFactory
{
    /// <summary>
    /// Builds one DirectShape from an arbitrary list of geometry objects; the list is handed to
    /// SetShape unchanged, in its own order.
    /// </summary>
    public static DirectShape CreateDirectShape(Document document, IList<GeometryObject> geometry, string name, BuiltInCategory category)
    {
        DirectShape directShape = null;
        // IsModifiable is true while a transaction is already open, and starting a second one then
        // would fail, so the element is created inside the caller's transaction and left for the
        // caller to commit or roll back.
        if (document.IsModifiable)
        {
            // An exception from CreateElement, SetShape or the Name setter is caught here; if
            // CreateElement threw, the method returns null, otherwise it returns the element as
            // far as it was set up.
            try
            {
                // The ElementId built from the enum value selects the category the new shape is
                // placed in.
                directShape = DirectShape.CreateElement(document, new ElementId(category));
                directShape.SetShape(geometry);
                directShape.Name = name;
            }
            catch { }
        }
        else
        {
            // No transaction is open, so this overload opens its own; the using block disposes it
            // after Commit.
            using (Transaction transaction = new Transaction(document))
            {
                // The transaction name comes from StringCache.ib; every overload in this class
                // passes the same key.
                transaction.Start(StringCache.ib(-1083025433));

                try
                {
                    directShape = DirectShape.CreateElement(document, new ElementId(category));
                    directShape.SetShape(geometry);
                    directShape.Name = name;
                }
                catch { }
                // Commit runs whether or not the try block threw, so the element, when it was
                // created, stays in the document.
                transaction.Commit();
            }
        }
        
        return directShape;
    }

    /// <summary>
    /// Wraps the single mesh in a one-item list because SetShape takes a list of geometry objects;
    /// otherwise identical to the list overload.
    /// </summary>
    public static DirectShape CreateDirectShape(Document document, Mesh mesh, string name, BuiltInCategory category)
    {
        DirectShape directShape = null;
        // The same open-transaction check as in every overload decides whether this call creates
        // its own transaction.
        if (document.IsModifiable)
        {
            try
            {
                directShape = DirectShape.CreateElement(document, new ElementId(category));
                directShape.SetShape(new List<GeometryObject>() { mesh });
                directShape.Name = name;
            }
            catch { }
        }
        else
        {
            using (Transaction transaction = new Transaction(document))
            {
                transaction.Start(StringCache.ib(-1083025433));

                try
                {
                    directShape = DirectShape.CreateElement(document, new ElementId(category));
                    directShape.SetShape(new List<GeometryObject>() { mesh });
                    directShape.Name = name;
                }
                catch { }
                transaction.Commit();
            }
        }
        return directShape;
    }

    /// <summary>
    /// Each mesh is cast to GeometryObject so the list matches what SetShape takes; all meshes end
    /// up in one element.
    /// </summary>
    public static DirectShape CreateDirectShape(Document document, List<Mesh> meshes, string name, BuiltInCategory category)
    {
        DirectShape directShape = null;
        if (document.IsModifiable)
        {
            try
            {
                directShape = DirectShape.CreateElement(document, new ElementId(category));
                directShape.SetShape(meshes.Select(mesh => (GeometryObject)mesh).ToList());
                directShape.Name = name;
            }
            catch { }
        }
        else
        {
            using (Transaction transaction = new Transaction(document))
            {
                // The same creation steps as the modifiable branch, now inside the transaction
                // started just above.
                transaction.Start(StringCache.ib(-1083025433));

                try
                {
                    directShape = DirectShape.CreateElement(document, new ElementId(category));
                    directShape.SetShape(meshes.Select(mesh => (GeometryObject)mesh).ToList());
                    directShape.Name = name;
                }
                catch { }
                transaction.Commit();
            }
        }
        return directShape;
    }

    /// <summary>
    /// The point is turned into a geometry object by CurveSampling.ToPoint before being set as the
    /// only shape item.
    /// </summary>
    public static DirectShape CreateDirectShape(Document document, XYZ point, string name, BuiltInCategory category)
    {
        DirectShape directShape = null;
        if (document.IsModifiable)
        {
            try
            {
                directShape = DirectShape.CreateElement(document, new ElementId(category));
                directShape.SetShape(new List<GeometryObject>() { CurveSampling.ToPoint(point) });
                directShape.Name = name;
            }
            catch { }
        }
        else
        {
            using (Transaction transaction = new Transaction(document))
            {
                transaction.Start(StringCache.ib(-1083025433));

                try
                {
                    directShape = DirectShape.CreateElement(document, new ElementId(category));
                    directShape.SetShape(new List<GeometryObject>() { CurveSampling.ToPoint(point) });
                    directShape.Name = name;
                }
                catch { }
                transaction.Commit();
            }
        }
        return directShape;
    }

    /// <summary>
    /// One element holds every point; each XYZ goes through CurveSampling.ToPoint, in input order.
    /// </summary>
    public static DirectShape CreateDirectShape(Document document, IList<XYZ> points, string name, BuiltInCategory category)
    {
        DirectShape directShape = null;
        if (document.IsModifiable)
        {
            try
            {
                directShape = DirectShape.CreateElement(document, new ElementId(category));
                directShape.SetShape(points.Select(point => (GeometryObject)CurveSampling.ToPoint(point)).ToList());
                directShape.Name = name;
            }
            catch { }
        }
        else
        {
            using (Transaction transaction = new Transaction(document))
            {
                transaction.Start(StringCache.ib(-1083025433));

                try
                {
                    directShape = DirectShape.CreateElement(document, new ElementId(category));
                    directShape.SetShape(points.Select(point => (GeometryObject)CurveSampling.ToPoint(point)).ToList());
                    directShape.Name = name;
                }
                catch { }
                transaction.Commit();
            }
        }
        return directShape;
    }

    /// <summary>
    /// A single curve becomes the shape's only geometry item.
    /// </summary>
    public static DirectShape CreateDirectShape(Document document, Curve curve, string name, BuiltInCategory category)
    {
        DirectShape directShape = null;
        if (document.IsModifiable)
        {
            try
            {
                directShape = DirectShape.CreateElement(document, new ElementId(category));
                directShape.SetShape(new List<GeometryObject>() { curve });
                directShape.Name = name;
            }
            catch { }
        }
        else
        {
            using (Transaction transaction = new Transaction(document))
            {
                transaction.Start(StringCache.ib(-1083025433));

                try
                {
                    directShape = DirectShape.CreateElement(document, new ElementId(category));
                    directShape.SetShape(new List<GeometryObject>() { curve });
                    directShape.Name = name;
                }
                catch { }
                transaction.Commit();
            }
        }
        return directShape;
    }

    /// <summary>
    /// All curves go into one element; they are cast as they are, not chained or checked for
    /// continuity.
    /// </summary>
    public static DirectShape CreateDirectShape(Document document, IList<Curve> curves, string name, BuiltInCategory category)
    {
        DirectShape directShape = null;
        if (document.IsModifiable)
        {
            try
            {
                directShape = DirectShape.CreateElement(document, new ElementId(category));
                directShape.SetShape(curves.Select(curve => (GeometryObject)curve).ToList());
                directShape.Name = name;
            }
            catch { }
        }
        else
        {
            using (Transaction transaction = new Transaction(document))
            {
                transaction.Start(StringCache.ib(-1083025433));

                try
                {
                    directShape = DirectShape.CreateElement(document, new ElementId(category));
                    directShape.SetShape(curves.Select(curve => (GeometryObject)curve).ToList());
                    directShape.Name = name;
                }
                catch { }
                transaction.Commit();
            }
        }
        return directShape;
    }

    /// <summary>
    /// The loop's curves are read in loop order through LINQ's ToList and stored as loose curves,
    /// so the element keeps their geometry but not the CurveLoop itself.
    /// </summary>
    public static DirectShape CreateDirectShape(Document document, CurveLoop curveLoop, string name, BuiltInCategory category)
    {
        DirectShape directShape = null;
        if (document.IsModifiable)
        {
            try
            {
                directShape = DirectShape.CreateElement(document, new ElementId(category));
                directShape.SetShape(curveLoop.ToList().Select(curve => (GeometryObject)curve).ToList());
                directShape.Name = name;
            }
            catch { }
        }
        else
        {
            using (Transaction transaction = new Transaction(document))
            {
                transaction.Start(StringCache.ib(-1083025433));

                try
                {
                    directShape = DirectShape.CreateElement(document, new ElementId(category));
                    directShape.SetShape(curveLoop.ToList().Select(curve => (GeometryObject)curve).ToList());
                    directShape.Name = name;
                }
                catch { }
                transaction.Commit();
            }
        }
        return directShape;

    }

    /// <summary>
    /// SelectMany flattens every loop into one curve list, so the element holds all curves with no
    /// record of which loop each came from.
    /// </summary>
    public static DirectShape CreateDirectShape(Document document, List<CurveLoop> curveLoops, string name, BuiltInCategory category)
    {
        DirectShape directShape = null;
        if (document.IsModifiable)
        {
            try
            {
                directShape = DirectShape.CreateElement(document, new ElementId(category));
                // Curves are gathered in loop order, and then in curve order within each loop,
                // before SetShape is called.
                var curves = curveLoops.SelectMany(loop => loop).ToList();
                directShape.SetShape(curves.Select(curve => (GeometryObject)curve).ToList());
                directShape.Name = name;
            }
            catch { }
        }
        else
        {
            using (Transaction transaction = new Transaction(document))
            {
                transaction.Start(StringCache.ib(-1083025433));

                try
                {
                    directShape = DirectShape.CreateElement(document, new ElementId(category));
                    var curves = curveLoops.SelectMany(loop => loop).ToList();
                    directShape.SetShape(curves.Select(curve => (GeometryObject)curve).ToList());
                    directShape.Name = name;
                }
                catch { }
                transaction.Commit();
            }
        }
        return directShape;
    }

    /// <summary>
    /// One solid becomes the shape's only item.
    /// </summary>
    public static DirectShape CreateDirectShape(Document document, Solid solid, string name, BuiltInCategory category)
    {
        DirectShape directShape = null;
        if (document.IsModifiable)
        {
            try
            {
                directShape = DirectShape.CreateElement(document, new ElementId(category));
                directShape.SetShape(new List<GeometryObject>() { solid });
                directShape.Name = name;
            }
            catch { }
        }
        else
        {
            using (Transaction transaction = new Transaction(document))
            {
                transaction.Start(StringCache.ib(-1083025433));

                try
                {
                    directShape = DirectShape.CreateElement(document, new ElementId(category));
                    directShape.SetShape(new List<GeometryObject>() { solid });
                    directShape.Name = name;
                }
                catch { }
                transaction.Commit();
            }
        }
        return directShape;
    }

    /// <summary>
    /// Every solid in the list goes into the same element, in list order.
    /// </summary>
    public static DirectShape CreateDirectShape(Document document, IList<Solid> solids, string name, BuiltInCategory category)
    {
        DirectShape directShape = null;
        if (document.IsModifiable)
        {
            try
            {
                directShape = DirectShape.CreateElement(document, new ElementId(category));
                directShape.SetShape(solids.Select(solid => (GeometryObject)solid).ToList());
                directShape.Name = name;
            }
            catch { }
        }
        else
        {
            using (Transaction transaction = new Transaction(document))
            {
                transaction.Start(StringCache.ib(-1083025433));

                try
                {
                    directShape = DirectShape.CreateElement(document, new ElementId(category));
                    directShape.SetShape(solids.Select(solid => (GeometryObject)solid).ToList());
                    directShape.Name = name;
                }
                catch { }
                transaction.Commit();
            }
        }
        return directShape;
    }

    /// <summary>
    /// Polylines are cast to GeometryObject and set as one shape, following the same transaction
    /// rule as the other overloads.
    /// </summary>
    public static DirectShape CreateDirectShape(Document document, IList<PolyLine> polyLines, string name, BuiltInCategory category)
    {
        DirectShape directShape = null;
        if (document.IsModifiable)
        {
            try
            {
                directShape = DirectShape.CreateElement(document, new ElementId(category));
                directShape.SetShape(polyLines.Select(polyLine => (GeometryObject)polyLine).ToList());
                directShape.Name = name;
            }
            catch { }
        }
        else
        {
            using (Transaction transaction = new Transaction(document))
            {
                transaction.Start(StringCache.ib(-1083025433));

                try
                {
                    directShape = DirectShape.CreateElement(document, new ElementId(category));
                    directShape.SetShape(polyLines.Select(polyLine => (GeometryObject)polyLine).ToList());
                    directShape.Name = name;
                }
                catch { }
                transaction.Commit();
            }
        }
        return directShape;
    }
}
