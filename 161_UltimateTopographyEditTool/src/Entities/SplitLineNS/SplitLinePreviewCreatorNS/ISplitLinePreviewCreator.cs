/*
 * Declares the split-line preview contract, in which drawing steps pass a SplitLineDrawMode.
 * ModifyPreview, IsFinishCurve and GetCurveFromPreviewPoints each take the mode. Preview points
 * can be added as ITopoPoint, counted, or read at the first position. They can be cleared fully,
 * except the first, or except the last. It is set up from a UIApplication.
 */
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;

namespace UltimateTopographyEditTool.Entities.SplitLineNS.SplitLinePreviewCreatorNS
{
    interface ISplitLinePreviewCreator
    {
        void Init(Autodesk.Revit.UI.UIApplication uiApplication);
        void ModifyPreview(XYZ point, SplitLineDrawMode splitLineDrawMode);
        void ClearPreviewFully();
        void ClearPreviewExceptFirstPoint();
        void AddPointToPreviewPoints(ITopoPoint finPoint);
        /// <summary>
        /// The parameter is named splitLineDrawingMode here and splitLineDrawMode elsewhere, but
        /// its type is the same enum.
        /// </summary>
        bool IsFinishCurve(SplitLineDrawMode splitLineDrawingMode);
        Curve GetCurveFromPreviewPoints(SplitLineDrawMode splitLineDrawMode);
        void SetTangentDirection(Curve curve);
        int GetPreviewPointsCount();
        void ClearPreviewExceptLastPoint();
        XYZ GetFirstPreviewPoint();
        bool IsPreviewElement(Element elem);
        void ClearLastFreePoint();
        void DeletePreviewPoints();
    }
}
