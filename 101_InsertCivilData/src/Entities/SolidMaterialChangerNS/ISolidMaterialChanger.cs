/*
 * Contract built around a family document that is opened from a UIApplication with a list of
 * material names. It changes Solids to a named material and returns the resulting Solids, and it
 * can close or clear that document.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;

namespace InsertCivilData.Entities.SolidMaterialChangerNS
{
    internal interface ISolidMaterialChanger

    {
        void OpenFamilyDoc(UIApplication uiApp, IList<string> materialNames);

        IList<Solid> ChangeMaterial(IList<Solid> solidList, string materialName);

        void CloseFamilyDoc();

        void ClearFamilyDocument();
    }
}
