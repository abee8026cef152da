/// <summary>
/// Builds Revit DirectShape elements from geometry lists and drives a per-view sketch-plane
/// workflow around a curb ramp pick. DirectShapeCreator flattens the input so that any unbound
/// curve is replaced by two Hermite splines made from its tessellation, and then sets the result as
/// the shape of a new element. ViewSketchPlaneHandler caches one factory per view id, chosen by
/// view type. For a factory that is not yet activated, it runs hide, activate and override in that
/// order, each in its own committed transaction. SelectionCommand runs the pick inside a
/// transaction group that it always rolls back, so nothing the pick writes stays in the document.
/// </summary>
internal sealed class DirectShapeCreator : IShapeCreator {
    /// <summary>
    /// Null until SetDocument is called; CreateShape uses it without a check, so SetDocument must
    /// run first.
    /// </summary>
    private Autodesk.Revit.DB.Document document;
    private Autodesk.Revit.DB.ElementId categoryId = new Autodesk.Revit.DB.ElementId(-2000151);
    public DirectShapeCreator() {
    }
    public void SetDocument(Autodesk.Revit.DB.Document document) {
        this.document = document;
    }
    /// <summary>
    /// Creates the element first and then hands SetShape the flattened geometry, so a curve dropped
    /// during preparation never reaches SetShape. Like any Revit element creation, this needs an
    /// open transaction on the stored document.
    /// </summary>
    public Autodesk.Revit.DB.ElementId CreateShape(System.Collections.Generic.IList<Autodesk.Revit.DB.GeometryObject> geometry) {
        Autodesk.Revit.DB.DirectShape shape = Autodesk.Revit.DB.DirectShape.CreateElement(document, this.categoryId);
        System.Collections.Generic.IList<Autodesk.Revit.DB.GeometryObject> prepared = this.PrepareGeometry(geometry);
        shape.SetShape(prepared);
        Autodesk.Revit.DB.ElementId id = ((Autodesk.Revit.DB.Element)shape).Id;
        return id;
    }
    public Autodesk.Revit.DB.ElementId CreateShape(Autodesk.Revit.DB.GeometryObject geometryObject) {
        // Wraps the single object in a one-item list so both overloads share the same preparation
        // path.
        Autodesk.Revit.DB.ElementId id = this.CreateShape((System.Collections.Generic.IList<Autodesk.Revit.DB.GeometryObject>)new System.Collections.Generic.List<Autodesk.Revit.DB.GeometryObject>(){geometryObject});
        return id;
    }
    private System.Collections.Generic.IList<Autodesk.Revit.DB.GeometryObject> PrepareGeometry(System.Collections.Generic.IList<Autodesk.Revit.DB.GeometryObject> geometry) {
        // SelectMany concatenates the sequences from ExpandGeometry in input order. Inputs [solid,
        // unbound curve] become [solid, spline A, spline B], or just [solid] if the curve
        // tessellates to fewer than three points.
        System.Collections.Generic.IList<Autodesk.Revit.DB.GeometryObject> prepared = System.Linq.Enumerable.ToList<Autodesk.Revit.DB.GeometryObject>(System.Linq.Enumerable.SelectMany<Autodesk.Revit.DB.GeometryObject, Autodesk.Revit.DB.GeometryObject>((System.Collections.Generic.IEnumerable<Autodesk.Revit.DB.GeometryObject>)geometry, new System.Func<Autodesk.Revit.DB.GeometryObject, System.Collections.Generic.IEnumerable<Autodesk.Revit.DB.GeometryObject>>(this.ExpandGeometry)));
        return prepared;
    }
    private System.Collections.Generic.IEnumerable<Autodesk.Revit.DB.GeometryObject> ExpandGeometry(Autodesk.Revit.DB.GeometryObject geometryObject) {
        // Non-curve geometry and bound curves pass through unchanged as one-item sequences; only
        // unbound curves are split.
        Autodesk.Revit.DB.Curve curve = (object)geometryObject as Autodesk.Revit.DB.Curve;
        bool isNotCurve = (Autodesk.Revit.DB.GeometryObject)curve == (Autodesk.Revit.DB.GeometryObject)null;
        System.Collections.Generic.IEnumerable<Autodesk.Revit.DB.GeometryObject> result;
        if (isNotCurve) {
            result = new System.Collections.Generic.List<Autodesk.Revit.DB.GeometryObject>(){geometryObject};
        } else {
            bool isUnbound = !curve.IsBound;
            if (isUnbound) {
                result = DirectShapeCreator.SplitCurve(curve);
            } else {
                result = new System.Collections.Generic.List<Autodesk.Revit.DB.Curve>(){curve};
            }
        }
        return result;
    }
    /// <summary>
    /// Replaces a curve with two open Hermite splines through its tessellated points and copies the
    /// source graphics style onto both. Returns an empty list when fewer than three points come
    /// back, which drops the curve.
    /// </summary>
    private static System.Collections.Generic.List<Autodesk.Revit.DB.Curve> SplitCurve(Autodesk.Revit.DB.Curve curve) {
        System.Collections.Generic.List<Autodesk.Revit.DB.Curve> parts;
        var styleApplier = new CurveStyleApplier() {
            curve = curve
        };
        var points = System.Linq.Enumerable.ToList<Autodesk.Revit.DB.XYZ>((System.Collections.Generic.IEnumerable<Autodesk.Revit.DB.XYZ>)styleApplier.curve.Tessellate());
        var tooFewPoints = points.Count < 3;
        var isTooShort = tooFewPoints;
        System.Collections.Generic.List<Autodesk.Revit.DB.Curve> result;
        if (isTooShort) {
            result = new System.Collections.Generic.List<Autodesk.Revit.DB.Curve>();
        } else {
            // Index of the point where the halves meet. With 5 points, middle is 2, the first half
            // is points 0..2 and the second half is points 2..4. With 4 points, the halves are
            // 0..2 and 2..3.
            var middle = (int)System.Math.Truncate(points.Count / 2d);
            var firstHalf = points.GetRange(0, middle + 1);
            // The count is points.Count - middle, so the second half starts on the shared middle
            // point and the two splines meet at that point.
            var secondHalf = points.GetRange(middle, points.Count - 1 - middle + 1);
            parts = new System.Collections.Generic.List<Autodesk.Revit.DB.Curve>();
            parts.Add((Autodesk.Revit.DB.Curve)Autodesk.Revit.DB.HermiteSpline.Create((System.Collections.Generic.IList<Autodesk.Revit.DB.XYZ>)firstHalf, false));
            parts.Add((Autodesk.Revit.DB.Curve)Autodesk.Revit.DB.HermiteSpline.Create((System.Collections.Generic.IList<Autodesk.Revit.DB.XYZ>)secondHalf, false));
            // The splines are new objects, so the style id of the original curve must be copied
            // onto each one to keep its appearance.
            parts.ForEach(new System.Action<Autodesk.Revit.DB.Curve>(styleApplier.ApplyGraphicsStyle));
            result = parts;
        }
        return result;
    }
    /// <summary>
    /// Carries the source curve into the ForEach callback so that each part receives that curve's
    /// GraphicsStyleId.
    /// </summary>
    private sealed class CurveStyleApplier {
        public Autodesk.Revit.DB.Curve curve;
        public CurveStyleApplier() {
        }
        internal void ApplyGraphicsStyle(Autodesk.Revit.DB.Curve target) {
            target.SetGraphicsStyleId(((Autodesk.Revit.DB.GeometryObject)curve).GraphicsStyleId);
        }
    }
}
internal sealed class ViewSketchPlaneHandler : TransactionCommitter {
    private readonly StateStore stateStore;
    private readonly IViewStateKeeper viewStateKeeper;
    private Autodesk.Revit.UI.UIDocument uiDocument;
    private Autodesk.Revit.DB.Document document;
    /// <summary>
    /// Keyed by view element id. A null value records a view that is neither 3D nor plan, so that
    /// view is not examined again. Null until Initialize is called.
    /// </summary>
    private System.Collections.Generic.Dictionary<Autodesk.Revit.DB.ElementId, VelveRa.Entities.SketchPlaneManagerNS.SketchPlaneFactoriesNS.ISketchPlaneFactory> factories;
    public ViewSketchPlaneHandler(StateStore stateStore, IViewStateKeeper viewStateKeeper) {
        this.stateStore = stateStore;
        this.viewStateKeeper = viewStateKeeper;
    }
    /// <summary>
    /// Creating a new dictionary discards all cached factories, so every view gets a fresh factory
    /// after each Initialize.
    /// </summary>
    public void Initialize(Autodesk.Revit.UI.UIApplication application) {
        this.StoreDocument(application);
        this.factories = new System.Collections.Generic.Dictionary<Autodesk.Revit.DB.ElementId, VelveRa.Entities.SketchPlaneManagerNS.SketchPlaneFactoriesNS.ISketchPlaneFactory>();
    }
    private void StoreDocument(Autodesk.Revit.UI.UIApplication application) {
        uiDocument = application.ActiveUIDocument;
        document = application.ActiveUIDocument.Document;
    }
    /// <summary>
    /// When the user switches views, the pick state returns to Idle and the captured view state is
    /// restored.
    /// </summary>
    private void OnViewActivated(object sender, Autodesk.Revit.UI.Events.ViewActivatedEventArgs e) {
        stateStore.SetState(PickState.Idle);
        viewStateKeeper.Restore();
    }
    /// <summary>
    /// View3D is tested first. Any view that is neither 3D nor a plan gets a null factory, which
    /// callers treat as "nothing to do".
    /// </summary>
    private VelveRa.Entities.SketchPlaneManagerNS.SketchPlaneFactoriesNS.ISketchPlaneFactory CreateFactory(Autodesk.Revit.DB.View view) {
        Autodesk.Revit.DB.View3D view3D = (object)view as Autodesk.Revit.DB.View3D;
        Autodesk.Revit.DB.ViewPlan viewPlan;
        bool is3D = (object)view3D != null;
        VelveRa.Entities.SketchPlaneManagerNS.SketchPlaneFactoriesNS.ISketchPlaneFactory factory;
        if (is3D) {
            factory = new SketchPlaneController(view3D);
        } else {
            viewPlan = (object)view as Autodesk.Revit.DB.ViewPlan;
            bool isNotPlan = (object)viewPlan == null;
            if (isNotPlan) {
                factory = null;
            } else {
                factory = new ViewSketchPlaneFactory(viewPlan);
            }
        }
        return factory;
    }
    /// <summary>
    /// Works on the active graphical view. Hiding, activating and overriding happen only the first
    /// time a factory is seen as not activated, while ResetViewSettings runs on every call for any
    /// non-null factory.
    /// </summary>
    public void RefreshActiveView() {
        VelveRa.Entities.SketchPlaneManagerNS.SketchPlaneFactoriesNS.ISketchPlaneFactory factory = this.GetOrCreateFactory(uiDocument.ActiveGraphicalView);
        bool noFactory = factory == null;
        if (noFactory) {
        } else {
            bool notActivated = !factory.IsActivated;
            if (notActivated) {
                // Each step commits its own transaction, so a failure in a later step leaves the
                // earlier steps committed.
                this.HideWorkPlane(factory);
                this.ActivateFactory(factory);
                this.OverrideWorkPlaneSettings(factory);
            }
            this.ResetViewSettings(factory);
        }
    }
    private void HideWorkPlane(VelveRa.Entities.SketchPlaneManagerNS.SketchPlaneFactoriesNS.ISketchPlaneFactory factory) {
        Autodesk.Revit.DB.Transaction transaction = new Autodesk.Revit.DB.Transaction(document);
        try {
            transaction.Start(ResourceStringDecoder.Lookup(-1529790395));
            factory.Hide();
            transaction.Commit();
        } finally {
            ((System.IDisposable)transaction).Dispose();
        }
    }
    private void ResetViewSettings(VelveRa.Entities.SketchPlaneManagerNS.SketchPlaneFactoriesNS.ISketchPlaneFactory factory) {
        Autodesk.Revit.DB.Transaction transaction = new Autodesk.Revit.DB.Transaction(document);
        try {
            transaction.Start(ResourceStringDecoder.Lookup(-1529790359));
            factory.ResetViewSettings();
            transaction.Commit();
        } finally {
            ((System.IDisposable)transaction).Dispose();
        }
    }
    private VelveRa.Entities.SketchPlaneManagerNS.SketchPlaneFactoriesNS.ISketchPlaneFactory GetOrCreateFactory(Autodesk.Revit.DB.View view) {
        // A view cached with a null factory keeps its stored null, so CreateAndRegisterFactory
        // runs only for views that have no entry yet.
        VelveRa.Entities.SketchPlaneManagerNS.SketchPlaneFactoriesNS.ISketchPlaneFactory factory = this.factories.ContainsKey(((Autodesk.Revit.DB.Element)view).Id) ? this.FindFactory(view) : this.CreateAndRegisterFactory(view);
        return factory;
    }
    private VelveRa.Entities.SketchPlaneManagerNS.SketchPlaneFactoriesNS.ISketchPlaneFactory CreateAndRegisterFactory(Autodesk.Revit.DB.View view) {
        VelveRa.Entities.SketchPlaneManagerNS.SketchPlaneFactoriesNS.ISketchPlaneFactory factory = this.CreateFactory(view);
        // Add throws on a duplicate id, so this is reached only through GetOrCreateFactory after
        // its ContainsKey check.
        this.factories.Add(((Autodesk.Revit.DB.Element)view).Id, factory);
        VelveRa.Entities.SketchPlaneManagerNS.SketchPlaneFactoriesNS.ISketchPlaneFactory result = factory;
        return result;
    }
    /// <summary>
    /// Returns null for an unknown id as well as for a view stored with a null factory.
    /// </summary>
    private VelveRa.Entities.SketchPlaneManagerNS.SketchPlaneFactoriesNS.ISketchPlaneFactory FindFactory(Autodesk.Revit.DB.View view) {
        bool notFound = !this.factories.ContainsKey(((Autodesk.Revit.DB.Element)view).Id);
        VelveRa.Entities.SketchPlaneManagerNS.SketchPlaneFactoriesNS.ISketchPlaneFactory factory;
        if (notFound) {
            factory = null;
        } else {
            factory = this.factories[((Autodesk.Revit.DB.Element)view).Id];
        }
        return factory;
    }
    private void OverrideWorkPlaneSettings(VelveRa.Entities.SketchPlaneManagerNS.SketchPlaneFactoriesNS.ISketchPlaneFactory factory) {
        Autodesk.Revit.DB.Transaction transaction = new Autodesk.Revit.DB.Transaction(document);
        try {
            // Uses the same transaction-name id as ActivateFactory.
            transaction.Start(ResourceStringDecoder.Lookup(-1529790346));
            factory.OverrideSettingsForWorkPlane();
            transaction.Commit();
        } finally {
            ((System.IDisposable)transaction).Dispose();
        }
    }
    private void ActivateFactory(VelveRa.Entities.SketchPlaneManagerNS.SketchPlaneFactoriesNS.ISketchPlaneFactory factory) {
        Autodesk.Revit.DB.Transaction transaction = new Autodesk.Revit.DB.Transaction(document);
        try {
            transaction.Start(ResourceStringDecoder.Lookup(-1529790346));
            factory.Activate();
            transaction.Commit();
        } finally {
            ((System.IDisposable)transaction).Dispose();
        }
    }
    /// <summary>
    /// Resets every cached factory and skips the null entries stored for unsupported views.
    /// </summary>
    public void ResetAll() {
        foreach (VelveRa.Entities.SketchPlaneManagerNS.SketchPlaneFactoriesNS.ISketchPlaneFactory factory in this.factories.Values) {
            bool hasFactory = factory != null;
            if (hasFactory) {
                factory.Reset();
            }
        }
    }
    public void Subscribe(Autodesk.Revit.UI.UIApplication application) {
        // Unsubscribe can remove this later because delegates built from the same instance and
        // method compare equal.
        application.ViewActivated += new System.EventHandler<Autodesk.Revit.UI.Events.ViewActivatedEventArgs>(this.OnViewActivated);
    }
    public void Unsubscribe(Autodesk.Revit.UI.UIApplication application) {
        application.ViewActivated -= new System.EventHandler<Autodesk.Revit.UI.Events.ViewActivatedEventArgs>(this.OnViewActivated);
    }
}
internal sealed class SelectionCommand : ISelectionCommand {
    private readonly PickHandlerBase pickHandler;
    private readonly IShapeCreator shapeCreator;
    private readonly IViewStateKeeper viewStateKeeper;
    private readonly TransactionCommitter sketchPlaneHandler;
    private readonly StateStore stateStore;
    private readonly IViewPreparer viewPreparer;
    public SelectionCommand(PickHandlerBase pickHandler, IShapeCreator shapeCreator, IViewStateKeeper viewStateKeeper, TransactionCommitter sketchPlaneHandler, StateStore stateStore, IViewPreparer viewPreparer) {
        this.pickHandler = pickHandler;
        this.shapeCreator = shapeCreator;
        this.viewStateKeeper = viewStateKeeper;
        this.sketchPlaneHandler = sketchPlaneHandler;
        this.stateStore = stateStore;
        this.viewPreparer = viewPreparer;
    }
    public CurbRampCreator.Entities.DataFromSelection ExecuteSelection(Autodesk.Revit.UI.UIApplication application, CurbRampCreator.Main.Selection.SelectionManager selectionManager) {
        // The group wraps everything the pick does. It is always rolled back, so the pick's edits
        // are temporary and only the returned data survives.
        Autodesk.Revit.DB.TransactionGroup group = new Autodesk.Revit.DB.TransactionGroup(application.ActiveUIDocument.Document);
        group.Start(ResourceStringDecoder.Lookup(-1529789983));
        CurbRampCreator.Entities.DataFromSelection data;
        try {
            data = pickHandler.PickCurbRamp(application, selectionManager);
        } catch (System.Exception) {
            data = null;
        }
        group.RollBack();
        group.Dispose();
        CurbRampCreator.Entities.DataFromSelection result = data;
        return result;
    }
    public void ResetSelection() {
        // Marks the pick as Finished before restoring, unlike the view-activation handler, which
        // sets Idle.
        this.stateStore.SetState(PickState.Finished);
        this.viewStateKeeper.Restore();
    }
    /// <summary>
    /// The view state is captured before the handler or preparer changes anything, so a later
    /// Restore returns to the state the user had. Each call reinitializes the factory cache and
    /// adds another ViewActivated subscription.
    /// </summary>
    private void Prepare(Autodesk.Revit.UI.UIApplication application) {
        Autodesk.Revit.DB.Document document = application.ActiveUIDocument.Document;
        this.shapeCreator.SetDocument(document);
        this.viewStateKeeper.Capture(application);
        this.sketchPlaneHandler.Initialize(application);
        this.sketchPlaneHandler.Subscribe(application);
        Autodesk.Revit.DB.Transaction transaction = new Autodesk.Revit.DB.Transaction(document);
        try {
            // View preparation runs in its own committed transaction, so its changes stay in the
            // document.
            transaction.Start(ResourceStringDecoder.Lookup(-1529790197));
            this.viewPreparer.Prepare(application);
            transaction.Commit();
        } finally {
            ((System.IDisposable)transaction).Dispose();
        }
    }
}
