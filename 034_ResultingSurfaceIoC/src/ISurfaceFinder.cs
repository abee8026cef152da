namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
using Autodesk.Revit.DB;

internal interface ISurfaceFinder
{
  SurfaceData FindSurface(Document doc, string name, ElementId elementId);
}
