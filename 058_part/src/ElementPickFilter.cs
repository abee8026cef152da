/*
 * Handles selection filtering for picks: it creates SelectionFilter instances bound to the
 * document and data store, and judges elements by their category.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

internal sealed class ElementPickFilter : FilterFactory
{
    /// <summary>
    /// The true argument inverts the filter, so it passes elements in any category except cameras,
    /// section boxes and analysis results.
    /// </summary>
    private ElementFilter _excludedCategoriesFilter = new ElementMulticategoryFilter
        (new List<BuiltInCategory>
        {
            BuiltInCategory.OST_Cameras,
            BuiltInCategory.OST_SectionBox,
            BuiltInCategory.OST_AnalysisResults
        }, true);

    #region Public methods

    public ISelectionFilter CreateSelectionFilter(UIDocument uiDocument, DataStore dataStore)
    {
        ISelectionFilter selectionFilter = new SelectionFilter(uiDocument, dataStore);

        return selectionFilter;
    }

    public bool IsAllowed(Element element)
    {
        var isAllowed = _excludedCategoriesFilter.PassesFilter(element);

        return isAllowed;
    }

    #endregion
}
