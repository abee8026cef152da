/*
 * Refreshes range legends when its external event runs, between the license run and finish calls.
 * Inside one transaction group it reads the range settings stored in the document and updates
 * legends for the UI document's active graphical view. It then copies those settings onto each
 * range legend record whose element still exists and saves the records. Assimilate merges the
 * group into one undo step. SetUiDocument must be called before the event runs, because Execute
 * reads the active view from it.
 */
using Autodesk.Revit.UI;
using ColorAnalyseCommonSchemas.Entities.ExtensibleStorages;
using ColorAnalyseCommonSchemas.Entities.SchemaRecordsJournalNS;
using LicenseManager;
using RevitLegendGenerator.Entities.Options;
using RevitLegendGenerator.IoC;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.DB;


internal sealed class LegendGenerationHandler
    : IExternalEventHandler

{
    private UIDocument _uidoc;

    private readonly Document _doc;

    public LegendGenerationHandler(Document doc)
    {
        this._doc = doc;
    }

    public UIDocument GetUiDocument()
    {
        return this._uidoc;
    }

    public void SetUiDocument(UIDocument value)
    {
        _uidoc = value;
    }

    public void Execute(UIApplication app)
    {
        EnvLicenseManagerProvider.GetInstance().Run(app, Assembly.GetExecutingAssembly().Location);

        using (TransactionGroup tg = new TransactionGroup(_doc))
        {
            tg.Start("Refresh Range Legend (schedule settings)");

            var rangeSettings = RangeLegendSettingsStorage.GetRangeSettings(_doc);

            LegendCreationOptions options = new LegendCreationOptions(
                this.GetUiDocument().ActiveGraphicalView,
                rangeSettings.GetThumbnailOptions(),
                rangeSettings.GetTagCreationOptions(_doc),
                ElementId.InvalidElementId);

            IoCContainer.ApplicationFacade
                .UpdateLegends(this.GetUiDocument(), options);

            IAnalysisRecordsJournal records = ColorAnalyseCommonSchemas.IoCContainerNS.IoCContainer.ResolveMain<IAnalysisRecordsJournal>();

            this.ReloadLegendsProperties(records, rangeSettings);

            this.SaveAnalysisRecords(records);

            tg.Assimilate();
        }

        EnvLicenseManagerProvider.GetInstance().Finish(app, Assembly.GetExecutingAssembly().Location);

    }

    /// <summary>
    /// SaveToDocument runs inside its own transaction, nested in the group that Execute started.
    /// </summary>
    private void SaveAnalysisRecords(IAnalysisRecordsJournal records)
    {
        using (Transaction t = new Transaction(_doc))
        {
            t.Start("Save analysis records");

            records.SaveToDocument();

            t.Commit();
        }
    }

    private void ReloadLegendsProperties(
        IAnalysisRecordsJournal records,
        LegendSettings rangeSettings)
    {
        // For each record id, entries whose unique id no longer resolves to a live element are
        // dropped, and the rest get the current settings. A record with three entries, one of
        // whose legends was deleted, is written back with two.
        foreach (var legendId in records.GetAllRecordsIds())
        {
            var rangeLegendData =
                records.GetRangeLegendData(legendId)
                    .Where(
                        data =>
                            this.IsElementValid(this._doc.GetElement(data.RangeLegendUniqueId)))
                    .Select(
                        data =>
                            {
                                data.LegendSettings = rangeSettings;

                                return data;
                            })
                    .ToList();

            records.SetRangeLegendData(legendId, rangeLegendData);
        }
    }

    /// <summary>
    /// GetElement returns null for an unknown unique id, and a deleted element reports
    /// IsValidObject as false.
    /// </summary>
    private bool IsElementValid(Element e)
    {
        return e != null && e.IsValidObject;
    }


    public string GetName()
    {
        return "RangeLegendExtEventHandler";
    }

}
