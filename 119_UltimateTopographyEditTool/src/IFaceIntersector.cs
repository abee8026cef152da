namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Intersects a transformed face with another face, returning one tester per result.
/// </summary>
internal interface IFaceIntersector
{
    System.Collections.Generic.IList<IGeometryTester> IntersectFaces(Autodesk.Revit.DB.Document document, Autodesk.Revit.DB.Face face, Autodesk.Revit.DB.Transform transform, Autodesk.Revit.DB.Face otherFace);
}
