/*
 * Presents a constrained Delaunay triangulation as a topography element that exists only in
 * memory, so its Id and category are InvalidElementId. Init resolves the point, deletion, factory
 * and visualisation services from the IoC container and creates an empty triangulation. Each
 * editing method converts XYZ or ITopoPoint input to Point3d, changes the triangulation and then
 * calls UpdateTriangulationAndVisualisation, which rebuilds the geometry and, in visualisation
 * mode, hands the triangulation to the visualisation manager and refreshes the open views. After
 * creases are inserted, UpdatePoints can bring the collected topo points back in line with the
 * triangulation's vertices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using MeshProcessing.CGAL;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CreaseManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.IsogypsManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopographyTopFacesDefinerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS.TopoPointsDeleterNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS.TopoPointsFactoryNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointsCollectorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.VisualisationManagerNS;
using UltimateTopographyEditTool.IoC;
using UltimateTopographyEditTool.Tools;

namespace UltimateTopographyEditTool.Common.DTO.TopoElementNS.TriangulationTopoElementNS
{
    internal class TriangulationTopoElement : ITopoElement
    {
        private Document _doc;
        private ConstrainedDelaunayTriangulation _triangulation;
        private UIDocument _uiDoc;
        private bool _forVisualisation;
        private TopoElemType _topoType;
        private IVisualisationManager _visualisationManager;
        
        private ITopoPointsCollector _topoPointsCollector;
        private ITopoPointsDeleter _topoPointsDeleter;
        private ITopoPointsFactory _topoPointsFactory;
        /// <summary>
        /// Read only by InsertLinesAsCreases, where true makes crease insertion also run
        /// UpdatePoints.
        /// </summary>
        private bool _updatePointsInGeneral;
        public bool UpdatePointsInGeneral 
        { 
            get => _updatePointsInGeneral;
            set => _updatePointsInGeneral = value;
        }
        public TopoElemType Type
        {
            get => _topoType;
            set => _topoType = value;
        }

        public ElementId Id => ElementId.InvalidElementId;
        /// <summary>
        /// Init runs first because AddPointsMain uses the triangulation it creates and reads the
        /// visualisation flag it sets.
        /// </summary>
        public TriangulationTopoElement(UIDocument uiDoc, IList<XYZ> points, bool forVisualisation, bool updatePoints, TopoElemType topoType)
        {
            Init(uiDoc, forVisualisation,topoType, updatePoints);
            AddPointsMain(points);
        }

        /// <summary>
        /// Used by Copy, which replaces the empty triangulation created here; visualisation and
        /// point updating start off.
        /// </summary>
        private TriangulationTopoElement(UIDocument uiDoc, TopoElemType topoType)
        {
            Init(uiDoc, false,topoType, false);
        }

        private void Init(UIDocument uiDoc, bool forVisualisation, TopoElemType topoType, bool updatePoints)
        {
            UpdatePointsInGeneral = updatePoints;
            _uiDoc = uiDoc;
            _topoPointsCollector = IoCContainer.ResolveMain<ITopoPointsCollector>();
            // Starts empty; all geometry queries and edits go through this one instance until Copy
            // assigns another.
            _triangulation = new ConstrainedDelaunayTriangulation([]);
            _visualisationManager = IoCContainer.ResolveMain<IVisualisationManager>();
            _forVisualisation = forVisualisation;
            _topoPointsFactory = IoCContainer.ResolveMain<ITopoPointsFactory>();
            _topoPointsDeleter = IoCContainer.ResolveMain<ITopoPointsDeleter>();
            _topoType = topoType;
            _doc = uiDoc.Document;

            // Runs after _triangulation is assigned, since the triangulation is handed to the
            // visualisation manager.
            if (forVisualisation) 
                PrepareForVisualisation(uiDoc);
        }

        public void PrepareForVisualisation(UIDocument uiDoc)
        {
            _visualisationManager.SetVisualisationData(_triangulation);
            uiDoc.RefreshActiveView();
        }
        
        public event Action<IList<XYZ>> VerticesChanged;
        
        public IList<XYZ> GetPoints()
        {
            return _triangulation.GetVertices();
        }

        public IList<ElementId> GetDependentIds()
        {
            return new List<ElementId>();
        }

        public Document Document => _doc;

        public bool AllowCreases => true;
        public void ChangePointsElevation(IList<ITopoPoint> points, IList<double> elevations)
        {
            // Points are identified by their coordinates converted to Point3d, not by any element
            // reference.
            _triangulation.ChangePointsElevation(points.Select(s => s.XYZPoint.ToPoint3d()).ToList(), elevations);

            UpdateTriangulationAndVisualisation();
        }


        /// <summary>
        /// Geometry is rebuilt on every call; the manager update and view refresh happen only in
        /// visualisation mode.
        /// </summary>
        public void UpdateTriangulationAndVisualisation()
        {
            _triangulation.UpdateGeometryData();
            if (_forVisualisation)
            {
                _visualisationManager.SetVisualisationData(_triangulation);
                _uiDoc.UpdateAllOpenViews();
            }
        }

        /// <summary>
        /// Compares the collector's points with the triangulation's vertices through Point3d hash
        /// sets. For example, if the collector holds A and B and the triangulation has B and C, A
        /// is removed from the collector and deleted from the document, and a new point for C is
        /// made by the factory and added.
        /// </summary>
        private void UpdatePoints()
        {
            var points = _topoPointsCollector.GetAllPoints();

            var points3D = _triangulation.GetPoints3D().ToHashSet();

            var pointsToDelete = points.Where(x => !points3D.Contains(x.XYZPoint.ToPoint3d())).ToList();

            // The stale points leave the collector before their deletion from the document.
            _topoPointsCollector.Remove(pointsToDelete);

            _topoPointsDeleter.Delete(_doc, pointsToDelete);

            // Built from the collector's full original list, so only vertices with no existing
            // point get a new one.
            var hashSet = points.Select(s => s.XYZPoint.ToPoint3d()).ToHashSet();

            _topoPointsCollector.Add(points3D
                .Where(x => !hashSet.Contains(x)).ToList()
                .Select(s => _topoPointsFactory.GetTopoPoint(_doc, s.ToXYZ(), true)).ToList());
            
        }

        public void MovePoints(IList<ITopoPoint> points, XYZ vector)
        {
            _triangulation.MovePoints(points.Select(s => s.XYZPoint.ToPoint3d()).ToList(), vector.ToVector3d());

            UpdateTriangulationAndVisualisation();
        }

        public void TryToCreateNewElem(IList<ITopoPoint> pointsToAdd)
        {
            _triangulation.AddPoints(pointsToAdd.Select(s => s.XYZPoint.ToPoint3d()).ToList());

            UpdateTriangulationAndVisualisation();
        }

        public bool IsElemValid()
        {
            return _triangulation.IsElemValid();
        }

        public void AddPointsMain(IList<XYZ> xyzes)
        {
            _triangulation.AddPoints(xyzes.Select(s => s.ToPoint3d()).ToList());

            UpdateTriangulationAndVisualisation();
        }

        public bool IsBoundaryPoint(XYZ point)
        {
            return _triangulation.IsBorderPoint(point);
        }

        /// <summary>
        /// Returns true whatever the triangulation does with the given points.
        /// </summary>
        public bool DeleteTopoPointsMain(IList<ITopoPoint> topoPoints)
        {
            _triangulation.RemovePoints(topoPoints.Select(s => s.XYZPoint.ToPoint3d()).ToList());

            UpdateTriangulationAndVisualisation();

            return true;
        }

        public XYZ GetClosestPoint(XYZ testPoint)
        {
            return _triangulation.GetClosestPoint(testPoint);
        }

        public IList<Curve> GetFlatCurves()
        {
            return _triangulation.GetFlatCurves();
        }

        public IList<ITopoPoint> GetCornerOrEdgePoints(IList<ITopoPoint> topoPoints)
        {
            return new List<ITopoPoint>();

        }

        public double GetMinDistanceBetweenPoints()
        {
            return 5;
        }

        public void DeletePointsWithoutSketchModifying(IList<XYZ> pointsToDelete)
        {
            _triangulation.RemovePoints(pointsToDelete.Select(s => s.ToPoint3d()).ToList());

            UpdateTriangulationAndVisualisation();
        }

        /// <summary>
        /// Returns only the points the triangulation reports as added, converted back to XYZ.
        /// </summary>
        public IList<XYZ> TryToAddPointsInsideMain(IList<XYZ> points)
        {
            var added = _triangulation.AddPoints(points.Select(s => s.ToPoint3d()).ToList());

            UpdateTriangulationAndVisualisation();

            return added.Select(s => s.ToXYZ()).ToList();
        }

        public IList<Mesh> GetTopMeshes()
        {
            Mesh mesh = _triangulation.GetMesh();

            // Wrapping the single mesh in a filtered list turns a null mesh into an empty list.
            return new List<Mesh> { mesh }.Where(x => x != null).ToList();
        }

        public IList<IList<Curve>> GetCurveBorders()
        {
            // Border lines are cast to Curve and then grouped into lists of curves by
            // OrderCurves2.
            return _triangulation.GetLineBorders().Cast<Curve>().ToList().OrderCurves2().ToList();
        }

        public ElementId GetCategoryId()
        {
            return ElementId.InvalidElementId;
        }

        public IList<XYZ> GetCornerPoints(IList<XYZ> missedPoints)
        {
            return new List<XYZ>();
        }

        public void ModifySketch(IList<Curve> referenceGeometrySketchCurves)
        {

        }

        public void SetTypeId(ElementId newTypeId)
        {
            // Only the Piping type keeps the given id; every other type uses InvalidElementId for
            // both the colour and the isogyps lookup.
            var newTypeId2 = Type.Equals(TopoElemType.Piping)? newTypeId : ElementId.InvalidElementId;
            _visualisationManager.SetColorForTriangulation(newTypeId2);

            var isogypsData = IoCContainer.ResolveMain<IIsogypsManager>().GetIsogypsData(newTypeId2);
            _visualisationManager.SetIsogypsData(_triangulation, isogypsData);

            UpdateTriangulationAndVisualisation();
        }

        public IList<Face> GetCopyOfTopFaces()
        {
            // An invalid triangulation gives an empty list without resolving the faces definer.
            if (!IsElemValid())
                return new List<Face>();
            
            var faces = IoCContainer.ResolveMain<ITopographyTopFacesDefiner>().Get(_triangulation.GetMesh());
            
            return faces;
        }

        public IList<Curve> GetCurveEdges()
        {
            return _triangulation.GetEdges().Cast<Curve>().ToList();
        }

        public SlabShapeEditor InitPointsTree()
        {
            return null;
        }

        public IList<BoundingBoxXYZ> GetCommonBoundingBoxes(View view)
        {
            var points = _triangulation.GetVertices();

            // With no vertices, a fixed box is returned whose Min is larger than its Max.
            if (!points.Any())
            {
                return new List<BoundingBoxXYZ>
                {
                    new(){Min = new XYZ(999, 999, 999), Max = new XYZ(2, 2, 2)}
                };
            }
            
            // Each bound is padded by 2 units: vertices with X from 10 to 20 give a box with X
            // from 8 to 22.
            var minX = points.Min(v => v.X) - 2;
            var minY = points.Min(v => v.Y) - 2;
            var minZ = points.Min(v => v.Z) - 2;

            var maxX = points.Max(v => v.X) + 2;
            var maxY = points.Max(v => v.Y) + 2;
            var maxZ = points.Max(v => v.Z) + 2;

            return new List<BoundingBoxXYZ>
            {
                new BoundingBoxXYZ
                {
                    Min = new XYZ(minX, minY, minZ),
                    Max = new XYZ(maxX, maxY, maxZ)
                }
            };

        }


        /// <summary>
        /// Geometry is updated before UpdatePoints so that the vertex set read there includes any
        /// the split lines add.
        /// </summary>
        public void InsertLinesAsCreases(IList<Line> lines)
        {
            _triangulation.InsertSplitLines(lines);
            
            UpdateTriangulationAndVisualisation();

            if (UpdatePointsInGeneral)
                UpdatePoints();
        }

        public IList<Line> GetCreasesAsLines()
        {
            return _triangulation.GetCreasesAsLines();
        }

        public IList<EnvCrease> GetCreases()
        {
            // Each split line and its index, cast to int, becomes an EnvCrease bound to this
            // document.
            return _triangulation.GetSplitLinesWithIndex().Select(s => new EnvCrease(_doc, s.Item1, (int)s.Item2)).ToList();
        }

        public void DeleteCreases(IList<Line> creases)
        {
            _triangulation.RemoveCreases(creases);

            UpdateTriangulationAndVisualisation();
        }

        public int GetInteriorPointsCount()
        {
            return _triangulation.GetInteriorPointsCount();
        }

        public void Simplify(double percentageValue)
        {
            _triangulation.Simplify(percentageValue);

            UpdateTriangulationAndVisualisation();

        }

        public void UpdateVisualisationData()
        {
            // Unlike UpdateTriangulationAndVisualisation, this neither rebuilds the geometry nor
            // refreshes any view.
            if (!_forVisualisation) return;

            _visualisationManager.SetVisualisationData(_triangulation);
        }

        public void DeleteElem(Document document)
        {
            // Only the in-memory triangulation is reset.
            _triangulation.Reset();
        }

        /// <summary>
        /// The flag is set first so that the update passes data to the manager;
        /// PrepareForVisualisation then sets the data again and refreshes the active view.
        /// </summary>
        public void SetIsForVisualisation()
        {
            _forVisualisation = true;
            UpdateTriangulationAndVisualisation();
            PrepareForVisualisation(_uiDoc);
        }

        /// <summary>
        /// The object initializer runs after the private constructor, so the empty triangulation is
        /// replaced by a copy and the flag is copied over. PrepareForVisualisation is not called,
        /// and UpdatePointsInGeneral stays false.
        /// </summary>
        public ITopoElement Copy()
        {
            return new TriangulationTopoElement(_uiDoc, _topoType)
            {
                _triangulation = _triangulation.Copy(),
                _forVisualisation = _forVisualisation
            };
        }

        public Mesh GetTriangleMeshUnder(XYZ origin, XYZ direction)
        {
            // Only the mesh in the first tuple item is returned; the other results of the ray
            // intersection are dropped.
            return _triangulation.IntersectWithRay(origin.ToPoint3d(), direction.ToVector3d()).Item1;
        }
    }
}
