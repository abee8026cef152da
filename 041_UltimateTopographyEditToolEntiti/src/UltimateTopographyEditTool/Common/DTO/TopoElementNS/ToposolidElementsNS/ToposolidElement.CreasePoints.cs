/*
 * Handles crease lines and topo points on a wrapped Revit toposolid. User-drawn creases are read
 * from the slab shape editor and turned into bounded lines. Line ends are matched to slab shape
 * vertices, and one vertex per crease is picked for deletion. Points are looked up in
 * _topoPointsCollector; missing ones are built by _topoPointsFactory, and some paths register them
 * back in the collector. Element deletion runs in its own Revit transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.Extensions;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS.TopoPointsFactoryNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointsCollectorNS;

namespace UltimateTopographyEditTool.Common.DTO.TopoElementNS.ToposolidElementsNS
{
    /// <summary>
    /// Обертывает дефолтный топоповерхностный Revit-элемент, 
    /// являющийся структурно тождественным топоподложке, 
    /// но отличающийся обработкой точек ISlabShape. 
    /// Возможен подъем опорных вершин Toposolid для ряда операций
    /// </summary>
    internal partial class ToposolidElement : ITopoElement
    {
        /// <summary>
        /// Subscribers are stored in the eps delegate field, so handlers added here are the ones
        /// raised with the changed vertex positions.
        /// </summary>
        public event Action<IList<XYZ>> VerticesChanged
        {
            add { eps += value; }
            remove { eps -= value; }
        }

        public void DeleteElem(Document document)
        {
            // An invalid element is skipped silently, with no transaction opened.
            if (!IsElemValid())
                return;

            // Revit only allows Document.Delete inside a started transaction; the using block
            // disposes it after the commit.
            using (Transaction transaction = new Transaction(document))
            {
                transaction.Start("Elem delete");
                document.Delete(_id);
                transaction.Commit();
            }
        }

        /// <summary>
        /// For each crease it picks at most one vertex, preferring an isolated one and otherwise
        /// taking the first end. A crease is skipped if either of its ends was already picked.
        /// Example: crease A-B picks B, then crease B-C is skipped because B is in the set.
        /// </summary>
        private IList<ITopoPoint> CollectPointsToDeleteFromCreases(IList<Line> creases)
        {
            var res = new List<ITopoPoint>();
            using (var editor = InitPointsTree())
            {
                HashSet<SlabShapeVertex> vertices = new HashSet<SlabShapeVertex>();
                foreach (var crease in creases)
                {
                    IList<SlabShapeVertex> foundVertices = GetSlabVertexesForLine(crease);
                    // Creases where fewer than two ends match a slab vertex are ignored entirely.
                    if (foundVertices.Count == 2)
                    {
                        if (!foundVertices.Any(t => vertices.Contains(t)))
                        {
                            SlabShapeVertex foundVert = foundVertices.FirstOrDefault(t => t.IsIsolated) 
                                                        ?? foundVertices.FirstOrDefault();
                            vertices.Add(foundVert);
                        }
                    }
                }
                // Each picked vertex position is converted through the factory; the editor from
                // InitPointsTree stays open until this conversion is done.
                res = vertices.Select(v => _topoPointsFactory.GetTopoPointByGeom(Document, v.Position) as ITopoPoint).ToList();
            }
            return res;
        }

        /// <summary>
        /// Поиск вершин на Toposolid в по концам прямой
        /// </summary>
        /// <param name="line">Прямая, концы которой лежат на точках</param>
        /// <returns>Возможно две вершины</returns>
        private IList<SlabShapeVertex> GetSlabVertexesForLine(Line line)
        {
            // Both end points go through GetSlabVertex, and unmatched ends are dropped, so the
            // list holds zero, one or two vertices.
            var vertices = Enumerable.Range(0, 2).Select(line.GetEndPoint).Select(GetSlabVertex);
            var res = vertices.Where(x => x != null).ToList();

            return res;
        }
        /// <summary>
        /// Получение пользовательских линий излома в виде отрезков
        /// </summary>
        /// <returns>Список отрезков</returns>
        private IList<Line> GetUserDefinedCreasesAsCurves()
        {
            using (var edit = _topoSolid.GetSlabShapeEditor())
            {
                Enable(edit);

                // Only UserDrawn creases are kept; null curves and curves that MakeLine rejects
                // are filtered out.
                var result = edit.SlabShapeCreases.Cast<SlabShapeCrease>()
                                 .Where(x => x.CreaseType.Equals(SlabShapeCreaseType.UserDrawn))
                                 .Select(s => s.GetCurve())
                                 .Where(x => x != null)
                                 .Select(curve => MakeLine(curve))
                                 .Where(x => x != null)
                                 .ToList();
                return result;
            }
        }

        private Line MakeLine(Curve curve)
        {
            var endPoints = Enumerable.Range(0, 2).Select(curve.GetEndPoint).ToList();
            // Ends closer than 1e-6 give null instead of a line, and the caller's null filter
            // removes them.
            if (endPoints[0].DistanceTo(endPoints[1]) < 1e-6)
                return null;
            return Line.CreateBound(endPoints[0], endPoints[1]);
        }


        /// <summary>
        /// A point gets a new topo point only when no slab vertex is found at it and the collector
        /// has none there either.
        /// </summary>
        private void CreateMissedTopoPoints(IList<XYZ> points)
        {
            using (var editor = InitPointsTree())
            {
                foreach (var point in points)
                {
                    if (GetSlabVertex(point) == null)
                    {
                        if (_topoPointsCollector.GetTopoPointByPoint(point) != null)
                            continue;
                        var i = _topoPointsFactory.GetTopoPoint(this, point, true);
                        // Registering each new point right away means a repeated position later in
                        // the list is found by the collector check and not created twice.
                        _topoPointsCollector.Add(new List<ITopoPoint>{i});
                    }
                }
            }
        }
        /// <summary>
        /// Проверить, созданы ли точки для фиксации новых перемычек на Toposolid. Создать при необходимости.
        /// </summary>
        private void CheckAndCreateMissedTopoPointsFromNewCreases(IList<SlabShapeCrease> creases)
        {
            // Both end points of every non-null crease curve are gathered; creases sharing an
            // endpoint yield that position more than once, relying on the collector check below.
            foreach (var point in creases
                                  .Select(s => s.GetCurve())
                                  .Where(x => x != null)
                                  .SelectMany(GetEndPointsFromCurve)
                                  .ToList())
            {
                if (_topoPointsCollector.GetTopoPointByPoint(point) != null)
                    continue;
                var t = _topoPointsFactory.GetTopoPoint(this, point, true);
                _topoPointsCollector.Add(new List<ITopoPoint>{t});
            }
        }
        
        private IList<XYZ> GetEndPointsFromCurve(Curve curve)
        {
            return Enumerable.Range(0, 2).Select(curve.GetEndPoint).ToList();
        }

        private IList<ITopoPoint> GetOrCreateTopoPoints(IList<XYZ> points)
        {
            // Output keeps the input order, with one point per input position.
            return points.Select(GetOrCreateTopoPoint).ToList();
        }

        private ITopoPoint GetOrCreateTopoPoint(XYZ xyz)
        {
            // Unlike the methods above, a point created here is returned but not added to the
            // collector.
            var point = GetTopoPointByPoint(xyz);
            if (point == null)
                point = CreateTopoPointFromPoint(xyz);
            return point;
        }


        private ITopoPoint CreateTopoPointFromPoint(XYZ xyz)
        {
            return _topoPointsFactory.GetTopoPoint(this, xyz, true);
        }

        private ITopoPoint GetTopoPointByPoint(XYZ xyz)
        {
            return _topoPointsCollector.GetTopoPointByPoint(xyz);
        }
    }
}
