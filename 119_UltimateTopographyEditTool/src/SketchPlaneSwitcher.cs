/*
 * Keeps one sketch-plane factory per view, chosen by view type, and on idle activates and
 * configures the factory of the active graphical view, one transaction per step. It also reacts to
 * view activation by returning the tool context to Idle when a view-bound command is running, and
 * intersects rays with the active view's sketch plane. Initialize must run first: it captures the
 * active documents and creates the factory dictionary that OnIdle, ResetAllFactories and the
 * lookups use. Mirror attaches and Rotate detaches the view-activation handler.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SketchPlaneManagerNS.SketchPlaneFactoriesNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// The document and UI document are captured once in Initialize and are not refreshed if another
/// document becomes active.
/// </summary>
internal sealed class SketchPlaneSwitcher : IGeometryOperations {
    private readonly IToolContext _childrenClassDescriptor;
    private readonly IToolCommandHandler _commandHandler;
    private readonly ElementFilterSource _updatersManager;
    private UIDocument _uiDoc;
    private Document _doc;
    /// <summary>
    /// Keyed by view id; a value is null for view types with no factory, and such an entry is
    /// overwritten by a new creation attempt on the next lookup.
    /// </summary>
    private Dictionary<ElementId, ISketchPlaneFactory> _sketchPlaneFactories;
    
    
    public SketchPlaneSwitcher(IToolContext childrenClassDescriptor, IToolCommandHandler commandHandler, ElementFilterSource updatersManager) {
        _childrenClassDescriptor = childrenClassDescriptor;
        _commandHandler = commandHandler;
        _updatersManager = updatersManager;
    }

    public void Initialize(UIApplication uiApp) {
        ExtractUiApp(uiApp);
        // Calling Initialize again drops all earlier factories without calling Reset on them.
        _sketchPlaneFactories  = new Dictionary<ElementId, ISketchPlaneFactory>();
    }

    private void ExtractUiApp(UIApplication uiApp) {
        _uiDoc = uiApp.ActiveUIDocument;
        _doc = uiApp.ActiveUIDocument.Document;
    }

    private void OnActivateView(object sender, ViewActivatedEventArgs e) {
        // Only the five view-bound commands are interrupted; any other command keeps running when
        // the user switches views.
        if (!IsCurrentViewTypeSettingsChangable()) {
            return;
        }
        // The context is set to Idle before the command handler runs without context.
        _childrenClassDescriptor.ApplyState(CommandId.Idle);
        _commandHandler.RunWithoutContext();
    }

    private bool IsCurrentViewTypeSettingsChangable() {
        return _childrenClassDescriptor.GetCommandId().Equals(CommandId.Floor)
               || _childrenClassDescriptor.GetCommandId().Equals(CommandId.ThreeD)
               || _childrenClassDescriptor.GetCommandId().Equals(CommandId.Ceiling) 
               || _childrenClassDescriptor.GetCommandId().Equals(CommandId.Elevation)
               || _childrenClassDescriptor.GetCommandId().Equals(CommandId.Section);
    }

    private ISketchPlaneFactory CreateNewSketchPlaneFactoryForActiveView(View itemView) {
        // Elevation views are ViewSection instances in the Revit API, so they take the third
        // branch; drafting views, schedules and other types get null.
        if (itemView is View3D itemView3D) {
            return new SketchPlaneController(itemView3D);
        }
        if (itemView is ViewPlan itemViewPlan) {
            return new ViewPlanSketchPlaneFactory(itemViewPlan);
        }
        if (itemView is ViewSection itemViewSection) {
            return new ViewSketchPlaneFactory(itemViewSection);
        }
        return null;
    }

    private Element ExtractDataCopierElementFromCurrentView(View itemView) {
        // First element of the sketch-grid category that depends on the view, or null when the
        // view has none.
        return itemView.GetDependentElements(new ElementCategoryFilter(BuiltInCategory.OST_IOSSketchGrid))
            .Select(id => _doc.GetElement(id)).FirstOrDefault();
    }
    
    /// <summary>
    /// Расставить плоскости для активного вида
    /// </summary>
    /// <param name="currHeight">Высота плоскости</param>
    public void OnIdle(double currHeight) {
        // When the view's sketch-grid element is reported as standing alone, this idle pass does
        // no plane work at all.
        if (TurnOffPlaneSketchingIfThereIsDataCopierElementAlone()) {
            return;
        }
        ISketchPlaneFactory itemSketchPlaneFactory = ExtractSketchPlaneFactoryIfItCreatedBefore(_uiDoc.ActiveGraphicalView);
        if (itemSketchPlaneFactory == null) {
            return;
        }

        // Setup runs only while IsActivated is false: hide, activate at currHeight, override
        // work-plane graphics, then the updater call. Each step has its own transaction, so a
        // failure in a later step leaves the earlier ones committed.
        if (!itemSketchPlaneFactory.IsActivated) {
            DisableSketch(itemSketchPlaneFactory);
            ActivateSketch(itemSketchPlaneFactory, currHeight);
            OverrideWorkPlaneSettings(itemSketchPlaneFactory);
            DisableUpdaters();
        }
        // Runs on every idle pass, including right after setup, so each pass opens at least one
        // transaction.
        AccordGraphicSettings(itemSketchPlaneFactory);
    }

    private bool TurnOffPlaneSketchingIfThereIsDataCopierElementAlone() {
        Element itemDataCopier = ExtractDataCopierElementFromCurrentView(_uiDoc.ActiveGraphicalView);
        if (itemDataCopier == null) {
            return false;
        }
        // The result decides whether OnIdle skips; a view without a sketch-grid element never
        // skips.
        return _updatersManager.CheckDataCopiersForPlaneAlone(itemDataCopier);
    }

    private void DisableUpdaters() {
        Element itemDataCopier = ExtractDataCopierElementFromCurrentView(_uiDoc.ActiveGraphicalView);
        if (itemDataCopier == null) {
            return ;
        }

        Transaction itemTransaction = new(_doc);
        try {
            itemTransaction.Start("DisableUpdaters");
            // The same check as in TurnOffPlaneSketchingIfThereIsDataCopierElementAlone, here
            // inside a transaction with its result discarded, so whatever model changes it makes
            // are committed.
            _updatersManager.CheckDataCopiersForPlaneAlone(itemDataCopier);
            itemTransaction.Commit();
        }
        finally {
            // Disposing a started transaction that was not committed rolls it back, so an
            // exception in the body leaves no partial change; the methods below follow the same
            // pattern.
            itemTransaction.Dispose();
        }
    }

    

    private void DisableSketch(ISketchPlaneFactory itemSketchPlaneFactory) {
        Transaction itemTransaction = new(_doc);
        try {
            itemTransaction.Start("DisableSketch");
            itemSketchPlaneFactory.Hide();
            itemTransaction.Commit();
        }
        finally {
            itemTransaction.Dispose();
        }
    }

    /// <summary>
    /// Вернуть настройки плоскости в первоначальный вид
    /// </summary>
    private void AccordGraphicSettings(ISketchPlaneFactory itemSketchPlaneFactory) {
        Transaction itemTransaction = new(_doc);
        try {
            itemTransaction.Start("SetDefaultGraphicsSettings");
            itemSketchPlaneFactory.ResetViewSettings();
            itemTransaction.Commit();
        }
        finally {
            itemTransaction.Dispose();
        }
    }

    /// <summary>
    /// Поместить информацию о фабрике в словарь - если ранее она уже была создана - получить ее, если еще не создавалась - создать
    /// и поместить информацию о ней в словарь
    /// </summary>
    private ISketchPlaneFactory ExtractSketchPlaneFactoryIfItCreatedBefore(View itemView) {
        // A stored non-null factory wins; otherwise a new one is created for the view and stored,
        // replacing a stored null.
        return ExtractSketchPlaneFactoryIfNotCreated(itemView) ?? CreateAndPlaceSketchFactoryIfItsFirstTimeWorking(itemView);
    }

    private ISketchPlaneFactory CreateAndPlaceSketchFactoryIfItsFirstTimeWorking(View itemView) {
        ISketchPlaneFactory itemSketchPlaneFactory = CreateNewSketchPlaneFactoryForActiveView(itemView);
        if (!_sketchPlaneFactories.ContainsKey(itemView.Id)) {
            _sketchPlaneFactories.Add(itemView.Id, itemSketchPlaneFactory);
        } else {
            _sketchPlaneFactories[itemView.Id] = itemSketchPlaneFactory;
        }
        return itemSketchPlaneFactory;
    }

    private ISketchPlaneFactory ExtractSketchPlaneFactoryIfNotCreated(View itemView) {
        if (!_sketchPlaneFactories.ContainsKey(itemView.Id)) {
            return null;
        }

        return _sketchPlaneFactories[itemView.Id];
    }

    private void OverrideWorkPlaneSettings(ISketchPlaneFactory itemSketchPlaneFactory) {
        Transaction itemTransaction = new(_doc);
        try {
            itemTransaction.Start("SetGraphicSettings");
            itemSketchPlaneFactory.OverrideSettingsForWorkPlane();
            itemTransaction.Commit();
        }
        finally {
            itemTransaction.Dispose();
        }
    }

    private void ActivateSketch(ISketchPlaneFactory itemSketchPlaneFactory, double currHeight) {
        Transaction itemTransaction = new(_doc);
        try {
            itemTransaction.Start("SetGraphicSettings");
            itemSketchPlaneFactory.Activate(currHeight);
            itemTransaction.Commit();
        }
        finally {
            itemTransaction.Dispose();
        }
    }

    

    /// <summary>
    /// Сбросить все плоскости
    /// </summary>
    public void ResetAllFactories() {
        // Null entries left by unsupported views are skipped by the null-conditional call.
        foreach (ISketchPlaneFactory itemFactory in _sketchPlaneFactories.Values) {
            itemFactory?.Reset();
        }
    }

    public void Mirror(UIApplication uiApp) {
        if (uiApp == null) {
            return;
        }

        uiApp.ViewActivated += OnActivateView;
    }

    public void Rotate(UIApplication uiApp) {
        if (uiApp == null) {
            return;
        }

        uiApp.ViewActivated -= OnActivateView;
    }

    public XYZ GetPlaneIntersection(XYZ rayOrigin, XYZ rayDirection) {
        // Null when there is no active graphical view or it has no sketch plane, in which case no
        // intersection is returned.
        Plane itemBasePlane = _uiDoc.ActiveGraphicalView?.SketchPlane?.GetPlane();
        if (itemBasePlane == null) {
            return null;
        }
        
        // The inverse of the plane's frame maps model points into plane coordinates, where the
        // plane itself is Z = 0.
        Transform itemTransformation = ExtractMatrix(itemBasePlane);
        double itemStartZ = itemTransformation.OfPoint(rayOrigin).Z;
        double itemEndZ = itemTransformation.OfPoint(rayOrigin + rayDirection).Z;
        // A ray parallel to the plane, with both Z values within 1e-5, has no single intersection.
        if (System.Math.Abs(itemStartZ - itemEndZ) < 0.00001) {
            return null;
        }
        // Linear interpolation to Z = 0: a start Z of 3 and an end Z of 1 give (0 - 3) / (1 - 3) =
        // 1.5, so the hit lies 1.5 direction lengths from the origin; a negative factor, a plane
        // behind the origin, is still returned.
        double multiplyCoeff = (0 - itemStartZ) / (itemEndZ - itemStartZ);
        return rayOrigin + rayDirection * multiplyCoeff;
    }

    private Transform ExtractMatrix(Plane itemBasePlane) {
        // The axes are normalized so the frame has unit length; inverting a non-unit frame would
        // scale the Z values used above.
        Transform itemTransformation = Transform.Identity;
        itemTransformation.Origin = itemBasePlane.Origin;
        itemTransformation.BasisX = itemBasePlane.XVec.Normalize();
        itemTransformation.BasisY = itemBasePlane.YVec.Normalize();
        itemTransformation.BasisZ = itemBasePlane.Normal.Normalize();
        return itemTransformation.Inverse;
    }
    
}
