using System.Collections.Generic;

using Autodesk.Revit.DB;

internal interface IApplyGate
{
    /// <summary>
    /// Returns bool for the given ids; the parameterless overload returns nothing.
    /// </summary>
    bool Apply(Document document, IList<ElementId> elementIds);

    void Apply();
}
