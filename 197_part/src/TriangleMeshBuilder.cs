/*
 * Turns one 3D triangle into DirectContext3D vertex and index lists for a shared buffer. The
 * constructor copies the triangle's three corner points. BuildFromSchema either asks an
 * EnvRangeSchema to split them into coloured point groups or keeps them as one uncoloured group.
 * It then emits each group's points as coloured vertices and gives each group an index triangle
 * counted from the base index. SetBaseIndex renumbers those triangles when the block moves.
 * BuildFromSchema must run before SetBaseIndex, GetVertices or GetIndices.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.DirectContext3D;
using CGALDotNetGeometry.Shapes;
using ColorAnalyseCommonSchemas.Entities.RevitWindowsNS.AnalysWindowNS.MVVM.ViewModel;

internal sealed class TriangleMeshBuilder
{
    /// <summary>
    /// Position of this builder's first vertex in the shared vertex buffer.
    /// </summary>
    private int _index0;

    private readonly List<XYZ> _points;

    private List<VertexPositionColored> _v;

    private List<IndexTriangle> _i;

    /// <summary>
    /// Надо ли синхронизировать "-0" и "+0"
    /// </summary>
    private readonly bool _isSyn;

    public TriangleMeshBuilder(Triangle3d triangle, int index, bool isSync)
    {
        _isSyn = isSync;

        _index0 = index;

        _points = Enumerable.Range(0, 3)
            .Select(i => triangle[i])
            .Select(e => e.Vec3)
            .ToList();
    }

    public void BuildFromSchema(EnvRangeSchema range)
    {
        var pointsWithColor = GetPointsWithColor(range);

        _v = pointsWithColor
            .SelectMany(GetVerticesColored)
            .ToList();

        _i = pointsWithColor
            .Select(GetIndexes)
            .ToList();
    }

    private IList<PointsWithColor> GetPointsWithColor(EnvRangeSchema range)
    {
        return _isSyn
            ? range.GetPointsWithColor(_points)
            : new List<PointsWithColor>()
            {
                new(_points, null)
            };
    }

    /// <summary>
    /// Group i gets vertices base+3i, base+3i+1 and base+3i+2; e.g. base 30 and i 1 give 33, 34,
    /// 35, which matches three vertices emitted per group in the same order.
    /// </summary>
    private IndexTriangle GetIndexes(PointsWithColor _, int i)
    {
        // 0 1 2 - 0
        // 3 4 5 - 1
        // 6 7 8 - 2

        return new IndexTriangle(_index0 + 3 * i, _index0 + 3 * i + 1, _index0 + 3 * i + 2);
    }

    private IList<VertexPositionColored> GetVerticesColored(PointsWithColor pc)
    {
        // Uncoloured groups are drawn light grey (240, 240, 240) with transparency 127; schema
        // colours are used as given with transparency 0.
        var color = pc.Color is null
            ? new ColorWithTransparency(240, 240, 240, 127)
            : new ColorWithTransparency((uint) pc.Color.Red, (uint) pc.Color.Green, (uint) pc.Color.Blue, 0);

        return pc.Points
            .Select(p => new VertexPositionColored(p, color))
            .ToList();
    }

    /// <summary>
    /// Uses the same 3i offsets as GetIndexes; _i is null until BuildFromSchema has run, and an
    /// unchanged base returns at once.
    /// </summary>
    public void SetBaseIndex(int index_0)
    {
        if (_index0 == index_0) return;

        _index0 = index_0;

        for (var i = 0; i < _i.Count; i++)
        {
            var indexTriangle = _i[i];
            indexTriangle.Index0 = index_0 + 3 * i;
            indexTriangle.Index1 = index_0 + 3 * i + 1;
            indexTriangle.Index2 = index_0 + 3 * i + 2;
        }
    }

    public IList<VertexPositionColored> GetVertices() => _v;

    public IList<IndexTriangle> GetIndices() => _i;

    public bool UsesRangeSchema() => _isSyn;
}
