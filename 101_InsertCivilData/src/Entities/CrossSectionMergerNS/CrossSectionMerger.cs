/*
 * Joins open cross-section outlines that meet end to end into longer outlines and passes closed
 * ones through unchanged. Merge splits the input on IsClosedFromNodeAttribute. It then repeatedly
 * takes an unprocessed open section as a seed and grows its curve list at both ends with same-side
 * sections whose start or end point lies within 0.00001 of the chain's ends, reversing any piece
 * that runs against the chain. Each absorbed section is removed from the shared set, so it is used
 * only once. Results that fail IsValid are dropped.
 */
using Autodesk.Revit.DB;
using InsertCivilData.Entities.CivilElements.RoadwayNS;
using System.Collections.Generic;
using System.Linq;

namespace InsertCivilData.Entities.CrossSectionMergerNS
{
    internal class CrossSectionMerger : ICrossSectionMerger
    {
        public CrossSectionMerger()
        {
        }

        /// <summary>
        /// Closed sections come first in their input order, then the merged open ones; an empty
        /// input gives an empty list.
        /// </summary>
        public IList<RoadwayCrossSection> Merge(IList<RoadwayCrossSection> crossSections)
        {
            var (closedSections, openedSections) = SortSections(crossSections);
            var mergedSections = MergeOpenSections(openedSections);
            return closedSections.Concat(mergedSections).ToList();
        }

        private (IList<RoadwayCrossSection>, IList<RoadwayCrossSection>) SortSections(IList<RoadwayCrossSection> crossSections)
        {
            var closedSections = new List<RoadwayCrossSection>();
            var openSections = new List<RoadwayCrossSection>();
            foreach (var section in crossSections)
                (section.IsClosedFromNodeAttribute ? closedSections : openSections).Add(section);
            return (closedSections, openSections);
        }

        private IList<RoadwayCrossSection> MergeOpenSections(IList<RoadwayCrossSection> openedSections)
        {
            var mergedSections = new List<RoadwayCrossSection>();
            // Entries that are equal under the type's own equality collapse into one here.
            var hashSet = new HashSet<RoadwayCrossSection>(openedSections);
            while (hashSet.Any())
            {
                // The seed is whatever the set enumerates first, and it is removed before merging
                // so it cannot match itself.
                var curSection = hashSet.First();
                hashSet.Remove(curSection);
                // The shared set is passed in so that sections absorbed into this chain are
                // removed from it too; without that they would seed chains again and the loop
                // could produce duplicates.
                var merged = MergeOpenSectionsBySection(curSection, hashSet);
                // Any result failing IsValid is discarded, whether or not it was merged.
                if (merged.IsValid)
                    mergedSections.Add(merged);
            }
            return mergedSections;
        }

        private RoadwayCrossSection MergeOpenSectionsBySection(RoadwayCrossSection curSection, HashSet<RoadwayCrossSection> hashSet)
        {
            var curveLoop = curSection.CurveLoop.ToList();
            // Only same-side candidates are considered. This is a separate copy, so every removal
            // below is made in both sets to keep them in step.
            var curSectionSameSide = hashSet.Where(x => x.Side.Equals(curSection.Side)).ToHashSet();
            bool isMerged = false;
            RoadwayCrossSection other;
            // Four joins are tried in fixed priority: a candidate starting at the chain end is
            // appended as is; one ending there is appended reversed; one ending at the chain start
            // is prepended as is; one starting there is prepended reversed. Each success removes
            // one candidate and restarts the checks, so there are at most as many passes as
            // candidates.
            while (true)
            {
                // This is recomputed on every pass because the chain's end moves as pieces are
                // appended.
                var lastPoint = curveLoop.Last().GetEndPoint(1);
                other = curSectionSameSide.FirstOrDefault(x => IsFirstPointClose(x, lastPoint));
                if (other != null)
                {
                    hashSet.Remove(other);
                    curSectionSameSide.Remove(other);
                    curveLoop.AddRange(other.CurveLoop.ToList());
                    isMerged = true;
                }
                else
                {
                    other = curSectionSameSide.FirstOrDefault(x => IsLastPointClose(x, lastPoint));
                    if (other != null)
                    {
                        hashSet.Remove(other);
                        curSectionSameSide.Remove(other);
                        // For example, if the chain ends at P and the candidate runs Q→P,
                        // reversing it gives P→Q, so the curves stay continuous.
                        curveLoop.AddRange(ReverseCurveLoop(other.CurveLoop));
                        isMerged = true;
                    }
                    else
                    {
                        // The chain's start is tested only when no candidate meets its end.
                        var firstPoint = curveLoop.First().GetEndPoint(0);
                        other = curSectionSameSide.FirstOrDefault(x => IsLastPointClose(x, firstPoint));
                        if (other != null)
                        {
                            hashSet.Remove(other);
                            curSectionSameSide.Remove(other);
                            var list = other.CurveLoop.ToList();
                            list.AddRange(curveLoop);
                            curveLoop = list;
                            isMerged = true;
                        }
                        else
                        {
                            other = curSectionSameSide.FirstOrDefault(x => IsFirstPointClose(x, firstPoint));
                            if (other != null)
                            {
                                hashSet.Remove(other);
                                curSectionSameSide.Remove(other);
                                var list = ReverseCurveLoop(other.CurveLoop).ToList();
                                list.AddRange(curveLoop);
                                curveLoop = list;
                                isMerged = true;
                            }
                            else { break; }
                        }
                    }
                }
            }
            // A new section is built only if something was joined, and it takes Side and Station
            // from the seed; otherwise the seed object itself is returned.
            return isMerged ? new RoadwayCrossSection(curveLoop, curSection.Side, curSection.Station) : curSection;
        }

        /// <summary>
        /// Reverses both the curve order and each curve's direction: A(p0→p1), B(p1→p2) becomes
        /// B'(p2→p1), A'(p1→p0).
        /// </summary>
        private IList<Curve> ReverseCurveLoop(CurveLoop curveLoop)
        {
            return curveLoop.Reverse().Select(s => s.CreateReversed()).ToList();
        }

        /// <summary>
        /// This reads the end of the last curve, so for a multi-curve outline it tests the
        /// outline's final end point.
        /// </summary>
        bool IsLastPointClose(RoadwayCrossSection crossSection, XYZ lastPoint)
        {
            // The tolerance of 0.00001 is in Revit's internal length units.
            return crossSection.CurveLoop.Last().GetEndPoint(1).DistanceTo(lastPoint) < 0.00001;
        }

        /// <summary>
        /// Despite its parameter name, this tests a candidate's start point and is used for both
        /// chain ends.
        /// </summary>
        bool IsFirstPointClose(RoadwayCrossSection crossSection, XYZ lastPoint)
        {
            return crossSection.CurveLoop.First().GetEndPoint(0).DistanceTo(lastPoint) < 0.00001;
        }
    }
}
