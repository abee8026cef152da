using System;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface IElementMarker
{
    /// <summary>
    /// The marker exposes its own id alongside set and check calls.
    /// </summary>
    Guid Guid { get; }
    void Set(Element p0);
    bool IsMarked(Element p0);
}
