using Autodesk.Revit.DB;
using System.Collections.Generic;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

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
