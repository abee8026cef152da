/*
 * Wraps a Revit Toposolid for topography editing: it reads the positions of its shape-editor
 * vertices, moves chosen vertices to new elevations and returns its subdivision ids. The
 * constructor resolves its helpers from the IoC container and uses three flags to choose once
 * which method each protected delegate calls, so later add and delete calls go through the
 * delegates without checking the flags again. Elevation edits find each vertex through an R-tree
 * of slab vertices and pass the editor an offset from the level elevation plus the height offset
 * parameter. A transaction is started and committed here only when the document is not already
 * modifiable.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using MeshProcessing.Entities.DirectContextVisualisatorNS;
using RTree;
using System;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Common.ClassesNS.CurveExtensionsNS;
using UltimateTopographyEditTool.Common.ClassesNS.CurveExtractorNS;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ConvexHullNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FailureProcessorsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FailureProcessorsNS.ToposolidFailurePreProcessorNS;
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
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Common.DTO.TopoElementNS.ToposolidElementsNS;

internal partial class ToposolidElement : ITopoElement
{
	private Toposolid _topoSolid;
	private ElementId _id;

	protected readonly ISketchManager _sketchManager;
	private readonly IPointsComparer _pointsComparer;
	private readonly double _shortCurveTolerance;
	private readonly IReferenceToposolidCreator _referenceToposolidCreator;
	/// <summary>
	/// Not readonly because it is assigned in Initialise, and a readonly field can only be assigned
	/// in a constructor or initializer.
	/// </summary>
	private           IOverrideSettingsManager   _overrideSettingsManager;

	private readonly IToposolidFailurePreProcessor _toposolidFailurePreProcessor;
	private readonly ITopoPointsCollector _topoPointsCollector;
	private readonly IConvexHullCreator _convexHullCreator;

	private readonly IRTreeXYZComparer _rTreeXyzComparer;

	private readonly IIsPointInsideDefiner _isPointInsideDefiner;
	private readonly IRectangleCreator _rectangleCreator;

	/// <summary>
	/// Spatial index of the current slab vertices, filled by InitPointsTree. GetSlabVertex depends
	/// on it, so ChangePointsElevation calls InitPointsTree before its lookup loop.
	/// </summary>
	private RTree<SlabShapeVertex> _slabShapeVerticesTree;

	protected readonly IPointsAligner _pointsAligner;

	protected const int CurrentPointsThreshHold = 1000;
	protected const int NewPointsThreshHold     = 100;

	/// <summary>
	/// These delegate fields are assigned once in the constructor from the isPreview,
	/// isDeleteAvailable and isPluralAddingPointsAvailable flags, and callers use them instead of
	/// checking the flags.
	/// </summary>
	protected delegate IList<XYZ> PointsDelegateReturnsListOfPoints(IList<XYZ> points);
	protected PointsDelegateReturnsListOfPoints DeleteInnerPointsMethod;
	protected delegate void PointsDelegate(IList<XYZ> points);
	protected PointsDelegate             AddPointsMethod;
	protected delegate bool TopoPointsDelegateReturnsBool(IList<ITopoPoint> topoPoints);
	protected TopoPointsDelegateReturnsBool DeleteTopoPointsMethod;
	protected delegate UltimateTopographyEditTool.Common.EnumsNS.PreviewCreationMode PointsDelegateReturnsPreviewCreationMode(IList<XYZ> points);
	protected PointsDelegateReturnsPreviewCreationMode DeleteCreationModeMethod;
	protected PointsDelegateReturnsPreviewCreationMode AddCreationModeMethod;
	protected PointsDelegateReturnsListOfPoints        TryToAddPointsInsideMethod;
	private PointsDelegate DeletePointsWithoutSketchModifyingMethod;

	private readonly ITopoPointsFactory _topoPointsFactory;
	private readonly ITopoPointsDeleter _topoPointsDeleter;

	private Action<BufferType, IList<VisualisationData>> _visualisationUpdated;
	private Action<IList<XYZ>> _pointsUpdated;
	
	public TopoElemType Type
	{
		get => TopoElemType.ToposolidElement;
		// The setter ignores the value, so Type always reports ToposolidElement.
		set { }
	}

	public ElementId Id
	{
		get => _id;
	}

	public Document Document { get; private set; }
	
	public bool AllowCreases => false;
	
	public ToposolidElement(Document doc, Toposolid toposolid, bool isPreview, bool isDeleteAvailable, bool isPluralAddingPointsAvailable)
	{
		// Must run first: the Application.ShortCurveTolerance read and the SetTopoForSettings call
		// below use Document and _overrideSettingsManager, which Initialise sets.
		Initialise(doc);
		_topoSolid = toposolid;
		_id = GetId(_topoSolid);
		_topoPointsFactory = IoCContainer.ResolveMain<ITopoPointsFactory>();
		_topoPointsDeleter = IoCContainer.ResolveMain<ITopoPointsDeleter>();
		_sketchManager = IoCContainer.ResolveMain<ISketchManager>();
		// The sketch manager is bound to this toposolid before any sketch-based add or delete
		// delegate can use it.
		_sketchManager.Init(_topoSolid);
		_pointsComparer = IoCContainer.ResolveMain<IPointsComparer>();
		_shortCurveTolerance = Document.Application.ShortCurveTolerance;
		_referenceToposolidCreator = IoCContainer.ResolveMain<IReferenceToposolidCreator>();
		_overrideSettingsManager.SetTopoForSettings(this);
		_toposolidFailurePreProcessor = IoCContainer.ResolveMain<IToposolidFailurePreProcessor>();
		_topoPointsCollector = IoCContainer.ResolveMain<ITopoPointsCollector>();
		_convexHullCreator = IoCContainer.ResolveMain<IConvexHullCreator>();
		_rTreeXyzComparer = IoCContainer.ResolveMain<IRTreeXYZComparer>();
		_isPointInsideDefiner = IoCContainer.ResolveMain<IIsPointInsideDefiner>();
		_rectangleCreator = IoCContainer.ResolveMain<IRectangleCreator>();
		_pointsAligner = IoCContainer.ResolveMain<IPointsAligner>();
		// isPreview chooses between modifying the current element or creating a new one.
		// isDeleteAvailable chooses API deletion or deletion through the sketch.
		// isPluralAddingPointsAvailable chooses between plural and point-by-point adding.
		AddPointsMethod = GetAddPointsMethod(isPreview);
		DeleteTopoPointsMethod = GetDeleteTopoPointsMethod(isPreview);
		DeleteInnerPointsMethod = GetDeleteInnerPointsMethod(isDeleteAvailable);
		DeleteCreationModeMethod = GetDeleteCreationModeMethod(isDeleteAvailable);
		TryToAddPointsInsideMethod = GetTryToAddPointsInsideMethod(isPluralAddingPointsAvailable);
		AddCreationModeMethod = GetAddCreationModeMethod(isPluralAddingPointsAvailable);
		DeletePointsWithoutSketchModifyingMethod = GetDeletePointsWithoutSketchModifyingMethod(isDeleteAvailable);
	}
	
	private void Initialise(Document doc)
	{
		Document = doc;
		_overrideSettingsManager = IoCContainer.ResolveMain<IOverrideSettingsManager>();
	}
	
	/// <summary>
	/// A null toposolid gives InvalidElementId rather than throwing.
	/// </summary>
	private ElementId GetId(Toposolid toposolid) => toposolid?.Id ?? ElementId.InvalidElementId;

	public IList<XYZ> GetPoints()
	{
		// An invalid element gives an empty list instead of an exception.
		if (!IsElemValid()) return new List<XYZ>();
		using var editor = _topoSolid.GetSlabShapeEditor();
		Enable(editor);
		return editor.SlabShapeVertices
			.Cast<SlabShapeVertex>()
			.Select(s => s.Position)
			.ToList();
	}

	public IList<ElementId> GetDependentIds()
	{
		var subDivisionIds = _topoSolid?.GetSubDivisionIds();
		return subDivisionIds ?? new List<ElementId>();
	}
	
	public void ChangePointsElevation(IList<ITopoPoint> points, IList<double> elevations)
	{
		if (!IsElemValid()) return;

		// Points and elevations are paired by index, so elevations needs at least as many entries
		// as points. Only points whose Z differs from the target by more than
		// MillimetreEditTolerance are kept; a point at Z 10.0 with target 10.0 is dropped.
		var pointsVsElevations = points
			.Select((s, index) => (s, index))
			.Where(x => Math.Abs(x.s.XYZPoint.Z - elevations[x.index]) > Common.Values.Tolerance.MillimetreEditTolerance)
			.ToList();
		if (!pointsVsElevations.Any()) return;
		var xyzs = pointsVsElevations.Select(s => s.s.XYZPoint).ToList();
		// The flag is true only when this method opens the transaction, so a transaction the
		// caller already holds is left for the caller to commit.
		bool manualTransaction = !Document.IsModifiable;
		var baseElevation = CalculateBaseElevation();
		var newElevations = pointsVsElevations.Select(s => elevations[s.index]).ToList();
		using var trans = new Transaction(Document);
		// The failure preprocessor is attached before Start so that it handles failures raised
		// while the transaction is open.
		SetFailurePreprocessorForTransaction(trans);

		if (!Document.IsModifiable)
		{
			trans.Start(Common.Values.LanguageDependent.SubelementMovingTransaction);
			manualTransaction = true;
		}
		using (var editor = _topoSolid.GetSlabShapeEditor())
		{
			Enable(editor);
			InitPointsTree();
			int index;
			for (index = 0; index < xyzs.Count; index++)
			{
				var xyz = xyzs[index];
				// A point with no matching vertex in the tree is skipped without error.
				var slabVertex = GetSlabVertex(xyz);
				if (!(slabVertex is null))
				{
					// The editor takes height relative to the base. With the level at 3.0, a
					// height offset of 0.5 and a target of 5.0, the value passed is 1.5.
					editor.ModifySubElement(slabVertex, newElevations[index] - baseElevation);
				}
			}
		}
		if (manualTransaction)
		{
			trans.Commit();
		}
	}

	/// <summary>
	/// Indexes each slab vertex under a small rectangle around its position, sized by
	/// RevitModelMillimetreTolerance, so later lookups can query by area instead of scanning every
	/// vertex. The editor is enabled first if needed, because its vertices are read here.
	/// </summary>
	private RTree<SlabShapeVertex> CreateSlabVerticesTree(SlabShapeEditor slabShapeEditor)
	{
		if (!slabShapeEditor.IsEnabled) { slabShapeEditor.Enable(); }
		var rtree = new RTree<SlabShapeVertex>();
		var slabShapeVertices = slabShapeEditor.SlabShapeVertices;
		foreach (SlabShapeVertex slabShapeVertex in slabShapeVertices)
		{
			var rect = _rectangleCreator.GetRectangle(slabShapeVertex.Position, Common.Values.Tolerance.RevitModelMillimetreTolerance);
			rtree.Add(rect, slabShapeVertex);
		}
		return rtree;
	}


	/// <summary>
	/// Base height that vertex offsets are measured from: the level's ProjectElevation plus the
	/// toposolid's TOPOSOLID_HEIGHTOFFSET_PARAM value.
	/// </summary>
	private double CalculateBaseElevation()
	{
		var level = Document.GetElement(_topoSolid.LevelId) as Level;
		var levelOffset = level.ProjectElevation;
		var offsetParameter = _topoSolid.get_Parameter(BuiltInParameter.TOPOSOLID_HEIGHTOFFSET_PARAM).AsDouble();
		return levelOffset + offsetParameter;
	}

	protected void SetFailurePreprocessorForTransaction(Transaction trans) => _toposolidFailurePreProcessor.Set(trans);

	/// <summary>
	/// Queries the tree with a rectangle of the same tolerance used when indexing, keeps candidates
	/// that IsAlmostEqualTo the point and returns the nearest one, or null when none match.
	/// </summary>
	private SlabShapeVertex GetSlabVertex(XYZ point)
	{
		var rect = _rectangleCreator.GetRectangle(point, Common.Values.Tolerance.RevitModelMillimetreTolerance);
		return _slabShapeVerticesTree.Intersects(rect)
			.Where(x => x.Position.IsAlmostEqualTo(point))
			.OrderBy(s => s.Position.DistanceTo(point))
			.FirstOrDefault();
	}

	/// <summary>
	/// With the delete API available, points are removed through the API; otherwise they are
	/// removed through the sketch.
	/// </summary>
	private PointsDelegate GetDeletePointsWithoutSketchModifyingMethod(bool isDeleteAvailable) =>
		isDeleteAvailable
			? DeletePointsWithoutSketchModifyingThrowAPI
			: DeletePointsWithoutSketchModifyingThrowSketch;

	private PointsDelegateReturnsPreviewCreationMode GetAddCreationModeMethod(bool isPluralAddingPointsAvailable) =>
		isPluralAddingPointsAvailable
			? GetAddPointsModeForPlural
			: GetAddPointsModeForSingleAdding;

	/// <summary>
	/// Gives PartialWithPreserveOld when every point is inside the element and CompletelyNewPoints
	/// otherwise.
	/// </summary>
	private PreviewCreationMode GetAddPointsModeForPlural(IList<XYZ> points) =>
		AreAllPointsInside(points)
			? PreviewCreationMode.PartialWithPreserveOld
			: PreviewCreationMode.CompletelyNewPoints;

	/// <summary>
	/// Plural mode adds the whole set at once; otherwise points are tried one at a time.
	/// </summary>
	private PointsDelegateReturnsListOfPoints GetTryToAddPointsInsideMethod(bool isPluralAddingPointsAvailable) =>
		isPluralAddingPointsAvailable
			? TryToAddPointsInsidePlural
			: TryToAddPointsInsideByPoint;

	/// <summary>
	/// Chooses how the preview mode for a deletion is worked out, depending on whether the delete
	/// API is available.
	/// </summary>
	private PointsDelegateReturnsPreviewCreationMode GetDeleteCreationModeMethod(bool isDeleteAvailable) =>
		isDeleteAvailable
			? GetDeletePointsModeWithDeleteAPI
			: GetDeletePointsMode;

	private PointsDelegateReturnsListOfPoints GetDeleteInnerPointsMethod(bool isDeleteAvailable) =>
		isDeleteAvailable
			? DeleteInnerPointsWithAPI
			: DeleteInnerPointsThrowSketch;

	/// <summary>
	/// Preview mode may create a new element instead of modifying the current one; otherwise
	/// deletion always edits the current toposolid.
	/// </summary>
	private TopoPointsDelegateReturnsBool GetDeleteTopoPointsMethod(bool isPreview) =>
		isPreview
			? DeleteTopoPointsByModifyCurrentOrCreateNew
			: DeleteTopoPointsByModifyCurrent;

	/// <summary>
	/// Same choice as for deletion: preview adding may create a new element, and non-preview adding
	/// only modifies the current one.
	/// </summary>
	private PointsDelegate GetAddPointsMethod(bool isPreview) =>
		isPreview
			? AddPointsByModifyCurrentOrCreateNew
			: AddPointsModifyCurrent;
}
