/*
 * Creates a DirectShape element of a chosen built-in category from points, curves, a curve loop,
 * solids, polylines or mixed geometry, and names it with the given text. Every method follows the
 * same pattern. If the document is already modifiable, the caller's open transaction is used.
 * Otherwise the method opens and commits its own transaction, rolling it back and returning null
 * on any exception. The overloads differ only in how the input is turned into a list of
 * GeometryObject before DirectShapeGeometry.SetShape is called.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace AlignmentCreator; // the tool's own classes: other parts hold global classes of the same name

/// <summary>
/// Five overloads share the name CreateShapeFromCurves and are chosen by list type. IList&lt;T&gt;
/// is invariant, so a List&lt;Line&gt; matches none of them, while an IList&lt;Curve&gt; or
/// IList&lt;Solid&gt; picks its own overload.
/// </summary>
internal static class DirectShapeFactory
{
    /// <summary>
    /// Direct Shape.
    ///
    /// </summary>
    /// <param name="doc">The document.</param>
    /// <param name="geometries">The geometries.</param>
    /// <param name="describe">The desc.</param>
    /// <param name="builtInCategory">Category of the built in.</param>
    public static DirectShape CreateShapeFromCurves(Document doc, IList<GeometryObject> geometries, string describe, BuiltInCategory builtInCategory)
    {
        DirectShape directShapeOut = null;
        // Revit will not start a second transaction while one is open, so a modifiable document
        // means the caller owns the transaction and also any rollback.
        if (doc.IsModifiable)
        {
            //transaction already started
            try
            {
                // Creating the element first and then setting geometry and name means an exception
                // in this branch returns null if CreateElement threw, or the element created so
                // far if a later step threw.
                directShapeOut = DirectShape.CreateElement(doc, new ElementId(builtInCategory));
                DirectShapeGeometry.SetShape(directShapeOut, geometries);
                // Setting Name labels the element with the describe text.
                directShapeOut.Name = describe;
            }
            catch
            {
            }
        }
        else
        {
            // The using block disposes the transaction on every exit, including the early return
            // after RollBack.
            using (Transaction transaction = new Transaction(doc))
            {
                // Each method uses this same transaction name, so every overload shows the same
                // entry in the undo history.
                transaction.Start("Create Direct Shape");
                try
                {
                    directShapeOut = DirectShape.CreateElement(doc, new ElementId(builtInCategory));
                    DirectShapeGeometry.SetShape(directShapeOut, geometries);
                    directShapeOut.Name = describe;
                }
                catch
                {
                    // Rolling back removes the element if CreateElement had already succeeded, so
                    // null is the only result on failure in this branch.
                    transaction.RollBack();
                    return null;
                }
                // Only reached when no error occurred, so a partly built element is never kept in the
                // model.
                transaction.Commit();
            }
        }
        return directShapeOut;
    }

    /// <summary>
    /// Drawdirectshape.
    /// </summary>
    /// <param name="doc">The document.</param>
    /// <param name="point">The point.</param>
    /// <param name="decribe">The descr.</param>
    /// <param name="builtInCategory">Category of the built in.</param>
    public static DirectShape CreateShapeFromPoint(Document doc, XYZ point, string decribe, BuiltInCategory builtInCategory)
    {
        DirectShape directShapeOut = null;
        // The same choice of transaction applies: an open transaction of the caller is reused,
        // otherwise this method starts and commits its own.
        if (doc.IsModifiable)
        {
            // transaction already started
            try
            {
                directShapeOut = DirectShape.CreateElement(doc, new ElementId(builtInCategory));
                // Point.Create wraps the XYZ into a geometry point, the only item in the shape's
                // list.
                DirectShapeGeometry.SetShape(directShapeOut, new List<GeometryObject>() { Point.Create(point) });
                directShapeOut.Name = decribe;
            }
            catch
            {
            }
        }
        else
        {
            using (Transaction transaction = new Transaction(doc))
            {
                transaction.Start("Create Direct Shape");
                try
                {
                    directShapeOut = DirectShape.CreateElement(doc, new ElementId(builtInCategory));
                    // The point is wrapped again here, because the first attempt belongs to the
                    // other branch and never ran.
                    DirectShapeGeometry.SetShape(directShapeOut, new List<GeometryObject>() { Point.Create(point) });
                    directShapeOut.Name = decribe;
                }
                catch
                {
                    transaction.RollBack();
                    return null;
                }
                transaction.Commit();
            }
        }
        return directShapeOut;
    }
    /// <summary>
    /// Drawdirectshape.
    /// </summary>
    /// <param name="doc">The document.</param>
    /// <param name="points">The points.</param>
    /// <param name="describe">The decribe.</param>
    /// <param name="builtInCategory">Category of the built in.</param>
    public static DirectShape CreateShapeFromCurves(Document doc, IList<XYZ> points, string describe, BuiltInCategory builtInCategory)
    {
        DirectShape directShapeOut = null;
        // A modifiable document means the caller's transaction is in use; failures inside it are
        // swallowed rather than rolled back.
        if (doc.IsModifiable)
        {
            // transaction already started
            try
            {
                directShapeOut = DirectShape.CreateElement(doc, new ElementId(builtInCategory));
                // Each XYZ becomes its own Point, so three input points give a shape of three
                // separate points. An empty list passes an empty geometry list on to SetShape.
                DirectShapeGeometry.SetShape(directShapeOut, points.Select(p => Point.Create(p)).ToList<GeometryObject>());
                directShapeOut.Name = describe;
            }
            catch
            {
            }
        }
        else
        {
            using (Transaction transaction = new Transaction(doc))
            {
                transaction.Start("Create Direct Shape");
                try
                {
                    directShapeOut = DirectShape.CreateElement(doc, new ElementId(builtInCategory));
                    // The projection is built afresh inside the transaction, so the points list is
                    // enumerated only on the branch that runs.
                    DirectShapeGeometry.SetShape(directShapeOut, points.Select(p => Point.Create(p)).ToList<GeometryObject>());
                    directShapeOut.Name = describe;
                }
                catch
                {
                    transaction.RollBack();
                    return null;
                }
                transaction.Commit();
            }
        }
        return directShapeOut;
    }
    /// <summary>
    /// Drawdirectshape.
    /// </summary>
    /// <param name="doc">The document.</param>
    /// <param name="curve">The curve.</param>
    /// <param name="decribe">The desc.</param>
    /// <param name="builtInCategory">Category of the built in.</param>
    public static DirectShape CreateShapeFromCurve(Document doc, Curve curve, string decribe, BuiltInCategory builtInCategory)
    {
        DirectShape directShapeOut = null;
        // A document that is already modifiable reuses the caller's open transaction.
        if (doc.IsModifiable)
        {
            // transaction already started
            try
            {
                directShapeOut = DirectShape.CreateElement(doc, new ElementId(builtInCategory));
                // The single curve is passed as a one-item list because SetShape takes a list of
                // geometry objects.
                DirectShapeGeometry.SetShape(directShapeOut, new List<GeometryObject>() { curve });
                directShapeOut.Name = decribe;
            }
            catch
            {
            }
        }
        else
        {
            using (Transaction transaction = new Transaction(doc))
            {
                transaction.Start("Create Direct Shape");
                try
                {
                    directShapeOut = DirectShape.CreateElement(doc, new ElementId(builtInCategory));
                    // Wrapped the same way here, with the transaction's rollback covering any
                    // failure.
                    DirectShapeGeometry.SetShape(directShapeOut, new List<GeometryObject>() { curve });
                    directShapeOut.Name = decribe;
                }
                catch
                {
                    transaction.RollBack();
                    return null;
                }
                transaction.Commit();
            }
        }
        return directShapeOut;
    }
    /// <summary>
    /// Drawdirectshape.
    /// </summary>
    /// <param name="doc">The document.</param>
    /// <param name="curves">The curves.</param>
    /// <param name="decribe">The desc.</param>
    /// <param name="builtInCategory">Category of the built in.</param>
    public static DirectShape CreateShapeFromCurves(Document doc, IList<Curve> curves, string decribe, BuiltInCategory builtInCategory)
    {
        DirectShape directShapeOut = null;
        // The caller's transaction is reused when the document is already modifiable.
        if (doc.IsModifiable)
        {
            // transaction already started
            try
            {
                directShapeOut = DirectShape.CreateElement(doc, new ElementId(builtInCategory));
                // Select(c => c).ToList<GeometryObject>() copies the curves into a
                // List<GeometryObject>; an IList<Curve> cannot be passed where
                // IList<GeometryObject> is expected.
                DirectShapeGeometry.SetShape(directShapeOut, curves.Select(c => c).ToList<GeometryObject>());
                directShapeOut.Name = decribe;
            }
            catch
            {
            }
        }
        else
        {
            using (Transaction transaction = new Transaction(doc))
            {
                transaction.Start("Create Direct Shape");
                try
                {
                    directShapeOut = DirectShape.CreateElement(doc, new ElementId(builtInCategory));
                    // The same copy is made inside the method's own transaction.
                    DirectShapeGeometry.SetShape(directShapeOut, curves.Select(c => c).ToList<GeometryObject>());
                    directShapeOut.Name = decribe;
                }
                catch
                {
                    transaction.RollBack();
                    return null;
                }
                transaction.Commit();
            }
        }
        return directShapeOut;
    }
    /// <summary>
    /// Draw Direct Shape.
    /// </summary>
    /// <param name="doc">The document.</param>
    /// <param name="curveLoop">The curve loop.</param>
    /// <param name="describe">The describe.</param>
    /// <param name="builtInCategory">Category of the built in.</param>
    public static DirectShape CreateShapeFromCurveLoop(Document doc, CurveLoop curveLoop, string describe, BuiltInCategory builtInCategory)
    {
        DirectShape directShapeOut = null;
        // A modifiable document again means the caller's open transaction is used.
        if (doc.IsModifiable)
        {
            // transaction already started
            try
            {
                directShapeOut = DirectShape.CreateElement(doc, new ElementId(builtInCategory));
                // CurveLoop is enumerable, so ToList yields its curves in loop order, and the
                // second projection upcasts them to GeometryObject.
                DirectShapeGeometry.SetShape(directShapeOut, curveLoop.ToList().Select(c => c).ToList<GeometryObject>());
                directShapeOut.Name = describe;
            }
            catch
            {
            }
        }
        else
        {
            using (Transaction transaction = new Transaction(doc))
            {
                transaction.Start("Create Direct Shape");
                try
                {
                    directShapeOut = DirectShape.CreateElement(doc, new ElementId(builtInCategory));
                    // The loop's curves are copied in the same order inside the method's own
                    // transaction.
                    DirectShapeGeometry.SetShape(directShapeOut, curveLoop.ToList().Select(c => c).ToList<GeometryObject>());
                    directShapeOut.Name = describe;
                }
                catch
                {
                    transaction.RollBack();
                    return null;
                }
                transaction.Commit();
            }
        }
        return directShapeOut;
    }
    /// <summary>
    /// Drawdirectshape.
    /// </summary>
    /// <param name="doc">The document.</param>
    /// <param name="solid">The solid.</param>
    /// <param name="describe">The decribe.</param>
    /// <param name="builtInCategory">Category of the built in.</param>
    public static DirectShape CreateShapeFromSolid(Document doc, Solid solid, string describe, BuiltInCategory builtInCategory)
    {
        DirectShape directShapeOut = null;
        // When the document is already modifiable, the caller's transaction is reused.
        if (doc.IsModifiable)
        {
            // transaction already started
            try
            {
                directShapeOut = DirectShape.CreateElement(doc, new ElementId(builtInCategory));
                // The solid is added as the only item in the geometry list.
                DirectShapeGeometry.SetShape(directShapeOut, new List<GeometryObject>() { solid });
                directShapeOut.Name = describe;
            }
            catch
            {
            }
        }
        else
        {
            using (Transaction transaction = new Transaction(doc))
            {
                transaction.Start("Create Direct Shape");
                try
                {
                    directShapeOut = DirectShape.CreateElement(doc, new ElementId(builtInCategory));
                    // The same one-item list is built inside this method's own transaction.
                    DirectShapeGeometry.SetShape(directShapeOut, new List<GeometryObject>() { solid });
                    directShapeOut.Name = describe;
                }
                catch
                {
                    transaction.RollBack();
                    return null;
                }
                transaction.Commit();
            }
        }
        return directShapeOut;
    }
    /// <summary>
    /// Drawdirectshape.
    /// </summary>
    /// <param name="doc">The document.</param>
    /// <param name="solids">The solids.</param>
    /// <param name="decribe">The descr.</param>
    /// <param name="builtInCategory">Category of the built in.</param>
    public static DirectShape CreateShapeFromCurves(Document doc, IList<Solid> solids, string decribe, BuiltInCategory builtInCategory)
    {
        DirectShape directShapeOut = null;
        // The caller's open transaction is used when the document is modifiable.
        if (doc.IsModifiable)
        {
            // transaction already started
            try
            {
                directShapeOut = DirectShape.CreateElement(doc, new ElementId(builtInCategory));
                // The solids are copied into a List<GeometryObject> for the same invariance reason
                // as the curve overload.
                DirectShapeGeometry.SetShape(directShapeOut, solids.Select(s => s).ToList<GeometryObject>());
                directShapeOut.Name = decribe;
            }
            catch
            {
            }
        }
        else
        {
            using (Transaction transaction = new Transaction(doc))
            {
                transaction.Start("Create Direct Shape");
                try
                {
                    directShapeOut = DirectShape.CreateElement(doc, new ElementId(builtInCategory));
                    // The same copy is made here under the method's own transaction.
                    DirectShapeGeometry.SetShape(directShapeOut, solids.Select(s => s).ToList<GeometryObject>());
                    directShapeOut.Name = decribe;
                }
                catch
                {
                    transaction.RollBack();
                    return null;
                }
                transaction.Commit();
            }
        }
        return directShapeOut;
    }
    /// <summary>
    /// Draw direct shape
    /// </summary>
    /// <param name="doc">докс</param>
    /// <param name="polyline">полилиния</param>
    /// <param name="decribe">описание</param>
    /// <param name="builtInCategory">категория</param>
    public static DirectShape CreateShapeFromCurves(Document doc, IList<PolyLine> polyline, string decribe, BuiltInCategory builtInCategory)
    {
        DirectShape directShapeOut = null;
        // As in the other overloads, the caller's transaction is reused when one is open.
        if (doc.IsModifiable)
        {
            // транзакция уже началась
            try
            {
                directShapeOut = DirectShape.CreateElement(doc, new ElementId(builtInCategory));
                // PolyLine derives from GeometryObject, so the projection only upcasts each
                // polyline into the new list.
                DirectShapeGeometry.SetShape(directShapeOut, polyline.Select(s => s).ToList<GeometryObject>());
                directShapeOut.Name = decribe;
            }
            catch
            {
            }
        }
        else
        {
            using (Transaction transaction = new Transaction(doc))
            {
                transaction.Start("Create Direct Shape");
                try
                {
                    directShapeOut = DirectShape.CreateElement(doc, new ElementId(builtInCategory));
                    // The same upcast list is built within the method's own transaction.
                    DirectShapeGeometry.SetShape(directShapeOut, polyline.Select(s => s).ToList<GeometryObject>());
                    directShapeOut.Name = decribe;
                }
                catch
                {
                    transaction.RollBack();
                    return null;
                }
                transaction.Commit();
            }
        }
        return directShapeOut;
    }
}
