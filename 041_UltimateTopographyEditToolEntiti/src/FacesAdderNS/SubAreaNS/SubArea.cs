/*
 * Turns a group of mesh triangle elements cut from one face into a selectable area that can be
 * highlighted and filled with topo points. The constructor keeps only the edges that belong to
 * exactly one element as the outline and indexes them in an R-tree. Highlight builds a direct
 * shape from the elements' solids and marks it. It then triangulates the transformed face and
 * keeps the vertices whose projection falls inside or on the outline and whose normal orientation
 * fits. Those vertices become topo points, offset along the face normal. The triangulated points
 * and the last properties are cached, so a later call at the same density reuses the earlier point
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.DataClasses;
using UltimateTopographyEditTool.Common.DTO;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Common.Extensions;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MarkStoregeNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS.TopoPointsFactoryNS;
using UltimateTopographyEditTool.Entities.FacesAdderNS;
using UltimateTopographyEditTool.Entities.FacesAdderNS.AddFaceMarkStorageNS;
using UltimateTopographyEditTool.Entities.FacesAdderNS.FaceSubAreaAnalyserNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.FacesAdderNS.SubAreaNS
{
    //Геометрический объект, который представляет собой срез грани
    internal class SubArea : ISubArea
    {
        // Границы сабарей
        private readonly IList<MeshTriangleBorder> _borders;

        // Дерево, содержащее границы сабарей
        private readonly RTree.RTree<MeshTriangleBorder> _bordersTree;

        // Точки сабарей
        private IList<XYZ> _points;

        // Точки сабарей, спроецированные на грань, к которой принадлежат сабари
        private IList<MeshTriangleElement> _elements;

        // Солиды сабарей
        private readonly IList<Solid> _solids;

        // Первоначально выбранный элемент, по которому созаётся сабарь
        // Сабарь может быть создан из плоскости, но на некоторых гранях мы получаем cylindrical или toroidal дирекшн шейпы,
        // поэтому в дальнейшем сабарями грани, созданные на основе плоскостей, будут отличны от сабарей, созданных на основе
        // непланарных граней, хотя их геометрия будет идентична. Из-за этого мы храним элемент, по которому создавался сабарь
        private readonly GeometryObject _geomObject;

        // Топографические точки сабарей
        private IList<ITopoPoint> _topoPoints;

        // Элемент отрисовки
        private ElementId _dirShapeId;
        private readonly Document _doc;
        private AddFaceProperties _lastProperties;
        private readonly ITopoPointsFactory _topoPointsFactory;
        private readonly Face _transformedFace;
        public NormalOrientation NormalOrientation { get; }

        /// <summary>
        /// Field order in the body matters: _elements must be set before CollectSolids, and
        /// _borders before CreateMeshBorderTree. An empty elements list throws in
        /// GetNormalOrientation, because it calls First().
        /// </summary>
        public SubArea(IList<MeshTriangleElement> elements,
            Face referenceFace, Document doc,
            Face transformedFace)
        {
            _doc = doc;
            _topoPoints = new List<ITopoPoint>();
            NormalOrientation = GetNormalOrientation(elements);
            _geomObject = referenceFace;
            _borders = CollectBorders(elements);
            _elements = elements;
            _dirShapeId = ElementId.InvalidElementId;
            _solids = CollectSolids();
            _transformedFace = transformedFace;

            _bordersTree = CreateMeshBorderTree();
            _topoPointsFactory = IoCContainer.ResolveMain<ITopoPointsFactory>();
        }

        private IList<Solid> CollectSolids()
        {
            return _elements
                .Select(s => s.Solid)
                .Where(x => x is not null)
                .ToList();
        }

        // Создаёт дерево на основе границ сабаря
        private RTree.RTree<MeshTriangleBorder> CreateMeshBorderTree()
        {
            var bordersTree = new RTree.RTree<MeshTriangleBorder>();
            foreach (var border in _borders)
            {
                bordersTree.Add(border.Rectangle, border);
            }

            return bordersTree;
        }

        /// <summary>
        /// The whole subarea takes the orientation of its first element; later points are checked
        /// against it in IsNormalFit.
        /// </summary>
        private NormalOrientation GetNormalOrientation(IList<MeshTriangleElement> elements)
        {
            return elements.First().NormalOrientation;
        }

        // Оставляет только границы, которых нет у других элементов, то есть, границы, образовавшиеся при разбиении грани на
        // сабари
        private IList<MeshTriangleBorder> CollectBorders(IList<MeshTriangleElement> elements)
        {
            // Example: triangles with edges A, B, C and C, D, E share C, so C occurs twice and is
            // dropped, leaving A, B, D, E. Duplicates are whatever MeshTriangleBorder's equality
            // treats as equal.
            return elements
                .SelectMany(s => s.Borders)
                .GroupBy(x => x)
                .Where(x => x.Count() == 1)
                .SelectMany(s => s.ToList())
                .ToList();
        }

        /// <summary>
        /// Highlighted means the direct shape created by Highlight still exists in the document and
        /// is a valid object.
        /// </summary>
        public bool IsHighlighted()
        {
            return IsValid();
        }

        public void Highlight()
        {
            // A new direct shape is created on every call, before validity is checked; if creation
            // gives no usable element, the method stops before any points are computed.
            _dirShapeId = IoCContainer.DirectShapeCreator.Create(_solids.Cast<GeometryObject>().ToList());
            if (!IsValid())
                return;
            IoCContainer.MarkStorage.Set(_doc.GetElement(_dirShapeId));
            IoCContainer.InterfaceManager.SetHighlightingSettings(_dirShapeId);
            IoCContainer.ResolveMain<IAddFaceMarkStorage>().Mark(_doc.GetElement(_dirShapeId));

            // The existing topo points are highlighted before the list is rebuilt, so on the first
            // call this loop has nothing to do.
            _points = GetPoints();
            HighlightTopoPoints();
            _topoPoints = CreateTopoPoints();
        }

        private IList<XYZ> GetPoints()
        {
            var properties = GetProperties();
            var points = GetNewPoints(properties)
                .Where(IsPointInside)
                .ToList();
            // The properties are stored only after the points are computed, so GetNewPoints
            // compares the current density against the previous call's.
            _lastProperties = properties;
            return points;
        }

        /// <summary>
        /// First call or changed density: retriangulate at the new density. Same density: return
        /// the cached _points, which GetPoints filters again.
        /// </summary>
        private IList<XYZ> GetNewPoints(AddFaceProperties properties)
        {
            if (_lastProperties is null)
                return _transformedFace.Triangulate(properties.Density).Vertices;
            if (!properties.AreDensitiesEqual(_lastProperties))
                return _transformedFace.Triangulate(properties.Density).Vertices.ToList();
            return _points;
        }

        private AddFaceProperties GetProperties()
        {
            return IoCContainer.ViewModelManager.GetAddFaceProperties();
        }

        private void HighlightTopoPoints()
        {
            foreach (var point in _topoPoints)
            {
                point.Highlight();
            }
        }

        // Создаёт топографические точки
        private IList<ITopoPoint> CreateTopoPoints()
        {
            // Points whose projection onto the face fails yield null in OffsetPoint and are
            // skipped, so fewer topo points than points may result.
            return _points
                .Select(OffsetPoint)
                .Where(x => x is not null)
                .Select(s => _topoPointsFactory.GetTopoPoint(_doc, s, true))
                .ToList();
        }

        // Смещает точку по нормали, на заданное смещение
        private XYZ OffsetPoint(XYZ point)
        {
            var uv = GetPointUV(point);
            if (uv is null)
                return null;
            // Example: normal (0,0,1), offset 0.5, point (1,2,3) gives (1,2,3.5). The offset is
            // read fresh from the view model, not from _lastProperties.
            var normal = _transformedFace.ComputeNormal(uv).Normalize();
            var offset = IoCContainer.ViewModelManager.GetAddFaceProperties().Offset;
            return point + normal * offset;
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
            var projection = _transformedFace.Project(point);
            if (projection is null)
                return null;
            return projection.UVPoint;
        }

        /// <summary>
        /// A point must project onto the face, match the subarea's normal orientation, and lie
        /// either strictly inside the outline or on one of its segments.
        /// </summary>
        public bool IsPointInside(XYZ point)
        {
            var uv = GetPointUV(point);
            if (uv is null)
                return false;
            if (!IsNormalFit(uv))
                return false;
            return IsInside(uv) || IsOnBorder(uv);
        }

        public bool IsPreviewDirectShapeEqual(ElementId referenceElementId)
        {
            return _dirShapeId.Equals(referenceElementId);
        }

        public bool AreGeomObjectEqual(GeometryObject geomObject)
        {
            // Reference comparison: only the very same GeometryObject instance matches.
            return _geomObject == geomObject;
        }


        // Лежит ли точка сабаря на каком-либо сегменте границы
        private bool IsOnBorder(UV uv)
        {
            // The single-point rectangle only narrows the R-tree search; IsOnLine then makes the
            // exact test on each candidate segment.
            var obj = new
            {
                uv,
                Rect = IoCContainer.RectangleCreator.GetRectangle(new List<UV> { uv })
            };

            return _bordersTree.Intersects(obj.Rect)
                .Where(x => x.UVLine is not null)
                .Any(x => x.UVLine.IsOnLine(obj.uv));
        }

        // Если число пересечения лучей, идущих из заданной точки, с любым из разбив сабаря, чётное, то точка находится
        // снаружи сабаря
        private bool IsInside(UV uv)
        {
            // The ray runs in U from the point to one past the first bound's max of the tree, at
            // constant V. Example: for a square outline spanning U 0..10, a point at U=5 gets a
            // ray to U=11 that crosses the right edge once, which is odd, so the point is inside.
            // A point at U=12 gets a ray to U=11 that crosses nothing, so it is outside.
            var testLine = new UVLine(uv, new UV(_bordersTree.getBounds().get(0).Value.max + 1, uv.V));
            var testRectangle = IoCContainer.RectangleCreator.GetRectangle(testLine);

            // Segments without a UVLine are skipped and so never count as crossings.
            return _bordersTree.Intersects(testRectangle)
                       .Where(x => x.UVLine is not null)
                       .Count(x => x.UVLine.Intersect(testLine) is not null) % 2 == 1;
        }

        private bool IsNormalFit(UV uv)
        {
            var pointNormalOrientation = GetNormalOrientationFromPoint(uv);
            return NormalOrientation.IsFit(pointNormalOrientation);
        }

        /// <summary>
        /// Only the Z component of the unit normal decides the orientation class.
        /// </summary>
        private NormalOrientation GetNormalOrientationFromPoint(UV uv)
        {
            return NormalOrientationExtension
                .GetNormalOrientation(_transformedFace.ComputeNormal(uv).Normalize().Z);
        }

        private bool IsValid()
        {
            // A null or InvalidElementId shape id, or an element that is no longer in the
            // document, both give false.
            if (_dirShapeId is not null && !_dirShapeId.Equals(ElementId.InvalidElementId))
            {
                var element = _doc.GetElement(_dirShapeId);
                if (element is null)
                    return false;
                return element.IsValidObject;
            }

            return false;
        }
    }
}
