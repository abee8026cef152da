// Stand-in for the host (Revit API): a wall along its location line, with its type, level, width and height; its geometry is the box along a straight line.
using System.Collections.Generic;
using System.Linq;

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
            AddParameter(new Parameter(new InternalDefinition("Base Constraint", BuiltInParameter.WALL_BASE_CONSTRAINT), StorageType.ElementId)).Set(LevelId);
            AddParameter(new Parameter(new InternalDefinition("Location Line", BuiltInParameter.WALL_KEY_REF_PARAM), StorageType.Integer)).Set(0);
            AddParameter(new Parameter(new InternalDefinition("Length", BuiltInParameter.CURVE_ELEM_LENGTH), StorageType.Double)).Set(curve?.Length ?? 0);
            AddParameter(new Parameter(new InternalDefinition("Width", BuiltInParameter.WALL_ATTR_WIDTH_PARAM), StorageType.Double)).Set(Width);
        }

        /// <summary>A wall along a straight line can have its profile edited, unless it has a profile sketch already.</summary>
        public bool CanHaveProfileSketch() => (Location as LocationCurve)?.Curve is Line && SketchId == ElementId.InvalidElementId;

        /// <summary>A sketch of the wall's profile, in the vertical plane along its location line: its outline as model lines.</summary>
        public Sketch CreateProfileSketch()
        {
            var line = (Location as LocationCurve).Curve as Line;
            var box = get_BoundingBox(null);
            var plane = SketchPlane.Create(Document, Plane.CreateByNormalAndOrigin(XYZ.BasisZ.CrossProduct(line.Direction).Normalize(), line.GetEndPoint(0)));
            var sketch = Document.AddElement(new Sketch { OwnerId = Id, SketchPlane = plane });
            XYZ a = line.GetEndPoint(0), b = line.GetEndPoint(1);
            var corners = new List<XYZ> { new XYZ(a.X, a.Y, box.Min.Z), new XYZ(b.X, b.Y, box.Min.Z), new XYZ(b.X, b.Y, box.Max.Z), new XYZ(a.X, a.Y, box.Max.Z) };
            for (int i = 0; i < corners.Count; i++)
                Document.Create.NewModelCurve(Line.CreateBound(corners[i], corners[(i + 1) % corners.Count]), plane).DependsOnId = sketch.Id;
            SketchId = sketch.Id;
            return sketch;
        }

        /// <summary>Stand-in only: the box along a straight location line, from the level and base offset up by the unconnected height.</summary>
        internal override IEnumerable<GeometryObject> BuildGeometry()
        {
            var line = (Location as LocationCurve)?.Curve as Line;
            if (line == null)
                return null;
            if (Profile != null)
            {
                var half = Transform.CreateTranslation(XYZ.BasisZ.CrossProduct(line.Direction).Normalize() * (-Width / 2));
                var shifted = CurveLoop.Create(Profile.Select(c => c.CreateTransformed(half)).ToList());
                return new List<GeometryObject> { GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop> { shifted }, XYZ.BasisZ.CrossProduct(line.Direction).Normalize(), Width) };
            }
            double baseZ = (Document?.GetElement(LevelId) as Level)?.ProjectElevation ?? 0;
            baseZ += get_Parameter(BuiltInParameter.WALL_BASE_OFFSET)?.AsDouble() ?? 0;
            double height = get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM)?.AsDouble() ?? 0;
            var side = XYZ.BasisZ.CrossProduct(line.Direction).Normalize() * (Width / 2);
            XYZ a = line.GetEndPoint(0), b = line.GetEndPoint(1);
            var z = new XYZ(0, 0, baseZ - a.Z);
            var polygon = new List<XYZ> { a - side + z, b - side + z, b + side + z, a + side + z };
            var loop = CurveLoop.Create(Enumerable.Range(0, 4).Select(i => (Curve)Line.CreateBound(polygon[i], polygon[(i + 1) % 4])).ToList());
            return new List<GeometryObject> { GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop> { loop }, XYZ.BasisZ, height) };
        }

        /// <summary>A wall along the curve of the document's first wall type, on the level, 10 feet high.</summary>
        public static Wall Create(Document document, Curve curve, ElementId levelId, bool structural) =>
            Create(document, curve, document.Elements.OfType<WallType>().FirstOrDefault()?.Id ?? ElementId.InvalidElementId, levelId, 10.0, 0.0, false, structural);

        /// <summary>A wall along the curve, of the type, from the level plus the base offset up by the height.</summary>
        public static Wall Create(Document document, Curve curve, ElementId wallTypeId, ElementId levelId, double height, double offset, bool flip, bool structural)
        {
            var wall = new Wall(curve, document.GetElement(wallTypeId) as WallType, levelId, height) { Flipped = flip };
            wall.get_Parameter(BuiltInParameter.WALL_BASE_OFFSET).Set(offset);
            wall.AddParameter(new Parameter(new InternalDefinition("Structural", BuiltInParameter.WALL_STRUCTURAL_SIGNIFICANT), StorageType.Integer)).Set(structural ? 1 : 0);
            return document.AddElement(wall);
        }

        /// <summary>A wall whose shape is the given closed profile in a vertical plane; its location line runs along the profile's foot.</summary>
        public static Wall Create(Document document, IList<Curve> profile, ElementId wallTypeId, ElementId levelId, bool structural)
        {
            var points = profile.Select(c => c.GetEndPoint(0)).ToList();
            double minZ = points.Min(p => p.Z), maxZ = points.Max(p => p.Z);
            var pairs = points.SelectMany(p => points.Select(q => (p, q)));
            var (a, b) = pairs.OrderByDescending(x => new XYZ(x.p.X - x.q.X, x.p.Y - x.q.Y, 0).GetLength()).First();
            var wall = new Wall(Line.CreateBound(new XYZ(a.X, a.Y, minZ), new XYZ(b.X, b.Y, minZ)), document.GetElement(wallTypeId) as WallType, levelId, maxZ - minZ);
            wall.Profile = profile.ToList();
            wall.get_Parameter(BuiltInParameter.WALL_BASE_OFFSET).Set(minZ - ((document.GetElement(levelId) as Level)?.ProjectElevation ?? 0));
            return document.AddElement(wall);
        }

        public WallCrossSection CrossSection { get; set; } = WallCrossSection.Vertical;

        public bool Flipped { get; set; }

        /// <summary>The walls stacked in this one: those whose stacked wall owner it is.</summary>
        public IList<ElementId> GetStackedWallMemberIds() =>
            Document?.Elements.OfType<Wall>().Where(w => w.StackedWallOwnerId == Id).Select(w => w.Id).ToList() ?? new List<ElementId>();

        public bool IsStackedWall => GetStackedWallMemberIds().Count > 0;

        public bool IsStackedWallMember => StackedWallOwnerId != ElementId.InvalidElementId;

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

        /// <summary>Stand-in only: the closed profile of a wall made by Create from curves.</summary>
        internal List<Curve> Profile { get; set; }

        public ElementId SketchId { get; private set; } = ElementId.InvalidElementId;

        /// <summary>The stacked wall this wall is a member of (invalid when it is none's).</summary>
        public ElementId StackedWallOwnerId { get; set; } = ElementId.InvalidElementId;

        /// <summary>The wall's type; its width parameter follows the type's width.</summary>
        public WallType WallType
        {
            get => _wallType;
            set
            {
                _wallType = value;
                get_Parameter(BuiltInParameter.WALL_ATTR_WIDTH_PARAM)?.Set(Width);
            }
        }

        private WallType _wallType;

        public double Width => WallType?.Width ?? 0;
    }
}
