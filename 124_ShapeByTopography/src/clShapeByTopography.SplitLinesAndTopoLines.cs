/*
 * Builds the geometry that ties a floor's shape to topography. One path walks the topography
 * surfaces that are visible in a view, drops triangles with an edge shorter than 0.01, and keeps
 * the edges that InBox2 accepts for the given bounds. Kept edges become lines with no repeats, and
 * each triangle that has a kept edge is recorded in a clTriangle list owned by the caller. The
 * other path takes straight segments and snaps each endpoint to the nearest slab shape vertex
 * through an R-tree built once per call. It then either draws a split line between the two snapped
 * vertices or, after a perimeter test, returns the pair as a clParaVertex. Smaller helpers split a
 * three-point path into at most two pieces and test a split line against the floor's boundary
 * curves in plan. WinForms progress bars are stepped, with Application.DoEvents so the progress
 * form can repaint during the long loops.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB.ExtensibleStorage;
using System.Windows.Media;
using Line = Autodesk.Revit.DB.Line;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Exceptions;
using Microsoft.VisualBasic.CompilerServices;
using Microsoft.VisualBasic;
using System.Windows.Forms;
using System.Collections;
using ShapeByTopography.Entitites.CurveIntersectorNS;
using SlabShapeEditor = Autodesk.Revit.DB.SlabShapeEditor;
using Application = System.Windows.Forms.Application;
using ShapeByTopography;
using prjShapeProgress;
using RTree;

namespace ShapeByTopography
{
    public partial class clShapeByTopography : IExternalCommand, IExternalCommandAvailability
    {
        #region Add Split Line function
        /// <summary>
        /// Draws one split line on the floor's shape editor for each input line whose two endpoints
        /// both snap to existing shape vertices. Lines with an endpoint that finds no vertex are
        /// skipped without notice. Even so, the progress bar still moves by one for every input
        /// line.
        /// </summary>
        public void AddSplitLine(Document doc, List<Line> vertSplitLine, ref Floor f, ProgressBar prb)
        {
            // The tree holds the shape vertices present when this call starts, using the same
            // 0.006 size that XYZToSlabShapeVertex uses for its search box, so both sides agree on
            // what counts as near.
            RTree<SlabShapeVertex> rtreeSlabShapeVertex = new RtreeManager().CreateRTreeFromSlabVertices(
                f.SlabShapeEditor.SlabShapeVertices.Cast<SlabShapeVertex>().ToList(),
                0.006
            );
            // Inside checked, an int overflow in the loop arithmetic or in the progress increment
            // throws OverflowException instead of wrapping.
            checked
            {
                // With an empty list the bound is -1, so the loop body never runs and the editor
                // is left unchanged.
                for (
                    int verticalIndexLineSplit = 0;
                    verticalIndexLineSplit <= vertSplitLine.Count - 1;
                    verticalIndexLineSplit++
                )
                {
                    // Only the two endpoints are snapped, so any bend in the input line is ignored
                    // and the split runs straight between the snapped vertices.
                    List<XYZ> points = new List<XYZ>();
                    points.Add(vertSplitLine[verticalIndexLineSplit].GetEndPoint(0));
                    points.Add(vertSplitLine[verticalIndexLineSplit].GetEndPoint(1));
                    // The tree built above from the floor's shape vertices is queried for each
                    // endpoint by XYZToSlabShapeVertex.
                    List<SlabShapeVertex> slabShapeVertices = XYZToSlabShapeVertex(
                        points,
                        rtreeSlabShapeVertex
                    );
                    // XYZToSlabShapeVertex returns the matched prefix of the points, so this runs
                    // once when both endpoints matched and not at all when either one missed. If
                    // the first endpoint misses, the list is empty; if the second misses, it has
                    // one item.
                    for (
                        int pointIndex = 0;
                        pointIndex <= slabShapeVertices.Count - 2;
                        pointIndex++
                    )
                    {
                        // DrawSplitLine is given SlabShapeVertex objects from this same editor,
                        // not raw points, which is why the endpoints are snapped first.
                        f.SlabShapeEditor.DrawSplitLine(
                            slabShapeVertices[pointIndex],
                            slabShapeVertices[pointIndex + 1]
                        );
                    }
                    // A WinForms ProgressBar throws ArgumentOutOfRangeException when Value goes
                    // past Maximum, so the caller must set Maximum to at least vertSplitLine.Count
                    // beyond the current value.
                    prb.Value += 1;
                }
            }
        }
        #endregion

        #region Add Split Line parameter function
        /// <summary>
        /// Snaps each segment's Start and xyEnd to slab shape vertices and keeps a pair only when
        /// the straight run between them lies inside the floor boundary and the two vertices differ
        /// in plan. The kept pairs are returned as clParaVertex items and nothing is drawn here.
        /// The list may be empty.
        /// </summary>
        public List<clParaVertex> AddSL(
            Document doc,
            List<LineSegment> vertSL,
            SlabShapeEditor slabShapeEditor,
            ref ProgressBar prb,
            List<Curve> BoundaryFloor,
            double MaxX
        )
        {
            // Reused for each accepted pair; every accepted pair gets a fresh instance before it
            // is added.
            clParaVertex paraSlabShapeVertex;
            List<clParaVertex> lstSlabShapeVertices = new List<clParaVertex>();
            // Each boundary curve is converted once, before the loop, so the many perimeter tests
            // below all run against the same converted list.
            List<Curve> lstBoundaryFloor = BoundaryFloor
                .Select((Curve a) => new iCurve(a, 0.0, null).C)
                .ToList();
            RtreeManager instance = new RtreeManager();
            // Built from the editor's vertices at call time; vertices added to the editor later
            // are not in the tree.
            RTree<SlabShapeVertex> rtreeSlabShapeVertex = instance.CreateRTreeFromSlabVertices(
                slabShapeEditor.SlabShapeVertices.Cast<SlabShapeVertex>().ToList(),
                0.006
            );
            checked
            {
                for (
                    int verticalIndexLineSplit = 0;
                    verticalIndexLineSplit <= vertSL.Count - 1;
                    verticalIndexLineSplit++
                )
                {
                    List<XYZ> points = new List<XYZ>();
                    // Start and xyEnd are the only points used; each is snapped separately to its
                    // nearest vertex.
                    points.Add(vertSL[verticalIndexLineSplit].Start);
                    points.Add(vertSL[verticalIndexLineSplit].xyEnd);
                    List<SlabShapeVertex> slabShapeVertices = XYZToSlabShapeVertex(
                        points,
                        rtreeSlabShapeVertex
                    );
                    // Runs once for a fully matched segment and not at all when either endpoint
                    // found no vertex.
                    for (
                        int pointIndex = 0;
                        pointIndex <= slabShapeVertices.Count - 2;
                        pointIndex++
                    )
                    {
                        // Vector from the snapped start vertex to the snapped end vertex, used to
                        // sample points along the segment. For start (0,0,0) and end (4,0,0) the
                        // samples below are (1,0,0), (2,0,0) and (3,0,0).
                        XYZ aDir =
                            slabShapeVertices[pointIndex + 1].Position
                            - slabShapeVertices[pointIndex].Position;
                        // All three interior samples must pass the perimeter test; the endpoints
                        // themselves are never tested. The && order short-circuits, so once one
                        // sample fails, later tests are not run. The last test rejects pairs whose
                        // positions are equal in 2D at precision 10, which covers two points
                        // stacked vertically.
                        if (
                            telreDex.PoinsWorks.isPointInsidePerimeter.Run(
                                    slabShapeVertices[pointIndex].Position + (0.25 * aDir),
                                    lstBoundaryFloor,
                                    MaxX
                                )
                                && telreDex.PoinsWorks.isPointInsidePerimeter.Run(
                                    slabShapeVertices[pointIndex].Position + (0.5 * aDir),
                                    lstBoundaryFloor,
                                    MaxX
                                )
                                && telreDex.PoinsWorks.isPointInsidePerimeter.Run(
                                    slabShapeVertices[pointIndex].Position + (0.75 * aDir),
                                    lstBoundaryFloor,
                                    MaxX
                                )
                            && !GeometryHelpers.AreEqualIn2D(
                                slabShapeVertices[pointIndex].Position,
                                slabShapeVertices[pointIndex + 1].Position,
                                10
                            )
                        )
                        {
                            Autodesk.Revit.DB.Line splitLine = Autodesk.Revit.DB.Line.CreateBound(
                                slabShapeVertices[pointIndex].Position,
                                slabShapeVertices[pointIndex + 1].Position
                            );
                            // Stores the snapped vertex objects themselves rather than their
                            // positions, in the order start then end.
                            paraSlabShapeVertex = new clParaVertex();
                            paraSlabShapeVertex.StartVertex = slabShapeVertices[pointIndex];
                            paraSlabShapeVertex.EndVertex = slabShapeVertices[pointIndex + 1];
                            lstSlabShapeVertices.Add(paraSlabShapeVertex);
                        }
                    }
                    // Advanced once per input segment, whether or not it produced a pair; the
                    // caller's Maximum must allow vertSL.Count more steps.
                    prb.Value += 1;
                }
            }
            // The result holds at most one pair per input segment, in input order.
            return lstSlabShapeVertices;
        }
        #endregion

        #region IsSplitLineInBoundaryLine
        /// <summary>
        /// Returns true as soon as any boundary curve that is not a Hermite spline matches the
        /// split line in plan. A match is an intersection with a cyclic curve, an intersection with
        /// a line of equal 2D direction, or both ends of one curve lying within 0.1 of the other.
        /// Returns false for an empty boundary list.
        /// </summary>
        public bool IsSplitLineInBoundaryLine(Line SL, List<Curve> BL)
        {
            bool functionReturnValue;
            functionReturnValue = false;
            foreach (Curve CV in BL)
            {
                // Hermite spline boundary curves are skipped completely, so they can never make
                // the result true.
                if (!CurveExtensions.NiC(CV).isHermiteSpline())
                {
                    // Both the split line and the boundary curve are flattened with a height
                    // argument of 0.0, so every test below compares their plan projections and
                    // ignores elevation.
                    Line mySL = (Line)GeometryHelpers.BuildFlatCurve(SL, 0.0, StringDecoder.fb(-1035160210));
                    Curve myBL = GeometryHelpers.BuildFlatCurve(CV, 0.0, StringDecoder.fb(-1035160254));
                    // Any intersection point found between the flattened curves leads to the two
                    // checks below; when there is none, only the distance test decides.
                    if (
                        global::ShapeByTopography.Entitites.CurveIntersectorNS.CurveIntersector
                            .IntersectEnv(mySL, myBL)
                            .ToList<XYZ>()
                            .Count() > 0
                    )
                    {
                        // For a cyclic boundary curve, any crossing is enough to report a match.
                        if (CV.IsCyclic)
                        {
                            functionReturnValue = true;
                            return functionReturnValue;
                        }
                        // A non-cyclic boundary curve is treated as a line here so that its
                        // direction can be compared with the split line's direction at precision
                        // 7.
                        Line myLL = (Line)myBL;
                        if (GeometryHelpers.AreEqualIn2D(mySL.Direction, myLL.Direction, 7))
                        {
                            functionReturnValue = true;
                            return functionReturnValue;
                        }
                    }
                    // Distance tolerance in the model's internal length units.
                    double Tol = 0.1;
                    // Covers overlaps that do not produce an intersection point. Example: split
                    // line (0,0)-(2,0) against boundary (-1,0.05)-(5,0.05). The lines never cross,
                    // but both split endpoints lie 0.05 from the boundary, which is under 0.1, so
                    // the result is true. The second clause catches a short boundary lying along a
                    // longer split line.
                    if (
                        (
                            (
                                myBL.Distance(mySL.GetEndPoint(0)) < Tol
                                && myBL.Distance(mySL.GetEndPoint(1)) < Tol
                            )
                            || (
                                mySL.Distance(myBL.GetEndPoint(0)) < Tol
                                && mySL.Distance(myBL.GetEndPoint(1)) < Tol
                            )
                        )
                    )
                    {
                        functionReturnValue = true;
                        return functionReturnValue;
                    }
                }
            }
            // Reached only when no boundary curve matched, so the value is still false.
            return functionReturnValue;
        }
        #endregion

        #region Get2LineFrom3Points
        /// <summary>
        /// Splits a start-middle-end path into up to two bound lines. A piece that Line.CreateBound
        /// rejects, such as one between coincident points, is left out instead of aborting the
        /// call.
        /// </summary>
        public List<Line> Get2LineFrom3Points(XYZ pStart, XYZ pMid, XYZ pEnd)
        {
            List<Line> lo2Line = new List<Line>();
            try
            {
                // Kept as its own try block so that a failure here does not stop the middle-to-end
                // line from being attempted.
                lo2Line.Add(Line.CreateBound(pStart, pMid));
            }
            catch (Exception ex)
            {
                // These VB runtime calls set and then clear the project error state, so the
                // exception is swallowed and no error stays recorded.
                ProjectData.SetProjectError(ex);
                ProjectData.ClearProjectError();
            }
            try
            {
                lo2Line.Add(Line.CreateBound(pMid, pEnd));
            }
            catch (Exception ex2)
            {
                ProjectData.SetProjectError(ex2);
                ProjectData.ClearProjectError();
            }
            // Holds 0, 1 or 2 lines. When the first piece fails, the middle-to-end line sits at
            // index 0, so callers cannot tell the pieces apart by index alone.
            return lo2Line;
        }
        #endregion

        #region Get2SLFrom3Points
        /// <summary>
        /// Splits a start-middle-end path into LineSegment pieces with a 0.1 tolerance. A closed or
        /// near-closed path gives none. A middle point close to either end gives one
        /// start-to-middle piece. Anything else gives two pieces.
        /// </summary>
        public List<LineSegment> Get2SLFrom3Points(XYZ pStart, XYZ pMid, XYZ pEnd)
        {
            List<LineSegment> lo2SL;
            List<LineSegment> lo2Line = new List<LineSegment>();
            // A start and end within 0.1 of each other make the whole path count as degenerate, so
            // the empty list is returned, whatever the middle point is.
            if (pStart.DistanceTo(pEnd) < 0.1)
            {
                lo2SL = lo2Line;
                return lo2SL;
            }
            // Example: start (0,0,0), middle (5,0,0), end (5.05,0,0). The end is 0.05 from the
            // middle, so the single segment (0,0,0)-(5,0,0) is returned. This branch also yields
            // start-to-middle when the middle lies within 0.1 of the start.
            if ((pStart.DistanceTo(pMid) < 0.1) || (pEnd.DistanceTo(pMid) < 0.1))
            {
                LineSegment tempSL = new LineSegment();
                tempSL.Start = pStart;
                tempSL.xyEnd = pMid;
                lo2Line.Add(tempSL);
                lo2SL = lo2Line;
                return lo2SL;
            }
            // General case: two segments that share the middle point, with the start-to-middle
            // piece first.
            LineSegment cs = new LineSegment();
            cs.Start = pStart;
            cs.xyEnd = pMid;
            lo2Line.Add(cs);
            LineSegment tempSL2 = new LineSegment();
            tempSL2.Start = pMid;
            tempSL2.xyEnd = pEnd;
            lo2Line.Add(tempSL2);
            lo2SL = lo2Line;
            return lo2SL;
        }
        #endregion

        #region XYZToSlabShapeVertex
        /// <summary>
        /// Maps each point, in order, to the closest slab shape vertex found in the tree within a
        /// 0.006 search box that also passes the query's near test. Stops at the first point with
        /// no match and returns the vertices matched so far. Result index i therefore always
        /// belongs to input point i.
        /// </summary>
        public List<SlabShapeVertex> XYZToSlabShapeVertex(
            List<XYZ> pts,
            RTree<SlabShapeVertex> slabVertexTree
        )
        {
            // A new query object is made for each point because it carries that point for both the
            // near filter and the distance ordering.
            TopoVertexQuery query;
            RtreeManager rtreeMan = new RtreeManager();
            List<SlabShapeVertex> lstSlabShapeVertex = new List<SlabShapeVertex>();
            checked
            {
                for (int point = 0; point <= pts.Count - 1; point++)
                {
                    query = new TopoVertexQuery();
                    query.Point = pts[point];
                    // The search box uses the same 0.006 size the callers use to build the tree.
                    RTree.Rectangle rect = rtreeMan.GetRectangle(query.Point, 0.006);
                    // The tree returns candidates by bounding box; the near filter then narrows
                    // them, and the sort puts them in ascending distance so that First is the
                    // nearest.
                    List<SlabShapeVertex> vertexCandidates = slabVertexTree
                        .Intersects(rect)
                        .ToList<SlabShapeVertex>()
                        .Where(
                            new Func<SlabShapeVertex, bool>(
                                query.IsNearPoint
                            )
                        )
                        .OrderBy(
                            new Func<SlabShapeVertex, double>(
                                query.DistanceToPoint
                            )
                        )
                        .ToList<SlabShapeVertex>();
                    if (CollectionHelper.HasItems(vertexCandidates))
                    {
                        // With two vertices equally near, the one the stable OrderBy keeps first
                        // is taken, which is the one the tree returned first.
                        lstSlabShapeVertex.Add(vertexCandidates.First());
                        continue;
                    }
                    // An unmatched point ends the search here, so later points are never looked at
                    // even if they would match.
                    return lstSlabShapeVertex;
                }
            }
            // Reached when every point matched, including when pts is empty.
            return lstSlabShapeVertex;
        }
        #endregion

        #region GetVerticesTopo
        /// <summary>
        /// Gathers the vertices of every Mesh in the geometry of each topography surface not hidden
        /// in WorkView, in collector order. Shared vertices and vertices repeated across surfaces
        /// are kept as duplicates.
        /// </summary>
        public List<XYZ> GetVerticesTopo(Document doc, Autodesk.Revit.DB.View WorkView)
        {
            IEnumerator<Element> enumerator = null;
            List<XYZ> lo1T = new List<XYZ>();
            TopographySurface myTopoL;
            Options myOptions;
            IEnumerator<GeometryObject> enumerator2;
            GeometryObject gobj;
            // The class filter limits the collector to TopographySurface elements, so the cast
            // below yields a surface for each element.
            ElementClassFilter filter = new ElementClassFilter(typeof(TopographySurface));
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            collector.WherePasses(filter);
            ICollection<Element> selTopos = collector.ToElements();
            try
            {
                enumerator = selTopos.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    myTopoL = enumerator.Current as TopographySurface;
                    // Surfaces hidden in the given view add nothing.
                    if (!myTopoL.IsHidden(WorkView))
                    {
                        myOptions = new Options();
                        myOptions.ComputeReferences = true;
                        enumerator2 = myTopoL.get_Geometry(myOptions).GetEnumerator();
                        while (enumerator2.MoveNext())
                        {
                            gobj = enumerator2.Current;
                            // Only Mesh geometry adds points; any other geometry object kind is
                            // ignored.
                            if (gobj is Mesh)
                            {
                                Mesh myMesh = gobj as Mesh;
                                lo1T.AddRange(myMesh.Vertices);
                            }
                        }
                    }
                }
            }
            finally
            {
                // Disposes the element enumerator even when reading geometry throws.
                if (enumerator != null)
                {
                    enumerator.Dispose();
                }
            }
            return lo1T;
        }
        #endregion

        #region GetTopoLines
        /// <summary>
        /// Turns visible topography triangles into lines for the bounds given, appending to the
        /// caller's lstMeshTriangle as a side output. A triangle is recorded once, as its three
        /// edges, when at least one of its edges passes InBox2. Only the passing edges go into the
        /// returned list, and each is added only if IsTwoPointsInListLine does not already find its
        /// two points among the lines collected so far. Progress is shown on two bars: one per
        /// surface and one per triangle.
        /// </summary>
        public List<Line> GetTopoLines(
            Document doc,
            double MinX,
            double MaxX,
            double MinY,
            double MaxY,
            frmProgress frm,
            List<clTriangle> lstMeshTriangle,
            Autodesk.Revit.DB.View WorkView
        )
        {
            int no;
            Mesh myMesh;
            bool WasAdded;
            clTriangle cTr;
            clTriangle cTr2;
            clTriangle cTr3;
            double ToleroIguales;
            IEnumerator<Element> enumerator = null;
            List<Line> lo1L = new List<Line>();
            TopographySurface myTopoL;
            Options myOptions;
            IEnumerator<GeometryObject> enumerator2;
            GeometryObject gobj;
            ElementClassFilter filter = new ElementClassFilter(typeof(TopographySurface));
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            collector.WherePasses(filter);
            ICollection<Element> selTopos = collector.ToElements();
            // The outer bar counts every topography surface, hidden ones included, because it also
            // advances for surfaces skipped in WorkView.
            frm.prbTopo.Minimum = 0;
            frm.prbTopo.Maximum = selTopos.Count;
            frm.prbTopo.Value = 0;
            try
            {
                enumerator = selTopos.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    myTopoL = enumerator.Current as TopographySurface;
                    if (!myTopoL.IsHidden(WorkView))
                    {
                        myOptions = new Options();
                        myOptions.ComputeReferences = true;
                        enumerator2 = myTopoL.get_Geometry(myOptions).GetEnumerator();
                        while (enumerator2.MoveNext())
                        {
                            gobj = enumerator2.Current;
                            if (gobj is Mesh)
                            {
                                myMesh = gobj as Mesh;
                                // The inner bar is reset for each mesh, so it shows progress
                                // through the current mesh only.
                                frm.prbRead.Minimum = 0;
                                frm.prbRead.Maximum = myMesh.NumTriangles;
                                frm.prbRead.Value = 0;
                                checked
                                {
                                    // Last triangle index. The while(true) loop steps no from 0 to
                                    // this value and leaves through the break below once no passes
                                    // it.
                                    int no2 = myMesh.NumTriangles - 1;
                                    no = 0;
                                    while (true)
                                    {
                                        // After the last triangle the bar is set to full before
                                        // leaving, so an empty mesh still shows as complete.
                                        if (no > no2)
                                        {
                                            frm.prbRead.Value = frm.prbRead.Maximum;
                                            Application.DoEvents();
                                        }
                                        else
                                        {
                                            // Triangles with any edge shorter than 0.01 are
                                            // skipped. Example: vertices (0,0,0), (0.005,0,0) and
                                            // (1,1,0) have a first edge of 0.005, so nothing from
                                            // that triangle is kept.
                                            ToleroIguales = 0.01;
                                            if (
                                                myMesh
                                                    .get_Triangle(no)
                                                    .get_Vertex(0)
                                                    .DistanceTo(
                                                        myMesh.get_Triangle(no).get_Vertex(1)
                                                    ) >= ToleroIguales
                                                && myMesh
                                                    .get_Triangle(no)
                                                    .get_Vertex(1)
                                                    .DistanceTo(
                                                        myMesh.get_Triangle(no).get_Vertex(2)
                                                    ) >= ToleroIguales
                                                && myMesh
                                                    .get_Triangle(no)
                                                    .get_Vertex(2)
                                                    .DistanceTo(
                                                        myMesh.get_Triangle(no).get_Vertex(0)
                                                    ) >= ToleroIguales
                                            )
                                            {
                                                // Makes sure a triangle is added to lstMeshTriangle
                                                // only once, even when more than one of its edges
                                                // passes InBox2.
                                                WasAdded = false;
                                                // Edge from vertex 0 to vertex 1, tested against
                                                // MinX, MaxX, MinY and MaxY.
                                                if (
                                                    InBox2(
                                                        myMesh.get_Triangle(no).get_Vertex(0),
                                                        myMesh.get_Triangle(no).get_Vertex(1),
                                                        MinX,
                                                        MaxX,
                                                        MinY,
                                                        MaxY
                                                    )
                                                )
                                                {
                                                    // The whole triangle is recorded with its edges in
                                                    // the fixed order 0-1, 1-2, 2-0, whichever edge
                                                    // triggered it.
                                                    cTr = new clTriangle();
                                                    cTr.lstiCurve.Add(
                                                        Line.CreateBound(
                                                            myMesh
                                                                .get_Triangle(no)
                                                                .get_Vertex(0),
                                                            myMesh
                                                                .get_Triangle(no)
                                                                .get_Vertex(1)
                                                        )
                                                    );
                                                    cTr.lstiCurve.Add(
                                                        Line.CreateBound(
                                                            myMesh
                                                                .get_Triangle(no)
                                                                .get_Vertex(1),
                                                            myMesh
                                                                .get_Triangle(no)
                                                                .get_Vertex(2)
                                                        )
                                                    );
                                                    cTr.lstiCurve.Add(
                                                        Line.CreateBound(
                                                            myMesh
                                                                .get_Triangle(no)
                                                                .get_Vertex(2),
                                                            myMesh
                                                                .get_Triangle(no)
                                                                .get_Vertex(0)
                                                        )
                                                    );
                                                    lstMeshTriangle.Add(cTr);
                                                    WasAdded = true;
                                                    // An edge already shared with an earlier triangle is
                                                    // normally found here, so each shared mesh edge ends
                                                    // up in lo1L once.
                                                    if (
                                                        !IsTwoPointsInListLine(
                                                            myMesh
                                                                .get_Triangle(no)
                                                                .get_Vertex(0),
                                                            myMesh
                                                                .get_Triangle(no)
                                                                .get_Vertex(1),
                                                            lo1L
                                                        )
                                                    )
                                                    {
                                                        AddTopoLines(
                                                            myMesh.get_Triangle(no).get_Vertex(0),
                                                            myMesh.get_Triangle(no).get_Vertex(1),
                                                            ref lo1L
                                                        );
                                                    }
                                                }
                                                // Edge from vertex 1 to vertex 2. The triangle is
                                                // recorded only if the first edge did not already
                                                // record it.
                                                if (
                                                    InBox2(
                                                        myMesh.get_Triangle(no).get_Vertex(1),
                                                        myMesh.get_Triangle(no).get_Vertex(2),
                                                        MinX,
                                                        MaxX,
                                                        MinY,
                                                        MaxY
                                                    )
                                                )
                                                {
                                                    if (!WasAdded)
                                                    {
                                                        cTr2 = new clTriangle();
                                                        cTr2.lstiCurve.Add(
                                                            Line.CreateBound(
                                                                myMesh
                                                                    .get_Triangle(no)
                                                                    .get_Vertex(0),
                                                                myMesh
                                                                    .get_Triangle(no)
                                                                    .get_Vertex(1)
                                                            )
                                                        );
                                                        cTr2.lstiCurve.Add(
                                                            Line.CreateBound(
                                                                myMesh
                                                                    .get_Triangle(no)
                                                                    .get_Vertex(1),
                                                                myMesh
                                                                    .get_Triangle(no)
                                                                    .get_Vertex(2)
                                                            )
                                                        );
                                                        cTr2.lstiCurve.Add(
                                                            Line.CreateBound(
                                                                myMesh
                                                                    .get_Triangle(no)
                                                                    .get_Vertex(2),
                                                                myMesh
                                                                    .get_Triangle(no)
                                                                    .get_Vertex(0)
                                                            )
                                                        );
                                                        lstMeshTriangle.Add(cTr2);
                                                        WasAdded = true;
                                                    }
                                                    if (
                                                        !IsTwoPointsInListLine(
                                                            myMesh
                                                                .get_Triangle(no)
                                                                .get_Vertex(1),
                                                            myMesh
                                                                .get_Triangle(no)
                                                                .get_Vertex(2),
                                                            lo1L
                                                        )
                                                    )
                                                    {
                                                        AddTopoLines(
                                                            myMesh.get_Triangle(no).get_Vertex(1),
                                                            myMesh.get_Triangle(no).get_Vertex(2),
                                                            ref lo1L
                                                        );
                                                    }
                                                }
                                                // Edge from vertex 2 to vertex 0. This is the last
                                                // test, so the flag is not needed after it.
                                                if (
                                                    InBox2(
                                                        myMesh.get_Triangle(no).get_Vertex(2),
                                                        myMesh.get_Triangle(no).get_Vertex(0),
                                                        MinX,
                                                        MaxX,
                                                        MinY,
                                                        MaxY
                                                    )
                                                )
                                                {
                                                    if (!WasAdded)
                                                    {
                                                        cTr3 = new clTriangle();
                                                        cTr3.lstiCurve.Add(
                                                            Line.CreateBound(
                                                                myMesh
                                                                    .get_Triangle(no)
                                                                    .get_Vertex(0),
                                                                myMesh
                                                                    .get_Triangle(no)
                                                                    .get_Vertex(1)
                                                            )
                                                        );
                                                        cTr3.lstiCurve.Add(
                                                            Line.CreateBound(
                                                                myMesh
                                                                    .get_Triangle(no)
                                                                    .get_Vertex(1),
                                                                myMesh
                                                                    .get_Triangle(no)
                                                                    .get_Vertex(2)
                                                            )
                                                        );
                                                        cTr3.lstiCurve.Add(
                                                            Line.CreateBound(
                                                                myMesh
                                                                    .get_Triangle(no)
                                                                    .get_Vertex(2),
                                                                myMesh
                                                                    .get_Triangle(no)
                                                                    .get_Vertex(0)
                                                            )
                                                        );
                                                        lstMeshTriangle.Add(cTr3);
                                                    }
                                                    if (
                                                        !IsTwoPointsInListLine(
                                                            myMesh
                                                                .get_Triangle(no)
                                                                .get_Vertex(2),
                                                            myMesh
                                                                .get_Triangle(no)
                                                                .get_Vertex(0),
                                                            lo1L
                                                        )
                                                    )
                                                    {
                                                        AddTopoLines(
                                                            myMesh.get_Triangle(no).get_Vertex(2),
                                                            myMesh.get_Triangle(no).get_Vertex(0),
                                                            ref lo1L
                                                        );
                                                    }
                                                }
                                            }
                                            // Advanced for every triangle, degenerate ones
                                            // included, so the bar reaches NumTriangles in step
                                            // with the index.
                                            frm.prbRead.Value += 1;
                                            Application.DoEvents();
                                            no++;
                                            continue;
                                        }
                                        // Reached only from the completion branch above.
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    // Advanced once per surface, whether visible or hidden.
                    frm.prbTopo.Value += 1;
                    Application.DoEvents();
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    enumerator.Dispose();
                }
            }
            // Forces the outer bar to full, since the per-surface increments already bring it to
            // Maximum.
            frm.prbTopo.Value = frm.prbTopo.Maximum;
            Application.DoEvents();
            // The returned lines are in the order their triangles were read; lstMeshTriangle was
            // filled in the same pass.
            return lo1L;
        }

        #endregion
        #region GetTopoLinesFromListOfMesh
        /// <summary>
        /// Runs the per-mesh line building for a given list of meshes through a shared
        /// MeshTopoContext. The bounds are widened by 0.05 on each side, and the caller's triangle
        /// list and a fresh line list are handed to the context. The result is whatever the
        /// per-mesh calls leave in context.TopoLines, since this method adds no lines itself.
        /// </summary>
        public List<Line> GetTopoLinesFromListOfMesh(
            Document doc,
            double MinX,
            double MaxX,
            double MinY,
            double MaxY,
            frmProgress frm,
            List<clTriangle> lstMeshTriangle,
            List<Mesh> loMesh
        )
        {
            // The context carries the bounds, the progress form, the caller's triangle list and
            // the output lines into BuildMeshTopolines, which is called once for each mesh.
            MeshTopoContext context = new MeshTopoContext();
            context.Owner = this;
            // The fields are filled in this order: MinX, MaxX, MinY, MaxY.
            context.OffsetX = MinX;
            context.OffsetY = MaxX;
            context.OffsetZ = MinY;
            context.OffsetStep = MaxY;
            context.ProgressForm = frm;
            context.Triangles = lstMeshTriangle;
            // Minimums are lowered and maximums raised by dToler, which grows the box outward.
            // Example: MinX 10 and MaxX 20 become 9.95 and 20.05.
            double dToler = 0.05;
            context.OffsetX -= dToler;
            context.OffsetY += dToler;
            context.OffsetZ -= dToler;
            context.OffsetStep += dToler;
            // A new list on each call, so lines from an earlier call are never carried over.
            context.TopoLines = new List<Line>();
            context.ProgressForm.prbTopo.Minimum = 0;
            context.ProgressForm.prbTopo.Maximum = loMesh.Count;
            context.ProgressForm.prbTopo.Value = 0;
            // ToList forces the deferred Select to run BuildMeshTopolines on each mesh now.
            // Without it no mesh would be processed. The returned objects are not used afterward.
            List<object> statements = loMesh
                .Select(new Func<Mesh, object>(context.BuildMeshTopolines))
                .ToList<object>();
            // The outer bar is set to full after the pass, whatever the per-mesh calls did with
            // it.
            context.ProgressForm.prbTopo.Value =
                context.ProgressForm.prbTopo.Maximum;
            Application.DoEvents();
            // Lines added to the context's list while the meshes were processed.
            return context.TopoLines;
        }

        #endregion

        #region TriangleTopolineLinqInit
        /// <summary>
        /// Handles a single mesh triangle with the same edge rules as GetTopoLines, building new
        /// lists for this triangle only. Returns null when any edge is shorter than 0.01. Otherwise
        /// it returns a meshTopo holding the triangle, if an edge passed InBox2, and the passing
        /// edges; both lists can be empty.
        /// </summary>
        public meshTopo TriangleTopolineLinqInit(
            MeshTriangle loMeshiTrianglek,
            double MinX,
            double MaxX,
            double MinY,
            double MaxY,
            frmProgress frm
        )
        {
            List<clTriangle> lstMeshTriangle;
            List<Line> loLine;
            bool WasAdded;
            clTriangle cTr;
            clTriangle cTr2;
            clTriangle cTr3;
            double ToleroIguales;
            // The lists belong to this call only, so repeated edges are checked only against this
            // triangle's own edges. Edges shared with neighbouring triangles are not merged here.
            lstMeshTriangle = new List<clTriangle>();
            loLine = new List<Line>();
            meshTopo functionReturnValue;
            // Same degeneracy limit as GetTopoLines. Each edge is checked in turn, and the first
            // short one ends the check with a null result.
            ToleroIguales = 0.01;
            if (loMeshiTrianglek.get_Vertex(0).DistanceTo(loMeshiTrianglek.get_Vertex(1))
                < ToleroIguales)
            {
                functionReturnValue = null;
            }
            else if (
                loMeshiTrianglek.get_Vertex(1).DistanceTo(loMeshiTrianglek.get_Vertex(2))
                < ToleroIguales
            )
            {
                functionReturnValue = null;
            }
            else if (
                loMeshiTrianglek.get_Vertex(2).DistanceTo(loMeshiTrianglek.get_Vertex(0))
                < ToleroIguales
            )
            {
                functionReturnValue = null;
            }
            else
            {
                // Makes sure the triangle is recorded at most once, whichever of its three edges
                // passes first.
                WasAdded = false;
                // Edge 0-1. Its passing records the full triangle with edges in the order 0-1,
                // 1-2, 2-0.
                if (
                    InBox2(
                        loMeshiTrianglek.get_Vertex(0),
                        loMeshiTrianglek.get_Vertex(1),
                        MinX,
                        MaxX,
                        MinY,
                        MaxY
                    )
                )
                {
                    cTr = new clTriangle();
                    cTr.lstiCurve.Add(
                        Line.CreateBound(
                            loMeshiTrianglek.get_Vertex(0),
                            loMeshiTrianglek.get_Vertex(1)
                        )
                    );
                    cTr.lstiCurve.Add(
                        Line.CreateBound(
                            loMeshiTrianglek.get_Vertex(1),
                            loMeshiTrianglek.get_Vertex(2)
                        )
                    );
                    cTr.lstiCurve.Add(
                        Line.CreateBound(
                            loMeshiTrianglek.get_Vertex(2),
                            loMeshiTrianglek.get_Vertex(0)
                        )
                    );
                    lstMeshTriangle.Add(cTr);
                    WasAdded = true;
                    // Only this triangle's earlier edges are in loLine, so this check passes
                    // unless two edges share both their points.
                    if (!IsTwoPointsInListLine(
                        loMeshiTrianglek.get_Vertex(0),
                        loMeshiTrianglek.get_Vertex(1),
                        loLine
                    ))
                    {
                        AddTopoLines(
                            loMeshiTrianglek.get_Vertex(0),
                            loMeshiTrianglek.get_Vertex(1),
                            ref loLine
                        );
                    }
                }
                // Edge 1-2; records the triangle only if edge 0-1 did not.
                if (
                    InBox2(
                        loMeshiTrianglek.get_Vertex(1),
                        loMeshiTrianglek.get_Vertex(2),
                        MinX,
                        MaxX,
                        MinY,
                        MaxY
                    )
                )
                {
                    if (!WasAdded)
                    {
                        cTr2 = new clTriangle();
                        cTr2.lstiCurve.Add(
                            Line.CreateBound(
                                loMeshiTrianglek.get_Vertex(0),
                                loMeshiTrianglek.get_Vertex(1)
                            )
                        );
                        cTr2.lstiCurve.Add(
                            Line.CreateBound(
                                loMeshiTrianglek.get_Vertex(1),
                                loMeshiTrianglek.get_Vertex(2)
                            )
                        );
                        cTr2.lstiCurve.Add(
                            Line.CreateBound(
                                loMeshiTrianglek.get_Vertex(2),
                                loMeshiTrianglek.get_Vertex(0)
                            )
                        );
                        lstMeshTriangle.Add(cTr2);
                        WasAdded = true;
                    }
                    if (!IsTwoPointsInListLine(
                        loMeshiTrianglek.get_Vertex(1),
                        loMeshiTrianglek.get_Vertex(2),
                        loLine
                    ))
                    {
                        AddTopoLines(
                            loMeshiTrianglek.get_Vertex(1),
                            loMeshiTrianglek.get_Vertex(2),
                            ref loLine
                        );
                    }
                }
                // Edge 2-0, the last edge tested, so the flag is not updated afterward.
                if (
                    InBox2(
                        loMeshiTrianglek.get_Vertex(2),
                        loMeshiTrianglek.get_Vertex(0),
                        MinX,
                        MaxX,
                        MinY,
                        MaxY
                    )
                )
                {
                    if (!WasAdded)
                    {
                        cTr3 = new clTriangle();
                        cTr3.lstiCurve.Add(
                            Line.CreateBound(
                                loMeshiTrianglek.get_Vertex(0),
                                loMeshiTrianglek.get_Vertex(1)
                            )
                        );
                        cTr3.lstiCurve.Add(
                            Line.CreateBound(
                                loMeshiTrianglek.get_Vertex(1),
                                loMeshiTrianglek.get_Vertex(2)
                            )
                        );
                        cTr3.lstiCurve.Add(
                            Line.CreateBound(
                                loMeshiTrianglek.get_Vertex(2),
                                loMeshiTrianglek.get_Vertex(0)
                            )
                        );
                        lstMeshTriangle.Add(cTr3);
                    }
                    if (!IsTwoPointsInListLine(
                        loMeshiTrianglek.get_Vertex(2),
                        loMeshiTrianglek.get_Vertex(0),
                        loLine
                    ))
                    {
                        AddTopoLines(
                            loMeshiTrianglek.get_Vertex(2),
                            loMeshiTrianglek.get_Vertex(0),
                            ref loLine
                        );
                    }
                }
                // Unlike GetTopoLines, the read bar only advances for non-degenerate triangles, so
                // it can stop short of a Maximum set to the triangle count.
                frm.prbRead.Value += 1;
                Application.DoEvents();
                // Pairs the triangle list with the edge lines; both lists are empty when no edge
                // passed InBox2.
                functionReturnValue = new meshTopo(lstMeshTriangle, loLine);
            }
            return functionReturnValue;
        }
        #endregion
    }
}
