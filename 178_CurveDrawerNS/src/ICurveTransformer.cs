using Autodesk.Revit.DB;
using System.Collections.Generic;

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
