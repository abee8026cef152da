/*
 * Runs the floor hole cap commands. It gathers floors through a per-document selector clone,
 * obtains hole profiles, and creates caps inside a transaction or transaction group. It then
 * checks each result and selects the resulting caps in the UI. The multi-cap command with
 * visualization also prepares version flags, the translator and the active document first. It
 * reports Run, Cancel and Finish to the license manager, offsets the profiles, and saves the
 * chosen settings in the document.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using RevitFloorHoleCaps.Entities;
using RevitFloorHoleCaps.Entities.ExtensibleStorage.SettingsStorage;
using RevitFloorHoleCaps.Entities.Holes;
using RevitFloorHoleCaps.Entities.Holes.Profiles;
using RevitFloorHoleCaps.Entities.Selection;
using RevitFloorHoleCaps.Entities.Transactions;
using RevitFloorHoleCaps.Services;
using RevitFloorHoleCaps.Utils.Extensions;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Autodesk.Revit.UI;
using System;
using System.Reflection;
using LicenseManager;

namespace RevitFloorHoleCaps; // the floor hole caps' own classes: other parts hold global classes of the same names

internal sealed class FloorHoleCapsFacade : IApplicationFacade
{
    private readonly IDocumentSelectorPrototype documentSelectorPrototype;
    private readonly IFloorsFactory floorsFactory;
    private readonly IFloorHoleCapsFactory capFactory;
    private readonly IFloorHoleCapCreationResultStatusCheck statusCheck;
    private readonly IFloorHoleProfileSelector profileSelector;
    private readonly ITransactionFactory transactionFactory;
    private readonly ISettingsStorage settingsStorage;

    private readonly FeatureFlags featureFlags;
    private readonly IDocumentActivator documentActivator;
    private readonly IProfileOffsetter profileOffsetter;
    private readonly IStartupHandler startupHandler;
    private readonly ITextTranslator textTranslator;

    public FloorHoleCapsFacade(
        IDocumentSelectorPrototype documentSelectorPrototype,
        IFloorsFactory floorsFactory,
        IFloorHoleCapsFactory capFactory,
        IFloorHoleCapCreationResultStatusCheck statusCheck,
        IFloorHoleProfileSelector profileSelector,
        ITransactionFactory transactionFactory,
        ISettingsStorage settingsStorage,
        FeatureFlags featureFlags,
        IDocumentActivator documentActivator,
        IProfileOffsetter profileOffsetter,
        IStartupHandler startupHandler,
        ITextTranslator textTranslator)
    {
        this.documentSelectorPrototype = documentSelectorPrototype;
        this.floorsFactory = floorsFactory;
        this.capFactory = capFactory;
        this.statusCheck = statusCheck;
        this.profileSelector = profileSelector;
        this.transactionFactory = transactionFactory;
        this.settingsStorage = settingsStorage;

        this.featureFlags = featureFlags;
        this.textTranslator = textTranslator;
        this.documentActivator = documentActivator;
        this.profileOffsetter = profileOffsetter;
        this.startupHandler = startupHandler;
    }

    public void CreateFloorsHolesCaps(UIDocument uiDocument)
    {
        // Floors already selected take priority, and the user is prompted only if there are none.
        // An empty result, for example after cancelling the prompt, ends the command before any
        // transaction opens.
        var floors = GetFloors(uiDocument).ToList();

        if (floors.IsEmpty())
        {
            return;
        }

        var document = uiDocument.Document;

        // Fixed options built from the document's default floor type plus literal values. No
        // stored settings are read for this command.
        var options = new FloorHoleCapsCreationOptions(
            document.GetDefaultElementTypeId(ElementTypeGroup.FloorType),
            ElementId.InvalidElementId,
            0,
            0,
            true,
            0);

        var result = CreateFloorHolesCaps(document, floors.Select(x => x.Id), options);

        // Only caps whose checked status is Success are selected; failed results are dropped
        // without a message.
        var ids = result
            .Where(x => x.Status == FloorHoleCapCreationStatus.Success)
            .Select(x => x.CapId)
            .ToList();
        uiDocument.Selection.SetElementIds(ids);
    }

    public void CreateSelectedFloorHoleCap(UIDocument uiDocument)
    {
        var document = uiDocument.Document;
        var options = new FloorHoleCapsCreationOptions(
            document.GetDefaultElementTypeId(ElementTypeGroup.FloorType),
            ElementId.InvalidElementId,
            0,
            0,
            true,
            0);

        var result = CreateSelectedFloorHoleCap(uiDocument, options);

        // A cancel from either the floor pick or the profile choice leaves the selection untouched
        // and shows nothing.
        if (result.Status == FloorHoleCapCreationStatus.Canceled)
        {
            return;
        }


        // Any other status still selects the returned cap id. A dialog then reports the status
        // whenever it is not Success.
        uiDocument.Selection.SetElementIds(new[] { result.CapId });

        if (result.Status != FloorHoleCapCreationStatus.Success)
        {
            TaskDialog.Show(TextLookup.GetString(1561871746),
            string.Format(TextLookup.GetString(1561871774), result.Status));
        }
    }

    public void CreateSelectedFloorHoleCaps(UIApplication uiApplication)
    {
        var uiDocument = uiApplication.ActiveUIDocument;
        var document = uiDocument.Document;

        // Must run before CreateFloorHoleCaps: it reads version flags, initialises the translator
        // and hands the active document to the activator.
        DefaultStyleFamilyTypeCreation(uiApplication);

        // These values matter only for the VisualizationMaterialId passed to the profile selector.
        // The options are rebuilt later from the settings the selector returns.
        var options = new FloorHoleCapsCreationOptionsWithVisualization(
            document.GetDefaultElementTypeId(ElementTypeGroup.FloorType),
            0,
            ElementId.InvalidElementId,
            ElementId.InvalidElementId,
            0,
            true,
            0);


        var result = CreateFloorHoleCaps(uiApplication, options);

        var ids = result
            .Where(x => x.Status == FloorHoleCapCreationStatus.Success)
            .Select(x => x.CapId)
            .ToList();

        uiDocument.Selection.SetElementIds(ids);
    }

    private void DefaultStyleFamilyTypeCreation(UIApplication uiApplication)
    {
        RevitApiVersionVerification(uiApplication);
        documentActivator.SetDocument(uiApplication.ActiveUIDocument.Document);
    }

    private void RevitApiVersionVerification(UIApplication uiApplication)
    {
        featureFlags.ReadVersion(uiApplication);
        textTranslator.Initialize();
    }

    /// <summary>
    /// The floor comes from the pre-selection or a pick, and the profile from the selector. A null
    /// at either step returns a Cancel result, which carries the floor id when a floor was found.
    /// </summary>
    public FloorHoleCapCreationResult CreateSelectedFloorHoleCap(UIDocument uiDocument, FloorHoleCapsCreationOptions options)
    {
        var floor = GetSelectedFloor(uiDocument, out var reference);

        if (floor == null)
        {
            return FloorHoleCapCreationResult.Cancel(ElementId.InvalidElementId);
        }

        var profile = profileSelector.Select(uiDocument, floor);

        if (profile ==  null)
        {
            return FloorHoleCapCreationResult.Cancel(floor.Id);
        }

        var document = uiDocument.Document;

        FloorHoleCapCreationResult result;

        using (var transaction = transactionFactory.StartTransaction(
            document,
            TextLookup.GetString(1561871717),
            false))
        {
            // The transaction is committed before the status check, so the check runs against a
            // document that already holds the cap.
            var capCreationResult = capFactory.CreateCap(document, floor, profile, options);
            transaction.Commit();

            result = statusCheck.Check(document, capCreationResult);
        }

        return result;
    }

    /// <summary>
    /// A reference with an invalid linked element id belongs to the host document and needs no
    /// transform. Otherwise the link instance's total transform maps link coordinates into the
    /// host, with a fallback to identity if the reference does not resolve to a link instance.
    /// </summary>
    private Transform GetTransform(Document document, Reference reference)
    {
        if (reference.LinkedElementId.Equals(ElementId.InvalidElementId))
        {
            return Transform.Identity;
        }

        var linkInstance = document.GetElement(reference) as RevitLinkInstance;

        if (linkInstance == null)
        {
            return Transform.Identity;
        }

        return linkInstance.GetTotalTransform();
    }

    public IReadOnlyCollection<FloorHoleCapCreationResult> CreateFloorHolesCaps(
        Document document,
        IEnumerable<ElementId> ids,
        FloorHoleCapsCreationOptions options)
    {
        // Each id is fetched as a HostObject and wrapped by the floors factory. An empty id list
        // returns an empty array without starting a transaction.
        var floors = ids
            .Select(id => floorsFactory.Create(document.GetElement(id) as HostObject))
            .ToList();

        if (floors.IsEmpty())
        {
            return new FloorHoleCapCreationResult[0];
        }

        using (var transaction = transactionFactory.StartTransaction(
            document,
            TextLookup.GetString(1561871692),
            false))
        {
            // SelectMany flattens per-floor results, so one floor with several holes contributes
            // several results, all created inside one transaction.
            var results = floors
                .SelectMany(f => capFactory.CreateCaps(document, f, options))
                .ToList();


            transaction.Commit();

            return results.Select(x => statusCheck.Check(document, x)).ToList();
        }
    }

    public IReadOnlyCollection<FloorHoleCapCreationResult> CreateFloorHoleCaps(UIApplication uiApplication, FloorHoleCapsCreationOptionsWithVisualization options)
    {
        var uiDocument = uiApplication.ActiveUIDocument;
        var document = uiDocument.Document;

        // The out reference is later passed to CreateCaps along with the floor, which lets cap
        // creation know whether the floor came from a link.
        var floor = GetSelectedFloor(uiDocument, out var reference);

        if (floor == null)
        {
            // A missing floor reports Cancel without a prior Run. The later early exits report
            // Cancel after Run, and only the completed path reports Finish.
            EnvLicenseManagerProvider.GetInstance().Cancel(uiApplication, Assembly.GetExecutingAssembly().Location);
            return new FloorHoleCapCreationResult[0];
        }


        EnvLicenseManagerProvider.GetInstance().Run(uiApplication, Assembly.GetExecutingAssembly().Location);
        // The selector returns both the profiles and the settings the user confirmed. An empty
        // profile set ends the command.
        var (profiles, floorHoleCapsSettings) = profileSelector.Select(uiDocument, floor, options.VisualizationMaterialId);

        if (profiles.IsEmpty())
        {
            EnvLicenseManagerProvider.GetInstance().Cancel(uiApplication, Assembly.GetExecutingAssembly().Location);
            return Array.Empty<FloorHoleCapCreationResult>();
        }

        // From here on the options come entirely from the returned settings, including the
        // SideOffset used on the next line.
        options = new FloorHoleCapsCreationOptionsWithVisualization(floorHoleCapsSettings);
        // Profiles are offset by the negated side offset; if none remain, the command cancels.
        var updatedProfiles = GetUpdated3DProfiles(uiApplication.ActiveUIDocument.Document, profiles, options.SideOffset);
        if (updatedProfiles.IsEmpty())
        {
            EnvLicenseManagerProvider.GetInstance().Cancel(uiApplication, Assembly.GetExecutingAssembly().Location);
            return Array.Empty<FloorHoleCapCreationResult>();
        }

        // A transaction group lets CreateCaps run its own transactions while the caps and the
        // saved settings commit as one group.
        using (var transaction = transactionFactory.StartTransactionGroup(
            document,
            TextLookup.GetString(1561871700)))
        {

            var creationResults = capFactory
                .CreateCaps(uiApplication, document, floor, updatedProfiles, options, reference)
                .ToList();

            // Settings are saved inside the same group, so they are committed together with the
            // caps.
            settingsStorage.Save(document, floorHoleCapsSettings);

            transaction.Commit();

            var resultCaps = creationResults
                .Select(x => statusCheck.Check(document, x))
                .ToList();

            EnvLicenseManagerProvider.GetInstance().Finish(uiApplication, Assembly.GetExecutingAssembly().Location);

            return resultCaps;
        }
    }

    public void OnStartUp()
    {
        startupHandler.Initialise();
    }
    /// <summary>
    /// Example: an offset of 0.00005 counts as zero, so the profiles are only copied into a new
    /// read-only collection. An offset of 0.5 calls OffsetProfiles with -0.5.
    /// </summary>
    private IReadOnlyCollection<IHoleProfile> GetUpdated3DProfiles(Document document, IReadOnlyCollection<IHoleProfile> profiles, double offset)
    {
        if (CheckOffset(offset))
        {
            return new ReadOnlyCollection<IHoleProfile>(profiles.ToList());
        }

        return profileOffsetter.OffsetProfiles(document, profiles, -offset);
    }

    private bool CheckOffset(double offset)
    {
        // Magnitudes below about 0.0001 count as zero, so tiny values do not trigger an offset.
        return Math.Abs(offset) < double.Epsilon + 0.0001;
    }

    private IEnumerable<Floor> GetFloors(UIDocument uiDocument)
    {
        var selector = documentSelectorPrototype.Create(uiDocument);
        var selectedFloors = selector.GetSelectedFloors();

        return selectedFloors.Any() ? selectedFloors : selector.SelectFloors();
    }

    private IFloor GetSelectedFloor(UIDocument uiDocument, out Reference reference)
    {
        // GetSelectedElements returns the first pre-selected floor and records its reference.
        // SelectFloor prompts only when nothing suitable is selected, and that prompt can also
        // reach floors in linked models.
        var selector = documentSelectorPrototype.Create(uiDocument);

        var element = selector.GetSelectedElements()
            ?? selector.SelectFloor();
        reference = selector.GetLastReference();
        if (element == null)
        {
            return null;
        }

        // The reference read from the selector supplies the link transform. Linked floors are
        // wrapped with their link's placement; host floors get identity.
        var transform = GetTransform(uiDocument.Document, reference);

        return floorsFactory.Create((HostObject)element, transform);
    }
}
