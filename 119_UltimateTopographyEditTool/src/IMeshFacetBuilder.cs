using System;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Returns the vertices and the facets as a pair, so the facets' indexes refer to that vertex list.
/// </summary>
internal interface IMeshFacetBuilder
{
    System.ValueTuple<System.Collections.Generic.IList<Autodesk.Revit.DB.XYZ>, System.Collections.Generic.IList<Autodesk.Revit.DB.PolymeshFacet>> BuildFacets(Autodesk.Revit.DB.Document document, System.Collections.Generic.IList<Autodesk.Revit.DB.Mesh> meshes);
}
