/*
 * Runs one pass of the floor-to-toposolid command. It first checks levels in the active document,
 * then the user picks elements, a grouper turns them into FloorData, and an options dialog returns
 * a ConversionContext. If any step yields nothing, or no new type is requested, the license
 * manager is told to cancel and the run stops. Otherwise a boundary mode is set on each FloorData,
 * and one transaction group holds two transactions: one passes related ids to the failure-warning
 * helper, the other applies level and type modes, conversion and view setup. Start sets the
 * UIApplication and Document fields that every later step reads, so it must run first; OnStartUp
 * is the separate add-in startup hook.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using FloorToToposolidConverter.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using FloorToToposolidConverter.Entities.MultilangManagerNS;

/// <summary>
/// Collaborators are injected once and never replaced; only the UI application and document fields
/// change, and they are reset on each Start.
/// </summary>
internal sealed class RevitApplicationFacade : IApplicationFacade
{
    private readonly DataMapper _floorBaseImporter;
    private readonly ExternalCommandBase _mainWindowFacade;
    private readonly IElementGrouper _toposolidFilter;
    private readonly IElementCleaner _elementTransform;
    private readonly CommandBuilder _commandBuilder;
    private readonly CommandHelper _commandHelper;
    private readonly CacheService _cacheService;
    private readonly IRibbonBuilder _ribbonBuilder;
    private readonly HostLocator _hostLocator;
    private readonly FloorSettings _floorSettings;
    private readonly ExternalApplicationBase _applicationBase;
    private readonly IDependencyResolver _dependencyResolver;
    private readonly IRuleFactory _ruleFactory;
    private readonly ILocalizer _localizer;
    private UIApplication _uiApplication;
    private Document _document;

    public RevitApplicationFacade(DataMapper floorBaseImporter, ExternalCommandBase mainWindowFacade,
        IElementGrouper toposolidFilter, IElementCleaner elementTransform,
        CommandBuilder commandBuilder, CommandHelper commandHelper, CacheService cacheService,
        IRibbonBuilder ribbonBuilder, HostLocator hostLocator, FloorSettings floorSettings,
        ExternalApplicationBase applicationBase, IDependencyResolver dependencyResolver,
        IRuleFactory ruleFactory, ILocalizer localizer)
    {
        _floorBaseImporter = floorBaseImporter;
        _mainWindowFacade = mainWindowFacade;
        _toposolidFilter = toposolidFilter;
        _elementTransform = elementTransform;
        _commandBuilder = commandBuilder;
        _commandHelper = commandHelper;
        _cacheService = cacheService;
        _ribbonBuilder = ribbonBuilder;
        _hostLocator = hostLocator;
        _floorSettings = floorSettings;
        _applicationBase = applicationBase;
        _dependencyResolver = dependencyResolver;
        _ruleFactory = ruleFactory;
        _localizer = localizer;
    }

    public void Start(UIApplication uiApplication)
    {
        // Initialize runs outside the try, so a missing active document throws past the dialog
        // handler below instead of being shown.
        Initialize(uiApplication);
        try
        {
            // When the level check fails, the cancellation is reported to the license manager and
            // nothing else runs.
            if (!GetBindingStatus()) 
            {
                LicenseManager.EnvLicenseManagerProvider.GetInstance().Cancel(uiApplication, Assembly.GetExecutingAssembly().Location);
                return;
            }

            LoadPlugin();
        }
        catch (System.Exception ex)
        {
            // Any exception from the check or the conversion reports a cancel and is shown with
            // its message and stack trace; it is not rethrown.
            LicenseManager.EnvLicenseManagerProvider.GetInstance().Cancel(uiApplication, Assembly.GetExecutingAssembly().Location);
            var taskDialog = new TaskDialog("Exception")
            {
                MainInstruction = ex.Message,
                MainContent = ex.StackTrace
            };
            taskDialog.Show();
        }
    }
    
    public void OnStartUp(UIControlledApplication application)
    {
        // Runs at add-in startup rather than per command, registering failure handling with both
        // the ribbon builder and the controlled application.
        _localizer.Initialize();
        _ribbonBuilder.RegisterFailure();
        _applicationBase.RegisterFailureDefinition(application);
    }
    
    private bool GetBindingStatus()
    {
        return _commandHelper.ValidateLevelPresence(_document);
    }

    private void Initialize(UIApplication uiApplication)
    {
        _uiApplication = uiApplication;
        _document = uiApplication.ActiveUIDocument.Document;
        // Clearing the cache and binding FloorSettings to this document happen before the level
        // check, so both are ready for every later step.
        _cacheService.Reset();
        _floorSettings.SetDocument(_document);
    }

    private void LoadPlugin()
    {
        // There are three early exits in turn: no picked elements, nothing the grouper accepts, or
        // a dialog result without a new-type request. Each exit reports a cancel to the license
        // manager.
        var toposolidAndFloorBases = GetToposolidAndFloorBase();
        if(!toposolidAndFloorBases.Any())
        {
            LicenseManager.EnvLicenseManagerProvider.GetInstance().Cancel(_uiApplication, Assembly.GetExecutingAssembly().Location);
            return;
        }

        var toposolidAndFloorBase = GetToposolidFromAppropriateToProcess(toposolidAndFloorBases);
        if (!toposolidAndFloorBase.Any())
        {
            LicenseManager.EnvLicenseManagerProvider.GetInstance().Cancel(_uiApplication, Assembly.GetExecutingAssembly().Location);
            return;
        }
        
        var entry = GetEntry();
        if (!entry.IsNewTypeRequested())
        {
            LicenseManager.EnvLicenseManagerProvider.GetInstance().Cancel(_uiApplication, Assembly.GetExecutingAssembly().Location);
            return;
        }

        // The mode is chosen once for the whole selection and then applied to each item's boundary
        // before any transaction starts.
        var floorMode = GetFloorMode(toposolidAndFloorBase);
        SetFloorMode(toposolidAndFloorBase, floorMode);
        LicenseManager.EnvLicenseManagerProvider.GetInstance().Run(_uiApplication, Assembly.GetExecutingAssembly().Location);
        GenerateNewToposolid(toposolidAndFloorBase, entry);
        // If GenerateNewToposolid throws, Finish is skipped and Start's handler reports Cancel
        // instead.
        LicenseManager.EnvLicenseManagerProvider.GetInstance().Finish(_uiApplication, Assembly.GetExecutingAssembly().Location);
    }

    private void ApplyTypeModes(IList<FloorData> toposolidAndFloorBases, ConversionContext entry)
    {
        foreach (var toposolidAndFloorBase in toposolidAndFloorBases)
        {
            entry.ApplyTypeMode(toposolidAndFloorBase);
        }
    }

    private void ApplyLevelModes(IList<FloorData> toposolidAndFloorBases, ConversionContext entry)
    {
        foreach (var toposolidAndFloorBase in toposolidAndFloorBases)
        {
            entry.ApplyLevelMode(toposolidAndFloorBase);
        }
    }

    private void SetFloorMode(IList<FloorData> toposolidAndFloorBases, FloorMode floorMode)
    {
        foreach (var toposolidAndFloorBase in toposolidAndFloorBases)
        {
            toposolidAndFloorBase.UpdateBoundary(floorMode);
        }
    }
    
    private FloorMode GetFloorMode(IList<FloorData> toposolidAndFloorBases)
    {
        // With no eligible item the rule factory is not asked and Default is used; a single
        // eligible item is enough to ask it.
        if (!toposolidAndFloorBases.Any(t => t.IsEligible()))
        {
            return FloorMode.Default;
        }
        
        return _ruleFactory.GetFloorMode();
    }

    private void GenerateNewToposolid(IList<FloorData> toposolidAndFloorBases, ConversionContext entry)
    {
        // Only items with geometry are counted here, and with none nothing is opened or changed;
        // past this point the full list is used, not the filtered one.
        var toposolidAndFloorD = toposolidAndFloorBases.Where(t => t.HasGeometry()).ToList();
        if(!CollectionHelper.HasAny(toposolidAndFloorD))
        {
            return;
        }

        using var transactionGroup = new TransactionGroup(_document);
        {
            // Both inner transactions run inside this group: RollBack undoes the group when the
            // first did not commit, and Assimilate merges them into one undo entry named by the
            // localized key.
            transactionGroup.Start(_localizer.Translate2(MultiLangKey.TransactionGroupName));
            var isCommitted = DemolishPreviouslyGeneratedElements(toposolidAndFloorBases);
            if (!isCommitted)
            {
                transactionGroup.RollBack();
                return;
            }

            RunConversion(toposolidAndFloorBases, entry);
            transactionGroup.Assimilate();
        }
    }

    private bool DemolishPreviouslyGeneratedElements(IList<FloorData> toposolidAndFloorBases)
    {
        // Related ids of every source floor are gathered; with none there is nothing to pass on,
        // and the step counts as committed.
        var elementIds = GetElementIds(toposolidAndFloorBases);
        if (!elementIds.Any())
        {
            return true;
        }

        return Demolish(elementIds);
    }

    private bool Demolish(IList<ElementId> elementIds)
    {
        using var transaction = new Transaction(_document);
        {
            transaction.Start("Delete old toposolids");
            // The result is true only when the final status is Committed; any other status, such
            // as a commit rolled back by failure processing, makes the caller roll back the whole
            // group.
            _applicationBase.PostFailureWarning(_document, elementIds);
            transaction.Commit();
            var status = transaction.GetStatus();
            return status.Equals(TransactionStatus.Committed);
        }
    }

    private IList<ElementId> GetElementIds(IList<FloorData> toposolidAndFloorBases)
    {
        return toposolidAndFloorBases.SelectMany(GetElementIds).ToList();
    }

    private IEnumerable<ElementId> GetElementIds(FloorData toposolidAndFloorBase)
    {
        // Looks up each floor by its id and asks the dependency resolver for the ids tied to it;
        // results for all floors are flattened, so ids shared by two floors appear twice.
        var element = _document.GetElement(toposolidAndFloorBase.GetFloorId());
        var elementIds = _dependencyResolver.GetRelatedIds(element);
        return elementIds;
    }

    private IList<FloorData> GetToposolidFromAppropriateToProcess(IList<Element> elements)
    {
        return _toposolidFilter.ExtractSlabData(elements);
    }

    private void RunConversion(IList<FloorData> toposolidAndFloorBases, ConversionContext entry)
    {
        using var transaction1 = new Transaction(_document);
        {
            // LocateHosts receives the transaction before Start is called on it.
            OverrideGraphicSettingsFromBase(transaction1);
            transaction1.Start("Floor to toposolid conversion");
            
            // Level modes, then type modes, then conversion and view setup all run inside this one
            // transaction, so they commit together.
            ApplyLevelModes(toposolidAndFloorBases, entry);
            ApplyTypeModes(toposolidAndFloorBases, entry);
            ChangeIdToFamilyInstance(toposolidAndFloorBases);
            
            OverrideGraphicSettingsFromBase(entry);
            transaction1.Commit();
        }
    }
    
    private void OverrideGraphicSettingsFromBase(Transaction transaction)
    {
        _hostLocator.LocateHosts(transaction);
    }
    
    private void OverrideGraphicSettingsFromBase(ConversionContext entry)
    {
        _commandBuilder.SetView(entry);
    }
    
    private void ChangeIdToFamilyInstance(IList<FloorData> toposolidAndFloorBases)
    {
        _elementTransform.Convert(_document, toposolidAndFloorBases);
    }

    private ConversionContext GetEntry()
    {
        // The dialog's result is the ConversionContext used later for the new-type check, level
        // and type modes and view setup.
        return _mainWindowFacade.ShowOptionsDialog(_uiApplication);
    }

    private IList<Element> GetToposolidAndFloorBase()
    {
        return _floorBaseImporter.PickFloors(_uiApplication);
    }
}
