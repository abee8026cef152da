using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Aligns the referenced elements to a point.
/// </summary>
internal interface IReferenceAligner
{
    /// <summary>
    /// The draw options decide how the alignment is applied.
    /// </summary>
    void AlignReferences(UIApplication uiApplication, IList<Reference> references, XYZ point, DrawOptions options);
}
