/*
 * Extracts geometry from host-type elements and wraps it in DirectShape elements. The host types
 * are topography surfaces, floors, roofs, ceilings, stairs, cornices, and toposolids when the
 * version flag allows them. GetGeometryObjectWithModifyToSolid turns each topography mesh triangle
 * into a thin extruded solid through ExtrudeMesh. GetGeometryObjectClear returns the meshes
 * unchanged. Both return solids for the other supported types and null for unsupported elements.
 * The CreateDirectShape overloads drop null or invalid geometry and can lift the shape slightly
 * along Z.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Structure;
using AlignToSurface.Entities.Common.Comparers;
using AlignToSurface.IoC;
using AlignToSurface.Entities.InterfacemanagerNS;

namespace AlignToSurface.Tools
{
    public static class GeomUtils
    {
        /// <summary>
        /// Создание прямого контекста для геометрии geometryObject
        /// </summary>
        public static DirectShape CreateDirectShape(GeometryObject geometryObject, Document doc, bool isMove)
        {
            // Wraps the single object in a list so it follows the same validation path as the list
            // overload.
            return CreateDirectShape(new List<GeometryObject>() { geometryObject }, doc, isMove);
        }
        /// <summary>
        /// Создание прямого контекста для геометрии списка geometryObjectList
        /// </summary>
        public static DirectShape CreateDirectShape(List<GeometryObject> geometryObjectList, Document doc, bool isMove)
        {
            // Any exception raised while creating or shaping the element is swallowed, and the
            // method returns null instead.
            try
            {
                //Проверка, что есть хоть какая-то геометрия
                if (!geometryObjectList.Any())
                {
                    return null;
                }

                // Without a caller-supplied category, the shape always goes into Generic Models.
                ElementId categoryId = new ElementId(BuiltInCategory.OST_GenericModel);
                DirectShape directShape = DirectShape.CreateElement(doc, categoryId);

                //Проверка, что удалось создать DirectShape
                IList<GeometryObject> geometryObjectsForSetShape = SelectedElemListClear(directShape, geometryObjectList);
                // The filter runs against the newly created DirectShape, because IsValidGeometry
                // is an instance method of that element.
                if (!geometryObjectsForSetShape.Any())
                {
                    return null;
                }

                directShape.SetShape(geometryObjectsForSetShape);

                if (isMove)
                {
                    // Revit internal units are feet, so 0.01 lifts the shape about 3 mm upward.
                    ElementTransformUtils.MoveElement(doc, directShape.Id, XYZ.BasisZ * 0.01);
                }

                return directShape;
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Unlike the overload above, this one has no try/catch, so Revit exceptions reach the
        /// caller. It also returns null for a category that DirectShape does not accept.
        /// </summary>
        public static DirectShape CreateDirectShape(List<GeometryObject> geometryObjectList, Document doc, Category category, bool isMove)
        {
            //Проверка, что есть хоть какая-то геометрия
            if (!geometryObjectList.Any())
            {
                return null;
            }

            //Проверка на валидность категории
            if (!DirectShape.IsValidCategoryId(category.Id, doc))
            {
                return null;
            }

            ElementId categoryId = category.Id;
            DirectShape directShape = DirectShape.CreateElement(doc, categoryId);

            //Проверка, что удалось создать DirectShape
            IList<GeometryObject> geometryObjectsForSetShape = SelectedElemListClear(directShape, geometryObjectList);
            if (!geometryObjectsForSetShape.Any())
            {
                return null;
            }
            directShape.SetShape(geometryObjectsForSetShape);

            if (isMove)
            {
                ElementTransformUtils.MoveElement(doc, directShape.Id, XYZ.BasisZ * 0.01);
            }

            return directShape;
        }

        /// <summary>
        /// Очистка списка от геометрии, которая не может быть объединена в DirectShape
        /// </summary>
        private static IList<GeometryObject> SelectedElemListClear(DirectShape directShape, List<GeometryObject> selectedElemGeomList)
        {
            //Отсеиваем пустые и тех. геометрии(напр. плоскость)
            return selectedElemGeomList
                .Where(g => g != null && directShape.IsValidGeometry(g))
                .ToList();
        }

        /// <summary>
        /// Возвращает преобразованную геометрию в зависимости от категории, чтобы взятая геометрия не имела ссылки на элемент
        /// </summary>
        public static List<GeometryObject> GetGeometryObjectWithModifyToSolid(Element selectedElem, Transform transform)
        {
            // Topography comes back as meshes. Only meshes with at least one triangle are kept,
            // and each triangle is extruded into its own solid so the result holds no mesh.
            if (selectedElem is TopographySurface)
            {
                return selectedElem.get_Geometry(new Options())
                    .GetTransformed(transform).Where(o => o is Mesh && ((Mesh)o).NumTriangles > 0).Cast<Mesh>()
                    .SelectMany(ExtrudeMesh).Cast<GeometryObject>().ToList();
            }
            else
            if (selectedElem is Floor ||
                selectedElem is RoofBase ||
                selectedElem is Autodesk.Revit.DB.Ceiling ||
                selectedElem is Stairs ||
                selectedElem.Category.Id.Equals(new ElementId(BuiltInCategory.OST_Cornices)) ||
                (IoCContainer.MainResolve<IInterfaceManager>().IsRevit2023_2026 && IsToposolid(selectedElem)))
            {
                // The toposolid test runs only when the interface manager reports Revit 2023–2026,
                // because && skips IsToposolid otherwise. Only top-level Solid objects are kept;
                // geometry instances are dropped.
                return selectedElem.get_Geometry(new Options())
                    .GetTransformed(transform).Where(o => o is Solid).ToList();
            }

            // Any element type not listed falls through to null, so callers must check for it.
            return null;
        }
        /// <summary>
        /// Reached only through the short-circuited version check in the two geometry getters.
        /// </summary>
        private static bool IsToposolid(Element selectedElem)
        {
            var t = selectedElem is Toposolid;
            return t;
        }
        /// <summary>
        /// Возвращает геометрию как есть, без пересоздания
        /// </summary>
        public static List<GeometryObject> GetGeometryObjectClear(Element selectedElem, Transform transform)
        {
            // Same type checks as the method above, but topography meshes are returned as meshes
            // rather than extruded.
            if (selectedElem is TopographySurface)
            {
                return selectedElem.get_Geometry(new Options())
                    .GetTransformed(transform).Where(o => o is Mesh && ((Mesh)o).NumTriangles > 0).ToList();
            }
            else
            if (selectedElem is Floor ||
                selectedElem is RoofBase ||
                selectedElem is Autodesk.Revit.DB.Ceiling ||
                selectedElem is Stairs ||
                selectedElem.Category.Id.Equals(new ElementId(BuiltInCategory.OST_Cornices)) ||
                (IoCContainer.MainResolve<IInterfaceManager>().IsRevit2023_2026 && IsToposolid(selectedElem)))
            {
                return selectedElem.get_Geometry(new Options())
                    .GetTransformed(transform).Where(o => o is Solid).ToList();
            }

            return null;
        }
        /// <summary>
        /// Создает Solid из Mesh
        /// </summary>
        public static IList<Solid> ExtrudeMesh(Mesh mesh)
        {
            // Triangles that cannot form a solid are skipped, so the list can be shorter than
            // NumTriangles or empty.
            IList<Solid> result = new List<Solid>();
            for (int i = 0; i < mesh.NumTriangles; i++)
            {
                MeshTriangle meshTriangle = mesh.get_Triangle(i);
                // Vertices closer than 1 mm, after conversion to internal units, count as one
                // point. A triangle with two coincident corners drops below three points and is
                // skipped.
                List<XYZ> vertices = Enumerable.Range(0, 3).Select(o => meshTriangle.get_Vertex(o)).Distinct(new XYZComparer(UnitUtils.ConvertToInternalUnits(1, UnitTypeId.Millimeters))).ToList();
                if (vertices.Count < 3)
                {
                    continue;
                }
                CurveLoop curveLoop = new CurveLoop();
                for (int j = 0; j < 3; j++)
                {
                    // k wraps to 0 on the last edge. The pairs are 0→1, 1→2 and 2→0, which closes
                    // the loop.
                    int k = (j == 2) ? 0 : (j + 1);
                    curveLoop.Append(Line.CreateBound(vertices[j], vertices[k]));
                }
                if (!curveLoop.HasPlane())
                {
                    continue;
                }
                Plane plane = curveLoop.GetPlane();
                try
                {
                    // Each triangle is extruded 0.1 ft (about 30 mm) along its plane normal. A
                    // failed extrusion is ignored so the remaining triangles are still processed.
                    Solid solid = GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop>() { curveLoop }, plane.Normal, 0.1);
                    result.Add(solid);
                }
                catch (Exception)
                {
                }
            }
            return result;
        }
    }

}
