/*
 * These types back a Revit add-in that caps holes in floors: a dialog view model, pick-time
 * selection filters, an element creator and a document selector. HoleCapsViewModel holds the
 * dialog state (floor types, levels, offsets and their validity flags). Each numeric or validity
 * setter recomputes IsOkEnabled through CanConfirm before raising PropertyChanged.
 * LinkAwareSelectionFilter wraps another ISelectionFilter so that picks can reach elements inside
 * linked models. FloorHoleElementCreator stores the document and options, prepares the loops, then
 * builds a toposolid, floor or roof depending on the chosen type. DocumentSelector is a prototype
 * that is cloned per UIDocument, reads or prompts a floor selection, and keeps the last picked
 * reference.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows.Data;
using EnvironmentTextBox;
using RevitFloorHoleCaps.Entities.CurveSimplifierNS;
using RevitFloorHoleCaps.Entities.ExtensibleStorage.SettingsStorage;
using RevitFloorHoleCaps.Entities.FloorCreatorNS;
using RevitFloorHoleCaps.Entities.Holes;
using RevitFloorHoleCaps.Entities.Interface.VM;
using RevitFloorHoleCaps.Entities.MultilangManagerNS;
using RevitFloorHoleCaps.Entities.Selection;

internal sealed partial class HoleCapsViewModel : INotifyPropertyChanged
{
    /// <summary>
    /// View built by CreateFloorTypesView from the constructor's type list; its items are cast to
    /// TypeElement when the initial type is chosen.
    /// </summary>
    private ListCollectionView floorTypes;

    private TypeElement selectedType;

    private List<Element> levelList;

    private Element selectedLevel;

    private bool includeInteriorPoints;

    private bool isOkEnabled;

    /// <summary>
    /// Nullable dialog outcome; the constructor sets it to false, and outside code can only read
    /// it.
    /// </summary>
    private bool? result;

    private double offsetFromLevel;

    private bool isOffsetFromValid;

    /// <summary>
    /// Backing delegate for PropertyChanged, changed only through the lock-free add and remove
    /// accessors below.
    /// </summary>
    private PropertyChangedEventHandler propertyChanged;

    private Document document;

    private double relatedElevation;

    private bool isRelatedElevationValid;

    private double sideOffset;

    private bool isSideOffsetValid;

    /// <summary>
    /// If no type matches selectedTypeId, the first type in the view is used; with an empty view
    /// SelectedType is null. Levels are picked the same way: the one whose Id equals
    /// defaultLevel.Id, otherwise the first.
    /// </summary>
    public HoleCapsViewModel(IList<Element> types, ElementId selectedTypeId, IList<Element> levels, Element defaultLevel, double offsetFromLevel, FloorHoleCapsSettings settings, Document document, double sideOffset)
    {
        this.Document = document;
        ListCollectionView modelType = this.CreateFloorTypesView(types);
        this.FloorTypes = modelType;
        this.SelectedType = modelType.Cast<TypeElement>().FirstOrDefault<TypeElement>(type => type.Id == selectedTypeId) ?? modelType.Cast<TypeElement>().FirstOrDefault<TypeElement>();
        List<Element> list = levels.ToList<Element>();
        this.LevelList = list;
        this.SelectedLevel = list.FirstOrDefault<Element>(item => item.Id == defaultLevel.Id) ?? list.FirstOrDefault<Element>();
        this.OffsetFromLevel = offsetFromLevel;
        // Each validity flag is set to true right after its value. Because every one of these
        // setters recomputes IsOkEnabled, the value left after construction comes from the last
        // call, IsSideOffsetValid.
        this.IsOffsetFromValid = true;
        this.RelatedElevation = settings.RelatedElevation;
        this.IsRelatedElevationValid = true;
        this.SideOffset = sideOffset;
        this.IsSideOffsetValid = true;
        this.IncludeInteriorPoints = settings.IncludeInteriorPoints;
        // The dialog starts with a false result.
        this.Result = new bool?(false);
    }

    /// <summary>
    /// A new command wrapping the IsValueValid predicate on doubles is created on each read.
    /// </summary>
    public RelayCommandWithResult CheckCommand => new RelayCommandWithResult(new Predicate<double>(this.IsValueValid));

    public ListCollectionView FloorTypes
    {
        get => this.floorTypes;
        set
        {
            this.floorTypes = value;
            // An empty property name tells WPF bindings that every property may have changed, so
            // the whole view refreshes, not just FloorTypes.
            this.NotifyPropertyChanged(string.Empty);
        }
    }

    public List<Element> LevelList
    {
        get => this.levelList;
        set
        {
            this.levelList = value;
            this.NotifyPropertyChanged(string.Empty);
        }
    }

    public TypeElement SelectedType
    {
        get => this.selectedType;
        set
        {
            this.selectedType = value;
            this.NotifyPropertyChanged(string.Empty);
        }
    }

    public bool? Result
    {
        get => this.result;
        private set => this.result = value;
    }

    /// <summary>
    /// CreateOptions builds a fresh options object on every read, so it reflects the current
    /// selections at that moment.
    /// </summary>
    public FloorHoleCapsCreationOptionsWithVisualization Options => this.CreateOptions();

    public Element SelectedLevel
    {
        get => this.selectedLevel;
        set
        {
            this.selectedLevel = value;
            this.NotifyPropertyChanged(string.Empty);
        }
    }

    public double OffsetFromLevel
    {
        get => this.offsetFromLevel;
        set
        {
            this.offsetFromLevel = value;
            // IsOkEnabled is updated before this property's own notification, and its setter
            // raises one of its own, so a single change yields two notifications.
            this.IsOkEnabled = this.CanConfirm();
            this.NotifyPropertyChanged(string.Empty);
        }
    }

    public bool IsOffsetFromValid
    {
        get => this.isOffsetFromValid;
        set
        {
            this.isOffsetFromValid = value;
            this.IsOkEnabled = this.CanConfirm();
            this.NotifyPropertyChanged(string.Empty);
        }
    }

    public bool IncludeInteriorPoints
    {
        get => this.includeInteriorPoints;
        set
        {
            this.includeInteriorPoints = value;
            this.NotifyPropertyChanged(string.Empty);
        }
    }

    public event PropertyChangedEventHandler PropertyChanged
    {
        // Thread-safe subscription without a lock: take a snapshot of the delegate, combine the
        // handler into it, and store the result only if the field still holds the snapshot.
        add
        {
            var propertyChangedEventHandler = this.propertyChanged;
            PropertyChangedEventHandler propertyChangedEventHandler2;
            do
            {
                propertyChangedEventHandler2 = propertyChangedEventHandler;
                var value2 = (PropertyChangedEventHandler)Delegate.Combine(propertyChangedEventHandler2, value);
                // If another thread changed the field meanwhile, CompareExchange returns that
                // newer delegate, which differs from the snapshot, so the loop retries using it.
                propertyChangedEventHandler = Interlocked.CompareExchange(ref this.propertyChanged, value2, propertyChangedEventHandler2);
            } while (propertyChangedEventHandler != propertyChangedEventHandler2);
        }
        // Mirrors add, using Delegate.Remove inside the same retry loop.
        remove
        {
            var propertyChangedEventHandler = this.propertyChanged;
            PropertyChangedEventHandler propertyChangedEventHandler2;
            do
            {
                propertyChangedEventHandler2 = propertyChangedEventHandler;
                var value2 = (PropertyChangedEventHandler)Delegate.Remove(propertyChangedEventHandler2, value);
                propertyChangedEventHandler = Interlocked.CompareExchange(ref this.propertyChanged, value2, propertyChangedEventHandler2);
            } while (propertyChangedEventHandler != propertyChangedEventHandler2);
        }
    }

    /// <summary>
    /// OkCommand and CancelCommand are new instances on each read, wrapping Cancel and Confirm.
    /// </summary>
    public RelayCommand<IInitializer> CancelCommand => new RelayCommand<IInitializer>(new Action<IInitializer>(this.Cancel));

    public RelayCommand<IInitializer> OkCommand => new RelayCommand<IInitializer>(new Action<IInitializer>(this.Confirm));

    public bool IsOkEnabled
    {
        get => this.isOkEnabled;
        set
        {
            this.isOkEnabled = value;
            this.NotifyPropertyChanged(string.Empty);
        }
    }

    public Document Document
    {
        get => this.document;
        set
        {
            this.document = value;
            this.NotifyPropertyChanged(string.Empty);
        }
    }

    public double RelatedElevation
    {
        get => this.relatedElevation;
        set
        {
            this.relatedElevation = value;
            this.IsOkEnabled = this.CanConfirm();
            this.NotifyPropertyChanged(string.Empty);
        }
    }

    public bool IsRelatedElevationValid
    {
        get => this.isRelatedElevationValid;
        set
        {
            this.isRelatedElevationValid = value;
            this.IsOkEnabled = this.CanConfirm();
            this.NotifyPropertyChanged(string.Empty);
        }
    }

    public double SideOffset
    {
        get => this.sideOffset;
        set
        {
            this.sideOffset = value;
            this.IsOkEnabled = this.CanConfirm();
            this.NotifyPropertyChanged(string.Empty);
        }
    }

    public bool IsSideOffsetValid
    {
        get => this.isSideOffsetValid;
        set
        {
            this.isSideOffsetValid = value;
            this.IsOkEnabled = this.CanConfirm();
            this.NotifyPropertyChanged(string.Empty);
        }
    }
}

internal sealed class LinkAwareSelectionFilter : ISelectionFilter
{
    private ISelectionFilter innerFilter;

    private Document linkDocument;

    private Document hostDocument;

    public LinkAwareSelectionFilter(ISelectionFilter filter)
    {
        this.innerFilter = filter;
    }

    /// <summary>
    /// Remembers the document of the element under the cursor for AllowReference to use. A link
    /// instance is always accepted so the pick can go into the linked model, and its linked
    /// document is stored. Any other element is judged by the inner filter, and its own document is
    /// stored.
    /// </summary>
    public bool AllowElement(Element element)
    {
        this.hostDocument = element.Document;
        if (element is RevitLinkInstance revitLinkInstance) {
            this.linkDocument = revitLinkInstance.GetLinkDocument();
            return true;
        }
        var flag = this.innerFilter.AllowElement(element);
        this.linkDocument = element.Document;
        return flag;
    }

    public bool AllowReference(Reference reference, XYZ position)
    {
        // Uses the documents stored by the latest AllowElement call, so AllowElement must run
        // first. A reference whose host element is not a link instance is accepted here, since
        // AllowElement already filtered it. For a link, the linked element is looked up in the
        // linked document and handed to the inner filter.
        if (!(this.hostDocument.GetElement(reference) is RevitLinkInstance)) {
            return true;
        }
        var element = this.linkDocument.GetElement(reference.LinkedElementId);
        return this.innerFilter.AllowElement(element);
    }
}

internal sealed class DocumentCommandHandler : IHoleIntersectionChecker
{
    private Document document;
}

internal sealed class HoleProfileBuilder : IHoleProfileOffsetter
{
    private readonly IProfileSplitter profileSplitter;

    private Document document;

    public HoleProfileBuilder(IProfileSplitter splitter) => this.profileSplitter = splitter;
}

internal sealed class DirectShapeCreator : IElementResolver
{
    private Document document;

    /// <summary>
    /// New shapes are placed in the Generic Model category.
    /// </summary>
    private ElementId categoryId = new ElementId(BuiltInCategory.OST_GenericModel);

    private ElementId resolvedId;
}

internal sealed class CompositeHandler : IHoleProfileCreator
{
    /// <summary>
    /// Two profile creators, loop handler first, then line handler.
    /// </summary>
    private readonly IList<IHoleProfileCreator> creators = new List<IHoleProfileCreator>
    {
        new LoopProfileHandler(),
        new LineHandler()
    };
}

internal sealed partial class FloorHoleElementCreator : IElementCreator
{
    private readonly ICurveSimplifier curveSimplifier;

    private FloorHoleCapsCreationOptions options;

    private readonly IToposolidSettings toposolidSettings;

    private Document document;

    public FloorHoleElementCreator(ICurveSimplifier simplifier, IToposolidSettings settings)
    {
        this.curveSimplifier = simplifier;
        this.toposolidSettings = settings;
    }

    /// <summary>
    /// Stores document and options in fields that the helper methods read, then prepares the loops
    /// before the type lookup. The toposolid branch is tested first, so a toposolid type takes it
    /// only when UseToposolid is true. Otherwise a FloorType gives a floor and a RoofType gives a
    /// roof. Any other element gives null.
    /// </summary>
    public HostObject Create(Document document, IList<CurveLoop> loops, FloorHoleCapsCreationOptions options)
    {
        this.document = document;
        this.options = options;
        loops = this.PrepareLoops(loops);
        var element = this.document.GetElement(options.TypeId);
        if (this.UseToposolid() && this.IsToposolidType(element)) {
            return this.CreateToposolid(loops, options);
        }
        if (element is FloorType) {
            return this.CreateFloor(loops, options);
        }
        if (element is RoofType) {
            return this.CreateRoof(loops, options);
        }
        return null;
    }
}

internal sealed class DefaultHoleOptions : IToposolidSettings
{
    private int? cachedValue;
}

internal sealed partial class DocumentSelector : IDocumentSelector, IDocumentSelectorPrototype
{
    private readonly ISelectionFiltersFactory filtersFactory;

    private readonly IMultilangTranslator translator;

    private UIDocument uiDocument;

    /// <summary>
    /// Set by GetSelectedElements and SelectFloor, and returned by GetLastReference.
    /// </summary>
    private Reference lastReference;

    public DocumentSelector(ISelectionFiltersFactory factory, IMultilangTranslator multilangTranslator)
    {
        this.filtersFactory = factory;
        this.translator = multilangTranslator;
    }

    /// <summary>
    /// MemberwiseClone makes a shallow copy: the factory and translator are shared, and only the
    /// clone gets the UIDocument, so the prototype itself stays unbound.
    /// </summary>
    public IDocumentSelector Create(UIDocument document)
    {
        var selector = (DocumentSelector)this.MemberwiseClone();
        selector.uiDocument = document;
        return selector;
    }

    /// <summary>
    /// Current selection ids are resolved in the document and kept only where the floors filter
    /// allows them. The Cast to Floor relies on that filter passing Floor elements only.
    /// </summary>
    public IReadOnlyCollection<Floor> GetSelectedFloors()
    {
        var selectFloorsSelectionFilter = this.filtersFactory.CreateFloorsSelectionFilter();
        return this.uiDocument.Selection.GetElementIds().Select(this.uiDocument.Document.GetElement)
            .Where(selectFloorsSelectionFilter.AllowElement).Cast<Floor>().ToList<Floor>();
    }

    public IReadOnlyCollection<Floor> SelectFloors()
    {
        var selectFloorsSelectionFilter = this.filtersFactory.CreateFloorsSelectionFilter();
        // When the user cancels the pick, Revit throws OperationCanceledException; this is
        // returned as an empty array rather than propagated.
        try {
            return this.uiDocument
                .Selection.PickObjects(ObjectType.Element, selectFloorsSelectionFilter,
                    this.translator.Translate(MultiLangKey.FilterSelectFloorsText))
                .Select(this.uiDocument.Document.GetElement).Cast<Floor>().ToList<Floor>();
        }
        catch (Autodesk.Revit.Exceptions.OperationCanceledException) {
            return new Floor[0];
        }
    }

    public Element GetSelectedElements()
    {
        var selectFloorsSelectionFilter = this.filtersFactory.CreateFloorsSelectionFilter();
        // Takes the first selected element that passes the floors filter. If none passes, null is
        // returned and lastReference keeps its earlier value.
        var element2 = this.uiDocument.Selection.GetElementIds().Select(this.uiDocument.Document.GetElement)
            .Where(selectFloorsSelectionFilter.AllowElement).FirstOrDefault<Element>();
        if (element2 != null) {
            this.lastReference = new Reference(element2);
        }
        return element2;
    }

    public Element SelectFloor()
    {
        // Uses the link-including filter and a point-on-element pick, so the picked reference can
        // point into a linked model. ResolveElement turns that reference into an element.
        var selectFloorsSelectionFilterIncludeLinks = this.filtersFactory.CreateFloorsSelectionFilterIncludeLinks();
        try {
            this.lastReference = this.uiDocument.Selection.PickObject(ObjectType.PointOnElement,
                selectFloorsSelectionFilterIncludeLinks,
                this.translator.Translate(MultiLangKey.FilterSelectFloorText));
            return this.ResolveElement(this.lastReference);
        }
        catch (Autodesk.Revit.Exceptions.OperationCanceledException) {
            return null;
        }
    }

    public Reference GetLastReference() => this.lastReference;
}

internal static class IntersectionHelpers
{
}

internal sealed class HoleProfileFilter : IHoleProfileBuilder
{
}
