/*
 * Deletes points from and adds points to a Revit toposolid's slab shape; for deletion it chooses
 * between editing the current surface and rebuilding it. Deletion turns the topo points into
 * coordinates, gets a PreviewCreationMode from DeleteCreationModeMethod and passes the points to
 * the modify or rebuild routine. Two candidate mode rules are defined here: one weighs point
 * counts and closeness to the outline, the other checks slab vertex types. Addition sends only
 * points inside or on the flattened outline to the SlabShapeEditor within a transaction, and
 * returns the points that were outside or rejected. Rejected points are found by reading a list
 * position out of the host's exception text and retrying the points after it.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CreaseManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Properties;
using UltimateTopographyEditTool.Tools;

namespace UltimateTopographyEditTool.Common.DTO.TopoElementNS.ToposolidElementsNS
{
    internal partial class ToposolidElement : ITopoElement
    {
        /// <summary>
        /// Null topo points are dropped before the mode is chosen, and any mode other than Modify
        /// or Rebuild throws ArgumentOutOfRangeException.
        /// </summary>
        protected bool DeleteTopoPointsByModifyCurrentOrCreateNew(IList<ITopoPoint> topoPoints)
        //этот метод сам определяет каким образом удалить точки и производит расчет и удаляет точки
        {
            var points = GetPointsFromTopoPoints(topoPoints);

            var deleteMode = GetDeletePointsModeMain(points);
            switch (deleteMode)
            {
                case PreviewCreationMode.Modify:
                    return DeletePointsByModify(points);
                case PreviewCreationMode.Rebuild:
                    return DeletePointsByRebuild(points);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private PreviewCreationMode GetDeletePointsModeMain(IList<XYZ> points)
        {
            // The whole choice is delegated to DeleteCreationModeMethod.
            return DeleteCreationModeMethod(points);
        }

        /// <summary>
        /// Modify is returned only when all points are inner, none is close to the border, fewer
        /// than NewPointsThreshHold are being deleted and the surface holds more than
        /// CurrentPointsThreshHold points; every other case rebuilds. For example, with thresholds
        /// of 50 and 100, deleting 10 inner points from a 500-point surface modifies, while
        /// deleting 60 rebuilds.
        /// </summary>
        protected PreviewCreationMode GetDeletePointsMode(IList<XYZ> points)
        //функция определяет, по какому сценарию лучше всего удалять точки
        {
            var sortedPoints = SortPoints(points);
            var innerPoints = sortedPoints.Item1;
            var outerPoints = sortedPoints.Item2;

        var topoPoints = GetPoints();

        if (!outerPoints.Any())
        {
        if (!AreThereAnyPointsCloseToBorder(innerPoints))
        {
        if (innerPoints.Count >= NewPointsThreshHold)
        {
        return PreviewCreationMode.Rebuild;
        }
        // This compares the surface's current point count, not the number of points being deleted.
        if (topoPoints.Count > CurrentPointsThreshHold)
        {
        return PreviewCreationMode.Modify;
        }
        }
        }

            return PreviewCreationMode.Rebuild;
        }

        /// <summary>
        /// Returns Rebuild at the first point whose slab vertex is an Edge vertex. Points without a
        /// matching vertex are skipped, so an empty list, or one with no matches, gives Modify.
        /// </summary>
        protected PreviewCreationMode GetDeletePointsModeWithDeleteAPI(IList<XYZ> points)
        {
            using var tree = InitPointsTree();

            foreach (var point in points)
            {
                var vertex = GetSlabVertex(point);
                if (vertex == null)
                {
                    continue;
                }

                if (vertex.VertexType.Equals(SlabShapeVertexType.Edge))
                {
                    return PreviewCreationMode.Rebuild;
                }
            }

            return PreviewCreationMode.Modify;
        }

        /// <summary>
        /// Returns the inner points for which tree.DeletePoint reported false. Points without a
        /// matching slab vertex are skipped and not returned, and an invalid element returns an
        /// empty list without starting a transaction.
        /// </summary>
        private IList<XYZ> DeleteInnerPointsWithAPI(IList<XYZ> innerPoints)
        {
            var pointsWithFewNeighbours = new List<XYZ>();

            if (!IsElemValid())
            {
                return pointsWithFewNeighbours;
            }

            // Unlike TryToAddPointsInsidePlural, which checks Document.IsModifiable first, this
            // starts its transaction unconditionally.
            using (var tranGroup = new Transaction(Document))
            {
                SetFailurePreprocessorForTransaction(tranGroup);

                tranGroup.Start("DeletePointsInTopography");
                using (var tree = InitPointsTree())
                {
                    foreach (var innerPoint in innerPoints)
                    {
                        var vertex = GetSlabVertex(innerPoint);
                        if (vertex == null) continue;

                        if (!tree.DeletePoint(vertex))
                        {
                            pointsWithFewNeighbours.Add(innerPoint);
                        }
                    }
                }

                tranGroup.Commit();
            }


            return pointsWithFewNeighbours;
        }


        /// <summary>
        /// Because null entries are dropped, the result can be shorter than the input and its
        /// positions need not match the input's.
        /// </summary>
        private IList<XYZ> GetPointsFromTopoPoints(IList<ITopoPoint> topoPoints)
        {
            return topoPoints.Where(x => x != null).Select(s => s.XYZPoint).ToList();
        }

        /// <summary>
        /// An empty input returns an empty list without touching the document. Otherwise the result
        /// combines the points outside the outline with those the editor rejected.
        /// </summary>
        protected IList<XYZ> TryToAddPointsInsidePlural(IList<XYZ> xyzes)
        {
            if (!xyzes.Any())
            {
                return new List<XYZ>();
            }
            var points = GetPointsInsideFlatBorders(xyzes);
            
            // Except keeps the input points that the inside test did not return, and as a set
            // operation it also drops duplicates among them.
            var result = xyzes.Except(points).ToList();

            using (var trans = new Transaction(Document))
            {
                // A transaction is started and committed only when none is open. Inside a caller's
                // transaction, the edits join that transaction and committing is left to the
                // caller.
                var isInTransaction = Document.IsModifiable;
                SetFailurePreprocessorForTransaction(trans);
                if (!isInTransaction)
                {
                    trans.Start("TryToAddPointsInside");
                }

                using (var tree = _topoSolid.GetSlabShapeEditor())
                {
                    Enable(tree);

                    // Only the points found inside the outline are sent to the editor here.
                    var pointsWithOutException = AddPluralPointsWithTryCatch(tree, points);

                    result.AddRange(pointsWithOutException);
                }
                if (!isInTransaction)
                {
                    trans.Commit();
                }
            }


            return result;
        }

        /// <summary>
        /// Adds the whole remaining list in one call; on failure it records the rejected point and
        /// retries only the points after it. Trace: with five points and a message naming position
        /// 2, point 2 is recorded and GetRange(3, 2) retries points 3 and 4, while points 0 and 1
        /// are neither retried nor reported.
        /// </summary>
        private IList<XYZ> AddPluralPointsWithTryCatch(SlabShapeEditor slabShapeEditor, IList<XYZ> xyzes)
        {
            if (!xyzes.Any())
            {
                return new List<XYZ>();
            }
            var worker = xyzes.ToList();
            var pointsWithOutException = new List<XYZ>();
            while (worker.Any())
            {
                try
                {
                    slabShapeEditor.AddPoints(worker);
                }
                catch (Exception e)
                {
                    // The host message names the rejected point's position in the list passed to
                    // AddPoints. If no position can be read from it, the loop stops and the points
                    // still waiting are returned as not added.
                    var index = GetIndexFromException(e.Message);
                    if (index == null)
                    {
                        pointsWithOutException.AddRange(worker);
                        return pointsWithOutException;
                    }

                    pointsWithOutException.Add(worker[index.Value]);

                    // When the rejected point was the last one, nothing remains to retry.
                    if (index.Value + 1 > worker.Count - 1)
                    {
                        return pointsWithOutException;
                    }

                    // The count reduces to worker.Count - index - 1, which covers everything after
                    // the rejected point.
                    worker = worker.GetRange(index.Value + 1, worker.Count - 1 -(index.Value + 1) + 1);


                    continue;
                }

                // Reached only when AddPoints succeeds for the current list.
                break;
            }


            return pointsWithOutException;
        }


        /// <summary>
        /// Splits the message on spaces and parses the word right after the first word exactly
        /// equal to "ray". Returns null if no such word exists, if it is the last word, or if the
        /// next word is not a plain integer. For example, the words "ray" then "4" give 4, but "4,"
        /// fails the parse and gives null.
        /// </summary>
        private int? GetIndexFromException(string message)
        {
            var messageWords = message.Split(' ').Select(x => x.Trim()).ToList();
            var firstWordForCheck = messageWords.FirstOrDefault(x => x.Equals("ray"));

            //если слово не содержится вернем нулл, простая проверка
            if (firstWordForCheck == null)
            {
                return null;
            }

            //если слово содержится, то берем след слово и пробуем получить из него число. тоже проверка на корректность формата ошибки
            var indexOfFirstWord = messageWords.IndexOf(firstWordForCheck);

            var indexWord = indexOfFirstWord + 1;

            if (indexWord > messageWords.Count - 1)
            {
                return null;
            }

            if (!int.TryParse(messageWords[indexWord], out var index))
            {
                return null;
            }


            return index;
        }


        /// <summary>
        /// Flattens the nested border collections into one list and passes each curve through
        /// GeomUtils.FlatCurve, dropping null results. _isPointInsideDefiner then selects the
        /// points inside or on those curves.
        /// </summary>
        private IList<XYZ> GetPointsInsideFlatBorders(IList<XYZ> points)
        {
            var borders = GetCurveBorders();

            var curves = borders.SelectMany(s => s).Select(s => GeomUtils.FlatCurve(s)).Where(x => x != null).ToList();

            return _isPointInsideDefiner.GetPointsInsideOrOnBorderWithPointChangeElevation(points, curves);
        }
    }
}
