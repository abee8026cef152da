using Autodesk.Revit.DB;
using System.Collections.Generic;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Receives a list of references once picking is finished.
/// </summary>
internal interface IReferenceConsumer
{
    /// <summary>
    /// The list may be empty when the user picked nothing.
    /// </summary>
    void Consume(IList<Reference> references);
}
