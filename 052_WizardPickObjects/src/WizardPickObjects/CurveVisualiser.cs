/*
 * Turns lines and arcs into thin tube geometry for DirectContext3D drawing. Each curve is
 * tessellated, each segment is extruded as a circular tube whose radius scales with the view
 * scale, and the tube faces are triangulated. Source curves become per-view MultiCachedBuffer
 * objects, kept in dictionaries keyed by view id. A buffer is rebuilt only when its view is marked
 * dirty or, with translation on, when the view direction changes. BuildMeshes instead returns
 * fresh meshes on each call. With translation on, curves are first cut by the view's clip planes
 * and moved toward the viewer.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using WizardPickObjects.DirectContext.Data;
using SecIconsDCP = rvtUtilities.TalbeRio.Preview.Properties.Resources;

namespace WizardPickObjects
{
    sealed class CurveVisualiser
    {
        private IList<Curve> sourceCurves = new List<Curve>();
        /// <summary>
        /// This dictionary and the other two per-view dictionaries share keys: GetViewBuffer adds
        /// all three entries for a view together, and Reset replaces all three.
        /// </summary>
        private Dictionary<ElementId, MultiCachedBuffer> buffersByView;
        private Dictionary<ElementId, bool> dirtyByView;
        private ActiveViewTracker2 viewScaleTracker;
        private bool applyTranslation;
        public Color primaryColor;
        public Color secondaryColor;
        private Dictionary<ElementId, XYZ> directionByView;
        private ColorOptionsSnapshot colorOptions;
        private ViewCutPlaneProvider cutPlaneProvider;
        private ActiveViewTracker activeViewTracker;
        private object syncRoot = new object();
        /// <summary>
        /// Tube radius before it is scaled by the view scale. Reset sets it to 3 or 7 depending on
        /// IsExternalFlagSet.
        /// </summary>
        private int radiusFactor = 3;

        public CurveVisualiser(Autodesk.Revit.UI.UIDocument document)
        {
            this.viewScaleTracker = new ActiveViewTracker2(document);
            this.colorOptions = new ColorOptionsSnapshot();
            this.cutPlaneProvider = new ViewCutPlaneProvider();
            this.cutPlaneProvider.Initialize(document);
            this.activeViewTracker = new ActiveViewTracker(this.cutPlaneProvider);
            this.activeViewTracker.Attach(document.Application);
            // On each view change the provider caches that view's clip planes, which PrepareCurves
            // later reads through GetClipPlanes.
            this.activeViewTracker.AddViewChangedHandler(new Action<View>(this.cutPlaneProvider.EnsureCached));
            // Reset clears the caches, sets the colors and turns translation off.
            // CurveDirectServer turns translation back on after construction.
            this.Reset();
        }

        public void Release() { try { this.viewScaleTracker?.Detach(); this.activeViewTracker?.Detach(); } catch { } }

        public void Reset()
        {
            this.buffersByView = new Dictionary<ElementId, MultiCachedBuffer>();
            this.directionByView = new Dictionary<ElementId, XYZ>();
            this.dirtyByView = new Dictionary<ElementId, bool>();
            this.applyTranslation = false;
            // Colors come from the options snapshot, with fixed fallbacks when it gives null.
            this.primaryColor = this.colorOptions?.GetSelectionColor() ?? new Color(0, 0, 255);
            this.secondaryColor = this.colorOptions?.GetPreselectionColor() ?? new Color(189, 59, 0);
            this.radiusFactor = this.IsExternalFlagSet() ? 3 : 7;
        }

        /// <summary>
        /// Reads a public static bool property through reflection, taking the type and property
        /// names from resources. A missing type, a missing or non-bool property, or any exception
        /// gives false.
        /// </summary>
        private bool IsExternalFlagSet()
        {
            try
            {
                Type flagType = Type.GetType(SecIconsDCP.iconWPTP);
                if (flagType == null) return false;
                System.Reflection.PropertyInfo flagProperty = flagType.GetProperty(SecIconsDCP.iconWP1, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public);
                if (flagProperty == null || flagProperty.PropertyType != typeof(bool)) return false;
                var flagValue = flagProperty.GetValue(null);
                return (bool)flagValue;
            }
            catch (Exception)
            {
            }
            return false;
        }

        public void SetSourceCurves(IList<Curve> curves)
        {
            lock (syncRoot)
            {
                sourceCurves = curves;
                // Keys are copied to a list first, so the dictionary is not changed while its key
                // collection is being enumerated. Only views already seen are marked; a new view
                // starts dirty in GetViewBuffer.
                foreach (ElementId key in dirtyByView.Keys.ToList())
                {
                    dirtyByView[key] = true;
                }
            }
        }

        public void SetApplyTranslation(bool display)
        {
            applyTranslation = display;
        }

        public MultiCachedBuffer GetViewBuffer(View view)
        {
            lock (syncRoot)
            {
                // A first request for a view seeds all three entries with dirty set to true, so a
                // buffer is built at once.
                if (!buffersByView.ContainsKey(view.Id))
                {
                    buffersByView[view.Id] = null;
                    dirtyByView[view.Id] = true;
                    directionByView[view.Id] = null;
                }
                // A null stored direction never counts as the same, so with translation on the
                // first call also rebuilds.
                bool directionChanged = applyTranslation && !IsSameDirection(view.ViewDirection, directionByView[view.Id]);
                if (dirtyByView[view.Id] || directionChanged)
                {
                    dirtyByView[view.Id] = false;
                    directionByView[view.Id] = view.ViewDirection;
                    // The buffer is built while the lock is held, so concurrent callers wait for
                    // tessellation to finish.
                    var buffer = this.CreateBuffer(view, applyTranslation);
                    buffersByView[view.Id] = buffer;
                }
                return buffersByView[view.Id];
            }
        }

        private bool IsSameDirection(XYZ v1, XYZ v2)
        {
            if (v1 == null || v2 == null)
            {
                return false;
            }
            // Both vectors are normalized, so a direction and a scaled copy of it compare equal.
            return v1.Normalize().IsAlmostEqualTo(v2.Normalize());
        }

        private MultiCachedBuffer CreateBuffer(View view, bool offset)
        {

// Only lines and arcs are kept, including among the clipped pieces; every other curve type is
// dropped.
var visuald = this.PrepareCurves(sourceCurves, view, offset).Where(c=>c is Line||c is Arc).SelectMany(CreateVisualisationData).ToList();
var buffer = new MultiCachedBuffer(visuald, false, primaryColor);
            return buffer;
        }

        public List<Autodesk.Revit.DB.Mesh> BuildMeshes(IList<Curve> curves, View view)
        {
            // Runs the same pipeline as CreateBuffer on the given curves and returns raw meshes
            // for the caller to color.
            var filtrd = this.PrepareCurves(curves, view, applyTranslation).Where(c=>c is Line||c is Arc).SelectMany(CreateMeshes).ToList();
            return filtrd;
        }

        /// <summary>
        /// A null list becomes empty. The input comes back unchanged when toOffset is false or the
        /// view has no clip planes. Otherwise each curve is replaced by its pieces from Intersect.
        /// </summary>
        private IList<Curve> PrepareCurves(IList<Curve> curves, View view, bool toOffset)
        {
            if (curves == null) curves = new List<Curve>();
            if (!toOffset) return curves;
            if (!curves.Any()) return new List<Curve>();
            var pcbs = cutPlaneProvider.GetClipPlanes(view);
            if (!pcbs.Any()) return curves;
            var list = curves.SelectMany(c => c.Intersect(pcbs)).ToList();
            // Moves the clipped curves 0.10 units toward the viewer, along the view direction,
            // so they draw in front of cut geometry.
            var transform = Transform.CreateTranslation(view.ViewDirection.Normalize() * 0.10);
            return list.Select(c => c.CreateTransformed(transform)).ToList();
        }

        private IList<VisualisationData> CreateVisualisationData(Curve curve)
        {
            // A null scale counts as 1. For example, radiusFactor 3 with scale 50 gives radius
            // 150.
            double zoomFactor = viewScaleTracker.GetViewScale() ?? 1;
            double radius = radiusFactor * zoomFactor;
            var solids = TessellateToSolids(curve, radius);
            var vData = solids.SelectMany(TriangulateSolid).Select(ToVisualisationData).ToList();
            return vData;
        }

        private IList<Autodesk.Revit.DB.Mesh> CreateMeshes(Curve curve)
        {
            double zoomFactor = viewScaleTracker.GetViewScale() ?? 1;
            double radius = radiusFactor * zoomFactor;
            var solids = TessellateToSolids(curve, radius);
            var meshDs = solids.SelectMany(TriangulateSolid).ToList();
            return meshDs;
        }

        /// <summary>
        /// Walks consecutive tessellation points, so n points give n-1 tubes. Each tube's circle is
        /// built from two half arcs at the segment start, then extruded along the segment for its
        /// length.
        /// </summary>
        public IList<Solid> TessellateToSolids(Curve curve, double radius)
        {
            var tessArgs = curve.Tessellate();

            var finalS = new List<Solid>();

            // The radius never goes below this minimum, however small the view scale.
            var adjRad = System.Math.Max(radius, 0.0010443237735688672);

            for (int nx = 0; nx < tessArgs.Count - 1; nx++)
            {
                XYZ tessArg = tessArgs[nx];
                var direct = tessArgs[nx + 1] - tessArg;
                // The circle lies in the plane normal to the segment, centred on its start point.
                var plane = Plane.CreateByNormalAndOrigin(direct.Normalize(), tessArg);
                var part0 = Arc.Create(plane, adjRad, 0, System.Math.PI);
                var part1 = Arc.Create(plane, adjRad, System.Math.PI, System.Math.PI * 2);
                Solid resSld = GeometryCreationUtilities
                    .CreateExtrusionGeometry(
                    new List<CurveLoop>() { CurveLoop.Create(new List<Curve>() { part0, part1 }) },
                    direct.Normalize(),
                    direct.GetLength());
                finalS.Add(resSld);
            }
            return finalS;
        }

        private IList<Autodesk.Revit.DB.Mesh> TriangulateSolid(Solid solid)
        {
            // Each face is triangulated separately, so one tube yields one mesh per face.
            var meshCs = solid.Faces.Cast<Face>().Select(c => c.Triangulate()).ToList();
            return meshCs;
        }

        private VisualisationData ToVisualisationData(Autodesk.Revit.DB.Mesh mesh)
        {
            var vCl = mesh.Vertices.Select(c => new Autodesk.Revit.DB.DirectContext3D.VertexPosition(c)).Cast<Autodesk.Revit.DB.DirectContext3D.Vertex>().ToList();
            // Triangle indices keep the mesh's own vertex order, so they point into the vertex
            // list built above.
            var iP = Enumerable.Range(0, mesh.NumTriangles).Select(mesh.get_Triangle).Select(ToIndexTriangle).Cast<Autodesk.Revit.DB.DirectContext3D.IndexPrimitive>().ToList();

            var vData = new VisualisationData(vCl, iP);
            return vData;
        }

        private Autodesk.Revit.DB.DirectContext3D.IndexTriangle ToIndexTriangle(MeshTriangle triangle)
        {
            // Mesh indices are unsigned and are cast to int for the index triangle.
            var indexT = new Autodesk.Revit.DB.DirectContext3D.IndexTriangle(
                (int)triangle.get_Index(0), (int)triangle.get_Index(1), (int)triangle.get_Index(2));
            return indexT;
        }
    }
}
