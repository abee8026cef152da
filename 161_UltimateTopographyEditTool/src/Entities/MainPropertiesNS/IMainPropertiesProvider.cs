/*
 * Declares a provider with a parameterless Init, a Start that takes the UIApplication, and a
 * getter that returns an ElementId.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace UltimateTopographyEditTool.Entities.MainPropertiesNS
{
    interface IMainPropertiesProvider
    {
        void Init();
        void Start(UIApplication uiApplication);
        ElementId GetLastSelectedTypeId();
    }
}
