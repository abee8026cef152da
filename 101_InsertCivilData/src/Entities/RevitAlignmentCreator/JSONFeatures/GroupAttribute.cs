/*
 * Attribute that tags a serialized property with a group key; GroupingConverter writes every
 * property sharing a key inside one nested JSON object named by that key.
 */
using System;

namespace InsertCivilData.Entities.RevitAlignmentCreator.JSONFeatures
{
    internal class GroupAttribute : Attribute
    {
        public GroupAttribute(JsonGroupType type)
        {
            Name = GetName(type);
        }

        public string Name { get; set; }

        /// <summary>
        /// Maps each JsonGroupType member to its fixed key. On reading, the converter treats only
        /// string, float64, bool and enum as groups of flat values; the other keys are read through
        /// its nested-object path.
        /// </summary>
        private string GetName(JsonGroupType type)
        {
            switch (type)
            {
                case JsonGroupType.String:
                    return "string";
                case JsonGroupType.Bool:
                    return "bool";
                case JsonGroupType.Float64:
                    return "float64";
                case JsonGroupType.Enum:
                    return "enum";
                case JsonGroupType.ParamRange:
                    return "range";
                case JsonGroupType.CurveGeometry:
                    return "geometry";
                case JsonGroupType.Point2D:
                    return "point2d";
                case JsonGroupType.Vector2D:
                    return "vec2d";
                case JsonGroupType.Curves:
                    return "curves";
                case JsonGroupType.AECAlignmentData:
                    return "alignmentData";
                case JsonGroupType.Alignment:
                    return "alignment";
                case JsonGroupType.HorizontalCurveGeometry:
                    return "horizontalGeometry";
                case JsonGroupType.VerticalCurveGeometry:
                    return "verticalGeometry";
                case JsonGroupType.Spirals:
                    return "spirals";
                case JsonGroupType.GeneralTransform:
                    return "generalTransform";
                case JsonGroupType.Point3D:
                    return "point3d";
                // A value not listed here, such as an integer cast to the enum, throws when the
                // attribute is constructed, which happens when it is fetched by reflection.
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }
    }
}
