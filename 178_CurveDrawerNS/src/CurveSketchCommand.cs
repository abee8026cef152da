/*
 * Rotates chosen curves about a vertical axis through a center point, driven by interactive picks
 * in the active Revit view. Consume takes the given references, or asks the user to pick some,
 * then builds a bounding box whose midpoint is the default center. Two picks follow, a standard
 * point and an end point, each inside a transaction group that is rolled back so the temporary
 * center marker never stays in the document. While a pick runs, mouse-hook callbacks update a
 * preview overlay. The signed angle between the two picks, or an angle typed into the plugin host,
 * is then applied by one of three rotation paths chosen from the plugin host's state, each
 * followed by completion and a change notification.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using CurveDrawerNS.Entities.Common.ViewNavigatorNS;
using CurveDrawerNS.Entities.CurveElementManagerNS;
using CurveDrawerNS.Entities.SelectionProviderNS;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// 선택한 curve들을 회전시키는 기능을 제공한다.
/// </summary>
internal sealed partial class CurveSketchCommand : IReferenceConsumer
{
    /// <summary>
    /// Takes the document and the selection from the application and the services from the
    /// drawer's container.
    /// </summary>
    public CurveSketchCommand(UIApplication uiApplication)
    {
        // Document and selection are read from the active UI document once here and held in
        // readonly fields, so the command stays tied to the document that was active when it was
        // built; the rest come from the service locator.
        this.uiApplication = uiApplication;
        this.curveElementManager = ServiceLocator.Get<IDirectShapeManager>();
        this.selection = uiApplication.ActiveUIDocument.Selection;
        this.mouseHookService = ServiceLocator.Get<MouseHookService>();
        this.pluginHost = ServiceLocator.Get<IPluginHost>();
        this.pointConverter = ServiceLocator.Get<IPointConverter>();
        this.viewProjector = ServiceLocator.Get<IViewProjector>();
        this.curveTypeSelector = ServiceLocator.Get<ICurveTypeSelector>();
        this.document = uiApplication.ActiveUIDocument.Document;
        this.changeNotifier = ServiceLocator.Get<ChangeNotifier>();
        this.toolConfigurator = ServiceLocator.Get<IToolConfigurator>();
        this.localizedStrings = ServiceLocator.Get<ILocalizedStrings>();
        this.elementRemover = ServiceLocator.Get<IElementRemover>();
        this.workflow = ServiceLocator.Get<IWorkflow>();
        this.documentPointWriter = ServiceLocator.Get<DocumentPointWriter>();
        this.viewNavigator = ServiceLocator.Get<IViewNavigator>();
        this.toggleState = ServiceLocator.Get<IToggleState>();
    }

    private readonly UIApplication uiApplication;
    private readonly IDirectShapeManager curveElementManager;
    private readonly Selection selection;
    private readonly MouseHookService mouseHookService;
    private readonly IPluginHost pluginHost;
    private readonly IPointConverter pointConverter;
    private readonly IViewProjector viewProjector;
    private readonly ICurveTypeSelector curveTypeSelector;
    private readonly Document document;
    private readonly ChangeNotifier changeNotifier;
    private readonly IToolConfigurator toolConfigurator;
    private readonly ILocalizedStrings localizedStrings;
    private readonly IElementRemover elementRemover;
    private readonly IWorkflow workflow;
    private readonly DocumentPointWriter documentPointWriter;
    private readonly IViewNavigator viewNavigator;
    private readonly IToggleState toggleState;

    /// <inheritdoc/>
    public void Consume(IList<Reference> references)
    {
        // A non-empty incoming list is copied and used without asking; an empty one starts an
        // interactive pick, whose cancellation yields an empty list and ends the command below.
        IList<Reference> listReferences = references.Any() ? references.ToList() : this.PickReferences();
        if (!listReferences.Any())
        {
            return;
        }

        var listCurves = this.GetCurves(listReferences);
        // The midpoint of this box is the default rotation center, and the overlays are sized from
        // its Min and Max.
        var boundingBox = this.GetBoundingBox(listCurves);

        this.pluginHost.SetVisible(true);
        var (standardPoint, centerPoint) = this.ChooseStandardPoint(boundingBox);

        // The entered-angle status is checked after each pick, because typing an angle ends
        // picking early; the rotation then uses the center chosen so far, even if no standard or
        // end point was picked.
        if (this.curveTypeSelector.GetPickStatus().Equals(PickStatus.AngleEntered))
        {
            this.RotateByEnteredAngle(listReferences, centerPoint);
            return;
        }

        // A null standard point means the pick failed or was cancelled, or a center pick was
        // cancelled (the default tuple carries null for both points).
        if (standardPoint is null)
        {
            return;
        }

        this.pluginHost.SetVisible(false);
        var endPoint = this.ChooseEndPoint(boundingBox, standardPoint, centerPoint);

        if (this.curveTypeSelector.GetPickStatus().Equals(PickStatus.AngleEntered))
        {
            this.RotateByEnteredAngle(listReferences, centerPoint);
            return;
        }

        if (endPoint is null)
        {
            return;
        }

        this.Rotating(listReferences, standardPoint, endPoint, centerPoint);
    }

    private XYZ ChooseEndPoint(BoundingBoxXYZ boundingBoxXYZ, XYZ standardPoint, XYZ centerPoint)
    {
        // ShowCenterPoint commits marker shapes inside this group, and RollBack undoes them after
        // the pick; the view is saved before the rollback and restored after it, so the user keeps
        // the view they had while picking.
        using (var transGroupRollBack = new TransactionGroup(this.document, StringCache.Get(1629213604)))
        {
            transGroupRollBack.Start();
            this.ShowCenterPoint(centerPoint);
            var endPoint = this.PickEndPoint(boundingBoxXYZ, standardPoint, centerPoint);
            this.viewNavigator.Save(this.uiApplication.ActiveUIDocument);
            transGroupRollBack.RollBack();
            this.viewNavigator.Restore();
            return endPoint;
        }
    }

    /// <summary>
    /// Same rollback pattern as ChooseEndPoint; the returned pair may be (null, null) when a center
    /// pick was cancelled.
    /// </summary>
    private (XYZ standardPoint, XYZ centerPoint) ChooseStandardPoint(BoundingBoxXYZ boundingBoxXYZ)
    {
        using (var transGroupRollBack = new TransactionGroup(this.document, StringCache.Get(1629213604)))
        {
            transGroupRollBack.Start();
            var points = this.PickStandardAndCenterPoint(boundingBoxXYZ);
            this.viewNavigator.Save(this.uiApplication.ActiveUIDocument);
            transGroupRollBack.RollBack();
            this.viewNavigator.Restore();
            return points;
        }
    }

    private void Finish()
    {
        this.curveTypeSelector.Apply(PickStatus.Completed);
        this.workflow.Start();
    }

    /// <summary>
    /// Without an entered angle nothing is rotated; the value goes straight to
    /// Transform.CreateRotationAtPoint, which takes radians.
    /// </summary>
    private void RotateByEnteredAngle(IList<Reference> references, XYZ centerPoint)
    {
        var angle = this.pluginHost.GetRotateAngleValue();
        if (!angle.HasValue)
        {
            return;
        }

        this.Rotating(references, angle.Value, centerPoint);
    }

    /// <summary>
    /// Loops until a standard point is picked with a status other than ResetCenter or PickCenter;
    /// those two statuses change the center and repeat the pick, and the overlay is deactivated in
    /// finally even when a pick throws.
    /// </summary>
    private (XYZ standardPoint, XYZ centerPoint) PickStandardAndCenterPoint(BoundingBoxXYZ boundingBoxXYZ)
    {
        // For a box with Min (0,0,0) and Max (4,2,0) the center is (2,1,0).
        var centerPoint = 0.5 * (boundingBoxXYZ.Min + boundingBoxXYZ.Max);
        var overlay = new PreviewOverlay(this.uiApplication, boundingBoxXYZ.Min, boundingBoxXYZ.Max, (boundingBoxXYZ.Min + boundingBoxXYZ.Max) * 0.5);

        try
        {
            overlay.Activate();

            while (true)
            {
                // The marker is redrawn at the top of each pass, so it follows every center change
                // made in the previous pass.
                this.ShowCenterPoint(centerPoint);
                var standardPoint = this.ChooseRotatingStandardPoint(overlay);

                switch (this.curveTypeSelector.GetPickStatus())
                {
                    case PickStatus.ResetCenter:
                        centerPoint = this.ResetCenterPoint(overlay, boundingBoxXYZ);
                        if (centerPoint is null)
                        {
                            return default;
                        }

                        continue;

                    case PickStatus.PickCenter:
                        centerPoint = this.PickCenterPoint(overlay);
                        if (centerPoint is null)
                        {
                            return default;
                        }

                        continue;
                }

                return (standardPoint, centerPoint);
            }
        }
        finally
        {
            overlay.Deactivate();
        }
    }

    private void ShowCenterPoint(XYZ centerPoint)
    {
        // Shapes from an earlier call are deleted before new ones are added, so only one marker
        // shows; the commit lands inside the caller's transaction group, which later rolls it
        // back.
        using var trans = new Transaction(this.document, StringCache.Get(1629213604));
        trans.Start();
        this.documentPointWriter.DeleteCreatedShapes(this.document);
        this.documentPointWriter.AddCurvesAt(this.uiApplication.ActiveUIDocument, centerPoint);
        trans.Commit();
    }

    private XYZ ResetCenterPoint(PreviewOverlay overlay, BoundingBoxXYZ boundingBoxXYZ)
    {
        var centerPoint = 0.5 * (boundingBoxXYZ.Min + boundingBoxXYZ.Max);
        overlay.SetOrigin(centerPoint);
        return centerPoint;
    }

    private XYZ PickCenterPoint(PreviewOverlay overlay)
    {
        try
        {
            // Any exception, cancellation included, gives null, which makes
            // PickStandardAndCenterPoint return its default pair.
            var centerPoint = this.selection.PickPoint();
            overlay.SetOrigin(centerPoint);
            return centerPoint;
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// Asks for the curves to rotate; a cancelled pick gives an empty list.
    /// </summary>
    private IList<Reference> PickReferences()
    {
        // Only Revit's cancellation is caught here; any other exception leaves this method after
        // the finally block has run.
        try
        {
            this.localizedStrings.Reset();
            return this.selection.PickObjects(ObjectType.Element, ServiceLocator.Get<SelectionFilterFactory>().CreateReferenceFilter());
        }
        catch (Autodesk.Revit.Exceptions.OperationCanceledException)
        {
            return new List<Reference>();
        }
        finally
        {
            this.localizedStrings.Clear();
        }
    }

    /// <summary>
    /// The box around all points of the curves.
    /// </summary>
    private BoundingBoxXYZ GetBoundingBox(IList<Curve> curves)
    {
        // Tessellate gives points along each curve, not just its ends, so arcs that bulge outward
        // are inside the box; an empty curve list gives no points and a null box.
        var points = curves.SelectMany(c => c.Tessellate()).ToList();
        if (!points.Any())
        {
            return null;
        }
        return new BoundingBoxXYZ
        {
            Min = new XYZ(points.Min(p => p.X), points.Min(p => p.Y), points.Min(p => p.Z)),
            Max = new XYZ(points.Max(p => p.X), points.Max(p => p.Y), points.Max(p => p.Z)),
        };
    }

    private IList<Curve> GetCurves(IList<Reference> references)
    {
        var curves = references.Select(this.ToCurve).ToList();
        return curves;
    }

    private XYZ ChooseRotatingStandardPoint(PreviewOverlay overlay)
    {
        // Pick status is reset first, so the check after the pick sees only what happened during
        // this pick.
        this.curveTypeSelector.Apply(PickStatus.None);
        Action<System.Drawing.Point> onMouseMoveAction = point => this.SetXYZtoProperty(point, overlay);

        try
        {
            overlay.SetEndLineVisible(false);
            overlay.SetEndDimensionVisible(false);
            this.localizedStrings.Reset();
            this.mouseHookService.Activate();
            // The move handler is attached only for this pick and detached in finally before the
            // hook is deactivated; an exception from any step returns null.
            this.mouseHookService.PointChanged += onMouseMoveAction;
            this.mouseHookService.Update(5);
            this.toggleState.SetEnabled(this.uiApplication, false);
            return this.TryPickPoint(overlay);
        }
        catch
        {
            return null;
        }
        finally
        {
            this.toggleState.SetEnabled();
            this.localizedStrings.Clear();
            this.mouseHookService.PointChanged -= onMouseMoveAction;
            this.mouseHookService.Deactivate();
        }
    }

    /// <summary>
    /// A pick that ends with status MouseMoved only moves the overlay's start point and the pick is
    /// asked again; any other status returns the picked point.
    /// </summary>
    private XYZ TryPickPoint(PreviewOverlay overlay)
    {
        while (true)
        {
            this.curveTypeSelector.Apply(PickStatus.None);
            var value = this.selection.PickPoint();

            if (!this.curveTypeSelector.GetPickStatus().Equals(PickStatus.MouseMoved))
            {
                return value;
            }

            overlay.SetStartPoint(value);
        }
    }

    private void SetXYZtoProperty(System.Drawing.Point point, PreviewOverlay overlay)
    {
        var xyz = this.GetXYZ(point);
        if (xyz is null)
        {
            return;
        }

        overlay.SetStartPoint(xyz);
    }

    /// <summary>
    /// Gets xyz from point.
    /// </summary>
    /// <param name="point">Point to find.</param>
    /// <returns>XYZ from screen.</returns>
    private XYZ GetXYZ(System.Drawing.Point point)
    {
        // When Configure returns true for this screen point, no model point is produced and the
        // overlay is left as it was.
        if (this.pluginHost.Configure(point))
        {
            return default;
        }

        var pointInModel = this.pointConverter.ConvertPoint(point);
        if (pointInModel is null)
        {
            return default;
        }

        // An unbound line through the converted point along the view direction is handed to the
        // view projector, which gives the model point for the cursor.
        var dot = Line.CreateUnbound(pointInModel, this.uiApplication.ActiveUIDocument.ActiveGraphicalView.ViewDirection);
        return this.viewProjector.Project5(dot);
    }

    /// <summary>
    /// The overlay starts with the standard point as its end point and the center as its origin;
    /// each handler added to its model events is removed again in finally, and the mouse handler
    /// drives the live rotation preview.
    /// </summary>
    private XYZ PickEndPoint(BoundingBoxXYZ boundingBoxXYZ, XYZ standardPoint, XYZ centerPoint)
    {
        var overlay = new PreviewOverlay(this.uiApplication, boundingBoxXYZ.Min, boundingBoxXYZ.Max, (boundingBoxXYZ.Min + boundingBoxXYZ.Max) * 0.5);
        Action<System.Drawing.Point> onMouseMoveAction = point => this.SetXYZtoProperty(point, overlay, standardPoint);

        try
        {
            overlay.SetEndPoint(standardPoint);
            overlay.SetOrigin(centerPoint);
            overlay.ApplyToUi();
            overlay.AddModelChanged(this.mouseHookService.Deactivate);
            overlay.AddModelAdded(this.mouseHookService.Update);
            overlay.AddModelChanged(this.localizedStrings.Clear);
            overlay.AddModelAdded(new System.Action<bool>(this.localizedStrings.Load));
            this.localizedStrings.Reset();
            overlay.Activate();
            this.mouseHookService.Activate();
            this.mouseHookService.PointChanged += onMouseMoveAction;
            this.mouseHookService.Update(5);
            this.curveTypeSelector.Apply(PickStatus.None);
            this.toggleState.SetEnabled(this.uiApplication, false);
            overlay.AddModelChanged(this.toggleState.Refresh);
            // A fresh Action<bool> wrapping the same method on the same instance compares equal as
            // a delegate, so the matching Remove calls in finally detach these handlers.
            overlay.AddModelAdded(new System.Action<bool>(this.toggleState.SetEnabled));
            return this.GetNewPointFrom(overlay, standardPoint);
        }
        catch
        {
            // When the pick throws, an angle held in the overlay's view state is used instead: the
            // end direction is rotated about the origin by it, and a point one unit from the
            // origin is returned. Only its direction matters to GetRotationAngle. With origin
            // (0,0,0), end direction (1,0,0), start direction (0,1,0) and angle π/2, the cross
            // product's Z is 1, so the result is (0,1,0).
            var angle = overlay.GetViewState().Item1;
            if (!angle.HasValue)
            {
                return null;
            }

            var origin = overlay.GetOrigin();
            var endDirection = (overlay.GetEndPoint() - origin).Normalize();
            var startDirection = (overlay.GetStartPoint() - origin).Normalize();
            // Math.Sign gives 0 for collinear directions, which turns the rotation into zero.
            var sign = Math.Sign(endDirection.CrossProduct(startDirection).Z);
            var tf = Transform.CreateRotationAtPoint(XYZ.BasisZ, sign * angle.Value, origin);
            return origin + tf.OfVector(endDirection).Normalize();
        }
        finally
        {
            this.toggleState.SetEnabled();
            overlay.RemoveModelChanged(this.toggleState.Refresh);
            overlay.RemoveModelAdded(new System.Action<bool>(this.toggleState.SetEnabled));
            overlay.RemoveModelChanged(this.localizedStrings.Clear);
            overlay.RemoveModelAdded(new System.Action<bool>(this.localizedStrings.Load));
            this.localizedStrings.Clear();
            overlay.RemoveModelChanged(this.mouseHookService.Deactivate);
            overlay.RemoveModelAdded(this.mouseHookService.Update);
            overlay.RefreshView();
            overlay.Deactivate();
            this.mouseHookService.PointChanged -= onMouseMoveAction;
            this.mouseHookService.Deactivate();
        }
    }

    /// <summary>
    /// Same repeat-on-MouseMoved loop as TryPickPoint, but each moved point updates the preview
    /// rotation.
    /// </summary>
    private XYZ GetNewPointFrom(PreviewOverlay overlay, XYZ standardPoint)
    {
        while (true)
        {
            this.curveTypeSelector.Apply(PickStatus.None);
            var xyValue = this.selection.PickPoint();

            if (!this.curveTypeSelector.GetPickStatus().Equals(PickStatus.MouseMoved))
            {
                return xyValue;
            }

            this.ChangeRotation(xyValue, overlay, standardPoint);
        }
    }

    private void SetXYZtoProperty(System.Drawing.Point point, PreviewOverlay overlay, XYZ standardPoint)
    {
        var xyz = this.GetXYZ(point);
        if (xyz is null)
        {
            return;
        }

        this.ChangeRotation(xyz, overlay, standardPoint);
    }

    /// <summary>
    /// Uses the same signed-angle rule as GetRotationAngle, so the preview matches the rotation
    /// that a click at this point would apply.
    /// </summary>
    private void ChangeRotation(XYZ point, PreviewOverlay overlay, XYZ standardPoint)
    {
        var origin = overlay.GetOrigin();
        var standardDirection = (standardPoint - origin).Normalize();
        var pointDirection = (point - origin).Normalize();
        var angle = standardDirection.AngleTo(pointDirection);
        var sign = Math.Sign(standardDirection.CrossProduct(pointDirection).Z);
        overlay.SetRotation(angle * sign);
        overlay.SetStartPoint(point);
    }

    private void Rotating(IList<Reference> references, XYZ standardPoint, XYZ endPoint, XYZ centerPoint)
    {
        var angleParam = this.GetRotationAngle(centerPoint, standardPoint, endPoint);

        // Angles under 0.0001 radians are skipped, so a click on the standard direction opens no
        // transaction and raises no notification.
        if (Math.Abs(angleParam) < 0.0001)
        {
            return;
        }

        this.Rotating(references, angleParam, centerPoint);
    }

    private void Rotating(IList<Reference> references, double angle, XYZ centerPoint)
    {
        var tf = Transform.CreateRotationAtPoint(XYZ.BasisZ, angle, centerPoint);
        // Both flags are read first; IsLoaded wins over CanClose, and the batch path runs only
        // when neither is true.
        var (isLoaded, canClose) = (this.pluginHost.IsLoaded(), this.pluginHost.CanClose());

        if (isLoaded)
        {
            this.RotateCopies(references, tf);
        }
        else if (canClose)
        {
            this.RotateInPlace(references, tf);
        }
        else
        {
            this.Rotating(references, tf);
        }
    }

    /// <summary>
    /// Both primary and secondary pairs from the batch builder are updated. Each old curve is read
    /// before UpdateShape, so the change arguments hold before and after. Elements listed by the
    /// builder are removed in the same transaction. If the commit does not succeed, there is
    /// neither completion nor notification.
    /// </summary>
    private void Rotating(IList<Reference> references, Transform tf)
    {
        var informationOfCurvesChanged = new List<CurvesChangedArgs>();

        using (var trans = new Transaction(this.document))
        {
            trans.Start(StringCache.Get(1629212826));
            var curveRecords = new CurveBatchBuilder(this.document, references).Build(tf);
            var rotatedResults = curveRecords.GetPrimaryPairs().Concat(curveRecords.GetSecondaryPairs()).ToList();

            foreach (var (element, curve) in rotatedResults)
            {
                var referenceCurve = this.curveElementManager.FindElement(new Reference(element));
                var oldCurve = referenceCurve.OriginalCurve;

                this.curveElementManager.UpdateShape(element as DirectShape, curve);

                informationOfCurvesChanged.Add(new CurvesChangedArgs(referenceCurve, oldCurve, curve));
            }

            var elementIds = curveRecords.GetElementIds();

            if (elementIds.Any())
            {
                this.elementRemover.RemoveElements(this.document, elementIds);
            }

            if (trans.Commit() != TransactionStatus.Committed)
            {
                return;
            }
        }

        this.toolConfigurator.Complete();
        this.changeNotifier.RaiseCurvesChanged(informationOfCurvesChanged);
    }

    /// <summary>
    /// Each referenced shape's original curve is transformed and written back; the commit status is
    /// not checked, so completion and notification always follow.
    /// </summary>
    private void RotateInPlace(IList<Reference> references, Transform tf)
    {
        var informationOfCurvesChanged = new List<CurvesChangedArgs>();

        using (var trans = new Transaction(this.document))
        {
            trans.Start(StringCache.Get(1629212826));

            foreach (var reference in references)
            {
                var referenceCurve = this.curveElementManager.FindElement(reference);
                var oldCurve = referenceCurve.OriginalCurve;
                var newCurve = oldCurve.CreateTransformed(tf);

                this.curveElementManager.UpdateShape(referenceCurve.DirectShape, newCurve);

                informationOfCurvesChanged.Add(new CurvesChangedArgs(referenceCurve, oldCurve, newCurve));
            }

            trans.Commit();
        }

        this.toolConfigurator.Complete();
        this.changeNotifier.RaiseCurvesChanged(informationOfCurvesChanged);
    }

    /// <summary>
    /// Originals are left untouched; each reference yields a new element holding the rotated curve,
    /// and the notification carries these new elements rather than before-and-after pairs.
    /// </summary>
    private void RotateCopies(IList<Reference> references, Transform tf)
    {
        var createdCurveElements = new List<EnvCurveElement>();

        using (var trans = new Transaction(this.document))
        {
            trans.Start(StringCache.Get(1629212826));

            foreach (var reference in references)
            {
                var originalCurve = this.curveElementManager.FindCurve(reference);
                var transformedCurve = originalCurve.CreateTransformed(tf);
                var curveElement = this.curveElementManager.CreateElement(transformedCurve);
                createdCurveElements.Add(curveElement);
            }

            trans.Commit();
        }

        this.toolConfigurator.Complete();
        this.changeNotifier.RaiseCurvesChanged(createdCurveElements);
    }

    /// <summary>
    /// AngleTo gives 0 to π, and the Z sign of the cross product makes it signed: center (0,0,0)
    /// and standard (1,0,0) give +π/2 for end (0,1,0) and −π/2 for end (0,−1,0), counterclockwise
    /// being positive seen from +Z.
    /// </summary>
    private double GetRotationAngle(XYZ centerPoint, XYZ standardPoint, XYZ endPoint)
    {
        var standardDirection = (standardPoint - centerPoint).Normalize();
        var endDirection = (endPoint - centerPoint).Normalize();
        var angle = standardDirection.AngleTo(endDirection);
        var sign = Math.Sign(standardDirection.CrossProduct(endDirection).Z);
        return angle * sign;
    }

    /// <summary>
    /// GetCurves uses this as a method group, so each reference maps to the curve stored for it by
    /// the shape manager.
    /// </summary>
    private Curve ToCurve(Reference reference)
    {
        return this.curveElementManager.FindCurve(reference);
    }
}
