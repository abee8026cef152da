/*
 * Declares property handling around ToposolidPropertiesBase. It is set up from a UIApplication and
 * then from an ElementId. It hands out the current properties and accepts them back, applies them
 * to an Element apart from level and offset, and manages a reference surface type id.
 */
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.MainPropertiesNS.PropertiesManagerNS
{
    interface IPropertiesManager
    {
        void Init(UIApplication uiApp);
        void SetInitialProperties(ElementId elemId);
        ToposolidPropertiesBase GetCurrentProperties();
        void SaveProperties(ToposolidPropertiesBase toposolidPropertiesBase);
        ElementId GetReferenceSurfaceTypeId();
        void SetPropertiesExceptLevelAndOffset(Element elem);
        void DeleteReferenceSurfaceType();
        void SavePropertiesToDocument();
    }
}
