/*
 * Creates Revit DirectShape elements from different geometry inputs: a ready list of geometry
 * objects, points, curves, a curve loop, solids or polylines. Each overload turns its input into a
 * list of GeometryObject, creates the element in the requested category, assigns that list as its
 * shape and then sets its name. If the document already has an open transaction, the work joins it
 * and any element left half-built by an exception is deleted by hand. Otherwise each call opens
 * its own transaction and commits it only on success. A failure inside these steps yields null
 * rather than an exception.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace GeometryConverter.Geometry
{
    /// <summary>
    /// Building DirectShape
    /// </summary>
    internal static class DirectShapeCreator
    {
        /// <summary>
        /// Building DirectShape with GeometryObjects
        /// </summary>
        /// <param name="doc">Revit document</param>
        /// <param name="geometryObjects">GeometryObjects collection</param>
        /// <param name="defaultName">DirectShape name</param>
        /// <param name="category">DirectShape category</param>
        /// <returns>DirectShape element</returns>
        public static DirectShape CreateDirectShape(Document doc, IList<GeometryObject> geometryObjects, string defaultName = "Default", BuiltInCategory category = BuiltInCategory.OST_GenericModel)
        {
            // Stays null unless every step succeeds; this is the only value callers get back,
            // since no exception leaves the method.
            DirectShape ds = null;
            // IsModifiable is true while a transaction is already open on the document, as when
            // the caller runs this inside its own transaction. The element is then created in that
            // transaction, and this method has to clean up its own partial work, because rolling
            // back would also discard the caller's other changes.
            if (doc.IsModifiable)
            {
                try
                {
                    // new ElementId(category) turns the BuiltInCategory into a category id. With
                    // the defaults, the element lands in Generic Models.
                    ds = DirectShape.CreateElement(doc, new ElementId(category));
                    // The caller's list is handed over unchanged. Unlike the other overloads, this
                    // one builds no converted list.
                    ds.SetShape(geometryObjects);
                    // The name is set after SetShape, so a SetShape exception skips this
                    // assignment and the catch below deletes the element.
                    ds.Name = defaultName;
                }
                catch
                {
                    // ds is still null if CreateElement itself threw, so there is nothing to
                    // delete. Otherwise the element exists without a finished shape or name and is
                    // removed, so the caller's transaction does not keep it.
                    if (ds != null)
                        doc.Delete(ds.Id);
                    // Reset so the caller gets null instead of a reference to the element that was
                    // just deleted.
                    ds = null;
                }
            }
            else
            {
                // Without an open transaction the document cannot be changed, so a local one is
                // opened. The using block disposes it on every path, whether or not it was
                // committed.
                using (Transaction transaction = new Transaction(doc))
                {
                    try
                    {
                        // Start sits inside the try, so a document where a transaction cannot
                        // begin produces null instead of an exception. The string is the name this
                        // change gets in the undo history.
                        transaction.Start("Создание DirectShape с GeometryObjects коллекцией");
                        ds = DirectShape.CreateElement(doc, new ElementId(category));
                        ds.SetShape(geometryObjects);
                        ds.Name = defaultName;
                    }
                    catch
                    {
                        // Clearing ds is what suppresses the commit below. Unlike the branch
                        // above, no Delete call is needed for an element CreateElement may already
                        // have made.
                        ds = null;
                    }
                    // Commit runs only when every statement inside the try block succeeded;
                    // otherwise disposal discards anything they completed before an exception.
                    if (ds != null)
                        transaction.Commit();
                }
            }
            // Null means one of the steps threw. A non-null element has both its shape and its
            // name applied.
            return ds;
        }

        /// <summary>
        /// Building DirectShape with XYZ point
        /// </summary>
        /// <param name="doc">Revit document</param>
        /// <param name="point">XYZ point</param>
        /// <param name="defaultName">DirectShape name</param>
        /// <param name="category">DirectShape category</param>
        /// <returns>DirectShape element</returns>
        public static DirectShape CreateDirectShape(Document doc, XYZ point, string defaultName = "Default", BuiltInCategory category = BuiltInCategory.OST_GenericModel)
        {
            // Same control flow as the geometry-list overload; only the way the shape list is
            // built differs.
            DirectShape ds = null;
            if (doc.IsModifiable)
            {
                try
                {
                    ds = DirectShape.CreateElement(doc, new ElementId(category));
                    // Point.Create wraps the single XYZ as a Point geometry object, giving a
                    // one-item shape list. For example, (1, 2, 0) becomes a DirectShape holding
                    // exactly one point.
                    ds.SetShape(new List<GeometryObject> { Point.Create(point) });
                    ds.Name = defaultName;
                }
                catch
                {
                    // The delete is needed because the element belongs to the caller's transaction
                    // and would otherwise survive the failure.
                    if (ds != null)
                        doc.Delete(ds.Id);
                    ds = null;
                }
            }
            else
            {
                using (Transaction transaction = new Transaction(doc))
                {
                    try
                    {
                        // This undo name is shared with the point-collection overload below.
                        transaction.Start("Создание DirectShape с XYZ примитивом");
                        ds = DirectShape.CreateElement(doc, new ElementId(category));
                        ds.SetShape(new List<GeometryObject> { Point.Create(point) });
                        ds.Name = defaultName;
                    }
                    catch
                    {
                        ds = null;
                    }
                    // Commits only when both the point shape and the name were applied.
                    if (ds != null)
                        transaction.Commit();
                }
            }
            return ds;
        }

        /// <summary>
        /// Building DirectShape with XYZ collection
        /// </summary>
        /// <param name="doc">Revit document</param>
        /// <param name="points">XYZ collection</param>
        /// <param name="defaultName">DirectShape name</param>
        /// <param name="category">DirectShape category</param>
        /// <returns>DirectShape element</returns>
        public static DirectShape CreateDirectShape(Document doc, IList<XYZ> points, string defaultName = "Default", BuiltInCategory category = BuiltInCategory.OST_GenericModel)
        {
            DirectShape ds = null;
            if (doc.IsModifiable)
            {
                try
                {
                    ds = DirectShape.CreateElement(doc, new ElementId(category));
                    // Each XYZ becomes its own Point object, so three input points give a shape of
                    // three separate points. The cast plus ToList builds the IList<GeometryObject>
                    // that SetShape takes. If points is null, Select throws after CreateElement
                    // has run, and the catch deletes the new element.
                    ds.SetShape(points.Select(x => (GeometryObject)Point.Create(x)).ToList());
                    ds.Name = defaultName;
                }
                catch
                {
                    if (ds != null)
                        doc.Delete(ds.Id);
                    ds = null;
                }
            }
            else
            {
                using (Transaction transaction = new Transaction(doc))
                {
                    try
                    {
                        transaction.Start("Создание DirectShape с XYZ примитивом");
                        ds = DirectShape.CreateElement(doc, new ElementId(category));
                        // The conversion runs after the element is created. A bad point list
                        // therefore still leaves an element inside the transaction, which is
                        // dropped because the commit is skipped.
                        ds.SetShape(points.Select(x => (GeometryObject)Point.Create(x)).ToList());
                        ds.Name = defaultName;
                    }
                    catch
                    {
                        ds = null;
                    }
                    // Commits only when the converted point list and the name were both applied.
                    if (ds != null)
                        transaction.Commit();
                }
            }
            return ds;
        }

        /// <summary>
        /// Building DirectShape with Curve geometry
        /// </summary>
        /// <param name="doc">Revit document</param>
        /// <param name="curve">Curve geometry</param>
        /// <param name="defaultName">DirectShape name</param>
        /// <param name="category">DirectShape category</param>
        /// <returns>DirectShape element</returns>
        public static DirectShape CreateDirectShape(Document doc, Curve curve, string defaultName = "Default", BuiltInCategory category = BuiltInCategory.OST_GenericModel)
        {
            DirectShape ds = null;
            if (doc.IsModifiable)
            {
                try
                {
                    ds = DirectShape.CreateElement(doc, new ElementId(category));
                    // The single curve is wrapped in a new one-item list. It needs no conversion
                    // because Curve already derives from GeometryObject.
                    ds.SetShape(new List<GeometryObject> { curve });
                    ds.Name = defaultName;
                }
                catch
                {
                    // Removes the element created just above when shape or name assignment failed
                    // inside the caller's transaction.
                    if (ds != null)
                        doc.Delete(ds.Id);
                    ds = null;
                }
            }
            else
            {
                using (Transaction transaction = new Transaction(doc))
                {
                    try
                    {
                        transaction.Start("Создание DirectShape с Curve геометрией");
                        ds = DirectShape.CreateElement(doc, new ElementId(category));
                        // Same one-item list as in the branch above. A failure here leaves ds
                        // null, so the transaction is not committed.
                        ds.SetShape(new List<GeometryObject> { curve });
                        ds.Name = defaultName;
                    }
                    catch
                    {
                        ds = null;
                    }
                    if (ds != null)
                        transaction.Commit();
                }
            }
            return ds;
        }

        /// <summary>
        /// Building DirectShape with Curve geometry collection
        /// </summary>
        /// <param name="doc">Revit document</param>
        /// <param name="curves">Curve collection</param>
        /// <param name="defaultName">DirectShape name</param>
        /// <param name="category">DirectShape category</param>
        /// <returns>DirectShape element</returns>
        public static DirectShape CreateDirectShape(Document doc, IList<Curve> curves, string defaultName = "Default", BuiltInCategory category = BuiltInCategory.OST_GenericModel)
        {
            DirectShape ds = null;
            if (doc.IsModifiable)
            {
                try
                {
                    ds = DirectShape.CreateElement(doc, new ElementId(category));
                    // An IList<Curve> cannot be passed where IList<GeometryObject> is expected,
                    // because generic lists are invariant. A new list is built with each curve
                    // cast up, in the same order, so five curves give five shape entries.
                    ds.SetShape(curves.Select(x => (GeometryObject)x).ToList());
                    ds.Name = defaultName;
                }
                catch
                {
                    // Deleting is the only cleanup available here, since the surrounding
                    // transaction is not owned by this method.
                    if (ds != null)
                        doc.Delete(ds.Id);
                    ds = null;
                }
            }
            else
            {
                using (Transaction transaction = new Transaction(doc))
                {
                    try
                    {
                        transaction.Start("Создание DirectShape с Curve коллекцией");
                        ds = DirectShape.CreateElement(doc, new ElementId(category));
                        // Same per-curve cast as in the modifiable branch. An exception from it
                        // clears ds before the commit check.
                        ds.SetShape(curves.Select(x => (GeometryObject)x).ToList());
                        ds.Name = defaultName;
                    }
                    catch
                    {
                        ds = null;
                    }
                    if (ds != null)
                        transaction.Commit();
                }
            }
            return ds;
        }

        /// <summary>
        /// Building DirectShape with CurveLoop geometry collection
        /// </summary>
        /// <param name="doc">Revit document</param>
        /// <param name="curveLoop">CurveLoop geometry</param>
        /// <param name="defaultName">DirectShape name</param>
        /// <param name="category">DirectShape category</param>
        /// <returns>DirectShape element</returns>
        public static DirectShape CreateDirectShape(Document doc, CurveLoop curveLoop, string defaultName = "Default", BuiltInCategory category = BuiltInCategory.OST_GenericModel)
        {
            DirectShape ds = null;
            if (doc.IsModifiable)
            {
                try
                {
                    ds = DirectShape.CreateElement(doc, new ElementId(category));
                    // ToList copies the loop's curves in iteration order into a plain list, and
                    // each is then cast to GeometryObject. The loop object itself is never passed
                    // to SetShape, so the shape holds the loop's curves as separate entries. For
                    // example, a rectangle loop gives four line entries.
                    ds.SetShape(curveLoop.ToList().Select(x => (GeometryObject)x).ToList());
                    ds.Name = defaultName;
                }
                catch
                {
                    // Removes the element when the loop conversion or either assignment threw, as
                    // in the other overloads.
                    if (ds != null)
                        doc.Delete(ds.Id);
                    ds = null;
                }
            }
            else
            {
                using (Transaction transaction = new Transaction(doc))
                {
                    try
                    {
                        transaction.Start("Создание DirectShape с CurveLoop геометрией");
                        ds = DirectShape.CreateElement(doc, new ElementId(category));
                        // The loop is converted again in this branch. An exception here, including
                        // from a null loop, ends with ds set to null.
                        ds.SetShape(curveLoop.ToList().Select(x => (GeometryObject)x).ToList());
                        ds.Name = defaultName;
                    }
                    catch
                    {
                        ds = null;
                    }
                    if (ds != null)
                        transaction.Commit();
                }
            }
            return ds;
        }

        /// <summary>
        /// Building DirectShape with Solid geometry
        /// </summary>
        /// <param name="doc">Revit document</param>
        /// <param name="solid">Solid geometry</param>
        /// <param name="defaultName">DirectShape name</param>
        /// <param name="category">DirectShape category</param>
        /// <returns>DirectShape element</returns>
        public static DirectShape CreateDirectShape(Document doc, Solid solid, string defaultName = "Default", BuiltInCategory category = BuiltInCategory.OST_GenericModel)
        {
            DirectShape ds = null;
            if (doc.IsModifiable)
            {
                try
                {
                    ds = DirectShape.CreateElement(doc, new ElementId(category));
                    // The solid is wrapped in a one-item list without conversion, since Solid
                    // derives from GeometryObject.
                    ds.SetShape(new List<GeometryObject> { solid });
                    ds.Name = defaultName;
                }
                catch
                {
                    // Same cleanup rule: the element created above is deleted only if it exists.
                    if (ds != null)
                        doc.Delete(ds.Id);
                    ds = null;
                }
            }
            else
            {
                using (Transaction transaction = new Transaction(doc))
                {
                    try
                    {
                        transaction.Start("Создание DirectShape с Solid геометрией");
                        ds = DirectShape.CreateElement(doc, new ElementId(category));
                        // On success the committed element holds exactly this one solid.
                        ds.SetShape(new List<GeometryObject> { solid });
                        ds.Name = defaultName;
                    }
                    catch
                    {
                        ds = null;
                    }
                    if (ds != null)
                        transaction.Commit();
                }
            }
            return ds;
        }

        /// <summary>
        /// Building DirectShape with Solid geometry collection
        /// </summary>
        /// <param name="doc">Revit document</param>
        /// <param name="solids">Solid geometry collection</param>
        /// <param name="defaultName">DirectShape name</param>
        /// <param name="category">DirectShape category</param>
        /// <returns>DirectShape element</returns>
        public static DirectShape CreateDirectShape(Document doc, IList<Solid> solids, string defaultName = "Default", BuiltInCategory category = BuiltInCategory.OST_GenericModel)
        {
            DirectShape ds = null;
            if (doc.IsModifiable)
            {
                try
                {
                    ds = DirectShape.CreateElement(doc, new ElementId(category));
                    // Each solid is cast up into a new list, keeping the input order. Two solids
                    // give a shape with two solid entries in one element.
                    ds.SetShape(solids.Select(x => (GeometryObject)x).ToList());
                    ds.Name = defaultName;
                }
                catch
                {
                    // Deleting here covers a failure in the conversion, in SetShape or in setting
                    // the name.
                    if (ds != null)
                        doc.Delete(ds.Id);
                    ds = null;
                }
            }
            else
            {
                using (Transaction transaction = new Transaction(doc))
                {
                    try
                    {
                        transaction.Start("Создание DirectShape с Solid коллекцией");
                        ds = DirectShape.CreateElement(doc, new ElementId(category));
                        // Same cast as in the modifiable branch. Nothing is committed if it or the
                        // name assignment throws.
                        ds.SetShape(solids.Select(x => (GeometryObject)x).ToList());
                        ds.Name = defaultName;
                    }
                    catch
                    {
                        ds = null;
                    }
                    if (ds != null)
                        transaction.Commit();
                }
            }
            return ds;
        }

        /// <summary>
        /// Building DirectShape with PolyLine geometry collection
        /// </summary>
        /// <param name="doc">Revit document</param>
        /// <param name="polyLines">PolyLine geometry collection</param>
        /// <param name="defaultName">DirectShape name</param>
        /// <param name="category">DirectShape category</param>
        /// <returns>DirectShape element</returns>
        public static DirectShape CreateDirectShape(Document doc, IList<PolyLine> polyLines, string defaultName = "Default", BuiltInCategory category = BuiltInCategory.OST_GenericModel)
        {
            DirectShape ds = null;
            if (doc.IsModifiable)
            {
                try
                {
                    ds = DirectShape.CreateElement(doc, new ElementId(category));
                    // PolyLine is itself a GeometryObject, so each entry is only cast up. A list
                    // of four polylines gives four entries in the shape.
                    ds.SetShape(polyLines.Select(x => (GeometryObject)x).ToList());
                    ds.Name = defaultName;
                }
                catch
                {
                    // The partly built element is removed from the caller's transaction rather
                    // than rolled back.
                    if (ds != null)
                        doc.Delete(ds.Id);
                    ds = null;
                }
            }
            else
            {
                using (Transaction transaction = new Transaction(doc))
                {
                    try
                    {
                        transaction.Start("Создание DirectShape с PolyLine коллекцией");
                        ds = DirectShape.CreateElement(doc, new ElementId(category));
                        // The same conversion is done inside the local transaction. Any exception
                        // leaves ds null, so the commit below is skipped.
                        ds.SetShape(polyLines.Select(x => (GeometryObject)x).ToList());
                        ds.Name = defaultName;
                    }
                    catch
                    {
                        ds = null;
                    }
                    // Commits only after the polylines and the name were both applied.
                    if (ds != null)
                        transaction.Commit();
                }
            }
            // Returns the committed element, or null when any step inside the try failed.
            return ds;
        }
    }
}
