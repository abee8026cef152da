/*
 * Declares three SamplePoints overloads that take curves or points, together with faces, meshes or
 * both, and return lists of XYZ points.
 */
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
internal interface IPointSampler
{
    System.Collections.Generic.IList<Autodesk.Revit.DB.XYZ> SamplePoints(System.Collections.Generic.IList<Autodesk.Revit.DB.Curve> curves, System.Collections.Generic.IList<Autodesk.Revit.DB.Face> faces);
    System.Collections.Generic.IList<Autodesk.Revit.DB.XYZ> SamplePoints(System.Collections.Generic.IList<Autodesk.Revit.DB.XYZ> points, System.Collections.Generic.IList<Autodesk.Revit.DB.Mesh> meshes);
    /// <summary>
    /// Only this overload takes three lists. The two-argument forms share a name and a count, so
    /// the element types of their lists decide which one is called.
    /// </summary>
    System.Collections.Generic.IList<Autodesk.Revit.DB.XYZ> SamplePoints(System.Collections.Generic.IList<Autodesk.Revit.DB.Curve> curves, System.Collections.Generic.IList<Autodesk.Revit.DB.Face> faces, System.Collections.Generic.IList<Autodesk.Revit.DB.Mesh> meshes);
}
