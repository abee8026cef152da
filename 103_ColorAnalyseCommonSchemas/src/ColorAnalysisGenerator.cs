/*
 * Converts the color-analysis data held in initial schema storage into range schemas and analysis
 * records, then erases the old storages. The document passed to the entry method, or through
 * IDocumentCleaner.Clean, is stored in _currentHost first, because every private helper reads it
 * from there. The run binds materials to their hosts once. It then visits each collected element
 * for the Elevation and Slope analyses, building a range schema and an AnalysisRecord when stored
 * ranges and a valid connected element exist. The schemas and records are saved in batches at the
 * end.
 */
using Autodesk.Revit.DB;
using ColorAnalyseCommonSchemas.Entities.ExtensibleStorages;
using ColorAnalyseCommonSchemas.Entities.ExtensibleStorages.InitialSchemaStorageNS;
using ColorAnalyseCommonSchemas.Entities.MultilangManagerNS;
using ColorAnalyseCommonSchemas.Entities.ParametersManagerNS;
using ColorAnalyseCommonSchemas.Entities.RevitWindowsNS.AnalysWindowNS.MVVM.ViewModel;
using ColorAnalyseCommonSchemas.Entities.SchemaRecordsJournalNS;
using ColorAnalyseCommonSchemas.Misc;
using JetBrains.Annotations;
using RevitLegendGenerator.Entities.ExtensibleStorage;
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class
    ColorAnalysisGenerator : IDocumentCleaner
{
    private readonly IInitialSchemaStorage _initialSchemaStorage;

    private readonly IRangeService _rangeService;
    private readonly IAnalysisRecordsJournal _analysisRecordsJournal;
    private readonly IElementFilterFactory _elementFilterFactory;
    private readonly IColorPalette _colorPalette;
    private readonly IParametersManager _parametersManager;
    private readonly IElementFilterProvider _elementFilterProvider;
    private readonly IMultilangProvider _multilangProvider;
    /// <summary>
    /// Document being processed; it is reassigned at the start of every run and read by all
    /// helpers.
    /// </summary>
    private Document _currentHost;

    public ColorAnalysisGenerator(IInitialSchemaStorage initialSchemaStorage, IRangeService rangeService, IAnalysisRecordsJournal analysisRecordsJournal, IElementFilterFactory elementFilterFactory, IColorPalette colorPalette, IParametersManager parametersManager, IElementFilterProvider elementFilterProvider, IMultilangProvider multilangProvider)
    {
        _initialSchemaStorage = initialSchemaStorage;

        _rangeService = rangeService;
        _analysisRecordsJournal = analysisRecordsJournal;
        _elementFilterFactory = elementFilterFactory;
        _colorPalette = colorPalette;
        _parametersManager = parametersManager;
        _elementFilterProvider = elementFilterProvider;
        _multilangProvider = multilangProvider;
    }


    /// <summary>
    /// Runs the whole conversion; its steps must stay in order, since EraseOldStorages at the end
    /// removes the data every earlier step reads.
    /// </summary>
    public void __nf680ed02dc9f6308fbfed1c0(Document currentHost)
    {
       SetCurrentHost(currentHost);

        var  grouped =_initialSchemaStorage.CollectAllColorAnalysElements(_currentHost);
        // Each element can produce at most two schemas and two records, one per analysis type
        // listed here.
        var analyses = new[] {AnalysType.Elevation, AnalysType.Slope};
        var rangeList = new List<EnvRangeSchema>();
        var analysisRecords = new List<AnalysisRecord>();
        var identityStorage = new IdentityStorage();
        var legendSettings=RangeLegendSettingsStorage.GetRangeSettings(currentHost);
        BindMaterialsToHosts();
        foreach (var item in grouped)
        {
            // A filter is created for every collected element, even one whose analyses all get
            // skipped below.
            _elementFilterFactory.CreateFilter(item);
            foreach (var analys in analyses)
            {
                var ranges = _initialSchemaStorage.GetRange(item, analys);
                if (!ranges.Any())
                    continue;
                // Returns null when there are fewer than two ranges, because no boundary values
                // can be formed.
                var rangeSchema = GetRangeSchema(ranges, analys, item);
                if(rangeSchema==null)
                    continue;
                // The schema is queued before the connected-element check, so it is saved even
                // when no record is made for it.
                rangeList.Add(rangeSchema);
                var connectedElementId = _initialSchemaStorage.GetConnectedElementId(item, analys);
                var mainElement = _currentHost.GetElement(connectedElementId);
                // Skips the record when the connected element is missing or no longer valid.
                if (!GetIsRightElement(mainElement))
                    continue;
                var savedArea = _initialSchemaStorage.GetSavedArea(item, analys);
                var elementId = identityStorage.Get(item);
                // Empty unless the element is valid and marked in identityStorage; in that case
                // the record gets an empty RangeLegendData list.
                var legendUniqueId =GetRangeLegendUniqueId(elementId, identityStorage);
                var rangeLegendDatas = new List<RangeLegendData>();
                if (!string.IsNullOrWhiteSpace(legendUniqueId))
                {
                    rangeLegendDatas.Add(new RangeLegendData(
                        ) { LegendSettings = legendSettings, RangeLegendUniqueId=legendUniqueId });
                }
                // Each record gets a fresh Guid as its UniqueId, so repeated runs never reuse ids.
                var analysisRecord = new AnalysisRecord()
                {
                    AnalysType = analys,
                    ColorAnalyseElementUniqueId = item.UniqueId,
                    ElementUniqueId = mainElement.UniqueId,
                    LinkInstanceUniqueId=string.Empty,
                    SchemaUniqueId = rangeSchema.Guid,
                    MainElementArea = savedArea,
                    RangeLegendData=rangeLegendDatas,
                    UniqueId=Guid.NewGuid().ToString(),
                };
                analysisRecords.Add(analysisRecord);
            }
        }

        // The save and journal calls happen only for non-empty batches.
        if (rangeList.Any())
        {
            _rangeService.SaveRanges(_currentHost,rangeList);   
        }

        if (analysisRecords.Any())
        {
            _analysisRecordsJournal.AddRecords(analysisRecords);
        }
        // Runs even when nothing was converted.
        _initialSchemaStorage.EraseOldStorages(_currentHost);
    }

    void IDocumentCleaner.Clean(Document document) => __nf680ed02dc9f6308fbfed1c0(document);

    private void BindMaterialsToHosts()
    {
        // Pairs every Material with the host id from the parameters manager, drops null or invalid
        // ids and groups the materials by host.
        var materialsByHost = new FilteredElementCollector(_currentHost)
            .OfClass(typeof(Material))
            .Select(GetHostIdWithElement)
            .Where(q => q.Item1 != null && q.Item1 != ElementId.InvalidElementId)
            .GroupBy(q => q.Item1)
            .ToList();
        foreach (var group in materialsByHost)
        {
            var hostId = group.Key;
            var host = _currentHost.GetElement(hostId);
            // Skips a group whose host element cannot be found or is invalid.
            if (!GetIsRightElement(host))
                continue;
            foreach (var material in group.Select(q => q.Item2).ToList())
            {
                // Stores the host's UniqueId on each material through the filter provider.
                _elementFilterProvider.SetElementValue(material, host.UniqueId);
            }
        }
    }

    private string GetRangeLegendUniqueId(ElementId elementId,IdentityStorage identityStorage)
    {
        var element = _currentHost.GetElement(elementId);
        if (!GetIsRightElement(element))
            return string.Empty;
        if (!identityStorage.IsMarked(element))
            return string.Empty;
        return element.UniqueId;
    }
    /// <summary>
    /// True only for a non-null element whose Revit object is still valid.
    /// </summary>
    private bool GetIsRightElement(Element element)
    {
        return element != null && element.IsValidObject;
    }
    private void SetCurrentHost(Document currentHost)
    {
        _currentHost = currentHost;
    }
    private EnvRangeSchema GetRangeSchema(IList<RangeElement> ranges, AnalysType analysType,
        Element mainElement)
    {

        // Boundaries are the end values of every range except the last; for three ranges ending at
        // 1, 2 and 3 this gives [1, 2] with three colors. A single range gives no boundaries.
        var valuesForRanges = ranges.Take(ranges.Count - 1).Select(q => q.EndValueDouble).ToList();
        if (!valuesForRanges.Any())
            return null;
        var allColors = ranges.Select(q => q.RevitColor).ToList();

        // One true flag per color, so the list length always matches allColors.
        var colorDefinition = Enumerable.Range(0, allColors.Count).Select(q => true).ToList();

        // The same color list is passed twice, and the range count equals the number of colors.
        var schemaMaker = new EnvRangeSchema(GetSchemaName(mainElement, analysType), analysType, valuesForRanges, allColors, allColors,
            colorDefinition, null,
            string.Empty, _colorPalette.GetPalette().UniqueId, allColors.Count, 10,
            SchemaCreationRule.NumberOfRanges);



        return schemaMaker;
    }
    /// <summary>
    /// Joins the nonblank parts with "; ", e.g. "&lt;slope caption&gt;; 12345; &lt;type name&gt;"
    /// when all three are present.
    /// </summary>
    private string GetSchemaName([CanBeNull] Element mainElement, AnalysType analysType)
    {
        var analisysName = GetAnalysName(analysType);
        var id = GetGetIdString(mainElement);
        var description = GetElementType(mainElement);


        var list = new[]
            {
                analisysName,
                id,
                description,
            }.Where(q => !string.IsNullOrWhiteSpace(q))
            .ToList();

        return string.Join("; ", list);
    }
    private string GetElementType(Element mainElement)
    {
        // Empty when the element or its type-name parameter is null.
        var elementType = mainElement?.get_Parameter(BuiltInParameter.ALL_MODEL_TYPE_NAME)?.AsString() ??
                          string.Empty;
        return elementType;
    }


    private string GetGetIdString([CanBeNull] Element mainElement)
    {
        return $"{mainElement.Id}";
    }

    private string GetAnalysName(AnalysType analysType)
    {
        switch (analysType)
        {
            case AnalysType.Slope:
                return _multilangProvider.GetText(MultiLangKey.CaptionSlopeAnalysis);
            case AnalysType.Elevation:
                return _multilangProvider.GetText(MultiLangKey.CaptionElevationAnalysis);
        }

        // Fallback text for any analysis type other than Slope or Elevation.
        return _multilangProvider.GetText(MultiLangKey.NameAnalysis);
    }

    private (ElementId, Element) GetHostIdWithElement(Element element)
    {
        return (_parametersManager.GetHostId(element), element);
    }
}
