using Autodesk.Revit.DB;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Creates a view at the given elevation.
/// </summary>
internal interface IViewFactory
{
    View CreateView(Document document, double elevation);
}
