/*
 * Converts Revit elements into geometry for DirectShape creation, moving all returned geometry by
 * the caller's transform. Large topography surfaces are simplified and each mesh triangle becomes
 * a thin extruded solid. Floors, ceilings, roofs and parking use their own geometry without lines,
 * and roads keep only their upward faces as 0.1 foot slabs. CreateDirectShape places such a list
 * in a raised Generic Model shape. Internal units are feet, so 1/304.8 is one millimetre.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using DorleLin.Entities.TopoSimplifierNS;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DorleLin.Common
{
    //To work with Geometry Objects
    public class GeomUtils
    {
        /// <summary>
        /// Only the first geometry object is read, and if it is not a Mesh the element counts as
        /// not small; a 2999-vertex mesh is small, a 3000-vertex one is not.
        /// </summary>
        public static bool IsTopoSmall(Element element)
        {
            var topo = element.get_Geometry(new Options()).FirstOrDefault(g => true) as Mesh;
            if (topo == null)
                return false;
            return topo.Vertices.Count < 3000;
        }
        /// <summary>
        /// Returns null for any element not matched below, and for a road whose first geometry
        /// object is not a Solid. A topography surface under the vertex limit skips the first
        /// branch and goes on to the category checks.
        /// </summary>
        public static List<GeometryObject> GetGeometryObject1OLD(Element selectedElem, Transform transform, UIDocument uidoc)
        {

            if (selectedElem is TopographySurface surface && !IsTopoSmall(surface))
            {
                // The simplified mesh is in the element's own coordinates, so each extruded solid
                // is transformed afterwards.
                return ExtrudeMesh(
                    new TopoSimplifier()
                    .Simplify(surface, 3000))
                    .Select(s => SolidUtils.CreateTransformed(s, transform)).Cast<GeometryObject>().ToList();
            }

            if (selectedElem.Category.Id.Equals(new ElementId(BuiltInCategory.OST_Parking))||
                selectedElem is Autodesk.Revit.DB.Floor||selectedElem is RoofBase || selectedElem is Autodesk.Revit.DB.Ceiling)
                return selectedElem.get_Geometry(new Options()).GetTransformed(transform).Where(c => c.GetType() != typeof(Line) ).ToList();
            if (selectedElem.Category.Id.Equals(new ElementId(BuiltInCategory.OST_Roads)))
            {
                // Road geometry is read in the active view with hidden objects included.
                GeometryElement temp = (GeometryElement)selectedElem.get_Geometry(new Options { View = uidoc.ActiveView, IncludeNonVisibleObjects = true })
                    .GetTransformed(transform);
                Solid solid = temp.FirstOrDefault(g => true) as Solid;
                if (solid == null)
                    return null;
                // Only faces oriented exactly along +Z are kept, and each contributes only the
                // first loop returned by GetEdgesAsCurveLoops, so any further loops of a face are
                // not used.
                return solid.Faces.Cast<Face>().Where(f => f.Orientation.IsEqualTo(XYZ.BasisZ)).Select(f => GeometryCreationUtilities.CreateExtrusionGeometry(new CurveLoop[] { f.GetEdgesAsCurveLoops()
                                            .FirstOrDefault(c => true) }, XYZ.BasisZ, 0.1)).Cast<GeometryObject>().ToList();
            }
            return null;
        }
        /// <summary>
        /// Returns one 0.1 foot thick prism per usable triangle, extruded along that triangle's
        /// plane normal. Rejected triangles are skipped silently, so the list can be shorter than
        /// NumTriangles or empty.
        /// </summary>
        public static IList<Solid> ExtrudeMesh(Mesh mesh)
        {
            var solids = new List<Solid>();
            for (int F = 0; F < mesh.NumTriangles; F++)
            {
                MeshTriangle M = mesh.get_Triangle(F);
                XYZ one = M.get_Vertex(0);
                XYZ two = M.get_Vertex(1);
                XYZ three = M.get_Vertex(2);
                {
                    try
                    {
                        // A triangle with any edge under 1 mm (1/304.8 foot) is skipped before
                        // lines are built from it.
                        double value = 1 * 1 / 304.8;
                        if (one.DistanceTo(two) < value)
                            continue;
                        if (two.DistanceTo(three) < value)
                            continue;
                        if (one.DistanceTo(three) < value)
                            continue;
                    }
                    catch (Exception)
                    {
                        continue;
                    }
                }
                List<XYZ> list = new List<XYZ>();
                list.Add(one);
                list.Add(two);
                list.Add(three);
                CurveLoop curveLoop = new CurveLoop();
                for (int i = 0; i < 3; i++)
                {
                    // num wraps to 0 for the last edge, giving edges 0→1, 1→2 and 2→0, so the loop
                    // closes.
                    int num = ((i != 2) ? (i + 1) : 0);
                    XYZ startPoint = list[i];
                    XYZ endPoint = list[num];
                    curveLoop.Append(Line.CreateBound(startPoint, endPoint));
                }
                // A loop without a plane gives no extrusion direction, so it is skipped.
                if (!curveLoop.HasPlane())
                {
                    continue;
                }
                Plane plane = curveLoop.GetPlane();
                try
                {
                    // Failures are caught per triangle, so one bad triangle does not stop the rest
                    // of the mesh.
                    solids.Add(GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop> { curveLoop },
                    plane.Normal, 0.1));
                }
                catch (Exception)
                {
                    continue;
                }
                
            }
            return solids;
        }
        public static List<GeometryObject> OLDGetGeometryObjectOLD(Element selectedElem, Transform transform, UIDocument uidoc)
        {
            if (selectedElem is TopographySurface)
                selectedElem.get_Geometry(new Options()).GetTransformed(transform);

            if (selectedElem.Category.Id.Equals(new ElementId(BuiltInCategory.OST_Parking)) ||
                selectedElem is Autodesk.Revit.DB.Floor || selectedElem is RoofBase || selectedElem is Autodesk.Revit.DB.Ceiling)
                return selectedElem.get_Geometry(new Options()).GetTransformed(transform).Where(c => c.GetType() != typeof(Line) ).ToList();

            if (selectedElem.Category.Id.Equals(new ElementId(BuiltInCategory.OST_Roads)))
            {
                GeometryElement temp = (GeometryElement)selectedElem.get_Geometry(new Options { View = uidoc.ActiveView, IncludeNonVisibleObjects = true })
                    .GetTransformed(transform);
                Solid solid = temp.FirstOrDefault(g => true) as Solid;
                if (solid == null)
                    return null;
                return solid.Faces.Cast<Face>().Where(f => f.Orientation.IsEqualTo(XYZ.BasisZ)).Select(f => GeometryCreationUtilities.CreateExtrusionGeometry(new CurveLoop[] { f.GetEdgesAsCurveLoops()
                                            .FirstOrDefault(c => true) }, XYZ.BasisZ, 0.1)).Cast<GeometryObject>().ToList();
            }
            return null;
        }
        /// <summary>
        /// Returns null when CollectionHelper.eq rejects the list. Creating and moving the shape
        /// change the document, so a transaction must be open. The lift of 0.1 foot equals the
        /// extrusion thickness used above.
        /// </summary>
        public static DirectShape CreateDirectShape(List<GeometryObject> geometryObjectList, Document doc)
        {
            if (!CollectionHelper.eq(geometryObjectList))
                return null;

            DirectShape ds;
            ElementId catId = new ElementId(BuiltInCategory.OST_GenericModel);
            ds = DirectShape.CreateElement(doc, catId);
            ds.SetShape(geometryObjectList);
            ElementTransformUtils.MoveElement(doc, ds.Id, XYZ.BasisZ * 0.1);
            return ds;
        }
        public static View CreateView3D(Document doc)
        {
            // Takes the first view family type that is a 3D one.
            ViewFamilyType viewFamilyType = new FilteredElementCollector(doc).OfClass(typeof(ViewFamilyType)).Cast<ViewFamilyType>().FirstOrDefault(v => v.ViewFamily == ViewFamily.ThreeDimensional);
            return View3D.CreateIsometric(doc, viewFamilyType?.Id);
        }
    }
}
