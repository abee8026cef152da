using System.Collections.Generic;

using Autodesk.Revit.DB;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal interface IApplyGate
{
    /// <summary>
    /// Returns bool for the given ids; the parameterless overload returns nothing.
    /// </summary>
    bool CanApply(Document document, IList<ElementId> elementIds);

    void Reset();
}
