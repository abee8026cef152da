/*
 * Builds a colour analysis in a Revit document: a DirectShape with analysis geometry and a
 * formatted value, plus legend views of material thumbnails. Colorize(UIApplication) must run
 * first to capture the application and document. The second overload first ensures the tag
 * annotation family is loaded. In one transaction it gets or creates the DirectShape tracked in
 * the analysis records journal, sets and shifts its geometry, records the schema, hides earlier
 * legends and writes the value. It then rebuilds every still-valid legend for the current value
 * range and rewrites the journal's legend records. Finally it deletes the old legend elements in a
 * second transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ColorAnalyseCommonSchemas.Entities.DefaultMaterialManagerNS;
using ColorAnalyseCommonSchemas.Entities.ExtensibleStorages;
using ColorAnalyseCommonSchemas.Entities.MaterialsManagerNS;
using ColorAnalyseCommonSchemas.Entities.ParametersManagerNS;
using ColorAnalyseCommonSchemas.Entities.RevitWindowsNS.AnalysWindowNS.MVVM.ViewModel;
using ColorAnalyseCommonSchemas.Entities.SchemaRecordsJournalNS;
using ColorAnalyseCommonSchemas.Misc;
using RevitLegendGenerator.Entities.Options;

internal sealed class RangeLegendWriter : IElementColorizer
{
    private readonly IGeometryProvider geometryProvider;
    private readonly IAnalysisRecordsJournal analysisRecordsJournal;
    private readonly IMaterialsManager materialsManager;
    private readonly IParametersManager parametersManager;
    private readonly IAnalysisRunner analysisRunner;
    private readonly ISettingsWriter settingsWriter;
    private readonly IElementParameterWriter elementParameterWriter;
    private readonly ICalculationService calculationService;
    private readonly IElementFilterFactory elementFilterFactory;
    private readonly IDefaultMaterialManager defaultMaterialManager;
    /// <summary>
    /// These three are null until Colorize(UIApplication) is called.
    /// </summary>
    private UIApplication uiApplication;
    private Document doc;
    private UIDocument uiDocument;

    public RangeLegendWriter(
        IGeometryProvider geometryProvider,
        IAnalysisRecordsJournal analysisRecordsJournal,
        IMaterialsManager materialsManager, 
        IParametersManager parametersManager,
        IAnalysisRunner analysisRunner,
        ISettingsWriter settingsWriter,
        IElementParameterWriter elementParameterWriter,
        ICalculationService calculationService,
        IElementFilterFactory elementFilterFactory,
        IDefaultMaterialManager defaultMaterialManager)
    {
        this.geometryProvider = geometryProvider;
        this.analysisRecordsJournal = analysisRecordsJournal;
        this.materialsManager = materialsManager;
        this.parametersManager = parametersManager;
        this.analysisRunner = analysisRunner;
        this.settingsWriter = settingsWriter;
        this.elementParameterWriter = elementParameterWriter;
        this.calculationService = calculationService;
        this.elementFilterFactory = elementFilterFactory;
        this.defaultMaterialManager = defaultMaterialManager;
    }

    public void Colorize(UIApplication uiApplication)
    {
        this.uiApplication = uiApplication;
        doc = uiApplication.ActiveUIDocument.Document;
        uiDocument = this.uiApplication.ActiveUIDocument;
    }

    /// <summary>
    /// The steps run in this order so the shape exists and is recorded in the journal before its
    /// geometry, schema id and value are written. Old legends are also hidden before replacements
    /// are made.
    /// </summary>
    public void Colorize(EnvRangeSchema schema, AnalysisSource analysisSource, string directShapeAnalysId)
    {
        LoadTagFamily();
        
        //Create direct shape with analysis representation
        Transaction t = new Transaction(doc);
        try
        {
            t.Start("Создание цветной схемы");
            DirectShape directShape = GetDirectShape(directShapeAnalysId);
            IList<GeometryObject> geometryObjects = CreateSolidForDirectShape(schema, analysisSource, directShape);
            SetGeometryForDirectShapeAndMove(directShape, geometryObjects);
            SaveSchemaUniqueIdForShape(directShapeAnalysId, schema);
            HideLastAddElements(directShapeAnalysId);
            WriteValuesToDirectShape(directShape, analysisSource, schema.AnalysType);
            t.Commit();
        }
        finally
        {
            t.Dispose();
        }
        
        //Create thumbnails and arrange them in legend
        CreateLegendThumbnails(analysisSource, schema, directShapeAnalysId);
    }
    
    private void LoadTagFamily()
    {
        // The check is by family name only; if such a symbol exists, nothing is loaded and the
        // stored legend settings are left unchanged.
        bool containsFamily = new FilteredElementCollector(doc)
            .OfClass(typeof(FamilySymbol))
            .OfCategory(BuiltInCategory.OST_GenericAnnotation)
            .OfType<FamilySymbol>()
            .Any(fs => fs.FamilyName == "LorriRenColorSchema");
        if (containsFamily) return;

        const string baseName = "LorriRenColorSchema";
        var existingFamilyNames = new HashSet<string>(new FilteredElementCollector(doc).OfClass(typeof(Family)).Select(x => x.Name));
        string desiredFamilyName = NameGenerator(baseName, existingFamilyNames);
        // The generated free name goes to the default material manager, which returns the path
        // that is loaded.
        string familyTemplatePath = defaultMaterialManager.GetDefaultTagFamily(desiredFamilyName);
        
        Transaction t = new Transaction(doc);
        try
        {
            t.Start("Загрузка семейства тэга");
            doc.LoadFamily(familyTemplatePath);

            t.Commit();
        }
        finally
        {
            t.Dispose();
        }

        // The lookup uses the fixed family name again rather than desiredFamilyName.
        FamilySymbol familySymbol = new FilteredElementCollector(doc)
            .OfClass(typeof(FamilySymbol))
            .OfCategory(BuiltInCategory.OST_GenericAnnotation)
            .OfType<FamilySymbol>()
            .FirstOrDefault(fs => fs.FamilyName == "LorriRenColorSchema");

        LegendSettings legendSettings = RangeLegendSettingsStorage.GetRangeSettings(doc);
        // If no symbol with that family name is found, an empty unique id is saved.
        legendSettings.MatTagUniqueId = familySymbol?.UniqueId ?? string.Empty;
        RangeLegendSettingsStorage.SaveSettings(doc, legendSettings);
    }

    /// <summary>
    /// Returns baseName when it is unused; otherwise the first free "baseName_N", counting N from
    /// 0. For example, with {"X", "X_0"} taken, it returns "X_1". The sequence is lazy, so only
    /// candidates up to the first free one are built.
    /// </summary>
    private string NameGenerator(string baseName, HashSet<string> existingNames)
    {
        if (!existingNames.Contains(baseName))
        {
            return baseName;
        }
        else
        {
            var newNameCandidates = Enumerable.Range(0, int.MaxValue)
                .Select(suffix => $"{baseName}_{suffix}");
            
            return newNameCandidates.FirstOrDefault(n => !existingNames.Contains(n));
        }
    }
    
    private bool TagFamilyContainsSharedParam(FamilySymbol familySymbol, Guid sharedParamGuid)
    {
        // The family document is closed without saving in every case, and any exception during the
        // search yields false.
        Document editedFamilyDocument = doc.EditFamily(familySymbol.Family);
        try
        {
            return new FilteredElementCollector(editedFamilyDocument)
                .OfClass(typeof(SharedParameterElement))
                .OfType<SharedParameterElement>()
                .Any(param => param.GuidValue == sharedParamGuid);
        }
        catch
        {
            return false;
        }
        finally
        {
            editedFamilyDocument.Close(false);
        }
    }

    private DirectShape GetDirectShape(string directShapeAnalysId)
    {
        // An existing valid shape is reused; otherwise a new one is created and registered.
        return GetDirectShapeIfExist(directShapeAnalysId) ?? CreateDirectShapeForLegend(directShapeAnalysId);
    }

    private DirectShape CreateDirectShapeForLegend(string directShapeAnalysId)
    {
        // The new shape goes into the Generic Model category. Its unique id is stored under the
        // analysis id so later calls find it through the journal.
        DirectShape directShape = DirectShape.CreateElement(doc, new ElementId(BuiltInCategory.OST_GenericModel));
        elementFilterFactory.CreateFilter(directShape);
        analysisRecordsJournal.SetColorAnalysUniqueId(directShapeAnalysId, directShape.UniqueId);
        return directShape;
    }

    private DirectShape GetDirectShapeIfExist(string directShapeAnalysId)
    {
        string uniqueId = analysisRecordsJournal.GetColorAnalysElementUniqueId(directShapeAnalysId);
        // A deleted element, or one that is not a DirectShape, gives null here, which leads to a
        // new shape being created.
        DirectShape directShape = doc.GetElement(uniqueId) as DirectShape;
        if (!IsElementValid(directShape)) return null;

        return directShape;
    }
    
    private void WriteValuesToDirectShape(DirectShape directShape, AnalysisSource analysisSource, AnalysType analysType)
    {
        if (!IsElementValid(directShape)) return;

        double height = analysisRunner.CalculateValue(analysisSource, analysType);
        double adjustHeight = AdjusterHeight(height, analysType);

        // The value is formatted with the document's own units for the analysis type's internal
        // unit.
        string label = new clOldConnector(doc).Format(doc.GetUnits(), AnalysTypeExtensions.ToInternalUnit(analysType), adjustHeight);
        elementParameterWriter.SetParameter(directShape, label);
    }

    private double AdjusterHeight(double height, AnalysType analysType)
    {
        // Slope values pass through unchanged; elevations become relative to the stored base
        // elevation. For example, 12.5 with a base of 2.0 gives 10.5.
        if (!analysType.Equals(AnalysType.Elevation)) return height;

        double baseElevation = settingsWriter.GetBaseElevation();
        return height - baseElevation;
    }

    /// <summary>
    /// Необходимо для того, чтобы элементы не накладывались друг на друга
    /// </summary>
    /// <param name="schemaUniqueId"></param>
    private void HideLastAddElements(string schemaUniqueId)
    {
        // Only legends recorded under this analysis id are considered, and only those still valid
        // in the document.
        IEnumerable<Element> elements = analysisRecordsJournal.GetRangeLegendData(schemaUniqueId)
            .Select(data => data.RangeLegendUniqueId)
            .Select(doc.GetElement)
            .Where(IsElementValid);
        

        foreach (Element e in elements.ToList())
        {
            // Elements whose owner is not a view, or that the view cannot hide, are skipped.
            if (!(doc.GetElement(e.OwnerViewId) is View view)) continue;
            if(!e.CanBeHidden(view)) continue;
            view.HideElements(new List<ElementId>(){e.Id});
        }

        // Regenerates so the hidden state is reflected before the transaction commits.
        doc.Regenerate();
    }

    private void CreateLegendThumbnails(AnalysisSource analysisSource, EnvRangeSchema schema, string directShapeAnalysId)
    {
        IList<RangeLegendData> rangeLegendDataList = analysisRecordsJournal.GetRangeLegendData(directShapeAnalysId);
        // The DirectShape was created or reused in the earlier transaction, so its recorded unique
        // id resolves here.
        ElementId directShapeId = doc.GetElement(analysisRecordsJournal.GetColorAnalysElementUniqueId(directShapeAnalysId)).Id;

        List<RangeLegendData> rangeLegendsNew = new List<RangeLegendData>();
        List<string> rangeLegendUniqueIdForDeletes = new List<string>();

        (double min, double max) = calculationService.GetRange(analysisSource, schema.AnalysType);
        IList<EnvRangeElementNew> rangeElementNews = schema.GetElementsInRange(doc, min, max);

        foreach (RangeLegendData rangeLegendData in rangeLegendDataList)
        {
            Element element = doc.GetElement(rangeLegendData.RangeLegendUniqueId);
            if (!IsElementValid(element)) continue;

            // Each valid old legend is queued for deletion before its replacement is attempted. If
            // no thumbnails are found, the old legend is still deleted and no new record is kept.
            rangeLegendUniqueIdForDeletes.Add(rangeLegendData.RangeLegendUniqueId);

            ElementId ownerViewId = element.OwnerViewId;
            LegendSettings legendSettingsSaved = rangeLegendData.LegendSettings;
            View exportView = doc.GetElement(ownerViewId) as View;
            var config = new LegendCreationOptions(
              exportView
            , legendSettingsSaved.GetThumbnailOptions()
            , legendSettingsSaved.GetTagCreationOptions(doc)
            , directShapeId);

            // Null materials are dropped and the rest are sorted ascending by their order
            // parameter. Unordered materials come last because GetOrder returns int.MaxValue for
            // them.
            List<ElementId> elementIds = rangeElementNews.Select(rangeElement => materialsManager.GetBimAnalysisMaterial(rangeElement, schema.AnalysType, directShapeId)).Where(e => e != null).Select(id => doc.GetElement(id)).OrderBy(e => parametersManager.GetOrder(e)).Select(e => e.Id).ToList();
            foreach (ElementId id in elementIds)
            {
                config.AddThumbnail(id);
            }

            // With no thumbnails, no legend is generated for this entry.
            if (!CollectionHelper.AnyNullSafety(elementIds)) continue;
            // The new legend reuses the owner view and saved thumbnail and tag options of the
            // legend it replaces.
            ElementId rangeLegendId = RevitLegendGenerator.IoC.IoCContainer.ApplicationFacade.CreateLegend(uiDocument, config);
            string legendSettingsUniqueId = doc.GetElement(rangeLegendId).UniqueId;

            rangeLegendsNew.Add(new RangeLegendData()
            {
                LegendSettings = legendSettingsSaved,
                RangeLegendUniqueId = legendSettingsUniqueId,
            });
        }
        // The journal entry is replaced with only the newly created legends, so skipped entries
        // are dropped from it.
        analysisRecordsJournal.SetRangeLegendData(directShapeAnalysId, rangeLegendsNew);

        if (!CollectionHelper.AnyNullSafety(rangeLegendUniqueIdForDeletes)) return;

        Transaction t = new Transaction(doc);
        try
        {
            t.Start("Создание цветной схемы");

            // These unique ids belonged to elements that were valid when collected earlier in this
            // method.
            List<ElementId> elementIds = rangeLegendUniqueIdForDeletes.Select(doc.GetElement).Select(e => e.Id).ToList();
            doc.Delete(elementIds);
            t.Commit();
        }
        finally
        {
            t.Dispose();
        }
    }

    private bool IsElementValid(Element element)
    {
        return element != null && element.IsValidObject;
    }
    private void SaveSchemaUniqueIdForShape(string analysisDirectShapeId, EnvRangeSchema schema)
    {
        analysisRecordsJournal.SetSchemaUniqueId(analysisDirectShapeId, schema.Guid);
    }

    private void SetGeometryForDirectShapeAndMove(DirectShape directShape, IList<GeometryObject> geometryObjects)
    {
        directShape.SetShape(geometryObjects);

        // Lifts the shape by 0.1 internal length units along Z after its geometry is set.
        ElementTransformUtils.MoveElement(doc, directShape.Id, XYZ.BasisZ * 0.1);
    }

    private IList<GeometryObject> CreateSolidForDirectShape(EnvRangeSchema schema, AnalysisSource analysisSource, DirectShape directShape)
    {
        return geometryProvider.GetGeometry(uiApplication, analysisSource, schema, directShape.Id);
    }
}
