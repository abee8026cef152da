using Autodesk.Revit.DB;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// How the chains of a picked curve are read: from the geometry of an imported drawing for a
/// reference into one, from the drawer's curve shapes otherwise.
/// </summary>
internal sealed class CurveChainResolver : ICurveChainResolver
{
    public ICurveChainReader ResolveChains(Document document, Reference reference)
    {
        var element = document.GetElement(reference);
        if (element is ImportInstance) return ServiceLocator.Get<ImportedCurveProvider>();
        return ServiceLocator.Get<CurveIntersectionFinder>();
    }
}
