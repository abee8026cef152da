using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

/// <summary>
/// What the analysis asks of the view settings, done by the resetting services: a new preview view
/// hides the topography subcategory, has its template, filters and hidden categories reset, and
/// shows every workset; the analysis shapes are made see-through for the pick on the surface.
/// </summary>
internal sealed partial class ViewResetter
{
    /// <summary>The topography subcategory the preview hides: the contour lines, which would draw over the analysis colours.</summary>
    private static bool IsHidableSubcategory(Category category) => category.BuiltInCategory == BuiltInCategory.OST_TopographyContours;

    public override void DeleteElementsFromRevit(UIDocument uiDocument, IList<ElementId> elementIds) => MakeElementsTransparent(uiDocument, elementIds);

    public override void OnDisplayStyleChanged(View view) => ShowAllWorksets(view);

    public override void OnHideCategory(View view) => HideHidableSubcategory(view);

    public override void OnViewInitialized(View view) => ResetViewOverrides(view);
}
