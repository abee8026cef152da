using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.AddLinesNS.ReferenceComparerNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// What the tool calls on ReferenceGroupCache, its implementation.
/// </summary>
internal interface ISubReferenceProvider
{
    IList<List<Reference>> SubReferences(Reference pickedRef);
    void SubReferences();
}
