using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Handles picked references when the user presses an arrow key.
/// </summary>
internal interface IReferenceHandler
{
    /// <summary>
    /// The arrow key picks the direction or step applied to the references.
    /// </summary>
    void HandleReferences(UIApplication uiApplication, IList<Reference> references, ArrowKey arrowKey);
}
