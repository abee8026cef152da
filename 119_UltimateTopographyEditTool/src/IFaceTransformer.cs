namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Maps a face from a source transform to a target transform.
/// </summary>
internal interface IFaceTransformer
{
    Autodesk.Revit.DB.Face TransformFace(Autodesk.Revit.DB.Face face, Autodesk.Revit.DB.Transform sourceTransform, Autodesk.Revit.DB.Transform targetTransform, Autodesk.Revit.DB.GeometryElement geometryElement);
}
