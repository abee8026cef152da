using Autodesk.Revit.DB;

/// <summary>
/// Which family types are elements to align.
/// </summary>
internal sealed partial class ElementFilterFactory
{
    /// <summary>
    /// A type of a model family placed on one level (the planting and site families spread over a surface), from a family
    /// that can be edited or is in place.
    /// </summary>
    private static bool IsScatterSymbol(FamilySymbol symbol)
    {
        if (symbol?.IsValidObject != true || symbol.Category?.CategoryType != CategoryType.Model)
        {
            return false;
        }

        var family = symbol.Family;
        return family.FamilyPlacementType == FamilyPlacementType.OneLevelBased && (family.IsEditable || family.IsInPlace);
    }
}
