namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
using Autodesk.Revit.DB;

/// <summary>
/// Keeps the chosen type and level for each document, so that the next run can start from them.
/// </summary>
internal interface IContextStore
{
  void Store(Document doc, TypeLevelResult result);
  TypeLevelResult Load(Document doc);
}
