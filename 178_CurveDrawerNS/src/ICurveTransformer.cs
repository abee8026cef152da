using Autodesk.Revit.DB;
using System.Collections.Generic;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Transforms curves within a document and returns the results as a new list.
/// </summary>
internal interface ICurveTransformer
{
    /// <summary>
    /// The document is passed in because the transform can depend on its settings.
    /// </summary>
    IList<Curve> Transform(Document document, IList<Curve> curves);
}
