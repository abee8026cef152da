/*
 * Temporarily restyles one element, named by a face reference, in the open views that allow
 * graphic overrides, and can later put its earlier overrides back. ApplyOverrides snapshots each
 * such view's current overrides for the element before the ElementHighlighter restyles it, and
 * RestoreOverrides writes those snapshots back. A flag makes a repeated call a no-op until the
 * other method has run.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using System.Linq;



internal sealed class TemporaryViewOverride( UIDocument oDoc, Document dRevDoc, Reference dFace, ElementHighlighter oPalette ) : IContourShape
{
    private    Dictionary<ElementId, OverrideGraphicSettings> dGraphicsSettings;
    private readonly   Reference dFace =  dFace;
    private            bool bContextSettingsAreModified;

    private readonly   UIDocument oDoc = oDoc;
    private readonly   Document dRevDoc = dRevDoc;
    private readonly ElementHighlighter Palette = oPalette;

    #region IContourShape members


    public ElementId CategoryId => ElementId.InvalidElementId;


    public Reference FaceReference => dFace;


    public int Priority => 1;


    #endregion


    #region IContourShape members


    public void ApplyOverrides()
    {
        if(bContextSettingsAreModified)
            return;


        // Only views open in the UI are considered, and views that reject overrides are left out
        // of both the snapshot and the restyling.
        var dViews = oDoc.GetOpenUIViews()
                         .Select( m => dRevDoc.GetElement( m.ViewId )    )
                         .OfType<View>()
                         .Where ( m=>     m.AreGraphicsOverridesAllowed() )
                         .ToList(                                        );


        // The snapshot is keyed by view id and taken before ApplyToView runs, so it holds the
        // settings from before the highlight.
        dGraphicsSettings = dViews.ToDictionary( m => m.Id                 ,
                                                 m => m.GetElementOverrides( dFace.ElementId ) );



        foreach ( var oView in dViews ) 
            Palette.ApplyToView( oView                    ,
                                 dFace.ElementId           );

        
        bContextSettingsAreModified = true;
    }

    public void RestoreOverrides()
    {
        if(!bContextSettingsAreModified)
            return;

        // Views that no longer resolve to a View since the snapshot are skipped rather than
        // restored.
        var l = dGraphicsSettings.Keys.Select( dRevDoc.GetElement )
                                     .OfType<View>()
                                     .ToList();

        foreach ( var oView in l ) 
        {
            var o = dGraphicsSettings[ oView.Id ];
            oView.SetElementOverrides( dFace.ElementId, o );
        }

        bContextSettingsAreModified = false;
    }

    public bool HasChanges() => bContextSettingsAreModified;


    public bool IsCurveExcluded( Curve oCurve ) => false;


    #endregion
}
