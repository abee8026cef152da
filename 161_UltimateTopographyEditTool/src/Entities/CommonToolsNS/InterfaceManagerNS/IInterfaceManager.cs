/*
 * Sets view display overrides for elements, mostly addressed by ElementId, and Init takes a
 * UIApplication and a topo element category id. The members set or clear highlight, prehighlight,
 * halftone, transparency and line overrides, hide or unhide elements and categories, and get or
 * set the highlight Color. SetLineStyle has two overloads: one takes a single curve and the other
 * a curve list, each with an InnerLineStyle.
 */
using System.Collections.Generic;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using UltimateTopographyEditTool.Common.EnumsNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.InterfaceManagerNS
{
    public interface IInterfaceManager
    {
        void Init ( UIApplication uiapp , ElementId topoElemCategoryId);
        
        void SetLineStyle ( IList<Curve> curves , InnerLineStyle lineStyle );
        
        void SetLineStyle ( Curve curve , InnerLineStyle lineStyle );
        
        void SetHighlightingSettings ( ElementId id );
        
        void SetTopoPointsHighlightingSettings ( ElementId id );
        
        void ClearHighlightSettings ( ElementId id );

        void SetPreHighlightOverrides ( ElementId dirShapeId );
        void SetIniTopoSettings ( ElementId elemId );
        void SetSettingsForWorkPlane ( ElementId workPlaneId, View view);
        void RemoveHalfTone ( ElementId elemId );
        void HideElementOnAllOpenedViews ( Element elem );
        void SetHalftone ( ElementId getDirshapeTopoId );
        /// <summary>
        /// Takes a list of ids, unlike the single-id setters around it.
        /// </summary>
        void SetTransparancy ( IList<ElementId> getDependentIds );
        Color GetHighlightColor ();
        void SetHighlightColor ( Color color );
        /// <summary>
        /// Takes an ElementId even though its parameter is named builtInCategory, whereas
        /// IIniViewStateProvider takes a BuiltInCategory value.
        /// </summary>
        void UnHideCategory ( ElementId builtInCategory );
        void UnHideElement ( ElementId elemeId );
        void HideElement ( ElementId elemId );
        void SetOvverridesForTransparentSolid ( Element directShape );
        void SetProjectLineThicknessOverride ( DirectShape directShape , int i );
        /// <summary>
        /// Takes the View to skip, so one element can stay visible in that view alone.
        /// </summary>
        void HideOnEachViewExcept ( ElementId elemId , View view );
    }
}
