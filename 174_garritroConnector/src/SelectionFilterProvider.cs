/*
 * Forwards each interface call unchanged to the static After24 methods, so code holding
 * ISelectionFilterProvider never names After24.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using CyviRa;
using System.Collections.Generic;

internal sealed class SelectionFilterProvider : ISelectionFilterProvider
{
    public SelectionFilterProvider()
    {
    }

    public bool IsTopoSolid(Element element)
    {
        return After24.IsTopoSolid(element);
    }

    public ISelectionFilter GetSelectionFilter()
    {
        return After24.GetSelectionFilter();
    }

    public List<GeometryObject> GetToposolidGeometryObjects(Element element)
    {
        // Callers must pass a Toposolid, because any other element throws InvalidCastException at
        // this cast.
        return After24.GetListToposolidGeometryObject((Toposolid)(object)element);
    }
}
