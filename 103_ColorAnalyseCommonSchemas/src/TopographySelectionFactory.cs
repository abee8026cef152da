/*
 * Supplies element filtering limited to topography surfaces. CreateFilter matches
 * TopographySurface elements only. CreateSelectionFilter gives an ElementSelectionFilter built on
 * the UI application and on this factory.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI.Selection;
using System.Collections.Generic;

namespace ColorAnalyseCommonSchemas.Entities.SelectionFiltersNS;

internal sealed class TopographySelectionFactory : ISelectionFilterProvider
{
    public TopographySelectionFactory()
    {
    }

    /// <summary>
    /// Only SelectionFilterKind.TopoElemSelectionFilter is supported, and any other kind throws.
    /// </summary>
    public ISelectionFilter CreateSelectionFilter(Autodesk.Revit.UI.UIApplication uiApp, SelectionFilterKind filter)
    {
        switch (filter)
        {
            case SelectionFilterKind.TopoElemSelectionFilter:
                {
                    return new ElementSelectionFilter(uiApp, this);
                }
            default:
                {
                    throw new System.ArgumentOutOfRangeException(nameof(filter), filter, null);
                }
        }
    }

    public ElementFilter CreateFilter()
    {
        // A multiclass filter with only one type, which matches elements of class
        // TopographySurface.
        return new ElementMulticlassFilter(new List<System.Type>() { typeof(TopographySurface) });
    }
}
