/*
 * Builds a planar subdivision from envelope lines and triangulates its enclosed empty areas. Each
 * added line's end points become SweepPointState nodes, which are found in or added to a
 * point-keyed dictionary and inserted into a tree reached from _root. The line is then traced
 * through the EdgeNode cells between its ends, and the cells it crosses are merged into one.
 * _removeList holds the current set of cells and is shared by every step. BuildTriangles and
 * ApplyToFaces read the state built by the AddEnvelopeLine calls: the first classifies cells as
 * Inside or Outside and triangulates contours or loops, and the second writes segments for each
 * cell.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;

using Triangle = ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces.ITriangle;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

sealed partial class TriangleBuilder
{
    private SplitNode _root;
    private readonly Autodesk.Revit.DB.Document _doc;
    private readonly double _resultingTopElevation;
    private readonly double _resultingBottomElevation;
    /// <summary>
    /// Maps each end point already seen to its node, so a point shared by several lines is inserted
    /// once.
    /// </summary>
    private readonly Dictionary<EnvPoint, SweepPointState> _closedKeyCells =
        new Dictionary<EnvPoint, SweepPointState>();

    /// <summary>
    /// Current cells of the subdivision: cells enter when created by splits or merges and leave
    /// when replaced, and every later pass iterates this set.
    /// </summary>
    private readonly HashSet<EdgeNode> _removeList = new HashSet<EdgeNode>();
    /// <summary>
    /// Lines exactly as given, kept for chaining contours in BuildTriangles.
    /// </summary>
    private readonly IList<EnvLine> _bordersPlusLines = new List<EnvLine>();

    public TriangleBuilder(Autodesk.Revit.DB.Document doc, double resultingTopElevation, double resultingBottomElevation)
    {
        _doc = doc;
        _resultingTopElevation = resultingTopElevation;
        _resultingBottomElevation = resultingBottomElevation;
    }

    public void AddEnvelopeLine(EnvLine line)
    {
        _bordersPlusLines.Add(line);
        var (v1, v2) = AreConvertTwoPointsInNewLine(line);

        var keyCell1 = CreateOrGetKeyCell(v1);
        var keyCell2 = CreateOrGetKeyCell(v2);
        // The traced line runs between the stored reference points, so a point reused from an
        // earlier line keeps the earlier instance.
        var newLine = new EnvLine(keyCell1.ReferencePoint, keyCell2.ReferencePoint);
        var cellsFromOldNodes = CreateCellsFromOldNodes(keyCell1, keyCell2, newLine);
        AddCells(new ItemDeque(cellsFromOldNodes));
    }

    public void ApplyToFaces()
    {
        foreach (var cell in _removeList)
        {
            // Every current cell, enclosed or not, creates its labelled segments between the two
            // stored elevations.
            cell.CreateLabelledSegments(_doc, _resultingTopElevation, _resultingBottomElevation);
        }
    }

    private void AddCells(ItemDeque treeNodesAndCells)
    {
        var node1 = treeNodesAndCells.GetFirst();
        var node2 = treeNodesAndCells.GetLast();

        // The merged cell takes its start node from the first collected cell and its end node from
        // the last, and both of its lines from the first.
        var cell = new EdgeNode
        {
            startNode = node1.startNode,
            endNode = node2.endNode,

            // ReSharper disable once PossibleNullReferenceException
            endLine = node1.endLine,
            startLine = node1.startLine
        };

        var cells = treeNodesAndCells.ToList();
        // Cells being merged leave the set before the merged cell enters it, so _removeList never
        // holds both.
        foreach (var item in cells)
        {
            _removeList.Remove(item);
        }

        _removeList.Add(cell);

        foreach (var item in cells)
        {
            // Each neighbor of a merged cell is redirected to the new cell and recorded as its
            // neighbor, so links that pointed at a merged cell now point at the new one.
            foreach (var fl1 in item.neighbors)
            {
                fl1.ReplaceNeighbor(item, cell);
                cell.neighbors.Add(fl1);
            }
        }
    }

    private IList<EdgeNode> CreateCellsFromOldNodes(SweepPointState k1, SweepPointState k2, EnvLine newLine)
    {
        var items = new List<EdgeNode>();

        var currentKeyCell = k1;

        // Walks from the upper end node towards the lower one; each step descends from the current
        // node's left neighbor to a leaf cell, lets it process the line, and continues from that
        // cell's end node.
        while (currentKeyCell != k2)
        {
            var keyCell = currentKeyCell.InterpolateAtReferenceY(newLine);
            SplitNode bottomAvlLeaf = currentKeyCell.leftNeighbor;
            while (true)
            {
                if (bottomAvlLeaf is EdgeNode node)
                {
                    currentKeyCell = node.endNode;

                    node.ProcessLine(newLine, null, null, items, _removeList);
                    break;
                }

                // Inner nodes choose the next branch by the interpolated point and the line's
                // direction.
                bottomAvlLeaf = bottomAvlLeaf.FindNeighborFor(keyCell, newLine.Direction);
            }
        }

        return items;
    }

    /// <summary>
    ///     Создает нужный порядок ключевых точек для новой линии, возвращает два ключевых Узла (Node)
    /// </summary>
    private (EnvPoint, EnvPoint)
        AreConvertTwoPointsInNewLine(EnvLine line)
    {
        var points = new[] { line.StartPoint, line.EndPoint };

        // Ключевая точка - является самой верхней
        var currentPointKeyCell = FindKeyPoint(points);

        // Точка окончания линии
        var finishKeyPoint = ReferenceEquals(currentPointKeyCell, line.StartPoint) ? line.EndPoint : line.StartPoint;
        return (currentPointKeyCell, finishKeyPoint);
    }

    private EnvPoint FindKeyPoint(EnvPoint[] points)
    {
        // Если Y одинаковая, то берём крайнюю по X.
        if (Math.Abs(points[0].Y - points[1].Y) > 0.000001)
        {
            // For example (0,5) and (3,2) give (0,5); (1,4) and (6,4) have equal Y within 0.000001
            // and give (6,4).
            return points[0].Y > points[1].Y
                ? points[0]
                : points[1];
        }

        return points[0].X > points[1].X ? points[0] : points[1];
    }

    /// <summary>
    /// Returns the stored node for a point, or creates one, records it and inserts it into the
    /// tree.
    /// </summary>
    private SweepPointState CreateOrGetKeyCell(EnvPoint point)
    {
        var keyCell = TryGetKeyPoint(point);

        if (keyCell != null)
        {
            return keyCell;
        }

        // Не требуется определять пустую ли точку
        var newKeyCell = new SweepPointState(point);

        CreateOrGetKeyCell(point, newKeyCell);

        // The first point becomes the root with two fresh boundary cells, one starting and one
        // ending at it, both added to _removeList.
        if (IsEmptyCape())
        {
            _root = newKeyCell;
            newKeyCell.leftNeighbor = new EdgeNode
            {
                startNode = newKeyCell
            };
            newKeyCell.rightNeighbor = new EdgeNode
            {
                endNode = newKeyCell
            };
            newKeyCell.leftNeighbor.neighbors.Add(newKeyCell);
            newKeyCell.rightNeighbor.neighbors.Add(newKeyCell);

            _removeList.Add(newKeyCell.leftNeighbor as EdgeNode);
            _removeList.Add(newKeyCell.rightNeighbor as EdgeNode);

            return newKeyCell;
        }

        // Otherwise the search descends from the root until it reaches a leaf cell, which is split
        // around the new node.
        SplitNode bottomAvlLeaf = _root;

        while (true)
        {
            if (bottomAvlLeaf is EdgeNode node)
            {
                node.SplitWithNode(newKeyCell, _removeList);
                break;
            }

            bottomAvlLeaf = bottomAvlLeaf.FindNeighborFor(point, null);
        }

        return newKeyCell;
    }

    private bool IsEmptyCape()
    {
        return _root == null;
    }

    /// <summary>
    ///     Получить и добавить (если не найден) узел НИЗКОУРОВНЕВОЙ АВЛ ссылающийся на точку
    /// </summary>
    private void CreateOrGetKeyCell(EnvPoint point, SweepPointState bottomAvlLeaf)
    {
        // Dictionary.Add throws on a repeated key; callers reach here only after TryGetKeyPoint
        // found no entry.
        _closedKeyCells.Add(point, bottomAvlLeaf);
    }

    private SweepPointState TryGetKeyPoint(EnvPoint point)
    {
        return !_closedKeyCells.ContainsKey(point) ? null : _closedKeyCells[point];
    }

    /// <summary>
    ///     Create triangles from empty area
    /// </summary>
    /// <returns>Triangles</returns>
    public IList<Triangle> BuildTriangles()
    {
        var treeNodes = FindEmptyTriangleNodes();
        // uniqLines holds the non-null start lines of the enclosed cells; when there are none, the
        // envelope lines alone are chained into contours.
        IList<EnvLine> uniqLines = GetNotFilledLines(treeNodes);
        var triangulator = new EarClippingTriangulator(_doc);

        // Если наша область полностью заполнена линиями
        if (!uniqLines.Any())
        {
            var grouper = new GeometryHelpers();
            // Lines are chained into closed contours, and each contour is oriented. Every line is
            // then converted with its clockwise flag before ear clipping.
            var groupConturs = grouper.ChainLines(_bordersPlusLines.Cast<IRevitLine>().ToList())
                .Select(conture => grouper.OrientContour(conture))
                .Select(conture => conture.Select(x =>
                {
                    var item = x.Line.Dto(x.IsClockwise);
                    return item;
                }).ToList()).ToList();

            return groupConturs.SelectMany(x => triangulator.TriangulateLines(x)).ToList();
        }

        // Сливаем в один массив линии, которые основали область и линии добавленные в середине
        var mergedLines = _bordersPlusLines.Concat(uniqLines).ToList();
        // Loops are built over the envelope lines together with uniqLines, and segments are taken
        // starting from uniqLines.
        var sts = new SurfaceLoopBuilder(_doc, mergedLines.Cast<IRevitLine>().ToList(), false);

        IList<ConnectedLine> rootConturs = sts.GetSegments(uniqLines.Cast<IRevitLine>().ToList());

        var trirs = sts.GetLinesWithEnvPointList(rootConturs).ToList().SelectMany(x => triangulator.TriangulateLines(x)).ToList();
        return trirs;
    }

    private IList<EnvLine> GetNotFilledLines(EdgeNode[] treeNodes)
    {
        return treeNodes.Select(x => x.startLine).Where(x => x != null).ToList();
    }

    private EdgeNode[] FindEmptyTriangleNodes()
    {
        // Cells missing either line are marked Outside first, so the filter below rejects them
        // without traversal.
        SetElse();

        // Where is evaluated lazily by ToArray, so statuses set while testing one cell already
        // apply when later cells are tested.
        var cells = _removeList.Where(ResultOrClosedTriangle).ToArray();

        return cells;
    }

    private void SetElse()
    {
        foreach (var item in _removeList)
        {
            if (item.startLine == null || item.endLine == null)
            {
                item.Status = Model.EdgeStatus.Outside;
            }
        }
    }

    /// <summary>
    ///     Пустая ячейка ограничена стенами
    /// </summary>
    /// <param name="triangleRoot"></param>
    /// <returns></returns>
    private bool ResultOrClosedTriangle(EdgeNode triangleRoot)
    {
        switch (triangleRoot.Status)
        {
            // An Undefined cell is resolved by relabelling the chain of cells it collects.
            case Model.EdgeStatus.Undefined:

                var openedTriangle = IsOpenedTriangle(triangleRoot);
                return openedTriangle;
            case Model.EdgeStatus.Inside:

                return true;
            case Model.EdgeStatus.Outside:

                return false;
            default:

                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    ///     Установить колор для ячеек
    /// </summary>
    /// <param name="tt">Стартовая ячейка</param>
    /// <returns>Является ли стартовая ячейка результирующей</returns>
    private bool IsOpenedTriangle(EdgeNode tt)
    {
        // +  Получить и перезадать Status для предыдущих ячеек
        var nodesForClear = new List<EdgeNode>();

        tt.CollectEdges(nodesForClear, Side.Undefined);
        // -- Получить и перезадать Status для предыдущих ячеек

        // Задаем первый Status
        var oldCell = nodesForClear.LastOrDefault().Status;

        // The last collected cell keeps its status and the rest alternate backwards from it: with
        // three cells and the last Outside, index 1 becomes Inside and index 0 Outside.
        for (var i = nodesForClear.Count - 2; i > -1; i--)
        {
            // Задаем Status для предыдущих ячеек
            var cell = nodesForClear[i];
            var s = oldCell == Model.EdgeStatus.Inside ? Model.EdgeStatus.Outside : Model.EdgeStatus.Inside;

            cell.Status = s;
            oldCell = s;
        }

        // The result is the status tt holds after this pass.
        return tt.Status == Model.EdgeStatus.Inside;
    }
}
