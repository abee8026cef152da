/*
 * Represents a group of mesh triangles on a face and turns it into a preview shape plus offset
 * topography points. The constructor collects the triangles' solids and their outer boundary
 * edges, and indexes those edges in an R-tree by bounding rectangle. Highlight creates a direct
 * shape from the solids and marks it. It then triangulates the transformed face at the current
 * density and keeps vertices that pass the UV inside test. Finally it offsets them along the face
 * normal and builds topo points through the factory. _lastProperties and _points persist between
 * Highlight calls so an unchanged density reuses the earlier vertices.
 */
using Rectangle = RTree.Rectangle;
using Autodesk.Revit.DB;
using RTree;
using System;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Common;
using UltimateTopographyEditTool.Common.DTO;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Common.Extensions;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS.TopoPointsFactoryNS;
using UltimateTopographyEditTool.Entities.FacesAdderNS.FaceSubAreaAnalyserNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.FacesAdderNS.SubAreaNS
{
    internal class SubArea : ISubArea
    {
        private readonly IList<MeshTriangleBorder> _borders;
        /// <summary>
        /// Lets point tests check only the borders whose rectangles overlap the query, instead of
        /// every border.
        /// </summary>
        private readonly RTree<MeshTriangleBorder> _bordersTree;
        private IList<XYZ> _points;
        private IList<MeshTriangleElement> _elements;
        private readonly IList<Solid> _solids;
        private ElementId _dirShapeId;
        private readonly Document _doc;
        private IList<ITopoPoint> _topoPoints;
        private readonly GeometryObject _geomObject;
        /// <summary>
        /// Null until the first Highlight; holds the properties used by the previous GetPoints so
        /// the next call can compare densities.
        /// </summary>
        private AddFaceProperties _lastProperties;
        private readonly Face _transformedFace;
        private readonly ITopoPointsFactory _topoPointsFactory;

        public NormalOrientation NormalOrientation { get; }

        public SubArea(IList<MeshTriangleElement> elements, Face referenceFace, Document doc, Face transformedFace)
        {
            _doc = doc;
            _elements = elements;
            _solids = CollectSolids();
            _geomObject = referenceFace;
            _topoPoints = new List<ITopoPoint>();
            _dirShapeId = ElementId.InvalidElementId;
            // First() throws on an empty list, so a sub-area needs at least one triangle; the
            // orientation of that first triangle stands for the whole area.
            NormalOrientation = GetNormalOrientation(elements);
            _borders = CollectBorders(elements);
            _bordersTree = CreateMeshBorderTree();
            _transformedFace = transformedFace;
            _topoPointsFactory = IoCContainer.ResolveMain<ITopoPointsFactory>();
        }

        private IList<Solid> CollectSolids()
        {
            return _elements.Select(s => s.Solid).Where(x => x != null).ToList();
        }

        private RTree<MeshTriangleBorder> CreateMeshBorderTree()
        {
            RTree<MeshTriangleBorder> result = new RTree<MeshTriangleBorder>();

            foreach (MeshTriangleBorder border in _borders)
            {
                result.Add(border.Rectangle, border);
            }

            return result;
        }

        private NormalOrientation GetNormalOrientation(IList<MeshTriangleElement> elements)
        {
            return elements.First().NormalOrientation;
        }

        /// <summary>
        /// Keeps only edges that occur exactly once, which are the outer boundary. For two
        /// triangles sharing one edge, the six edges include that shared edge twice, so four
        /// remain. This relies on MeshTriangleBorder equality for the grouping.
        /// </summary>
        private IList<MeshTriangleBorder> CollectBorders(IList<MeshTriangleElement> elements)
        {
            IEnumerable<MeshTriangleBorder> collectedBorders = elements
                .SelectMany(s => s.Borders)
                .GroupBy(x => x)
                .Where(x => x.Count() == 1)
                .ToList()
                .SelectMany(s => s.ToList());

            return collectedBorders.ToList();
        }

        /// <summary>
        /// Highlighted means the preview direct shape element still exists and is valid.
        /// </summary>
        public bool IsHighlighted()
        {
            return IsValid();
        }

        public void Highlight()
        {
            // The shape is created before the check; if it did not produce a valid element, points
            // and topo points are left as they were.
            _dirShapeId = IoCContainer.DirectShapeCreator.Create(_solids.Cast<GeometryObject>().ToList());

            if (!IsValid())
            {
                return;
            }

            IoCContainer.MarkStorage.Set( _doc.GetElement(_dirShapeId));
            IoCContainer.ResolveMain<AddFaceMarkStorageNS.IAddFaceMarkStorage>()
                .Mark(_doc.GetElement(_dirShapeId));
            // GetPoints must run before CreateTopoPoints, which reads _points; the topo points
            // from the previous call are highlighted before the list is replaced.
            _points = GetPoints();
            HighlightTopoPoints();
            _topoPoints = CreateTopoPoints();
            
            IoCContainer.InterfaceManager.SetHighlightingSettings(_dirShapeId);
        }

        private IList<XYZ> GetPoints()
        {
            AddFaceProperties properties = GetProperties();
            List<XYZ> newPoints =
                GetNewPoints(properties).Where(IsPointInside)
                    .ToList();

            // Saved after filtering so the next call can detect an unchanged density.
            _lastProperties = properties;

            return newPoints;
        }

        private IList<XYZ> GetNewPoints(AddFaceProperties properties)
        {
            if (_lastProperties is null)
            {
                return _transformedFace.Triangulate(properties.Density).Vertices;
            }

            bool isDensityEqual = properties.AreDensitiesEqual(_lastProperties);

            // Same density reuses the previous, already filtered vertices; they pass through
            // IsPointInside again in GetPoints.
            if (isDensityEqual)
            {
                return _points;
            }

            return _transformedFace.Triangulate(properties.Density).Vertices.ToList();
        }

        private AddFaceProperties GetProperties()
        {
            return IoCContainer.ViewModelManager.GetAddFaceProperties();
        }

        private void HighlightTopoPoints()
        {
            foreach (ITopoPoint topoPoint in _topoPoints)
            {
                topoPoint.Highlight();
            }
        }

        private IList<ITopoPoint> CreateTopoPoints()
        {
            // OffsetPoint yields null when a point cannot be projected onto the face; those are
            // dropped before reaching the factory.
            IEnumerable<XYZ> offset = _points.Select(OffsetPoint);

            return offset.Where(x=>x is not null)
                .Select(s => _topoPointsFactory.GetTopoPoint(_doc, s, true)).ToList();
        }

        private XYZ OffsetPoint(XYZ point)
        {
            UV uv = GetPointUV(point);

            if (uv is null)
            {
                return null;
            }

            XYZ normale = _transformedFace.ComputeNormal(uv).Normalize();
            // The offset is read from the view model for each point. For example, point (0,0,5)
            // with normal (0,0,1) and offset 0.5 becomes (0,0,5.5).
            double offsetValue = IoCContainer.ViewModelManager.GetAddFaceProperties().Offset;
            
            return point + (normale * offsetValue);
        }

        public IList<ITopoPoint> GetTopoPoints()
        {
            return _topoPoints;
        }

        public ElementId GetDirShapeElemId()
        {
            return _dirShapeId;
        }

        private UV GetPointUV(XYZ point)
        {
            // Project returns null when the point has no projection on the face, so callers treat
            // a null UV as outside.
            IntersectionResult pointProject = _transformedFace.Project(point);
            
            if(pointProject is null)
            {
                return null;
            }

            return pointProject.UVPoint;
        }

        public bool IsPointInside(XYZ point)
        {
            UV uv = GetPointUV(point);

            if(uv is null)
            {
                return false;
            }
            
            // A point is accepted only if its normal orientation matches the area's, and it is
            // then either strictly inside or on a boundary edge.
            if (IsNormalFit(uv))
            {
                if (IsInside(uv))
                {
                    return true;
                }

                if (IsOnBorder(uv))
                {
                    return true;
                }
            }
            
            return false;
        }

        public bool IsPreviewDirectShapeEqual(ElementId referenceElementId)
        {
            return _dirShapeId.Equals(referenceElementId);
        }

        public bool AreGeomObjectEqual(GeometryObject geomObject)
        {
            return _geomObject == geomObject;
        }

        private bool IsOnBorder(UV uv)
        {
            // A rectangle from a single UV is a degenerate box, so the tree returns only borders
            // whose boxes contain the point.
            Rectangle rectangle = IoCContainer.RectangleCreator.GetRectangle(new List<UV> { uv });
            IEnumerable<MeshTriangleBorder> meshTriangleBorders = _bordersTree.Intersects(rectangle);

            return meshTriangleBorders.ToList().Any(x=>x.UVLine!=null && x.UVLine.IsOnLine(uv));
        }

        private bool IsInside(UV uv)
        {
            // Ray casting: a horizontal ray runs from uv in the +U direction to 10 past the
            // maximum of the tree's first dimension. An odd number of crossed boundary edges means
            // inside. Inside one triangle the ray crosses one edge, an odd count, so the point is
            // inside. Left of the whole shape it crosses two, so it is outside.
            Rectangle bounds = _bordersTree.getBounds();
            float maxBoundValue = bounds.get(0).Value.max + 10f;
            
            UVLine testLine = new UVLine(uv, new UV(maxBoundValue, uv.V));
            Rectangle rectangleFromTestLine = IoCContainer.RectangleCreator.GetRectangle(testLine);
            IEnumerable<MeshTriangleBorder> meshTriangleBorders = _bordersTree.Intersects(rectangleFromTestLine);

            return meshTriangleBorders.ToList().Count(x => x.UVLine != null && x.UVLine.Intersect(testLine) != null) % 2 == 1;
        }

        private bool IsNormalFit(UV uv)
        {
            NormalOrientation meshNormalOrientationFromPoint = GetNormalOrientationFromPoint(uv);
            return NormalOrientation.IsFit(meshNormalOrientationFromPoint);
        }

        private NormalOrientation GetNormalOrientationFromPoint(UV uv)
        {
            // Only the Z component of the unit normal decides the orientation.
            double normal = _transformedFace.ComputeNormal(uv).Normalize().Z;

            return normal.GetNormalOrientation();
        }

        /// <summary>
        /// Valid requires a non-null, non-invalid id whose element is still in the document and
        /// still a valid object.
        /// </summary>
        private bool IsValid()
        {
            if (_dirShapeId is not null)
            {
                if (!_dirShapeId.Equals(ElementId.InvalidElementId))
                {
                    Element element = _doc.GetElement(_dirShapeId);
                    if (element is null)
                    {
                        return false;
                    }
                    return element.IsValidObject;
                }
            }

            return false;
        }
    }
}
