/*
 * Supplies highlight styling taken from the application's color options and applies it to elements
 * in views. Apply must run first: it stores the active UI document and its document, reads the
 * selection color and the semitransparent flag, and picks a fill pattern. ApplyToView and
 * HideCategoryElements both depend on those stored values. HideCategoryElements acts on every view
 * open in the UI, passing all non-type elements of the category.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;


internal sealed class ViewColorOverride : ElementHighlighter
{
    private Color oVisColor = null;
    private UIDocument oDoc;
    private Document dRevDoc;
    private ElementId revitFillPatternForHalftoning;
    private bool bHostFacesAreHalftoned;

    #region ElementHighlighter members


    public ElementId FillPatternId => revitFillPatternForHalftoning;


    public void Apply( UIApplication uiappRevit )
    {
        oDoc     = uiappRevit.ActiveUIDocument;
        dRevDoc  = uiappRevit.ActiveUIDocument.Document;

        var oOpt = ReadColorOptions();
        oVisColor = oOpt.Item1;
        bHostFacesAreHalftoned = oOpt.Item3;
        revitFillPatternForHalftoning          = GetFillPatternId();
    }


    public void HideCategoryElements( BuiltInCategory catElementCategory )
    {
        var lstViews = oDoc.GetOpenUIViews().Select(       n => dRevDoc.GetElement(n.ViewId))
                                            .OfType<View>().ToList();

        var allLevels = new FilteredElementCollector(dRevDoc).OfCategory         (catElementCategory)
                                                             .WhereElementIsNotElementType( )
                                                             .ToElements          (                  );

        foreach ( var oView in lstViews ) 
            HideCategoriesInOpenViews( oView, catElementCategory, allLevels );
    }


    /// <summary>
    /// The method acts only where the category can be hidden and is currently hidden. It makes the
    /// category visible, then calls HideElements on those given elements that have a level and
    /// report IsHidden in this view.
    /// </summary>
    private void HideCategoriesInOpenViews( View oView, BuiltInCategory catElementCategory, IList<Element> lstElements )
    {
        var cat = new ElementId( catElementCategory );
        if( !oView.CanCategoryBeHidden( cat )) return;

        if(!oView.GetCategoryHidden( cat ))    return;

        oView.SetCategoryHidden( cat, false );
        var colHide = new  Collection<ElementId>(      lstElements.Where( e => e.LevelId != ElementId.InvalidElementId
                                                                                                && e.IsHidden( oView ) )
                                                                  .Select (e => e.Id                                    )
                                                                  .ToArray(                                             ) );

        // An empty set skips the HideElements call.
        if(colHide.Any())
            oView.HideElements(colHide);
    }


    public Color GetColor() => oVisColor;


    public bool ShouldBeHalftoned() => bHostFacesAreHalftoned;


    public (Color, Color, bool) ReadColorOptions()
    {
        var oOpt = ColorOptions.GetColorOptions();
        // Returns the selection color, the background color and the semitransparent flag, and
        // Apply keeps only the first and third.
        return ( oOpt.SelectionColor, oOpt.BackgroundColor, oOpt.SelectionSemitransparent );
    }


    private ElementId GetFillPatternId()
    {
        // Takes the first FillPatternElement the collector yields, with no filter on its kind, and
        // falls back to InvalidElementId when the document has none.
        var   colFillPatterns = new FilteredElementCollector( dRevDoc ).OfClass( typeof( FillPatternElement ) );
        var   oFillPatternColors
              = colFillPatterns.Cast<FillPatternElement>().FirstOrDefault( oFillPatternElement => true );

        return oFillPatternColors?.Id ?? ElementId.InvalidElementId;
    }


    public void ApplyToView(View oView, ElementId id)
    {
        // Starts from the view's existing overrides for the element, so settings not touched below
        // survive. It then sets every surface and cut pattern color and both line colors to the
        // selection color.
        var     oOverrides = oView.GetElementOverrides( id );

        oOverrides.SetSurfaceBackgroundPatternColor( oVisColor              );
        oOverrides.SetSurfaceForegroundPatternColor( oVisColor              );

        oOverrides.SetCutBackgroundPatternColor    ( oVisColor              );
        oOverrides.SetCutForegroundPatternColor    ( oVisColor              );
        oOverrides.SetCutLineColor                 ( oVisColor              );
        oOverrides.SetProjectionLineColor          ( oVisColor              );

        oOverrides.SetHalftone                     ( bHostFacesAreHalftoned );


        // The same pattern id fills all four pattern slots, and every pattern is then forced
        // visible.
        oOverrides.SetCutBackgroundPatternId       ( revitFillPatternForHalftoning );
        oOverrides.SetCutForegroundPatternId       ( revitFillPatternForHalftoning );

        oOverrides.SetSurfaceBackgroundPatternId   ( revitFillPatternForHalftoning );
        oOverrides.SetSurfaceForegroundPatternId   ( revitFillPatternForHalftoning );


        oOverrides.SetCutBackgroundPatternVisible  ( true );
        oOverrides.SetCutForegroundPatternVisible  ( true );

        oOverrides.SetSurfaceForegroundPatternVisible(   true);
        oOverrides.SetSurfaceBackgroundPatternVisible(   true);

        // Writing overrides modifies the document, so Revit requires an open transaction around
        // this call.
        oView.SetElementOverrides( id, oOverrides );
    }

    #endregion
}
