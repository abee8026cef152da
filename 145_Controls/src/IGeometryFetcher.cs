using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// InitializeGeometry has to run before GetGeometryObjects.
/// </summary>
internal interface IGeometryFetcher
{
    void InitializeGeometry(UIApplication uiapp);

    IList<GeometryObject> GetGeometryObjects(Reference reference, ElementId id);
}
