/*
 * Creates a Revit DirectShape element of a chosen built-in category from one of several kinds of
 * geometry, names it, and returns it, or null when creation fails. Every overload follows the same
 * path: build the category id, create the element, pass the geometry as a list of GeometryObject
 * to RevitExtensions.SetDirectShapeGeometry, then set the name. If the document is already
 * modifiable, the work runs inside the caller's open transaction, and a failure deletes the
 * half-built shape. Otherwise each call opens its own transaction and commits it or rolls it back.
 * The overloads differ only in how their input becomes that geometry list.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using DisperseElementsNew.Common;
using System.Collections.Generic;
using System.Linq;

internal static partial class DirectShapeFactory
{
    /// <summary>
    /// Passes the caller's geometry list itself to the setter, with no conversion, so every object
    /// in it becomes part of the one shape.
    /// </summary>
    public static DirectShape CreateShape(Document document, IList<GeometryObject> geoObjects, string name, BuiltInCategory cat)
    {
        DirectShape directShape = null;
        // IsModifiable is true when a transaction is already open on the document, and starting
        // another one then would fail, so that case reuses the open one. A null document throws
        // here, before any try block, and the exception reaches the caller.
        bool flag = document.IsModifiable;
        if (flag)
        {
            // Any failure is swallowed here. The caller receives null, and a shape that was already
            // created before a later step threw is deleted again.
            try
            {
                // new ElementId(cat) turns the built-in category value into the category id that
                // the element is created under.
                directShape = DirectShape.CreateElement(document, new ElementId(cat));
                RevitExtensions.SetDirectShapeGeometry(directShape, geoObjects, false);
                // Setting the name is inside the try too, so a rejected name also discards the
                // shape instead of leaving it unnamed.
                directShape.Name = name;
            }
            catch
            {
                // directShape is still null here only when CreateElement itself threw, and then
                // there is nothing to delete.
                if (directShape != null)
                {
                    document.Delete(directShape.Id);
                }
                // Reset so that the return below reports failure even when an element was created
                // before the exception.
                directShape = null;
            }
        }
        else
        {
            // No transaction is open, so this branch opens its own, and the shape stays in the
            // model only once Commit succeeds.
            Transaction transaction = new Transaction(document);
            try
            {
                // Start is outside the inner try, so a failure to start is not turned into null:
                // it propagates to the caller after the finally block disposes the transaction.
                transaction.Start(ConstantPool.GetString(469155265));
                // This inner catch rolls the transaction back when creation fails, so no part of
                // a failed shape is kept and null is returned.
                try
                {
                    directShape = DirectShape.CreateElement(document, new ElementId(cat));
                    RevitExtensions.SetDirectShapeGeometry(directShape, geoObjects, false);
                    directShape.Name = name;
                }
                catch
                {
                    transaction.RollBack();
                    return null;
                }
                // Commit is outside the inner catch as well, so a failure while committing
                // propagates instead of returning null.
                transaction.Commit();
            }
            finally
            {
                // Runs on every exit path, including the early return after RollBack, so the
                // transaction object is always disposed here.
                transaction.Dispose();
            }
        }
        // In both branches this is the new shape, or null after a failure that the code caught.
        return directShape;
    }

    /// <summary>
    /// Same two-branch pattern as the list overload; the single XYZ is wrapped in one Point
    /// geometry object, so the shape holds exactly one point.
    /// </summary>
    public static DirectShape CreateShape(Document document, XYZ point, string name, BuiltInCategory cat)
    {
        DirectShape directShape = null;
        bool flag = document.IsModifiable;
        if (flag)
        {
            try
            {
                directShape = DirectShape.CreateElement(document, new ElementId(cat));
                RevitExtensions.SetDirectShapeGeometry(directShape, new List<GeometryObject>
                {
                    Autodesk.Revit.DB.Point.Create(point)
                }, false);
                directShape.Name = name;
            }
            catch
            {
                if (directShape != null)
                {
                    document.Delete(directShape.Id);
                }
                directShape = null;
            }
        }
        else
        {
            Transaction transaction = new Transaction(document);
            try
            {
                // Every overload starts its transaction with the same ConstantPool entry as its
                // name, so shapes from any overload are recorded under one name in the undo
                // history.
                transaction.Start(ConstantPool.GetString(469155265));
                try
                {
                    directShape = DirectShape.CreateElement(document, new ElementId(cat));
                    RevitExtensions.SetDirectShapeGeometry(directShape, new List<GeometryObject>
                    {
                        Autodesk.Revit.DB.Point.Create(point)
                    }, false);
                    directShape.Name = name;
                }
                catch
                {
                    transaction.RollBack();
                    return null;
                }
                transaction.Commit();
            }
            finally
            {
                transaction.Dispose();
            }
        }
        return directShape;
    }

    /// <summary>
    /// Each XYZ becomes its own Point, so n points give one shape with n point objects. An empty
    /// list gives a shape with no geometry, unless the setter rejects it, in which case null is
    /// returned.
    /// </summary>
    public static DirectShape CreateShape(Document document, IList<XYZ> points, string name, BuiltInCategory cat)
    {
        DirectShape directShape = null;
        bool flag = document.IsModifiable;
        if (flag)
        {
            try
            {
                directShape = DirectShape.CreateElement(document, new ElementId(cat));
                // Point.Create runs once per XYZ while ToList enumerates the query inside the try,
                // so a null list or a rejected point ends in the same null result as any other
                // failure.
                RevitExtensions.SetDirectShapeGeometry(directShape, (from x in points
                                      select Autodesk.Revit.DB.Point.Create(x)).ToList<GeometryObject>(), false);
                directShape.Name = name;
            }
            catch
            {
                if (directShape != null)
                {
                    document.Delete(directShape.Id);
                }
                directShape = null;
            }
        }
        else
        {
            Transaction transaction = new Transaction(document);
            try
            {
                transaction.Start(ConstantPool.GetString(469155265));
                try
                {
                    directShape = DirectShape.CreateElement(document, new ElementId(cat));
                    RevitExtensions.SetDirectShapeGeometry(directShape, (from x in points
                                          select Autodesk.Revit.DB.Point.Create(x)).ToList<GeometryObject>(), false);
                    directShape.Name = name;
                }
                catch
                {
                    transaction.RollBack();
                    return null;
                }
                transaction.Commit();
            }
            finally
            {
                transaction.Dispose();
            }
        }
        return directShape;
    }

    /// <summary>
    /// The single curve is wrapped in a one-element list, and a null curve is put in that list as
    /// it is, so accepting or rejecting it is left to the setter.
    /// </summary>
    public static DirectShape CreateShape(Document document, Curve curve, string name, BuiltInCategory cat)
    {
        DirectShape directShape = null;
        bool flag = document.IsModifiable;
        if (flag)
        {
            try
            {
                directShape = DirectShape.CreateElement(document, new ElementId(cat));
                RevitExtensions.SetDirectShapeGeometry(directShape, new List<GeometryObject>
                {
                    curve
                }, false);
                directShape.Name = name;
            }
            catch
            {
                if (directShape != null)
                {
                    document.Delete(directShape.Id);
                }
                directShape = null;
            }
        }
        else
        {
            Transaction transaction = new Transaction(document);
            try
            {
                transaction.Start(ConstantPool.GetString(469155265));
                try
                {
                    directShape = DirectShape.CreateElement(document, new ElementId(cat));
                    RevitExtensions.SetDirectShapeGeometry(directShape, new List<GeometryObject>
                    {
                        curve
                    }, false);
                    directShape.Name = name;
                }
                catch
                {
                    transaction.RollBack();
                    return null;
                }
                transaction.Commit();
            }
            finally
            {
                transaction.Dispose();
            }
        }
        return directShape;
    }

    /// <summary>
    /// Same two-branch pattern; all curves in the list go into one shape.
    /// </summary>
    public static DirectShape CreateShape(Document document, IList<Curve> curves, string name, BuiltInCategory cat)
    {
        DirectShape directShape = null;
        bool flag = document.IsModifiable;
        if (flag)
        {
            try
            {
                directShape = DirectShape.CreateElement(document, new ElementId(cat));
                // The identity select only lets ToList build a new List<GeometryObject> from the
                // curves, so the setter gets that new list and not the caller's list.
                RevitExtensions.SetDirectShapeGeometry(directShape, (from x in curves
                                      select x).ToList<GeometryObject>(), false);
                directShape.Name = name;
            }
            catch
            {
                if (directShape != null)
                {
                    document.Delete(directShape.Id);
                }
                directShape = null;
            }
        }
        else
        {
            Transaction transaction = new Transaction(document);
            try
            {
                transaction.Start(ConstantPool.GetString(469155265));
                try
                {
                    directShape = DirectShape.CreateElement(document, new ElementId(cat));
                    RevitExtensions.SetDirectShapeGeometry(directShape, (from x in curves
                                          select x).ToList<GeometryObject>(), false);
                    directShape.Name = name;
                }
                catch
                {
                    transaction.RollBack();
                    return null;
                }
                transaction.Commit();
            }
            finally
            {
                transaction.Dispose();
            }
        }
        return directShape;
    }

    /// <summary>
    /// Same two-branch pattern; each curve of the loop becomes a separate curve object of one
    /// shape.
    /// </summary>
    public static DirectShape CreateShape(Document document, CurveLoop curveLoop, string name, BuiltInCategory cat)
    {
        DirectShape directShape = null;
        bool flag = document.IsModifiable;
        if (flag)
        {
            try
            {
                directShape = DirectShape.CreateElement(document, new ElementId(cat));
                // A null curveLoop throws here, inside the try, so the shape is deleted again and
                // null is returned rather than the call failing.
                RevitExtensions.SetDirectShapeGeometry(directShape, (from x in curveLoop.ToList<Curve>()
                                      select x).ToList<GeometryObject>(), false);
                directShape.Name = name;
            }
            catch
            {
                if (directShape != null)
                {
                    document.Delete(directShape.Id);
                }
                directShape = null;
            }
        }
        else
        {
            Transaction transaction = new Transaction(document);
            try
            {
                transaction.Start(ConstantPool.GetString(469155265));
                try
                {
                    directShape = DirectShape.CreateElement(document, new ElementId(cat));
                    // ToList<Curve> copies the loop's curves in the order the loop enumerates them
                    // before they are upcast to GeometryObject.
                    RevitExtensions.SetDirectShapeGeometry(directShape, (from x in curveLoop.ToList<Curve>()
                                          select x).ToList<GeometryObject>(), false);
                    directShape.Name = name;
                }
                catch
                {
                    transaction.RollBack();
                    return null;
                }
                transaction.Commit();
            }
            finally
            {
                transaction.Dispose();
            }
        }
        return directShape;
    }

    /// <summary>
    /// The solid is passed as given. Whether it is valid shape geometry is left to the setter, and
    /// a rejection gives null.
    /// </summary>
    public static DirectShape CreateShape(Document document, Solid solid, string name, BuiltInCategory cat)
    {
        DirectShape directShape = null;
        bool flag = document.IsModifiable;
        if (flag)
        {
            try
            {
                directShape = DirectShape.CreateElement(document, new ElementId(cat));
                RevitExtensions.SetDirectShapeGeometry(directShape, new List<GeometryObject>
                {
                    solid
                }, false);
                directShape.Name = name;
            }
            catch
            {
                if (directShape != null)
                {
                    document.Delete(directShape.Id);
                }
                directShape = null;
            }
        }
        else
        {
            Transaction transaction = new Transaction(document);
            try
            {
                transaction.Start(ConstantPool.GetString(469155265));
                try
                {
                    directShape = DirectShape.CreateElement(document, new ElementId(cat));
                    RevitExtensions.SetDirectShapeGeometry(directShape, new List<GeometryObject>
                    {
                        solid
                    }, false);
                    directShape.Name = name;
                }
                catch
                {
                    transaction.RollBack();
                    return null;
                }
                transaction.Commit();
            }
            finally
            {
                transaction.Dispose();
            }
        }
        return directShape;
    }

    /// <summary>
    /// Same two-branch pattern; every solid in the list goes into one shape, and a null list throws
    /// inside the try, giving null.
    /// </summary>
    public static DirectShape CreateShape(Document document, IList<Solid> solids, string name, BuiltInCategory cat)
    {
        DirectShape directShape = null;
        bool flag = document.IsModifiable;
        if (flag)
        {
            try
            {
                directShape = DirectShape.CreateElement(document, new ElementId(cat));
                RevitExtensions.SetDirectShapeGeometry(directShape, (from x in solids
                                      select x).ToList<GeometryObject>(), false);
                directShape.Name = name;
            }
            catch
            {
                if (directShape != null)
                {
                    document.Delete(directShape.Id);
                }
                directShape = null;
            }
        }
        else
        {
            Transaction transaction = new Transaction(document);
            try
            {
                transaction.Start(ConstantPool.GetString(469155265));
                try
                {
                    directShape = DirectShape.CreateElement(document, new ElementId(cat));
                    RevitExtensions.SetDirectShapeGeometry(directShape, (from x in solids
                                          select x).ToList<GeometryObject>(), false);
                    directShape.Name = name;
                }
                catch
                {
                    transaction.RollBack();
                    return null;
                }
                transaction.Commit();
            }
            finally
            {
                transaction.Dispose();
            }
        }
        return directShape;
    }

    /// <summary>
    /// Same two-branch pattern; each PolyLine is passed as a geometry object of its own, not split
    /// into curves, so the shape holds one polyline per list entry.
    /// </summary>
    public static DirectShape CreateShape(Document document, IList<PolyLine> polyLines, string name, BuiltInCategory cat)
    {
        DirectShape directShape = null;
        bool flag = document.IsModifiable;
        if (flag)
        {
            try
            {
                directShape = DirectShape.CreateElement(document, new ElementId(cat));
                // As with the other list overloads, a new List<GeometryObject> is built from the
                // input, so the caller's list is not handed on.
                RevitExtensions.SetDirectShapeGeometry(directShape, (from x in polyLines
                                      select x).ToList<GeometryObject>(), false);
                directShape.Name = name;
            }
            catch
            {
                if (directShape != null)
                {
                    document.Delete(directShape.Id);
                }
                directShape = null;
            }
        }
        else
        {
            Transaction transaction = new Transaction(document);
            try
            {
                transaction.Start(ConstantPool.GetString(469155265));
                try
                {
                    directShape = DirectShape.CreateElement(document, new ElementId(cat));
                    RevitExtensions.SetDirectShapeGeometry(directShape, (from x in polyLines
                                          select x).ToList<GeometryObject>(), false);
                    directShape.Name = name;
                }
                catch
                {
                    transaction.RollBack();
                    return null;
                }
                transaction.Commit();
            }
            finally
            {
                transaction.Dispose();
            }
        }
        return directShape;
    }
}
