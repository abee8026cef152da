/*
 * Declares a two-step contract in which Save receives a UIDocument and Restore takes nothing, so
 * Restore can only act on state held by the implementing object.
 */
using Autodesk.Revit.UI;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.ViewNavigatorNS
{
    public interface IViewNavigator
    {
        void Save(UIDocument uidoc);
        void Restore();
    }
}
