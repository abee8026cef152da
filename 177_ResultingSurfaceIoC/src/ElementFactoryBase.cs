using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Makes the highlight wrappers of elements.
/// </summary>
internal interface ElementFactoryBase
{
    ElementWrapper Create(Document doc, ElementId id);
}
