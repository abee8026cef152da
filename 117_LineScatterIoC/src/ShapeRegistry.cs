using System.Collections.Generic;
using Autodesk.Revit.DB;
namespace LineScatterIoC; // the line scatter tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Keeps the temporary shapes and curves that DirectShapeManager makes, in the order they were made.
/// </summary>
internal sealed class ShapeRegistry
{
    public List<DirectShape> Shapes { get; } = new List<DirectShape>();

    public List<IList<Curve>> Curves { get; } = new List<IList<Curve>>();

    public void Register(DirectShape shape) => Shapes.Add(shape);

    public void Register(IList<Curve> curves) => Curves.Add(curves);
}
