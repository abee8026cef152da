/*
 * Holds a UIDocument set by Init and takes view and right XYZ directions through
 * SetDirectionsForZoomToFit. It also exposes a parameterless ZoomToFit and a bool check,
 * NeedToBeLaunch.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.JournalListenerNS.CommonBoundingBoxCalculatorNS.ZoomToFitManagerNS
{
    internal interface IZoomToFitManager
    {
        void Init(UIDocument uiDoc);
        void ZoomToFit();
        void SetDirectionsForZoomToFit(XYZ viewDirection, XYZ rightDirection);
        bool NeedToBeLaunch();
    }
}
