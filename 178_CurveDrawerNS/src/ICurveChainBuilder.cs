using Autodesk.Revit.DB;
using System.Collections.Generic;

/// <summary>
/// Groups connected curves into chains.
/// </summary>
internal interface ICurveChainBuilder
{
    /// <summary>
    /// Each inner list is one chain of curves.
    /// </summary>
    IList<IList<Curve>> BuildChains(Document document, Reference reference, bool value);
}
