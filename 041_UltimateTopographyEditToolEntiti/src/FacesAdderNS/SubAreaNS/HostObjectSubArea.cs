/*
 * Wraps one face of a host element, given in local coordinates with a transform into the model.
 * The constructor builds the face's solids once: triangulated, moved into model space and nudged
 * along the face normal. Highlight then creates a DirectShape preview from those solids and
 * replaces the topo points, which come from a fresh triangulation at the current density and
 * offset. Later calls compare against the preview element id or the original face, or test whether
 * a model point lies close to the face.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Common.DTO;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS.TopoPointsFactoryNS;
using UltimateTopographyEditTool.Entities.FacesAdderNS.AddFaceMarkStorageNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.FacesAdderNS.SubAreaNS
{
    /// <summary>
    /// Area, created on face reference of location element
    /// </summary>
    class HostObjectSubArea : ISubArea
    {
        private readonly Document _doc;
        private readonly Face _face;
        private readonly Transform _transform;
        private readonly IList<Solid> _solids;

        private ElementId _dirShapeId;
        private IList<ITopoPoint> _topoPoints;
        private readonly GeometryObject _geomObject;
        private AddFaceProperties _lastProperties;
        private readonly ITopoPointsFactory _topoPointsFactory;

        public HostObjectSubArea(Document doc, Face face, Transform transform)
        {
            _doc = doc;
            _transform = transform;
            _topoPoints = new List<ITopoPoint>();
            _dirShapeId = ElementId.InvalidElementId;

            _face = face;
            _geomObject = face;
            _topoPointsFactory = IoCContainer.ResolveMain<ITopoPointsFactory>();
            // Runs last because it reads _face and _transform; the solids are reused by every
            // later Highlight call.
            _solids = CreateSolidFromFace();
        }

        private IList<Solid> CreateSolidFromFace() 
        {
            // Level of detail 1 is the finest triangulation Revit allows.
            Mesh mesh = _face.Triangulate(1);
            var solids = GetSolids(mesh);
            var outSolids = TransformSolids(solids);
            return OffsetSolidsVertical(outSolids);
        }

        private IList<Solid> TransformSolids(IList<Solid> solids) 
        {
            return solids.Select(s => SolidUtils.CreateTransformed(s, _transform)).ToList();    
        }

        private IList<Solid> OffsetSolidsVertical(IList<Solid> solids)
        {
            XYZ offsetDir = GetOffsetDirection();
            // Revit works in feet, so 5 / 304.8 is 5 mm; with a model normal of (0,0,1) the solids
            // rise by about 0.0164 ft.
            Transform moveUpTransform = Transform.CreateTranslation(offsetDir * 5 / 304.8);
            return solids.Select(s => SolidUtils.CreateTransformed(s, moveUpTransform)).ToList();
        }

        private XYZ GetOffsetDirection()
        {
            // The normal is taken at parameter (0,0) and rotated by the transform, so a curved
            // face gets one offset direction for all its solids.
            return _transform.OfVector(_face.ComputeNormal(UV.Zero));
        }

        private IList<Solid> GetSolids(GeometryObject geometryObject)
        {
            if (geometryObject is Solid solid) 
                return new List<Solid>() { solid };
            if (geometryObject is Mesh mesh)
                return IoCContainer.MeshToSolidCreator.Create(mesh, true);
            return new List<Solid>();
        }

        public bool IsHighlighted()
        {
            return IsValid();
        }

        private bool IsValid()
        {
            // False before the first Highlight, since the id starts invalid, and false when the
            // element no longer resolves in the document.
            if (!_dirShapeId.Equals(ElementId.InvalidElementId))
            {
                Element previewElement = _doc.GetElement(_dirShapeId);
                return previewElement?.IsValidObject ?? false;
            }
            return false;
        }

        public void Highlight()
        {
            AddFaceProperties properties = GetCurrentProperties();
            // Properties are read before anything is created; each call makes a new DirectShape
            // and does not delete the earlier one here.
            RecreateDirShape();
            RecreateTopoPoints(properties);
            _lastProperties = properties;
        }

        private AddFaceProperties GetCurrentProperties()
        {
            return IoCContainer.ViewModelManager.GetAddFaceProperties();
        }

        private void RecreateDirShape()
        {
            DirectShape dirShape = CreateNew(); ;
            IoCContainer.ResolveMain<IAddFaceMarkStorage>().Mark(dirShape);
            // Gets the id of the shape just created, because CreateNew has already updated
            // _dirShapeId.
            IoCContainer.InterfaceManager.SetHighlightingSettings(_dirShapeId);
            dirShape.SetShape(_solids.Cast<GeometryObject>().ToList());
        }

        private DirectShape CreateNew()
        {
            var dirShape = DirectShape.CreateElement(_doc, new ElementId(BuiltInCategory.OST_GenericModel));
            IoCContainer.MarkStorage.Set(dirShape);
            _dirShapeId = dirShape.Id;
            return dirShape;
        }


        private void RecreateTopoPoints(AddFaceProperties properties)
        {
            // The previous point list is replaced; its points are not removed here.
            _topoPoints = CreateTopoPoints(properties);

            HighlightTopoPoints();
        }

        private void HighlightTopoPoints()
        {
            foreach (var point in _topoPoints)
            {
                point.Highlight();
            }
        }

        private IList<ITopoPoint> CreateTopoPoints(AddFaceProperties properties) 
        {
            var points = GetGeomPoints(properties);
            // Points are offset in face-local space and only then moved into the model, so the
            // offset follows the transform's local Z.
            return TransformPoints(points).Select(s => _topoPointsFactory.GetTopoPoint(_doc, s, true)).ToList();
        }

        private IList<XYZ> TransformPoints(IList<XYZ> points) 
        {
            return points.Select(_transform.OfPoint).ToList();
        }

        private IList<XYZ> GetGeomPoints(AddFaceProperties properties) 
        {
            // Example: with Offset 0.5, the local vertex (1,2,3) becomes (1,2,3.5) before
            // TransformPoints maps it.
            Transform transform = Transform.CreateTranslation(XYZ.BasisZ * properties.Offset);
            return _face.Triangulate(properties.Density).Vertices.Select(s => MovePoints(s, transform)).ToList();
        }

        private XYZ MovePoints(XYZ xyz, Transform transform) 
        {
            return transform.OfPoint(xyz);
        }

        public IList<ITopoPoint> GetTopoPoints()
        {
            return _topoPoints;
        }

        public ElementId GetDirShapeElemId()
        {
            return _dirShapeId;
        }

        public bool IsPointInside(XYZ point)
        {
            // The model point is mapped back into the face's local space, because _face is stored
            // untransformed.
            XYZ localPoint = _transform.Inverse.OfPoint(point);
            IntersectionResult projection = _face.Project(localPoint);
            // A null projection means the point could not be projected onto the face.
            if (projection == null) return false;
            // Counts as inside only when the projected point lies closer than the distance from
            // UnitConverter.Convert(2).
            return projection.XYZPoint.DistanceTo(localPoint) < UnitConverter.Convert(2);
        }

        public bool IsPreviewDirectShapeEqual(ElementId referenceElementId)
        {
            return _dirShapeId.Equals(referenceElementId);
        }

        public bool AreGeomObjectEqual(GeometryObject geomObject)
        {
            // Reference comparison with the face passed to the constructor.
            return _geomObject == geomObject;
        }
    }
}
