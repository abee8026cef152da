/*
 * Base for JSON curve records: it gives each record a new guid, holds its parameter range and type
 * id, and lazily caches the Revit curve built by the subclass's CreateCurve. SetTransform moves
 * the cached curve, and subclasses also move their stored values so that a later rebuild matches.
 */
using Autodesk.Revit.DB;
using System;
using InsertCivilData.Common;
using InsertCivilData.TransitionCreationFactoryNS;
using InsertCivilData.IoC;
using InsertCivilData.Entities.RTreeXYZComparerNS;
using System.Runtime.InteropServices;
using Newtonsoft.Json;
using InsertCivilData.Entities.MultiCurveNS;
using InsertCivilData.Entities.CivilElements.RoadwayNS;
using Newtonsoft.Json.Serialization;
using InsertCivilData.Entities.SpiralManagerNS;

namespace InsertCivilData.Entities.RevitAlignmentCreator.JSONFeatures.JSONClasses
{
    [JsonConverter(typeof(GroupingConverter))]
    public abstract class JSONCurve
    {
        [JsonIgnore]
        protected Curve _curve;

        public JSONCurve()
        {
            guid = Guid.NewGuid().ToString();
        }
        [Group(JsonGroupType.String)]
        public string guid { get; set; }

        [Group(JsonGroupType.ParamRange)]
        public Range range { get; set; }


        public string typeid { get; set; }

        public virtual void SetTransform(Transform transform)
        {
            if (_curve is not null)
            {
                _curve = _curve.CreateTransformed(transform);
            }
        }

        protected EnvJSONPoint TransformOfPoint(EnvJSONPoint start, Transform transform)
        {
            return transform.OfPoint(start.ToXYZ()).ToEnvJSONPoint();
        }

        public Curve GetCurve()
        {
            // A null result is not cached, so a failed build is tried again on each call.
            return _curve ??= CreateCurve();
        }

        protected virtual Curve CreateCurve()
        {
            return null;
        }

        public void Scale(double scaleFactor)
        {
            // Uniform scale about the origin, routed through SetTransform so that subclasses
            // update their stored values too.
            var transform = Transform.Identity.ScaleBasis(scaleFactor);
            SetTransform(transform);
        }
    }

}
