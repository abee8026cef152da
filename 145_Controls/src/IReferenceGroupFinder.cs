using System.Collections.Generic;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Each inner list is one group of references.
/// </summary>
internal interface IReferenceGroupFinder
{
    IList<List<Reference>> FindReferenceGroups(Reference reference);
}
