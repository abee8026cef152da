/*
 * Deletes points from and adds points to a toposolid's slab shape. Deletion turns the topo points
 * into coordinates, picks a mode for them, and then either edits the current element or rebuilds
 * it. Two ways of choosing that mode are kept: a geometric one based on border, count and
 * proximity tests, and one that asks the slab shape editor for each vertex type. Adding keeps only
 * the points inside the flattened borders and adds them in a single editor call. It starts its own
 * transaction only when the document is not already modifiable, and it retries after failures by
 * reading the failing index from the exception message.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.IsPointInsideDefinerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Tools;
using System.Linq;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CreaseManagerNS;

namespace UltimateTopographyEditTool.Common.DTO.TopoElementNS.ToposolidElementsNS
{
    internal partial class ToposolidElement : ITopoElement
    {
        #region Methods

        #region Delete_points

        /// <summary>
        /// Delete points either by modifying the current element or by rebuilding it, depending on the delete mode.
        /// </summary>
        /// <param name="topoPoints"></param>
        /// <returns>True - if delete successfully. False - otherwise</returns>
        protected bool DeleteTopoPointsByModifyCurrentOrCreateNew(IList<ITopoPoint> topoPoints)
        {
            // Null entries are skipped, so the coordinate list can be shorter than the input.
            IList<XYZ> points = GetPointsFromTopoPoints(topoPoints);

            PreviewCreationMode deletePointsMode = GetDeletePointsModeMain(points);

            switch (deletePointsMode)
            {
                case PreviewCreationMode.CreateCopiedOrModify:
                    return DeletePointsByModify(points);
                case PreviewCreationMode.CreateNew:
                    return DeletePointsByRebuild(points);
                default:
                    // Any mode other than the two handled values throws.
                    throw new ArgumentOutOfRangeException();
            }
        }

        private PreviewCreationMode GetDeletePointsModeMain(IList<XYZ> points)
        {
            return DeleteCreationModeMethod(points);
        }

        protected PreviewCreationMode GetDeletePointsMode(IList<XYZ> points)
        {
            (IList<XYZ> innerPoints, IList<XYZ> borderPoints) = SortPoints(points);
            IList<XYZ> currentPoints = GetPoints();
            // A rebuild is chosen when any point lies on the border, the element has three or
            // fewer points, 100 or more inner points are deleted, or an inner point is close to
            // the border. For example, deleting two inner points far from the edges of a ten-point
            // solid gives the modify mode.
            if (borderPoints.Any() ||
                currentPoints.Count <= 3 ||
                innerPoints.Count >= 100 ||
                AreThereAnyPointsCloseToBorder(innerPoints))
            {
                return PreviewCreationMode.CreateNew;
            }
            else
            {
                return PreviewCreationMode.CreateCopiedOrModify;
            }
        }

        protected PreviewCreationMode GetDeletePointsModeWithDeleteAPI(IList<XYZ> points)
        {
            // The editor stays open only while vertices are looked up. The first point that
            // matches an Edge vertex forces a rebuild, and points with no matching vertex are
            // ignored.
            using (SlabShapeEditor slabShapeEditor = InitPointsTree())
            {
                foreach (var point in points)
                {
                    var slabVertex = GetSlabVertex(point);
                    if (slabVertex != null && 
                        slabVertex.VertexType.Equals(SlabShapeVertexType.Edge))
                    {
                        return PreviewCreationMode.CreateNew;
                    }
                }
            }
            return PreviewCreationMode.CreateCopiedOrModify;
        }

        /// <summary>
        /// Returns the points whose deletion the editor refused. Points with no matching vertex are
        /// neither deleted nor returned, and an invalid element gives an empty list without opening
        /// a transaction.
        /// </summary>
        private IList<XYZ> DeleteInnerPointsWithAPI(IList<XYZ> innerPoints)
        {
            var returnPoints = new List<XYZ>();
            if (!IsElemValid()) return returnPoints;
            using (Transaction transaction = new Transaction(Document))
            {
                SetFailurePreprocessorForTransaction(transaction);
                transaction.Start(TransactionName.Unknown);
                using (SlabShapeEditor slabShapeEditor = InitPointsTree())
                {
                    foreach (var innerXyz in innerPoints)
                    {
                        var slabVertex = GetSlabVertex(innerXyz);
                        if (slabVertex != null)
                        {
                            if (!slabShapeEditor.DeletePoint(slabVertex))
                            {
                                returnPoints.Add(innerXyz);
                            }
                        }
                    }
                }

                transaction.Commit();
            }

            return returnPoints;
        }

        private IList<XYZ> GetPointsFromTopoPoints(IList<ITopoPoint> topoPoints)
        {
            return topoPoints
                .Where(x => x != null)
                .Select(s => s.XYZPoint)
                .ToList();
        }
        #endregion

        #region Add_points

        /// <summary>
        /// Default method. Try to create points inside
        /// </summary>
        /// <param name="xyzes"></param>
        /// <returns>XYZes that not added, because are outside the borders</returns>
        protected IList<XYZ> TryToAddPointsInsidePlural(IList<XYZ> xyzes)
        {
            // Empty input returns at once, so no transaction or editor is created.
            if (!xyzes.Any()) return new List<XYZ>();
            IList<XYZ> pointsInsideFlatBorders = GetPointsInsideFlatBorders(xyzes);
            // Points rejected by the inside test are reported as not added.
            List<XYZ> notAddedPoints = xyzes.Except(pointsInsideFlatBorders).ToList();
            using (Transaction t = new Transaction(Document))
            {
                // When the caller already has a transaction open, this one is neither started nor
                // committed, so the changes join the caller's transaction.
                bool wasTransactionStarted = Document.IsModifiable;
                SetFailurePreprocessorForTransaction(t);
                if (!wasTransactionStarted)
                {
                    t.Start(TransactionName.Unknown);
                }

                using (SlabShapeEditor slabShapeEditor = _topoSolid.GetSlabShapeEditor())
                {
                    Enable(slabShapeEditor);
                    // Points refused by the editor are appended after the ones rejected by the
                    // border test.
                    notAddedPoints.AddRange(AddPluralPointsWithTryCatch(slabShapeEditor, pointsInsideFlatBorders));
                }

                if (!wasTransactionStarted)
                {
                    t.Commit();
                }

                return notAddedPoints;
            }
        }

        private IList<XYZ> AddPluralPointsWithTryCatch(SlabShapeEditor slabShapeEditor, IList<XYZ> xyzes)
        {
            if (!xyzes.Any()) return new List<XYZ>();
            var returnPoints = new List<XYZ>();
            var working = xyzes.ToList();
            // Each failed attempt drops the point at the reported index and everything before it,
            // then retries with the rest. For example, with five points and "Index: 2" in the
            // message, point 2 is reported and the next attempt uses points 3 and 4.
            while (working.Any())
            {
                try
                {
                    slabShapeEditor.AddPoints(working);
                    break;
                }
                catch (Exception ex)
                {
                    int? index = GetIndexFromException(ex.Message);
                    if (index == null)
                    {
                        // Without a readable index, every remaining point is reported as not
                        // added.
                        returnPoints.AddRange(working);
                        return returnPoints;
                    }
                    returnPoints.Add(working[index.Value]);
                    // When the failing point was the last one, nothing is left to retry.
                    if (index + 1 > working.Count - 1)
                    {
                        return returnPoints;
                    }

                    working = working.GetRange(index.Value + 1,
                        working.Count - 1 - (index.Value + 1) + 1);
                    continue;
                }
            }
            return returnPoints;
        }

        private int? GetIndexFromException(string message)
        {
            // The message is split on spaces, and the token after "Index:" is parsed. For example,
            // "... Index: 7 ..." gives 7.
            var list = message.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
                .ToList();
            string indexString = list.FirstOrDefault(x => x.Equals("Index:"));
            if (indexString == null) return null;
            int i = list.IndexOf(indexString) + 1;
            // Null is returned when "Index:" is the last token or the token after it is not an
            // integer.
            if (i > list.Count - 1) return null;

            if (!int.TryParse(list[i], out var index))
                return null;
            return index;
        }

        private IList<XYZ> GetPointsInsideFlatBorders(IList<XYZ> points)
        {
            IList<IList<Curve>> bordersList = GetCurveBorders();
            IEnumerable<Curve> curveBorders = bordersList.SelectMany(s => s);
            // Border curves from all loops are flattened, and any curve that cannot be flattened
            // is dropped before the inside-or-on-border test.
            List<Curve> flatCurves = curveBorders
                .Select(s => s.FlatCurve()!)
                .Where(x => x != null!)
                .ToList();
            return _isPointInsideDefiner.GetPointsInsideOrOnBorderWithPointChangeElevation(points, flatCurves);
        }
        #endregion

        #endregion

        #region No_unit_tests

        /// <summary>
        /// Looks up the topo point at the vertex's position.
        /// </summary>
        private ITopoPoint GetTopoPointByVertex(SlabShapeVertex s)
        {
            return GetTopoPointByPoint(s.Position);
        }
        #endregion
    }
}
