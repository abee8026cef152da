/*
 * Pairs filter options with a list of element ids.
 */
using System.Collections.Generic;

using DB = Autodesk.Revit.DB;

internal sealed class ElementIdCollector
{
    private readonly ElementFilterOptions filterOptions;
    private readonly IList<DB.ElementId> elementIds;

    /// <summary>
    /// Keeps the caller's list itself, not a copy, so caller and collector share it.
    /// </summary>
    public ElementIdCollector(ElementFilterOptions filterOptions, IList<DB.ElementId> elementIds)
    {
        this.filterOptions = filterOptions;
        this.elementIds = elementIds;
    }

    /// <summary>
    /// Chains to the main constructor with a fresh empty list.
    /// </summary>
    public ElementIdCollector(ElementFilterOptions filterOptions) : this(filterOptions, new List<DB.ElementId>())
    {
    }
}
