/*
 * Init takes the UIApplication and Activate takes an elevation. The view change handler is enabled
 * and disabled separately, and IntersectRayWithPlane returns an XYZ for a ray given by its origin
 * and direction.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.SketchPlaneManagerNS
{
    internal interface ISketchPlaneManager
    {
        void Init(UIApplication uiApp);

        void Activate(double elevation);

        void Reset();

        void EnableViewChangeHandler(UIApplication uiApplication);

        void DisableViewChangeHandler(UIApplication uiApplication);

        XYZ IntersectRayWithPlane(XYZ origin, XYZ direction);
    }
}
