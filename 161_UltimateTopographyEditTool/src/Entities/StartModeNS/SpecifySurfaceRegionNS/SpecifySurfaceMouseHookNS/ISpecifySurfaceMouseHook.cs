/*
 * Mouse hook contract: Register with the UIApplication, Unregister, and read a drop point as an
 * integer System.Drawing.Point.
 */
using System.Drawing;
using Autodesk.Revit.UI;

namespace UltimateTopographyEditTool.Entities.StartModeNS.SpecifySurfaceRegionNS.SpecifySurfaceMouseHookNS
{
    internal interface ISpecifySurfaceMouseHook
    {
        void Register(UIApplication uiapp);
        void Unregister();
        Point GetDropPoint();
    }
}
