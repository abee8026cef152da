using Autodesk.Revit.DB;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Finds the chain reader for a reference.
/// </summary>
internal interface ICurveChainResolver
{
    /// <summary>
    /// The returned reader reads chains starting from that reference.
    /// </summary>
    ICurveChainReader ResolveChains(Document document, Reference reference);
}
