/*
 * Splits and rebuilds straight plan segments, derives extra edges from topography triangles, and
 * offers smaller helpers for Revit curves, openings and the progress form. Geometry is mostly
 * compared in plan at Z = 0 with a 0.1 tolerance, and R-trees of padded boxes narrow each search
 * before exact distance tests run. SplitSegmentsAtPoints and AddTriangleOverlapEdges change the
 * caller's segment list through ref parameters. The ray-cast perimeter test, the line clip and the
 * collinear merge work on plain Curve lists. Several methods catch every exception and clear it
 * with the Visual Basic ProjectData calls, so a failure part-way leaves whatever was already done
 * and raises nothing.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Microsoft.VisualBasic.CompilerServices;
using ShapeByTopography;
using ShapeByTopography.Common;
using ShapeByTopography.Common.MultilangManagerNS;
using ShapeByTopography.Entitites.CurveIntersectorNS;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ShapeByTopography
{
    public partial class clShapeByTopography : IExternalCommand, IExternalCommandAvailability
    {
        /// <summary>
        /// Cuts segments where an old point lies near them in plan. Each point splits at most one
        /// segment, and the new pieces join VertexSLs in place of the original. Example: segment
        /// (0,0)→(10,0) and point (4,0.05,z) lie 0.05 apart, so the list gains (0,0)→(4,0.05,z) and
        /// (4,0.05,z)→(10,0) and loses the original.
        /// </summary>
        private void SplitSegmentsAtPoints(ref List<LineSegment> VertexSLs, List<Autodesk.Revit.DB.XYZ> _oldPoints)
        {
            RtreeManager rTreeManager = new RtreeManager();
            // Only segments longer than 0.1 in plan are indexed. Each box is built from the
            // flattened ends and padded by 0.1, so a point up to 0.1 off the segment still falls
            // inside it.
            RTree.RTree<LineSegment> rtree = new RTree.RTree<LineSegment>();
            foreach (LineSegment item in VertexSLs)
            {
                if (IsSegmentLongEnough(item))
                {
                    RTree.Rectangle rectangleFromPoints = rTreeManager.GetRectangleFromPoints(new List<Autodesk.Revit.DB.XYZ> { GeometryHelpers.SetZ(item.Start, 0.0), GeometryHelpers.SetZ(item.xyEnd, 0.0) }, 0.1);
                    rtree.Add(rectangleFromPoints, item);
                }
            }
            IEnumerable<LineSegment> src = from k in VertexSLs
                                           where IsSegmentLongEnough(k)
                                           select k;
            Func<LineSegment, LineSegment> keySelector = (LineSegment k) => k;
            Func<LineSegment, iCurve> elementSelector = (LineSegment k) => new iCurve(Line.CreateBound(k.Start, k.xyEnd), 0.0, (Document)null);
            // Holds the segments that may still be split; a split segment is removed from it.
            // ToDictionary throws if two segments are equal under LineSegment's equality, and this
            // happens before the try block, so that exception reaches the caller.
            Dictionary<LineSegment, iCurve> vertexSLs_dict = src.ToDictionary(keySelector, elementSelector);
            Func<LineSegment, int, Tuple<LineSegment, int>> selector = (LineSegment k, int i) => new Tuple<LineSegment, int>(k, i);
            Dictionary<LineSegment, int> dictIndexOf = VertexSLs.Select(selector).ToDictionary(delegate (Tuple<LineSegment, int> item)
            {
                return item.Item1;
            }, delegate (Tuple<LineSegment, int> item)
            {
                return item.Item2;
            });
            try
            {
                // Pieces added during the loop are never put in the R-tree or the dictionary, so a
                // later point cannot split them again.
                int n = _oldPoints.Count - 1;
                for (int i = 0; i <= n; i++)
                {
                    Autodesk.Revit.DB.XYZ p = _oldPoints[i];
                    RTree.Rectangle rectangle = rTreeManager.GetRectangle(GeometryHelpers.SetZ(p, 0.0), 0.1);
                    // The R-tree may still return a segment that an earlier point already split,
                    // so only segments still in the dictionary are kept.
                    List<LineSegment> list = rtree.Intersects(rectangle).Where(k => vertexSLs_dict.ContainsKey(k)).ToList();
                    int num = 0;
                    // Every segment returned by the R-tree that has not already been split is
                    // tested.
                    while (num < list.Count)
                    {
                        LineSegment cs2 = list[num];
                        iCurve iCurve = vertexSLs_dict[cs2];
                        Autodesk.Revit.DB.XYZ xyzpoint = GeometryHelpers.SetZ(p, 0.0);
                        // The point must lie within 0.1 of the segment but not on it. A distance
                        // of exactly zero leaves the segment whole.
                        if (iCurve.Distance(xyzpoint) < 0.1 && iCurve.Distance(xyzpoint) != 0.0)
                        {
                            bool flag = false;
                            // The pieces take the point with its own Z, while the test above used
                            // the point flattened to Z = 0. A piece whose ends match to the given
                            // precision is dropped, so a point at a segment end adds at most one
                            // piece.
                            LineSegment item2 = new LineSegment();
                            item2.Start = cs2.Start;
                            item2.xyEnd = p;
                            if (!GeometryHelpers.AreEqualIn3D(item2.Start, item2.xyEnd, 2))
                            {
                                VertexSLs.Add(item2);
                                flag = true;
                            }
                            LineSegment item3 = new LineSegment();
                            item3.Start = p;
                            item3.xyEnd = cs2.xyEnd;
                            if (!GeometryHelpers.AreEqualIn3D(item3.Start, item3.xyEnd, 2))
                            {
                                VertexSLs.Add(item3);
                                flag = true;
                            }
                            if (flag)
                            {
                                // The index is looked up in the current list, since earlier
                                // removals shift positions. The split segment is dropped from the
                                // lookup so it is not split again.
                                int index = VertexSLs.IndexOf(cs2);
                                VertexSLs.RemoveAt(index);
                                vertexSLs_dict.Remove(cs2);
                                // Once a segment is replaced, this point is done and its other
                                // candidates are not tried.
                                break;
                            }
                            num++;
                        }
                        else
                        {
                            num++;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any error is cleared here. Splits made before it stay in VertexSLs, since the
                // list is changed in place.
                ProjectData.SetProjectError(ex);
                ProjectData.ClearProjectError();
            }
        }

        /// <summary>
        /// Measures the plan length, ignoring Z. Example: (0,0,5)→(0,0.1,0) has plan length 0.1,
        /// which is not over 0.1, so it returns false.
        /// </summary>
        private bool IsSegmentLongEnough(LineSegment a)
        {
            Autodesk.Revit.DB.XYZ xyz = new Autodesk.Revit.DB.XYZ(a.Start.X, a.Start.Y, 0.0);
            Autodesk.Revit.DB.XYZ xyz2 = new Autodesk.Revit.DB.XYZ(a.xyEnd.X, a.xyEnd.Y, 0.0);
            return xyz.DistanceTo(xyz2) > 0.1;
        }

        /// <summary>
        /// Builds two segments from a line for each given point that lies within 0.1 of it:
        /// start→point and point→end. The pieces keep the line's original 3D ends, and each point
        /// yields its own pair, so several nearby points give overlapping pairs rather than a chain
        /// of pieces.
        /// </summary>
        private List<LineSegment> BuildSegmentsFromCurvesAndPoints(List<Autodesk.Revit.DB.Line> uSLs, List<Autodesk.Revit.DB.XYZ> xyzs, Autodesk.Revit.DB.Document doc)
        {
            List<LineSegment> list = new List<LineSegment>();
            RtreeManager rtreeManager = new RtreeManager();
            // Points are indexed flat with 0.1 padding, so the box query below only pre-selects
            // candidates; the exact distance check follows.
            RTree.RTree<Autodesk.Revit.DB.XYZ> atreeFromPoints = rtreeManager.CreateFlatRTreeFromPoints(xyzs, 0.1);
            int num = uSLs.Count - 1;
            int num2 = 0;
            while (num2 <= num)
            {
                Autodesk.Revit.DB.XYZ xyz = new Autodesk.Revit.DB.XYZ(((Autodesk.Revit.DB.Curve)uSLs[num2]).GetEndPoint(0).X, ((Autodesk.Revit.DB.Curve)uSLs[num2]).GetEndPoint(0).Y, 0.0);
                Autodesk.Revit.DB.XYZ xyz2 = new Autodesk.Revit.DB.XYZ(((Autodesk.Revit.DB.Curve)uSLs[num2]).GetEndPoint(1).X, ((Autodesk.Revit.DB.Curve)uSLs[num2]).GetEndPoint(1).Y, 0.0);
                // Only lines whose flattened ends lie within 0.1 of each other reach the point
                // search; any other line adds nothing to the result.
                if (!(xyz.DistanceTo(xyz2) > 0.1))
                {
                    RTree.Rectangle rectangleFromPoints = rtreeManager.GetRectangleFromPoints(new List<Autodesk.Revit.DB.XYZ>
                    {
                        xyz,
                        xyz2
                    }, 0.1);
                    List<Autodesk.Revit.DB.XYZ> list2 = atreeFromPoints.Intersects(rectangleFromPoints).ToList();
                    if (CollectionHelper.HasItems(list2))
                    {
                        iCurve c = new iCurve((Autodesk.Revit.DB.Curve)uSLs[num2], 0.0, (Document)null);
                        // When the wrapper ends up with no curve, the line is passed over instead
                        // of failing on the distance call.
                        if (c.C != null)
                        {
                            int num3 = list2.Count - 1;
                            int num4 = 0;
                            while (num4 <= num3)
                            {
                                Autodesk.Revit.DB.XYZ xyz3 = GeometryHelpers.SetZ(list2[num4], 0.0);
                                // The point is flattened for the distance test, but the curve
                                // keeps its Z from the original line.
                                if (c.Distance(xyz3) < 0.1)
                                {
                                    LineSegment item = new LineSegment();
                                    item.Start = ((Autodesk.Revit.DB.Curve)uSLs[num2]).GetEndPoint(0);
                                    item.xyEnd = list2[num4];
                                    if (!GeometryHelpers.AreEqualIn3D(item.Start, item.xyEnd, 2))
                                    {
                                        list.Add(item);
                                    }
                                    LineSegment item2 = new LineSegment();
                                    item2.Start = list2[num4];
                                    item2.xyEnd = ((Autodesk.Revit.DB.Curve)uSLs[num2]).GetEndPoint(1);
                                    if (!GeometryHelpers.AreEqualIn3D(item2.Start, item2.xyEnd, 2))
                                    {
                                        list.Add(item2);
                                    }
                                }
                                num4++;
                            }
                        }
                    }
                }
                num2++;
            }
            return list;
        }

        /// <summary>
        /// Appends triangle edges to the segment list. For each triangle, it collects the edges
        /// that are collinear within 0.1 with some segment of 0.01 or more in 3D length. When
        /// exactly two distinct edges match, the triangle's other edge is added. Example: edges A,
        /// B and C, with one segment along A and another along B, add C. If all three match, or
        /// only one, nothing is added.
        /// </summary>
        private void AddTriangleOverlapEdges(Autodesk.Revit.DB.Document doc, ref List<LineSegment> vertexSLs_, List<clTriangle> lstTriangle)
        {
            checked
            {
                // New edges are gathered here and appended only after every triangle is checked,
                // so they never affect the overlap tests of later triangles.
                List<Autodesk.Revit.DB.Curve> list = new List<Autodesk.Revit.DB.Curve>();
                int num = lstTriangle.Count - 1;
                int num2 = 0;
                while (num2 <= num)
                {
                    clTriangle triangle = lstTriangle[num2];
                    List<Autodesk.Revit.DB.Line> list2 = new List<Autodesk.Revit.DB.Line>();
                    foreach (LineSegment current in vertexSLs_)
                    {
                        if (!(current.Start.DistanceTo(current.xyEnd) < 0.01))
                        {
                            Autodesk.Revit.DB.Line slAsLine = Autodesk.Revit.DB.Line.CreateBound(current.Start, current.xyEnd);
                            // Each triangle needs at least three edges in lstiCurve. Each matched
                            // edge is cast to Line below, which throws if the edge is some other
                            // curve type.
                            bool flag = this.isOverlap(doc, triangle.lstiCurve[0], slAsLine);
                            bool flag2 = this.isOverlap(doc, triangle.lstiCurve[1], slAsLine);
                            bool flag3 = this.isOverlap(doc, triangle.lstiCurve[2], slAsLine);
                            if (flag)
                            {
                                list2.Add((Autodesk.Revit.DB.Line)triangle.lstiCurve[0]);
                            }
                            if (flag2)
                            {
                                list2.Add((Autodesk.Revit.DB.Line)triangle.lstiCurve[1]);
                            }
                            if (flag3)
                            {
                                list2.Add((Autodesk.Revit.DB.Line)triangle.lstiCurve[2]);
                            }
                        }
                    }
                    List<Autodesk.Revit.DB.Line> src = list2;
                    Func<Autodesk.Revit.DB.Line, double> keySelector = (Autodesk.Revit.DB.Line u) => u.GetEndPoint(0).X;
                    IOrderedEnumerable<Autodesk.Revit.DB.Line> src2 = src.OrderBy(keySelector);
                    Func<Autodesk.Revit.DB.Line, double> keySelector2 = (Autodesk.Revit.DB.Line u) => u.GetEndPoint(1).X;
                    list2 = src2.ThenBy(keySelector2).ToList();
                    // The same edge can match several segments, so duplicates are removed before
                    // counting. The sort only decides which copy Distinct keeps.
                    list2 = list2.Distinct<Autodesk.Revit.DB.Line>(new CurveEqualityComparer()).ToList();
                    if (list2.Count == 2)
                    {
                        // Except compares the triangle's own curve objects with the matched ones
                        // taken from the same list. It returns the edges that were not matched,
                        // with duplicates removed.
                        List<Autodesk.Revit.DB.Curve> collection = triangle.lstiCurve.Except<Autodesk.Revit.DB.Curve>(list2).ToList();
                        list.AddRange(collection);
                    }
                    num2++;
                }
                int num3 = list.Count - 1;
                int num4 = 0;
                while (num4 <= num3)
                {
                    LineSegment item = new LineSegment();
                    item.Start = list[num4].GetEndPoint(0);
                    item.xyEnd = list[num4].GetEndPoint(1);
                    vertexSLs_.Add(item);
                    num4++;
                }
            }
        }

        /// <summary>
        /// Adds one local triangle for each source triangle, copying its edge curves. The target
        /// list is not cleared first.
        /// </summary>
        private static void CopyTriangles(List<clTriangle> lstTriangle, List<GetOverlappingTopographyTriangles.clTriangle> triangles)
        {
            foreach (GetOverlappingTopographyTriangles.clTriangle item in triangles)
            {
                clTriangle item2 = new clTriangle();
                item2.lstiCurve.AddRange(item.listCurve);
                lstTriangle.Add(item2);
            }
        }

        /// <summary>
        /// Moves the bar to Maximum minus the number of split lines still pending in all elements,
        /// so the bar fills as they are used up. A value outside the bar's range makes the setter
        /// throw, and that error is cleared below, leaving the bar unchanged.
        /// </summary>
        public void CorrectionPrbAddSplitLines(List<clElmnt> lstElmnt, ref prjShapeProgress.frmProgress frm)
        {
            try
            {
                System.Windows.Forms.ProgressBar prbAddSplitLines = frm.prbAddSplitLines;
                int val = frm.prbAddSplitLines.Maximum;
                List<clElmnt> source = lstElmnt;
                Func<clElmnt, IEnumerable<clParaVertex>> selector = (clElmnt a) => a.SplitLine;
                prbAddSplitLines.Value = checked(val - source.SelectMany(selector).ToList().Count);
                // Lets the form repaint while the calling loop keeps the UI thread busy.
                System.Windows.Forms.Application.DoEvents();
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                Exception ex2 = ex;
                ex2.Message.ToString();
                ProjectData.ClearProjectError();
            }
        }

        /// <summary>
        /// Sets Maximum to twice the total count of vertSLReper, vertSL2 and vertSLDel entries
        /// across all elements. Example: 3 + 4 + 1 entries give a Maximum of 16. Value and Minimum
        /// are reset to 0 first.
        /// </summary>
        private void InitProgressBarMaximum(List<clElmnt> lstElmnt, ref prjShapeProgress.frmProgress frm)
        {
            try
            {
                frm.prbAddSplitLines.Value = 0;
                frm.prbAddSplitLines.Minimum = 0;
                System.Windows.Forms.ProgressBar prbAddSplitLines = frm.prbAddSplitLines;
                int val = 2;
                List<clElmnt> source = lstElmnt;
                Func<clElmnt, IEnumerable<LineSegment>> selector = (clElmnt a) => a.vertSLReper;
                int count = source.SelectMany(selector).ToList().Count;
                List<clElmnt> source2 = lstElmnt;
                Func<clElmnt, IEnumerable<LineSegment>> selector2 = (clElmnt a) => a.vertSL2;
                int count2 = checked(count + source2.SelectMany(selector2).ToList().Count);
                List<clElmnt> source3 = lstElmnt;
                Func<clElmnt, IEnumerable<LineSegment>> selector3 = (clElmnt a) => a.vertSLDel;
                prbAddSplitLines.Maximum = checked(val * (count2 + source3.SelectMany(selector3).ToList().Count));
                System.Windows.Forms.Application.DoEvents();
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                Exception ex2 = ex;
                ex2.Message.ToString();
                ProjectData.ClearProjectError();
            }
        }

        /// <summary>
        /// Replaces each curve whose exact runtime type is HermiteSpline with the curves
        /// ToCurveLoop builds from the spline's tessellated points. Other curves are kept in their
        /// place.
        /// </summary>
        private void ReplaceSplinesWithArcs(ref List<Autodesk.Revit.DB.Curve> boundaryFloor)
        {
            try
            {
                List<Autodesk.Revit.DB.Curve> list = new List<Autodesk.Revit.DB.Curve>();
                checked
                {
                    int n = boundaryFloor.Count - 1;
                    for (int i = 0; i <= n; i++)
                    {
                        if (boundaryFloor[i].GetType() == typeof(HermiteSpline))
                        {
                            List<Autodesk.Revit.DB.Curve> collection = new RentaVex.RentaVex(0.0032808398950131233, 12).ToCurveLoop((List<Autodesk.Revit.DB.XYZ>)boundaryFloor[i].Tessellate(), false).ToList();
                            list.AddRange(collection);
                        }
                        else
                        {
                            list.Add(boundaryFloor[i]);
                        }
                    }
                    // The new list is assigned only at the end, so an error caught below leaves
                    // boundaryFloor as it was.
                    boundaryFloor = list;
                }
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                ProjectData.ClearProjectError();
            }
        }

        /// <summary>
        /// Posts a failure message inside its own transaction. It returns false when the
        /// transaction ends rolled back, either because Commit's failure handling rolled it back or
        /// because an error forced the RollBack below. Otherwise it returns true.
        /// </summary>
        public bool CreateErrorMessage(Autodesk.Revit.DB.Document _doc)
        {
            // The failure definition id comes from a decoded string. That id must be registered
            // with Revit, or PostFailure throws and the transaction is rolled back.
            FailureMessage failureMessage = new FailureMessage(new FailureDefinitionId(new Guid(StringDecoder.fb(-1035158982))));
            Autodesk.Revit.DB.Transaction transaction = new Autodesk.Revit.DB.Transaction(_doc, MultiLangManager.GetValue(MultiLangKey.MsgCaptionMessageText));
            transaction.Start();
            try
            {
                _doc.PostFailure(failureMessage);
                transaction.Commit();
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                transaction.RollBack();
                ProjectData.ClearProjectError();
            }
            if (transaction.GetStatus() == TransactionStatus.RolledBack)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Snaps the nearer end of a line onto another curve when that end is closer than overlap.
        /// Example: iCFloor1 along y = 0, iCFloor2 (2,0.05)→(2,5) and overlap 0.1 give a start 0.05
        /// away, so the result is (2,0)→(2,5). When the line is not within reach, or the second
        /// curve is not a line, the second curve is returned unchanged.
        /// </summary>
        private iCurve ClipLineToCurve(iCurve iCFloor1, iCurve iCFloor2, double overlap)
        {
            iCurve result;
            if (iCFloor2.isLine())
            {
                double num = iCFloor1.Distance(iCFloor2.StartPoint());
                double num2 = iCFloor1.Distance(iCFloor2.EndPoint());
                double num3 = Math.Min(num, num2);
                bool flag = false;
                // When both ends are equally close, the start is the one snapped.
                flag = (num3 == num);
                if (num3 < overlap)
                {
                    Autodesk.Revit.DB.XYZ xyzpoint;
                    if (flag)
                    {
                        xyzpoint = iCFloor1.C.Project(iCFloor2.StartPoint()).XYZPoint;
                        // CreateBound throws when the two ends are closer than Revit's short-curve
                        // tolerance, and nothing here catches that.
                        result = new iCurve(Line.CreateBound(xyzpoint, iCFloor2.EndPoint()), (Document)null);
                    }
                    else
                    {
                        xyzpoint = iCFloor1.C.Project(iCFloor2.EndPoint()).XYZPoint;
                        result = new iCurve(Line.CreateBound(iCFloor2.StartPoint(), xyzpoint), (Document)null);
                    }
                }
                else
                {
                    result = iCFloor2;
                }
            }
            else
            {
                result = iCFloor2;
            }
            return result;
        }

        /// <summary>
        /// Makes one 3D segment for each boundary curve that meets the given curves at exactly two
        /// points. The XY comes from the plan intersection, and the Z comes from the given curve at
        /// that spot. A boundary curve with fewer or more hits adds nothing.
        /// </summary>
        public List<LineSegment> GetSLBoundary(List<Autodesk.Revit.DB.Curve> crvs, List<List<Autodesk.Revit.DB.Curve>> LoLoBoundary)
        {
            checked
            {
                List<LineSegment> list = new List<LineSegment>();
                int num = LoLoBoundary.Count - 1;
                int num2 = 0;
                while (num2 <= num)
                {
                    int num3 = LoLoBoundary[num2].Count - 1;
                    int i = 0;
                    while (i <= num3)
                    {
                        List<Autodesk.Revit.DB.XYZ> list2 = new List<Autodesk.Revit.DB.XYZ>();
                        iCurve iCurve = mFun.NiC(LoLoBoundary[num2][i]).iCurveUp(0.0, string.Empty);
                        int num4 = crvs.Count - 1;
                        int num5 = 0;
                        while (num5 <= num4)
                        {
                            iCurve iCurve2 = mFun.NiC(crvs[num5]).iCurveUp(0.0, string.Empty);
                            if (iCurve2.IsIntersection(iCurve, 0.0))
                            {
                                IList<Autodesk.Revit.DB.XYZ> intersection = iCurve2.GetIntersection(iCurve);
                                if (intersection.Any<Autodesk.Revit.DB.XYZ>())
                                {
                                    int num6 = intersection.Count - 1;
                                    int j = 0;
                                    while (j <= num6)
                                    {
                                        // A vertical unbound line through the plan hit is
                                        // intersected with the original curve to recover its
                                        // height there. If there is no hit, the point is skipped,
                                        // which can leave the count below two.
                                        Autodesk.Revit.DB.Line line = Autodesk.Revit.DB.Line.CreateUnbound(intersection[j], new Autodesk.Revit.DB.XYZ(0.0, 0.0, 1.0));
                                        Autodesk.Revit.DB.XYZ xyzpoint = global::ShapeByTopography.Entitites.CurveIntersectorNS.CurveIntersector.IntersectEnv(crvs[num5], line).FirstOrDefault<Autodesk.Revit.DB.XYZ>();
                                        if (xyzpoint != null)
                                        {
                                            list2.Add(new Autodesk.Revit.DB.XYZ(intersection[j].X, intersection[j].Y, xyzpoint.Z));
                                        }
                                        j++;
                                    }
                                }
                            }
                            num5++;
                        }
                        // The points come in the order of crvs and then the order of
                        // intersections, which sets the segment's direction.
                        if (list2.Count == 2)
                        {
                            LineSegment item = new LineSegment();
                            item.Start = list2[0];
                            item.xyEnd = list2[1];
                            list.Add(item);
                        }
                        i++;
                    }
                    num2++;
                }
                return list;
            }
        }

        /// <summary>
        /// Records the boundary curves of every Opening the filter finds hosted by idEl, then
        /// deletes those openings. The curves are read before Delete, because a deleted element can
        /// no longer be read. Delete needs an open transaction on doc. With no hosted openings, an
        /// empty list is returned and nothing is deleted.
        /// </summary>
        public List<ClOpeningInfo> SaveInfoAboutOpeningsAndDeleteOpenings(Autodesk.Revit.DB.Document doc, Autodesk.Revit.DB.ElementId idEl)
        {
            HostIdFilter source = default(HostIdFilter);
            source = new HostIdFilter(source);
            source.HostId = idEl;
            List<ClOpeningInfo> list = new List<ClOpeningInfo>();
            ElementClassFilter filter = new ElementClassFilter(typeof(Autodesk.Revit.DB.Opening));
            FilteredElementCollector filteredElementCollector = new FilteredElementCollector(doc);
            filteredElementCollector.WherePasses(filter);
            // The class filter returns only Opening elements, so the cast cannot fail.
            List<Autodesk.Revit.DB.Opening> list2 = (from k in ((IEnumerable<Autodesk.Revit.DB.Element>)filteredElementCollector.ToList()).ToList().Cast<Autodesk.Revit.DB.Opening>().ToList()
                                                     where source.IsHostedBy(k)
                                                     select k).ToList<Autodesk.Revit.DB.Opening>();
            checked
            {
                int num = list2.Count - 1;
                int num2 = 0;
                while (num2 <= num)
                {
                    list.Add(new ClOpeningInfo(source.HostId, list2[num2].BoundaryCurves));
                    num2++;
                }
                List<Autodesk.Revit.DB.Opening> source2 = list2;
                Func<Autodesk.Revit.DB.Opening, Autodesk.Revit.DB.ElementId> selector = (Autodesk.Revit.DB.Opening a) => a.Id;
                List<Autodesk.Revit.DB.ElementId> list3 = source2.Select(selector).ToList();
                if (list3.Count <= 0)
                {
                    return list;
                }
                doc.Delete(list3);
                return list;
            }
        }

        /// <summary>
        /// Merges adjacent lines in list order when they share a direction and the earlier one ends
        /// where the later starts. The backward loop lets each merged line be compared again with
        /// its earlier neighbour. Example: (0,0)→(1,0), (1,0)→(2,0) and (2,0)→(3,0) become one line
        /// (0,0)→(3,0). Lines running in opposite directions are not merged, and the last curve is
        /// never compared with the first.
        /// </summary>
        public void UnionIdenticalCurve(ref List<Autodesk.Revit.DB.Curve> crvs)
        {
            checked
            {
                int Document_Tolerance = 5;
                int num = crvs.Count - 1;
                for (int i = num; i >= 1; i += -1)
                {
                    iCurve iC = mFun.NiC(crvs[i]);
                    iCurve iC_2 = mFun.NiC(crvs[i - 1]);
                    if ((iC.isLine() & iC_2.isLine()) && GeometryHelpers.AreEqualIn3D(iC.ToLine().Direction.Normalize(), iC_2.ToLine().Direction.Normalize(), 10) && GeometryHelpers.AreEqualIn3D(iC_2.EndPoint(), iC.StartPoint(), Document_Tolerance))
                    {
                        Autodesk.Revit.DB.Line line = new iCurve(iC_2.StartPoint(), iC.EndPoint(), (Document)null, 0.0001).ToLine();
                        crvs[i - 1] = line;
                        crvs.RemoveAt(i);
                    }
                }
            }
        }

        /// <summary>
        /// Appends to resultList every curve whose two ends do not match ExceptCurve's ends in
        /// plan, in either order. Only the ends are compared, so any curve with the same ends is
        /// left out, whatever its shape. resultList is not cleared first.
        /// </summary>
        public void GetListWithoutExceptCurve(List<Autodesk.Revit.DB.Curve> sourceList, Autodesk.Revit.DB.Curve ExceptCurve, ref List<Autodesk.Revit.DB.Curve> resultList)
        {
            int num = sourceList.Count - 1;
            for (int i = 0; i <= num; i = checked(i + 1))
            {
                bool flag = GeometryHelpers.AreEqualIn2D(sourceList[i].GetEndPoint(0), ExceptCurve.GetEndPoint(0), 10) & GeometryHelpers.AreEqualIn2D(sourceList[i].GetEndPoint(1), ExceptCurve.GetEndPoint(1), 10);
                bool flag2 = GeometryHelpers.AreEqualIn2D(sourceList[i].GetEndPoint(0), ExceptCurve.GetEndPoint(1), 10) & GeometryHelpers.AreEqualIn2D(sourceList[i].GetEndPoint(1), ExceptCurve.GetEndPoint(0), 10);
                if (!flag && !flag2)
                {
                    resultList.Add(sourceList[i]);
                }
            }
        }

        /// <summary>
        /// Treats two curves as overlapping when they are collinear within 0.1. The result is
        /// turned into a bool by the Visual Basic runtime conversion.
        /// </summary>
        public bool isOverlap(Autodesk.Revit.DB.Document doc, Autodesk.Revit.DB.Curve firstCurve, Autodesk.Revit.DB.Curve secondCurve)
        {
            iCurve iCurve = mFun.NiC(firstCurve);
            iCurve tit = mFun.NiC(secondCurve);
            return Conversions.ToBoolean((object)iCurve.IsCollinear(tit, 0.1));
        }

        /// <summary>
        /// Casts a ray from the point, projected to Z = 0, toward +X and counts its hits with the
        /// flattened boundary curves. An odd count means inside. maxX must be at least the
        /// boundary's largest X, or crossings beyond the ray's end at maxX + 10 are missed.
        /// </summary>
        public bool isPointInsidePerimeter(Autodesk.Revit.DB.XYZ p, List<Autodesk.Revit.DB.Curve> BoundaryFloor, double maxX)
        {
            List<Autodesk.Revit.DB.Curve> curve = BoundaryFloor;
            // A point at or past maxX, compared after rounding to 5 decimals, is treated as
            // outside without casting a ray.
            if (Math.Round(maxX, 5) <= Math.Round(p.X, 5))
            {
                return false;
            }
            Autodesk.Revit.DB.Line boundaryLine = Autodesk.Revit.DB.Line.CreateBound(GeometryHelpers.ProjectToXY(p), new Autodesk.Revit.DB.XYZ(maxX + 10.0, p.Y, 0.0));
            int num = 0;
            checked
            {
                int num2 = curve.Count - 1;
                int num3 = 0;
                while (num3 <= num2)
                {
                    int count = global::ShapeByTopography.Entitites.CurveIntersectorNS.CurveIntersector.IntersectEnv(GeometryHelpers.BuildFlatCurve(curve[num3], 0.0, StringDecoder.fb(-1035159017)), boundaryLine).Count;
                    num += count;
                    num3++;
                }
                // Integer halving is compared with real halving to test for an odd count. Example:
                // 3 hits give 1 against 1.5, so it returns true. 2 hits give 1 against 1.0, so it
                // returns false.
                return num / 2 != num / 2.0;
            }
        }
    }
}
