/*
 * Immutable holder for three Revit points, stored in the order the constructor receives them, with
 * no null checks.
 */
using Autodesk.Revit.DB;

internal sealed class TriangleVertices
{
    private readonly XYZ first;
    private readonly XYZ second;
    private readonly XYZ third;

    public TriangleVertices(XYZ first, XYZ second, XYZ third)
    {
        this.first = first;
        this.second = second;
        this.third = third;
    }
}
