using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Keeps the ids of the elements that a transaction creates: Track is called before the transaction starts.
/// </summary>
internal interface IElementTracker
{
    void Track(Transaction transaction);

    IList<ElementId> GetTrackedIds();
}
