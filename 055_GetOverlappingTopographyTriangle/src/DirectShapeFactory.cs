/*
 * Creates a DirectShape element of the given built-in category, gives it geometry and sets its
 * Name to the supplied string. Every overload follows the same steps. When the document is already
 * modifiable, the element is made directly inside the caller's open transaction. Otherwise the
 * method opens, commits and disposes its own transaction around the same three calls. The
 * overloads differ only in how the input becomes the list of GeometryObject that SetShape takes:
 * points are wrapped with Point.Create, curves and solids are cast, and curve loops are flattened
 * into their curves.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

#region Namespaces

#endregion Namespaces

internal static partial class DirectShapeFactory
{
    #region Public Methods

    /// <summary>
    /// Passes the geometry list to SetShape as given and returns the new element. It returns null
    /// when CreateElement throws, because every exception inside the inner try is caught.
    /// </summary>
    public static DirectShape CreateFromCurves(Document doc, IList<GeometryObject> geoObjects, string uniqueId,
        BuiltInCategory ProxyCategory)
    {
        // Stays null unless CreateElement returns, so null is what the caller sees when creation
        // itself fails.
        DirectShape ds = null;

        // IsModifiable is true while a transaction is already open, and starting a second
        // Transaction then would throw. So the element is created directly, and the caller's
        // transaction owns the change.
        if (doc.IsModifiable)
        {
            try
            {
                // The category id is built straight from the BuiltInCategory enum value.
                ds = DirectShape.CreateElement(doc, new ElementId(ProxyCategory));
                ds.SetShape(geoObjects);
                // The uniqueId argument is stored as the element's Name.
                ds.Name = uniqueId;
            }
            catch
            { }
        }
        else
        {
            // No transaction is open, so this method supplies its own; its name is looked up
            // through ResourceStrings.
            var t = new Transaction(doc);

            try
            {
                t.Start(ResourceStrings.ev(2071972720));
                try
                {
                    ds = DirectShape.CreateElement(doc, new ElementId(ProxyCategory));
                    ds.SetShape(geoObjects);
                    ds.Name = uniqueId;
                }
                catch
                { }
                // Commit runs even after the inner catch has swallowed a failure, so a started
                // transaction is not left open.
                t.Commit();
            }
            finally
            {
                // Dispose in finally releases the transaction even when Start or Commit throws.
                // Those exceptions still reach the caller, unlike failures of the element calls.
                t.Dispose();
            }
        }

        return ds;
    }

    #endregion Public Methods

    #region Point Variations

    /// <summary>
    /// Single-point variant: the XYZ is wrapped with Point.Create because SetShape takes
    /// GeometryObject, not XYZ. Transaction handling matches the other overloads.
    /// </summary>
    public static DirectShape CreateFromPoint(Document doc, XYZ geoObject, string uniqueId,
        BuiltInCategory ProxyCategory)
    {
        DirectShape ds = null;

        if (doc.IsModifiable)
        {
            try
            {
                ds = DirectShape.CreateElement(doc, new ElementId(ProxyCategory));
                // The point is the only object in the shape's geometry list.
                ds.SetShape(new List<GeometryObject> { Point.Create(geoObject) });
                ds.Name = uniqueId;
            }
            catch
            { }
        }
        else
        {
            var t = new Transaction(doc);

            try
            {
                t.Start(ResourceStrings.ev(2071972720));
                try
                {
                    ds = DirectShape.CreateElement(doc, new ElementId(ProxyCategory));
                    ds.SetShape(new List<GeometryObject> { Point.Create(geoObject) });
                    ds.Name = uniqueId;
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
    /// Takes a list of XYZ and turns each one into its own Point, so three input points give one
    /// shape holding three point objects. Overload resolution picks this version by the list's
    /// element type.
    /// </summary>
    public static DirectShape CreateFromCurves(Document doc, IList<XYZ> geoObjects, string uniqueId,
        BuiltInCategory ProxyCategory)
    {
        DirectShape ds = null;

        if (doc.IsModifiable)
        {
            try
            {
                ds = DirectShape.CreateElement(doc, new ElementId(ProxyCategory));
                // ToList makes the lazy Select run here, inside the try, so a Point.Create failure
                // is caught like the other element calls.
                ds.SetShape(geoObjects.Select(g => (GeometryObject)Point.Create(g)).ToList());
                ds.Name = uniqueId;
            }
            catch
            { }
        }
        else
        {
            var t = new Transaction(doc);

            try
            {
                t.Start(ResourceStrings.ev(2071972720));
                try
                {
                    ds = DirectShape.CreateElement(doc, new ElementId(ProxyCategory));
                    ds.SetShape(geoObjects.Select(g => (GeometryObject)Point.Create(g)).ToList());
                    ds.Name = uniqueId;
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

    #endregion Point Variations

    #region Curve Variations

    /// <summary>
    /// Wraps one curve in a single-item list.
    /// </summary>
    public static DirectShape CreateFromCurve(Document doc, Curve geoObject, string uniqueId,
        BuiltInCategory ProxyCategory)
    {
        DirectShape ds = null;

        if (doc.IsModifiable)
        {
            try
            {
                ds = DirectShape.CreateElement(doc, new ElementId(ProxyCategory));
                ds.SetShape(new List<GeometryObject> { geoObject });
                ds.Name = uniqueId;
            }
            catch
            { }
        }
        else
        {
            var t = new Transaction(doc);

            try
            {
                t.Start(ResourceStrings.ev(2071972720));
                try
                {
                    ds = DirectShape.CreateElement(doc, new ElementId(ProxyCategory));
                    ds.SetShape(new List<GeometryObject> { geoObject });
                    ds.Name = uniqueId;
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
    /// Each curve in the list is cast up to GeometryObject; the cast leaves the geometry unchanged.
    /// </summary>
    public static DirectShape CreateFromCurves(Document doc, IList<Curve> geoObjects, string uniqueId,
        BuiltInCategory ProxyCategory)
    {
        DirectShape ds = null;

        if (doc.IsModifiable)
        {
            try
            {
                ds = DirectShape.CreateElement(doc, new ElementId(ProxyCategory));
                // Order in the shape follows the order of the input list.
                ds.SetShape(geoObjects.Select(g => (GeometryObject)g).ToList());
                ds.Name = uniqueId;
            }
            catch
            { }
        }
        else
        {
            var t = new Transaction(doc);

            try
            {
                t.Start(ResourceStrings.ev(2071972720));
                try
                {
                    ds = DirectShape.CreateElement(doc, new ElementId(ProxyCategory));
                    ds.SetShape(geoObjects.Select(g => (GeometryObject)g).ToList());
                    ds.Name = uniqueId;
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
    /// A CurveLoop is enumerable as curves; ToList collects them in loop order before each one is
    /// cast.
    /// </summary>
    public static DirectShape CreateFromCurveLoop(Document doc, CurveLoop geoObjects, string uniqueId,
        BuiltInCategory ProxyCategory)
    {
        DirectShape ds = null;

        if (doc.IsModifiable)
        {
            try
            {
                ds = DirectShape.CreateElement(doc, new ElementId(ProxyCategory));
                ds.SetShape(geoObjects.ToList().Select(g => (GeometryObject)g).ToList());
                ds.Name = uniqueId;
            }
            catch
            { }
        }
        else
        {
            var t = new Transaction(doc);

            try
            {
                t.Start(ResourceStrings.ev(2071972720));
                try
                {
                    ds = DirectShape.CreateElement(doc, new ElementId(ProxyCategory));
                    ds.SetShape(geoObjects.ToList().Select(g => (GeometryObject)g).ToList());
                    ds.Name = uniqueId;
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
    /// Takes several loops and merges their curves into one geometry list.
    /// </summary>
    public static DirectShape CreateFromCurveLoops(Document doc, List<CurveLoop> geoObjects, string uniqueId,
        BuiltInCategory ProxyCategory)
    {
        DirectShape ds = null;

        if (doc.IsModifiable)
        {
            try
            {
                ds = DirectShape.CreateElement(doc, new ElementId(ProxyCategory));
                // SelectMany walks the list in order and each loop in its own order. The shape
                // keeps every curve but not which loop it came from.
                ds.SetShape(geoObjects.SelectMany(g => g).Select(g => (GeometryObject)g).ToList());
                ds.Name = uniqueId;
            }
            catch
            { }
        }
        else
        {
            var t = new Transaction(doc);

            try
            {
                t.Start(ResourceStrings.ev(2071972720));
                try
                {
                    ds = DirectShape.CreateElement(doc, new ElementId(ProxyCategory));
                    ds.SetShape(geoObjects.SelectMany(g => g).Select(g => (GeometryObject)g).ToList());
                    ds.Name = uniqueId;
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

    #endregion Curve Variations

    #region Solid Variations

    /// <summary>
    /// Wraps one solid in a single-item list.
    /// </summary>
    public static DirectShape CreateFromSolid(Document doc, Solid geoObject, string uniqueId,
        BuiltInCategory ProxyCategory)
    {
        DirectShape ds = null;

        if (doc.IsModifiable)
        {
            try
            {
                ds = DirectShape.CreateElement(doc, new ElementId(ProxyCategory));
                ds.SetShape(new List<GeometryObject> { geoObject });
                ds.Name = uniqueId;
            }
            catch
            { }
        }
        else
        {
            var t = new Transaction(doc);

            try
            {
                t.Start(ResourceStrings.ev(2071972720));
                try
                {
                    ds = DirectShape.CreateElement(doc, new ElementId(ProxyCategory));
                    ds.SetShape(new List<GeometryObject> { geoObject });
                    ds.Name = uniqueId;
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
    /// Solid-list overload sharing the CreateFromCurves name; it differs from the curve-list
    /// version only in element type.
    /// </summary>
    public static DirectShape CreateFromCurves(Document doc, IList<Solid> geoObjects, string uniqueId,
        BuiltInCategory ProxyCategory)
    {
        DirectShape ds = null;

        if (doc.IsModifiable)
        {
            try
            {
                ds = DirectShape.CreateElement(doc, new ElementId(ProxyCategory));
                // Each solid is cast to GeometryObject and passed to SetShape as one combined
                // shape.
                ds.SetShape(geoObjects.Select(g => (GeometryObject)g).ToList());
                ds.Name = uniqueId;
            }
            catch
            { }
        }
        else
        {
            var t = new Transaction(doc);

            try
            {
                t.Start(ResourceStrings.ev(2071972720));
                try
                {
                    ds = DirectShape.CreateElement(doc, new ElementId(ProxyCategory));
                    ds.SetShape(geoObjects.Select(g => (GeometryObject)g).ToList());
                    ds.Name = uniqueId;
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

    #endregion Solid Variations
}
