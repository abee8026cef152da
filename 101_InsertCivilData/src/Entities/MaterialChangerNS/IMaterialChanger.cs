/*
 * Changes the materials of a link element through the running Revit application.
 */
using Autodesk.Revit.UI;
using InsertCivilData.Entities.MainViewItemNS;

namespace InsertCivilData.Entities.MaterialChangerNS
{
    internal interface IMaterialChanger
    {
        void ChangeMaterials(UIApplication uiApp, LinkElement linkElement);
    }
}
