/*
 * Reads and edits the shape of slab-like elements through the Revit SlabShapeEditor. The editor is
 * found by reflection, so an element that exposes either a GetSlabShapeEditor method or a
 * SlabShapeEditor property works. Candidate points are pruned against pairs of triangles, and
 * lines are kept only when both ends match points returned by Lifting in a flat R-tree. Segments
 * are split, remapped and cleaned before use. Points are added in bulk with retry when the version
 * checker allows it, else one at a time; both paths stop once commandResult is Cancelled.
 * Initialise must run first, since it sets document, filtersFactory, versionChecker and
 * dimensionCopier, which the other helpers read.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using prjShapeProgress;
using RTree;
using Rectangle = RTree.Rectangle;
using ShapeByTopography.Common.DimensionCopierNS;
using ShapeByTopography.Entitites.CompoundStructureManagerNS;
using ShapeByTopography.Entitites.FiltersFactoryNS;
using ShapeByTopography.Entitites.SplitLinesInserterNS;
using ShapeByTopography.Entitites.VersionCheckerNS;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace ShapeByTopography
{
    public partial class clShapeByTopography : IExternalCommand, IExternalCommandAvailability
    {
        /// <summary>
        /// Returns an empty list when no editor is found. Shape editing is enabled on demand and
        /// the document regenerated so that vertices exist to read. Only Corner vertices are
        /// returned, as their positions.
        /// </summary>
        List<Autodesk.Revit.DB.XYZ> GetSlabShapeVertices(Element element)
        {
            SlabShapeEditor slabShapeEditor = GetSlabShapeEditor3(element);

            if (slabShapeEditor == null)
            {
                return new List<Autodesk.Revit.DB.XYZ>();
            }

            if (slabShapeEditor.IsEnabled == false)
            {
                slabShapeEditor.Enable();
                element.Document.Regenerate();
            }

            return slabShapeEditor
                .SlabShapeVertices
                .Cast<SlabShapeVertex>()
                .Where(v => v.VertexType == SlabShapeVertexType.Corner)
                .Select(p => p.Position)
                .ToList();
        }

        /// <summary>
        /// Walks backwards so that RemoveAt never shifts an index still to be visited. A point is
        /// handled only when exactly two triangles contain it. Their shared edge is found by
        /// matching 2D endpoints in either direction. The line between the two vertices opposite
        /// that edge is the quad's other diagonal. Where that diagonal crosses the shared edge in
        /// plan, a vertical line measures the height gap between the two, and the point is removed
        /// when the gap is under the allowance.
        /// </summary>
        private void RemoveCrossedPoints(List<XYZ> points_pnts, List<clTriangle> triangles, double? a_p_InchAllowance)
        {
            for (int i = points_pnts.Count - 1; i >= 0; i--)
            {
                List<clTriangle> triangles2;
                try
                {
                    // Any exception while matching triangles skips this point and leaves it in the
                    // list.
                    triangles2 = triangles.Where(f => f.lstXYZ.Contains(points_pnts[i])).ToList();
                }
                catch (Exception)
                {
                    continue;
                }

                if (triangles2.Count == 2)
                {
                    List<Curve> lstiCurveIntersected = new List<Curve>();
                    // Tolerance for finding the shared edge; the opposite-vertex test below uses
                    // 10 digits instead.
                    int digits = 7;

                    foreach (Curve triangleEdge0 in triangles2[0].lstiCurve)
                    {
                        foreach (Curve triangleEdge1 in triangles2[1].lstiCurve)
                        {
                            if (GeometryHelpers.AreEqualIn2D(triangleEdge0.GetEndPoint(0), triangleEdge1.GetEndPoint(0), digits)
                            & GeometryHelpers.AreEqualIn2D(triangleEdge0.GetEndPoint(1), triangleEdge1.GetEndPoint(1), digits))
                            {
                                lstiCurveIntersected.Add(triangleEdge0);
                            }
                            if (GeometryHelpers.AreEqualIn2D(triangleEdge0.GetEndPoint(0), triangleEdge1.GetEndPoint(1), digits)
                            & GeometryHelpers.AreEqualIn2D(triangleEdge0.GetEndPoint(1), triangleEdge1.GetEndPoint(0), digits))
                            {
                                lstiCurveIntersected.Add(triangleEdge0);
                            }
                        }
                    }

                    List<Curve> t0lstiCurveRemained = new List<Curve>();
                    List<Curve> t1lstiCurveRemained = new List<Curve>();

                    // Processed only when one shared edge was found; the two remaining edges of
                    // each triangle then meet at the vertex opposite it.
                    if (lstiCurveIntersected.Count == 1)
                    {
                        GetListWithoutExceptCurve(triangles2[0].lstiCurve, lstiCurveIntersected[0], ref t0lstiCurveRemained);
                        GetListWithoutExceptCurve(triangles2[1].lstiCurve, lstiCurveIntersected[0], ref t1lstiCurveRemained);

                        XYZ lineEndPoint0;
                        XYZ lineEndPoint1;
                        // Example: remaining edges A→B and C→A. The first start A equals the
                        // second end A, so A is taken. Otherwise the first edge's end is used.
                        if (GeometryHelpers.AreEqualIn2D(t0lstiCurveRemained[0].GetEndPoint(0), t0lstiCurveRemained[1].GetEndPoint(1), 10))
                        {
                            lineEndPoint0 = t0lstiCurveRemained[0].GetEndPoint(0);
                        }
                        else
                        {
                            lineEndPoint0 = t0lstiCurveRemained[0].GetEndPoint(1);
                        }


                        if (GeometryHelpers.AreEqualIn2D(t1lstiCurveRemained[0].GetEndPoint(0), t1lstiCurveRemained[1].GetEndPoint(1), 10))
                        {
                            lineEndPoint1 = t1lstiCurveRemained[0].GetEndPoint(0);
                        }
                        else
                        {
                            lineEndPoint1 = t1lstiCurveRemained[0].GetEndPoint(1);
                        }

                        Autodesk.Revit.DB.Line section = Line.CreateBound(lineEndPoint0, lineEndPoint1);

                        iCurve iCurve_of_section;
                        iCurve iCurve_of_lstiCurveIntersected;


                        try
                        {
                            // If either curve cannot be converted, the point is skipped rather
                            // than removed.
                            iCurve_of_section = CurveExtensions.NiC(section).iCurveUp(0d, string.Empty);
                            iCurve_of_lstiCurveIntersected = CurveExtensions.NiC(lstiCurveIntersected[0]).iCurveUp(0d, string.Empty);
                        }
                        catch (Exception)
                        {
                            continue;
                        }


                        IList<XYZ> lstGetIntersection0 = iCurve_of_section.GetIntersection(iCurve_of_lstiCurveIntersected);

                        if (lstGetIntersection0.Any())
                        {
                            XYZ intersectionOfTsectionOntriangleAlgEdge = lstGetIntersection0.FirstOrDefault();
                            iCurve iCurve_normal = CurveExtensions.NiC(Autodesk.Revit.DB.Line.CreateUnbound(intersectionOfTsectionOntriangleAlgEdge, XYZ.BasisZ));

                            IList<XYZ> lstGetIntersection1 = iCurve_normal.GetIntersection(section);
                            if (lstGetIntersection1.Any())
                            {
                                XYZ intersectionOfNormalOntSection = lstGetIntersection1.FirstOrDefault();

                                IList<XYZ> lstGetIntersection2 = iCurve_normal.GetIntersection(lstiCurveIntersected[0]);
                                if (lstGetIntersection2.Any())
                                {
                                    XYZ intersectionOfNormalOntriangleAlgEdge = lstGetIntersection2.FirstOrDefault();
                                    double distance = intersectionOfNormalOntSection.DistanceTo(intersectionOfNormalOntriangleAlgEdge);
                                    // With a null allowance the comparison is null,
                                    // GetValueOrDefault gives false, and nothing is removed.
                                    bool? isDeletingNecessary = distance < a_p_InchAllowance;
                                    if (isDeletingNecessary.GetValueOrDefault())
                                    {
                                        points_pnts.RemoveAt(i);
                                    }


                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Collects two endpoints per line, in line order, and passes them by ref to Lifting, which
        /// may change them. The resulting points go into a flat R-tree. A line from the input list
        /// is kept only when both of its own endpoints find a tree point nearby in plan with a
        /// close Z. An empty input yields an empty result.
        /// </summary>
        IList<Line> FilterLinesInsideTopography(IList<Line> allLines, Document project_doc, List<Line> lstLinePossibleIntersections, List<clTriangle> slabTriangles, View view)
        {
            var glassMonitorClone = allLines;

            //wrap
            var glassMonitor = new { allLines };

            //end points of each line
            var allPointList = Enumerable.Range(0, glassMonitor.allLines.Count)
                 .Select(index => glassMonitor.allLines[index])
                 .SelectMany(tb => new List<XYZ>() { tb.GetEndPoint(0), tb.GetEndPoint(1) })
                 .ToList();

            List<int> lstBasePointIndex = new List<int>();

            Lifting(
                project_doc,
                ref allPointList,
                lstLinePossibleIntersections,
                ref lstBasePointIndex,
                true,
                slabTriangles,
                view);

            RtreeManager rtreeManager = new RtreeManager();
            // Built from the points after Lifting, so the Z check in HasNearbyPoint compares each
            // line's own Z against the lifted value.
            RTree<XYZ> flatTreeAllLines = rtreeManager.CreateFlatRTreeFromPoints(allPointList, 0.001);


            List<Line> FiteredLines = new List<Line>();

            //add line with xyz of tree result
            foreach (var l in glassMonitorClone)
            {
                if (HasNearbyPoint(
                    l.GetEndPoint(0),
                    flatTreeAllLines)
                    && HasNearbyPoint(
                        l.GetEndPoint(1),
                        flatTreeAllLines))
                {
                    FiteredLines.Add(l);
                }
            }

            return FiteredLines;
        }

        /// <summary>
        /// The query point is projected to XY and searched with a 0.001-tolerance rectangle. The
        /// hit closest to the projected point is chosen. Returns false when there is no hit,
        /// otherwise true only if that hit's Z is within the fixed tolerance of the unprojected
        /// point's Z.
        /// </summary>
        bool HasNearbyPoint(
     XYZ a_p_XYZ,
     RTree<XYZ> a_p_flattreeOfxyZ_lst)
        {
            XYZ xYZ = GeometryHelpers.ProjectToXY(a_p_XYZ);
            RtreeManager elementRtreeManager2 = new RtreeManager();


            Rectangle R_xyz = elementRtreeManager2.GetRectangle(xYZ, 0.001);

            IList<XYZ> lst_xyz = a_p_flattreeOfxyZ_lst.Intersects(R_xyz);

            var FindDistanceFromAttachedLevelXYZ = lst_xyz.OrderBy(f => f.DistanceTo(xYZ)).FirstOrDefault();

            if (FindDistanceFromAttachedLevelXYZ==null)
            {
                return false;
            }
            else
            {

                return Math.Abs(FindDistanceFromAttachedLevelXYZ.Z - a_p_XYZ.Z) < 0.016404199475065617;
            }
        }


        /// <summary>
        /// Delegates to EditorWithSSEFControl, passing the version checker's flag on whether the
        /// editor is disposable; result may be changed through the ref.
        /// </summary>
        void AddPointsWithEditor( Element element, List<XYZ> points, bool isDrawingNeeded, ref Result result)
        {
            EditorWithSSEFControl editorWithSSEFControl = new EditorWithSSEFControl();
            //add points
            editorWithSSEFControl.AddPoints(element, points,isDrawingNeeded, ref result, versionChecker.IsSlabShapeEditorDisposable);
        }

        /// <summary>
        /// For each point, finds the lines whose flat boxes touch its 0.001 rectangle and computes
        /// the matching point on each line with FindZForLine. When that point differs from the
        /// input at 5 digits, the line is split there into two segments via Get2SLFrom3Points. A
        /// point equal to its line point adds nothing. A line touched by several points is split
        /// separately for each one.
        /// </summary>
        List<LineSegment> CopyTriangles(
    List<XYZ> lst_p_XYZ,
    List<Line> linesInterected)
        {
            XYZ xyz;
            RtreeManager elementRtreeManager3 = new RtreeManager();
            RTree<Line> rTreePossLine = elementRtreeManager3.GetFlatTreeFromLines(linesInterected, 0.001);


            var CombinedIntersectionFilteredLines = new List<LineSegment>();

            //use XYZ get one element nearby, using RTree to indentify FilterLines.
            foreach (XYZ pnt in lst_p_XYZ)
            {
                Rectangle R_xyz = elementRtreeManager3.GetRectangle(GeometryHelpers.ProjectToXY(pnt), 0.001);

                var searchedLines = rTreePossLine.Intersects(R_xyz).ToList();

                foreach (Line l in searchedLines)
                {
                    xyz = FindZForLine(l, pnt);

                    bool hasNoBeEqualFormer = GeometryHelpers.AreEqualIn3D(pnt, xyz, 5);

                    if (!hasNoBeEqualFormer)
                    {

                        //generate first interection between xyz of element and the element itself
                        List<LineSegment> firstCombined = Get2SLFrom3Points(
                            l.GetEndPoint(0),
                            xyz,
                            l.GetEndPoint(1));


                        CombinedIntersectionFilteredLines.AddRange(firstCombined);


                    }
                }
            }

            return CombinedIntersectionFilteredLines;
        }

        private void SaveDimensions(List<ElementId> elementIds)
        {
            dimensionCopier.Save(elementIds);
        }

        private void RestoreDimensions(List<ElementId> elementIds)
        {
            // Restoring changes the model, so it runs in its own transaction that is started and
            // committed here; no other transaction on the document may be open.
            using (Transaction transaction = new Transaction(document))
            {
                transaction.Start(StringDecoder.fb(-1035158958));
                dimensionCopier.Restore(elementIds);
                transaction.Commit();
            }
        }

        private bool NeedsMessage(Element element)
        {
            return new CompoundStructureManager().IsMessageNeeded(element);
        }

        /// <summary>
        /// Builds a new CompoundStructureManager per call; no state is kept between calls.
        /// </summary>
        private double GetLayerOffset(AlignFaceItem.AlignFaceType alignFaceType, Element element)
        {
            return new CompoundStructureManager().GetStructuralLayerOffset(element, alignFaceType);
        }

        private void InsertSplitLines(Document doc, clElmnt element, IList<Line> lines)
        {
            // Skips the inserter when there are no lines.
            if (lines.Any())
            {
                new SplitLinesInserter().Insert(doc, element, lines);
            }
        }

        private void AddPointsToElement(clElmnt element, frmProgress progress, List<XYZ> points)
        {
            // The bulk path is used only when the version checker allows plural adding; otherwise
            // points are drawn individually.
            if (versionChecker.IsPluralAddingAvailable)
            {
                AddPointsViaPlural(element, progress, points);
                return;
            }

            AddPointsOneByOne(element, progress, points);
        }

        private void AddPointsViaPlural(clElmnt element, frmProgress progress, List<XYZ> points)
        {
            // Merges points closer than 1e-05 before the bulk add; nothing is sent if none remain.
            IList<XYZ> distinctPoints = new RtreeXYZComparer().InitialiseAndDistinct(points, 1e-05, true);

            if (distinctPoints.Any())
            {
                AddPointsWithRetry(element.slabShapeEditor, (List<XYZ>)distinctPoints, progress);
            }
        }

        /// <summary>
        /// Tries a single bulk AddPoints. On success it advances progress by the original count and
        /// leaves the loop at the final break. On failure it reads the failing index from the
        /// exception message, draws that point alone, and retries with the points after it.
        /// Example: 10 points failing at index 3 → DrawPoint(points[3]), then retry with indices
        /// 4–9 (6 points). The loop stops if no index is found or the failing point is the last
        /// one.
        /// </summary>
        private void AddPointsWithRetry(SlabShapeEditor slabShapeEditor, List<XYZ> points, frmProgress progress)
        {
            int count = points.Count;

            while (CollectionHelper.HasItems(points))
            {
                try
                {
                    // Checked before each attempt, so a cancel stops later retries but not a call
                    // already running.
                    if (commandResult == Result.Cancelled)
                    {
                        break;
                    }

                    slabShapeEditor.AddPoints(points);
                    progress.prbAddPoints.Increment(count);
                    // Pumps the Windows Forms message loop so the progress form repaints and can
                    // register a cancel.
                    System.Windows.Forms.Application.DoEvents();
                }
                catch (Exception exception)
                {
                    int index = ParseErrorIndex(exception.Message);

                    if (index.Equals(-1))
                    {
                        break;
                    }

                    if (index + 1 > points.Count - 1)
                    {
                        break;
                    }

                    slabShapeEditor.DrawPoint(points[index]);
                    points = points.GetRange(index + 1, points.Count - index - 1);
                    continue;
                }

                break;
            }
        }

        /// <summary>
        /// Splits the message on spaces, finds the marker word and parses the word after it as an
        /// invariant-culture integer. Returns -1 when the marker is missing, is the last word, or
        /// is followed by a non-number. Example: words [..., marker, "3", ...] give 3.
        /// </summary>
        private int ParseErrorIndex(string message)
        {
            List<string> words = message.Split(' ').ToList();

            string marker = words.FirstOrDefault(w => w.Equals(StringDecoder.fb(-1035157966)));

            if (marker == null)
            {
                return -1;
            }

            int nextIndex = words.IndexOf(marker) + 1;

            if (nextIndex > words.Count - 1)
            {
                return -1;
            }

            int index;
            if (!int.TryParse(words[nextIndex], NumberStyles.Any, CultureInfo.InvariantCulture, out index))
            {
                return -1;
            }

            return index;
        }

        /// <summary>
        /// Draws points in list order, one step of progress each, and returns at once on cancel,
        /// leaving the rest undrawn.
        /// </summary>
        private void AddPointsOneByOne(clElmnt element, frmProgress progress, List<XYZ> points)
        {
            foreach (XYZ point in points)
            {
                if (commandResult == Result.Cancelled)
                {
                    return;
                }

                element.slabShapeEditor.DrawPoint(point);
                progress.prbAddPoints.Increment(1);
                System.Windows.Forms.Application.DoEvents();
            }
        }

        /// <summary>
        /// Toposolids are checked first through filtersFactory. The rest match on the exact runtime
        /// type, so subclasses do not fall into a base-type branch; FootPrintRoof derives from
        /// RoofBase and therefore needs its own branch. Any other type gets 0.
        /// </summary>
        private double GetThickness(Element floor)
        {
            if (filtersFactory.IsToposolid(floor))
            {

                return GetToposolidThickness(floor);
            }

            System.Type type = floor.GetType();

            if (type == typeof(Floor))
            {
                return floor.get_Parameter((BuiltInParameter)(-1001900)).AsDouble();
            }

            if (type == typeof(RoofBase))
            {
                return floor.get_Parameter((BuiltInParameter)(-1001601)).AsDouble();
            }

            if (type == typeof(FootPrintRoof))
            {
                return floor.get_Parameter((BuiltInParameter)(-1001601)).AsDouble();
            }

            return 0d;

        }

        /// <summary>
        /// Reads one built-in parameter by its numeric id; a missing parameter is not handled here.
        /// </summary>
        private double GetToposolidThickness(Element element)
        {
            Parameter parameter1 = element.get_Parameter((BuiltInParameter)(-1155254));
            return parameter1.AsDouble();
        }

        /// <summary>
        /// Tries the GetSlabShapeEditor method first, then the SlabShapeEditor property. Returns
        /// null when the element has neither or both return null.
        /// </summary>
        private Autodesk.Revit.DB.SlabShapeEditor GetSlabShapeEditor3(
      Element element)
        {
            Autodesk.Revit.DB.SlabShapeEditor shapeEditorFromMethod = FindSlabShapeEditorMethod(element);

            if (shapeEditorFromMethod != null)
            {
                return shapeEditorFromMethod;
            }

            Autodesk.Revit.DB.SlabShapeEditor shapeEditorFromProperty = FindSlabShapeEditorProperty(element);

            return shapeEditorFromProperty;
        }

        private Autodesk.Revit.DB.SlabShapeEditor FindSlabShapeEditorMethod(Element element)
        {
            System.Type type = element.GetType();
            // A missing method gives null through the ?. call instead of an exception.
            MethodInfo method = type.GetMethod("GetSlabShapeEditor", BindingFlags.Instance | BindingFlags.Public);
            return (Autodesk.Revit.DB.SlabShapeEditor)method?.Invoke(element, null);
        }


        private Autodesk.Revit.DB.SlabShapeEditor FindSlabShapeEditorProperty(
            Element element)
        {
            PropertyInfo getInstancePropertiesList = element.GetType().GetProperty("SlabShapeEditor", BindingFlags.Instance | BindingFlags.Public);
            // Calls the property getter only when the property exists; otherwise null.
            object shapeEditorFromRefGetMethod = getInstancePropertiesList != null ? getInstancePropertiesList.GetMethod.Invoke(element, null) : null;
            return (Autodesk.Revit.DB.SlabShapeEditor)shapeEditorFromRefGetMethod;
        }

        /// <summary>
        /// Direct cast, so a non-Toposolid element throws InvalidCastException.
        /// </summary>
        private Autodesk.Revit.DB.SlabShapeEditor GetToposolidEditor(
            Element element)
        {
            Autodesk.Revit.DB.SlabShapeEditor slabShapeEditorOfToposolid = ((Autodesk.Revit.DB.Toposolid)element).GetSlabShapeEditor();

            return slabShapeEditorOfToposolid;
        }

        /// <summary>
        /// Sets the shared fields every other helper reads and resets isRunning. Both the document
        /// and the dimension copier come from the active UI document.
        /// </summary>
        private void Initialise(UIApplication a_p_uiapp)
        {
            document = a_p_uiapp.ActiveUIDocument.Document;
            filtersFactory = new FiltersFactory(a_p_uiapp);
            versionChecker = new VersionChecker(a_p_uiapp);
            isRunning = false;
            dimensionCopier = new Common.DimensionCopierNS.DimensionCopier(a_p_uiapp.ActiveUIDocument.Document);
        }

         /// <summary>
         /// Builds segments from the lines and the dictionary keys, splits them at lstpnt, and
         /// appends them to the result. Endpoints equal to a key are replaced by its mapped value,
         /// using the same default XYZ equality that the dictionary uses. Because of the filters,
         /// the ref list is reassigned, so the caller receives a new list.
         /// </summary>
         void MergeSegments(Document a_p_doc, List<Line> lst_p_Line, List<XYZ> lstpnt, ref List<LineSegment> SL_lst_p_result, Dictionary<XYZ, XYZ> dic_p_xyz_xyz)
        {
            Dictionary<XYZ, XYZ> _dic_p_xyz_xyz = dic_p_xyz_xyz;
            List<XYZ> _lst_p_xyzInFlattenapp = _dic_p_xyz_xyz.Select(aaa => aaa.Key).ToList();
            List<LineSegment> lst_p_allSL = BuildSegmentsFromCurvesAndPoints(lst_p_Line, _lst_p_xyzInFlattenapp, a_p_doc);

            SplitSegmentsAtPoints(ref lst_p_allSL, lstpnt);

            SL_lst_p_result.AddRange(lst_p_allSL.ToList());

            for (int j = 0; j <= SL_lst_p_result.Count - 1; j++)
            {
                if (_lst_p_xyzInFlattenapp.Contains(SL_lst_p_result[j].Start))
                {

                    SL_lst_p_result[j].Start = dic_p_xyz_xyz[SL_lst_p_result[j].Start];
                }
                if (_lst_p_xyzInFlattenapp.Contains(SL_lst_p_result[j].xyEnd))
                {
                    SL_lst_p_result[j].xyEnd = dic_p_xyz_xyz[SL_lst_p_result[j].xyEnd];
                }
            }

            // The zero-length and distinct filters run only with more than one segment. The length
            // filter still applies to a single one: one segment of length 0 passes the first two
            // checks but is removed here, since 0 is not greater than 1.
            if (SL_lst_p_result.Count > 1)
            {
                //has no space inside
                SL_lst_p_result = SL_lst_p_result.Where(sl => !GeometryHelpers.AreEqualIn3D(sl.Start, sl.xyEnd, 5)).ToList();
            }

            if (SL_lst_p_result.Count > 1)
            {
                //distinct lines
                SL_lst_p_result = SL_lst_p_result.Distinct(new SLComparer()).ToList();
            }

            if (SL_lst_p_result.Count >= 1)
            {
                //long enough
                SL_lst_p_result = SL_lst_p_result.Where(sl => sl.Start.DistanceTo(sl.xyEnd) > 1).ToList();
            }
        }
    }
}
