/*
 * Wraps a list of triangles with the border lines around them, tied to an element id and numbered
 * by GetNextId. Each constructor first prepares the triangles, then fills the borders, then
 * applies them.
 */
namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
using System.Collections.Generic;
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;

internal sealed partial class TriangleBorderSet
{
    private readonly Document _document;
    private readonly IList<ITriangle> _triangles;
    private readonly IList<IList<IRevitLine>> _borders;
    private readonly ElementId _elementId;
    public static int instanceCounter;
    private readonly int _id;

    public TriangleBorderSet(IList<ITriangle> triangles, Document document, ElementId elementId)
    {
        _elementId = elementId;
        _id = GetNextId();
        _document = document;
        _triangles = triangles;
        PrepareTriangles();
        _borders = CreateBorders();
        ApplyBorders();
    }

    /// <summary>
    /// Takes ready borders and copies them instead of deriving them from the triangles; here the
    /// element id is assigned only after PrepareTriangles and CopyBorders, while the other
    /// constructor sets it before either call.
    /// </summary>
    public TriangleBorderSet(IList<ITriangle> triangles, IList<IList<IRevitLine>> borders, Document document, ElementId elementId)
    {
        _id = GetNextId();
        _document = document;
        _triangles = triangles;
        PrepareTriangles();
        _borders = CopyBorders(borders);
        _elementId = elementId;
        ApplyBorders();
    }
}
