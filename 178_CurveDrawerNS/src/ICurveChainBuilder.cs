using System.Linq;
using System;
using Autodesk.Revit.DB;
using System.Collections.Generic;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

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
