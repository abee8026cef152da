/*
 * Manages temporary sketch planes per Revit view. Activate takes the active graphical view, reuses
 * the factory stored under that view's id or creates one, and on first use runs hide, override,
 * set-plane and mark steps, each in its own transaction, before resetting the view's settings.
 * Init must run before Activate or Reset, because it sets the document fields and creates the
 * dictionary. A ViewActivated handler sends Esc while one of the topography editing modes is
 * active. IntersectRayWithPlane intersects a ray with the active view's sketch plane.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CurrentStateNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.PressKeyNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SketchPlaneManagerNS.ExpandedWorkPlaneMarkStorageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SketchPlaneManagerNS.SketchPlaneFactoriesNS;
using UltimateTopographyEditTool.Common.EnumsNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.SketchPlaneManagerNS;

internal class SketchPlaneManager : ISketchPlaneManager
{
    private readonly ICurrentState _currentState;
    private readonly IPressKey _pressKey;
    private readonly IExpandedWorkPlaneMarkStorage _expandedWorkPlaneMarkStorage;
    private UIDocument _uiDoc;
    private Autodesk.Revit.DB.Document _doc;
    /// <summary>
    /// Values can be null, because GetFactory returns null for unsupported views; Reset skips such
    /// entries.
    /// </summary>
    private Dictionary<ElementId, ISketchPlaneFactory> _dict; // ключ - id вида, в котором активирована рабочая плоскость
    
    public SketchPlaneManager(ICurrentState currentState, IPressKey pressKey, IExpandedWorkPlaneMarkStorage expandedWorkPlaneMarkStorage)
    {
        _currentState = currentState;
        _pressKey = pressKey;
        _expandedWorkPlaneMarkStorage = expandedWorkPlaneMarkStorage;
    }

    public void Init(UIApplication uiApp)
    {
        SetVariables(uiApp);
        _dict = new Dictionary<ElementId, ISketchPlaneFactory>();
    }
    private void SetVariables(UIApplication uiApp)
    {
        _uiDoc = uiApp.ActiveUIDocument;
        _doc = uiApp.ActiveUIDocument.Document;
    }
    /// <summary>
    /// Attached and detached only through EnableViewChangeHandler and DisableViewChangeHandler.
    /// </summary>
    private void ActivateWorkPlane(object sender, ViewActivatedEventArgs e)
    {
        // если это режим создания/редактирования топографии, то во избежания ошибок делает отмену выбора
        if (IsProperModeToSendEscWhileViewChange() == false) return;
        // PostAction is changed before the key press, so the state already reads
        // DoNothingAfterCancel when Esc is sent.
        _currentState.PostAction = PostAction.DoNothingAfterCancel;
        _pressKey.Esc();
    }

    private bool IsProperModeToSendEscWhileViewChange()
    {
        return _currentState.PostAction.Equals(PostAction.CreateNewTopo) || _currentState.PostAction.Equals(PostAction.EditExistingTopo) ||
               _currentState.PostAction.Equals(PostAction.CreateBasisPoints) || _currentState.PostAction.Equals(PostAction.EditBasisPoints) ||
               _currentState.PostAction.Equals(PostAction.EditCoordinatesByPoint);
    }
    /// <summary>
    /// Any view that is not 3D, plan or section yields null, and Activate then does nothing.
    /// </summary>
    private ISketchPlaneFactory? GetFactory(View view)
    {
        if (view is View3D view3D) return new View3DSketchPlaneFactory(view3D);
        if (view is ViewPlan viewPlan) return new ViewPlanSketchPlaneFactory(viewPlan);
        if (view is ViewSection viewSection) return new ViewSectionPlaneFactory(viewSection);
        return null;
    }

    /// <summary>
    /// Takes the first element of category OST_CLines that depends on the view, or null when there
    /// is none.
    /// </summary>
    private Element? GetWorkPlane(View view)
    {
        return view.GetDependentElements(new ElementCategoryFilter(BuiltInCategory.OST_CLines)).Select(_doc.GetElement).FirstOrDefault();
    }

    public void Activate(double elevation = 0)
    {
        // A plane already marked in storage means this view was expanded before, so the whole
        // activation is skipped.
        if (IsAlreadyExpanded()) return;
        ISketchPlaneFactory? factory = GetOrCreateFactory(_uiDoc.ActiveGraphicalView);
        if (factory == null) return;
        // The four setup steps run once per factory; the visibility reset below runs on every
        // call.
        if (factory.IsActivated == false)
        {
            HideWorkPlane(factory);
            OverrideSettings(factory);
            SetNewWorkPlane(factory, elevation);
            // Marking comes last so the plane found after the new one is set is the one recorded,
            // which IsAlreadyExpanded checks on later calls.
            MarkWorkingPlane();
        }
        OverrideVisibilityOfAnotherPlanes(factory);
    }

    private bool IsAlreadyExpanded()
    {
        Element? workPlane = GetWorkPlane(_uiDoc.ActiveGraphicalView);
        if (workPlane == null) return false;
        return _expandedWorkPlaneMarkStorage.IsMarked(workPlane);
    }
    private void MarkWorkingPlane()
    {
        Element? workPlane = GetWorkPlane(_uiDoc.ActiveGraphicalView);
        if (workPlane == null) return;
        using Transaction t = new Transaction(_doc, "Metadata for workplane");
        t.Start();
        _expandedWorkPlaneMarkStorage.Mark(workPlane);
        t.Commit();
    }
    private void HideWorkPlane(ISketchPlaneFactory factory)
    {
        using Transaction t = new Transaction(_doc, "Workplane disabling");
        t.Start();
        factory.Hide();
        t.Commit();
    }

    private void OverrideVisibilityOfAnotherPlanes(ISketchPlaneFactory factory)
    {
        using Transaction t = new Transaction(_doc, "Planes overriding");
        t.Start();
        factory.ResetViewSettings();
        t.Commit();
    }

    private ISketchPlaneFactory GetOrCreateFactory(View view)
    {
        ISketchPlaneFactory? factory = GetAlreadyCreatedFactory(view);
        factory ??= CreateNew(view);
        return factory;
    }
    private ISketchPlaneFactory CreateNew(View view)
    {
        ISketchPlaneFactory factory = GetFactory(view);
        // A key can already exist when its stored value is null, so the entry is overwritten; Add
        // would throw on a duplicate key.
        if (_dict.ContainsKey(view.Id)) _dict[view.Id] = factory;
        else _dict.Add(view.Id, factory);
        return factory;
    }
    private ISketchPlaneFactory? GetAlreadyCreatedFactory(View view)
    {
        if (_dict.ContainsKey(view.Id) == false) return null;
        return _dict[view.Id];
    }
    private void OverrideSettings(ISketchPlaneFactory factory)
    {
        using Transaction t = new Transaction(_doc, "Element settings overriding");
        t.Start();
        factory.OverrideSettingsForWorkPlane();
        t.Commit();
    }

    private void SetNewWorkPlane(ISketchPlaneFactory factory, double elevation)
    {
        using Transaction t = new Transaction(_doc, "Set new workplane");
        t.Start();
        factory.Activate(elevation);
        t.Commit();
    }

    /// <summary>
    /// Opens no transaction and does not clear the dictionary, so stored factories are reused by
    /// later Activate calls.
    /// </summary>
    public void Reset()
    {
        foreach (ISketchPlaneFactory? factory in _dict.Values)
        {
            if (factory == null) continue;
            factory.Reset();
        }
    }
    public void EnableViewChangeHandler(UIApplication uiApp)
    {
        if (uiApp == null) return;
        // C# events accept duplicate subscriptions, so enabling twice makes the handler run twice
        // per view change.
        uiApp.ViewActivated += ActivateWorkPlane;
    }
    public void DisableViewChangeHandler(UIApplication uiApp)
    {
        if (uiApp == null) return;
        uiApp.ViewActivated -= ActivateWorkPlane;
    }

    /// <summary>
    /// Maps both ray points into plane-local coordinates, where Z is the signed distance from the
    /// plane, and solves linearly for Z = 0. Example: plane z=0, origin (0,0,10), direction
    /// (0,0,-2): z0=10, z1=8, t=-10/(8-10)=5, result (0,0,0). A negative t is also returned, giving
    /// a point behind the origin.
    /// </summary>
    public XYZ? IntersectRayWithPlane(XYZ origin, XYZ direction)
    {
        Plane? plane = _uiDoc.ActiveGraphicalView?.SketchPlane?.GetPlane();
        if (plane == null) return null;

        Transform transform = CreateTransformFromPlane(plane);

        double z0 = transform.OfPoint(origin).Z;
        double z1 = transform.OfPoint(origin + direction).Z;

        // The test uses the change in Z over the whole direction vector, so a very short direction
        // is also treated as parallel.
        if (Math.Abs(z0 - z1) < 1e-6) return null; // луч параллелен плоскости

        double t = (0 - z0) / (z1 - z0);
        return origin + direction * t;
    }

    private Transform CreateTransformFromPlane(Plane plane)
    {
        Transform transform = Transform.Identity;
        transform.Origin = plane.Origin;
        transform.BasisX = plane.XVec.Normalize();
        transform.BasisY = plane.YVec.Normalize();
        transform.BasisZ = plane.Normal.Normalize();
        // The transform built here maps plane coordinates to world coordinates; its inverse maps
        // world points into the plane's frame.
        return transform.Inverse;
    }
}
