/*
 * Reshapes a floor through Revit's SlabShapeEditor, adding points or split lines in the largest
 * batches the editor accepts. Each public call records the document and whether the editor is
 * disposed after every attempt; adding points first shifts the slab by the offset
 * CompoundStructureManager gives for the lowest point. A batch is a prefix of the remaining items,
 * tried in a transaction inside a transaction group whose failures FailurePreprocessorForSSEF
 * watches. The group is assimilated when no slab-shape failure was seen and rolled back otherwise.
 * A binary search over the prefix length finds the largest prefix that works, and the caller moves
 * past it. A result of Cancelled stops the loops between attempts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RTree;
using ShapeByTopography.Entitites.CompoundStructureManagerNS;
using RtreeManager = ShapeByTopography.RtreeManager;

namespace ShapeByTopography
{
    public class EditorWithSSEFControl
    {
        #region public methods

        /// <summary>
        /// Adds the points to the slab's shape: first the slab is lifted to the lowest point, then
        /// the points go in, as many at a time as the editor accepts; a point that the editor refuses
        /// is skipped. Drawing adds them one by one, else they are added together.
        /// </summary>
        public void AddPoints(Element element, List<XYZ> points, bool isDrawingNeeded, ref Result result, bool isSlabShapeEditorDisposable)
        {
            _document = element.Document;
            NeedToDisableSlabShapeEditor = isSlabShapeEditorDisposable;
            // With no points the slab is not moved either.
            if (points.Count == 0)
                return;
            ModificationOfSlabShape(element, points);
            var rest = points.ToList();
            while (rest.Count > 0 && !result.Equals(Result.Cancelled))
            {
                IList<XYZ> added = TryAddPoints(element, rest, !isDrawingNeeded, ref result);
                // Skipping at least one item keeps the loop moving: when no prefix works, the
                // first remaining item is dropped and the search restarts with the rest.
                rest = rest.Skip(Math.Max(added.Count, 1)).ToList();
            }
        }

        /// <summary>
        /// Draws the split lines on the slab's shape, as many at a time as the editor accepts; a line
        /// that the editor refuses is skipped.
        /// </summary>
        public void AddSpliLines(Element element, List<LineSegment> splitLines, ref Result result, bool isSlabShapeEditorDisposable)
        {
            _document = element.Document;
            NeedToDisableSlabShapeEditor = isSlabShapeEditorDisposable;
            var rest = splitLines.ToList();
            while (rest.Count > 0 && !result.Equals(Result.Cancelled))
            {
                IList<LineSegment> added = TryAddSplitLines(element, rest, ref result);
                rest = rest.Skip(Math.Max(added.Count, 1)).ToList();
            }
        }

        #endregion public methods

        #region private methods
        /// <summary>
        /// Both fields are set on every public call and read by the attempt methods below.
        /// </summary>
        private Document _document;

        private bool NeedToDisableSlabShapeEditor;

        /// <summary>
        /// Raises or lowers the slab by the offset that CompoundStructureManager derives from the
        /// lowest point's Z; a null offset leaves the slab as it is.
        /// </summary>
        private void ModificationOfSlabShape(Element slab, IList<XYZ> xyPoints)
        {
            var compoundStructureManager = new CompoundStructureManager();
            double? offsetForPoints = compoundStructureManager.GetOffsetForPoints(slab, xyPoints.Min(aa => aa.Z));
            if (!offsetForPoints.HasValue)
                return;

            using (var t = new Transaction(slab.Document))
            {
                var failurePreprocessor = new FailurePreprocessorForSSEF();
                failurePreprocessor.SetToTran(t);
                t.Start(@"Корректировка положения площадки");
                var p = compoundStructureManager.GetOffsetParameter(slab);
                var startOffsetValue = p.AsDouble();
                var newValue = startOffsetValue + offsetForPoints.Value;
                p.Set(newValue);
                // Regenerates so that the new offset is applied before the editor and its vertices
                // are read.
                _document.Regenerate();
                var baseRlevation = ((Level)_document.GetElement(slab.LevelId)).ProjectElevation + newValue;

                var ssEditor = GetSlabShapeEditor(slab);
                EnableIfNot(ssEditor);
                var vertexes = ssEditor.SlabShapeVertices.OfType<SlabShapeVertex>().ToList();
                foreach (var vertex in vertexes)
                {
                    // Each vertex gets its Z minus the offset, measured from the new base: with
                    // level elevation 0, start offset 0 and offset 2, the base is 2, and a vertex
                    // at Z 2.5 gets 2.5 − 2 − 2 = −1.5.
                    var modificationZ = vertex.Position.Z - offsetForPoints.Value - baseRlevation;
                    ssEditor.ModifySubElement(vertex, modificationZ);
                }

                
                t.Commit();
            }
        }

        /// <summary>
        /// Binary search for the longest prefix that adds cleanly: lowIndex is the largest count
        /// that worked, and highIndex is the smallest count that failed or the failing point index
        /// the editor reported. For 10 points where only the first 6 fit: 10 fails, 5 works, 8
        /// fails (Math.Round rounds 7.5 to 8), 6 works, 7 fails, and the bounds 6 and 7 meet, so
        /// the first 6 are returned.
        /// </summary>
        private IList<XYZ> TryAddPoints(Element slab, List<XYZ> points, bool isLineMode, ref Result result)
        {
            var count = points.Count;
            var lowIndex = 0;
            var highIndex = 0;
            do
            {
                if (result.Equals(Result.Cancelled))
                    return new List<XYZ>();

                var pack = points.GetRange(0, count);
                var (areAdded, failedPointIndex) = TryAddPoints(slab, (IList<XYZ>)pack, isLineMode, ref result);
                if (areAdded)
                    lowIndex = count;
                else
                {
                    highIndex = count;
                    if (failedPointIndex.HasValue)
                        highIndex = failedPointIndex.Value;
                }

                if (lowIndex == points.Count)
                    return pack;
                else
                {
                    // When the bounds are next to each other the search stops. A failed pack gives
                    // back the prefix of the largest count that worked.
                    if (highIndex - lowIndex == 1)
                    {
                        if(areAdded)
                            return pack;
                        else
                            return points.GetRange(0, lowIndex);
                    }
                    else
                        count = (int) Math.Round((double) (highIndex + lowIndex) / 2);
                }
            } while (count != 0);

            // Reached when the bounds average to 0, for example when the first pack fails at
            // reported index 0; nothing is added then.
            return new List<XYZ>();
        }


        /// <summary>
        /// One attempt: the pack goes into the editor inside a transaction nested in a group. A
        /// failing point index from the editor ends the attempt at once as a failure; otherwise
        /// success is judged after commit by whether the preprocessor saw a slab-shape failure.
        /// </summary>
        private (bool areAdded, int? failedPointIndex) TryAddPoints(Element slab, IList<XYZ> points, bool isLineMode,
            ref Result result)
        {
            TransactionGroup transGroup = new TransactionGroup(_document);
            transGroup.Start(@"Пробуем добавить точки контура площадки
");

            var failurePreprocessor = new FailurePreprocessorForSSEF();

            using (Transaction t = new Transaction(_document))
            {
                failurePreprocessor.SetToTran(t);
                t.Start(@"Пробуем добавить точки контура площадки
");

                var ssEditor = GetSlabShapeEditor(slab);
                try
                {
                    EnableIfNot(ssEditor);

                    // AddPoints passes isLineMode as the negation of isDrawingNeeded. In that mode
                    // the whole pack goes in one AddPoints call, which can name the failing index;
                    // otherwise the points are drawn one by one and no index comes back.
                    var failedPointIndex = (isLineMode)
                        ? TryAddPoints(ssEditor, points)
                        : TryAddPoints(ssEditor, points, ref result);

                    if (failedPointIndex.HasValue)
                    {
                        transGroup.Dispose();
                        return (false, failedPointIndex);
                    }

                }
                catch
                {
                    t.RollBack();
                    transGroup.RollBack();
                    transGroup.Dispose();
                    throw;
                }
                finally
                {
                    // The finally block runs on success, failure and exception, so when disposal
                    // is requested the editor is disposed after every attempt and fetched anew the
                    // next time.
                    if (NeedToDisableSlabShapeEditor)
                        DisableSlabShapeEditor(ssEditor);
                }
                t.Commit();
            }

            bool isDone = !failurePreprocessor.IsSlabShapeEditorFailed();

            if (isDone)
                transGroup.Assimilate();
            else
                transGroup.RollBack();

            transGroup.Dispose();

            return (isDone, null);
        }

        private void DisableSlabShapeEditor(SlabShapeEditor ssEditor)
        {
            ssEditor.Dispose();
        }


        private int? TryAddPoints(SlabShapeEditor ssEditor, IList<XYZ> points, bool isLineMode, ref Result result)
        {
            if (isLineMode)
                return TryAddPoints(ssEditor, points);
            else
                return TryAddPoints(ssEditor, points, ref result);
        }

        /// <summary>
        /// Stops drawing at cancellation; it returns null in every case, so the drawing path never
        /// reports a failing index.
        /// </summary>
        private int? TryAddPoints(SlabShapeEditor ssEditor, IList<XYZ> points, ref Result result)
        {
            foreach (var point in points)
            {
                if (result.Equals(Result.Cancelled))
                    return null;

                ssEditor.DrawPoint(point);
            }

            return null;
        }

        private int? TryAddPoints(SlabShapeEditor ssEditor, IList<XYZ> points)
        {
            try
            {
                ssEditor.AddPoints(points);
            }
            catch (Exception e)
            {
                return GetFailedPointIndex(e.Message);
            }

            return null;
        }

        /// <summary>
        /// Reads the failing point index from the exception text: the word after the first exact
        /// Holes token is parsed as an integer. A message with no such token, with Holes as its
        /// last word, or with a non-numeric next word gives null.
        /// </summary>
        private int? GetFailedPointIndex(string failMessage)
        {
            var fails = failMessage.Split(' ').ToList();
            var target = fails.FirstOrDefault(f => f.Equals(@"Holes"));
            if (target == null) return null;
            var index = fails.IndexOf(target) + 1;
            if (index > fails.Count - 1) return null;

            if (int.TryParse(fails[index], out int result))
                return result;
            else
                return null;
        }


        /// <summary>
        /// Enables the editor only when needed and regenerates at once, before its vertices are
        /// read or changed.
        /// </summary>
        private void EnableIfNot(SlabShapeEditor ssEditor)
        {
            if (!ssEditor.IsEnabled)
            {
                ssEditor.Enable();
                _document.Regenerate();
            }
        }

        /// <summary>
        /// Looks the editor up by reflection: first a public instance method GetSlabShapeEditor,
        /// then a public property SlabShapeEditorProperty; it returns null when the element type
        /// has neither.
        /// </summary>
        private SlabShapeEditor GetSlabShapeEditor(Element element)
        {
            var editor = GetSlabShapeEditorFromMethod2022(element);
            return editor ?? GetSlabShapeEditorFromProperty(element);
        }

        private SlabShapeEditor GetSlabShapeEditorFromProperty(Element element)
        {
            var property = element.GetType()
                .GetProperty(@"SlabShapeEditorProperty", BindingFlags.Instance | BindingFlags.Public);

            return (SlabShapeEditor) property?.GetMethod.Invoke(element, null);
        }

        private SlabShapeEditor GetSlabShapeEditorFromMethod2022(Element element)
        {
            var methodInfo = element.GetType().GetMethod("GetSlabShapeEditor", BindingFlags.Instance | BindingFlags.Public);
            return (SlabShapeEditor)methodInfo?.Invoke(element, null);
        }



        /// <summary>
        /// Same prefix search as for points, but with no failing index. When the bounds meet after
        /// a failure, the pack has lowIndex + 1 lines, so dropping its last line gives the longest
        /// working prefix. For 4 lines where 2 fit: 4 fails, 2 works, 3 fails, and the first 2 come
        /// back.
        /// </summary>
        private IList<LineSegment> TryAddSplitLines(Element slab, List<LineSegment> splitLines, ref Result result)
        {
            var count = splitLines.Count;
            var lowIndex = 0;
            var highIndex = 0;
            do
            {
                if (result.Equals(Result.Cancelled))
                    return new List<LineSegment>();

                var pack = splitLines.GetRange(0, count);
                var isDone = TryAddSplitLinesInTransaction(slab, pack, ref result);
                if (isDone)
                    lowIndex = count;
                else
                    highIndex = count;

                if (lowIndex == splitLines.Count)
                    return pack;
                else
                {
                    if (highIndex - lowIndex == 1)
                    {
                        if(isDone)
                            return pack;
                        else
                            return pack.GetRange(0, pack.Count - 1);
                    }
                    else
                        count = (int)Math.Round((double)(highIndex + lowIndex) / 2);
                }
            } while (count != 0);

            return new List<LineSegment>();
        }


        /// <summary>
        /// Runs one pack in the same transaction-and-group scheme as the point attempts; success
        /// depends only on the preprocessor's slab-shape failure flag.
        /// </summary>
        private bool TryAddSplitLinesInTransaction(Element slab, List<LineSegment> splitLines,
            ref Result result)
        {
            TransactionGroup transGroup = new TransactionGroup(_document);
            transGroup.Start(@"Пробуем добавить точки контура площадки
");

            var failurePreprocessor = new FailurePreprocessorForSSEF();

            using (Transaction t = new Transaction(_document))
            {
                failurePreprocessor.SetToTran(t);
                t.Start(@"Пробуем добавить точки контура площадки
");

                var ssEditor = GetSlabShapeEditor(slab);
                try
                {
                    EnableIfNot(ssEditor);
                    TryAddSplitLines(ssEditor, splitLines, ref result);


                }
                catch
                {
                    t.RollBack();
                    transGroup.RollBack();
                    transGroup.Dispose();
                    throw;
                }
                finally
                {
                    if (NeedToDisableSlabShapeEditor)
                        DisableSlabShapeEditor(ssEditor);
                }
                t.Commit();
            }

            bool isDone = !failurePreprocessor.IsSlabShapeEditorFailed();

            if (isDone)
                transGroup.Assimilate();
            else
                transGroup.RollBack();

            transGroup.Dispose();

            return isDone;
        }
        /// <summary>
        /// Each line is drawn between existing slab vertices. The vertices go into a flat R-tree,
        /// and both ends of a line are snapped to the nearest vertex within 0.006 in plan. A line
        /// is skipped when either end finds no vertex or both ends land on the same one.
        /// </summary>
        private void TryAddSplitLines(SlabShapeEditor ssEditor, List<LineSegment> splitLines, ref Result result)
        {
            var vertexesList = ssEditor.SlabShapeVertices.Cast<SlabShapeVertex>().ToList();

            RTree<SlabShapeVertex> rTree = new RtreeManager().CreateFlatRTreeFromSlabVertices(vertexesList, 0.006);
            foreach (var line in splitLines)
            {
                if (result.Equals(Result.Cancelled))
                    return;

                var vBeg = XYZToSlabShapeVertex(line.Start, rTree);
                if (vBeg == null) continue;

                var vEnd = XYZToSlabShapeVertex(line.xyEnd, rTree);
                if (vEnd == null) continue;

                if (!vBeg.Equals(vEnd))
                {
                    ssEditor.DrawSplitLine(vBeg, vEnd);
                }
            }
        }

        public SlabShapeVertex XYZToSlabShapeVertex(XYZ point, RTree<SlabShapeVertex> slabVertexTree)
        {
            var rectFromCenter = new RtreeManager().CreateRectFromCenter(AddZ(point), 0.006);
            var searchPoints = slabVertexTree.Intersects(rectFromCenter).ToList();

            // Z is dropped from both sides, so matching is in plan only. A candidate from the box
            // must also lie strictly closer than 0.006, and the nearest one wins; the result is
            // null when none qualifies.
            var target = searchPoints.Where(a => AddZ(point).DistanceTo(AddZ(a.Position)) < 0.006).OrderBy(a => AddZ(point).DistanceTo(AddZ(a.Position))).FirstOrDefault();

            return target;
        }

        private XYZ AddZ(XYZ xyPoint)
        {
            return new XYZ(xyPoint.X, xyPoint.Y, 0);
        }

        #endregion private methods

    }
}
