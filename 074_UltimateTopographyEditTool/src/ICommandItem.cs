using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// What the tool calls on each of its implementations; first, PointElevationCommand, its implementation.
/// </summary>
internal interface ICommandItem
{
    string Name { get; }
    void Undo();
}
