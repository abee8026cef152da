/*
 * Creates a DirectShape element in a given built-in category (generic model by default) from
 * points, curves, curve loops or solids, and gives it a name. Every overload follows the same
 * pattern. If the document already has an open transaction, the element is created in place;
 * otherwise the work is wrapped in a local transaction that always carries the same fixed name,
 * whatever the geometry. Exceptions from creation, shape setting or naming are swallowed. A null
 * return therefore means creation itself failed, while a later failure leaves an element that was
 * created but has no shape or no name. The single-solid overload also regenerates the document.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 造型类
/// </summary>
internal static partial class DirectShapeFactory
{
    /// <summary>
    /// 创建形状
    /// </summary>
    public static DirectShape CreateShapeFromCurves(Document doc, IList<GeometryObject> 形状组件, string 名称, BuiltInCategory 视图类别 = BuiltInCategory.OST_GenericModel)
    {
        // Stays null if DirectShape.CreateElement throws, and that null is what the caller
        // receives.
        DirectShape 形状元素 = null;
        // IsModifiable is true when a transaction is already open, for example inside a caller's
        // transaction. Revit does not allow starting another Transaction then, so the element is
        // created directly.
        if (doc.IsModifiable)
        {
            try
            {
                // new ElementId(BuiltInCategory) turns the category enum into the id CreateElement
                // expects. The shape is set before the name, so a SetShape failure also skips
                // naming.
                形状元素 = DirectShape.CreateElement(doc, new ElementId(视图类别));
                形状元素.SetShape(形状组件);
                形状元素.Name = 名称;
            }
            catch { }
        }
        else
        {
            // Without an open transaction the document cannot be changed, so a local transaction
            // brackets the whole creation.
            using (Transaction 事 = new Transaction(doc))
            {
                // The transaction name is the same fixed text in every overload, so it does not
                // say which geometry was added.
                事.Start("在墙体上编辑开门洞");
                try
                {
                    形状元素 = DirectShape.CreateElement(doc, new ElementId(视图类别));
                    形状元素.SetShape(形状组件);
                    形状元素.Name = 名称;
                }
                catch { }
                // Commit runs even when the try block failed, so any element CreateElement already
                // added is kept; if creation itself threw, the transaction commits with no change.
                事.Commit();
            }
        }
        return 形状元素;
    }

    /// <summary>
    /// 创建形状
    /// </summary>
    public static DirectShape CreateShapeFromPoint(Document doc, XYZ 点, string 名称, BuiltInCategory 视图类别 = BuiltInCategory.OST_GenericModel)
    {
        DirectShape 形状元素 = null;
        if (doc.IsModifiable)
        {
            try
            {
                形状元素 = DirectShape.CreateElement(doc, new ElementId(视图类别));
                // A single XYZ is wrapped through RevitExtensions.ToPoint into a one-item list,
                // because SetShape takes a list of GeometryObject.
                形状元素.SetShape(new List<GeometryObject>() { RevitExtensions.ToPoint(点) });
                形状元素.Name = 名称;
            }
            catch { }
        }
        else
        {
            using (Transaction 事 = new Transaction(doc))
            {
                事.Start("在墙体上编辑开门洞");
                try
                {
                    形状元素 = DirectShape.CreateElement(doc, new ElementId(视图类别));
                    形状元素.SetShape(new List<GeometryObject>() { RevitExtensions.ToPoint(点) });
                    形状元素.Name = 名称;
                }
                catch { }
                事.Commit();
            }
        }
        return 形状元素;
    }

    /// <summary>
    /// 创建形状
    /// </summary>
    public static DirectShape CreateShapeFromCurves(Document doc, IList<XYZ> 点组, string 名称, BuiltInCategory 视图类别 = BuiltInCategory.OST_GenericModel)
    {
        DirectShape 形状元素 = null;
        if (doc.IsModifiable)
        {
            try
            {
                形状元素 = DirectShape.CreateElement(doc, new ElementId(视图类别));
                // Each XYZ is converted the same way, so the shape gets one point object per
                // input, in input order.
                形状元素.SetShape(点组.Select(p => (GeometryObject)RevitExtensions.ToPoint(p)).ToList());
                形状元素.Name = 名称;
            }
            catch { }
        }
        else
        {
            using (Transaction 事 = new Transaction(doc))
            {
                事.Start("在墙体上编辑开门洞");
                try
                {
                    形状元素 = DirectShape.CreateElement(doc, new ElementId(视图类别));
                    形状元素.SetShape(点组.Select(p => (GeometryObject)RevitExtensions.ToPoint(p)).ToList());
                    形状元素.Name = 名称;
                }
                catch { }
                事.Commit();
            }
        }
        return 形状元素;
    }

    /// <summary>
    /// 创建形状
    /// </summary>
    public static DirectShape CreateShapeFromCurve(Document doc, Curve 线, string 名称, BuiltInCategory 视图类别 = BuiltInCategory.OST_GenericModel)
    {
        DirectShape 形状元素 = null;
        if (doc.IsModifiable)
        {
            try
            {
                形状元素 = DirectShape.CreateElement(doc, new ElementId(视图类别));
                // If SetShape rejects the curve, the error is caught and the created element is
                // left without geometry and without its name.
                形状元素.SetShape(new List<GeometryObject>() { 线 });
                形状元素.Name = 名称;
            }
            catch { }
        }
        else
        {
            using (Transaction 事 = new Transaction(doc))
            {
                事.Start("在墙体上编辑开门洞");
                try
                {
                    形状元素 = DirectShape.CreateElement(doc, new ElementId(视图类别));
                    形状元素.SetShape(new List<GeometryObject>() { 线 });
                    形状元素.Name = 名称;
                }
                catch { }
                事.Commit();
            }
        }
        return 形状元素;
    }

    /// <summary>
    /// 创建形状
    /// </summary>
    public static DirectShape CreateShapeFromCurves(Document doc, IList<Curve> 线组, string 名称, BuiltInCategory 视图类别 = BuiltInCategory.OST_GenericModel)
    {
        DirectShape 形状元素 = null;
        if (doc.IsModifiable)
        {
            try
            {
                形状元素 = DirectShape.CreateElement(doc, new ElementId(视图类别));
                // Upcasting each Curve builds the List<GeometryObject> that SetShape needs; the
                // cast cannot fail because Curve derives from GeometryObject.
                形状元素.SetShape(线组.Select(p => (GeometryObject)p).ToList());
                形状元素.Name = 名称;
            }
            catch { }
        }
        else
        {
            using (Transaction 事 = new Transaction(doc))
            {
                事.Start("在墙体上编辑开门洞");
                try
                {
                    形状元素 = DirectShape.CreateElement(doc, new ElementId(视图类别));
                    形状元素.SetShape(线组.Select(p => (GeometryObject)p).ToList());
                    形状元素.Name = 名称;
                }
                catch { }
                事.Commit();
            }
        }
        return 形状元素;
    }

    /// <summary>
    /// 创建形状
    /// </summary>
    public static DirectShape CreateShapeFromCurveLoop(Document doc, CurveLoop 环, string 名称, BuiltInCategory 视图类别 = BuiltInCategory.OST_GenericModel)
    {
        DirectShape 形状元素 = null;
        if (doc.IsModifiable)
        {
            try
            {
                形状元素 = DirectShape.CreateElement(doc, new ElementId(视图类别));
                // CurveLoop enumerates its curves in loop order, so ToList yields them as separate
                // curves; the loop itself is not kept as one object.
                形状元素.SetShape(环.ToList().Select(p => (GeometryObject)p).ToList());
                形状元素.Name = 名称;
            }
            catch { }
        }
        else
        {
            using (Transaction 事 = new Transaction(doc))
            {
                事.Start("在墙体上编辑开门洞");
                try
                {
                    形状元素 = DirectShape.CreateElement(doc, new ElementId(视图类别));
                    形状元素.SetShape(环.ToList().Select(p => (GeometryObject)p).ToList());
                    形状元素.Name = 名称;
                }
                catch { }
                事.Commit();
            }
        }
        return 形状元素;
    }

    /// <summary>
    /// 创建形状
    /// </summary>
    public static DirectShape CreateShapeFromCurveLoops(Document doc, List<CurveLoop> 环组, string 名称, BuiltInCategory 视图类别 = BuiltInCategory.OST_GenericModel)
    {
        DirectShape 形状元素 = null;
        if (doc.IsModifiable)
        {
            try
            {
                形状元素 = DirectShape.CreateElement(doc, new ElementId(视图类别));
                // SelectMany flattens all loops into one list, so loops of 4 and 3 curves give 7
                // curves, and which loop each curve came from is lost.
                形状元素.SetShape(环组.SelectMany(环 => 环.Select(p => (GeometryObject)p)).ToList());
                形状元素.Name = 名称;
            }
            catch { }
        }
        else
        {
            using (Transaction 事 = new Transaction(doc))
            {
                事.Start("在墙体上编辑开门洞");
                try
                {
                    形状元素 = DirectShape.CreateElement(doc, new ElementId(视图类别));
                    形状元素.SetShape(环组.SelectMany(环 => 环.Select(p => (GeometryObject)p)).ToList());
                    形状元素.Name = 名称;
                }
                catch { }
                事.Commit();
            }
        }
        return 形状元素;
    }

    /// <summary>
    /// 创建形状
    /// </summary>
    public static DirectShape CreateShapeFromSolid(Document doc, Solid 实体, string 名称, BuiltInCategory 视图类别 = BuiltInCategory.OST_GenericModel)
    {
        DirectShape 形状元素 = null;
        if (doc.IsModifiable)
        {
            try
            {
                形状元素 = DirectShape.CreateElement(doc, new ElementId(视图类别));
                形状元素.SetShape(new List<GeometryObject>() { 实体 });
                形状元素.Name = 名称;
            }
            catch { }
            // Regenerate updates the model after the solid is added, so the element's geometry is
            // current when it is returned; it runs even if creation failed.
            doc.Regenerate();
        }
        else
        {
            using (Transaction 事 = new Transaction(doc))
            {
                事.Start("在墙体上编辑开门洞");
                try
                {
                    形状元素 = DirectShape.CreateElement(doc, new ElementId(视图类别));
                    形状元素.SetShape(new List<GeometryObject>() { 实体 });
                    形状元素.Name = 名称;
                }
                catch { }
                // Here regeneration happens before Commit, inside the same local transaction.
                doc.Regenerate();
                事.Commit();
            }
        }
        return 形状元素;
    }

    /// <summary>
    /// 创建形状
    /// </summary>
    public static DirectShape CreateShapeFromCurves(Document doc, IList<Solid> 实体组, string 名称, BuiltInCategory 视图类别 = BuiltInCategory.OST_GenericModel)
    {
        DirectShape 形状元素 = null;
        if (doc.IsModifiable)
        {
            try
            {
                形状元素 = DirectShape.CreateElement(doc, new ElementId(视图类别));
                // Each solid becomes its own geometry object in the one element; no regeneration
                // follows, unlike CreateShapeFromSolid.
                形状元素.SetShape(实体组.Select(p => (GeometryObject)p).ToList());
                形状元素.Name = 名称;
            }
            catch { }
        }
        else
        {
            using (Transaction 事 = new Transaction(doc))
            {
                事.Start("在墙体上编辑开门洞");
                try
                {
                    形状元素 = DirectShape.CreateElement(doc, new ElementId(视图类别));
                    形状元素.SetShape(实体组.Select(p => (GeometryObject)p).ToList());
                    形状元素.Name = 名称;
                }
                catch { }
                事.Commit();
            }
        }
        return 形状元素;
    }
}
