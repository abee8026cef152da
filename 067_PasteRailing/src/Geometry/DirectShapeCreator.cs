using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace PasteRailing.Geometry
{
    /// <summary>
    /// Класс-помощник для создания DirectShape в Revit
    /// </summary>
    internal static class DirectShapeCreator
    {
        /// <summary>
        /// Создает DirectShape из геометрических объектов
        /// </summary>
        /// <param name="doc">Документ Revit</param>
        /// <param name="geometryObjects">Список геометрических объектов</param>
        /// <param name="defaultName">Имя DirectShape по умолчанию</param>
        /// <param name="category">Категория BuiltInCategory для DirectShape</param>
        /// <returns>Созданный DirectShape</returns>
        public static DirectShape CreateDirectShape(Document doc, IList<GeometryObject> geometryObjects, string defaultName = "Default", BuiltInCategory category = BuiltInCategory.OST_Walls)
        {
            // Null if creation fails. Inside the caller's transaction a later failure still returns the
            // created element, possibly without shape or name.
            DirectShape ds = null;

            // A transaction cannot be started while one is already open on the document, so the
            // caller's open edit is reused and left for the caller to commit or roll back.
            if (doc.IsModifiable)
            {
                // Мы уже в транзакции — добавляем без своей транзакции
                try
                {
                    // The category decides how the element is grouped and filtered in the model.
                    // With the default, every shape is placed under Walls unless the caller passes
                    // another category.
                    ds = DirectShape.CreateElement(doc, new ElementId(category));
                    // The whole list becomes the element's geometry in one call. An empty list is
                    // passed on unchanged.
                    ds.SetShape(geometryObjects);
                    // The name is set after the shape, so a shape failure skips naming and leaves
                    // the element unnamed.
                    ds.Name = defaultName;

                    // The type name is optional. Its own catch keeps a failure here from reaching
                    // the outer catch, so the element and its name stay as set.
                    try
                    {
                        // The parameter may be absent on this element, so null is checked rather
                        // than assumed.
                        var typeName = ds.get_Parameter(BuiltInParameter.SYMBOL_NAME_PARAM);
                        if (typeName != null) typeName.Set(defaultName);
                    }
                    catch { }
                }
                catch { }
            }
            else
            {
                // Транзакция не запущена — оборачиваем
                using (Transaction t = new Transaction(doc, "Create DirectShape"))
                {
                    // Everything between Start and Commit belongs to this one transaction, so
                    // creation, shape and names land together in a single undo step.
                    t.Start();
                    // A failure rolls back everything created here and returns null.
                    try
                    {
                        ds = DirectShape.CreateElement(doc, new ElementId(category));
                        ds.SetShape(geometryObjects);
                        ds.Name = defaultName;

                        try
                        {
                            var typeName = ds.get_Parameter(BuiltInParameter.SYMBOL_NAME_PARAM);
                            if (typeName != null) typeName.Set(defaultName);
                        }
                        catch { }
                    }
                    catch
                    {
                        t.RollBack();
                        return null;
                    }

                    // Reached only when creation and shape succeeded.
                    t.Commit();
                }
            }

            // Callers must check for null, because a failed CreateElement returns null and nothing
            // is thrown.
            return ds;
        }

        /// <summary>
        /// Создает DirectShape из точки
        /// </summary>
        /// <param name="doc">Документ Revit</param>
        /// <param name="point">XYZ точка</param>
        /// <param name="defaultName">Имя DirectShape по умолчанию</param>
        /// <param name="category">Категория BuiltInCategory для DirectShape</param>
        /// <returns>Созданный DirectShape</returns>
        public static DirectShape CreateDirectShape(Document doc, XYZ point, string defaultName = "Default", BuiltInCategory category = BuiltInCategory.OST_Walls)
        {
            // Same contract as the geometry-list overload: null only when CreateElement itself
            // fails.
            DirectShape ds = null;

            // Reuses an open transaction, because starting a second one on the same document is
            // not allowed.
            if (doc.IsModifiable)
            {
                try
                {
                    ds = DirectShape.CreateElement(doc, new ElementId(category));
                    // A bare XYZ is not a GeometryObject, so it is turned into a point object and
                    // wrapped in a one-item list for SetShape.
                    ds.SetShape(new List<GeometryObject> { point.CreatePoint() });
                    ds.Name = defaultName;

                    try
                    {
                        var typeName = ds.get_Parameter(BuiltInParameter.SYMBOL_NAME_PARAM);
                        if (typeName != null) typeName.Set(defaultName);
                    }
                    catch { }
                }
                catch { }
            }
            else
            {
                using (Transaction t = new Transaction(doc, "Create DirectShape"))
                {
                    // Wraps the work in its own transaction only because none was open on entry.
                    t.Start();
                    try
                    {
                        ds = DirectShape.CreateElement(doc, new ElementId(category));
                        ds.SetShape(new List<GeometryObject> { point.CreatePoint() });
                        ds.Name = defaultName;

                        try
                        {
                            var typeName = ds.get_Parameter(BuiltInParameter.SYMBOL_NAME_PARAM);
                            if (typeName != null) typeName.Set(defaultName);
                        }
                        catch { }
                    }
                    catch { }

                    // Commits even if a step above threw and was swallowed.
                    t.Commit();
                }
            }

            return ds;
        }

        /// <summary>
        /// Создает DirectShape из списка точек
        /// </summary>
        /// <param name="doc">Документ Revit</param>
        /// <param name="points">Список точек</param>
        /// <param name="defaultName">Имя DirectShape по умолчанию</param>
        /// <param name="category">Категория BuiltInCategory для DirectShape</param>
        /// <returns>Созданный DirectShape</returns>
        public static DirectShape CreateDirectShape(Document doc, IList<XYZ> points, string defaultName = "Default", BuiltInCategory category = BuiltInCategory.OST_Walls)
        {
            // Null only when CreateElement fails; later failures return a partly set-up element.
            DirectShape ds = null;
            if (doc.IsModifiable)
            {
                try
                {
                    ds = DirectShape.CreateElement(doc, new ElementId(category));
                    // Each XYZ becomes its own point object, one per input in the same order. An
                    // empty list gives an element with empty geometry input.
                    ds.SetShape(points.Select(x => x.CreatePoint() as GeometryObject).ToList());
                    ds.Name = defaultName;

                    try
                    {
                        var typeName = ds.get_Parameter(BuiltInParameter.SYMBOL_NAME_PARAM);
                        if (typeName != null) typeName.Set(defaultName);
                    }
                    catch { }
                }
                catch { }
            }
            else
            {
                using (Transaction t = new Transaction(doc, "Create DirectShape"))
                {
                    // Own transaction, because none was open on entry.
                    t.Start();
                    try
                    {
                        ds = DirectShape.CreateElement(doc, new ElementId(category));
                        ds.SetShape(points.Select(x => x.CreatePoint() as GeometryObject).ToList());
                        ds.Name = defaultName;

                        try
                        {
                            var typeName = ds.get_Parameter(BuiltInParameter.SYMBOL_NAME_PARAM);
                            if (typeName != null) typeName.Set(defaultName);
                        }
                        catch { }
                    }
                    catch { }

                    // Anything created before a swallowed failure is kept.
                    t.Commit();
                }
            }
            return ds;
        }

        /// <summary>
        /// Создает DirectShape из кривой
        /// </summary>
        /// <param name="doc">Документ Revit</param>
        /// <param name="curve">Кривая</param>
        /// <param name="defaultName">Имя DirectShape по умолчанию</param>
        /// <param name="category">Категория BuiltInCategory для DirectShape</param>
        /// <returns>Созданный DirectShape</returns>
        public static DirectShape CreateDirectShape(Document doc, Curve curve, string defaultName = "Default", BuiltInCategory category = BuiltInCategory.OST_Walls)
        {
            // Null only when CreateElement fails.
            DirectShape ds = null;

            if (doc.IsModifiable)
            {
                // Мы уже в транзакции — добавляем без своей транзакции
                try
                {
                    ds = DirectShape.CreateElement(doc, new ElementId(category));
                    // The single curve is wrapped in a one-item list, since SetShape takes a list
                    // of geometry objects.
                    ds.SetShape(new List<GeometryObject> { curve });
                    ds.Name = defaultName;

                    try
                    {
                        var typeName = ds.get_Parameter(BuiltInParameter.SYMBOL_NAME_PARAM);
                        if (typeName != null) typeName.Set(defaultName);
                    }
                    catch { }
                }
                catch { }
            }
            else
            {
                // Транзакция не запущена — оборачиваем
                using (Transaction t = new Transaction(doc, "Create DirectShape"))
                {
                    // Own transaction, because none was open on entry.
                    t.Start();
                    try
                    {
                        ds = DirectShape.CreateElement(doc, new ElementId(category));
                        ds.SetShape(new List<GeometryObject> { curve });
                        ds.Name = defaultName;

                        try
                        {
                            var typeName = ds.get_Parameter(BuiltInParameter.SYMBOL_NAME_PARAM);
                            if (typeName != null) typeName.Set(defaultName);
                        }
                        catch { }
                    }
                    catch { }

                    // Commits even if a step above failed and was swallowed.
                    t.Commit();
                }
            }

            return ds;
        }

        /// <summary>
        /// Создает DirectShape из списка кривых
        /// </summary>
        /// <param name="doc">Документ Revit</param>
        /// <param name="curves">Список кривых</param>
        /// <param name="defaultName">Имя DirectShape по умолчанию</param>
        /// <param name="category">Категория BuiltInCategory для DirectShape</param>
        /// <returns>Созданный DirectShape</returns>
        public static DirectShape CreateDirectShape(Document doc, IList<Curve> curves, string defaultName = "Default", BuiltInCategory category = BuiltInCategory.OST_Walls)
        {
            // Null only when CreateElement fails.
            DirectShape ds = null;

            if (doc.IsModifiable)
            {
                // Мы уже в транзакции — добавляем без своей транзакции
                try
                {
                    ds = DirectShape.CreateElement(doc, new ElementId(category));
                    // The cast only widens Curve to GeometryObject so the list matches SetShape's
                    // element type. Order and count are kept.
                    ds.SetShape(curves.Select(x => x as GeometryObject).ToList());
                    ds.Name = defaultName;

                    try
                    {
                        var typeName = ds.get_Parameter(BuiltInParameter.SYMBOL_NAME_PARAM);
                        if (typeName != null) typeName.Set(defaultName);
                    }
                    catch { }
                }
                catch { }
            }
            else
            {
                // Транзакция не запущена — оборачиваем
                using (Transaction t = new Transaction(doc, "Create DirectShape"))
                {
                    // Own transaction, because none was open on entry.
                    t.Start();
                    try
                    {
                        ds = DirectShape.CreateElement(doc, new ElementId(category));
                        ds.SetShape(curves.Select(x => x as GeometryObject).ToList());
                        ds.Name = defaultName;

                        try
                        {
                            var typeName = ds.get_Parameter(BuiltInParameter.SYMBOL_NAME_PARAM);
                            if (typeName != null) typeName.Set(defaultName);
                        }
                        catch { }
                    }
                    catch { }

                    // Commits even if a step above failed and was swallowed.
                    t.Commit();
                }
            }

            return ds;
        }

        /// <summary>
        /// Создает DirectShape из кривой закрытого контура
        /// </summary>
        /// <param name="doc">Документ Revit</param>
        /// <param name="curveLoop">Кривая закрытого контура</param>
        /// <param name="defaultName">Имя DirectShape по умолчанию</param>
        /// <param name="category">Категория BuiltInCategory для DirectShape</param>
        /// <returns>Созданный DirectShape</returns>
        public static DirectShape CreateDirectShape(Document doc, CurveLoop curveLoop, string defaultName = "Default", BuiltInCategory category = BuiltInCategory.OST_Walls)
        {
            // Null only when CreateElement fails.
            DirectShape ds = null;

            if (doc.IsModifiable)
            {
                // Мы уже в транзакции — добавляем без своей транзакции
                try
                {
                    ds = DirectShape.CreateElement(doc, new ElementId(category));
                    // The loop is flattened into its separate curves in loop order. The result is
                    // loose curves, not a face or surface bounded by the loop.
                    ds.SetShape(curveLoop.ToList().Select(x => x as GeometryObject).ToList());
                    ds.Name = defaultName;

                    try
                    {
                        var typeName = ds.get_Parameter(BuiltInParameter.SYMBOL_NAME_PARAM);
                        if (typeName != null) typeName.Set(defaultName);
                    }
                    catch { }
                }
                catch { }
            }
            else
            {
                // Транзакция не запущена — оборачиваем
                using (Transaction t = new Transaction(doc, "Create DirectShape"))
                {
                    // Own transaction, because none was open on entry.
                    t.Start();
                    try
                    {
                        ds = DirectShape.CreateElement(doc, new ElementId(category));
                        ds.SetShape(curveLoop.ToList().Select(x => x as GeometryObject).ToList());
                        ds.Name = defaultName;

                        try
                        {
                            var typeName = ds.get_Parameter(BuiltInParameter.SYMBOL_NAME_PARAM);
                            if (typeName != null) typeName.Set(defaultName);
                        }
                        catch { }
                    }
                    catch { }

                    // Commits even if a step above failed and was swallowed.
                    t.Commit();
                }
            }

            return ds;
        }

        /// <summary>
        /// Создает DirectShape из сплошного объекта
        /// </summary>
        /// <param name="doc">Документ Revit</param>
        /// <param name="solid">Сплошной объект</param>
        /// <param name="defaultName">Имя DirectShape по умолчанию</param>
        /// <param name="category">Категория BuiltInCategory для DirectShape</param>
        /// <returns>Созданный DirectShape</returns>
        public static DirectShape CreateDirectShape(Document doc, Solid solid, string defaultName = "Default", BuiltInCategory category = BuiltInCategory.OST_Walls)
        {
            // Null when CreateElement fails, or when a later step fails in this method's own transaction.
            DirectShape ds = null;

            if (doc.IsModifiable)
            {
                // Мы уже в транзакции — добавляем без своей транзакции
                try
                {
                    ds = DirectShape.CreateElement(doc, new ElementId(category));
                    // A single solid is wrapped in a one-item list for SetShape.
                    ds.SetShape(new List<GeometryObject> { solid });
                    ds.Name = defaultName;

                    try
                    {
                        var typeName = ds.get_Parameter(BuiltInParameter.SYMBOL_NAME_PARAM);
                        if (typeName != null) typeName.Set(defaultName);
                    }
                    catch { }
                }
                catch { }
            }
            else
            {
                // Транзакция не запущена — оборачиваем
                using (Transaction t = new Transaction(doc, "Create DirectShape"))
                {
                    // Own transaction, because none was open on entry.
                    t.Start();
                    try
                    {
                        ds = DirectShape.CreateElement(doc, new ElementId(category));
                        ds.SetShape(new List<GeometryObject> { solid });
                        ds.Name = defaultName;

                        try
                        {
                            var typeName = ds.get_Parameter(BuiltInParameter.SYMBOL_NAME_PARAM);
                            if (typeName != null) typeName.Set(defaultName);
                        }
                        catch { }
                    }
                    catch
                    {
                        t.RollBack();
                        return null;
                    }

                    // Reached only when creation and shape succeeded.
                    t.Commit();
                }
            }

            return ds;
        }

        /// <summary>
        /// Создает DirectShape из списка сплошных объектов
        /// </summary>
        /// <param name="doc">Документ Revit</param>
        /// <param name="solids">Список сплошных объектов</param>
        /// <param name="defaultName">Имя DirectShape по умолчанию</param>
        /// <param name="category">Категория BuiltInCategory для DirectShape</param>
        /// <returns>Созданный DirectShape</returns>
        public static DirectShape CreateDirectShape(Document doc, IList<Solid> solids, string defaultName = "Default", BuiltInCategory category = BuiltInCategory.OST_Walls)
        {
            // Null when CreateElement fails, or when a later step fails in this method's own transaction.
            DirectShape ds = null;

            if (doc.IsModifiable)
            {
                // Мы уже в транзакции — добавляем без своей транзакции
                try
                {
                    ds = DirectShape.CreateElement(doc, new ElementId(category));
                    // Widens each Solid to GeometryObject, so all the solids form one element's
                    // shape, in input order.
                    ds.SetShape(solids.Select(x => x as GeometryObject).ToList());
                    ds.Name = defaultName;

                    try
                    {
                        var typeName = ds.get_Parameter(BuiltInParameter.SYMBOL_NAME_PARAM);
                        if (typeName != null) typeName.Set(defaultName);
                    }
                    catch { }
                }
                catch { }
            }
            else
            {
                // Транзакция не запущена — оборачиваем
                using (Transaction t = new Transaction(doc, "Create DirectShape"))
                {
                    // Own transaction, because none was open on entry.
                    t.Start();
                    try
                    {
                        ds = DirectShape.CreateElement(doc, new ElementId(category));
                        ds.SetShape(solids.Select(x => x as GeometryObject).ToList());
                        ds.Name = defaultName;

                        try
                        {
                            var typeName = ds.get_Parameter(BuiltInParameter.SYMBOL_NAME_PARAM);
                            if (typeName != null) typeName.Set(defaultName);
                        }
                        catch { }
                    }
                    catch
                    {
                        t.RollBack();
                        return null;
                    }

                    // Reached only when creation and shape succeeded.
                    t.Commit();
                }
            }

            return ds;
        }
    }
}
