/*
 * Top-level alignment record serialized by GroupingConverter. Flags, station values and text
 * metadata go in the bool, float64 and string groups, and a CurveGeometry sits under its own
 * group. One constructor takes a roadway Alignment, using its first station, its name and its
 * baseline. The other takes horizontal and profile curve lists, with start station 0 and an empty
 * name. Both set a new GUID, a chord length of 100 and the fixed source name. The remaining
 * methods scale the station values and hand all geometry work to curveGeometry.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using InsertCivilData.Entities.CivilElements.RoadwayNS;
using InsertCivilData.Common;
using InsertCivilData.Static;
using InsertCivilData.Properties;

namespace InsertCivilData.Entities.RevitAlignmentCreator.JSONFeatures.JSONClasses
{
    [JsonConverter(typeof(GroupingConverter))]
    public class CoreComponent
    {
        public CoreComponent()
        {
        }

        internal CoreComponent(Alignment alignment)
        {
            chordBasedStations = false;
            // A null or empty Stations list gives a start station of 0.
            startstation = alignment.Stations?.FirstOrDefault()?.Sta ?? 0;
            unitChordLen = 100;
            createdOn = string.Empty;
            description = string.Empty;
            // A fresh GUID is created on every construction, so two components built from the same
            // alignment still get different guids.
            guid = Guid.NewGuid().ToString();
            lastEditedOn = string.Empty;
            name = alignment.Name;
            source = Names.txt_InsertCivilData;
            curveGeometry = new CurveGeometry(alignment.AlignmentBaseLine);
        }

        public CoreComponent(IList<JSONCurve> horizontalCurves, IList<JSONCurve> profileCurves)
        {
            chordBasedStations = false;
            startstation = 0;
            unitChordLen = 100;
            createdOn = string.Empty;
            description = string.Empty;
            guid = Guid.NewGuid().ToString();
            lastEditedOn = string.Empty;
            name = string.Empty;
            source = Names.txt_InsertCivilData;
            curveGeometry = new CurveGeometry(horizontalCurves, profileCurves);
        }

        [Group(JsonGroupType.Bool)]
        public bool chordBasedStations { get; set; }

        [Group(JsonGroupType.Float64)]
        public double? startstation { get; set; }

        [Group(JsonGroupType.Float64)]
        public double? unitChordLen { get; set; }

        [Group(JsonGroupType.String)]
        public string createdOn { get; set; }

        [Group(JsonGroupType.String)]
        public string description { get; set; }

        [Group(JsonGroupType.String)]
        public string guid { get; set; }

        [Group(JsonGroupType.String)]
        public string lastEditedOn { get; set; }

        [Group(JsonGroupType.String)]
        public string name { get; set; }

        [Group(JsonGroupType.String)]
        public string source { get; set; }

        [Group(JsonGroupType.CurveGeometry)]
        public CurveGeometry curveGeometry { get; set; }

        /// <summary>
        /// Multiplies here, so a chord length of 100 with factor 0.5 becomes 50
        /// (AecAlignmentData.Scale divides instead). Null values stay null. curveGeometry must be
        /// set, which the parameterless constructor does not do unless the JSON supplied it.
        /// </summary>
        public void Scale(double scaleFactor)
        {
            startstation *= scaleFactor;
            unitChordLen *= scaleFactor;
            curveGeometry.Scale(scaleFactor);
        }

        public void TransformFromSharedToInternal(Autodesk.Revit.DB.Transform transform)
        {
            curveGeometry.TransformFromSharedToInternal(transform);
        }

        public void OrderCurves()
        {
            curveGeometry.OrderCurves();
        }

        public void CreateBaseLine()
        {
            curveGeometry.CalculateBaseLine();
        }

        public double GetProfileStart()
        {
            return curveGeometry.GetProfileStart();
        }

        public double GetPlanLength()
        {
            return curveGeometry.GetPlanLength();
        }

        public double GetProfileEnd()
        {
            return curveGeometry.GetProfileEnd();
        }
    }
}
