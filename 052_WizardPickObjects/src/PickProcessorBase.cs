using System.Collections.Generic;
using Autodesk.Revit.DB;

/// <summary>
/// Finds the groups of connected elements that Tab iterates over, starting from a picked reference.
/// </summary>
internal abstract class PickProcessorBase
{
    public abstract IList<List<Reference>> GetGroupedReferences(Reference reference);
}
