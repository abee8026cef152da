/*
 * Declares operations that take two Toposolids, or faces or a topography element with one
 * Toposolid, and return lists of XYZ points.
 */
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
internal interface IToposolidComparer
{
    System.Collections.Generic.IList<Autodesk.Revit.DB.XYZ> CompareToposolids(Autodesk.Revit.DB.Toposolid first, Autodesk.Revit.DB.Toposolid second);
    System.Collections.Generic.IList<Autodesk.Revit.DB.XYZ> DiffToposolids(Autodesk.Revit.DB.Toposolid first, Autodesk.Revit.DB.Toposolid second);
    /// <summary>
    /// Compares a list of faces against a single Toposolid, instead of comparing two solids.
    /// </summary>
    System.Collections.Generic.IList<Autodesk.Revit.DB.XYZ> CompareFaces(System.Collections.Generic.IList<Autodesk.Revit.DB.Face> faces, Autodesk.Revit.DB.Toposolid toposolid);
    System.Collections.Generic.IList<Autodesk.Revit.DB.XYZ> IntersectToposolids(Autodesk.Revit.DB.Toposolid first, Autodesk.Revit.DB.Toposolid second);
    System.Collections.Generic.IList<Autodesk.Revit.DB.XYZ> CombineToposolids(Autodesk.Revit.DB.Toposolid first, Autodesk.Revit.DB.Toposolid second);
    /// <summary>
    /// Pairs a Revit Toposolid with the tool's ITopographyElement, the same type that ISolidFactory
    /// produces from a Toposolid.
    /// </summary>
    System.Collections.Generic.IList<Autodesk.Revit.DB.XYZ> CompareWithOptions(Autodesk.Revit.DB.Toposolid toposolid, ITopographyElement topography);
}
