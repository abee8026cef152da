/*
 * Declares getting and setting InitialSettings for a given Revit Document, with Get reading them
 * and Set taking the settings to store.
 */
using InsertCivilData.Common;
using System.Web;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace InsertCivilData.Entities.InitialSettingsStorageNS
{
    internal interface IInitialSettingsStorage
    {
        InitialSettings Get(Document doc);
        void Set(Document doc, InitialSettings settings);
    }

}
