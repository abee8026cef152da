/*
 * Top-level alignment record holding a start station, chord settings, metadata strings and a
 * CurveGeometry, written in groups by GroupingConverter. It is built either from a roadway
 * Alignment, taking its first station and name, or from horizontal and profile curve lists with a
 * zero start and an empty name. Scaling, transforming, ordering, baseline creation and the profile
 * and length queries all delegate to CurveGeometry, so these calls require curveGeometry to be
 * set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using InsertCivilData.Entities.CivilElements.RoadwayNS;
using Newtonsoft.Json;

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
            // Falls back to 0 when Stations is null or empty, or when the first station's value is
            // null.
            startstation = alignment.Stations?.FirstOrDefault()?.Sta ?? 0;
            unitChordLen = 100;
            createdOn = string.Empty;
            description = string.Empty;
            // A new GUID on each construction, so two records built from the same alignment get
            // different ids.
            guid = Guid.NewGuid().ToString();
            lastEditedOn = string.Empty;
            name = alignment.Name;
            source = "INFRA_CREATE-Revit-Backup";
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
            source = "INFRA_CREATE-Revit-Backup";
            curveGeometry = new CurveGeometry(horizontalCurves, profileCurves);
        }

        [GroupAttribute(JsonGroupType.Bool)]
        public bool chordBasedStations { get; set; }

        [GroupAttribute(JsonGroupType.Float64)]
        public double? startstation { get; set; }

        [GroupAttribute(JsonGroupType.Float64)]
        public double? unitChordLen { get; set; }

        [GroupAttribute(JsonGroupType.String)]
        public string createdOn { get; set; }

        [GroupAttribute(JsonGroupType.String)]
        public string description { get; set; }

        [GroupAttribute(JsonGroupType.String)]
        public string guid { get; set; }

        [GroupAttribute(JsonGroupType.String)]
        public string lastEditedOn { get; set; }

        [GroupAttribute(JsonGroupType.String)]
        public string name { get; set; }

        [GroupAttribute(JsonGroupType.String)]
        public string source { get; set; }

        [GroupAttribute(JsonGroupType.CurveGeometry)]
        public CurveGeometry curveGeometry { get; set; }

        public void Scale(double scaleFactor)
        {
            // Multiplies the lengths: with factor 2, unitChordLen 100 becomes 200; a null
            // startstation stays null.
            startstation = startstation * scaleFactor;
            unitChordLen = unitChordLen * scaleFactor;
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
