using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed partial class LineTriangleGrouper : ITriangleRelation
{
    private Document _doc;

    public LineTriangleGrouper()
    {

    }

    #region Body

    /// <summary>
    /// Every line produced from the triangles is grouped by geometric equality, and each group that
    /// passes the filter must meet the triangle condition. With no triangles the result is true,
    /// because All over an empty sequence is true.
    /// </summary>
    public bool IsConnected(Document doc,
        IList<ITriangle> selectedElementTriangles)
    {
        SetDocument(doc);

        // Each triangle contributes several tuples, one per line, so a line shared by two
        // triangles ends up in a single group holding both.
        var gropedPoints = ConvertTrianglesToTupleAndGroup(selectedElementTriangles)
            .GroupBy(x => x.line, new RevitLineComparer())
            .Where(x => GetTrueCondition(x))
            .All(g => GetConditionWtihTriangleBoolean(g));

        return gropedPoints;
    }

    private void SetDocument(Document doc)
    {
        this._doc = doc;
    }

    /// <summary>
    /// The list is flattened once, so each (line, triangle) pair is enumerated once before
    /// grouping.
    /// </summary>
    private IList<(IRevitLine line, ITriangle tri)> ConvertTrianglesToTupleAndGroup(IList<ITriangle> selectedElementTriangles)
    {
        return selectedElementTriangles
            .SelectMany(tri => GetLines(tri))
            .ToList();
    }

    /// <summary>The triangle's edges, each with the triangle.</summary>
    private static IEnumerable<(IRevitLine line, ITriangle tri)> GetLines(ITriangle triangle)
    {
        return triangle.Borders.Select(line => (line, triangle));
    }

    /// <summary>An edge that more than one triangle has.</summary>
    private static bool GetTrueCondition(IGrouping<IRevitLine, (IRevitLine line, ITriangle tri)> group)
    {
        return group.Count() > 1;
    }

    /// <summary>A shared edge joins two triangles, no more.</summary>
    private static bool GetConditionWtihTriangleBoolean(IGrouping<IRevitLine, (IRevitLine line, ITriangle tri)> group)
    {
        return group.Select(x => x.tri).Distinct().Count() == 2;
    }

    #endregion
}
