#region

using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using RTree;
using CurveMesh = Autodesk.Revit.DB.Mesh;
using UltimateTopographyEditTool.Common.Compareres;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoBordersDefinerNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

#endregion

/// <inheritdoc />
internal sealed class TopoBordersAnalyser : ITopoBordersAnalyser
{
    /// <summary>
    /// Vertices closer than 1e-05 count as one point, so a degenerate triangle gives fewer than
    /// three sides.
    /// </summary>
    private XYZComparer xyzComparer = new XYZComparer(1e-05);
    private const double compareTolerance = 0.001;

    public System.Collections.Generic.IList<System.Collections.Generic.List<Line>> GetBorders(
        TopographySurface relatedTopography)
    {
        // Null when the geometry holds no Mesh, and GetMeshEdges would then fail on it.
        var mesh = GetTopographyMesh(relatedTopography);
        return BuildBorderLoops(mesh);
    }

    public System.Collections.Generic.IList<System.Collections.Generic.List<Line>> BuildBorderLoops(CurveMesh mesh)
    {
        var allMeshBordersRaw = GetMeshEdges(mesh);
        // Edges shared by two triangles, or lying along a longer edge, are dropped here, so what
        // remains is the outer boundary of the mesh.
        var distinctBorders = GetDistinctBorders(allMeshBordersRaw);
        var result = GetFormattedBorders(distinctBorders.Cast<Curve>().ToList())
            .Select(GetFormattedBorder)
            .ToList()
            .Select(o => o.Select(i => (Line)i)
                .ToList())
            .ToList();
        return result;
    }

    private CurveMesh GetTopographyMesh(TopographySurface topography)
    {
        var geometryObjects = topography.get_Geometry(new Options()).FirstOrDefault(i => i is CurveMesh);
        return geometryObjects as CurveMesh;
    }

    private System.Collections.Generic.IList<Line> GetMeshEdges(CurveMesh mesh)
    {
        var result = Enumerable.Range(0, mesh.NumTriangles)
            .Select(mesh.get_Triangle)
            .SelectMany(GetTriangleCurves)
            .ToList();
        return result;
    }

    /// <summary>
    ///     Получает стороны триугольника в представлении линий
    /// </summary>
    /// <param name="triangle"> Треугольник </param>
    /// <returns> Возвращает линии, которые описывают стороны триугольника </returns>
    private System.Collections.Generic.IEnumerable<Line> GetTriangleCurves(MeshTriangle triangle)
    {
        var points = Enumerable.Range(0, 3)
            .Select(triangle.get_Vertex)
            .ToList();

        // After merging, two points give two opposite lines over the same segment and one point
        // gives none.
        points = points.Distinct(xyzComparer).ToList();
        var lines = new System.Collections.Generic.List<Line>();
        for (int i = 0; i < points.Count; i++)
        {
            //Если это последняя точка, то берем нулевой индекс
            var secondIndex = i == points.Count - 1 ? 0 : i + 1;

            // Line.CreateBound throws when the two points are closer than Revit's shortest curve
            // length; such sides are skipped silently.
            try
            {
                var line = Line.CreateBound(points[i], points[secondIndex]);
                lines.Add(line);
            }
            catch (Exception e)
            {
            }
        }

        return lines;
    }


    /// <summary>
    /// Each edge is kept only if no earlier edge overlaps it, and any earlier edges it overlaps are
    /// removed from the result. An edge shared by two triangles therefore disappears altogether.
    /// </summary>
    private System.Collections.Generic.IList<Line> GetDistinctBorders(System.Collections.Generic.IList<Line> borders)
    {
        var tree = new RTree<Line>();
        var allUniqBorders = new System.Collections.Generic.List<Line>();
        foreach (var border in borders)
        {
            var borderTreeRectangle = GetRectangle(border);
            var matchedBorders = tree
                .Intersects(borderTreeRectangle)
                .ToList()
                .Where(o => HasSiblingCurve(border, o))
                .ToList();
            // Except also removes duplicates that are already in the list by reference, but the
            // list never holds the same Line twice.
            allUniqBorders = allUniqBorders.Except(matchedBorders).ToList();

            if (!matchedBorders.Any())
            {
                allUniqBorders.Add(border);
            }

            // Every edge goes into the tree, even a removed one, so a third edge on the same
            // segment is still compared with both earlier edges.
            tree.Add(borderTreeRectangle, border);
        }

        return allUniqBorders;
    }

    /// <summary>
    ///     Проверяет, содержит ли учасок, перекрытие другого участка хотя бы в одной точке, при том,
    ///     что участок обладает большей длиной.
    ///     Использует эту информацию, для того, что бы узнать, какие участки имеет смысл исключать при
    ///     их полном перекрытии меньшими участками
    ///     Таким образом из рассмотрения удаляются плотно подогнанные и вложенные друг в друга участки
    /// </summary>
    /// <param name="firstLine">Первый рассматриваемый участок</param>
    /// <param name="secondLine">Второй рассматриваемый участок</param>
    /// <returns>Если меньший участок лежит на большем, то функция вернет истину, иначе ложь</returns>
    private bool HasSiblingCurve(Line firstLine, Line secondLine)
    {
        // When the lengths are equal the second line counts as greater, so Except always leaves
        // exactly one smaller line.
        var greaterLine = (firstLine.Length > secondLine.Length) ? firstLine : secondLine;
        var smallerLines = new System.Collections.Generic.List<Line>() { firstLine, secondLine };
        var smallerLine = smallerLines.Except(new System.Collections.Generic.List<Line>() { greaterLine }).First();
        var points = Enumerable.Range(0, 2)
            .Select(smallerLine.GetEndPoint)
            .ToList();
        // Both ends of the shorter line must lie within 0.001 of the longer one. Partial overlaps
        // therefore do not count.
        var result = points.All(i => greaterLine.Distance(i) < compareTolerance);
        return result;
    }

    private Rectangle GetRectangle(Line line)
    {
        var points = Enumerable.Range(0, 2)
            .Select(line.GetEndPoint)
            .ToList();

        var minX = points.Min(p => p.X) - compareTolerance;
        var maxX = points.Max(p => p.X) + compareTolerance;
        var minY = points.Min(p => p.Y) - compareTolerance;
        var maxY = points.Max(p => p.Y) + compareTolerance;
        var minZ = points.Min(p => p.Z) - compareTolerance;
        var maxZ = points.Max(p => p.Z) + compareTolerance;
        // The coordinates are cast to float for the RTree, so precision is lost far from the
        // origin. The 0.001 padding keeps boxes of lines that touch overlapping.
        return new Rectangle((float)minX, (float)minY, (float)maxX, (float)maxY, (float)minZ, (float)maxZ);
    }

    /// <summary>
    ///     Рассматривает список линий ребер мешевого представления и разбивает ребра на контура для последующего использования
    /// </summary>
    private System.Collections.Generic.IList<System.Collections.Generic.IList<Curve>> GetFormattedBorders(System.Collections.Generic.IList<Curve> allMeshBordersRaw)
    {
        //Создаем новый тип списка, что бы быстро убирать все линии из набора
        var linesToSeek = new System.Collections.Generic.HashSet<Curve>(allMeshBordersRaw);
        const double tolerance = 0.1;

        var allUniqueBorders = new System.Collections.Generic.List<System.Collections.Generic.IList<Curve>>();
        var currentBorderLines = new System.Collections.Generic.List<Curve>();
        var tree = GetBorderTree(allMeshBordersRaw.ToList(), tolerance);

        // Throws on an empty list, which happens when the mesh has no usable edges.
        currentBorderLines.Add(allMeshBordersRaw.First());
        linesToSeek.Remove(allMeshBordersRaw.First());
        while (linesToSeek.Count > 0)
        {
            var point = currentBorderLines.Last().GetEndPoint(1);
            // A search box of 0.003 around the open end gives candidates. An exact match within
            // 1e-6 then decides, so a gap larger than that ends the loop.
            var selectionRectangle = GetRectangle(new System.Collections.Generic.List<XYZ> { point }, 0.003);
            var allMatchedCurves = tree
                .Intersects(selectionRectangle)
                .Where(linesToSeek.Contains)
                .ToList();

            var match = allMatchedCurves.FirstOrDefault(i => i.GetEndPoint(0).DistanceTo(point) < 1e-6);
            if (match != null)
            {
                currentBorderLines.Add(match);
                linesToSeek.Remove(match);
                continue;
            }

            match = allMatchedCurves.FirstOrDefault(i => i.GetEndPoint(1).DistanceTo(point) < 1e-6);
            if (match != null)
            {
                // The curve is reversed so that every loop keeps one direction, end-to-start.
                currentBorderLines.Add(match.CreateReversed());
                linesToSeek.Remove(match);
                continue;
            }

            point = currentBorderLines.First().GetEndPoint(0);

            selectionRectangle = GetRectangle(new System.Collections.Generic.List<XYZ> { point }, 0.003);
            allMatchedCurves = tree
                .Intersects(selectionRectangle)
                .Where(linesToSeek.Contains)
                .ToList();

            match = allMatchedCurves.FirstOrDefault(i => i.GetEndPoint(1).DistanceTo(point) < 1e-6);
            if (match != null)
            {
                // Curves inserted at the head must end at the current start point.
                currentBorderLines.Insert(0, match);
                linesToSeek.Remove(match);
                continue;
            }

            match = allMatchedCurves.FirstOrDefault(i => i.GetEndPoint(0).DistanceTo(point) < 1e-6);
            if (match != null)
            {
                currentBorderLines.Insert(0, match.CreateReversed());
                linesToSeek.Remove(match);
                continue;
            }

            allUniqueBorders.Add(currentBorderLines);
            currentBorderLines = new System.Collections.Generic.List<Curve>();
            Curve rValue = linesToSeek.First();
            currentBorderLines.Add(rValue);
            linesToSeek.Remove(rValue);
        }

        // The last loop is added after the loop ends, so with a single edge the result is one loop
        // of one curve.
        allUniqueBorders.Add(currentBorderLines);
        return allUniqueBorders;
    }

    /// <summary>
    ///     Создает RTree дерево с привязкой к линиям, по сути создает квадратные сетки для
    ///     линий с пересчитаными по отрезку координатам и радиусу.
    /// </summary>
    /// <param name="allMeshBordersRaw">Линии из мешевого представления</param>
    /// <param name="tolerance">Радиус, для того, что бы сделать поиск более удачным </param>
    private RTree<Curve> GetBorderTree(System.Collections.Generic.List<Curve> allMeshBordersRaw, double tolerance)
    {
        var tree = new RTree<Curve>();
        foreach (var line in allMeshBordersRaw)
        {
            var rectangle = GetRectangle(line, tolerance);
            tree.Add(rectangle, line);
        }
        
        return tree;
    }

    private Rectangle GetRectangle(Curve curve, double tolerance)
    {
        // Tessellate gives the two end points for a line, so the box covers the whole curve plus
        // the tolerance.
        return GetRectangle(curve.Tessellate(), tolerance);
    }

    private static Rectangle GetRectangle(System.Collections.Generic.IList<XYZ> points, double tolerance)
    {
        var minX = points.Min(p => p.X) - tolerance;
        var maxX = points.Max(p => p.X) + tolerance;
        var minY = points.Min(p => p.Y) - tolerance;
        var maxY = points.Max(p => p.Y) + tolerance;
        var minZ = points.Min(p => p.Z) - tolerance;
        var maxZ = points.Max(p => p.Z) + tolerance;
        return new Rectangle((float)minX, (float)minY, (float)maxX, (float)maxY, (float)minZ, (float)maxZ);
    }

    private System.Collections.Generic.List<Curve> GetFormattedBorder(System.Collections.Generic.IList<Curve> border)
    {
        border = RepairBorderGaps(border);
        return border.ToList();
    }

    /// <summary>
    ///     Выравнивает контура, которые были изменены ннеобратимым образом
    /// </summary>
    /// <param name="border">Линии контура</param>
    private System.Collections.Generic.List<Curve> RepairBorderGaps(System.Collections.Generic.IList<Curve> sourceBorder)
    {
        var border = new System.Collections.Generic.List<Curve>(sourceBorder);
        //Проходимся по всем линиям
        for (int i = 0; i < border.Count; i++)
        {
            var currCurve = border[i];
            var currPoint = currCurve.GetEndPoint(1);

            int secondIndex = i == border.Count - 1 ? 0 : i + 1;
            var nextLine = border[secondIndex];
            var nextStartPoint = nextLine.GetEndPoint(0);

            if (nextStartPoint.DistanceTo(currPoint) < 1e-05)
            {
                continue;
            }

            // Throws when the new line would be shorter than Revit's minimum length, for example
            // when the next curve begins near this curve's start.
            var line = Line.CreateBound(currCurve.GetEndPoint(0), nextStartPoint);
            border[i] = line;
        }

        return border;
    }
}
