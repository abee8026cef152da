namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Converts loops and lines to points, or to lines, against the given curves.
/// </summary>
internal interface ICurveLoopConverter
{
    System.Collections.Generic.IList<Autodesk.Revit.DB.XYZ> ConvertToPoints(TopographyBuilder builder);
    /// <summary>
    /// This ConvertLines returns point lists, one per inner list, while the overload below returns
    /// lines.
    /// </summary>
    System.Collections.Generic.IList<System.Collections.Generic.IList<Autodesk.Revit.DB.XYZ>> ConvertLines(System.Collections.Generic.IList<Autodesk.Revit.DB.CurveLoop> loops, System.Collections.Generic.IList<Autodesk.Revit.DB.Curve> curves);
    System.Collections.Generic.IList<Autodesk.Revit.DB.Line> ConvertLines(System.Collections.Generic.IList<Autodesk.Revit.DB.Line> lines, System.Collections.Generic.IList<Autodesk.Revit.DB.Curve> curves);
}
