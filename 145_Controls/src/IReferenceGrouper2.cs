using System.Collections.Generic;
using Autodesk.Revit.DB;

internal interface IReferenceGrouper2
{
    /// <summary>
    /// Returns groups as a list of lists from one reference.
    /// </summary>
    IList<List<Reference>> GroupReferences(Reference p0);
    void GroupReferences();
}
