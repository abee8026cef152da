/*
 * Holds one split line: a start point, its host Boundary, a list of two further points and an Id
 * set after construction; ContainsStartOf tells whether another line's start is one of this line's
 * two points.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class SplitLine2
{
    private readonly XYZ _startPoint;
    private readonly Boundary _host;
    private readonly IList<XYZ> _points;

    public SplitLine2(XYZ startPoint, XYZ firstPoint, XYZ secondPoint, Boundary host)
    {
        _startPoint = startPoint;
        _host = host;
        // The start point is not in this list, so ContainsStartOf never matches another line's
        // start against it.
        _points = new List<XYZ> { firstPoint, secondPoint };
    }

    public XYZ GetStartPoint()
    {
        return _startPoint;
    }

    public Boundary GetHost()
    {
        return _host;
    }

    public IList<XYZ> GetPoints()
    {
        return _points;
    }

    public int Id { get; private set; }

    public bool ContainsStartOf(SplitLine2 other)
    {
        return GetPoints().Contains(other.GetStartPoint());
    }

    public void SetId(int id)
    {
        Id = id;
    }
}
