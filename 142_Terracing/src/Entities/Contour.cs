/*
 * Records which closed contours lie inside which others. Each loop is wrapped in a Contour whose
 * Id is its list index. The start points of its curves are tested against every other loop. A
 * contour counts as nested only when all of its distinct points fall inside the other polygon.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using Terracing.CurveFunctions;
using Terracing.Geometry;

namespace Terracing.Entities
{
    class Contour
    {
        /// <summary>
        /// Equals the loop's index in the input list, which is what ParentId and ChilredContours
        /// store.
        /// </summary>
        int Id { get; set; } = 0;
        public CurveLoop ThisContour { get; set; } = null;
        public int ParentId { get; set; } = -1;
        public List<int> ChilredContours { get; set; } = new List<int>();
        public bool InsideAnotherContour { get; set; } = false;
        
        public Contour(int id, CurveLoop thisContour)
        {
            Id = id;
            ThisContour = thisContour;
        }

        /// <summary>
        /// With zero or one loop no tests run and every contour keeps ParentId -1. If a loop lies
        /// inside several others, ParentId ends as the last container in list order, but each
        /// container lists it as a child.
        /// </summary>
        public static List<Contour> DeterminateNestingContours(List<CurveLoop> curveLoops)
        {
            var contours = new List<Contour>();
            for(int i = 0; i < curveLoops.Count; i++) contours.Add(new Contour(i, curveLoops[i]));
            if(contours.Count > 1)
            {
                foreach(var contour in contours)
                {
                    var otherContours = contours.Where(x => !contour.Id.Equals(x.Id)).ToList();
                    // Only start points are sampled; because a closed loop shares each end with
                    // the next start, this covers every vertex once.
                    var points = contour.ThisContour.Select(x => x.GetEndPoint(0)).ToList();
                    points = CurveFunctions.CurveFunctions.DistinctPoints(points);
                    foreach (var otherContour in otherContours)
                    {
                        int count = 0;
                        foreach (var point in points)
                        {
                            if (PolygonFunctions.PointInPolygon(point, otherContour.ThisContour)) count++;
                        }
                        // If even one sampled point falls outside, the contour is not treated as
                        // inside.
                        if (count.Equals(points.Count)) 
                        { 
                            if(!otherContour.ChilredContours.Contains(contour.Id)) otherContour.ChilredContours.Add(contour.Id);
                            contour.InsideAnotherContour = true;
                            contour.ParentId = otherContour.Id;
                        }
                    } 
                }
            }
            return contours;
        }
    }
}
