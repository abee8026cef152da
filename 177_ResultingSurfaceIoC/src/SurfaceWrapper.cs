using Autodesk.Revit.DB.Architecture;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// A topography surface of the take-off dialog.
/// </summary>
internal sealed class SurfaceWrapper : ElementWrapper
{
    public SurfaceWrapper(TopographySurface surface, IViewColorizer colorizer) : base(surface, colorizer)
    {
    }
}
