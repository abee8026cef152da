using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Checks whether picked references can be used by the current tool.
/// </summary>
internal interface IReferenceValidator
{
    void Validate(UIApplication uiApplication);
    /// <summary>
    /// Returns false for a reference the tool must not accept.
    /// </summary>
    bool Validate(Reference reference);
}
