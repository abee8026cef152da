/*
 * Declares a multi-point curve preview set up from a UIDocument. Points are added, or a free point
 * is set, and the points can be counted and cleared either wholly or except the first. A separate
 * call turns the current points into a curve, and GetPreviewCurves returns a list of Curve.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace UltimateTopographyEditTool.Entities.SplitLineNS.SplitLinePreviewCreatorEndByButtonNS
{
    interface ISplitLinePreviewCreatorEndByButton
    {
        void Init(UIDocument uiDoc);
        void AddPointToPreview(XYZ point);
        void SetFreePoint(XYZ point);
        int GetPreviewPointsCount();
        void ClearPreviewPoints();
        void ClearPreviewPointsExceptFirst();
        void CreateAndAddCurveFromCurrentPreviewPoints();
        bool IsPreviewElement(Element elem);
        IList<Curve> GetPreviewCurves();
    }
}
