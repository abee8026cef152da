using System;
using Autodesk.Revit.DB;

internal interface IElementMarker
{
    /// <summary>
    /// The marker exposes its own id alongside set and check calls.
    /// </summary>
    Guid Guid { get; }
    void Set(Element p0);
    bool IsMarked(Element p0);
}
