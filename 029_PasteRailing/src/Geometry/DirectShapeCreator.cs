/*
 * Creates Revit DirectShape elements from caller-supplied geometry, with one overload per input
 * kind: a list of geometry objects, a point, a list of points, a curve, a list of curves, a curve
 * loop, a solid or a list of solids. Every overload checks Document.IsModifiable. If a transaction
 * is already open it edits the document directly and leaves committing to the caller; otherwise it
 * starts, and commits or rolls back, its own transaction named from a Russian constant. Each
 * overload creates the element in the requested category, walls by default, sets its Name and its
 * geometry, then copies the name into the DATUM_TEXT parameter when one exists. The overloads
 * differ in the order of these steps and in whether a failure inside their own transaction rolls
 * back or still commits.
 */
namespace PasteRailing.Geometry
{
    using Autodesk.Revit.DB;
    using PasteRailing.Common.FailureProcesors;
    using PasteRailing.InterfaceWindow.VM;
    using PasteRailing.MainLogic;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Holds no fields, so calls share nothing but the Document passed in. Any transaction that is
    /// open when a method is called stays owned by the caller.
    /// </summary>
    internal static class DirectShapeCreator
    {
        /// <summary>
        /// Returns null when element creation fails, or when a later step fails in this method's own
        /// transaction. Inside the caller's transaction, if naming or SetShape throws afterwards, the
        /// returned element still exists in the document but may carry no geometry and no name.
        /// </summary>
        public static DirectShape CreateDirectShape(Document doc, IList<GeometryObject> geometryObjects, string defaultName = "Default", BuiltInCategory category = BuiltInCategory.OST_Walls)
        {
            // Stays null when CreateElement fails, and that null is what reaches the caller.
            DirectShape shape = null;
            // IsModifiable is true while a transaction is already open. Starting a second
            // Transaction would then throw, so this branch works inside the caller's transaction.
            if (doc.IsModifiable)
            {
                try
                {
                    // A creation failure is swallowed. shape stays null, the first access in the
                    // next block throws NullReferenceException, and that catch returns the null.
                    shape = DirectShape.CreateElement(doc, new ElementId(category));
                }
                catch
                {
                }
                try
                {
                    // Name is set before SetShape, so if the geometry is rejected the element that
                    // is returned already has its name.
                    shape.Name = defaultName;
                    shape.SetShape(geometryObjects);
                    try
                    {
                        // get_Parameter gives null when the element has no DATUM_TEXT parameter,
                        // hence the check. Any error from setting it is swallowed so it cannot
                        // throw away a shape that was already built.
                        Parameter parameter = shape.get_Parameter(BuiltInParameter.DATUM_TEXT);
                        if (parameter != null)
                        {
                            parameter.Set(defaultName);
                        }
                    }
                    catch
                    {
                    }
                    return shape;
                }
                catch
                {
                    return shape;
                }
            }
            // Reached only when the document is not modifiable. A failure rolls back everything
            // created here and returns null.
            using (Transaction transaction = new Transaction(doc))
            {
                // Start names the undo entry; each overload uses a different Russian constant for
                // it.
                transaction.Start(PasteRailing.Common.Russian.__Test15);
                try
                {
                    shape = DirectShape.CreateElement(doc, new ElementId(category));
                    shape.Name = defaultName;
                    shape.SetShape(geometryObjects);
                    try
                    {
                        Parameter parameter2 = shape.get_Parameter(BuiltInParameter.DATUM_TEXT);
                        if (parameter2 != null)
                        {
                            parameter2.Set(defaultName);
                        }
                    }
                    catch
                    {
                    }
                }
                catch
                {
                    // Rolling back removes the element created in this transaction, so no
                    // half-built DirectShape is left behind and null is returned instead.
                    transaction.RollBack();
                    return null;
                }
                // Reached only when creation and shape succeeded.
                transaction.Commit();
            }
            return shape;
        }

        /// <summary>
        /// Converts one XYZ through Extensions.CreatePoint and stores the result as the element's
        /// only geometry object.
        /// </summary>
        public static DirectShape CreateDirectShape(Document doc, XYZ point, string defaultName = "Default", BuiltInCategory category = BuiltInCategory.OST_Walls)
        {
            DirectShape shape = null;
            if (doc.IsModifiable)
            {
                try
                {
                    // As in the first overload, a swallowed creation failure leaves shape null,
                    // and the next block returns it as null.
                    shape = DirectShape.CreateElement(doc, new ElementId(category));
                }
                catch
                {
                }
                try
                {
                    shape.Name = defaultName;
                    // The point is converted only here, after Name is set. A failure in the
                    // conversion or in SetShape therefore leaves a named element with no geometry,
                    // and that element is still returned.
                    shape.SetShape(new List<GeometryObject> { Extensions.CreatePoint(point) });
                    try
                    {
                        Parameter parameter = shape.get_Parameter(BuiltInParameter.DATUM_TEXT);
                        if (parameter != null)
                        {
                            parameter.Set(defaultName);
                        }
                    }
                    catch
                    {
                    }
                    return shape;
                }
                catch
                {
                    return shape;
                }
            }
            // Unlike the first overload, this transaction swallows every failure and still
            // commits. If CreateElement threw, nothing was added and null is returned. If only
            // SetShape threw, the named but empty element is committed and returned.
            using (Transaction transaction = new Transaction(doc))
            {
                transaction.Start(PasteRailing.Common.Russian.__Test16);
                try
                {
                    shape = DirectShape.CreateElement(doc, new ElementId(category));
                    shape.Name = defaultName;
                    shape.SetShape(new List<GeometryObject> { Extensions.CreatePoint(point) });
                    try
                    {
                        Parameter parameter2 = shape.get_Parameter(BuiltInParameter.DATUM_TEXT);
                        if (parameter2 != null)
                        {
                            parameter2.Set(defaultName);
                        }
                    }
                    catch
                    {
                    }
                }
                catch
                {
                }
                // Reached after success and after a swallowed failure alike.
                transaction.Commit();
            }
            return shape;
        }

        /// <summary>
        /// Converts every point in the list with Extensions.CreatePoint and keeps the results in
        /// list order, all inside one element.
        /// </summary>
        public static DirectShape CreateDirectShape(Document doc, IList<XYZ> points, string defaultName = "Default", BuiltInCategory category = BuiltInCategory.OST_Walls)
        {
            DirectShape shape = null;
            if (doc.IsModifiable)
            {
                try
                {
                    // Creation and shaping share one try here, so a creation failure skips every
                    // later step and null is returned. Because Name is assigned only after
                    // SetShape, a SetShape failure leaves an element that exists but has neither a
                    // shape nor a name.
                    shape = DirectShape.CreateElement(doc, new ElementId(category));
                    DirectShape shape2 = shape;
                    IList<XYZ> source = points;
                    // The lambda fixes the Select result type to GeometryObject, so the list built
                    // by ToList matches the parameter type that SetShape takes.
                    Func<XYZ, GeometryObject> func = x => Extensions.CreatePoint(x);
                    shape2.SetShape(source.Select<XYZ, GeometryObject>(func).ToList<GeometryObject>());
                    // In the list overloads Name follows SetShape, the reverse of the
                    // single-object overloads.
                    shape.Name = defaultName;
                    try
                    {
                        Parameter parameter = shape.get_Parameter(BuiltInParameter.DATUM_TEXT);
                        if (parameter != null)
                        {
                            parameter.Set(defaultName);
                        }
                    }
                    catch
                    {
                    }
                }
                catch
                {
                }
            }
            else
            {
                // Own transaction: every exception inside is swallowed and Commit runs regardless.
                // For example, a null points list makes Select throw ArgumentNullException after
                // CreateElement has succeeded, and the unnamed, empty element is committed and
                // returned.
                using (Transaction transaction = new Transaction(doc))
                {
                    transaction.Start(PasteRailing.Common.Russian.__Test17);
                    try
                    {
                        shape = DirectShape.CreateElement(doc, new ElementId(category));
                        DirectShape shape2 = shape;
                        IList<XYZ> source = points;
                        Func<XYZ, GeometryObject> func = x => Extensions.CreatePoint(x);
                        shape2.SetShape(source.Select<XYZ, GeometryObject>(func).ToList<GeometryObject>());
                        shape.Name = defaultName;
                        try
                        {
                            Parameter parameter2 = shape.get_Parameter(BuiltInParameter.DATUM_TEXT);
                            if (parameter2 != null)
                            {
                                parameter2.Set(defaultName);
                            }
                        }
                        catch
                        {
                        }
                    }
                    catch
                    {
                    }
                    // Runs after a swallowed failure too, so a partly built element becomes
                    // permanent.
                    transaction.Commit();
                }
            }
            return shape;
        }

        /// <summary>
        /// Stores a single curve as the element's only geometry; the curve object goes into the
        /// list without conversion.
        /// </summary>
        public static DirectShape CreateDirectShape(Document doc, Curve curve, string defaultName = "Default", BuiltInCategory category = BuiltInCategory.OST_Walls)
        {
            DirectShape shape = null;
            if (doc.IsModifiable)
            {
                try
                {
                    // A creation failure leaves shape null; the NullReferenceException that
                    // follows on the next access is caught and null is returned.
                    shape = DirectShape.CreateElement(doc, new ElementId(category));
                }
                catch
                {
                }
                try
                {
                    shape.Name = defaultName;
                    // Name was already assigned, so if SetShape rejects the curve the named
                    // element is still returned without geometry.
                    shape.SetShape(new List<GeometryObject> { curve });
                    try
                    {
                        Parameter parameter = shape.get_Parameter(BuiltInParameter.DATUM_TEXT);
                        if (parameter != null)
                        {
                            parameter.Set(defaultName);
                        }
                    }
                    catch
                    {
                    }
                    return shape;
                }
                catch
                {
                    return shape;
                }
            }
            // Same swallow-and-commit behaviour as the point overload: if only SetShape fails, a
            // named empty element is committed.
            using (Transaction transaction = new Transaction(doc))
            {
                transaction.Start(PasteRailing.Common.Russian.__Test18);
                try
                {
                    shape = DirectShape.CreateElement(doc, new ElementId(category));
                    shape.Name = defaultName;
                    shape.SetShape(new List<GeometryObject> { curve });
                    try
                    {
                        Parameter parameter2 = shape.get_Parameter(BuiltInParameter.DATUM_TEXT);
                        if (parameter2 != null)
                        {
                            parameter2.Set(defaultName);
                        }
                    }
                    catch
                    {
                    }
                }
                catch
                {
                }
                transaction.Commit();
            }
            return shape;
        }

        /// <summary>
        /// Works like the points overload, except that curves need no conversion.
        /// </summary>
        public static DirectShape CreateDirectShape(Document doc, IList<Curve> curves, string defaultName = "Default", BuiltInCategory category = BuiltInCategory.OST_Walls)
        {
            DirectShape shape = null;
            if (doc.IsModifiable)
            {
                try
                {
                    shape = DirectShape.CreateElement(doc, new ElementId(category));
                    DirectShape shape2 = shape;
                    IList<Curve> source = curves;
                    // x => x only upcasts each Curve to GeometryObject; the curve objects
                    // themselves are passed on.
                    Func<Curve, GeometryObject> func = x => x;
                    // ToList materializes the projection in the same order as curves. A null list
                    // throws here, after the element was created, so that element is returned with
                    // no shape and no name.
                    shape2.SetShape(source.Select<Curve, GeometryObject>(func).ToList<GeometryObject>());
                    shape.Name = defaultName;
                    try
                    {
                        Parameter parameter = shape.get_Parameter(BuiltInParameter.DATUM_TEXT);
                        if (parameter != null)
                        {
                            parameter.Set(defaultName);
                        }
                    }
                    catch
                    {
                    }
                }
                catch
                {
                }
            }
            else
            {
                // Own transaction: failures are swallowed and the transaction commits anyway, so
                // the caller can receive an element that is unnamed, empty, or both.
                using (Transaction transaction = new Transaction(doc))
                {
                    transaction.Start(PasteRailing.Common.Russian.__Test19);
                    try
                    {
                        shape = DirectShape.CreateElement(doc, new ElementId(category));
                        DirectShape shape2 = shape;
                        IList<Curve> source = curves;
                        Func<Curve, GeometryObject> func = x => x;
                        shape2.SetShape(source.Select<Curve, GeometryObject>(func).ToList<GeometryObject>());
                        shape.Name = defaultName;
                        try
                        {
                            Parameter parameter2 = shape.get_Parameter(BuiltInParameter.DATUM_TEXT);
                            if (parameter2 != null)
                            {
                                parameter2.Set(defaultName);
                            }
                        }
                        catch
                        {
                        }
                    }
                    catch
                    {
                    }
                    transaction.Commit();
                }
            }
            return shape;
        }

        /// <summary>
        /// The CurveLoop is not passed as one object. Its curves are copied into a
        /// List&lt;Curve&gt; in iteration order, and each curve becomes its own geometry object in
        /// the element.
        /// </summary>
        public static DirectShape CreateDirectShape(Document doc, CurveLoop curveLoop, string defaultName = "Default", BuiltInCategory category = BuiltInCategory.OST_Walls)
        {
            DirectShape shape = null;
            if (doc.IsModifiable)
            {
                try
                {
                    shape = DirectShape.CreateElement(doc, new ElementId(category));
                    DirectShape shape2 = shape;
                    // ToList enumerates the loop. A null loop throws here after CreateElement,
                    // leaving an element with no geometry and no name that is still returned.
                    List<Curve> source = curveLoop.ToList<Curve>();
                    Func<Curve, GeometryObject> func = x => x;
                    // The same upcast-and-materialize step as the curves overload, run over the
                    // copied list.
                    shape2.SetShape(source.Select<Curve, GeometryObject>(func).ToList<GeometryObject>());
                    shape.Name = defaultName;
                    try
                    {
                        Parameter parameter = shape.get_Parameter(BuiltInParameter.DATUM_TEXT);
                        if (parameter != null)
                        {
                            parameter.Set(defaultName);
                        }
                    }
                    catch
                    {
                    }
                }
                catch
                {
                }
            }
            else
            {
                using (Transaction transaction = new Transaction(doc))
                {
                    // Failures inside are swallowed, and Commit below runs on every path.
                    transaction.Start(PasteRailing.Common.Russian.__Test20);
                    try
                    {
                        shape = DirectShape.CreateElement(doc, new ElementId(category));
                        DirectShape shape2 = shape;
                        List<Curve> source = curveLoop.ToList<Curve>();
                        Func<Curve, GeometryObject> func = x => x;
                        shape2.SetShape(source.Select<Curve, GeometryObject>(func).ToList<GeometryObject>());
                        shape.Name = defaultName;
                        try
                        {
                            Parameter parameter2 = shape.get_Parameter(BuiltInParameter.DATUM_TEXT);
                            if (parameter2 != null)
                            {
                                parameter2.Set(defaultName);
                            }
                        }
                        catch
                        {
                        }
                    }
                    catch
                    {
                    }
                    // Commits even when SetShape failed, so an empty, unnamed element can remain
                    // in the document.
                    transaction.Commit();
                }
            }
            return shape;
        }

        /// <summary>
        /// A single solid becomes the element's only geometry. If SetShape rejects it inside the
        /// caller's transaction, the element keeps its name but has no shape; in this method's own
        /// transaction it is rolled back and null is returned.
        /// </summary>
        public static DirectShape CreateDirectShape(Document doc, Solid solid, string defaultName = "Default", BuiltInCategory category = BuiltInCategory.OST_Walls)
        {
            DirectShape shape = null;
            if (doc.IsModifiable)
            {
                try
                {
                    // In the caller's transaction a creation failure is swallowed; shape stays
                    // null and the next block returns null.
                    shape = DirectShape.CreateElement(doc, new ElementId(category));
                }
                catch
                {
                }
                try
                {
                    shape.Name = defaultName;
                    shape.SetShape(new List<GeometryObject> { solid });
                    try
                    {
                        Parameter parameter = shape.get_Parameter(BuiltInParameter.DATUM_TEXT);
                        if (parameter != null)
                        {
                            parameter.Set(defaultName);
                        }
                    }
                    catch
                    {
                    }
                    return shape;
                }
                catch
                {
                    return shape;
                }
            }
            using (Transaction transaction = new Transaction(doc))
            {
                // This transaction only commits once both creation and SetShape have succeeded.
                transaction.Start(PasteRailing.Common.Russian.__Test21);
                try
                {
                    shape = DirectShape.CreateElement(doc, new ElementId(category));
                    shape.Name = defaultName;
                    shape.SetShape(new List<GeometryObject> { solid });
                    try
                    {
                        Parameter parameter2 = shape.get_Parameter(BuiltInParameter.DATUM_TEXT);
                        if (parameter2 != null)
                        {
                            parameter2.Set(defaultName);
                        }
                    }
                    catch
                    {
                    }
                }
                catch
                {
                    // The rollback discards the element created in this transaction, which is why
                    // null is returned rather than shape.
                    transaction.RollBack();
                    return null;
                }
                // Only the DATUM_TEXT step may fail on the way here, because its errors are
                // swallowed separately.
                transaction.Commit();
            }
            return shape;
        }

        /// <summary>
        /// Puts several solids into one element in list order. Of the list overloads, only this one
        /// rolls back its own transaction on failure.
        /// </summary>
        public static DirectShape CreateDirectShape(Document doc, IList<Solid> solids, string defaultName = "Default", BuiltInCategory category = BuiltInCategory.OST_Walls)
        {
            DirectShape shape = null;
            if (doc.IsModifiable)
            {
                try
                {
                    // In the caller's transaction a failure here is swallowed, and shape is not
                    // reset. If SetShape throws, the created element is returned unnamed and
                    // empty; if CreateElement throws, null is returned.
                    shape = DirectShape.CreateElement(doc, new ElementId(category));
                    DirectShape shape2 = shape;
                    IList<Solid> source = solids;
                    Func<Solid, GeometryObject> func = x => x;
                    // x => x upcasts each Solid so the materialized list matches SetShape's
                    // IList<GeometryObject> parameter.
                    shape2.SetShape(source.Select<Solid, GeometryObject>(func).ToList<GeometryObject>());
                    shape.Name = defaultName;
                    try
                    {
                        Parameter parameter = shape.get_Parameter(BuiltInParameter.DATUM_TEXT);
                        if (parameter != null)
                        {
                            parameter.Set(defaultName);
                        }
                    }
                    catch
                    {
                    }
                }
                catch
                {
                }
            }
            else
            {
                // Entered only when no transaction is open. Commit below runs only if SetShape
                // succeeded; a failure rolls back and returns null.
                using (Transaction transaction = new Transaction(doc))
                {
                    transaction.Start(PasteRailing.Common.Russian.__Test22);
                    try
                    {
                        shape = DirectShape.CreateElement(doc, new ElementId(category));
                        DirectShape shape2 = shape;
                        IList<Solid> source = solids;
                        Func<Solid, GeometryObject> func = x => x;
                        shape2.SetShape(source.Select<Solid, GeometryObject>(func).ToList<GeometryObject>());
                        shape.Name = defaultName;
                        try
                        {
                            Parameter parameter2 = shape.get_Parameter(BuiltInParameter.DATUM_TEXT);
                            if (parameter2 != null)
                            {
                                parameter2.Set(defaultName);
                            }
                        }
                        catch
                        {
                        }
                    }
                    catch
                    {
                        transaction.RollBack();
                        return null;
                    }
                    transaction.Commit();
                }
            }
            // In the modifiable branch this returns whatever was built, even after a swallowed
            // failure; in the other branch only a committed element gets here.
            return shape;
        }
    }
}
