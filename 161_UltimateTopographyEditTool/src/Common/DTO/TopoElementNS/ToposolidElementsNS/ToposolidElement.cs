/*
 * Wraps a Revit Toposolid as a topography element that other code can read and edit through its
 * points. The constructor stores the document and the solid, resolves helper services from the IoC
 * container and binds the sketch manager to the solid. It then uses the three flags to pick one
 * target for each behaviour delegate, so callers invoke the same fields whatever the mode. Reading
 * points and changing elevations both go through the solid's SlabShapeEditor. Elevation edits find
 * existing vertices through an R-tree of slab vertices and write heights relative to the level
 * elevation plus the slab offset.
 */
using UltimateTopographyEditTool.Common.Values;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using MeshProcessing.Entities.DirectContextVisualisatorNS;
using RTree;
using System;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ConvexHullNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FailureProcessorsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FailureProcessorsNS.ToposolidFailurePreProcessorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory;
using UltimateTopographyEditTool.Entities.CommonToolsNS.IsPointInsideDefinerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.OverrideSettingsManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.PointsComparerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.RectangleCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ReferenceToposolidCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SkecthStructureNS.SketchManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS.TopoPointsDeleterNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS.TopoPointsFactoryNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointsCollectorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsAlignManagerNS.PointsAlignerNS;
using UltimateTopographyEditTool.ExternalApp;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Common.DTO.TopoElementNS.ToposolidElementsNS
{
    internal partial class ToposolidElement : ITopoElement
    {
        /// <summary>
        /// May be null; AllowCreases, GetId and GetDependentIds all treat a null solid as a valid
        /// state.
        /// </summary>
        private Toposolid _topoSolid;
        private ElementId _id;
        protected readonly ISketchManager _sketchManager;
        private readonly IPointsComparer _pointsComparer;
        private readonly double _shortCurveTolerance;

        private readonly IReferenceToposolidCreator _referenceToposolidCreator;
        private IOverrideSettingsManager _overrideSettingsManager;
        private readonly IToposolidFailurePreProcessor _toposolidFailurePreProcessor;
        private readonly ITopoPointsCollector _topoPointsCollector;
        private readonly IConvexHullCreator _convexHullCreator;
        private readonly IRTreeXYZComparer _rTreeXyzComparer;
        private readonly IIsPointInsideDefiner _isPointInsideDefiner;
        private readonly IRectangleCreator _rectangleCreator;
        /// <summary>
        /// GetSlabVertex reads only this tree, so it has to be filled before any lookup;
        /// ChangePointsElevation calls InitPointsTree just before its loop for that reason.
        /// </summary>
        private RTree<SlabShapeVertex> _slabShapeVerticesTree;
        protected readonly IPointsAligner _pointsAligner;

        protected const int CurrentPointsThreshHold = 1000;
        protected const int NewPointsThreshHold = 100;
        /// <summary>
        /// These delegates are assigned once in the constructor and never reassigned in this code,
        /// so the mode chosen at construction holds for the object's lifetime.
        /// </summary>
        protected PointsDelegateReturnsListOfPoints DeleteInnerPointsMethod;
        protected PointsDelegate AddPointsMethod;
        protected TopoPointsDelegateReturnsBool DeleteTopoPointsMethod;
        protected PointsDelegateReturnsPreviewCreationMode DeleteCreationModeMethod;
        protected PointsDelegateReturnsPreviewCreationMode AddCreationModeMethod;
        protected PointsDelegateReturnsListOfPoints TryToAddPointsInsideMethod;
        private PointsDelegate DeletePointsWithoutSketchModifyingMethod;

        private readonly ITopoPointsFactory _topoPointsFactory;
        private readonly ITopoPointsDeleter _topoPointsDeleter;

        /// <summary>
        /// The getter always returns TopoElemType.Topo, and assignments through the setter have no
        /// effect.
        /// </summary>
        public TopoElemType Type { get => TopoElemType.Topo; set { } }

        public ElementId Id => _id;
        public Document Document { get; private set; }
        /// <summary>
        /// True whenever a solid was supplied, whatever its shape or state.
        /// </summary>
        public bool AllowCreases => _topoSolid != null;

        /// <summary>
        /// isPreview chooses the add and delete-topo-points targets, isDeleteAvailable the
        /// inner-delete, delete-mode and sketch-free delete targets, and
        /// isPluralAddingPointsAvailable the add-inside and add-mode targets.
        /// </summary>
        public ToposolidElement(Document doc, Toposolid toposolid, bool isPreview, bool isDeleteAvailable, bool isPluralAddingPointsAvailable)
        {
            // Must run first, because Document is read for ShortCurveTolerance and
            // _overrideSettingsManager is used for SetTopoForSettings further down.
            Initialise(doc);

            _topoSolid = toposolid;
            _id = GetId(_topoSolid);

            _topoPointsFactory = IoCContainer.ResolveMain<ITopoPointsFactory>();
            _topoPointsDeleter = IoCContainer.ResolveMain<ITopoPointsDeleter>();

            _sketchManager = IoCContainer.ResolveMain<ISketchManager>();
            _sketchManager.Init(_topoSolid);

            _pointsComparer = IoCContainer.ResolveMain<IPointsComparer>();

            _shortCurveTolerance = Document.Application.ShortCurveTolerance;

            _referenceToposolidCreator = IoCContainer.ResolveMain<IReferenceToposolidCreator>();
            // Passes this object before the constructor has finished, so the remaining services
            // and delegates are still unset at this call.
            _overrideSettingsManager.SetTopoForSettings(this);

            _toposolidFailurePreProcessor = IoCContainer.ResolveMain<IToposolidFailurePreProcessor>();
            _topoPointsCollector = IoCContainer.ResolveMain<ITopoPointsCollector>();
            _convexHullCreator = IoCContainer.ResolveMain<IConvexHullCreator>();
            _rTreeXyzComparer = IoCContainer.ResolveMain<IRTreeXYZComparer>();
            _isPointInsideDefiner = IoCContainer.ResolveMain<IIsPointInsideDefiner>();
            _rectangleCreator = IoCContainer.ResolveMain<IRectangleCreator>();

            _pointsAligner = IoCContainer.ResolveMain<IPointsAligner>();
            AddPointsMethod = GetAddPointsMethod(isPreview);

            DeleteTopoPointsMethod = GetDeleteTopoPointsMethod(isPreview);

            DeleteInnerPointsMethod = GetDeleteInnerPointsMethod(isDeleteAvailable);

            DeleteCreationModeMethod = GetDeleteCreationModeMethod(isDeleteAvailable);

            TryToAddPointsInsideMethod = GetTryToAddPointsInsideMethod(isPluralAddingPointsAvailable);

            AddCreationModeMethod = GetAddCreationModeMethod(isPluralAddingPointsAvailable);

            DeletePointsWithoutSketchModifyingMethod = GetDeletePointsWithoutSketchModifyingMethod(isDeleteAvailable);
        }

        /// <summary>
        /// With isDeleteAvailable true the ThrowAPI variant is bound, otherwise the ThrowSketch
        /// variant.
        /// </summary>
        private PointsDelegate GetDeletePointsWithoutSketchModifyingMethod(bool isDeleteAvailable)
        {
            return isDeleteAvailable ? DeletePointsWithoutSketchModifyingThrowAPI :
                DeletePointsWithoutSketchModifyingThrowSketch;
        }

        private PointsDelegateReturnsPreviewCreationMode GetAddCreationModeMethod(bool isPluralAddingPointsAvailable)
        {
            return isPluralAddingPointsAvailable ?
                GetAddPointsModeForPlural : GetAddPointsModeForSingleAdding;

        }

        /// <summary>
        /// Returns AddApi only when every point passes AreAllPointsInside; if even one is outside,
        /// the mode becomes Sketch.
        /// </summary>
        private PreviewCreationMode GetAddPointsModeForPlural(IList<XYZ> points)
        {
            return AreAllPointsInside(points) ? PreviewCreationMode.AddApi : PreviewCreationMode.Sketch;
        }

        private PointsDelegateReturnsListOfPoints GetTryToAddPointsInsideMethod(bool isPluralAddingPointsAvailable)
        {
            return isPluralAddingPointsAvailable ? TryToAddPointsInsidePlural : TryToAddPointsInsideByPoint;
        }

        private PointsDelegateReturnsPreviewCreationMode GetDeleteCreationModeMethod(bool isDeleteAvailable)
        {
            return isDeleteAvailable ? GetDeletePointsModeWithDeleteAPI : GetDeletePointsMode;
        }

        private PointsDelegateReturnsListOfPoints GetDeleteInnerPointsMethod(bool isDeleteAvailable)
        {
            return isDeleteAvailable ? DeleteInnerPointsWithAPI : DeleteInnerPointsThrowSketch;
        }

        private TopoPointsDelegateReturnsBool GetDeleteTopoPointsMethod(bool isPreview)
        {
            return isPreview ? DeleteTopoPointsByModifyCurrentOrCreateNew : DeleteTopoPointsByModifyCurrent;
        }
        private PointsDelegate GetAddPointsMethod(bool isPreview)
        {
           return isPreview ? AddPointsByModifyCurrentOrCreateNew : AddPointsModifyCurrent;
        }
        private void Initialise(Document doc)
        {
            Document = doc;
            _overrideSettingsManager = IoCContainer.ResolveMain<IOverrideSettingsManager>();
        }

        /// <summary>
        /// A null solid gives ElementId.InvalidElementId rather than an exception.
        /// </summary>
        private ElementId GetId(Toposolid toposolid)
        {
            return toposolid?.Id ?? ElementId.InvalidElementId;
        }
        /// <summary>
        /// If the element is not valid, the result is an empty list. Otherwise the editor is
        /// enabled before its vertices are read, and it is disposed when the method returns.
        /// </summary>
        public IList<XYZ> GetPoints()
        {
            if (!IsElemValid())
                return new List<XYZ>();

            using SlabShapeEditor slabShapeEditor = _topoSolid.GetSlabShapeEditor();
            Enable(slabShapeEditor);

            return slabShapeEditor.SlabShapeVertices.Cast<SlabShapeVertex>().Select(s => s.Position).ToList();
        }
        /// <summary>
        /// A null solid yields an empty list instead of null.
        /// </summary>
        public IList<ElementId> GetDependentIds()
        {

            return _topoSolid?.GetSubDivisionIds() ?? new List<ElementId>();
        }

        /// <summary>
        /// The elevations are absolute and are turned into offsets from CalculateBaseElevation
        /// before being written, so the solid's level and offset decide the stored values.
        /// </summary>
        public void ChangePointsElevation(IList<ITopoPoint> points, IList<double> elevations)
        {
            if (!IsElemValid())
                return;

            // Keeps only points whose current Z differs from the requested elevation by more than
            // Tolerance.MicroscopicLength. Elevations are read by the same index as points, so the elevations list
            // must be at least as long as points.
            var differentPoints = points.Select((s, index) => (s, index))
                .Where(x => Math.Abs(x.s.XYZPoint.Z - elevations[x.index]) > Tolerance.MicroscopicLength)
                .ToList();

            // Returning here keeps the method from opening a transaction or enabling the editor
            // when nothing would change.
            if (!differentPoints.Any())
                return;

            // The two lists are built in the same order, so index i in changingPoints matches
            // index i in changingElevations inside the loop.
            var changingPoints = differentPoints.Select(s => s.s.XYZPoint).ToList();
            var changingElevations = differentPoints.Select(s => elevations[s.index]).ToList();



            double baseElevation = CalculateBaseElevation();
            // Set to true only when this method starts its own transaction, so it commits only
            // that transaction. When the document is already modifiable, the edits join the
            // caller's open transaction and are left for the caller to commit.
            bool isModifiable = default;

            using var transaction = new Transaction(Document);
            // The failure preprocessor is attached before Start so that it also covers failures
            // raised by this transaction.
            SetFailurePreprocessorForTransaction(transaction);

            if (!Document.IsModifiable)
            {
                transaction.Start(nameof(ChangePointsElevation));
                isModifiable = true;
            }

            using (SlabShapeEditor slabShapeEditor = _topoSolid.GetSlabShapeEditor())
            {
                Enable(slabShapeEditor);

                // Rebuilt on every call, so that lookups match the vertices the editor exposes
                // right now.
                InitPointsTree();

                for (int i = 0; i < changingPoints.Count; i++)
                {
                    XYZ point = changingPoints[i];
                    SlabShapeVertex vertex = GetSlabVertex(point);

                    // Points that match no vertex within the tolerance are skipped without notice, so
                    // some of the requested elevations may not be applied.
                    if (vertex != null)
                    {
                        // The value written is an offset from the base, not the absolute height.
                        // For example, with a level at 10, a slab offset of 2 and a requested
                        // elevation of 15, the call passes 15 - 12 = 3.
                        slabShapeEditor.ModifySubElement(vertex, changingElevations[i] - baseElevation);
                    }
                }
            }

            if (isModifiable)
                transaction.Commit();
        }

        /// <summary>
        /// Enables the editor if it is not already enabled, then indexes each vertex under a square
        /// of Tolerance.RevitModelMillimetreTolerance around its position, so a query box of the
        /// same size finds it.
        /// </summary>
        private RTree<SlabShapeVertex> CreateSlabVerticesTree(SlabShapeEditor slabShapeEditor)
        {
            if (!slabShapeEditor.IsEnabled)
                slabShapeEditor.Enable();

            var rTree = new RTree<SlabShapeVertex>();

            foreach (var slab in slabShapeEditor.SlabShapeVertices.Cast<SlabShapeVertex>())
            {
                var rect = _rectangleCreator.GetRectangle(slab.Position, Tolerance.RevitModelMillimetreTolerance);
                rTree.Add(rect, slab);
            }

            return rTree;
        }

        /// <summary>
        /// Base height of the solid: the project elevation of its level plus its
        /// ROOF_LEVEL_OFFSET_PARAM value.
        /// </summary>
        private double CalculateBaseElevation()
        {
            // Assumes LevelId refers to a Level; any other element makes the as-cast return null,
            // and reading ProjectElevation then throws.
            double elevationFromLevel = (Document.GetElement(_topoSolid.LevelId) as Level).ProjectElevation;
            double elevationFromSLab = _topoSolid.get_Parameter(BuiltInParameter.ROOF_LEVEL_OFFSET_PARAM).AsDouble();
            return elevationFromLevel + elevationFromSLab;
        }


        /// <summary>
        /// Lets the subclass and partial members give their own transactions the same failure
        /// handling as ChangePointsElevation.
        /// </summary>
        protected void SetFailurePreprocessorForTransaction(Transaction trans) => _toposolidFailurePreProcessor.Set(trans);


        /// <summary>
        /// The R-tree gives coarse candidates inside a box of Tolerance.RevitModelMillimetreTolerance around the point.
        /// They are then filtered by the tolerance and the nearest is taken, so of two close vertices
        /// the closer one wins. The result is null when none lies within the tolerance.
        /// </summary>
        private SlabShapeVertex GetSlabVertex(XYZ point)
        {
            var point1 = point;

            // The query box uses the same tolerance as the boxes stored by CreateSlabVerticesTree,
            // so a vertex at or very near the point overlaps it.
            var rectangle = _rectangleCreator.GetRectangle(point1, Tolerance.RevitModelMillimetreTolerance);

            SlabShapeVertex vertex = _slabShapeVerticesTree.Intersects(rectangle)
                .Where(w => w.Position.IsAlmostEqualTo(point1, Tolerance.MicroscopicLength))
                .OrderBy(w => w.Position.DistanceTo(point1))
                .FirstOrDefault();

            return vertex;
        }
    }
}
