/*
 * Registers as a DirectContext3D server that draws curve outlines into supported views while it is
 * enabled. Callers enable or disable it and pass in preview curves and model curves. Each setter
 * lifts the curves slightly along Z and asks the document to redraw all open views. On each redraw
 * Revit calls CanExecute and then RenderScene. RenderScene first flushes the cached per-view
 * buffer that the owned CurveVisualiser builds from the model curves. It then turns the preview
 * curves into tube meshes in the visualiser's secondary color and submits them as one batch.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.DirectContext3D;
using Autodesk.Revit.DB.ExternalService;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WizardPickObjects
{
    sealed class CurveDirectServer : IDirectContext3DServer, IExternalServer
    {
        /// <summary>
        /// Gates CanExecute and starts false, so nothing is drawn until EnableServer runs.
        /// </summary>
        private bool isEnabled = false;
        /// <summary>
        /// Distance in model units that SetPreviewCurves and SetModelCurves lift each curve along
        /// +Z.
        /// </summary>
        private double offset = 0.01;
        private List<Curve> modelCurves = new List<Curve>();
        private List<Curve> previewCurves = new List<Curve>();
        private UIDocument document;
        private Guid serverId;
        private CurveVisualiser visualiser;
        /// <summary>
        /// Rebuilt on every RenderScene call and holds only the current frame's preview meshes.
        /// </summary>
        private RenderBatch batch = null;

        public CurveDirectServer(UIDocument document)
        {
            // Each instance gets a fresh id, so every server registered with the service is
            // distinct.
            this.serverId = Guid.NewGuid();
            this.document = document;
            this.visualiser = new CurveVisualiser(document);
            // Turns on clipping and offset in the visualiser. Its meshes are then cut by the
            // view's clip planes and nudged toward the viewer, and its buffers rebuild when the
            // view direction changes.
            this.visualiser?.SetApplyTranslation(true);
        }

        /// <summary>
        /// A null view, an unsupported view kind or a disabled server each give false, and Revit
        /// then skips RenderScene for that view.
        /// </summary>
        public bool CanExecute(View view) => (view != null && RevitExtensions.IsSupportedView(view)) && this.isEnabled;

        public string GetApplicationId() => string.Empty;

        public Autodesk.Revit.DB.Outline GetBoundingBox(Autodesk.Revit.DB.View view)
        {
            // A fixed cube 200000 units wide, so the drawn curves are not culled wherever they
            // lie.
            return new Autodesk.Revit.DB.Outline(
                new Autodesk.Revit.DB.XYZ(-100000, -100000, -100000), new Autodesk.Revit.DB.XYZ(100000, 100000, 100000));
        }

        string Autodesk.Revit.DB.ExternalService.IExternalServer.GetDescription() => "Direcct Context for Wizard-Pick Objects Addon";

        string Autodesk.Revit.DB.ExternalService.IExternalServer.GetName() => "Direcct Context for Wizard-Pick Objects Addon";

        public Guid GetServerId() => serverId;

        public Autodesk.Revit.DB.ExternalService.ExternalServiceId GetServiceId() => Autodesk.Revit.DB.ExternalService.ExternalServices.BuiltInExternalServices.DirectContext3DService;

        public string GetSourceId() => string.Empty;

        public string GetVendorId() => "ZENDARIX";

        public bool UseInTransparentPass(Autodesk.Revit.DB.View view) => false;

        public bool UsesHandles() => false;

        /// <summary>
        /// Has two stages, each with its own catch, so a failure flushing the cached model-curve
        /// buffer still lets the preview meshes draw. The outer catch keeps any exception out of
        /// Revit's render loop.
        /// </summary>
        public void RenderScene(Autodesk.Revit.DB.View view, DisplayStyle displayStyle)
        {
            try
            {
                try
                {
                    var buffers = this.visualiser?.GetViewBuffer(view);
                    // A null buffer returns from the whole method, so the preview meshes are not
                    // drawn for that view either.
                    if (buffers == null) return;
                    buffers.FlushBuffers();
                }
                catch (Exception)
                {
                }

                try
                {
                    var outCol = this.visualiser?.secondaryColor ?? new Color(189, 29, 0);
                    // Transparency 0 makes the preview color fully opaque.
                    ColorWithTransparency colorTr = new ColorWithTransparency(outCol.Red, outCol.Green, outCol.Blue, 0);
                    this.batch = new RenderBatch(displayStyle);

                    // previewCurves are already lifted by offset along Z, and the visualiser may
                    // clip and shift them further.
                    var masC = this.visualiser.BuildMeshes(this.previewCurves, view);

                    foreach (var mC in masC)
                    {
                        var mas = new ColoredMesh(mC, XYZ.BasisZ, colorTr);
                        this.batch.GetGeometries().Add(mas);
                        // Counts accumulate across meshes. For example, two meshes of 8 vertices
                        // and 12 triangles each give totals of 16 and 24.
                        this.batch.SetVertexCount(this.batch.GetVertexCount() + mC.Vertices.Count);
                        this.batch.SetPrimitiveCount(this.batch.GetPrimitiveCount() + mC.NumTriangles);
                    }

                    // An empty batch, as when there are no preview curves, is neither drawn nor
                    // flushed.
                    if (this.batch.GetPrimitiveCount() > 0)
                    {
                        TransientDrawing.DrawMeshes(this.batch);
                    }

                    if (this.batch.GetPrimitiveCount() > 0)
                    {
                        Autodesk.Revit.DB.DirectContext3D.DrawContext.FlushBuffer(
                        this.batch.GetVertexBuffer(), this.batch.GetVertexCount(), this.batch.GetIndexBuffer(), this.batch.GetIndexCount(), this.batch.GetVertexFormat(), this.batch.GetEffectInstance(),
                        PrimitiveType.TriangleList, 0, this.batch.GetPrimitiveCount());
                    }
                }
                catch (Exception)
                {
                }
            }
            catch (Exception)
            {
            }
        }

        public void SetPreviewCurves(List<Curve> displayC)
        {
            // Skips the redraw only when both the old and the new list are empty. An empty new
            // list after a non-empty one still clears the preview and refreshes the views.
            if (!CollectionHelper.HasItems(this.previewCurves) && !CollectionHelper.HasItems(displayC))
            {
                return;
            }
            // Each curve is replaced by a translated copy, so the caller's list is left as it was.
            this.previewCurves = displayC.Select(this.OffsetPreviewCurve).ToList();
            this.document?.UpdateAllOpenViews();
        }

        public void SetModelCurves(List<Curve> dOCurves)
        {
            if (!CollectionHelper.HasItems(this.modelCurves) && !CollectionHelper.HasItems(dOCurves))
            {
                return;
            }
            this.modelCurves = dOCurves.Select(this.OffsetModelCurve).ToList();
            // The visualiser receives the unshifted curves and marks every cached view buffer
            // dirty, so the next RenderScene rebuilds them.
            this.visualiser?.SetSourceCurves(dOCurves);
            this.document?.UpdateAllOpenViews();
        }

        public void EnableServer()
        {
            this.isEnabled = true;
            this.document?.UpdateAllOpenViews();
        }

        public void DisableServer()
        {
            this.isEnabled = false;
            this.document?.UpdateAllOpenViews();
        }

        public void ReleaseResources()
        {
            // Any exception while detaching the visualiser's trackers is swallowed so teardown can
            // continue.
            try { this.visualiser?.Release(); } catch { }
        }

        private Curve OffsetPreviewCurve(Curve curve)
        {
            // With offset 0.01, a point at Z 3.0 moves to 3.01.
            Transform forward = Transform.CreateTranslation(XYZ.BasisZ * this.offset);
            return curve.CreateTransformed(forward);
        }

        private Curve OffsetModelCurve(Curve curve)
        {
            Transform forward = Transform.CreateTranslation(XYZ.BasisZ * this.offset);
            return curve.CreateTransformed(forward);
        }
    }
}
