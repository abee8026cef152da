using Autodesk.Revit.DB;

internal interface IViewPointTransformer
{
  XYZ TransformPoint(XYZ point, View view);
}
