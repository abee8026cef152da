using System.Collections.Generic;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface IReferenceGrouper2
{
    /// <summary>
    /// Returns groups as a list of lists from one reference.
    /// </summary>
    IList<List<Reference>> GroupReferences(Reference p0);
    void GroupReferences();
}
