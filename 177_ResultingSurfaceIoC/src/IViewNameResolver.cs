using Autodesk.Revit.DB;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal interface IViewNameResolver
{
    /// <summary>
    /// Resolves the name in the context of the given view.
    /// </summary>
    string ResolveViewName(View view, string name);
}
