using Autodesk.Revit.DB;
using System.Collections.Generic;

/// <summary>
/// Reads chains of connected curves for a reference.
/// </summary>
internal interface ICurveChainReader
{
    /// <summary>
    /// Each inner list is one chain.
    /// </summary>
    IList<IList<Curve>> ReadChains(Document document, Reference reference, bool value);
}
