/*
 * Builds a preview of a sub-area of a Revit mesh and seeds topography points on it. The
 * constructor turns the mesh into solids placed by the given transform, and splits each
 * non-degenerate triangle into edge lines; both are kept for every later call. Highlight reads the
 * current add-face properties, creates a new generic-model DirectShape that shows those solids,
 * and then replaces the topo points. A density of 1 or more subdivides the stored edges, and a
 * density below 1 simplifies the mesh and uses its vertices. The points are moved by the
 * transform, lifted by the offset and highlighted.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Common.DTO;
using UltimateTopographyEditTool.IoC;
using UltimateTopographyEditTool.Common;
using UltimateTopographyEditTool.Common.Compareres;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS.TopoPointsFactoryNS;
using UltimateTopographyEditTool.Entities.FacesAdderNS.AddFaceMarkStorageNS;

namespace UltimateTopographyEditTool.Entities.FacesAdderNS.SubAreaNS
{
    /// <summary>
    /// Represents a sub-area of an existing mesh
    /// </summary>
    class MeshSubArea : ISubArea
    {
        readonly Document _doc;
        /// <summary>
        /// Mesh in its local coordinates, used for the solid conversion and for the vertex count
        /// when simplifying.
        /// </summary>
        readonly Mesh _mesh;

        // A subarea consists of the selected original shape with a number of points added
        // that sit on the boundaries of the subarea (i.e. within the area). The original shape may
        // be a topography, mesh or building pad. 

        // If no points are added then we are down to the original element (topography etc) which may 
        // be simplified.
        readonly IList<GeometryObject> _objectsForHighlight; // contains the mesh converted to a solid
        
        /// <summary>
        /// Empty until the first Highlight, then replaced as a whole on each call.
        /// </summary>
        IList<ITopoPoint> _topoPoints;
        
        /// <summary>
        /// Stays InvalidElementId until the first Highlight, then holds the most recently created
        /// DirectShape.
        /// </summary>
        ElementId _dirShapeId;
        
        /// <summary>
        /// Kept in the mesh's local coordinates. An edge shared by two triangles appears once for
        /// each of them, and the duplicate points are merged later.
        /// </summary>
        IList<Line> _lines; // preserve edges
        /// <summary>
        /// Same mesh as _mesh, used only by AreGeomObjectEqual.
        /// </summary>
        readonly Mesh _geomObject;
        /// <summary>
        /// Applied to the solids here in the constructor and to the points during Highlight, but
        /// never to _lines.
        /// </summary>
        readonly Transform _transform;
        readonly ITopoPointsFactory _topoPointsFactory;

        public MeshSubArea(Document doc, Mesh mesh, Transform transform)
        {
            _doc = doc;
            _mesh = mesh;
            _transform = transform;
            // GetGeomObjects reads _mesh and _transform, so both must be assigned before this
            // call.
            _objectsForHighlight = GetGeomObjects();
            _topoPoints = new List<ITopoPoint>();
            _dirShapeId = ElementId.InvalidElementId;
            _lines = CollectLinesForMesh(mesh);
            _geomObject = mesh;

            _topoPointsFactory = IoCContainer.ResolveMain<ITopoPointsFactory>();
        }

        private IList<GeometryObject> GetGeomObjects()
        {
            // The conversion result may contain objects that are not solids, and the filter below
            // drops them.
            IList<GeometryObject> solids = IoCContainer.MeshToSolid.Convert(_mesh);

            return solids
                .Where(x => x is Solid).Cast<Solid>()
                .Select(s => SolidUtils.CreateTransformed(s, _transform)).Cast<GeometryObject>()
                .ToList();

        }
        
        IList<Line> CollectLinesForMesh(Mesh mesh)
        {
            var lines = GetAllMeshLines(mesh);
            return lines;
        }
        
        IList<Line> GetAllMeshLines(Mesh mesh)
        {
            var lines = Enumerable.Range(0, mesh.NumTriangles)
                .Select(mesh.get_Triangle)
                .SelectMany(GetTriangleLines)
                .ToList();

            return lines;
        }

        IEnumerable<Line> GetTriangleLines(MeshTriangle triangle)
        {
            // Corners closer than DistMergeTolerance collapse into one, so a sliver triangle ends
            // up with fewer than three points.
            List<XYZ> points = Enumerable.Range(0, 3).Select(triangle.get_Vertex)
                .Distinct(new XYZComparer(UtilsConsts.DistMergeTolerance)).ToList();

            if (points.Count < 3) return new List<Line>(); //  Ignore degenerate triangles

            // Each vertex connects to the next and the last wraps to the first, giving the edges
            // v0-v1, v1-v2 and v2-v0. An edge for which CreateBound throws becomes null and is
            // dropped.
            var lines = points.Select((s, index) =>
                {
                    try
                    {
                        return Line.CreateBound(s,
                            points[index == points.Count - 1 ? 0 : index + 1]);
                    }
                    catch
                    {
                        return null;
                    }
                })
                .Where(x => x != null);

            // Returned lazily and enumerated by SelectMany and ToList in GetAllMeshLines.
            return lines;
        }
        
        public bool IsHighlighted()
        {
            return IsValid();

            // True only when an id was set, the element still exists in the document and it
            // reports IsValidObject; for example, a deleted DirectShape gives false.
            bool IsValid()
            {
                // check DirectShape was created, is it a valid object?
                if (!_dirShapeId.Equals(ElementId.InvalidElementId))
                {
                    Element existingDirShape = _doc.GetElement(_dirShapeId);

                    if (existingDirShape == null) return false;
                    return existingDirShape.IsValidObject;
                }

                return false;
            }
        }

        public void Highlight()
        {
            AddFaceProperties addFaceProperties = GetCurrentProperties();

            // The shape comes before the points, and every call creates a new DirectShape element.
            RecreateDirShape();
            RecreateTopoPoints(addFaceProperties);
        }

        void RecreateDirShape()
        {
            DirectShape dirShape = CreateNew();

            IoCContainer.ResolveMain<IAddFaceMarkStorage>().Mark(dirShape);
            dirShape.SetShape(_objectsForHighlight);
            // Reads _dirShapeId, which CreateNew has just set, so this must come after it.
            IoCContainer.InterfaceManager.SetHighlightingSettings(_dirShapeId);
        }
        
        DirectShape CreateNew()
        {
            DirectShape dirShape = DirectShape.CreateElement(_doc,
                new ElementId(BuiltInCategory.OST_GenericModel));
            _dirShapeId = dirShape.Id;

            IoCContainer.MarkStorage.Set(dirShape);

            return dirShape;
        }
        
        void RecreateTopoPoints(AddFaceProperties properties)
        {
            IList<XYZ> points = GetPoints(properties);

            double addPointOffset = properties.Offset;
            // The offset is applied along world Z.
            Transform offSetTransform = Transform.CreateTranslation(XYZ.BasisZ * addPointOffset);

            // The points are transformed first and offset after, so the lift stays vertical
            // whatever rotation the transform holds.
            IList<XYZ> transformedPoints = TransformPoints(points);
            _topoPoints = transformedPoints
                .Select(offSetTransform.OfPoint)
                .Select(s => _topoPointsFactory.GetTopoPoint(_doc, s, true))
                .ToList();

            HighlightTopoPoints();
        }

        /// <summary>
        /// Method applies transformation
        /// </summary>
        IList<XYZ> TransformPoints(IList<XYZ> points) => points.Select(_transform.OfPoint).ToList();
     
        void HighlightTopoPoints()
        {
            foreach (var point in _topoPoints)
            {
                point.Highlight();
            }
        }

        IList<XYZ> GetPoints(AddFaceProperties properties)
        {
            // Density 1.5 gives sign 1 and adds points, 0.5 gives -1 and simplifies, and exactly 1
            // gives 0 and also adds points.
            return Math.Sign(properties.Density - 1) switch
            {
                1 => RecreateAddPoints(properties),   // add
                -1 => RescreateSimplify(properties), // simplify
                0 => RecreateAddPoints(properties),  // return default without modifications
                _ => new List<XYZ>()
            };
        }

        IList<XYZ> RescreateSimplify(AddFaceProperties properties)
        {
            double multiplicator = GetMultiplicator(properties.Density);

            // Density below 1 shrinks the multiplicator, so multiplying lowers the target vertex
            // count. For example, density 0.5 gives 0.125, and 400 vertices give a target of 50.
            int simplifyTarget = (int)(_mesh.Vertices.Count * multiplicator);
            // The simplifier's result may be null, a Solid or a Mesh; any other type yields no
            // points.
            GeometryObject geomObject = IoCContainer.TopoSimplifier.Simplify(_mesh, simplifyTarget);
            return GetPointsFromGeomObjects(geomObject);
        }

        IList<XYZ> GetPointsFromGeomObjects(GeometryObject geometryObject)
        {
            if (geometryObject == null) return new List<XYZ>();

            if (geometryObject is Solid solid) return GetPointsFromSolid(solid);
            if (geometryObject is Mesh mesh) return GetPointsFromMesh(mesh);

            return new List<XYZ>();
        }

        IList<XYZ> GetPointsFromMesh(Mesh mesh) => mesh.Vertices;

        IList<XYZ> GetPointsFromSolid(Solid solid)
        {
            // Takes the two end points of every edge. Corners shared by several edges repeat, and
            // the RTree comparer merges them.
            List<XYZ> points = solid.Edges.Cast<Edge>()
                .Select(s => s.AsCurve())
                .SelectMany(s => Enumerable.Range(0, 2).Select(s.GetEndPoint))
                .ToList();

            return IoCContainer.RTreeXYZComparer.InitialiseAndDistinct(points, UtilsConsts.DistMergeTolerance, true);
        }

        double GetMultiplicator(double density)
        {
            // The formula reduces to 0.25 × density, so density 0 gives a simplify target of 0
            // vertices.
            double multiplicator = (1 - density) * (1.0 - 0.25) / (1.0 - 4.0) + 0.25;

            // A density within EqualityTolerance of 1 keeps the full vertex count.
            if (Math.Abs(1 - density) < UtilsConsts.EqualityTolerance) return 1;
            if (Math.Abs(multiplicator - 0.25) < UtilsConsts.EqualityTolerance) return 0.25;

            return multiplicator;
        }

        /// <summary>
        /// Recreate the mesh surface with added edge points.
        /// </summary>
        IList<XYZ> RecreateAddPoints(AddFaceProperties properties)
        {
            // Density 1.5 maps to 0.5 and gives 5 points per edge, and 2 gives 20. Exactly 1 gives
            // 10 through GetDensity's special case. The cast truncates, so 1.05 maps to 0.05 and
            // gives 0.
            int pointsPerEdge = (int)(GetDensity(properties.Density) * 10);

            IList<XYZ> points = CollectPointsFromLines(pointsPerEdge);

            return points;
        }

        double GetDensity(double density)
        {
            // Maps densities from 1 to 2 linearly onto 0 to 1.
            double multiplicator = (density - 1.0) / (2.0 - 1.0);

            if (Math.Abs(2.0 - density) < UtilsConsts.EqualityTolerance) return 2;
            // A result near zero, meaning a density near 1, is turned into 1.
            if (Math.Abs(multiplicator) < UtilsConsts.EqualityTolerance) return 1;

            return multiplicator;
        }

        IList<XYZ> CollectPointsFromLines(int pointsPerEdge)
        {
            List<XYZ> points = _lines
                .SelectMany(s => TesselateLine(s, pointsPerEdge))
                .ToList();

            // Merges the points that adjacent triangles produce on shared edges and vertices.
            return IoCContainer.RTreeXYZComparer.InitialiseAndDistinct(points, UtilsConsts.DistMergeTolerance, true);
        }
        
        IEnumerable<XYZ> TesselateLine(Line line, int pointsPerEdge)
        {
            List<XYZ> points;

            // With pointsPerEdge 10 and a parameter range from 0 to 11, split is 1. The loop adds
            // parameters 0 to 10 and the end point follows, giving pointsPerEdge + 2 points. With
            // 0, only the start and the end are added.
            double split = (line.GetEndParameter(1) -line.GetEndParameter(0)) / (pointsPerEdge + 1);

            points = new List<XYZ>();

            for (int i = 0; i < pointsPerEdge + 1; i += 1)
            {
                // Passing false makes Evaluate use the raw parameter, not a normalized one.
                points.Add(line.Evaluate(line.GetEndParameter(0) + i * split, false));
            }
            points.Add(line.GetEndPoint(1));

            return points;
        }

        public IList<ITopoPoint> GetTopoPoints() => _topoPoints;
        public ElementId GetDirShapeElemId() => _dirShapeId;
        /// <summary>
        /// Every point counts as inside this sub-area.
        /// </summary>
        public bool IsPointInside(XYZ point) => true;
        public bool IsPreviewDirectShapeEqual(ElementId referenceElementId) => _dirShapeId.Equals(referenceElementId);
        /// <summary>
        /// Compares with == against the mesh given to the constructor.
        /// </summary>
        public bool AreGeomObjectEqual(GeometryObject geomObject) => _geomObject == geomObject;
        
        private AddFaceProperties GetCurrentProperties() => IoCContainer.ViewModelManager.GetAddFaceProperties();
    }
}
