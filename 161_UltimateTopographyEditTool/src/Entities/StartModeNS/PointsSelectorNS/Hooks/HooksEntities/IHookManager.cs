/*
 * Declares a public hook manager that is registered with a UIApplication and released with a
 * parameterless Unregister.
 */
using Autodesk.Revit.UI;

namespace UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS.Hooks.HooksEntities
{
    public interface IHookManager
    {
        void Register(Autodesk.Revit.UI.UIApplication uiapp);
        void Unregister();
    }
}
