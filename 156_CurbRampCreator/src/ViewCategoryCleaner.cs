/*
 * Makes given categories visible in a set of views, first detaching each view's template.
 * ApplyToViews stores the document, views and category ids in fields and then walks every view.
 * Linked models and generic models are switched on as categories. When they were hidden before,
 * the link subcategories, or the generic-model elements visible at that moment, are hidden
 * individually instead.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace CurbRampCreator; // the curb ramp tool's own classes: other parts hold global classes of the same names

internal sealed partial class ViewCategoryCleaner : IOverrideApplier
{
    private IList<View> _views;
    private Document _doc;
    private IList<ElementId> _categoryIds;

    public void ApplyToViews( Document doc, IList<View> views, IList<ElementId> categoryIds )
    {
        _views = views;
        _doc = doc;
        _categoryIds = categoryIds;
        ApplyToAllViews();
    }

    private void ApplyToAllViews()
    {
        foreach( var view in _views )
        {
            // Detached first because visibility settings governed by a view template cannot be
            // changed on the view itself.
            RemoveViewTemplate( view );
            ShowCategories( view );
            ShowGenericModels( view );
        }
    }

    /// <summary>
    /// When linked models were hidden, the category is shown and each hideable subcategory is
    /// hidden.
    /// </summary>
    private void ShowCategories( View view )
    {
        var revitLinks = _doc.Settings.Categories.get_Item( BuiltInCategory.OST_RvtLinks );
        if( view.GetCategoryHidden( revitLinks.Id ) )
        {
            view.SetCategoryHidden( revitLinks.Id, false );
            foreach( Category subCategory in revitLinks.SubCategories )
            {
                if( view.CanCategoryBeHidden( subCategory.Id ) )
                    view.SetCategoryHidden( subCategory.Id, true );
            }
        }

        // Categories that cannot be hidden in this view are skipped, since their visibility cannot
        // be set here.
        foreach( var categoryId in _categoryIds )
        {
            if( view.CanCategoryBeHidden( categoryId ) )
                view.SetCategoryHidden( categoryId, false );
        }
    }

    private void RemoveViewTemplate( View view )
    {
        view.ViewTemplateId = ElementId.InvalidElementId;
    }

    private void ShowGenericModels( View view )
    {
        var genericModels = _doc.Settings.Categories.get_Item( BuiltInCategory.OST_GenericModel );
        // Captured before unhiding; only a category that was hidden leads to hiding its elements
        // one by one.
        var wasHidden = view.GetCategoryHidden( genericModels.Id );
        if( view.CanCategoryBeHidden( genericModels.Id ) )
            view.SetCategoryHidden( genericModels.Id, false );

        if( !wasHidden )
            return;
        HideGenericModelElements( view );
    }

    private void HideGenericModelElements( View view )
    {
        // The collector is limited to elements in this view, and only those the helpers report as
        // hideable and currently visible are collected; an empty result skips HideElements.
        var ids = new FilteredElementCollector( _doc, view.Id )
            .OfCategory( BuiltInCategory.OST_GenericModel )
            .Where( element => CanHideInView( element, view ) )
            .Where( element => IsVisibleInView( element, view ) )
            .Select( element => element.Id )
            .ToList();
        if( CollectionHelper.HasItems( ids ) )
            view.HideElements( ids );
    }
}
