/*
 * Lifts the vertices of a shape onto topography and supplies helpers for the command around it.
 * Lifting settles each vertex's elevation in stages. First it queries the surface through an
 * R-tree of topography triangles. Next it intersects a vertical line, or a flattened diagonal
 * segment, with the topography lines. Last it repeats the surface query with the opposite
 * direction argument. Only Z changes, while X and Y stay, and the file also holds face orientation
 * tests, a registry number reader, hiding of unselected topography surfaces, selection and pin
 * checks with localized messages, and length conversions.
 */
using Autodesk.Revit;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using ShapeByTopography.Common;
using ShapeByTopography.Entitites.FiltersFactoryNS;
using prjShapeProgress;
using GetOverlappingTopographyTriangles;
using telreDex;
using RTree;
using RentaVex;
using ShapeByTopography.Common.MultilangManagerNS;
using ShapeByTopography.Entitites.CurveIntersectorNS;
using EnvDimensionManager;

namespace ShapeByTopography
{
    public partial class clShapeByTopography : IExternalCommand, IExternalCommandAvailability
    {
        /// <summary>
        /// Rewrites vertices in place and appends to NotEarthPointIndexInVertices the index of each
        /// vertex that no stage could place. It returns true when at least one such vertex exists.
        /// </summary>
        public bool Lifting(Document doc, ref List<XYZ> vertices, List<Line> TopoLine, ref List<int> NotEarthPointIndexInVertices, bool isOtherApplicationExecute, List<clTriangle> lstclTriangle, Autodesk.Revit.DB.View WorkView)
        {
            bool columnEdge = false;
            // Получить точки поверхности (триангуляция формы ( все точки формы))
            const double tolerance = 0.001;
            // Built once for all vertices. The same 0.001 tolerance later decides whether a vertex
            // lies on a topography line in plan.
            var rtree = new RtreeManager().CreateFlatRTreeFromTriangles(lstclTriangle, tolerance);
            for (var i = 0; i <= vertices.Count - 1; i++)
            {
                var pntSource = new XYZ(vertices[i].X, vertices[i].Y, vertices[i].Z);
                var bolPointOnEarth = false;
                // First stage, with direction argument 1. On success bolPointOnEarth comes back
                // true.
                var ptEarth = GetPointOnTopoSurface(doc, pntSource, 1, ref bolPointOnEarth, isOtherApplicationExecute, rtree, WorkView);
                if (!bolPointOnEarth)
                {
                    var orinZXYZ = new XYZ(0, 0, 1);
                    // Vertical line through the vertex. Any hit on a topography line gives the
                    // ground elevation directly.
                    var unboundLine = Line.CreateUnbound(pntSource, orinZXYZ);
                    // horizontals
                    for (var j = 0; j <= TopoLine.Count - 1; j++)
                    {
                        var insPnts = global::ShapeByTopography.Entitites.CurveIntersectorNS.CurveIntersector.IntersectEnv(unboundLine, TopoLine[j]);
                        if (!insPnts.Any())
                        {
                            // When the vertical line misses, a segment through the vertex is
                            // flattened together with the topography line, so the two can meet in
                            // plan even if the vertex sits slightly off the line. For a vertex at
                            // (10, 5), the segment runs from (10.3, 5.3) to (9.7, 4.7).
                            var gap = 0.3;
                            var subPnt = new XYZ(gap, gap, 0);
                            Line leftNullHoletLine =
                                (Line)GeometryHelpers.BuildFlatCurve(Line.CreateBound(pntSource + subPnt, pntSource - subPnt),
                                    0, "#3852219-3");
                            var line = (Line)GeometryHelpers.BuildFlatCurve(TopoLine[j], 0,
                                "#3852219-4");
                            if (line != null)
                            {
                                var insPnts1 = global::ShapeByTopography.Entitites.CurveIntersectorNS.CurveIntersector.IntersectEnv(line, leftNullHoletLine);
                                if (insPnts1.Any())
                                {
                                    var p = insPnts1.FirstOrDefault();
                                    // The plan hit is mapped back onto the real topography line to
                                    // recover its elevation. A null result skips to the next line.
                                    p = GeometryHelpers.FindIntersectionWithLine(p, TopoLine[j]);
                                    if (p == null)
                                        continue;
                                    // Only Z is used downstream, since the vertex is rebuilt from
                                    // the X and Y of pntSource.
                                    ptEarth = new XYZ(ptEarth.X, ptEarth.Y, p.Z);
                                    bolPointOnEarth = true;
                                    break;
                                }
                                var ic = CurveExtensions.NiC(TopoLine[j]);
                                var cxyz = GeometryHelpers.ProjectToXY(pntSource);
                                // The vertex counts as on this line only if its XY projection lies
                                // within 0.001 of the curve returned by ic.iCurveUp.
                                var res = ic.iCurveUp(0, string.Empty).Distance(cxyz);
                                if (res < tolerance)
                                {
                                    var proj = ic.C.Project(pntSource);
                                    if (proj != null)
                                    {
                                        // The projection of the vertex gets its own vertical line,
                                        // and the first hit on the topography line supplies the
                                        // ground point.
                                        var insPnts2 = global::ShapeByTopography.Entitites.CurveIntersectorNS.CurveIntersector.IntersectEnv(Line.CreateUnbound(proj.XYZPoint, CurveExtensions.NewXYZ(0, 0, 1)), TopoLine[j]);
                                        if (insPnts2.Any())
                                        {
                                            ptEarth = insPnts2.FirstOrDefault();
                                            bolPointOnEarth = true;
                                            break;
                                        }
                                        // A miss leaves the flag false, and the loop moves on to
                                        // the next topography line.
                                        bolPointOnEarth = false;
                                    }
                                    else
                                        bolPointOnEarth = false;
                                }
                            }
                        }
                        else
                        {
                            ptEarth = insPnts.FirstOrDefault();
                            bolPointOnEarth = true;
                            break;
                        }
                    }
                }
                // Every successful stage ends here, and the vertex keeps its own X and Y.
                if (bolPointOnEarth)
                    vertices[i] =
                        new XYZ(pntSource.X, pntSource.Y, ptEarth.Z);
                else
                {
                    // Get point at toponhdrojuezserface (triangulation of topographical surface, all point on the surface)
                    var rtree2 = new RtreeManager().CreateFlatRTreeFromTriangles(lstclTriangle, tolerance);
                    // Last stage: the same surface query with direction argument -1, run on a
                    // fresh R-tree.
                    ptEarth = GetPointOnTopoSurface(doc, pntSource, -1, ref bolPointOnEarth, isOtherApplicationExecute, rtree2, WorkView);
                    if (!bolPointOnEarth)
                        columnEdge = true;
                    else
                        vertices[i] = new XYZ(pntSource.X, pntSource.Y, ptEarth.Z);
                }
                // This check runs after both stages, so an index is added at most once per vertex.
                if (!bolPointOnEarth)
                    NotEarthPointIndexInVertices.Add(i);
            }
            return columnEdge;
        }

        /// <summary>
        /// A face is horizontal when its normal is vertical, so the face test calls the vector test
        /// of the opposite name. IsVertical(PlanarFace) mirrors this.
        /// </summary>
        public static bool IsHorizontal(PlanarFace f)
        {
            return IsVertical(f.FaceNormal);
        }

        public static bool IsVertical(PlanarFace f)
        {
            return IsHorizontal(f.FaceNormal);
        }

        /// <summary>
        /// Shared tolerance for the orientation tests. A normal of (0, 0, 1) is vertical because
        /// its X and Y both fall below it.
        /// </summary>
        const double _eps = 1.0e-9;

        public static bool IsVertical(XYZ v) => IsZero(v.X, _eps) && IsZero(v.Y, _eps);
        public static bool IsHorizontal(XYZ v) => IsZero(v.Z, _eps);

        public static bool IsZero(double a, double tolerance = _eps)
        {
            // Strict comparison: 1e-10 counts as zero, but exactly 1e-9 does not.
            return tolerance > Math.Abs(a);
        }

        public double GetValueFromReestr(string parName, string sFolderPath, double defaultValue = 1)
        {
            double val = 1;
            var reg = Microsoft.Win32.Registry.CurrentUser;
            // The key under HKEY_CURRENT_USER is opened writable. If it is missing, it is created
            // empty and defaultValue is returned. A missing value also gives defaultValue.
            var subReg = reg.OpenSubKey(sFolderPath, true);
            if (subReg == null)
            {
                reg.CreateSubKey(sFolderPath);
                val = defaultValue;
            }
            else if (subReg.GetValue(parName) != null)
            {
                var v = Conversions.ToString(subReg.GetValue(parName));
                double nummm = 0;
                // Text that parses neither as double nor as int falls back to defaultValue.
                // double.TryParse uses the current culture, so the accepted decimal separator
                // follows it.
                if (!double.TryParse(v, out nummm))
                {
                    var vv = Conversions.ToString(subReg.GetValue(parName));
                    int number = 0;
                    if (!int.TryParse(vv, out number))
                        val = defaultValue;
                    else
                        double.TryParse(Conversions.ToString(subReg.GetValue(parName)), out val);
                }
                else
                    double.TryParse(Conversions.ToString(subReg.GetValue(parName)), out val);
            }
            else
                val = defaultValue;
            return val;
        }

        /// <summary>
        /// Hides every topography surface that is visible in WorkView and not in selectedIds, then
        /// regenerates. Returns exactly the ids it hid, or an empty list when none. Hiding changes
        /// the document, so a transaction must be open.
        /// </summary>
        public List<ElementId> HideUnselectedToposurfaces
            (Document doc, ICollection<ElementId> selectedIds, Autodesk.Revit.DB.View WorkView)
        {
            var toposurfaces = new List<Element>();
            var unselecteds = new List<ElementId>();
            toposurfaces = new FilteredElementCollector(doc).OfClass(typeof(Autodesk.Revit.DB.Architecture.TopographySurface)).ToList();
            foreach (Autodesk.Revit.DB.Architecture.TopographySurface toposurface in toposurfaces)
            {
                if (!toposurface.IsHidden(WorkView) && !selectedIds.Contains(toposurface.Id))
                {
                    unselecteds.Add(toposurface.Id);
                }
            }
            if (unselecteds.Count != 0)
            {
                WorkView.HideElements(unselecteds);
                doc.Regenerate();
            }
            return unselecteds;
        }

        public bool IsFloorOrRoofOrToposolidSelected(Document doc, List<ElementId> ids)
        {
            foreach (var item in ids)
            {
                var e = doc.GetElement(item);
                // Exact type comparison, so subclasses of Floor, FootPrintRoof or RoofBase do not
                // match. Toposolids are judged by filtersFactory.
                if (e.GetType() == typeof(Floor) || e.GetType() == typeof(FootPrintRoof) ||
                    e.GetType() == typeof(RoofBase) || filtersFactory.IsToposolid(e))
                    return true;
            }
            // Reached only when no element matched, including an empty list. The user is told
            // before false is returned.
            Interaction.MsgBox(MultiLangManager.GetValue(MultiLangKey.MsgAnyFloorsOrRoofsText), MsgBoxStyle.OkOnly, MultiLangManager.GetValue(MultiLangKey.MsgCaptionAttentionText));
            return false;
        }

        public bool IsFloorOrRoofOrToposolidPinned(Document doc, List<ElementId> ids)
        {
            foreach (var item in ids)
            {
                var e = doc.GetElement(item);
                // Stops at the first pinned floor, roof or toposolid, after showing a single
                // message.
                if ((e.GetType() == typeof(Floor) || e.GetType() == typeof(FootPrintRoof) || 
                    e.GetType() == typeof(RoofBase) || filtersFactory.IsToposolid(e)) && e.Pinned)
                {
                    Interaction.MsgBox(MultiLangManager.GetValue(MultiLangKey.MsgSomeFloorsOrRoofsText), MsgBoxStyle.OkOnly, MultiLangManager.GetValue(MultiLangKey.MsgCaptionAttentionText));
                    return true;
                }
            }
            return false;
       }


        public static double ConvertFromFeetUnits(Document doc, double val)
        {
            // Passes the value to clOldConnector.ConvertFromInternalUnits as a length. A new
            // connector is created on every call.
            return new clOldConnector(doc).ConvertFromInternalUnits(doc, val,
                InternalUnitType.Length);

        }

        public static double ConvertToFeetUnits(Document doc, double val)
        {
            // Inverse of ConvertFromFeetUnits, through ConvertToInternalUnits with the same length
            // unit type.
            return new clOldConnector(doc).ConvertToInternalUnits(doc, val,
                InternalUnitType.Length);
        }
    }
}
