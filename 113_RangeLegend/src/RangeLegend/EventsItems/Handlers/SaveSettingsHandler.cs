/*
 * When Revit raises the external event, saves the LegendSettings held in Settings into the
 * document given at construction. Callers set Settings before raising the event. The save is
 * bracketed by the licence manager's Run and Finish calls.
 */
using System.Reflection;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ColorAnalyseCommonSchemas.Entities.ExtensibleStorages;
using LicenseManager;
using RangeLegend.Common.MultilangManagerNS;
using RangeLegend.Extensions;

namespace RangeLegend.EventsItems.Handlers {
    public class SaveSettingsHandler: IExternalEventHandler {
        private Document doc;

        public SaveSettingsHandler(Document doc) {
            this.doc = doc;
        }

        public LegendSettings Settings { get; set; }

        public void Execute(UIApplication uiapp) {
            EnvLicenseManagerProvider.GetInstance().Run(uiapp, Assembly.GetExecutingAssembly().Location);
            RangeLegendSettingsStorage.SaveSettings(doc, Settings);
            EnvLicenseManagerProvider.GetInstance().Finish(uiapp, Assembly.GetExecutingAssembly().Location);
        }

        public string GetName() {
            return MultiLangKey.SaveSettingsEventName.GetTextByKey();
        }
    }
}
