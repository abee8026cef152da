using UltimateTopographyEditTool.GlobalNS;
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Environment.Cache;
using Environment.Utilities.RevitSynchro;
using Environment.Utilities.Units;

namespace Environment.Plugins.DataCopier
{
    internal sealed partial class FaceSolidShape : IGeometryTester
    {
        private readonly Document document;

        private readonly Face face;

        private readonly Transform transform;

        private readonly IList<Solid> solids;

        /// <summary>
        /// InvalidElementId means there is no shape yet. CreateShape stores the new DirectShape's
        /// id here, and validity checks, GetShapeId and IsIncluded all read it.
        /// </summary>
        private ElementId shapeId;

        private IList<IProfilePoint> points;

        private readonly GeometryObject geometryObject;

        /// <summary>
        /// Assigned only at the end of Refresh, so it holds the density of the last refresh that
        /// finished.
        /// </summary>
        private LayerDensity currentDensity;

        private readonly IPointFactory pointFactory;

        /// <summary>
        /// Builds solids for the face by triangulating at level 0 and converting the mesh. The
        /// solids are moved by the face transform and then pushed a small distance along the face
        /// normal.
        /// </summary>
        private IList<Solid> CreateSolids()
        {
            Mesh mesh = face.Triangulate(0.0);
            IList<Solid> meshSolids = ToSolids(mesh);
            IList<Solid> transformed = TransformSolids(meshSolids);
            return OffsetSolids(transformed);
        }

        private IList<Solid> TransformSolids(IList<Solid> source)
        {
            return source.Select((Solid e) => TransformSolid(e)).ToList();
        }

        private IList<Solid> OffsetSolids(IList<Solid> source)
        {
            // The shift is 0.01 model units along a single normal taken at UV (0,0) and mapped
            // through the transform. For a curved face, that one direction is used for every
            // solid.
            Transform offset = Transform.CreateTranslation(GetNormal() * 0.01);
            return source.Select((Solid e) => SolidUtils.CreateTransformed(e, offset)).ToList();
        }

        private XYZ GetNormal()
        {
            return transform.OfVector(face.ComputeNormal(UV.Zero));
        }

        /// <summary>
        /// A Solid is returned alone and a Mesh goes to the solid factory. Anything else, including
        /// null, gives an empty list.
        /// </summary>
        private IList<Solid> ToSolids(GeometryObject geometry)
        {
            if (geometry is Solid item)
            {
                return new List<Solid>
                {
                    item
                };
            }
            if (geometry is Mesh mesh)
            {
                return ServiceContainer.GetSolidFactory().Create(mesh, false);
            }
            return new List<Solid>();
        }

        public bool CheckValid()
        {
            return IsShapeValid();
        }

        private bool IsShapeValid()
        {
            // Returns false both when no shape has been created and when the stored id no longer
            // leads to a valid element.
            if (!shapeId.Equals(ElementId.InvalidElementId))
            {
                return document.GetElement(shapeId)?.IsValidObject ?? false;
            }
            return false;
        }

        public void Refresh()
        {
            // Points are created and executed before the shape is updated. The density is recorded
            // only afterwards.
            LayerDensity density = GetDensity();
            CreatePoints(density);
            UpdateShape();
            currentDensity = density;
        }

        private LayerDensity GetDensity()
        {
            return ServiceContainer.GetDensityProvider().GetDensity();
        }

        private DirectShape CreateShape()
        {
            // The shape goes into the Generic Model category and is marked by the shape marker
            // before its id is kept.
            DirectShape directShape = DirectShape.CreateElement(document, new ElementId(BuiltInCategory.OST_GenericModel));
            ServiceContainer.GetShapeMarker().Set(directShape);
            shapeId = directShape.Id;
            return directShape;
        }

        private void CreatePoints(LayerDensity density)
        {
            points = BuildPoints(density);
            ExecutePoints();
        }

        private void ExecutePoints()
        {
            // Every point must also be an IEditCommand, because the cast throws otherwise.
            foreach (IProfilePoint item in points)
            {
                ((IEditCommand)item).Execute();
            }
        }

        private IList<IProfilePoint> BuildPoints(LayerDensity density)
        {
            IList<XYZ> vertices = GetVertices(density);
            return TransformPoints(vertices).Select(CreatePoint).ToList();
        }

        private IList<XYZ> TransformPoints(IList<XYZ> source)
        {
            return source.Select((XYZ e) => transform.OfPoint(e)).ToList();
        }

        private IList<XYZ> GetVertices(LayerDensity density)
        {
            // The lift is applied in face coordinates before the face transform. For example, with
            // height 2, vertex (1,1,0) becomes (1,1,2) and is then transformed.
            Transform lift = Transform.CreateTranslation(XYZ.BasisZ * density.GetHeight());
            return face.Triangulate(density.Density).Vertices.Select((XYZ e) => ApplyTransform(e, lift)).ToList();
        }

        private XYZ ApplyTransform(XYZ point, Transform lift)
        {
            return lift.OfPoint(point);
        }

        public IList<IProfilePoint> GetPoints()
        {
            return points;
        }

        public ElementId GetShapeId()
        {
            return shapeId;
        }

        public bool IsInside(XYZ point)
        {
            // The point is mapped back into face coordinates and projected onto the face. It
            // counts as inside only when the projection lies within 1E-05 of it; a failed
            // projection returns false.
            XYZ xYZPoint = transform.Inverse.OfPoint(point);
            IntersectionResult intersectionResult = face.Project(xYZPoint);
            if (intersectionResult == null)
            {
                return false;
            }
            return intersectionResult.XYZPoint.DistanceTo(xYZPoint) < 1E-05;
        }

        public bool IsIncluded(ElementId id)
        {
            return shapeId.Equals(id);
        }

        public bool Intersects(GeometryObject geometry)
        {
            // Uses reference equality with the geometry object held by this instance.
            return geometryObject == geometry;
        }

        private Solid TransformSolid(Solid solid)
        {
            return SolidUtils.CreateTransformed(solid, transform);
        }

        private IProfilePoint CreatePoint(XYZ point)
        {
            return pointFactory.CreatePoint(document, point, true);
        }
    }
}
