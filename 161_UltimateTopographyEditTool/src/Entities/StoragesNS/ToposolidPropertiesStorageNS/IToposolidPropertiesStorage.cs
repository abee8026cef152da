/*
 * Reads and saves a ToposolidPropertiesBase per Document rather than per element, unlike the
 * element-based storages beside it.
 */
using UltimateTopographyEditTool.Entities.MainPropertiesNS;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace UltimateTopographyEditTool.Entities.StoragesNS.ToposolidPropertiesStorageNS
{
    internal interface IToposolidPropertiesStorage
    {
        ToposolidPropertiesBase Get(Document doc);
        void Save(Document document, ToposolidPropertiesBase propertiesBase);
    }
}
