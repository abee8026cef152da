using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Selects the given references in the Revit user interface.
/// </summary>
internal interface IReferenceSelector
{
    /// <summary>
    /// The list holds the references to select.
    /// </summary>
    void SelectReferences(UIApplication uiApplication, IList<Reference> references);
}
