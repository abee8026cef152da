/*
 * Builds and places a connection curve through a group of tree elements in Revit. The trees'
 * location points become a list of points, and a non-periodic HermiteSpline through that list is
 * written into a detail curve, either new or existing. BuildPlantingGroup is the entry point. It
 * picks a straight or an arc point builder from the connection type, which comes from the
 * extensible-storage entity on the existing curve or from ApplicationSettings.ViewDataModel. The
 * point builders nudge the chain's two end points until IsOnExportGroupLinesXYZ finds no other
 * stored spline with an end control point exactly there. AddNewTreeToTheRightPosition separately
 * decides where a new tree id goes in an ordered list, by growing circles around the new tree
 * until one meets a segment between neighbouring trees.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using TestTreeApp.Common;
using TestTreeApp.Handlers;
using TestTreeApp.UsersWindowWPF.MVVM;

namespace TestTreeApp.TreeConnection
{
    /// <summary>
    /// Holds no fields; everything a method needs comes from its parameters, the document or
    /// ApplicationSettings.
    /// </summary>
    public static class Main
    {
        /// <summary>
        /// With isCreate true, returns the curve's UniqueId, connection type and flip-arc text;
        /// with isCreate false, rewrites the curve named by curDLine and returns the fixed default
        /// (null, Line, empty). plants is an ordered list of element UniqueIds, and that order
        /// becomes the point order of the spline; maxZFt, in internal units, is the Z given to the
        /// points. It creates or changes elements, so it has to run inside an open Revit
        /// transaction.
        /// </summary>
        public static (string, ConnectionLineType, string) BuildPlantingGroup(Autodesk.Revit.DB.Document doc, List<string> plants, string curDLine, double maxZFt, bool isCreate)
        {
            (string, ConnectionLineType, string) returnValue = (null, ConnectionLineType.Line, string.Empty);

            CurveElement curveElement = null;

            List<XYZ> xyzList = new List<XYZ>();

            HermiteSpline newSpline = null;

            ConnectionLineType connectionLineType = ConnectionLineType.None;
            
            string flipArcType = string.Empty;

            // Update path: the type and the flip setting are read back from the entity stored on
            // the existing curve.
            if(!isCreate)
            {
                bool hasEntity = false;
                if (curDLine != null)
                {
                    curveElement = doc.GetElement(curDLine) as CurveElement;
                    if (curveElement != null)
                    {
                        // A null schema here leads to the Line and FlipUp fallback below.
                        var schema = StorageUtils.GetStorageIfExist(doc, false, StorageMode.NewSpline);

                        if (schema != null)
                        {
                            // The type field is parsed back into ConnectionLineType by ViewModel;
                            // the other field is used as flipArcType unchanged.
                            var fieldConnectionLineType = schema.GetField("generalSplineType");
                            var fieldFlipArcType = schema.GetField("generalSplineColumnType");

                            var curveEntity = curveElement.GetEntity(schema);
                            // A non-null Schema means the element really carries an entity of this
                            // schema; curves without one fall through to the fallback.
                            if (curveEntity.Schema != null)
                            {
                                var entity = curveElement.GetEntity(schema);
                                var connTypeLine = entity.Get<string>(fieldConnectionLineType);
                                flipArcType = entity.Get<string>(fieldFlipArcType);
                                connectionLineType = ViewModel.GetConnectionLineTypeFromString(connTypeLine);
                                hasEntity = true;
                            }
                        }
                    }
                }

                // Fallback for curves with no readable entity is a straight connection. The FlipUp
                // text is never parsed here, because only the Arc branch reads flipArcType.
                if (!hasEntity)
                {
                    connectionLineType = ConnectionLineType.Line;
                    flipArcType = "FlipUp";
                }
            }
            else
            {
                // Create path: the current UI settings decide the shape.
                connectionLineType = ApplicationSettings.ViewDataModel.ConnectionLineType;

                flipArcType = ApplicationSettings.ViewDataModel.FlipArcType;
            }

            // Ids are resolved in the given order, and the spline follows exactly this sequence.
            var plantsElems = plants.Select(x => doc.GetElement(x)).ToList();

            // None, Line and Spline share the straight point builder; only Arc gets a different
            // point set. In every case the final curve is a HermiteSpline through the returned
            // points.
            switch (connectionLineType)
            {
                case ConnectionLineType.None:
                case ConnectionLineType.Line:
                    {
                        xyzList = GetXYZPointsForLine_New(doc, curDLine, plantsElems, maxZFt);
                        break;
                    }
                case ConnectionLineType.Arc:
                    {
                        xyzList = GetXYZPointsForArc(doc, curDLine, plantsElems, maxZFt, flipArcType);
                        break;
                    }
                case ConnectionLineType.Spline:
                    {
                        xyzList = GetXYZPointsForLine_New(doc, curDLine, plantsElems, maxZFt);
                        break;
                    }
            }

            // false makes the spline open rather than periodic, passing through the points in list
            // order.
            newSpline = HermiteSpline.Create(xyzList, false);

            // The element is reused when curDLine still resolves to a curve. Otherwise, including
            // when curDLine is null or the id no longer resolves, a new detail curve is made in
            // the active view.
            if (curDLine != null && doc.GetElement(curDLine) is CurveElement existingCurve)
            {
                curveElement = existingCurve;

                (curveElement.Location as LocationCurve).Curve = newSpline;
            }
            else
            {
                // NewDetailCurve takes a bound curve, so a throwaway unit line along Y is passed
                // and then replaced at once by the spline.
                curveElement = doc.Create.NewDetailCurve(doc.ActiveView, Line.CreateBound(XYZ.Zero, XYZ.BasisY));

                (curveElement.Location as LocationCurve).Curve = newSpline;
            }

            returnValue = (curveElement.UniqueId, connectionLineType, flipArcType);

            if (isCreate)
            {
                // The line style is applied only on the create path. Any exception while resolving
                // the style item, such as a null LineStyleItem, is swallowed, and the curve keeps
                // its default style.
                Element detailLine = null;
                try
                {
                    detailLine = doc.GetElement(ApplicationSettings.ViewDataModel.LineStyleItem.Id);
                }
                catch { }

                if (detailLine != null)
                {
                    curveElement.LineStyle = detailLine;
                }

                return returnValue;
            }
            else
            {
                // Update path: the document change has already been made, and callers receive the
                // default tuple instead of returnValue.
                return (null, ConnectionLineType.Line, string.Empty);
            }
        }

        /// <summary>
        /// Returns a copy of treesIds with newTreeId inserted at one of three positions: index 0
        /// (before the first tree), Count (after the last), or the slot between the two trees whose
        /// segment GetMinimumPointAndIndex reached first. Only X and Y are compared. treesIds must
        /// be non-empty, and every id must resolve to an element with a point location.
        /// </summary>
        public static List<string> AddNewTreeToTheRightPosition(Autodesk.Revit.DB.Document doc, List<string> treesIds, string newTreeId)
        {
            UV newTreePoint;

            var resultList = new List<string>();

            var newTreeLocationPoint = (doc.GetElement(newTreeId).Location as LocationPoint).Point;

            newTreePoint = new UV(newTreeLocationPoint.X, newTreeLocationPoint.Y);

            // Location points are in internal units; Z is dropped so the search happens in plan.
            var treesPoints = treesIds.Select(x => doc.GetElement(x)).Select(y => (y.Location as LocationPoint).Point).Select(t => new UV(t.X, t.Y)).ToList();

            // Item2 is the insertion index i+1 for segment i, or -1 when no segment was reached.
            var minimumDataTuple = GetMinimumPointAndIndex(doc, treesPoints, newTreePoint);

            List<(UV, int)> pointsToCheck;

            // Without a segment hit, for example with a single tree or several trees at the same
            // spot, only the two ends compete.
            if (minimumDataTuple.Item2 == -1)
            {
                pointsToCheck = new List<(UV, int)>() { (treesPoints.First(), 0), (treesPoints.Last(), treesPoints.Count) };
            }
            else
            {
                pointsToCheck = new List<(UV, int)>() { (treesPoints.First(), 0), minimumDataTuple, (treesPoints.Last(), treesPoints.Count) };
            }

            // Example: with trees A(0,0), B(10,0), C(20,0) and a new tree at (10,5), the segment
            // hit lies near (10,0), about 5 away, while A and C are about 11.2 away. The new id
            // therefore lands at index 1, between A and B.
            double minimumDistance = double.MaxValue;
            (UV, int) closestPointData = pointsToCheck.First();

            foreach (var item in pointsToCheck)
            {
                // The strict comparison keeps the earlier candidate on a tie, so the start beats
                // the segment hit and the segment hit beats the end.
                if (item.Item1.DistanceTo(newTreePoint) < minimumDistance)
                {
                    closestPointData = item;
                    minimumDistance = item.Item1.DistanceTo(newTreePoint);
                }
            }

            // treesIds itself is not modified; inserting at index Count appends.
            resultList.AddRange(treesIds);

            resultList.Insert(closestPointData.Item2, newTreeId);

            return resultList;
        }

        /// <summary>
        /// Grows a circle centred on pointToMeasure, starting at radius 1 and rising by the step
        /// from GetStepFromData, and tests it against each segment between consecutive points, in
        /// order. The first radius that meets any segment fixes the answer. Returns that
        /// intersection point with i+1 for segment i, or (UV.Zero, -1) in three cases: the radius
        /// reaches the farthest point first, the step is 0, or an exception is thrown during the
        /// search.
        /// </summary>
        private static (UV, int) GetMinimumPointAndIndex(Document doc, List<UV> points, UV pointToMeasure)
        {
            (UV, int) defData = (UV.Zero, -1);

            var tempCurvesList = new List<Curve>();

            // Segments lie in the Z=0 plane; n points give n-1 segments, so a single point gives
            // none.
            for (int i = 0; i < points.Count-1; i++)
            {
                var tempCurve = Line.CreateBound(new XYZ(points[i].U, points[i].V, 0), new XYZ(points[i+1].U, points[i+1].V, 0));

                tempCurvesList.Add(tempCurve);
            }

            // Example: points spanning a 300 by 400 box have a diagonal of 500, so step = 500 / 2
            // * 0.001 = 0.25 and the radii run 1, 1.25, 1.5 and so on. A box of zero size gives
            // step 0, and the loop is skipped.
            double step = GetStepFromData(points);
            double distance = 1;
            var mathStep = step;

            // The search stops once the radius reaches the distance to the farthest point. On an
            // empty list Max throws, and this line sits outside the try.
            var maxDistance = points.Select(x => x.DistanceTo(pointToMeasure)).Max();


            bool isFound = false;
            // The try covers the whole search, so any failure while creating circles or
            // intersecting leaves defData at (UV.Zero, -1).
            try
            {
                while (mathStep > 0 && distance < maxDistance)
                {
                    Curve circle;
                    // From radius 30,000 internal units on, the circle comes from GetBigCircle, an
                    // almost closed three-point arc, instead of a full Arc.Create circle.
                    if (distance >= 30_000)
                    {
                        circle = GetBigCircle(new XYZ(pointToMeasure.U, pointToMeasure.V, 0), distance);
                    }
                    else
                    {
                        // A full circle in the XY plane, from angle 0 to 2π.
                        circle = Arc.Create(new XYZ(pointToMeasure.U, pointToMeasure.V, 0), distance, 0, 2 * Math.PI, XYZ.BasisX, XYZ.BasisY);
                    }

                    for (int i = 0; i < tempCurvesList.Count; i++)
                    {
                        var boolOrList = new List<XYZ>();

                        // A non-empty list means this circle touches segment i.
                        boolOrList = GeometryIntersections.FindIntersectionPoints(circle, tempCurvesList[i]);

                        if (boolOrList.Count > 0)
                        {
                            var zero = boolOrList[0];

                            UV tempResultPoint = new UV(zero.X, zero.Y);

                            double temResultDistance = tempResultPoint.DistanceTo(pointToMeasure);

                            // All hits lie on the same circle, so their distances differ only by
                            // rounding; the nearest one is kept.
                            if (boolOrList.Count > 1)
                            {
                                for (int j = 1; j < boolOrList.Count; j++)
                                {
                                    zero = boolOrList[j];
                                    UV tempPoint2 = new UV(zero.X, zero.Y);
                                    var tempResultDistancetemp = tempPoint2.DistanceTo(pointToMeasure);

                                    if (tempResultDistancetemp < temResultDistance)
                                    {
                                        tempResultPoint = tempPoint2;

                                        temResultDistance = tempResultDistancetemp;
                                    }
                                }
                            }

                            isFound = true;
                            // i+1 is the list index just after tree i, that is, between trees i
                            // and i+1. When several segments are met at the same radius, the
                            // lowest-numbered one wins.
                            defData = (tempResultPoint, i + 1);

                            break;
                        }
                    }

                    if (isFound)
                    {
                        break;
                    }

                    distance += mathStep;
                }
            }
            catch (Exception)
            {
            }

            return defData;
        }

        /// <summary>
        /// Дает круг большого радиуса в точке
        /// </summary>
        /// <param name="pointToMeasure">Точка центра</param>
        /// <param name="radius">Радиус</param>
        private static Curve GetBigCircle(XYZ pointToMeasure, double radius)
        {
            Curve result = null;

            // The gap angle grows with the radius. At radius 30,000 it is 1.5e-4 radians, a gap of
            // 4.5 units along the circle; at 60,000 it is 3e-4 radians, a gap of 18 units.
            double step = radius * 0.000000005;

            XYZ tempPoint = pointToMeasure + XYZ.BasisX * radius;

            Transform rotateTransform = Transform.CreateRotationAtPoint(XYZ.BasisZ, -step, pointToMeasure);

            XYZ tempPoint2 = rotateTransform.OfPoint(tempPoint);

            Transform rotateTransform2 = Transform.CreateRotationAtPoint(XYZ.BasisZ, Math.PI, pointToMeasure);

            XYZ tempPoint3 = rotateTransform2.OfPoint(tempPoint);

            // Arc.Create(end0, end1, pointOnArc) makes an arc that starts on +X, ends just
            // clockwise of the start and passes through the opposite point, so it covers the whole
            // circle except the tiny gap.
            result = Arc.Create(tempPoint, tempPoint2, tempPoint3);

            return result;
        }

        /// <summary>
        /// Returns 0.001 of half the diagonal of the points' axis-aligned bounding box.
        /// </summary>
        private static double GetStepFromData(List<UV> contourPoints)
        {
            double step = 1;

            double minX = double.MaxValue;
            double minY = double.MaxValue;   //Прямоугольник
            double maxX = double.MinValue;
            double maxY = double.MinValue;

            foreach (var item in contourPoints)
            {
                if (item.U < minX)
                {
                    minX = item.U;
                }
                if (item.U > maxX)
                {
                    maxX = item.U;
                }
                if (item.V < minY)
                {
                    minY = item.V;
                }
                if (item.V > maxY)
                {
                    maxY = item.V;
                }
            }

            double tempStep = (new UV(minX, minY).DistanceTo(new UV(maxX, maxY)))/2;

            step = tempStep * 0.001;

            return step;
        }

        /// <summary>
        /// Gives the value at x on the straight line through (x1, y1) and (x2, y2); for example,
        /// x=5 on the line through (0,0) and (10,20) gives 10. Equal x1 and x2 divide by zero, and
        /// the caller only uses it when the X difference is non-zero.
        /// </summary>
        private static double GetLinearInterpretation(double x, double x1, double y1, double x2, double y2)
        {
            return (y2 - y1) * (x - x1) / (x2 - x1) + y1;
        }

        /// <summary>
        /// Point set for the straight types: one point per element at its location X and Y, with Z
        /// = maxZFt, in element order. Interior points are used unchanged. The first and last
        /// points are nudged diagonally until IsOnExportGroupLinesXYZ reports the spot free, so
        /// this spline does not start or end exactly where another stored spline does. curElemId,
        /// the curve being rebuilt, is left out of that check so its own old endpoints do not
        /// count.
        /// </summary>
        private static List<XYZ> GetXYZPointsForLine_New(Document doc, string curElemId, IEnumerable<Element> elements, double maxZFt)
        {
            List<XYZ> result = new List<XYZ>();

            for (int i = 0; i < elements.Count(); i++)
            {
                var lp = elements.ElementAt(i).Location as LocationPoint;

                var tempPoint = new XYZ(lp.Point.X, lp.Point.Y, maxZFt);

                // A millimetre copy of the point, because the offsets below are whole millimetres;
                // its Z is not used afterwards, and the shifted points keep maxZFt as is.
                XYZ tempPoint2 = new XYZ(UnitUtils.ConvertFromInternalUnits(tempPoint.X, UnitTypeId.Millimeters),
                    UnitUtils.ConvertFromInternalUnits(tempPoint.Y, UnitTypeId.Millimeters),
                    UnitUtils.ConvertFromInternalUnits(maxZFt, UnitTypeId.Millimeters));

                // With one element both tests hold, and the list gets a single shifted point.
                if ((i == 0) || (i == elements.Count() - 1))
                {
                    // Example: an end at X=1000 mm, Y=500 mm first tries (1003, 503); if that spot
                    // is taken, it tries (1005, 505), then (1007, 507), until a free spot is
                    // found.
                    XYZ tempPoint3 = new XYZ(UnitUtils.ConvertToInternalUnits(tempPoint2.X + 3, UnitTypeId.Millimeters),
                        UnitUtils.ConvertToInternalUnits(tempPoint2.Y + 3, UnitTypeId.Millimeters),
                        maxZFt);

                    while (true)
                    {
                        // True means no other stored spline starts or ends at exactly this point.
                        bool isExportGroupXYZCorrupted = IsOnExportGroupLinesXYZ(doc, curElemId, tempPoint3);
                        if (isExportGroupXYZCorrupted)
                        {
                            break;
                        }

                        XYZ tempPoint4 = new XYZ(UnitUtils.ConvertFromInternalUnits(tempPoint3.X, UnitTypeId.Millimeters),
                            UnitUtils.ConvertFromInternalUnits(tempPoint3.Y, UnitTypeId.Millimeters),
                            UnitUtils.ConvertFromInternalUnits(maxZFt, UnitTypeId.Millimeters));

                        tempPoint3 = new XYZ(UnitUtils.ConvertToInternalUnits(tempPoint4.X + 2, UnitTypeId.Millimeters),
                        UnitUtils.ConvertToInternalUnits(tempPoint4.Y + 2, UnitTypeId.Millimeters),
                        maxZFt);
                    }

                    result.Add(tempPoint3);

                    continue;
                }
                else
                {
                    result.Add(tempPoint);
                }
            }

            return result;
        }

        /// <summary>
        /// Point set for the Arc type: each pair of neighbouring trees gets a circular arc bowed
        /// sideways, which is tessellated, thinned and appended. flipArcType must end in '_'
        /// followed by an integer, or be an integer on its own, and the number picks the bow side.
        /// Fewer than two elements give an empty list.
        /// </summary>
        private static List<XYZ> GetXYZPointsForArc(Document doc, string curElemId, IEnumerable<Element> elements, double maxZFt, string flipArcType)
        {
            List<XYZ> result = new List<XYZ>();

            // int.Parse throws when the text after the last '_' is not a number.
            int arcTypeNumber = int.Parse(flipArcType.Split('_').Last());

            // n trees give n-1 arcs; with two trees the single segment is both the first and the
            // last.
            for (int i = 0; i < elements.Count()-1; i++)
            {
                var lp1 = elements.ElementAt(i).Location as LocationPoint;

                var lp2 = elements.ElementAt(i + 1).Location as LocationPoint;

                var tempFirstPoint = new XYZ(lp1.Point.X, lp1.Point.Y, maxZFt);

                var tempSecondPoint = new XYZ(lp2.Point.X, lp2.Point.Y, maxZFt);

                XYZ tempFirstPoint2 = new XYZ(UnitUtils.ConvertFromInternalUnits(tempFirstPoint.X, UnitTypeId.Millimeters),
                    UnitUtils.ConvertFromInternalUnits(tempFirstPoint.Y, UnitTypeId.Millimeters),
                    UnitUtils.ConvertFromInternalUnits(maxZFt, UnitTypeId.Millimeters));

                XYZ tempSecondPoint2 = new XYZ(UnitUtils.ConvertFromInternalUnits(tempSecondPoint.X, UnitTypeId.Millimeters),
                    UnitUtils.ConvertFromInternalUnits(tempSecondPoint.Y, UnitTypeId.Millimeters),
                    UnitUtils.ConvertFromInternalUnits(maxZFt, UnitTypeId.Millimeters));

                #region points corruption
                // Only the chain's very first and very last points get the end nudge used by the
                // line builder; interior tree points stay exact so that neighbouring arcs meet.
                if (i == 0)
                {
                    tempFirstPoint = new XYZ(UnitUtils.ConvertToInternalUnits(tempFirstPoint2.X + 3, UnitTypeId.Millimeters),
                        UnitUtils.ConvertToInternalUnits(tempFirstPoint2.Y + 3, UnitTypeId.Millimeters),
                        maxZFt);

                    while (true)
                    {
                        bool isExportGroupXYZCorrupted = IsOnExportGroupLinesXYZ(doc, curElemId, tempFirstPoint);
                        if (isExportGroupXYZCorrupted)
                        {
                            break;
                        }

                        XYZ tempPoint4 = new XYZ(UnitUtils.ConvertFromInternalUnits(tempFirstPoint.X, UnitTypeId.Millimeters),
                            UnitUtils.ConvertFromInternalUnits(tempFirstPoint.Y, UnitTypeId.Millimeters),
                            UnitUtils.ConvertFromInternalUnits(maxZFt, UnitTypeId.Millimeters));

                        tempFirstPoint = new XYZ(UnitUtils.ConvertToInternalUnits(tempPoint4.X + 2, UnitTypeId.Millimeters),
                        UnitUtils.ConvertToInternalUnits(tempPoint4.Y + 2, UnitTypeId.Millimeters),
                        maxZFt);
                    }
                }

                if (i == elements.Count() - 2)
                {
                    tempSecondPoint = new XYZ(UnitUtils.ConvertToInternalUnits(tempSecondPoint2.X + 3, UnitTypeId.Millimeters),
                        UnitUtils.ConvertToInternalUnits(tempSecondPoint2.Y + 3, UnitTypeId.Millimeters),
                        maxZFt);

                    while (true)
                    {
                        bool isExportGroupXYZCorrupted = IsOnExportGroupLinesXYZ(doc, curElemId, tempSecondPoint);
                        if (isExportGroupXYZCorrupted)
                        {
                            break;
                        }

                        XYZ tempPoint4 = new XYZ(UnitUtils.ConvertFromInternalUnits(tempSecondPoint.X, UnitTypeId.Millimeters),
                            UnitUtils.ConvertFromInternalUnits(tempSecondPoint.Y, UnitTypeId.Millimeters),
                            UnitUtils.ConvertFromInternalUnits(maxZFt, UnitTypeId.Millimeters));

                        tempSecondPoint = new XYZ(UnitUtils.ConvertToInternalUnits(tempPoint4.X + 2, UnitTypeId.Millimeters),
                        UnitUtils.ConvertToInternalUnits(tempPoint4.Y + 2, UnitTypeId.Millimeters),
                        maxZFt);
                    }
                }
                #endregion

                // The arc passes through the chord midpoint pushed sideways by a fifth of the
                // chord length. Example: from (0,0) to (10,0), k is 2 and the midpoint is (5,0).
                XYZ vector = tempSecondPoint - tempFirstPoint;

                var k = tempSecondPoint.DistanceTo(tempFirstPoint) / 5;
                var midpoint = (tempFirstPoint + tempSecondPoint) / 2;
                XYZ perpendicularVector = XYZ.Zero;
                XYZ midPointPerpendicular = XYZ.Zero;

                switch (arcTypeNumber)
                {
                    case 1:
                        {
                            // vector × Z points to the right of the direction of travel: for
                            // (10,0,0) it is (0,-10,0), normalised to (0,-1,0), so rule 1 puts the
                            // through-point at (5,-2).
                            perpendicularVector = vector.CrossProduct(XYZ.BasisZ).Normalize();

                            midPointPerpendicular = midpoint + perpendicularVector * k;
                            break;
                        }
                    case 2:
                        {
                            // Rule 2 bows to the left, for example through (5,2).
                            perpendicularVector = vector.CrossProduct(XYZ.BasisZ).Normalize().Negate();

                            midPointPerpendicular = midpoint + perpendicularVector * k;

                            break;
                        }
                    // Rule 3 alternates sides starting to the right on segment 0; rule 4
                    // alternates starting to the left.
                    case 3:
                        {
                            if (i % 2 == 0)
                            {
                                perpendicularVector = vector.CrossProduct(XYZ.BasisZ).Normalize();

                                midPointPerpendicular = midpoint + perpendicularVector * k;
                            }
                            else
                            {
                                perpendicularVector = vector.CrossProduct(XYZ.BasisZ).Normalize().Negate();

                                midPointPerpendicular = midpoint + perpendicularVector * k;
                            }
                            break;
                        }
                    case 4:
                        {
                            if (i % 2 == 0)
                            {
                                perpendicularVector = vector.CrossProduct(XYZ.BasisZ).Normalize().Negate();

                                midPointPerpendicular = midpoint + perpendicularVector * k;
                            }
                            else
                            {
                                perpendicularVector = vector.CrossProduct(XYZ.BasisZ).Normalize();

                                midPointPerpendicular = midpoint + perpendicularVector * k;
                            }
                            break;
                        }
                    default:
                        {
                            break;
                        }
                }
                // The arc runs from the first tree to the second through the bowed midpoint.
                Arc arc = Arc.Create(tempFirstPoint, tempSecondPoint, midPointPerpendicular);

                // Tessellate returns points along the arc from start to end; Revit chooses how
                // many.
                var arcPointsList = arc.Tessellate().ToList();

                // Interior points at indices 3, 6, 9 and so on are dropped, and the two end points
                // are left out here.
                var pointsToNotFilter = FilterOutPoints(arcPointsList.Select(obj => obj).ToList(), 3);

                // Each arc contributes its start and its thinned interior. Its end is added only
                // on the last segment, because the next arc starts at the same tree point, so each
                // junction appears once.
                result.Add(arcPointsList.First());

                result.AddRange(pointsToNotFilter);

                if (i == elements.Count() - 2)
                {
                    result.Add(arcPointsList.Last());
                }
            }

            return result;
        }


        /// <summary>
        /// Returns the entries strictly between the first and the last, dropping every index
        /// divisible by nTimes. Example: 8 points (indices 0 to 7) with nTimes 3 keep indices 1, 2,
        /// 4 and 5. nTimes 0 throws DivideByZeroException, and fewer than three points give an
        /// empty list.
        /// </summary>
        public static List<XYZ> FilterOutPoints(List<XYZ> dataToFilter, int nTimes)
        {
            List<XYZ> resultList = new List<XYZ>();

            for (int i = 1; i < dataToFilter.Count - 1; i++)
            {
                if (i % nTimes != 0)
                {
                    resultList.Add(dataToFilter[i]);
                }
            }

            return resultList;
        }

        /// <summary>
        /// Alternative straight point builder: besides the shifted first and last points and each
        /// tree point, it adds guide points near the trees. With exactly two trees it adds one
        /// point 5 mm off the midpoint diagonally. Otherwise it adds three points at 0.25, 0.5 and
        /// 0.75 mm from each end of every segment, along the segment.
        /// </summary>
        private static List<XYZ> GetXYZPointsForLine(Document doc, string curElemId, IEnumerable<Element> elements, double maxZFt)
        {
            XYZ tempLastPoint;

            List<XYZ> result = new List<XYZ>();

            for (int i = 0; i < elements.Count()-1; i++)
            {
                var lp1 = elements.ElementAt(i).Location as LocationPoint;

                var lp2 = elements.ElementAt(i+1).Location as LocationPoint;

                var tempFirstPoint = new XYZ(lp1.Point.X, lp1.Point.Y, maxZFt);

                tempLastPoint = new XYZ(lp2.Point.X, lp2.Point.Y, maxZFt);

                XYZ tempFirstPoint2 = new XYZ(UnitUtils.ConvertFromInternalUnits(tempFirstPoint.X, UnitTypeId.Millimeters),
                    UnitUtils.ConvertFromInternalUnits(tempFirstPoint.Y, UnitTypeId.Millimeters),
                    UnitUtils.ConvertFromInternalUnits(maxZFt, UnitTypeId.Millimeters));

                XYZ tempLastPoint2 = new XYZ(UnitUtils.ConvertFromInternalUnits(tempLastPoint.X, UnitTypeId.Millimeters),
                    UnitUtils.ConvertFromInternalUnits(tempLastPoint.Y, UnitTypeId.Millimeters),
                    UnitUtils.ConvertFromInternalUnits(maxZFt, UnitTypeId.Millimeters));

                if (i == 0)
                {
                    XYZ tempStartPoint = new XYZ(UnitUtils.ConvertToInternalUnits(tempFirstPoint2.X + 3, UnitTypeId.Millimeters),
                        UnitUtils.ConvertToInternalUnits(tempFirstPoint2.Y + 3, UnitTypeId.Millimeters),
                        maxZFt);

                    while (true)
                    {
                        bool isExportGroupXYZCorrupted = IsOnExportGroupLinesXYZ(doc, curElemId, tempStartPoint);
                        if (isExportGroupXYZCorrupted)
                        {
                            break;
                        }

                        XYZ tempPoint4 = new XYZ(UnitUtils.ConvertFromInternalUnits(tempStartPoint.X, UnitTypeId.Millimeters),
                            UnitUtils.ConvertFromInternalUnits(tempStartPoint.Y, UnitTypeId.Millimeters),
                            UnitUtils.ConvertFromInternalUnits(maxZFt, UnitTypeId.Millimeters));

                        tempStartPoint = new XYZ(UnitUtils.ConvertToInternalUnits(tempPoint4.X + 2, UnitTypeId.Millimeters),
                        UnitUtils.ConvertToInternalUnits(tempPoint4.Y + 2, UnitTypeId.Millimeters),
                        maxZFt);
                    }

                    result.Add(tempStartPoint);
                }

                if (elements.Count() == 2)
                {
                    double tempPointOnLineX = (tempFirstPoint.X + tempLastPoint.X)/2;
                    double tempPointOnLineY = (tempFirstPoint.Y + tempLastPoint.Y)/2;

                    double centTempPointOnLineX = UnitUtils.ConvertFromInternalUnits(tempPointOnLineX, UnitTypeId.Centimeters);

                    double centTempPointOnLineY = UnitUtils.ConvertFromInternalUnits(tempPointOnLineY, UnitTypeId.Centimeters);

                    // +0.5 cm is added on both X and Y; for example, a midpoint at (100, 40) cm
                    // becomes (100.5, 40.5) cm.
                    XYZ centresPoint = new XYZ(UnitUtils.ConvertToInternalUnits(centTempPointOnLineX + 0.5, UnitTypeId.Centimeters),
                        UnitUtils.ConvertToInternalUnits(centTempPointOnLineY + 0.5, UnitTypeId.Centimeters),
                        maxZFt);

                    result.Add(centresPoint);
                }
                else
                {
                    // The direction is in millimetres and rounded to 9 decimals, so a nearly
                    // axis-aligned segment counts as vertical or horizontal.
                    var vector = tempLastPoint2 - tempFirstPoint2;

                    double vx = Math.Round(vector.X, 9); 
                    double vy = Math.Round(vector.Y, 9);

                    int xSign = Math.Sign(vector.Normalize().X);
                    int ySign = Math.Sign(vector.Normalize().Y);

                    // Sloped segment: X moves in 0.25 mm steps in the direction of travel, and Y
                    // is read off the line. Example: from (0,0) to (1000,500) mm, the first three
                    // points sit at X 0.25, 0.5 and 0.75 mm with Y 0.125, 0.25 and 0.375 mm, and
                    // the last three at X 999.25, 999.5 and 999.75 mm.
                    if (vx != 0 && vy != 0)
                    {
                        //XX
                        for (int j = 1; j <= 3; j++)
                        {
                            double tempX = tempFirstPoint2.X + (j / (double)4) * xSign;

                            double tr1tempX = UnitUtils.ConvertToInternalUnits(tempX, UnitTypeId.Millimeters);

                            double tempY = GetLinearInterpretation(tempX, 
                                tempFirstPoint2.X, tempFirstPoint2.Y,
                                tempLastPoint2.X, tempLastPoint2.Y);

                            double tr1tempY = UnitUtils.ConvertToInternalUnits(tempY, UnitTypeId.Millimeters);

                            result.Add(new XYZ(tr1tempX,
                                tr1tempY,
                                maxZFt));
                        }
                        for (int j = 3; j >= 1; j--)
                        {
                            double tempX = tempLastPoint2.X - (j / (double)4) * xSign;

                            double tr1tempX = UnitUtils.ConvertToInternalUnits(tempX, UnitTypeId.Millimeters);

                            double tempY = GetLinearInterpretation(tempX, tempFirstPoint2.X, tempFirstPoint2.Y,
                                tempLastPoint2.X, tempLastPoint2.Y);

                            double tr1tempY = UnitUtils.ConvertToInternalUnits(tempY, UnitTypeId.Millimeters);

                            result.Add(new XYZ(tr1tempX,
                                tr1tempY,
                                maxZFt));
                        }
                    }
                    else if (vx == 0)
                    {
                        //YY
                        for (int j = 1; j <= 3; j++)
                        {
                            // Vertical segment: the same quarter-millimetre steps run along Y with
                            // X kept at the tree's X; the horizontal branch below does the same
                            // along X.
                            double tempY = tempFirstPoint2.Y + (j / (double)4) * ySign;

                            double tr1tempY = UnitUtils.ConvertToInternalUnits(tempY, UnitTypeId.Millimeters);

                            result.Add(new XYZ(tempFirstPoint.X,
                                tr1tempY,
                                maxZFt));
                        }
                        for (int j = 3; j >= 1; j--)
                        {
                            double tempY = tempLastPoint2.Y - (j / (double)4) * ySign;

                            double tr1tempY = UnitUtils.ConvertToInternalUnits(tempY, UnitTypeId.Millimeters);

                            result.Add(new XYZ(tempLastPoint.X,
                                tr1tempY,
                                maxZFt));
                        }
                    }
                    else        //YX
                    {
                        for (int j = 1; j <= 3; j++)
                        {
                            double tempX = tempFirstPoint2.X + (j / (double)4) * xSign;

                            double tr1tempX = UnitUtils.ConvertToInternalUnits(tempX, UnitTypeId.Millimeters);

                            result.Add(new XYZ(tr1tempX,
                                tempFirstPoint.Y,
                                maxZFt));
                        }
                        for (int j = 3; j >= 1; j--)
                        {
                            double tempX = tempLastPoint2.X - (j / (double)4) * xSign;

                            double tr1tempX = UnitUtils.ConvertToInternalUnits(tempX, UnitTypeId.Millimeters);

                            result.Add(new XYZ(tr1tempX,
                                tempLastPoint.Y,
                                maxZFt));
                        }
                    }
                }

                // The last segment's end point gets the end nudge.
                if (i == elements.Count() - 2)
                {
                    tempLastPoint = new XYZ(UnitUtils.ConvertToInternalUnits(tempLastPoint2.X + 3, UnitTypeId.Millimeters),
                    UnitUtils.ConvertToInternalUnits(tempLastPoint2.Y + 3, UnitTypeId.Millimeters),
                    maxZFt);

                    while (true)
                    {
                        bool isExportGroupXYZCorrupted = IsOnExportGroupLinesXYZ(doc, curElemId, tempLastPoint);
                        if (isExportGroupXYZCorrupted)
                        {
                            break;
                        }

                        XYZ tempPoint4 = new XYZ(UnitUtils.ConvertFromInternalUnits(tempLastPoint.X, UnitTypeId.Millimeters),
                            UnitUtils.ConvertFromInternalUnits(tempLastPoint.Y, UnitTypeId.Millimeters),
                            UnitUtils.ConvertFromInternalUnits(maxZFt, UnitTypeId.Millimeters));

                        tempLastPoint = new XYZ(UnitUtils.ConvertToInternalUnits(tempPoint4.X + 2, UnitTypeId.Millimeters),
                        UnitUtils.ConvertToInternalUnits(tempPoint4.Y + 2, UnitTypeId.Millimeters),
                        maxZFt);
                    }
                }

                // Every segment adds its end tree point, so each tree after the first appears
                // once.
                result.Add(tempLastPoint);
            }

            return result;
        }

        /// <summary>
        /// Returns true when checkingP is free, meaning no stored spline other than curElemId has
        /// its first or last control point exactly equal to it. Stored splines are line-category
        /// elements that carry an entity of the NewSpline schema and whose curve is a
        /// HermiteSpline. Without that schema in the document, every point counts as free.
        /// </summary>
        private static bool IsOnExportGroupLinesXYZ(Document doc, string curElemId, XYZ checkingP)
        {
            var storage = StorageUtils.GetStorageIfExist(doc, false, StorageMode.NewSpline);

            if (storage != null)
            {
                // Any element with at least one schema entity is a candidate; the schema-specific
                // test follows below.
                var allDetailCurvesList = new FilteredElementCollector(doc).OfCategory(BuiltInCategory.OST_Lines)
                    .Where(x => x.GetEntitySchemaGuids().Count() != 0);

                if (curElemId != null)
                {
                    // Leaves out the curve being rebuilt, so its old endpoints do not block it.
                    allDetailCurvesList = allDetailCurvesList.Where(x => x.UniqueId != curElemId);
                }

                allDetailCurvesList = allDetailCurvesList.Where(x => x.GetEntity(storage).Schema != null && (x.Location as LocationCurve).Curve is HermiteSpline);

                foreach (var item in allDetailCurvesList)
                {
                    CurveElement currentCurveElem = item as CurveElement;
                    var tempCurve = (currentCurveElem.Location as LocationCurve).Curve as HermiteSpline;

                    bool isVaues = XYZEquals(tempCurve.ControlPoints.First(), checkingP) ||
                        XYZEquals(tempCurve.ControlPoints.Last(), checkingP);

                    if (isVaues)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Exact component-wise equality with no tolerance, so points a rounding error apart count
        /// as different.
        /// </summary>
        public static bool XYZEquals(XYZ x1, XYZ x2) => (x1.X == x2.X) && (x1.Y == x2.Y) && (x1.Z == x2.Z);
    }
}
