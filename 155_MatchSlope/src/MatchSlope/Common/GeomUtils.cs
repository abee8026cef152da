/*
 * Turns Revit elements into transformed geometry, wraps geometry in a generic-model DirectShape,
 * creates an isometric 3D view, and chains loose curves into end-to-end runs. GetGeometryObject
 * picks a conversion by element kind and returns null for kinds it does not handle. Its output can
 * feed CreateDirectShape, which also returns null when given no items. OrderCurves2 builds an
 * R-tree over padded boxes of all curves once, then repeatedly queries a small box around an open
 * end of the current run to find the next curve. Creating the DirectShape, the view or moving
 * elements modifies the document and needs an open transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RTree;

namespace MatchSlope.Common
{
    public class GeomUtils
    {
        public GeomUtils()
        {
        }

        public static List<GeometryObject> GetGeometryObject(Element selectedElem, Transform transform, UIDocument uidoc)
        {
            // Topography meshes are turned into solids by MeshToSolidCreator; any non-mesh
            // geometry of the surface is dropped.
            if (selectedElem is Autodesk.Revit.DB.Architecture.TopographySurface)
                return selectedElem.get_Geometry(new Options()).GetTransformed(transform).Where(x => x is Mesh).
                    SelectMany(x => NordeZa.GeometryTools.MeshTools.MeshToSolidCreator.Create(x as Mesh, false)).Cast<GeometryObject>().ToList();
            // For rooms, floors, roofs, ceilings and toposolids only Solid objects from the
            // transformed geometry are kept; other geometry objects are discarded.
            if (selectedElem.Category.Id.Equals(new ElementId(BuiltInCategory.OST_Rooms)) || selectedElem is Floor || selectedElem is RoofBase || selectedElem is Ceiling || IsToposolid(selectedElem))
                return selectedElem.get_Geometry(new Options()).GetTransformed(transform).Where(x => x is Solid).ToList();
            if (selectedElem.Category.Id.Equals(new ElementId(BuiltInCategory.OST_Areas)))
            {
                // Area geometry is requested against the active view with non-visible objects
                // included, and only the first Solid found is used.
                GeometryElement geo = selectedElem.get_Geometry(new Options() { View = uidoc.ActiveView, IncludeNonVisibleObjects = true }).GetTransformed(transform);
                Solid solid = geo.FirstOrDefault(x => x is Solid) as Solid;
                if (solid == null) return null;
                // Each planar face becomes a 0.1 thick extrusion along its normal (sampled at UV
                // 0,0), built from its first edge loop only, so any further loops of the face are
                // not included.
                return solid.Faces.Cast<Face>().Where(x => x is PlanarFace).Select(x => GeometryCreationUtilities.CreateExtrusionGeometry(
                   new List<CurveLoop> { (x as PlanarFace).GetEdgesAsCurveLoops().First() }, x.ComputeNormal(new UV(0, 0)), 0.1)).Cast<GeometryObject>().ToList();
            }
            // Any other element kind yields null rather than an empty list, so callers must check
            // for null.
            return null;
        }

        private static bool IsToposolid(Element elem)
        {
            return RevitVersionInfo.IsRevitYearAbove2023() && IsToposolidIgnorLicense(elem);
        }
        private static bool IsToposolidIgnorLicense(Element elem)
        {
            return (elem is Toposolid);
        }

        public static DirectShape CreateDirectShape(List<GeometryObject> geometryObjectList, Autodesk.Revit.DB.Document doc)
        {
            // When CollectionHelpers.HasItems rejects the list, null is returned and no element is
            // created.
            if (!CollectionHelpers.HasItems(geometryObjectList)) return null;
            DirectShape ds;
            ElementId elemId = new ElementId(BuiltInCategory.OST_GenericModel);
            ds = DirectShape.CreateElement(doc, elemId);
            ds.SetShape(geometryObjectList);

            // The new shape is lifted 0.1 along Z, e.g. a face at elevation 10 ends up at 10.1.
            ElementTransformUtils.MoveElement(doc, ds.Id, XYZ.BasisZ * (0.1));
            return ds;
        }
        public static View CreateView3D(Autodesk.Revit.DB.Document doc)
        {
            // Takes the first 3D view family type found; if there is none, a null id is passed to
            // CreateIsometric.
            ViewFamilyType viewType = new FilteredElementCollector(doc).OfClass(typeof(ViewFamilyType)).Cast<ViewFamilyType>().FirstOrDefault(x => x.ViewFamily == ViewFamily.ThreeDimensional);
            return View3D.CreateIsometric(doc, viewType?.Id);
        }

        /// <summary>
        /// Returns connected runs of curves oriented head to tail. Fewer than two curves give an
        /// empty result, so a lone curve is dropped rather than returned. A run grows at its end
        /// first, then at its start; when neither end has a curve within 0.003, the run is closed
        /// and a new one starts from whichever curve the set yields first.
        /// </summary>
        public static IList<IList<Curve>> OrderCurves2(IList<Curve> iniCurves)
        {
            if (iniCurves.Count < 2)
                return new List<IList<Curve>>();
            // The set holds curves not yet placed; filtering R-tree hits by it ensures each curve
            // is used once.
            HashSet<Curve> cSet = new HashSet<Curve>(iniCurves);
            List<Curve> boundary;
            List<IList<Curve>> results = new List<IList<Curve>>();
            boundary = new List<Curve>();
            boundary.Add(cSet.First());
            cSet.Remove(boundary.First());
            // Each curve is indexed by the bounding box of its tessellation points padded by 0.1,
            // so a small box around an endpoint hits every curve passing near it.
            var allCoordinates = tree(iniCurves.ToList(), 0.1);

            while (cSet.Count > 0)
            {
                var eP = boundary.Last().GetEndPoint(1);
                var tmpP = new List<XYZ>() { eP };
                var pRec = rect(tmpP, 0.003);
                var resList = allCoordinates.Intersects(pRec).Where(cSet.Contains).ToList();
                // A curve whose start meets the run's end is appended unchanged; among several,
                // the one with the nearest start wins.
                var result = resList.Where(x => x.GetEndPoint(0).IsAlmostEqualTo(eP, 0.003)).OrderBy(x => (x.GetEndPoint(0) - eP).GetLength()).FirstOrDefault();
                if (result != null)
                {
                    boundary.Add(result);
                    cSet.Remove(result);
                    continue;
                }
                else
                {
                    // A curve ending at the run's end is reversed before appending: run end
                    // (1,0,0) and candidate (2,0,0)->(1,0,0) gives (1,0,0)->(2,0,0).
                    result = resList.Where(x => x.GetEndPoint(1).IsAlmostEqualTo(eP, 0.003)).OrderBy(x => (x.GetEndPoint(1) - eP).GetLength()).FirstOrDefault();
                    if (result != null)
                    {
                        boundary.Add(result.CreateReversed());
                        cSet.Remove(result);
                        continue;
                    }
                    else
                    {
                        // No match at the tail, so the search switches to the run's first point
                        // and prepends instead.
                        eP = boundary.First().GetEndPoint(0);
                        tmpP = new List<XYZ>() { eP };
                        pRec = rect(tmpP, 0.003);
                        resList = allCoordinates.Intersects(pRec).Where(cSet.Contains).ToList();
                        result = resList.Where(x => x.GetEndPoint(0).IsAlmostEqualTo(eP, 0.003)).OrderBy(x => (eP - x.GetEndPoint(0)).GetLength()).FirstOrDefault();
                        if (result != null)
                        {
                            // A curve starting at the run's first point is reversed so it ends
                            // there.
                            boundary.Insert(0, result.CreateReversed());
                            cSet.Remove(result);
                            continue;
                        }
                        else
                        {
                            result = resList.Where(x => x.GetEndPoint(1).IsAlmostEqualTo(eP, 0.003)).OrderBy(x => (eP - x.GetEndPoint(1)).GetLength()).FirstOrDefault();
                            if (result != null)
                            {
                                // A curve ending at the run's start already leads into it and is
                                // prepended unchanged.
                                boundary.Insert(0, result);
                                cSet.Remove(result);
                                continue;
                            }
                            // Neither end can be extended, so the run is stored as finished even
                            // if its two ends do not meet.
                            results.Add(boundary);
                            boundary = new List<Curve>();
                            var c = cSet.First();
                            boundary.Add(c);
                            cSet.Remove(c);
                        }
                    }
                }
            }
            // The last run is added once the set is empty.
            results.Add(boundary);
            return results;
        }

        private static RTree<Curve> tree(IList<Curve> pList, double size)
        {
            RTree<Curve> tree = new RTree<Curve>();

            foreach (var c in pList)
            {
                var pRec = rect(c, size);
                tree.Add(pRec, c);
            }
            return tree;
        }

        private static RTree.Rectangle rect(IList<XYZ> pList, double size)
        {
            // Coordinates are cast to float for the R-tree, with the Z range passed as the last
            // pair of bounds.
            return new RTree.Rectangle((float)(pList.Min(x => x.X) - size), (float)(pList.Min(x => x.Y) - size), (float)(pList.Max(x => x.X) + size),
                (float)(pList.Max(x => x.Y) + size), (float)(pList.Min(x => x.Z) - size), (float)(pList.Max(x => x.Z) + size));
        }

        private static RTree.Rectangle rect(Curve pList, double size)
        {
            // Tessellation boxes arcs and splines by their sampled points rather than by endpoints
            // alone.
            return rect(pList.Tessellate(), size);
        }
    }
}
