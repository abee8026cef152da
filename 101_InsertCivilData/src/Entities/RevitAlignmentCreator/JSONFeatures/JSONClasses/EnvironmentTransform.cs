/*
 * Converts a Revit Transform to and from four serializable EnvironmentPoint values: its three
 * basis vectors and its origin. The constructor copies them out, and ToTransform writes them back
 * into a fresh transform. Any scale or mirroring held in the basis vectors therefore survives the
 * round trip.
 */
using Autodesk.Revit.DB;
using InsertCivilData.Common;
using InsertCivilData.TransitionCreationFactoryNS;
using InsertCivilData.IoC;
using InsertCivilData.Entities.RTreeXYZComparerNS;
using Newtonsoft.Json;
using InsertCivilData.Entities.MultiCurveNS;
using InsertCivilData.Entities.CivilElements.RoadwayNS;
using Newtonsoft.Json.Serialization;
using InsertCivilData.Entities.SpiralManagerNS;

namespace InsertCivilData.Entities.RevitAlignmentCreator.JSONFeatures.JSONClasses
{
    [JsonConverter(typeof(GroupingConverter))]
    public class EnvironmentTransform
    {
        public EnvironmentTransform()
        { }

        public EnvironmentTransform(Transform transform)
        {
            // New EnvironmentPoint objects get the doubles, so later changes to the source
            // transform do not reach this object.
            BasisX = ToEnvironmentPoint(transform.BasisX);
            BasisY = ToEnvironmentPoint(transform.BasisY);
            BasisZ = ToEnvironmentPoint(transform.BasisZ);
            Origin = ToEnvironmentPoint(transform.Origin);
        }

        [Group(JsonGroupType.Point3D)]
        public EnvironmentPoint BasisX { get; set; }

        [Group(JsonGroupType.Point3D)]
        public EnvironmentPoint BasisY { get; set; }

        [Group(JsonGroupType.Point3D)]
        public EnvironmentPoint BasisZ { get; set; }

        [Group(JsonGroupType.Point3D)]
        public EnvironmentPoint Origin { get; set; }

        private EnvironmentPoint ToEnvironmentPoint(XYZ point)
        {
            return new EnvironmentPoint() { X = point.X, Y = point.Y, Z = point.Z };
        }

        public Transform ToTransform()
        {
            // Starts from Identity only to get a new instance, since all four parts are
            // overwritten; each property must be non-null or ToXYZ throws NullReferenceException.
            var transform = Transform.Identity;
            transform.BasisX = ToXYZ(BasisX);
            transform.BasisY = ToXYZ(BasisY);
            transform.BasisZ = ToXYZ(BasisZ);
            transform.Origin = ToXYZ(Origin);
            return transform;
        }

        private XYZ ToXYZ(EnvironmentPoint point)
        {
            return new XYZ(point.X, point.Y, point.Z);
        }
    }
}
