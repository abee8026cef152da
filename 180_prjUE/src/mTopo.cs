/*
 * Turns Revit topography, floor, roof and stair geometry into flat lists of curves, and computes
 * XY bounding boxes and Z limits for those curves. The gathering methods read faces or meshes and
 * keep edges that InBox2 accepts against a shared ExtremumCoords box. Each gathering method then
 * removes duplicates with CurveComparer. GetTopoLines also fills the caller's Triples list with
 * triangles that touch the box. The Min/Max helpers build or grow such boxes from single curves,
 * and the Z helpers pad the vertical range of a finished curve list.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows.Forms;
using FenriTro.Refactoring;

namespace prjUE
{
    internal static class mTopo
    {
        /// <summary>
        /// Each mesh triangle edge that InBox2 accepts becomes one line. The three vertices of any
        /// triangle with at least one accepted edge are appended to Triples. Neighbouring triangles
        /// share edges, usually in opposite direction, so the final Distinct with CurveComparer is
        /// what collapses those pairs into a single line.
        /// </summary>
        public static List<Curve> GetTopoLines(List<ElementId> elIds, Document doc, ref List<clTriple> Triples, UESettings.ExtremumCoords ec, ref ProgressBar prbTopography)
        {
            List<Curve> lines = new List<Curve>();

            // The bar gets one step per element, and DoEvents lets the form repaint while the loop
            // runs.
            prbTopography.Maximum = elIds.Count;
            int i = 1;

            foreach (ElementId elId in elIds)
            {
                Element e = doc.GetElement(elId);
                prbTopography.PerformStep();
                Application.DoEvents();
                i += 1;
                // The cast assumes every id refers to a TopographySurface.
                TopographySurface ts = e as TopographySurface;
                GeometryElement geoElem = ts.get_Geometry(new Options() { ComputeReferences = true });

                foreach (GeometryObject geoObj in geoElem)
                {
                    if (geoObj is Mesh)
                    {
                        Mesh m = geoObj as Mesh;

                        for (int j = 0; j <= m.NumTriangles - 1; j++)
                        {
                            bool b = false;
                            if (InBox2(m.get_Triangle(j).get_Vertex(0), m.get_Triangle(j).get_Vertex(1), ec))
                            {
                                AddTopoLines(m.get_Triangle(j).get_Vertex(0), m.get_Triangle(j).get_Vertex(1), ref lines);
                                b = true;
                            }
                            if (InBox2(m.get_Triangle(j).get_Vertex(1), m.get_Triangle(j).get_Vertex(2), ec))
                            {
                                AddTopoLines(m.get_Triangle(j).get_Vertex(1), m.get_Triangle(j).get_Vertex(2), ref lines);
                                b = true;
                            }
                            if (InBox2(m.get_Triangle(j).get_Vertex(2), m.get_Triangle(j).get_Vertex(0), ec))
                            {
                                AddTopoLines(m.get_Triangle(j).get_Vertex(2), m.get_Triangle(j).get_Vertex(0), ref lines);
                                b = true;
                            }

                            // Built for every triangle but stored only when b is set, so Triples
                            // holds exactly the triangles that contributed at least one line.
                            clTriple trp = new clTriple();
                            if (b)
                            {
                                trp.lstOfPoints.Add(m.get_Triangle(j).get_Vertex(0));
                                trp.lstOfPoints.Add(m.get_Triangle(j).get_Vertex(1));
                                trp.lstOfPoints.Add(m.get_Triangle(j).get_Vertex(2));
                                Triples.Add(trp);
                            }
                        }
                    }
                }
            }
            lines = lines.Distinct(new CurveComparer()).ToList();
            return lines;
        }

        /// <summary>
        /// Top and bottom faces are deduplicated separately and then concatenated, with bottom
        /// curves first. A curve present in both sets therefore stays twice.
        /// </summary>
        public static List<Curve> GetFloorGeometry(List<ElementId> allFloorIds, Document doc, UESettings.ExtremumCoords ec)
        {
            List<Curve> lines = GetFloorTopOrBottomGeometry(doc, allFloorIds, true, ec);
            lines = lines.Distinct(new CurveComparer()).ToList();
            List<Curve> lines2 = GetFloorTopOrBottomGeometry(doc, allFloorIds, false, ec);
            lines2 = lines2.Distinct(new CurveComparer()).ToList();
            lines.InsertRange(0, lines2);
            return lines;
        }

        /// <summary>
        /// Only solid edges from the stairs' instance geometry are used, and no box filtering is
        /// applied.
        /// </summary>
        public static List<Curve> GetStairsGeometry(List<ElementId> allStairsIds, Document doc)
        {
            List<Curve> lines = GetStairsTopOrBottomGeometry(doc, allStairsIds, false);
            lines = lines.Distinct(new CurveComparer()).ToList();
            return lines;
        }

        public static List<Curve> GetRoofGeometry(List<ElementId> allRoofIds, Document doc, UESettings.ExtremumCoords ec)
        {
            List<Curve> lines = GetRoofTopOrBottomGeometry(doc, allRoofIds, true, ec);
            lines = lines.Distinct(new CurveComparer()).ToList();
            List<Curve> lines2 = GetRoofTopOrBottomGeometry(doc, allRoofIds, false, ec);
            lines2 = lines2.Distinct(new CurveComparer()).ToList();
            lines.InsertRange(0, lines2);
            return lines;
        }

        /// <summary>
        /// Only footprint and extrusion roofs are read. A face whose reference yields no Face is
        /// skipped. An edge is kept when InBox2 accepts its endpoints against ec.
        /// </summary>
        public static List<Curve> GetRoofTopOrBottomGeometry(Document doc, ICollection<ElementId> RoofIds, bool isTop, UESettings.ExtremumCoords ec)
        {
            List<Curve> lstOfCurves = new List<Curve>();
            foreach (ElementId Id in RoofIds)
            {
                if (doc.GetElement(Id) is FootPrintRoof | doc.GetElement(Id) is ExtrusionRoof)
                {
                    RoofBase roofBase = doc.GetElement(Id) as RoofBase;
                    IList<Reference> faceRefs;
                    if (isTop) faceRefs = HostObjectUtils.GetTopFaces(roofBase); else faceRefs = HostObjectUtils.GetBottomFaces(roofBase);

                    Options opt = new Options();
                    opt.ComputeReferences = true;
                    opt.IncludeNonVisibleObjects = false;
                    for (int i = 0; i <= faceRefs.Count - 1; i++)
                    {
                        Element e = doc.GetElement(faceRefs[i]);
                        Face face = (Face)e.GetGeometryObjectFromReference(faceRefs[i]);
                        if (face == null)
                        {
                            continue;
                        }
                        foreach (EdgeArray edgeArray in face.EdgeLoops)
                        {
                            foreach (Edge edge in edgeArray)
                            {
                                // The insert index puts each new curve just before the last one.
                                // Trace: e1 gives [e1], e2 gives [e2,e1], e3 gives [e2,e3,e1]. So
                                // the first curve added ends up last.
                                if (InBox2(edge.AsCurve().GetEndPoint(0), edge.AsCurve().GetEndPoint(1), ec)) lstOfCurves.Insert(lstOfCurves.Count - 1 <= 0 ? 0 : lstOfCurves.Count - 1, edge.AsCurve());
                            }
                        }
                    }
                }
            }
            return lstOfCurves;
        }

        public static List<Curve> GetStairsTopOrBottomGeometry(Document doc, ICollection<ElementId> StairsIds, bool isTop)
        {
            List<Curve> lstOfCurves = new List<Curve>();
            foreach (ElementId Id in StairsIds)
            {
                if (doc.GetElement(Id) is Stairs)
                {
                    Stairs stairsBase = doc.GetElement(Id) as Stairs;

                    Options opt = new Options();
                    opt.ComputeReferences = true;
                    opt.IncludeNonVisibleObjects = false;

                    // The foreach casts every top-level geometry object to GeometryInstance, then
                    // walks the solids inside each instance.
                    foreach (GeometryInstance geneObj in stairsBase.get_Geometry(opt))
                    {
                        foreach (GeometryObject geneObjInst in geneObj.GetInstanceGeometry())
                        {
                            if (geneObjInst is Solid)
                            {
                                Solid solid = (Solid)geneObjInst;
                                foreach (Face f in solid.Faces)
                                {
                                    foreach (EdgeArray edgeArray in f.EdgeLoops)
                                    {
                                        foreach (Edge edge in edgeArray)
                                        {
                                            lstOfCurves.Insert(lstOfCurves.Count - 1 <= 0 ? 0 : lstOfCurves.Count - 1, edge.AsCurve());
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return lstOfCurves;
        }

        /// <summary>
        /// Adds every edge of every face loop, without filtering against ec. It also adds three
        /// guide lines built from ec, all at Z=0, and each of these is inserted at most once per
        /// call.
        /// </summary>
        public static List<Curve> GetFloorTopOrBottomGeometry(Document doc, ICollection<ElementId> FloorIds, bool isTop, UESettings.ExtremumCoords ec)
        {
            List<Curve> lstOfCurves = new List<Curve>();
            // For ec with X 0..10 and Y 0..20: this line runs (0,0)-(10,20), the next
            // (0,20)-(10,0), and MinMaxZLine (5,10)-(10,0).
            Line MinMaxXLine = Line.CreateBound(new XYZ(ec.MinX, ec.MinY, 0), new XYZ(ec.MaxX, ec.MaxY, 0));
            Line MinMaxYLine = Line.CreateBound(new XYZ(ec.MinX, ec.MaxY, 0), new XYZ(ec.MaxX, ec.MinY, 0));
            Line MinMaxZLine = Line.CreateBound(new XYZ((ec.MinX + ec.MaxX) / 2, (ec.MaxY + ec.MinY) / 2, 0), new XYZ(ec.MaxX, ec.MinY, 0));
            // These flags span all floors and loops, so a guide line is added the first time any
            // loop accepts it and never again.
            bool fMinMaxXIns = false, fMinMaxYIns = false, fMinMaxZIns = false;
            foreach (ElementId Id in FloorIds)
            {
                if (doc.GetElement(Id) is Floor)
                {
                    Floor _Floor = doc.GetElement(Id) as Floor;
                    IList<Reference> faceRefs;
                    if (isTop) faceRefs = HostObjectUtils.GetTopFaces(_Floor); else faceRefs = HostObjectUtils.GetBottomFaces(_Floor);

                    Options opt = new Options();
                    opt.ComputeReferences = true;
                    opt.IncludeNonVisibleObjects = false;
                    for (int i = 0; i <= faceRefs.Count - 1; i++)
                    {
                        Element e = doc.GetElement(faceRefs[i]);
                        Face face = (Face)e.GetGeometryObjectFromReference(faceRefs[i]);

                        foreach (EdgeArray edgeArray in face.EdgeLoops)
                        {
                            // The loop's own XY bounds act as the box here. InBox2 then checks
                            // whether a guide line reaches that loop's bounds.
                            UESettings.ExtremumCoords curEc = GetExtremumCoords(edgeArray);
                            if (!fMinMaxXIns & InBox2(MinMaxXLine.GetEndPoint(0), MinMaxXLine.GetEndPoint(1), curEc))
                            {
                                lstOfCurves.Insert(lstOfCurves.Count - 1 <= 0 ? 0 : lstOfCurves.Count - 1, MinMaxXLine);
                                fMinMaxXIns = true;
                            }
                            if (!fMinMaxYIns & InBox2(MinMaxYLine.GetEndPoint(0), MinMaxYLine.GetEndPoint(1), curEc))
                            {
                                lstOfCurves.Insert(lstOfCurves.Count - 1 <= 0 ? 0 : lstOfCurves.Count - 1, MinMaxYLine);
                                fMinMaxYIns = true;
                            }
                            if (!fMinMaxZIns & InBox2(MinMaxZLine.GetEndPoint(0), MinMaxZLine.GetEndPoint(1), curEc))
                            {
                                lstOfCurves.Insert(lstOfCurves.Count - 1 <= 0 ? 0 : lstOfCurves.Count - 1, MinMaxZLine);
                                fMinMaxZIns = true;
                            }

                            foreach (Edge edge in edgeArray)
                            {
                                lstOfCurves.Insert(lstOfCurves.Count - 1 <= 0 ? 0 : lstOfCurves.Count - 1, edge.AsCurve());
                            }
                        }
                    }
                }
            }
            return lstOfCurves;
        }

        /// <summary>
        /// The bounds come only from the start point of each edge. For a closed loop this covers
        /// every vertex, but an arc bulging between two vertices can extend past the result. The
        /// loop must have at least one edge because ea[0] is read first.
        /// </summary>
        public static UESettings.ExtremumCoords GetExtremumCoords(EdgeArray ea)
        {
            UESettings.ExtremumCoords cur = new UESettings.ExtremumCoords();
            cur.MaxX = ea[0].AsCurve().GetEndPoint(0).X;
            cur.MaxY = ea[0].AsCurve().GetEndPoint(0).Y;
            cur.MinX = ea[0].AsCurve().GetEndPoint(0).X;
            cur.MinY = ea[0].AsCurve().GetEndPoint(0).Y;
            for (int i = 1; i <= ea.Size - 1; i++)
            {
                if (cur.MaxX < ea[i].AsCurve().GetEndPoint(0).X) cur.MaxX = ea[i].AsCurve().GetEndPoint(0).X;
                if (cur.MinX > ea[i].AsCurve().GetEndPoint(0).X) cur.MinX = ea[i].AsCurve().GetEndPoint(0).X;
                if (cur.MaxY < ea[i].AsCurve().GetEndPoint(0).Y) cur.MaxY = ea[i].AsCurve().GetEndPoint(0).Y;
                if (cur.MinY > ea[i].AsCurve().GetEndPoint(0).Y) cur.MinY = ea[i].AsCurve().GetEndPoint(0).Y;
            }
            return cur;
        }

        /// <summary>
        /// Rejects a segment only when both endpoints lie outside the same side of the box, so the
        /// test is coarse. Example: with a box of 0..10 on both axes, (-5,1) to (1,-5) passes
        /// although the segment never enters the box.
        /// </summary>
        public static bool InBox2(XYZ p0, XYZ p1, UESettings.ExtremumCoords ec)
        {
            if (p0.X < ec.MinX & p1.X < ec.MinX) return false;
            if (p0.X > ec.MaxX & p1.X > ec.MaxX) return false;
            if (p0.Y < ec.MinY & p1.Y < ec.MinY) return false;
            if (p0.Y > ec.MaxY & p1.Y > ec.MaxY) return false;
            return true;
        }

        /// <summary>
        /// Inclusive point test: a point exactly on a box edge counts as inside.
        /// </summary>
        public static bool InBox(XYZ p0, UESettings.ExtremumCoords ec)
        {
            if (p0.X < ec.MinX) return false;
            if (p0.X > ec.MaxX) return false;
            if (p0.Y < ec.MinY) return false;
            if (p0.Y > ec.MaxY) return false;
            return true;
        }

        /// <summary>
        /// Line.CreateBound throws for coincident or too-close points. Such edges are silently
        /// dropped, so degenerate triangle edges produce no line.
        /// </summary>
        public static void AddTopoLines(XYZ p1, XYZ p2, ref List<Curve> topolines)
        {
            try
            {
                topolines.Add(Line.CreateBound(p1, p2));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Overwrites minMaxXY with the bounds of this curve alone. Lines use their two endpoints,
        /// and cyclic curves go through GetArcMinMaxXY.
        /// </summary>
        public static void SetMinMaxXY(Curve crv, ref UESettings.ExtremumCoords minMaxXY, double ValidationArea)
        {
            if (crv.IsCyclic) GetArcMinMaxXY(crv, ref minMaxXY, ValidationArea);
            else
            {
                minMaxXY.MinX = Math.Min(crv.GetEndPoint(0).X, crv.GetEndPoint(1).X);
                minMaxXY.MinY = Math.Min(crv.GetEndPoint(0).Y, crv.GetEndPoint(1).Y);
                minMaxXY.MaxX = Math.Max(crv.GetEndPoint(0).X, crv.GetEndPoint(1).X);
                minMaxXY.MaxY = Math.Max(crv.GetEndPoint(0).Y, crv.GetEndPoint(1).Y);
            }
        }

        /// <summary>
        /// Tessellating offsets at plus and minus ValidationArea in the XY plane widens the box by
        /// about that distance around the arc. If an offset fails, for example when the radius is
        /// too small, it is skipped. The original curve's tessellation always supplies points, so
        /// pts[0] exists.
        /// </summary>
        public static void GetArcMinMaxXY(Curve ar, ref UESettings.ExtremumCoords minMaxXY, double ValidationArea)
        {
            List<XYZ> pts = new List<XYZ>();
            try
            {
                Curve ar2 = ar.CreateOffset(ValidationArea, new XYZ(0, 0, 1));
                pts.AddRange(ar2.Tessellate());
            }
            catch (Exception)
            {
            }
            try
            {
                Curve ar2 = ar.CreateOffset(-ValidationArea, new XYZ(0, 0, 1));
                pts.AddRange(ar2.Tessellate());
            }
            catch (Exception)
            {
            }

            pts.AddRange(ar.Tessellate());
            minMaxXY.MinX = pts[0].X;
            minMaxXY.MinY = pts[0].Y;
            minMaxXY.MaxX = pts[0].X;
            minMaxXY.MaxY = pts[0].Y;
            for (int i = 1; i <= pts.Count - 1; i++)
            {
                minMaxXY.MinX = Math.Min(minMaxXY.MinX, pts[i].X);
                minMaxXY.MinY = Math.Min(minMaxXY.MinY, pts[i].Y);
                minMaxXY.MaxX = Math.Max(minMaxXY.MaxX, pts[i].X);
                minMaxXY.MaxY = Math.Max(minMaxXY.MaxY, pts[i].Y);
            }
        }

        /// <summary>
        /// Same bounds as SetMinMaxXY, but merged into ec so that ec only grows. ec should already
        /// hold a real box: if it starts at zeros, the origin stays inside the result.
        /// </summary>
        public static void GetMinMaxXY(Curve crv, ref UESettings.ExtremumCoords ec, double ValidationArea)
        {
            UESettings.ExtremumCoords minLImitXY = new UESettings.ExtremumCoords();
            if (crv.IsCyclic) GetArcMinMaxXY(crv, ref minLImitXY, ValidationArea);
            else
            {
                minLImitXY.MinX = Math.Min(crv.GetEndPoint(0).X, crv.GetEndPoint(1).X);
                minLImitXY.MinY = Math.Min(crv.GetEndPoint(0).Y, crv.GetEndPoint(1).Y);
                minLImitXY.MaxX = Math.Max(crv.GetEndPoint(0).X, crv.GetEndPoint(1).X);
                minLImitXY.MaxY = Math.Max(crv.GetEndPoint(0).Y, crv.GetEndPoint(1).Y);
            }

            ec.MinX = Math.Min(ec.MinX, minLImitXY.MinX);
            ec.MinY = Math.Min(ec.MinY, minLImitXY.MinY);
            ec.MaxX = Math.Max(ec.MaxX, minLImitXY.MaxX);
            ec.MaxY = Math.Max(ec.MaxY, minLImitXY.MaxY);
        }

        /// <summary>
        /// Takes the higher endpoint Z of each curve, their maximum, plus h. The nullable cast
        /// makes an empty list yield 0 + h. Example: curves reaching Z 3 to 7 with h=10 give 17.
        /// </summary>
        public static double getMaxZCurrentView(Document doc, List<Curve> TopoLines, double h = 10.0)
        {
            double ret = (TopoLines.Max(f => (double?)(f.GetEndPoint(0).Z > f.GetEndPoint(1).Z ? f.GetEndPoint(0).Z : f.GetEndPoint(1).Z)) ?? 0d) + h;
            return ret;
        }

        /// <summary>
        /// Mirror of getMaxZCurrentView: the lowest endpoint Z minus h, or -h for an empty list.
        /// For the same curves, the result is 3 - 10 = -7.
        /// </summary>
        public static double getMinZCurrentView(Document doc, List<Curve> TopoLines, double h = 10.0)
        {
            double ret = (TopoLines.Min(f => (double?)(f.GetEndPoint(0).Z < f.GetEndPoint(1).Z ? f.GetEndPoint(0).Z : f.GetEndPoint(1).Z)) ?? 0d) - h;
            return ret;
        }
    }
}
