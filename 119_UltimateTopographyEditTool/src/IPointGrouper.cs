/// <summary>
/// Groups split lines into sketch loops relative to an origin.
/// </summary>
internal interface IPointGrouper
{
    System.Collections.Generic.IList<SketchLoop> GroupPoints(System.Collections.Generic.IList<SplitLine2> lines, Autodesk.Revit.DB.XYZ origin);
}
