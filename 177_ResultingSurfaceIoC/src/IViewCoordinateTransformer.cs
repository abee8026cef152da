using Autodesk.Revit.DB;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Turns points on the screen into points of the view's model space.
/// </summary>
internal interface IViewCoordinateTransformer
{
}
