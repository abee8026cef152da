using Autodesk.Revit.DB;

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
