using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Keeps the ids of the elements that the host reports failures on in a transaction: Track is called before it starts.
/// </summary>
internal interface IElementTracker
{
    void Track(Transaction transaction);

    IList<ElementId> GetTrackedIds();
}
