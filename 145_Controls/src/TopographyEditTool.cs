/*
 * These classes back an editing tool for Revit toposolids. ToposolidAdditionUpdater reacts to
 * document changes and keeps the id of one newly added toposolid, but only while the tool is in
 * edit mode and not suppressed. CategoryCheckItem groups panel states by contour part kind for
 * data binding. It raises PropertyChanged on every set of Name or IsChecked, and calls an optional
 * callback when IsChecked is set. PointSelectionState and TopographyEditTool take their
 * collaborators through constructors and keep the document and related fields as mutable state.
 */
using System;
using System.Collections.Generic;
using System.Windows;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/** Updater that records the first toposolid added to the document. */
internal sealed class ToposolidAdditionUpdater:UpdaterBase{private Autodesk.Revit.DB.ElementId addedElementId;public ToposolidAdditionUpdater(Autodesk.Revit.UI.UIControlledApplication application) :base(application) {this.Filter=new Autodesk.Revit.DB.ElementClassFilter(typeof(Autodesk.Revit.DB.Toposolid));
                // The class filter and the change type are handed to the base class. Together they
                // select additions of Toposolid elements, so modifications and deletions of
                // toposolids do not reach Execute through this registration.
                this.ChangeType=Autodesk.Revit.DB.Element.GetChangeTypeElementAddition();}/** Defines the intermediate floor creation updater type. */
public override Controls.UpdaterKind Type=>Controls.UpdaterKind.SketchIntermediateFloorCreationUpdater;/** Processes toposolid element additions. */
                /// <summary>
                /// Both guards return without touching addedElementId, so a suppressed or
                /// out-of-mode run keeps the value from the previous run. Otherwise only the first
                /// added id is kept: added ids {101, 102} store 101. An empty set makes
                /// FirstOrDefault return null, and the ?? then stores InvalidElementId, so a
                /// completed run never leaves null in the field.
                /// </summary>
                public override void Execute(Autodesk.Revit.DB.UpdaterData data) {if(this.IsSuppressed()){return;};if(!this.IsInEditMode()){return;};this.addedElementId=System.Linq.Enumerable.FirstOrDefault<Autodesk.Revit.DB.ElementId>((System.Collections.Generic.IEnumerable<Autodesk.Revit.DB.ElementId>)data.GetAddedElementIds()) ??Autodesk.Revit.DB.ElementId.InvalidElementId;}/** Specifies the change processing priority. */
/// <summary>
/// Revit runs updaters triggered by the same change grouped by this priority. This updater sits in
/// the floors, roofs and structural walls group.
/// </summary>
public override Autodesk.Revit.DB.ChangePriority GetChangePriority() =>Autodesk.Revit.DB.ChangePriority.FloorsRoofsStructuralWalls;/** Returns descriptive information about this updater's purpose. */
                /// <summary>
                /// The description text is read from the decoded constant table rather than written
                /// inline.
                /// </summary>
                public override System.String GetAdditionalInformation() =>ConstantDecoder.GetString(609_424_521);}
/** View model representing a group of elements by part kind */
internal sealed partial class CategoryCheckItem:System.ComponentModel.INotifyPropertyChanged{private readonly System.Collections.Generic.IList<IPanelState> elements;private System.Action checkedChanged;private System.String name;private System.Boolean isChecked;private readonly Int32 count;private readonly ContourPartKind category;public CategoryCheckItem(ContourPartKind kind, System.Collections.Generic.IList<IPanelState> items) {this.category=kind;
                // Name and IsChecked are set through their properties, so each raises its
                // notification during construction. The checkedChanged callback is still null at
                // that point, so setting IsChecked to true only notifies. Count is a snapshot of
                // items.Count taken here. Items added to or removed from the list later do not
                // change Count. A null items list throws at items.Count before the list is stored.
                this.Name=LocalizedNames.GetName(kind);this.count=items.Count;this.IsChecked=true;this.elements=items;}/** Event triggered when property values change */
public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;/** List of elements in this category */
/// <summary>
/// The list passed to the constructor is returned as is, not copied, so a caller that edits it
/// changes this item's contents.
/// </summary>
public System.Collections.Generic.IList<IPanelState> Elements=>this.elements;/** Gets or sets the display name of the category with property change notification */
/// <summary>
/// The notification fires on every set, even when the new name equals the old one.
/// </summary>
public System.String Name{get {return this.name;} set {this.name=value;this.OnPropertyChanged(ConstantDecoder.GetString(609_425_067));} }/** Gets or sets whether this category is selected with property change notification */
                /// <summary>
                /// The callback runs after the field is updated and before PropertyChanged, so it
                /// already sees the new value. Both fire even if the value did not change.
                /// </summary>
                public System.Boolean IsChecked{get {return this.isChecked;} set {this.isChecked=value;this.checkedChanged?.Invoke();this.OnPropertyChanged(ConstantDecoder.GetString(609_425_116));} }/** Gets the number of elements in this category */
                /// <summary>
                /// The value stays fixed from construction, even if Elements grows or shrinks.
                /// </summary>
                public Int32 Count=>this.count;/** Gets the part kind of this group */
                public ContourPartKind Category=>this.category;}
/// <summary>
/// Only the threshold settings are supplied. The points, both id lists and the document stay null
/// until assigned elsewhere in the class.
/// </summary>
internal sealed class PointSelectionState:IPositionSetter {private readonly IThresholdSettings thresholdSettings;private System.Collections.Generic.IList<Autodesk.Revit.DB.XYZ> points;private System.Collections.Generic.IList<Autodesk.Revit.DB.ElementId> selectedElementIds;private System.Collections.Generic.IList<Autodesk.Revit.DB.ElementId> affectedElementIds;private Autodesk.Revit.DB.Document document;public PointSelectionState(IThresholdSettings settings) {this.thresholdSettings=settings;}}
/** Allows modification of topography surface elements within Revit */
internal sealed class TopographyEditTool:IFlagResolver {private Autodesk.Revit.UI.Selection.Selection selection;private Autodesk.Revit.DB.Document document;private Autodesk.Revit.UI.UIDocument uiDocument;private readonly IToolHost toolHost;private readonly IMessageNotifier messageNotifier;private readonly IToolWindow toolWindow;private readonly ISelectionFilterFactory selectionFilterFactory;private readonly ISegmentEditor segmentEditor;private readonly IElementFilter elementFilter;private readonly ISettingsValues settingsValues;private readonly IFlagController flagController;private readonly ISurfaceProvider surfaceProvider;private readonly IModeSwitcher modeSwitcher;private readonly IWindowHost windowHost;private readonly IElementHighlighter elementHighlighter;private readonly IPointGenerator pointGenerator;private readonly IHighlightManager highlightManager;private readonly ISegmentFilter segmentFilter;private readonly IPointPicker2 pointPicker;private readonly EventService eventService;private readonly IUIInitializer uiInitializer;private readonly IUIRunner uiRunner;private readonly UltimateTopographyEditTool.Entities.CommonToolsNS.ViewChangeManagerNS.IViewChangeManager viewChangeManager;private readonly IInputProcessor inputProcessor;private readonly ElementCache elementCache;private readonly ISketchEditor sketchEditor;private readonly IUIStarter uiStarter;private readonly IReferenceHighlighter referenceHighlighter;private readonly IReferenceGrouper2 referenceGrouper;private readonly IDocumentService documentService;private readonly IAppLifecycle appLifecycle;private readonly IVisibilityController visibilityController;private readonly IGeometryService geometryService;private readonly UltimateTopographyEditTool.Entities.CommonToolsNS.ViewNavigatorNS.IViewNavigator viewNavigator;private readonly IPointPlacer pointPlacer;private readonly IScaleSetter scaleSetter;private readonly IPointDragHandler pointDragHandler;private readonly IEventSubscriber eventSubscriber;private Autodesk.Revit.UI.UIApplication uiApplication;private EditSession editSession;private Autodesk.Revit.DB.Reference selectedReference;public TopographyEditTool(IToolHost toolHost, IMessageNotifier messageNotifier, IToolWindow toolWindow, ISelectionFilterFactory selectionFilterFactory, ISegmentEditor segmentEditor, IElementFilter elementFilter, ISettingsValues settingsValues, IFlagController flagController, ISurfaceProvider surfaceProvider, IModeSwitcher modeSwitcher, IWindowHost windowHost, IElementHighlighter elementHighlighter, IPointGenerator pointGenerator, IHighlightManager highlightManager, ISegmentFilter segmentFilter, IPointPicker2 pointPicker, EventService eventService, IUIInitializer uiInitializer, IUIRunner uiRunner, UltimateTopographyEditTool.Entities.CommonToolsNS.ViewChangeManagerNS.IViewChangeManager viewChangeManager, IInputProcessor inputProcessor, ElementCache elementCache, ISketchEditor sketchEditor, IUIStarter uiStarter, IReferenceHighlighter referenceHighlighter, IReferenceGrouper2 referenceGrouper, IDocumentService documentService, IAppLifecycle appLifecycle, IVisibilityController visibilityController, IGeometryService geometryService, UltimateTopographyEditTool.Entities.CommonToolsNS.ViewNavigatorNS.IViewNavigator viewNavigator, IPointPlacer pointPlacer, IScaleSetter scaleSetter, IPointDragHandler pointDragHandler, IEventSubscriber eventSubscriber) {this.toolHost=toolHost;
// Each injected service is stored exactly as given, with no null checks. The selection, document,
// UI document, UI application, edit session and selected reference fields are not set by this
// constructor and start as null.
this.messageNotifier=messageNotifier;this.toolWindow=toolWindow;this.selectionFilterFactory=selectionFilterFactory;this.segmentEditor=segmentEditor;this.elementFilter=elementFilter;this.settingsValues=settingsValues;this.flagController=flagController;this.surfaceProvider=surfaceProvider;this.modeSwitcher=modeSwitcher;this.windowHost=windowHost;this.elementHighlighter=elementHighlighter;this.pointGenerator=pointGenerator;this.highlightManager=highlightManager;this.segmentFilter=segmentFilter;this.pointPicker=pointPicker;this.eventService=eventService;this.uiInitializer=uiInitializer;this.uiRunner=uiRunner;
                            this.viewChangeManager=viewChangeManager;this.inputProcessor=inputProcessor;this.elementCache=elementCache;this.sketchEditor=sketchEditor;this.uiStarter=uiStarter;this.referenceHighlighter=referenceHighlighter;this.referenceGrouper=referenceGrouper;this.documentService=documentService;this.appLifecycle=appLifecycle;this.visibilityController=visibilityController;this.geometryService=geometryService;this.viewNavigator=viewNavigator;this.pointPlacer=pointPlacer;this.scaleSetter=scaleSetter;
                            this.pointDragHandler=pointDragHandler;this.eventSubscriber=eventSubscriber;}}
