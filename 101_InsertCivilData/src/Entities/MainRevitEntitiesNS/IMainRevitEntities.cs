/*
 * Holds the current Revit document and UI application; Init receives the application, and the
 * document can also be set directly.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace InsertCivilData.Entities.MainRevitEntitiesNS
{
    internal interface IMainRevitEntities
    {
        Document Document { get; set; }
        UIApplication UIApp { get; }

        void Init(UIApplication uiApplication);
    }
}
