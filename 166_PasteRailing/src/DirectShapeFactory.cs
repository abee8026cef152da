/*
 * Extension methods that add one DirectShape element to a Revit document. There is one overload
 * per kind of geometry input: a geometry list, a point, points, a curve, curves, a curve loop, a
 * solid or solids. Every overload takes the same path. If the document is already modifiable, it
 * writes inside the caller's transaction; otherwise it opens, starts and commits its own. It then
 * creates the element in the given category, sets the shape, the name and the mark, and returns
 * the element. It returns null when creating, converting, shaping or naming throws.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using PasteRailing;

/// <summary>
///     Creates DirectShape for a model.
/// </summary>
internal static class DirectShapeFactory
{
    /// <summary>
    /// Passes the geometry list straight to SetShape; the other overloads first wrap or convert
    /// their input into such a list. Failures come back as null rather than as exceptions, so
    /// callers must check the result before using it.
    /// </summary>
    public static DirectShape CreateDirectShape(this Document document, IList<GeometryObject> geometryObjects, string title, BuiltInCategory builtInCategory)
    {
        // Stays null until CreateElement succeeds; it may hold a new element and still be reset to
        // null by the outer catch.
        DirectShape result = null;
        
        // When the caller already has a transaction open, the document reports IsModifiable and a
        // second Transaction could not be started. The element is therefore made inside the
        // caller's transaction, and that transaction's commit or rollback decides whether it
        // survives.
        if (document.IsModifiable)
        {
            try
            {
                // The BuiltInCategory is turned into an ElementId; a category DirectShape does not
                // accept makes CreateElement throw, which ends in the outer catch with result
                // still null.
                result = DirectShape.CreateElement(document, new ElementId(builtInCategory));
                // Geometry SetShape rejects throws here; the element created above remains in the
                // document with no shape, and result is reset to null in the catch below.
                result.SetShape(geometryObjects); 
                // Naming comes before the mark; if it throws, the shaped element stays in the
                // document while the method returns null.
                result.Name = title;
                // The mark is best effort: a missing ALL_MODEL_MARK parameter is skipped and any
                // exception from Set is swallowed, so a rejected mark never costs the caller the
                // element.
                try
                {
                    var parameter = result.get_Parameter(BuiltInParameter.ALL_MODEL_MARK);
                    if (parameter != null)
                    {
                        parameter.Set(title);
                    }
                }
                catch
                {
                }
            }
            catch
            {
                result = null;
            }
        }
        else
        {
            // No caller transaction exists, so the method owns one; the using block disposes it
            // after Commit.
            using (var transaction = new Transaction(document))
            {
                // Start sits outside the try, so a failure to start propagates to the caller
                // instead of turning into null.
                transaction.Start(Strings.create_pasteRailing_tag);
                
                try
                {
                    result = DirectShape.CreateElement(document, new ElementId(builtInCategory));
                    result.SetShape(geometryObjects);
                    result.Name = title;
                    try
                    {
                        var parameter = result.get_Parameter(BuiltInParameter.ALL_MODEL_MARK);
                        if (parameter != null)
                        {
                            parameter.Set(title);
                        }
                    }
                    catch
                    {
                    }
                }
                catch
                {
                    result = null;
                }

                // Commit runs on both outcomes, so an element whose shaping or naming failed after
                // CreateElement is committed while the caller receives null.
                transaction.Commit();
            }
        }

        return result;
    }
    
    
    /// <summary>
    /// Wraps the one point, after ToPoint, in a one-item list because SetShape takes a list of
    /// geometry objects; one XYZ gives a shape of exactly one object.
    /// </summary>
    public static DirectShape CreateDirectShape(this Document document, XYZ point, string title, BuiltInCategory builtInCategory)
    {
        DirectShape result = null;
        
        // Same caller-transaction branch as the geometry-list overload, with only the shape input
        // built differently.
        if (document.IsModifiable)
        {
            try
            {
                result = DirectShape.CreateElement(document, new ElementId(builtInCategory));
                result.SetShape(new List<GeometryObject>() { point.ToPoint() }); 
                result.Name = title;
                try
                {
                    var parameter = result.get_Parameter(BuiltInParameter.ALL_MODEL_MARK);
                    if (parameter != null)
                    {
                        parameter.Set(title);
                    }
                }
                catch
                {
                }
            }
            catch
            {
                result = null;
            }
        }
        else
        {
            // Same owned-transaction path as the geometry-list overload; the transaction is named
            // by the same resource string.
            using (var transaction = new Transaction(document))
            {
                transaction.Start(Strings.create_pasteRailing_tag);
                
                try
                {
                    result = DirectShape.CreateElement(document, new ElementId(builtInCategory));
                    result.SetShape(new List<GeometryObject>() { point.ToPoint() });
                    result.Name = title;
                    try
                    {
                        var parameter = result.get_Parameter(BuiltInParameter.ALL_MODEL_MARK);
                        if (parameter != null)
                        {
                            parameter.Set(title);
                        }
                    }
                    catch
                    {
                    }
                }
                catch
                {
                    result = null;
                }

                // Committed even when result was reset to null by the catch above.
                transaction.Commit();
            }
        }

        return result;
    }

    /// <summary>
    /// Each XYZ goes through ToPoint and is upcast to GeometryObject, and ToList materialises the
    /// sequence. For example, three input points give a shape of three objects in input order.
    /// </summary>
    public static DirectShape CreateDirectShape(this Document document, IList<XYZ> points, string title, BuiltInCategory builtInCategory)
    {
        DirectShape result = null;
        
        if (document.IsModifiable)
        {
            try
            {
                result = DirectShape.CreateElement(document, new ElementId(builtInCategory));
                // A null points list makes Select throw ArgumentNullException inside the try,
                // after CreateElement, so the empty element stays and null is returned.
                result.SetShape(points.Select(xyz => (GeometryObject)xyz.ToPoint()).ToList()); 
                result.Name = title;
                try
                {
                    var parameter = result.get_Parameter(BuiltInParameter.ALL_MODEL_MARK);
                    if (parameter != null)
                    {
                        parameter.Set(title);
                    }
                }
                catch
                {
                }
            }
            catch
            {
                result = null;
            }
        }
        else
        {
            using (var transaction = new Transaction(document))
            {
                transaction.Start(Strings.create_pasteRailing_tag);
                
                try
                {
                    result = DirectShape.CreateElement(document, new ElementId(builtInCategory));
                    result.SetShape(points.Select(xyz => (GeometryObject)xyz.ToPoint()).ToList());
                    result.Name = title;
                    try
                    {
                        var parameter = result.get_Parameter(BuiltInParameter.ALL_MODEL_MARK);
                        if (parameter != null)
                        {
                            parameter.Set(title);
                        }
                    }
                    catch
                    {
                    }
                }
                catch
                {
                    result = null;
                }

                // As in the other overloads, the owned transaction commits whatever was created,
                // even on failure.
                transaction.Commit();
            }
        }

        return result;
    }
    
    /// <summary>
    /// Curve already derives from GeometryObject, so the single curve goes into the one-item list
    /// without a cast.
    /// </summary>
    public static DirectShape CreateDirectShape(this Document document, Curve curve, string title, BuiltInCategory builtInCategory)
    {
        DirectShape result = null;
        
        if (document.IsModifiable)
        {
            try
            {
                result = DirectShape.CreateElement(document, new ElementId(builtInCategory));
                result.SetShape(new List<GeometryObject>() { curve }); 
                result.Name = title;
                try
                {
                    var parameter = result.get_Parameter(BuiltInParameter.ALL_MODEL_MARK);
                    if (parameter != null)
                    {
                        parameter.Set(title);
                    }
                }
                catch
                {
                }
            }
            catch
            {
                result = null;
            }
        }
        else
        {
            using (var transaction = new Transaction(document))
            {
                transaction.Start(Strings.create_pasteRailing_tag);
                
                try
                {
                    result = DirectShape.CreateElement(document, new ElementId(builtInCategory));
                    result.SetShape(new List<GeometryObject>() { curve });
                    result.Name = title;
                    try
                    {
                        var parameter = result.get_Parameter(BuiltInParameter.ALL_MODEL_MARK);
                        if (parameter != null)
                        {
                            parameter.Set(title);
                        }
                    }
                    catch
                    {
                    }
                }
                catch
                {
                    result = null;
                }

                transaction.Commit();
            }
        }

        return result;
    }

    /// <summary>
    /// The cast in Select is needed because an IList&lt;Curve&gt; cannot be passed where an
    /// IList&lt;GeometryObject&gt; is expected, since generic lists are not covariant. A new list
    /// of the same curves, in the same order, is built instead.
    /// </summary>
    public static DirectShape CreateDirectShape(this Document document, IList<Curve> curves, string title, BuiltInCategory builtInCategory)
    {
        DirectShape result = null;
        
        if (document.IsModifiable)
        {
            try
            {
                result = DirectShape.CreateElement(document, new ElementId(builtInCategory));
                // A null curves list throws in Select after the element exists; the catch returns
                // null and the empty element remains.
                result.SetShape(curves.Select(edge => (GeometryObject)edge).ToList()); 
                result.Name = title;
                try
                {
                    var parameter = result.get_Parameter(BuiltInParameter.ALL_MODEL_MARK);
                    if (parameter != null)
                    {
                        parameter.Set(title);
                    }
                }
                catch
                {
                }
            }
            catch
            {
                result = null;
            }
        }
        else
        {
            using (var transaction = new Transaction(document))
            {
                transaction.Start(Strings.create_pasteRailing_tag);
                
                try
                {
                    result = DirectShape.CreateElement(document, new ElementId(builtInCategory));
                    result.SetShape(curves.Select(edge => (GeometryObject)edge).ToList());
                    result.Name = title;
                    try
                    {
                        var parameter = result.get_Parameter(BuiltInParameter.ALL_MODEL_MARK);
                        if (parameter != null)
                        {
                            parameter.Set(title);
                        }
                    }
                    catch
                    {
                    }
                }
                catch
                {
                    result = null;
                }

                transaction.Commit();
            }
        }

        return result;
    }
    
    /// <summary>
    /// CurveLoop is enumerable, so ToList copies its curves in loop order. The cast then builds the
    /// geometry list, and each curve of the loop becomes a separate object in the shape.
    /// </summary>
    public static DirectShape CreateDirectShape(this Document document, CurveLoop curveLoop, string title, BuiltInCategory builtInCategory)
    {
        DirectShape result = null;
        
        if (document.IsModifiable)
        {
            try
            {
                result = DirectShape.CreateElement(document, new ElementId(builtInCategory));
                result.SetShape(curveLoop.ToList().Select(edge => (GeometryObject)edge).ToList()); 
                result.Name = title;
                try
                {
                    var parameter = result.get_Parameter(BuiltInParameter.ALL_MODEL_MARK);
                    if (parameter != null)
                    {
                        parameter.Set(title);
                    }
                }
                catch
                {
                }
            }
            catch
            {
                result = null;
            }
        }
        else
        {
            using (var transaction = new Transaction(document))
            {
                transaction.Start(Strings.create_pasteRailing_tag);
                
                try
                {
                    result = DirectShape.CreateElement(document, new ElementId(builtInCategory));
                    // The loop is enumerated afresh inside the owned transaction; a null loop
                    // throws here after CreateElement and ends as null.
                    result.SetShape(curveLoop.ToList().Select(edge => (GeometryObject)edge).ToList());
                    result.Name = title;
                    try
                    {
                        var parameter = result.get_Parameter(BuiltInParameter.ALL_MODEL_MARK);
                        if (parameter != null)
                        {
                            parameter.Set(title);
                        }
                    }
                    catch
                    {
                    }
                }
                catch
                {
                    result = null;
                }

                transaction.Commit();
            }
        }

        return result;
    }
    
    /// <summary>
    /// Solid derives from GeometryObject, so it is wrapped in a one-item list just like the single
    /// curve.
    /// </summary>
    public static DirectShape CreateDirectShape(this Document document, Solid solid, string title, BuiltInCategory builtInCategory)
    {
        DirectShape result = null;
        
        if (document.IsModifiable)
        {
            try
            {
                result = DirectShape.CreateElement(document, new ElementId(builtInCategory));
                result.SetShape(new List<GeometryObject>() { solid }); 
                result.Name = title;
                try
                {
                    var parameter = result.get_Parameter(BuiltInParameter.ALL_MODEL_MARK);
                    if (parameter != null)
                    {
                        parameter.Set(title);
                    }
                }
                catch
                {
                }
            }
            catch
            {
                result = null;
            }
        }
        else
        {
            using (var transaction = new Transaction(document))
            {
                transaction.Start(Strings.create_pasteRailing_tag);
                
                try
                {
                    result = DirectShape.CreateElement(document, new ElementId(builtInCategory));
                    result.SetShape(new List<GeometryObject>() { solid });
                    result.Name = title;
                    try
                    {
                        var parameter = result.get_Parameter(BuiltInParameter.ALL_MODEL_MARK);
                        if (parameter != null)
                        {
                            parameter.Set(title);
                        }
                    }
                    catch
                    {
                    }
                }
                catch
                {
                    result = null;
                }

                transaction.Commit();
            }
        }

        return result;
    }

    /// <summary>
    /// Uses the same conversion as the curve list: each solid is upcast into a new
    /// List&lt;GeometryObject&gt; that keeps the input order.
    /// </summary>
    public static DirectShape CreateDirectShape(this Document document, IList<Solid> solids, string title, BuiltInCategory builtInCategory)
    {
        DirectShape result = null;
        
        if (document.IsModifiable)
        {
            try
            {
                result = DirectShape.CreateElement(document, new ElementId(builtInCategory));
                result.SetShape(solids.Select(edge => (GeometryObject)edge).ToList()); 
                result.Name = title;
                try
                {
                    var parameter = result.get_Parameter(BuiltInParameter.ALL_MODEL_MARK);
                    if (parameter != null)
                    {
                        parameter.Set(title);
                    }
                }
                catch
                {
                }
            }
            catch
            {
                result = null;
            }
        }
        else
        {
            using (var transaction = new Transaction(document))
            {
                transaction.Start(Strings.create_pasteRailing_tag);
                
                try
                {
                    result = DirectShape.CreateElement(document, new ElementId(builtInCategory));
                    result.SetShape(solids.Select(edge => (GeometryObject)edge).ToList());
                    result.Name = title;
                    try
                    {
                        var parameter = result.get_Parameter(BuiltInParameter.ALL_MODEL_MARK);
                        if (parameter != null)
                        {
                            parameter.Set(title);
                        }
                    }
                    catch
                    {
                    }
                }
                catch
                {
                    result = null;
                }

                // Commits an element whose shape failed to set, together with the successful
                // cases, while the method reports null for the failure.
                transaction.Commit();
            }
        }

        // Null means creating, converting, shaping or naming failed; a non-null result may still
        // lack the mark.
        return result;
    }
}
