/*
 * Describes one point to place: position, spacing, host, label and family symbol id.
 * SetFamilySymbolId, which both constructors use, also copies the id's IntegerValue into
 * IntegerId, the key AssignFamilies sorts by.
 */
using Autodesk.Revit.DB;

internal sealed class PlacementPoint {
    public XYZ Position;
    public double Spacing = 0d;
    public long IntegerId = -1L;
    private ElementId familySymbolId = ElementId.InvalidElementId;
    public ElementId hostElementId = ElementId.InvalidElementId;
    public string label = string.Empty;

    public PlacementPoint( XYZ position, ElementId symbolId ) {
        Position = position;
        SetFamilySymbolId( symbolId );
    }

    public PlacementPoint( XYZ position, ElementId symbolId, double spacing ) {
        Position = position;
        SetFamilySymbolId( symbolId );
        Spacing = spacing;
    }

    public ElementId GetFamilySymbolId() {
        return familySymbolId;
    }

    public void SetFamilySymbolId( ElementId value ) {
        familySymbolId = value;
        IntegerId = value.IntegerValue;
    }
}
