using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using RampArrow.Common.MultilangManagerNS;

namespace RampArrow
{
    /// <summary>
    /// Builds the arrows of ramps: a direct shape named after its ramp, laid on the top of the ramp
    /// from its first riser line to its last (or one arrow for each run, between two risers, before
    /// a landing), pointing up the slope with a head of the arrow's size and angle. The arrow's tip
    /// is kept on the shape as its position.
    /// </summary>
    public class RampArrowCommand
    {
        /// <summary>
        /// Gives every ramp that has an arrow the new settings and rebuilds its arrow, in a
        /// transaction of its own.
        /// </summary>
        public void ModifyAll(Document doc, ArrowInfo newData)
        {
            Schema schema = RampExtensibleStorage.GetSchema();
            if (schema == null)
                return;
            using (Transaction transaction = new Transaction(doc, Localizer.Translate2(MultiLangKey.TransactModifyAllText)))
            {
                transaction.Start();
                foreach (Element ramp in GetRamps(doc).Where(r => r.GetEntity(schema).IsValid()).ToList())
                {
                    RampExtensibleStorage.SetEntity(ramp, newData);
                    CreateArrow(ramp, newData);
                }
                transaction.Commit();
            }
        }

        /// <summary>
        /// Rebuilds a ramp's arrow from the settings the ramp stores.
        /// </summary>
        public void ModifyFromRamp(Element ramp)
        {
            CreateArrow(ramp, ReadArrowInfo(ramp));
        }

        /// <summary>
        /// The arrow's shape was moved: its tip must still stand over its ramp, else this throws;
        /// the arrow is then laid on the ramp again.
        /// </summary>
        public void ModifyFromDirectShape(DirectShape ds)
        {
            Element ramp = GetRamp(ds);
            XYZ topPoint = GetTopPoint(ds);
            if (ramp == null || topPoint == null || GetHeightOnRamp(ramp, topPoint) == null)
                throw new InvalidOperationException(Data.MessagePointIsOutText);
            CreateArrow(ramp, ReadArrowInfo(ramp));
        }

        /// <summary>
        /// The curve endpoint with the greatest Z, or null when the shape has no curves; on equal Z
        /// the first one found wins.
        /// </summary>
        public XYZ GetTopPoint(DirectShape ds)
        {
            XYZ topPoint = null;
            foreach (Curve curve in ds.get_Geometry(new Options()).OfType<Curve>())
            {
                foreach (XYZ point in new[] { curve.GetEndPoint(0), curve.GetEndPoint(1) })
                {
                    if (topPoint == null || point.Z > topPoint.Z)
                        topPoint = point;
                }
            }
            return topPoint;
        }

        private static IEnumerable<Element> GetRamps(Document doc) =>
            new FilteredElementCollector(doc).OfCategory(BuiltInCategory.OST_Ramps).WhereElementIsNotElementType();

        /// <summary>
        /// The ramp named by the shape: an integer after the prefix is an element id (earlier
        /// arrows), anything else a unique id.
        /// </summary>
        private static Element GetRamp(DirectShape ds)
        {
            string idText = ds.Name.Length < Data.DirectShapeNamePrefix.Length ? string.Empty : ds.Name.Substring(Data.DirectShapeNamePrefix.Length);
            return int.TryParse(idText, out int id) ? ds.Document.GetElement(new ElementId(id)) : ds.Document.GetElement(idText);
        }

        private static ArrowInfo ReadArrowInfo(Element ramp)
        {
            Schema schema = RampExtensibleStorage.GetSchema();
            Entity entity = ramp.GetEntity(schema);
            return new ArrowInfo(
                entity.Get<string>(schema.GetField("LineType")),
                entity.Get<double>(schema.GetField("ArrowLength"), UnitTypeId.Feet),
                entity.Get<double>(schema.GetField("ArrowAngle"), UnitTypeId.Radians),
                entity.Get<bool>(schema.GetField("AreArrowsBeforeLandingNeeded")),
                entity.Get<bool>(schema.GetField("IsArrowExtendedToBoundaries")),
                entity.Get<bool>(schema.GetField("IsDirectShapeCommon")));
        }

        /// <summary>
        /// Replaces the ramp's arrow shapes: one shape for each arrow, or one for all of them when
        /// the arrows are common to one shape. A ramp with fewer than two risers gets no arrow.
        /// </summary>
        private void CreateArrow(Element ramp, ArrowInfo info)
        {
            Document doc = ramp.Document;
            List<Curve> risers = ramp.GetDependentElements(new ElementCategoryFilter(Data.RiserBuiltInCategoryId))
                .Select(doc.GetElement).OfType<CurveElement>().Select(c => c.GeometryCurve).ToList();
            var runs = new List<(Curve Low, Curve High)>();
            if (info.AreArrowsBeforeLandingNeeded)
            {
                for (int i = 0; i + 1 < risers.Count; i += 2)
                    runs.Add((risers[i], risers[i + 1]));
            }
            else if (risers.Count >= 2)
            {
                runs.Add((risers.First(), risers.Last()));
            }
            ElementId styleId = new FilteredElementCollector(doc).OfClass(typeof(GraphicsStyle))
                .FirstOrDefault(s => s.Name == info.LineTypeName)?.Id ?? ElementId.InvalidElementId;
            List<List<GeometryObject>> arrows = runs.Select(run => BuildArrow(ramp, run.Low, run.High, info, styleId)).Where(a => a != null).ToList();

            string name = Data.DirectShapeNamePrefix + ramp.UniqueId;
            List<ElementId> oldShapes = new FilteredElementCollector(doc).OfClass(typeof(DirectShape)).Where(e => e.Name == name).Select(e => e.Id).ToList();
            if (oldShapes.Count > 0)
                doc.Delete(oldShapes);

            IEnumerable<List<GeometryObject>> shapes = info.IsDirectShapeCommon && arrows.Count > 0
                ? new List<List<GeometryObject>> { arrows.SelectMany(a => a).ToList() }
                : arrows;
            foreach (List<GeometryObject> shape in shapes)
            {
                DirectShape ds = DirectShape.CreateElement(doc, new ElementId(BuiltInCategory.OST_GenericModel));
                ds.SetShape(shape);
                ds.SetName(name);
                DirectShapeExtensibleStorage.SetEntity(ds, GetTopPoint(ds));
            }
        }

        /// <summary>
        /// The shaft from the middle of the lower riser to the middle of the upper one, lifted onto
        /// the ramp's top; short of the risers by the head's size unless the arrow is extended to
        /// the boundaries (or the run is too short for it). Null when the run is not over the ramp.
        /// </summary>
        private static List<GeometryObject> BuildArrow(Element ramp, Curve low, Curve high, ArrowInfo info, ElementId styleId)
        {
            XYZ start = (low.GetEndPoint(0) + low.GetEndPoint(1)) / 2;
            XYZ end = (high.GetEndPoint(0) + high.GetEndPoint(1)) / 2;
            double? startZ = GetHeightOnRamp(ramp, start), endZ = GetHeightOnRamp(ramp, end);
            if (startZ == null || endZ == null)
                return null;
            XYZ tail = new XYZ(start.X, start.Y, startZ.Value);
            XYZ tip = new XYZ(end.X, end.Y, endZ.Value);
            if (tip.Z < tail.Z)
            {
                XYZ lower = tip;
                tip = tail;
                tail = lower;
            }
            XYZ direction = (tip - tail).Normalize();
            if (!info.IsArrowExtendedToBoundaries && tail.DistanceTo(tip) > 3 * info.ArrowLength)
            {
                tail += direction * info.ArrowLength;
                tip -= direction * info.ArrowLength;
            }
            // The head's sides open by the arrow's angle around the shaft, in the ramp's slope.
            XYZ side = direction.CrossProduct(XYZ.BasisZ).Normalize();
            double half = info.Angle / 2;
            var curves = new List<Curve>
            {
                Line.CreateBound(tail, tip),
                Line.CreateBound(tip, tip + (-direction * Math.Cos(half) + side * Math.Sin(half)) * info.ArrowLength),
                Line.CreateBound(tip, tip + (-direction * Math.Cos(half) - side * Math.Sin(half)) * info.ArrowLength),
            };
            foreach (Curve curve in curves)
                curve.SetGraphicsStyleId(styleId);
            return curves.Cast<GeometryObject>().ToList();
        }

        /// <summary>
        /// The height of the ramp's top over a point of the plan, or null when the ramp's solids
        /// are not over it.
        /// </summary>
        private static double? GetHeightOnRamp(Element ramp, XYZ point)
        {
            BoundingBoxXYZ box = ramp.get_BoundingBox(null);
            if (box == null)
                return null;
            Line vertical = Line.CreateBound(new XYZ(point.X, point.Y, box.Min.Z - 1), new XYZ(point.X, point.Y, box.Max.Z + 1));
            double? top = null;
            foreach (Solid solid in ramp.get_Geometry(new Options()).OfType<Solid>())
            {
                foreach (Face face in solid.Faces)
                {
                    if (face.Intersect(vertical, out IntersectionResultArray results) != SetComparisonResult.Overlap)
                        continue;
                    foreach (IntersectionResult result in results)
                        top = Math.Max(top ?? double.MinValue, result.XYZPoint.Z);
                }
            }
            return top;
        }
    }
}
