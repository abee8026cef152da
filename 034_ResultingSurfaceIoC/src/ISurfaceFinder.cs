using Autodesk.Revit.DB;

internal interface ISurfaceFinder
{
  SurfaceData FindSurface(Document doc, string name, ElementId elementId);
}
