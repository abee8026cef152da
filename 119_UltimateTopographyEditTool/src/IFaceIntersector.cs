/// <summary>
/// Intersects a transformed face with another face, returning one tester per result.
/// </summary>
internal interface IFaceIntersector
{
    System.Collections.Generic.IList<IGeometryTester> IntersectFaces(Autodesk.Revit.DB.Document document, Autodesk.Revit.DB.Face face, Autodesk.Revit.DB.Transform transform, Autodesk.Revit.DB.Face otherFace);
}
