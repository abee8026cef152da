using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// What the tool calls on each of its implementations; first, ViewOverrideHighlighter, its implementation.
/// </summary>
internal interface IConsumerActions
{
    void StartConsumer();
}
