/*
 * Fits consecutive points, referred to by index into a Points collection, to either an arc or a
 * straight line, and records which points (true_index) the fit covers. A figure starts from three
 * points with NewCircle or NewLine, then GrowCircle or GrowLine tries to add each further point.
 * Any exception while reading or testing points marks the figure completed. When a new point lies
 * off the current circle, Refinement refits the whole arc and picks its middle point through a
 * series of filters based on averaged deviations. CutStart and CutEnd trim the covered points and
 * ReBuild refits them, while isСompletelyCover compares the index spans of two figures.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RentaVex
{
    internal class Figure
    {
        /// <summary>
        /// ReBuild compares this with Opt.ctrArc and Opt.ctrLine to choose between refitting an arc
        /// and only replacing the indexes.
        /// </summary>
        public string type;
        /// <summary>
        /// true_index values of the covered points in order; the first and last entries are the
        /// endpoints that Refinement and isGoodLine build on.
        /// </summary>
        public List<int> indexes;

        /// <summary>
        /// Per-point deviations from the circle chosen by Refinement, aligned with indexes; entries
        /// for the first point, the last point and the chosen middle point stay 0.
        /// </summary>
        private double[] devInPoints;

        public Circle circle;
        /// <summary>
        /// true_index of the middle point that defines the circle together with the first and last
        /// covered points.
        /// </summary>
        public int midPoint;
        private Points points;
        /// <summary>
        /// Set when reading or testing a point throws, so that growth of this figure can stop.
        /// </summary>
        public bool completed = false;


        /// <summary>
        /// Any exception from fetching the three points or building the circle ends the figure
        /// instead of propagating.
        /// </summary>
        bool NewCircle(int p0, int p1, int p2)
        {
            try
            {
                var A = points.Get(p0);
                XY B = points.Get(p1), C = points.Get(p2);
                     
                return NewCircle(A, B, C);
            }
            catch (Exception) { completed = true;  return false; }
        }
        bool NewCircle(XY p0, XY p1, XY p2)
        {
            // A candidate is accepted only when Circle reports OK and NewCircleChordCheck passes;
            // otherwise circle and indexes stay untouched.
            var new_circle = new Circle(p0, p1, p2);
            bool not_circle = new_circle.OK == false;
            if (not_circle) { return false; }
            if (!new_circle.NewCircleChordCheck())
            { return false; }

            // Points are recorded in call order, so p1 becomes the middle point.
            circle = new_circle;
            indexes.Add(p0.true_index);
            indexes.Add(p1.true_index);
            indexes.Add(p2.true_index);
            midPoint = p1.true_index;
            return true;
        }


        bool GrowCircle(int p3)
        {
            bool result = false;

            try
            {
                var D = points.Get(p3);
                result = GrowCircle(D);
            }
            catch (Exception) { completed = true; return false; }

            return result;
        }
        bool GrowCircle(XY D)
        {
            // The chord check uses only the last two covered points and D, so D can be rejected
            // before any deviation is computed.
            var new_circle = new Circle(points.Get(indexes[indexes.Count - 2]), points.Get(indexes.Last()), D);
            
            bool make_circle = new_circle.LastChordCheck() == false;
            if (make_circle) { return false; }

            // If D already lies within Opt.maxDeviation_ft of the current circle, it is appended
            // without changing circle or midPoint.
            bool isNotPointOnCircle = circle.isPointInCircle(D, Opt.maxDeviation_ft) == false;
            if (!isNotPointOnCircle) { indexes.Add(D.true_index); return true; }

            // Otherwise the whole arc including D is refitted, and D is kept only if some refitted
            // circle holds every interior point within tolerance.
            List<XY> arcPoints = new List<XY>();
            indexes.ForEach(i => arcPoints.Add(points.Get(i)));
            arcPoints.Add(D);
            return Refinement(arcPoints);
        }

        /// <summary>
        /// Each interior point is tried as the middle of a circle through the first and last
        /// points, and a candidate is dropped once any other interior point strays past
        /// Opt.maxDeviation_ft. Survivors then pass three filters, each keeping those below the
        /// average of one measure: the sum of absolute deviations, then the absolute signed sum,
        /// then the maximum deviation. A single survivor wins, and an empty stage falls back to the
        /// first entry of the previous stage. With fewer than three points no candidate exists and
        /// the method returns false.
        /// </summary>
        bool Refinement(List<XY> arcPoints)
        {
            List<(int, Circle, double[], double, double, double)> results;
            results = new List<(int, Circle, double[], double, double, double)>();
            double sumAllDevations = 0.0;
            for (int p_index = 1; p_index < arcPoints.Count - 1; p_index++) //p_index -- midPoint
            {
                var new_circle = new Circle(arcPoints[0], arcPoints[p_index], arcPoints.Last());
                bool not_circle = new_circle.OK == false;
                if (not_circle) { continue; }
                // Sized to all points so its indices match arcPoints; the endpoints and the tested
                // middle keep 0.
                double[] deviations = new double[arcPoints.Count];
                double sumAbsDeviation = 0.0, sumDeviation = 0.0, maxDeviation = 0.0;
                bool midPointNotBest = false;

                for (int j = 1; j < arcPoints.Count - 1; j++)
                {
                    if (j != p_index)
                    {
                        double deviation = new_circle.DeviationFromCircle(arcPoints[j]);
                        double absDeviation = Math.Abs(deviation);
                        if (absDeviation > Opt.maxDeviation_ft)
                        { midPointNotBest = true; break; }
                        deviations[j] = deviation;
                        sumAbsDeviation += absDeviation;
                        sumDeviation += deviation;
                        if (absDeviation > maxDeviation) maxDeviation = absDeviation;
                    }
                }
                if (!midPointNotBest)
                    results.Add((p_index, new_circle, deviations, sumAbsDeviation, Math.Abs(sumDeviation), maxDeviation));
                sumAllDevations += sumAbsDeviation;
            }
            if (results.Count == 0)
                return false;
            if (results.Count == 1)
            {
                var res_first = results.First();
                ApplyResult(res_first);
                
                return true;
            }

            // Example: if three accepted candidates have sums 2, 4 and 6, the average is 4, so
            // only the candidate with 2 passes and is applied directly.
            var avgAbsDeviation = sumAllDevations / results.Count;
            var results_dev = new List<(int, Circle, double[], double, double, double)> { };
            double sumSymmetry = 0.0;
            results.ForEach(r => { if (r.Item4 < avgAbsDeviation) { sumSymmetry += r.Item5; results_dev.Add(r); } });
            if (results_dev.Count == 0) { var result = results.First(); ApplyResult(result); return true; }
            if (results_dev.Count == 1) { var result = results_dev.First(); ApplyResult(result); return true; }

            var avgSymmetry = sumSymmetry / results_dev.Count; 
            var results_sym = new List<(int, Circle, double[], double, double, double)> { };
            double sumMaxDeviation = 0.0;
            results_dev.ForEach(r_dev => { if (r_dev.Item5 < avgSymmetry) {sumMaxDeviation += r_dev.Item6; results_sym.Add(r_dev); } });
            if (results_sym.Count == 0) { var result = results_dev.First(); ApplyResult(result); return true; }
            if (results_sym.Count == 1) { var result = results_sym.First(); ApplyResult(result); return true; }

            var avgMaxDeviation = sumMaxDeviation / results_sym.Count;
            var results_bestMaxDev = new List<(int, Circle, double[], double, double, double)> { };
            results_sym.ForEach(r_sym => { if (r_sym.Item6 < avgMaxDeviation) results_bestMaxDev.Add(r_sym); });
            if (results_bestMaxDev.Count == 0) { var result = results_sym.First(); ApplyResult(result); return true; }
            else if (results_bestMaxDev.Count == 1) { var result = results_bestMaxDev.First(); ApplyResult(result); return true; }
            
            if(results_bestMaxDev.Count == 0) results_bestMaxDev = results_sym;
            var result0 = results_bestMaxDev.First();

            // Remaining ties go to the middle closest to the centre of arcPoints, and an equal
            // distance also replaces result0, so the later candidate wins; with 7 points (centre
            // 3), candidates 2 and 4 resolve to 4.
            int standart_pt_index = arcPoints.Count / 2;
            int standart_delta = Math.Abs(result0.Item1 - standart_pt_index);
            for (int i = 0; i < results_bestMaxDev.Count; i++)
            { 
                int res_i_delta = Math.Abs(results_bestMaxDev[i].Item1 - standart_pt_index);
                if (res_i_delta > standart_delta) continue;
                result0 = results_bestMaxDev[i];
                standart_delta = res_i_delta;
            }

            ApplyResult(result0);

            return true;

            // Replaces indexes with every point in arcPoints, so a successful refit covers all
            // points passed in, including a newly grown one.
            void ApplyResult((int, Circle, double[], double, double, double) best)
            {
                circle = best.Item2;
                indexes = new List<int>();
                devInPoints = best.Item3;
                arcPoints.ForEach(p => indexes.Add(p.true_index));
                midPoint = arcPoints[best.Item1].true_index;
            }
        }

        bool NewLine(int p0, int p1, int p2)
        {
            try
            {
                var A = points.Get(p0);
                XY B = points.Get(p1), C = points.Get(p2);
                               
                return NewLine(A, B, C);

            }
            catch (Exception) { completed = true; return false; }
        }
        /// <summary>
        /// B is tested against the chord from A to C, so the middle point decides whether the three
        /// points form a line.
        /// </summary>
        bool NewLine(XY A, XY B, XY C)
        {
            bool result = true;
            bool ok = isPointInLine(A, C, B) == true;
            if (!ok)
                result = false;
            else
            {
                indexes.Add(A.true_index);
                indexes.Add(B.true_index);
                indexes.Add(C.true_index);
            }
            return result;
        }

        bool GrowLine(int p3)
        {
            bool result = false;
            try
            {
                var D = points.Get(p3);
                result = GrowLine(D);
            }
            catch (Exception) { completed = true; return false; }
            
            return result;
        }
        bool GrowLine(XY D)
        {
            var result = true;

            // D is appended only if it lies near every line drawn from the first point through
            // each interior point.
            var newPointOnLine = isGoodLine(D);

            
            if (!newPointOnLine) result = false;
            else indexes.Add(D.true_index);
            
            return result;
        }


        /// <summary>
        /// The cross product of (end - start) and (testPoint - start), divided by the chord length,
        /// is the signed perpendicular distance of testPoint from the line; for start (0,0), end
        /// (10,0) and testPoint (5,0.3) this gives 3/10 = 0.3, which is then compared with
        /// Opt.maxDeviation_ft.
        /// </summary>
        private bool isPointInLine(XY start, XY end, XY testPoint)
        {
            var res = (end.X - start.X) * (testPoint.Y - start.Y) - (end.Y - start.Y) * (testPoint.X - start.X);
            var length = Math.Sqrt(Math.Pow(start.X - end.X, 2) + Math.Pow(start.Y - end.Y, 2));
            var deviation = res / length;
            var inline = Math.Abs(deviation) > Opt.maxDeviation_ft;
            if (!inline)
                return true;
            return false;
        }

        private bool isGoodLine(XY newPoint)
        {
            var hg = true;

            // The last covered point is never used as a direction; with fewer than three indexes
            // no line is tested and the result is true.
            for (int i = 1; i < indexes.Count - 1; i++)
            {
                var result = isPointInLine(points.Get(indexes[0]), points.Get(indexes[i]), newPoint) == true;
                if (!result)
                {
                    hg = false;
                    break;
                }
            }
            return hg;
        }

        /// <summary>
        /// True only when testFig's first and last indexes both appear here and the first comes
        /// earlier: indexes 3,4,5,6 cover a figure 4..6 but not 6..4 or 2..5.
        /// </summary>
        public bool isСompletelyCover(Figure testFig)
        {
            int i_2_L0 = -1, i_0_1 = -1, imx = 0;

            i_2_L0 = indexes.IndexOf(testFig.indexes.Last());
            if (i_2_L0 == -1)
                imx = 0;
            else
            {

                i_0_1 = indexes.IndexOf(testFig.indexes[0]);
                if (i_0_1 == -1)
                    imx = 0;
                else if (i_0_1 < i_2_L0)
                    imx = 1;
            }

            if (imx == 0)
                return false;
            else
                return true;
        }

        /// <summary>
        /// Keeps entries from position to the end, dropping the earlier ones, then refits.
        /// </summary>
        public void CutStart(int position)
        {
            List<int> newIndexes = new List<int>();
            for (int i = position; i < indexes.Count; i++)
            {
                newIndexes.Add(indexes[i]);
            }
            ReBuild(newIndexes);
        }

        /// <summary>
        /// Keeps entries 0 through position inclusive, so position must be a valid index.
        /// </summary>
        public void CutEnd(int position)
        {
            List<int> newIndexes = new List<int>();
            for (int i = 0; i <= position; i++)
            {
                newIndexes.Add(indexes[i]);
            }
            ReBuild(newIndexes);
        }

        public void ReBuild(List<int> newIndexes = null)
        {

            // For arcs the kept points are refitted; if Refinement finds no acceptable circle,
            // circle, indexes and midPoint keep their previous values.
            if (type == Opt.ctrArc)
            {
                bool isCutted = newIndexes != null;
                var arcPoints = new List<XY>();
                if (isCutted)
                    newIndexes.ForEach(i => arcPoints.Add(points.Get(i)));
                else
                    indexes.ForEach(i => arcPoints.Add(points.Get(i)));
                if (Refinement(arcPoints) == false)
                { }

            }
            else if (type == Opt.ctrLine)
            {
                // Lines need no refit, so the kept indexes are taken as they are.
                indexes = newIndexes;
            }
            else return;

        }
    }
}
