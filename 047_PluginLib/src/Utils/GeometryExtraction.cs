/*
 * Collects geometry pieces from a Revit element by walking the result of get_Geometry recursively,
 * keeping curves, polylines, solids or meshes, each with its own private walkers. Every public
 * collector builds Options with references computed and non-visible objects included, optionally
 * tied to a view. It then passes each top-level object to a type switch that keeps matching
 * objects, descends into nested GeometryElement collections and opens GeometryInstance objects.
 * Curve and polyline walks always read symbol geometry, while solid and mesh walks let the caller
 * choose instance or symbol geometry. _GetViewSolid turns a plan view's crop region and view range
 * into an extruded solid through GeometryHelper.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
using PluginLib.Extensions;
using PluginLib.Utils;
using Line = Autodesk.Revit.DB.Line;

namespace PluginLib.Utils
{
    public static class GeometryExtraction
    {
        /// <summary>
        /// Objects matching none of the four cases, such as meshes, points or polylines, contribute
        /// nothing.
        /// </summary>
        private static IEnumerable<Curve> GetCurve(GeometryObject item)
        {
            var curves = new List<Curve>();
            if (item is Curve curve)
            {
                curves.Add(curve);
            }
            else if (item is GeometryElement scurve)
            {
                // scurve is typed GeometryElement here, so this call resolves to the
                // GeometryElement overload below, which iterates the members and comes back into
                // this method for each one.
                curves.AddRange(GetCurve(scurve));
            }
            else if (item is GeometryInstance instance)
            {
                // Symbol geometry is in the family's own coordinates, without the instance's
                // placement transform, so curves from family instances are not in their model
                // position.
                var symbolGeometry = instance.GetSymbolGeometry();

                curves.AddRange(GetCurve(symbolGeometry));
            }
            else if (item is Solid solid)
            {
                // Curves are taken from every edge loop of every face. On a closed solid each edge
                // bounds two faces, so the same edge is returned twice, once for each face.
                var edges = solid.Faces.CastToList<Face>()
                    .SelectMany(a => a.EdgeLoops.CastToList<EdgeArray>().SelectMany(b => b.CastToList<Edge>()))
                    .ToList();

                curves.AddRange(edges.Select(a => a.AsCurve()));
            }
            return curves;
        }


        /// <summary>
        /// Only PolyLine objects are kept, so curves and solids inside the geometry yield nothing
        /// here, and instances are again read through symbol geometry.
        /// </summary>
        private static IEnumerable<PolyLine> GetCurvePoly(GeometryObject item)
        {
            var curves = new List<PolyLine>();
            if (item is PolyLine curve)
            {
                curves.Add(curve);
            }
            else if (item is GeometryElement scurve)
            {
                foreach (var curve1 in scurve)
                {
                    curves.AddRange(GetCurvePoly(curve1));
                }
            }
            else if (item is GeometryInstance instance)
            {
                var symbolGeometry = instance.GetSymbolGeometry();

                curves.AddRange(GetCurvePoly(symbolGeometry));
            }

            return curves;
        }

        private static IEnumerable<Curve> GetCurve(GeometryElement item)
        {
            var curves = new List<Curve>();

            foreach (var geometryObject in item)
            {
                curves.AddRange(GetCurve(geometryObject));
            }

            return curves;
        }

        /// <summary>
        /// Геометрия
        /// </summary>
        /// <param name="e">Элемент</param>
        /// <param name="view">Вид. Но по умалчанию, все видимые в данном виде параметры геометрии</param>
        /// <returns>Коллекция элементов геометрии</returns>
        public static List<Curve> GetAllCurves(this Element e, View view = null)
        {
            // Both option sets compute references and include non-visible objects. Passing a view
            // asks for the geometry as that view shows it.
            Options options = null;
            var curve = new List<Curve>();
            if (view != null)
                options = new Options { View = view, ComputeReferences = true, IncludeNonVisibleObjects = true };
            else
                options = new Options { ComputeReferences = true, IncludeNonVisibleObjects = true };

            // get_Geometry can return null, and the method then returns an empty list rather than
            // null.
            var geo = e.get_Geometry(options);
            if (geo != null)
                foreach (var item in geo)
                {
                    curve.AddRange(GetCurve(item));
                }

            return curve;
        }

        /// <summary>
        /// Uses the same options and null handling as GetAllCurves, but collects only polylines
        /// through GetCurvePoly.
        /// </summary>
        public static List<PolyLine> GetAllPoly(this Element e, View view = null)
        {
            Options options = null;
            var curve = new List<PolyLine>();
            if (view != null)
                options = new Options { View = view, ComputeReferences = true, IncludeNonVisibleObjects = true };
            else
                options = new Options { ComputeReferences = true, IncludeNonVisibleObjects = true };

            var geo = e.get_Geometry(options);
            if (geo != null)
                foreach (var item in geo)
                {
                    curve.AddRange(GetCurvePoly(item));
                }

            return curve;
        }

        #region GetSolids

        /// <summary>
        /// Solids are returned as found, with no filtering by volume or face count, so any empty
        /// solids Revit reports are included.
        /// </summary>
        private static IEnumerable<Solid> GetSolids(GeometryObject item, bool instanceGeometry)
        {
            var solids = new List<Solid>();
            if (item is Solid curve)
            {
                solids.Add(curve);
            }
            else if (item is GeometryElement scurve)
            {
                solids.AddRange(GetSolids(scurve, instanceGeometry));
            }
            else if (item is GeometryInstance instance)
            {
                GeometryElement geo = null;
                // With instanceGeometry true, the instance's transform is applied and the solids
                // are in model coordinates; otherwise they stay in the family's coordinates. The
                // flag is passed down, so nested instances are read the same way.
                if (instanceGeometry)
                {
                    geo = instance.GetInstanceGeometry();
                }
                else
                {
                    geo = instance.GetSymbolGeometry();
                }

                solids.AddRange(GetSolids(geo, instanceGeometry));
            }

            return solids;
        }

        /// <summary>
        /// Mirrors GetSolids for Mesh objects. Solids are not turned into meshes, so an element
        /// made only of solids yields no meshes here.
        /// </summary>
        private static IEnumerable<Mesh> GetMeshes(GeometryObject item, bool instanceGeometry)
        {
            var solids = new List<Mesh>();
            if (item is Mesh curve)
            {
                solids.Add(curve);
            }
            else if (item is GeometryElement scurve)
            {
                foreach (var curve1 in scurve)
                {
                    solids.AddRange(GetMeshes(curve1, instanceGeometry));
                }
            }
            else if (item is GeometryInstance instance)
            {
                GeometryElement geo = null;
                if (instanceGeometry)
                {
                    geo = instance.GetInstanceGeometry();
                }
                else
                {
                    geo = instance.GetSymbolGeometry();
                }

                solids.AddRange(GetMeshes(geo, instanceGeometry));
            }

            return solids;
        }

        private static IEnumerable<Solid> GetSolids(GeometryElement item, bool instanceGeometry)
        {
            var curves = new List<Solid>();

            foreach (var geometryObject in item)
            {
                curves.AddRange(GetSolids(geometryObject, instanceGeometry));
            }

            return curves;
        }

        /// <summary>
        /// Геометрия
        /// </summary>
        /// <param name="e">Элемент</param>
        /// <param name="view">Вид. По умалчанию, все видимые в данном виде параметры геометрии</param>
        /// <param name="instanceGeometry">Компоновать геометрию в модели. В случае стен все легко поворачивается,
        /// в случае семейств элемент займет положение по WCS</param>
        /// <returns>Коллекция элементов геометрии</returns>
        public static List<Solid> GetAllSolids(this Element e, View view = null, bool instanceGeometry = false)
        {
            Options options = null;
            var curve = new List<Solid>();
            if (view != null)
                options = new Options { View = view, ComputeReferences = true, IncludeNonVisibleObjects = true };
            else
                options = new Options { ComputeReferences = true, IncludeNonVisibleObjects = true };

            var geo = e.get_Geometry(options);
            if (geo != null)
                foreach (var item in geo)
                {
                    curve.AddRange(GetSolids(item, instanceGeometry));
                }

            return curve;
        }

        /// <summary>
        /// Геометрия
        /// </summary>
        /// <param name="e">Элемент</param>
        /// <param name="view">Вид. По умалчанию, все видимые в данном виде параметры геометрии</param>
        /// <param name="instanceGeometry">Компоновать геометрию в модели. В случае стен все легко поворачивается,
        /// в случае семейств элемент займет положение по WCS</param>
        /// <returns>Коллекция элементов геометрии</returns>
        public static List<Mesh> GetAllMeshes(this Element e, View view = null, bool instanceGeometry = false)
        {
            Options options = null;
            var curve = new List<Mesh>();
            if (view != null)
                options = new Options { View = view, ComputeReferences = true, IncludeNonVisibleObjects = true };
            else
                options = new Options { ComputeReferences = true, IncludeNonVisibleObjects = true };

            var geo = e.get_Geometry(options);
            if (geo != null)
                foreach (var item in geo)
                {
                    curve.AddRange(GetMeshes(item, instanceGeometry));
                }

            return curve;
        }

        #endregion


        /// <summary>
        /// Builds a solid over the volume a plan view covers, made of its crop outline extruded
        /// between the bottom and top clip planes of the view range. The view needs a generating
        /// level, since both elevations are measured from GenLevel.
        /// </summary>
        public static Solid _GetViewSolid(ViewPlan dimVIew)
        {
            var leveldim = dimVIew.GenLevel.Elevation;
            var viewrange = dimVIew.GetViewRange();
            // Offsets are added to the level elevation; for example a level at 10, a bottom offset
            // of -2 and a top offset of 3 give down = 8 and up = 13, a height of 5.
            var down = leveldim + viewrange.GetOffset(PlanViewPlane.BottomClipPlane);
            var up = leveldim + viewrange.GetOffset(PlanViewPlane.TopClipPlane);
            // Each crop loop becomes a list of curves passed through MoveAx with down as the Z
            // argument. _CreateSolid then sweeps the loops by up − down, which is 5 in the example
            // above.
            var topPlane = dimVIew.GetCropRegionShapeManager().GetCropShape().Select(a => a.CastToList<Curve>()).ToList().Select(a=>a.Select(s=>s.MoveAx(0,0,down )).ToList()).ToList();
            var solid = GeometryHelper._CreateSolid(topPlane, up - down);
            return solid;
        }
    }
}
