using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using UltimateTopographyEditTool.Entities.AddLinesNS.ReferenceComparerNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// What the tool calls on ReferenceTargetResolver, its implementation.
/// </summary>
internal interface IConsumerLookup
{
    IConsumerActions FindConsumer(Reference reference);
    void FindConsumer();
}
