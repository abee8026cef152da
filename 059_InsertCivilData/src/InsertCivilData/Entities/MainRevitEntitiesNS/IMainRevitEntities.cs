/*
 * Declares an Init that takes a UIApplication, a settable Document property, and a read-only
 * UIApplication property.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace InsertCivilData.Entities.MainRevitEntitiesNS
{
    internal interface IMainRevitEntities
    {
        void Init(UIApplication uiApplication);
        Document Document { get; set; }
        UIApplication UIApp { get; }
    }

}
