/*
 * Collects topography surface ids from a Revit document and turns their mesh triangle edges into
 * straight line curves limited to an XY rectangle. Two helpers gather the ids through clPhases,
 * either for a given 3D view or for the phase before the current one. GetTopoLines takes such ids,
 * walks each surface's mesh geometry, screens every triangle edge with InBox2 and passes survivors
 * to Add, which keeps only edges longer than 0.1.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Structure;
using System.Collections.Generic;
using FenriTro.Refactoring;

namespace UEConnBefore24
{
    public static class Before24
    {
        public static List<ElementId> GetVisibleTopoIds(Autodesk.Revit.DB.Document doc,View3D V3D)
        {
            // TopographySurface is the only type passed, so clPhases is asked for topography
            // alone.
            List<System.Type> types = new List<System.Type>() { typeof(TopographySurface) };
           return clPhases.ElementIdVisible(doc, types, V3D);
        }


        public static List<ElementId> GetElementIdBeforeCurrentPhaseTopo
                      (Autodesk.Revit.DB.Document doc)
        {
            List<System.Type> types = new List<System.Type>() { typeof(TopographySurface) };
            return clPhases.ElementIdBeforeCurrentPhase(doc, types);

        }


        public static List<Curve> GetTopoLines(List<ElementId> elIds, Autodesk.Revit.DB.Document doc,
                        double MaxX, double MinX, double MaxY, double MinY)
        {
            List<Curve> crvs = new List<Curve>();

            foreach (ElementId elId in elIds)
            {
                Element el = doc.GetElement(elId);
                // The rectangle is rebuilt per element but always holds the same four bounds from
                // the parameters.
                var ec = new FenriTro.Refactoring.UESettings.ExtremumCoords()
                {
                    MaxX = MaxX,
                    MinX = MinX,
                    MaxY = MaxY,
                    MinY = MinY
                };
                // Ids of elements that are not topography surfaces are skipped without adding
                // curves.
                if (el is TopographySurface topoEl)
                {
                    Options opt = new Options() { ComputeReferences = true };
                    var geoms = topoEl.get_Geometry(opt);
                    foreach (GeometryObject geom in geoms)
                    {
                        // Only Mesh geometry objects are read; any other geometry kind returned
                        // for the surface is ignored.
                        if (geom is Autodesk.Revit.DB.Mesh)
                        {
                            var mesh = geom as Autodesk.Revit.DB.Mesh;
                            // Each triangle contributes its three edges 0-1, 1-2 and 2-0, each
                            // tested and added separately.
                            for (int i = 0; i < mesh.NumTriangles; i++)
                            {
                                //по трем линиям в треугольнике
                                if (InBox2(mesh.get_Triangle(i).get_Vertex(0),
                                           mesh.get_Triangle(i).get_Vertex(1), ec))
                                    Add(mesh.get_Triangle(i).get_Vertex(0),
                                        mesh.get_Triangle(i).get_Vertex(1), ref crvs);

                                if (InBox2(mesh.get_Triangle(i).get_Vertex(1),
                                           mesh.get_Triangle(i).get_Vertex(2), ec))
                                    Add(mesh.get_Triangle(i).get_Vertex(1),
                                        mesh.get_Triangle(i).get_Vertex(2), ref crvs);

                                if (InBox2(mesh.get_Triangle(i).get_Vertex(2),
                                           mesh.get_Triangle(i).get_Vertex(0), ec))
                                    Add(mesh.get_Triangle(i).get_Vertex(2),
                                        mesh.get_Triangle(i).get_Vertex(0), ref crvs);

                            }
                        }
                    }
                }
            }
            return crvs;
        }

        /// <summary>
        /// An edge is rejected only when both endpoints lie beyond the same side, so edges crossing
        /// the rectangle are kept, e.g. MinX=0 with X values -5 and 3 passes. Strict comparisons
        /// keep endpoints lying exactly on a bound.
        /// </summary>
        public static bool InBox2(XYZ p0, XYZ p1, FenriTro.Refactoring.UESettings.ExtremumCoords ec)
        {
            if (p0.X < ec.MinX && p1.X < ec.MinX)
                return false;

            if (p0.X > ec.MaxX && p1.X > ec.MaxX)
                return false;

            if (p0.Y < ec.MinY && p1.Y < ec.MinY)
                return false;

            if (p0.Y > ec.MaxY && p1.Y > ec.MaxY)
                return false;

            return true;
        }

        private static void Add(XYZ a, XYZ b, ref List<Curve> c)
        {
            // Edges of length 0.1 or less, in Revit internal units, are dropped instead of
            // becoming lines.
            if (a.DistanceTo(b) > 0.1)
            {
                Autodesk.Revit.DB.Line lines = Autodesk.Revit.DB.Line.CreateBound(a, b);
                c.Add(lines);
            }
        }
    }
}
