/*
 * Finds the bounded edges that lie between two triangles facing the same way. Triangle borders are
 * grouped with the reference comparer. A lookup from each border to its owning triangle then lets
 * each group be checked: both triangles must pass IsRevitNormalOrtho and have matching
 * inverse-transform Z axes. One line from each passing group is returned.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed class BorderLineExtractor : IEdgeExtractor
{
    Document _doc;

    public IList<Line> ExtractEdges(Document doc, IList<ITriangle> triangles) {
        SetDocument(doc);
        var borderToTriangleTable = BuildBorderToTriangleTable(triangles);
        var borders = GroupSharedBorders(triangles);
        return SelectBorderLines(borders, borderToTriangleTable);
    }
    void SetDocument(Document x) => _doc = x;

    IList<Line> SelectBorderLines(IList<IGrouping<IRevitLine, IRevitLine>> borders, Dictionary<IRevitLine, ITriangle> table) =>
        borders
        .Where(x => IsFlatSharedBorder(x, table))
        .Select(x => x.First())
        .Select(x => x.Line)
        .Where(x => x.IsBound)
        .ToList();

    bool IsFlatSharedBorder(IGrouping<IRevitLine, IRevitLine> x, Dictionary<IRevitLine, ITriangle> table) {
        // Triangles that fail IsRevitNormalOrtho drop out here, so a single such triangle leaves
        // fewer than two and the edge is rejected.
        var triangles = x.Select(line => table[line]).Where(tr => tr.IsRevitNormalOrtho()).ToList();
        if (triangles.Count != 2)
            return false;
        // The two Z axes must agree within a tolerance of 0.01 for the edge to count as flat.
        return triangles[0].TransformInversed.BasisZ.AreCoincident(triangles[1].TransformInversed.BasisZ, 0.01);
    }

    IList<IGrouping<IRevitLine, IRevitLine>> GroupSharedBorders(IList<ITriangle> x) {
        // A border owned by only one triangle, or by more than two, is discarded.
        return x
            .SelectMany(tr => tr.Borders)
            .GroupBy(line => line, new RevitLineComparer())
            .Where(group => group.Count() == 2)
            .ToList();
    }

    Dictionary<IRevitLine, ITriangle> BuildBorderToTriangleTable(IList<ITriangle> x) =>
         x
        .SelectMany(GetBorderPairs)
        .ToDictionary(pair => (IRevitLine)pair.Item1, pair => pair.Item2);

    IList<(EnvLine, ITriangle)> GetBorderPairs(ITriangle x) =>
        x
        .Borders
        .Select(y => ((EnvLine)y, x))
        .ToList();
}

internal sealed class RevitLineComparer : IEqualityComparer<IRevitLine>
{
    public bool Equals(IRevitLine x, IRevitLine y) {
        // A null first argument never matches, so null borders are never grouped together.
        if (x == null)
            return false;
        return x.AreSameByReference(y);
    }

    public int GetHashCode(IRevitLine x) {
        return x.Hash;
    }
}
