/*
 * Declares hook organisation set up from a UIApplication. Register adds a mouse hook only when
 * asked, since the flag defaults to false, and the rectangle comes back as a named pair of points.
 */
using System.Drawing;

namespace UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS.Hooks.HooksOrganiserNS
{
    interface IHooksOrganiser
    {
        void Register(bool registerMouseHook = false);
        void Unregister();
        void Init(Autodesk.Revit.UI.UIApplication uiapp);
        (Point firstPoint, Point secondPont) GetRectanglePoints();
        void SetLeftButtonPush(bool value);
    }
}
