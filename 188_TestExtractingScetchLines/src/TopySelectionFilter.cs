/*
 * Restricts interactive picking to topography surfaces. AllowElement passes only elements matching
 * a class filter built once for TopographySurface. AllowReference accepts every reference.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using Architecture = Autodesk.Revit.DB.Architecture;

/// <summary>
/// Оставляет топографическую поверхность
/// </summary>
internal sealed class TopySelectionFilter : ISelectionFilter
{
    private readonly ElementMulticlassFilter _multiclassFilter;

    public TopySelectionFilter()
    {
        // Built once per filter instance and reused for every element tested during the pick.
        _multiclassFilter = new ElementMulticlassFilter(new List<Type>()
        {
            typeof (Architecture.TopographySurface)
        });
    }

    public bool AllowElement(Element e)
    {
        return _multiclassFilter.PassesFilter(e);
    }

    public bool AllowReference(Reference r, XYZ p)
    {
        // Sub-element references are not narrowed further; only whole elements are filtered.
        return true;
    }
}
