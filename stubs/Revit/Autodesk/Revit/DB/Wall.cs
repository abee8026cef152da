// Stand-in for the host (Revit API): a wall along its location line, with its type, level, width and height; its geometry is the box along a straight line.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class Wall : HostObject
    {
        public Wall() { }

        public Wall(Curve curve, WallType wallType, ElementId levelId, double height)
        {
            Location = new LocationCurve(curve);
            WallType = wallType;
            TypeId = wallType?.Id;
            LevelId = levelId ?? ElementId.InvalidElementId;
            AddParameter(new Parameter(new InternalDefinition("Base Offset", BuiltInParameter.WALL_BASE_OFFSET), StorageType.Double)).Set(0.0);
            AddParameter(new Parameter(new InternalDefinition("Unconnected Height", BuiltInParameter.WALL_USER_HEIGHT_PARAM), StorageType.Double)).Set(height);
            AddParameter(new Parameter(new InternalDefinition("Top Constraint", BuiltInParameter.WALL_HEIGHT_TYPE), StorageType.ElementId)).Set(ElementId.InvalidElementId);
            AddParameter(new Parameter(new InternalDefinition("Top Offset", BuiltInParameter.WALL_TOP_OFFSET), StorageType.Double)).Set(0.0);
        }

        public bool Flipped { get; set; }

        public override GeometryElement get_Geometry(Options options)
        {
            var line = (Location as LocationCurve)?.Curve as Line;
            if (line == null)
                return base.get_Geometry(options);
            double baseZ = (Document?.GetElement(LevelId) as Level)?.ProjectElevation ?? 0;
            baseZ += get_Parameter(BuiltInParameter.WALL_BASE_OFFSET)?.AsDouble() ?? 0;
            double height = get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM)?.AsDouble() ?? 0;
            var side = XYZ.BasisZ.CrossProduct(line.Direction).Normalize() * (Width / 2);
            XYZ a = line.GetEndPoint(0), b = line.GetEndPoint(1);
            var z = new XYZ(0, 0, baseZ - a.Z);
            var polygon = new List<XYZ> { a - side + z, b - side + z, b + side + z, a + side + z };
            return new GeometryElement(new List<GeometryObject> { Solid.CreateExtrusion(polygon, height) });
        }

        public ElementId LevelId { get; set; } = ElementId.InvalidElementId;

        public XYZ Orientation
        {
            get
            {
                var curve = (Location as LocationCurve)?.Curve;
                if (curve == null)
                    return XYZ.BasisY;
                var normal = (curve.GetEndPoint(1) - curve.GetEndPoint(0)).CrossProduct(XYZ.BasisZ).Normalize();
                return Flipped ? normal.Negate() : normal;
            }
        }

        public WallType WallType { get; set; }

        public double Width => WallType?.Width ?? 0;
    }
}
