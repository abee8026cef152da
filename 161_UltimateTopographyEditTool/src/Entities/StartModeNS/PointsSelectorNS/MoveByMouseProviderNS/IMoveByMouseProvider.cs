/*
 * Single-method contract: Start takes the Revit UIApplication and a first XYZ point and returns no
 * value.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Properties;
using Point = System.Drawing.Point;

namespace UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS.MoveByMouseProviderNS
{
    internal interface IMoveByMouseProvider
    {
        void Start(UIApplication uiApplication, XYZ firstPoint);
    }
}
