/*
 * Puts a single point into a document as a generic-model DirectShape, marks it through
 * MarkStorage, and reports its id afterwards.
 */
using Autodesk.Revit.DB;
using MeshProcessing.Entities.TopoElementsNS;
using System.Collections.Generic;

/// <summary>
/// Простейший DirectShape внедряющий в проект временную точку
/// </summary>
internal sealed class DirectShapePointCreator : IDirectShapeVisualisator
{
    private readonly XYZ _point;
    private DirectShape _directShape;
    public DirectShapePointCreator(XYZ point)
    {
        _point = point;
    }

    public void CreateShape(Document document)
    {
        _directShape = DirectShape.CreateElement(document, new ElementId(BuiltInCategory.OST_GenericModel));
        // The element is marked before its geometry is set.
        new MarkStorage().Set(_directShape);
        _directShape.SetShape(new List<GeometryObject> { Autodesk.Revit.DB.Point.Create(_point) });
    }

    /// <summary>
    /// Before CreateShape runs there is no shape, so InvalidElementId is returned.
    /// </summary>
    public ElementId GetShapeId()
        => _directShape?.Id ?? ElementId.InvalidElementId;
}
