/*
 * Wraps a Revit TopographySurface behind the ITopoElement interface. It reads the surface's
 * points, meshes, borders and view bounding boxes, and edits its points. Each edit opens a
 * TopographyEditScope on the surface id, makes its change in an inner transaction, disposes that
 * transaction and then commits the scope with an EmptyFailurePreprocessor. Most read members first
 * check IsElemValid and return empty results when the wrapped surface is null, deleted or has an
 * invalid id. Simplification builds a temporary Toposolid in a rolled-back transaction to get the
 * kept vertices, then deletes the surface points that GetMissed reports.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using MeshProcessing.Entities.DirectContextVisualisatorNS;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CreaseManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FailureProcessorsNS.TopoFailurePrePocessorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.OverrideSettingsManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.PointsComparerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ReferenceToposolidCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoBordersDefinerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopographyTopFacesDefinerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.IoC;
using UltimateTopographyEditTool.Tools;

namespace UltimateTopographyEditTool.Common.DTO.TopoElementNS
{
    /// <summary>
    /// Ревитовский топограф
    /// </summary>
    internal class TopographySurfaceElement : ITopoElement
    {
        /// <summary>
        /// Not readonly because TryToCreateNewElem replaces it and sets it to null on failure, so
        /// any member that reads it should go through IsElemValid or a null-conditional call.
        /// </summary>
        private TopographySurface _topo;
        private readonly Document _doc;
        
        private readonly ITopoFailurePreProccesors _topoFailurePreProccesors;
        private readonly ITopoBordersAnalyser _topoBordersAnalyser;
        private readonly IOverrideSettingsManager _overrideSettingsManager;
        private readonly IPointsComparer _pointsComparer;

        /// <summary>
        /// Always reports RevitTopo, and the setter throws away any value assigned to it.
        /// </summary>
        public TopoElemType Type
        {
            get => TopoElemType.RevitTopo;
            set{ }
        }

        /// <summary>
        /// Set by the constructor through GetId and replaced when TryToCreateNewElem succeeds. It
        /// is InvalidElementId when the wrapped element was null.
        /// </summary>
        public ElementId Id { get; private set; }
        
        public IList<XYZ> GetPoints()
        {
            // Returns an empty list instead of throwing when the surface is missing or invalid.
            if (!IsElemValid())
            {
                IList<XYZ> emptyList = new List<XYZ>();
                return emptyList;
            }
            
            return _topo.GetPoints();
        }

        public Document Document => _doc;

        /// <summary>
        /// Stays false, which matches the crease members below: they do nothing or return empty
        /// lists.
        /// </summary>
        public bool AllowCreases => false;

        #region Init

        public TopographySurfaceElement(Document doc, TopographySurface elem)
        {
            // Regenerate is only allowed while a transaction is open, so it is called only when
            // the document is modifiable. Outside a transaction the geometry is used as it is.
            if (doc.IsModifiable)
            {
                doc.Regenerate();
            }
            
            // GetId turns a null element into InvalidElementId, so a null elem gives an object
            // that fails IsElemValid instead of throwing here.
            Id = GetId(elem);
            _topo = elem;
            _doc = doc;
            
            _topoFailurePreProccesors = IoCContainer.ResolveMain<ITopoFailurePreProccesors>();
            _topoBordersAnalyser = IoCContainer.ResolveMain<ITopoBordersAnalyser>();
            _overrideSettingsManager = IoCContainer.ResolveMain<IOverrideSettingsManager>();
            _pointsComparer = IoCContainer.ResolveMain<IPointsComparer>();
            // Runs last, after every field is assigned and the manager has been resolved, because
            // the manager receives this object.
            _overrideSettingsManager.SetTopoForSettings(this);
        }

        
        public ElementId GetCategoryId()
        {
            return new ElementId(BuiltInCategory.OST_Topography);
        }

        private ElementId GetId(Element elem)
        {
            // A null element gives a null id here, which is then replaced by InvalidElementId
            // before the cast back.
            ElementId? id = elem?.Id;
            if (id == null) id = ElementId.InvalidElementId;

            return (ElementId)id;
        }

        public IList<ElementId> GetDependentIds()
        {
            // Result order is hosted subregions, then building pads hosted on this surface, then
            // each pad's associated topography surface. Duplicates are not removed.
            IList<ElementId> dependentElementIdsList = CollectSubregions(_topo);
                
            IList<ElementId> buildingPadsIds = GetBuildingPadIds(_topo);
            IList<ElementId> buildingPadTopoIds = GetBuildingPadTopoIds(_topo);

            return dependentElementIdsList.Concat(buildingPadsIds).Concat(buildingPadTopoIds).ToList();
        }

        private IList<ElementId> CollectSubregions(TopographySurface topo)
        {
            var dependentElementIdsList = topo?.GetHostedSubRegionIds();
            if (dependentElementIdsList == null) dependentElementIdsList = new List<ElementId>();

            return dependentElementIdsList;
        }

        private IList<ElementId> GetBuildingPadIds(TopographySurface iniTopo)
        {
            if (iniTopo == null) return new List<ElementId>();
            // Scans every BuildingPad in the surface's document and keeps those whose HostId
            // equals this surface's id.
            IEnumerable<BuildingPad> hostBuildingPadIds = new FilteredElementCollector(iniTopo.Document).OfClass(typeof(BuildingPad))
                .Cast<BuildingPad>().Where(x => x.HostId.Equals(iniTopo.Id));
           
            return hostBuildingPadIds.Select(s => s.Id).ToList();
        }

        private IList<ElementId> GetBuildingPadTopoIds(TopographySurface iniTopo)
        {
            if (iniTopo == null) return new List<ElementId>();
            IEnumerable<BuildingPad> hostBuildingPadIds = new FilteredElementCollector(iniTopo.Document).OfClass(typeof(BuildingPad))
                .Cast<BuildingPad>().Where(x => x.HostId.Equals(iniTopo.Id));

            // Same filter as GetBuildingPadIds, but returns each pad's associated topography
            // surface id instead of the pad's own id.
            return hostBuildingPadIds.Select(s => s.AssociatedTopographySurfaceId).ToList();
        }
        #endregion
        
        #region RevitInteractions
        /// <summary>
        /// The elevations list runs parallel to points by index: elevations[i] is applied to
        /// points[i]. A shorter elevations list throws an index error partway through the loop.
        /// Unlike MovePoints, no failure preprocessor is attached to this transaction.
        /// </summary>
        public void ChangePointsElevation(IList<ITopoPoint> points, IList<double> elevations)
        {
            using TopographyEditScope editScope = new TopographyEditScope(_doc, "Edit topography");
            {
                editScope.Start(_topo.Id);
                using Transaction transaction = new Transaction(_doc);
                transaction.Start("Perform editing");

                for (var i = 0; i < points.Count; i += 1)
                {
                    var point = points[i];

                    var topoSurface = _topo;
                    
                    topoSurface?.ChangePointElevation(point.XYZPoint, elevations[i]);
                }

                transaction.Commit();

            }
            // The scope is committed only after the inner transaction's block has ended and the
            // transaction has been disposed.
            editScope.Commit(new EmptyFailurePreprocessor());
            
        }
        
        /// <summary>
        /// Moves all the given points by the same vector in a single call. The failure preprocessor
        /// must be set before Start so that it applies to this transaction.
        /// </summary>
        public void MovePoints(IList<ITopoPoint> points, XYZ vector)
        {
            using TopographyEditScope editScope = new TopographyEditScope(_doc, "Edit topography");
            {
                editScope.Start(_topo.Id);
                using Transaction transaction = new Transaction(_doc);
                _topoFailurePreProccesors.Set(transaction);
                transaction.Start("Perform editing");
                var topoSurface = _topo;
                topoSurface?.MovePoints(points.Select(s => s.XYZPoint).ToList(), vector);
                transaction.Commit();

            }
            editScope.Commit(new EmptyFailurePreprocessor());
            
        } 
        
        /// <summary>
        /// Builds a brand-new surface from the points and points _topo and Id at it. It then
        /// re-registers the interface settings and override settings for the new id. If anything
        /// throws, _topo becomes null and the transaction is rolled back, so IsElemValid is false
        /// afterwards.
        /// </summary>
        public void TryToCreateNewElem(IList<ITopoPoint> pointsToCreateTopo)
        {
            using Transaction transaction = new Transaction(_doc);
            transaction.Start(Tr.TTCNE0);
            try
            {
                _topo = TopographySurface.Create(_doc, pointsToCreateTopo.Select(s => s.XYZPoint).ToList());
                Id = _topo.Id;
                IoCContainer.InterfaceManager.SetIniTopoSettings(_topo.Id);
                _overrideSettingsManager.SetTopoForSettings(this);
                transaction.Commit();
            }
            catch
            {
                _topo = null;
                transaction.RollBack();
            }
            
        } 
        
        public bool IsElemValid()
        {
            if (_topo != null)
            {
                // A surface is valid only when it is non-null, still a live object (not deleted or
                // undone) and has a real id.
                if (_topo.IsValidObject) return _topo.Id.Equals(ElementId.InvalidElementId) == false;
            }

            return false;
        }
        
        /// <summary>
        /// Precondition: the surface must exist, because _topo.Id is read without a null check when
        /// the scope starts.
        /// </summary>
        public void AddPointsMain(IList<XYZ> xyzes)
        {
            
            using TopographyEditScope editScope = new TopographyEditScope(_doc, "Edit topography");
            {
                editScope.Start(_topo.Id);
                using Transaction transaction = new Transaction(_doc);
                _topoFailurePreProccesors.Set(transaction);
                transaction.Start(Tr.APM0);
                _topo.AddPoints(xyzes);
                transaction.Commit();
            }
            editScope.Commit(new EmptyFailurePreprocessor());
        }

        public bool DeleteTopoPointsMain(IList<ITopoPoint> topoPoints)
        {
            var points = topoPoints.Select(s => s.XYZPoint).ToList();
                
            return DeletePoints(points);
        }
        
        /// <summary>
        /// On failure it rolls back the transaction, cancels the scope and returns false. On
        /// success it commits the transaction, then the scope, and returns true.
        /// </summary>
        private bool DeletePoints(IList<XYZ> points)
        {
            using TopographyEditScope editScope = new TopographyEditScope(_doc, "Edit topography");
            {
                editScope.Start(_topo.Id);
                
                using Transaction transaction = new Transaction(_doc);
                transaction.Start(Tr.DP0);
                try
                {
                    _topo?.DeletePoints(points);
                }
                catch (Exception)
                {
                    transaction.RollBack();
                    editScope.Cancel();

                    return false;
                }
               
                transaction.Commit();
            }
                       
            editScope.Commit(new EmptyFailurePreprocessor());
            return true;
        }

        public XYZ GetClosestPoint(XYZ testPoint)
        {
            // Builds an outline around the single test point and asks the surface only for the
            // points inside it. Those points are then filtered by distance.
            Outline rect = IoCContainer.RectangleCreator.GetOutlineForPoints(new List<XYZ>() { testPoint });
            var rectPoints = _topo?.FindPoints(rect);
            if (rectPoints == null) rectPoints = new List<XYZ>();
            // Keeps points strictly closer than Tolerance and returns the nearest one, or null
            // when none qualifies. For example, candidates at 0.2×Tolerance and 0.5×Tolerance
            // return the first, and a point at exactly Tolerance is excluded.
            return rectPoints.Where(x => x.DistanceTo(testPoint) < AbsoluteElements.Tolerance)
                .OrderBy(x => x.DistanceTo(testPoint)).FirstOrDefault();;
        }
      
        public IList<Curve> GetFlatCurves()
        {
            if (!IsElemValid()) //нужно учесть, что внутри setTopoSettings может быть исключение, после него topo будет подсвечен как FoTopographer = true
            {                       //а на самом деле он будет null. И тогда произойдет дополнительное исключение, так что исключить данную ситуацию p.s. при экспорте
                IList<Curve> emptyList = new List<Curve>();                                     // в наливник 
                return emptyList;
            }
            
            // Each triangle contributes its three edges, so an edge shared by two triangles
            // appears twice. Edges are flattened afterwards and failed flattenings are dropped.
            IList<Curve> topoLines = GetTopoLines();
            return FlatCurves(topoLines);
        }

        public IList<ITopoPoint> GetCornerOrEdgePoints(IList<ITopoPoint> topoPoints)
        {
            // Always returns an empty list, whatever points are passed in.
            return new List<ITopoPoint>();
        }

        public double GetMinDistanceBetweenPoints()
        {
            // Reports the global tolerance and does not measure the actual spacing of the points.
            return AbsoluteElements.Tolerance;
        }

        public IList<CurveLoop> GetSketchCurveLoops()
        {
            if (!IsElemValid()) return new List<CurveLoop>();
            // Border polylines come from the analyser. Each one is flattened, its null segments
            // are dropped and the remaining curves are wrapped into one CurveLoop.
            IList<System.Collections.Generic.List<Line>> topoBorderLines = _topoBordersAnalyser.GetBorders(_topo);
       
            IList<List<Curve>> curves = topoBorderLines.Select(s => GeomUtils.FlatCurves(s.Cast<Curve>().ToList()).Where(x => x != null).ToList()).ToList();

            IList<CurveLoop> curveLoops = curves.Select(s => CurveLoop.Create(s.ToList())).ToList();

            return curveLoops;
        }
        #endregion
        
        #region DTO
        public IList<Mesh> GetTopMeshes()
        {
            if (!IsElemValid())
            {
                return new List<Mesh>();
            }
           
            // Uses default geometry Options with an identity transform and keeps every Mesh. Other
            // geometry objects are ignored.
            GeometryElement geometryElement = _topo.get_Geometry(new Options()).GetTransformed(Transform.Identity);
            return geometryElement.Where(x => x is Mesh).Cast<Mesh>().ToList();
        }

        public IList<IList<Curve>> GetCurveBorders()
        {
            if (!IsElemValid())
            {
                return new List<IList<Curve>>();
            }
           
            IList<System.Collections.Generic.List<Line>> topoBorderLines = _topoBordersAnalyser.GetBorders(_topo);
            // Gives the same borders as GetSketchCurveLoops, but left in 3D and not joined into
            // loops.
            return topoBorderLines.Select(s => s.Cast<Curve>().ToList()).ToList<IList<Curve>>();
        }

        /// <summary>
        /// Does nothing: the wrapped surface's type is never changed through this call.
        /// </summary>
        public void SetTypeId(ElementId newTypeId) { }

        public IList<Face> GetCopyOfTopFaces()
        {
            // Returns whatever GetTopFaces computes, including the empty list for an invalid
            // element.
            return GetTopFaces();
        }

        public IList<Curve> GetCurveEdges()
        {
            return new List<Curve>();
        }

        

        public SlabShapeEditor InitPointsTree()
        {
            // Always returns null, so callers must handle a null editor for this element kind.
            return null;
        }
        #endregion
        
        #region BBox information
        public IList<BoundingBoxXYZ> GetCommonBoundingBoxes(View view)
        {
            if (!IsElemValid())
            {
                return new List<BoundingBoxXYZ>();
            }
            
            // The boxes are taken from the surface whose id TopoManager currently holds, not from
            // _topo. Its subregions and pads are collected from that surface as well.
            TopographySurface topo = _doc.GetElement(IoCContainer.TopoManager.GetTopoId()) as TopographySurface;
            
            BoundingBoxXYZ topoBBox = topo.get_BoundingBox(view);
            IList<BoundingBoxXYZ> subRegionBBoxes = GetSiteSubregionsBBoxes(topo, view);
            IList<BoundingBoxXYZ> buildingPadBBoxes = GetBuildingPadBBoxes(topo, view);
            
            IEnumerable<BoundingBoxXYZ> allBoundingBoxes = new List<BoundingBoxXYZ>() { topoBBox }
                .Concat(subRegionBBoxes).Concat(buildingPadBBoxes);

            // Elements that have no box in the given view yield null, and those nulls are removed
            // here.
            return allBoundingBoxes.Where(x => x != null).ToList();
        }
        
        private IList<BoundingBoxXYZ> GetBuildingPadBBoxes(TopographySurface topo, View view)
        {
            List<BuildingPad> hostBuildingPads = new FilteredElementCollector(_doc).OfClass(typeof(BuildingPad))
                .Cast<BuildingPad>().Where(x => x.HostId.Equals(topo.Id)).ToList();

            // Each hosted pad's associated topography surface is looked up. Both the pads and
            // these surfaces then contribute a box.
            List<Element> topoBuildingPads = hostBuildingPads.Select(s => s.AssociatedTopographySurfaceId)
                .Select(_doc.GetElement).ToList();

            return hostBuildingPads.Concat(topoBuildingPads).Select(s => s.get_BoundingBox(view)).ToList();
        }
        
        private IList<BoundingBoxXYZ> GetSiteSubregionsBBoxes(TopographySurface topo, View view)
        {
            // Collects a box for every hosted subregion of the surface in the given view.
            return topo.GetHostedSubRegionIds().Select(_doc.GetElement).Select(s => s.get_BoundingBox(view)).ToList();
        }
        #endregion
        
        #region Creases
        public void InsertLinesAsCreases(IList<Line> curves) { }
        public void UpdatePreviewCreases() { }
        public IList<Line> GetCreasesAsLines() { return new List<Line>(){}; }
        public IList<EnvCrease> GetCreases() { return new List<EnvCrease>(){}; }
        public void DeleteCreases(IList<Line> creases) { }
        #endregion

        #region Visualisation

        public int GetInteriorPointsCount()
        {
            // Returns 0 for an invalid element instead of throwing.
            if (!IsElemValid()) return 0;
            
            int interiorPoints = _topo.GetInteriorPoints().Count;
            return interiorPoints;
        }
        
        public void Simplify(double percentageValue)
        {
            if (!IsElemValid()) return;
            
            // percentageValue is passed unchanged to Toposolid.Simplify on the temporary solid.
            SimplifyTopo(percentageValue);
        }

        public event Action<BufferType, IList<VisualisationData>> VisualisationChanged;
        public event Action<IList<XYZ>> VerticesChanged;

        public void DeleteElem(Document document)
        {
        
            // After a successful delete, _topo is no longer a valid object, so later calls see
            // IsElemValid as false. The transaction uses the document passed in, not _doc.
            if (!IsElemValid()) return;
            
            using Transaction transaction = new Transaction(document);
            {
                transaction.Start(Tr.TG26);
                document.Delete(_topo.Id);
                transaction.Commit();
            }
        }
        #endregion
        

        #region Other methods

        private void SimplifyTopo(double percentageValue)
        {
            IList<XYZ> simplidfiedPoints = GetSimplidfiedPoints(percentageValue);
            // Compares the simplified vertices with the current points using Tolerance and deletes
            // the points GetMissed returns. The success flag from DeletePoints is ignored.
            IList<XYZ> missedPoints = _pointsComparer.GetMissed(simplidfiedPoints, this.GetPoints(), false, AbsoluteElements.Tolerance);
            
            DeletePoints(missedPoints);
        }

        private IList<XYZ> GetSimplidfiedPoints(double percentageValue)
        {
            using Transaction transaction = new Transaction(Document);
            transaction.Start(Tr.TC54);
            
            // Creates a temporary Toposolid from the current points with no extra curve loops. It
            // exists only inside this transaction.
            Toposolid tempToposolid = IoCContainer.ResolveMain<IReferenceToposolidCreator>().SmartCreate(Document, this.GetPoints(), new List<CurveLoop>());

            tempToposolid.Simplify(percentageValue);
            SlabShapeEditor slabShapeEditor = tempToposolid.GetSlabShapeEditor();
            // The editor is enabled and the document regenerated so that SlabShapeVertices
            // reflects the simplified shape before it is read.
            slabShapeEditor.Enable();
            Document.Regenerate();
            
            // Positions are copied into a list before the rollback, because the temporary solid
            // and its vertices disappear once the transaction is rolled back.
            List<XYZ> simplidfiedPoints = slabShapeEditor.SlabShapeVertices.Cast<SlabShapeVertex>().Select(s => s.Position).ToList();
                
            transaction.RollBack();

            return simplidfiedPoints;
        }

        public IList<Face> GetTopFaces()
        {
            if (!IsElemValid())
            {
                return new List<Face>();
            }
            
            // Resolves the face definer on each call and passes the surface to it.
            return IoCContainer.ResolveMain<ITopographyTopFacesDefiner>().Get(_topo);
        }

        private IList<Curve> FlatCurves(IList<Curve> topoLines)
        {
            // Each curve is flattened with GeomUtils.FlatCurve, and curves that come back null are
            // dropped.
            return topoLines.Select(GeomUtils.FlatCurve).Where(x => x != null).ToList();
        }
        
        private IList<Curve> GetTopoLines()
        {
            // Only the first Mesh in the surface geometry is used. Triangle i becomes its three
            // edge lines.
            Mesh topoMesh = GetTopoMesh();

            return Enumerable.Range(0, topoMesh.NumTriangles)
                .Select(topoMesh.get_Triangle)
                .SelectMany(GetLinesFromTriangle)
                .ToList();
        }
        
        private Mesh GetTopoMesh()
        {
            GeometryElement geometryElement = _topo.get_Geometry(new Options()).GetTransformed(Transform.Identity);
            return geometryElement.FirstOrDefault(x => x is Mesh) as Mesh;
        }
        
        private IEnumerable<Curve> GetLinesFromTriangle(MeshTriangle triangle)
        {
            // Reads vertices 0, 1 and 2, which are joined as 0→1, 1→2 and 2→0.
            List<XYZ> points = Enumerable.Range(0, 3).Select(triangle.get_Vertex).ToList();
            return points.Select((s, index) =>
            {
                try//иногда сюда попадали одинаковые точки. Исключения не валят, но лучше убрать, если где мы можем забыть поставить обработку исключений
                {
                    // The last index wraps around: index 2 pairs points[2] with points[0] to close
                    // the triangle.
                    return Line.CreateBound(s, index == points.Count - 1 ? points[0] : points[index + 1]);
                }
                catch
                {
                    // Line.CreateBound throws for coincident or too-close endpoints. That edge
                    // becomes null and is filtered out, so a degenerate triangle yields only its
                    // usable edges.
                    return null;
                }}).Where(x => x != null).ToList();
        }
        #endregion
    }
}
