namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Builds zones from selection contexts.
/// </summary>
internal interface IZoneBuilder
{
    System.Collections.Generic.IList<LinkedElementGeometry> BuildZones(Autodesk.Revit.DB.Document document, System.Collections.Generic.IList<SelectionContext> contexts);
}
