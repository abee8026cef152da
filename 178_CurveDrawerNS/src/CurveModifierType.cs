using Autodesk.Revit.DB;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Resizes a picked shape by a dimension value (DirectShapeUpdater).
/// </summary>
internal interface CurveModifierType
{
    void UpdateDirectShape(Document doc, Reference pickedOne, double? value, CurveModifyOptions options);
}
