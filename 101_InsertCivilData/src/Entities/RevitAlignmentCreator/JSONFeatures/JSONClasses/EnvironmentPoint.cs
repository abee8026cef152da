/*
 * Serializable three-coordinate point that EnvironmentTransform uses to store each basis vector
 * and the origin of a Revit transform.
 */
using Autodesk.Revit.DB;
using System;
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
    public class EnvironmentPoint
    {
        public EnvironmentPoint()
        {
        }

        /// <summary>
        /// Unlike EnvJSONPoint, the coordinates are non-nullable and keep Z.
        /// </summary>
        public EnvironmentPoint(Double x, Double y, Double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        [Group(JsonGroupType.Float64)]
        public Double X { get; set; }

        [Group(JsonGroupType.Float64)]
        public Double Y { get; set; }

        [Group(JsonGroupType.Float64)]
        public Double Z { get; set; }
    }

}
