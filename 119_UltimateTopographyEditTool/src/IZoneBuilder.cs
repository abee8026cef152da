/// <summary>
/// Builds zones from selection contexts.
/// </summary>
internal interface IZoneBuilder
{
    System.Collections.Generic.IList<LinkedElementGeometry> BuildZones(Autodesk.Revit.DB.Document document, System.Collections.Generic.IList<SelectionContext> contexts);
}
