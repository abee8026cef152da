using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CurveDrawerNS.Misc;
using System.Collections.Generic;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Applies a modify operation, such as move or copy, to references.
/// </summary>
internal interface IReferenceModifier
{
    void ModifyReferences(UIApplication uiApplication);
    /// <summary>
    /// The modify type passed in decides which operation runs.
    /// </summary>
    void ModifyReferences(IList<Reference> references, ModifyType modifyType);
}
