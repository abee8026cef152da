/*
 * Cuts openings into a railing's host along the railing's path. Create reads the document and its
 * short-curve tolerance from the railing, sorts the path into a loop and splits a closed loop into
 * pieces. Each piece is offset twice to form a band. The band's two edges, joined by end lines
 * when the piece is open, become the outline of a new opening on the host. Each opening is then
 * nudged and moved back around a regeneration.
 */
namespace PasteCurb.Entities.CurbCreatorNS.OpeningCreatorNS
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Common.DTOClasses;
    using JetBrains.Annotations;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Architecture;
    using Utils.GeomUtilsNS;

    /// <summary>
    ///     Создаёт Opening для заданного Railing
    /// </summary>
    public class OpeningCreator : IOpeningCreator
    {
        private const double OneMmInFoot = 1.0 / 304.8;

        /// <summary>
        /// Distance of the inner band edge from the path. The outer edge sits at the caller's
        /// offset plus twenty times this value.
        /// </summary>
        private readonly double openingOffset = Tolerance.CurbBaseOffset;

        private Document myDoc;

        /// <summary>
        ///     Мнимальная длинна кривой для которой можно ещё создавать Opening
        /// </summary>
        private double mySafeCurveLength;

        public OpeningCreator()
        {
        }

        public IList<Element> Create([NotNull] Railing railing, double offset)
        {
            myDoc = railing.Document;
            // Caches ShortCurveTolerance, which the split of a closed loop uses. This public
            // Create must set both fields before the private Create runs, because that method
            // relies on them.
            mySafeCurveLength = myDoc.Application.ShortCurveTolerance;
            var curveLoop = GetSortedCurvesWithoutReversing(railing);
            return Create(curveLoop, offset, railing.HostId);
        }

        [NotNull]
        private CurveLoop GetSortedCurvesWithoutReversing([NotNull] Railing railingElement)
        {
            var path = railingElement.GetPath();
            var sortedCurves = GeomUtils.SortCurvesWithoutReversing(path);
            return CurveLoop.Create(sortedCurves);
        }

        private IList<Element> Create(CurveLoop curveLoop, double offset, ElementId hostId)
        {
            var create = new List<Element>();

            var curveLoops = SplitCurveLoopIfNecessary(curveLoop);
            for(int i = 0; i < curveLoops.Count; i++)
            {
                var cl = curveLoops[i];
                // Both offsets use the same normal, so both copies lie on the same side of the
                // path in the horizontal plane. With offset 0.5 the edges sit at openingOffset and
                // at 0.5 + 20 × openingOffset.
                var cl1 = CurveLoop.CreateViaOffset(cl, openingOffset, XYZ.BasisZ.Negate());
                var loop2 = CurveLoop.CreateViaOffset(cl, offset + 20 * openingOffset, XYZ.BasisZ.Negate());
                var curveArr = new CurveArray();
                cl1.ToList().ForEach(curveArr.Append);
                loop2.ToList().ForEach(curveArr.Append);
                // An open piece yields two separate polylines. Lines between their first start
                // points and between their last end points close the band, while a closed piece
                // already gives two closed loops.
                if(cl.IsOpen())
                {
                    var line1 = Line.CreateBound(cl1.ToList().First().GetEndPoint(0), loop2.ToList().First().GetEndPoint(0));
                    var line2 = Line.CreateBound(cl1.ToList().Last().GetEndPoint(1), loop2.ToList().Last().GetEndPoint(1));
                    curveArr.Append(line1);
                    curveArr.Append(line2);
                }

                // Each piece produces its own opening on the element named by the railing's
                // HostId.
                var opening = myDoc.Create.NewOpening(myDoc.GetElement(hostId), curveArr, false);
                create.Add(opening);
                RunStupidRegenerationToFixError(opening);
            }

            return create;
        }

        private IList<CurveLoop> SplitCurveLoopIfNecessary(CurveLoop curveLoop)
        {
            // Only closed loops are split, and an open loop is kept whole as a one-item list.
            if(!curveLoop.IsOpen())
            {
                return GeomUtils.SplitCurveLoop(curveLoop, mySafeCurveLength);
            }

            var lst = new List<CurveLoop> {curveLoop};
            return lst;
        }

        private static void RunStupidRegenerationToFixError(Opening opening)
        {
            var doc = opening.Document;
            // Moves the opening 0.1 along X, regenerates the document and moves it back by the
            // same amount. Its net position is unchanged, and its geometry is recomputed in
            // between.
            ElementTransformUtils.MoveElement(doc, opening.Id, 0.1 * XYZ.BasisX);
            doc.Regenerate();
            ElementTransformUtils.MoveElement(doc, opening.Id, -0.1 * XYZ.BasisX);
        }

        /// <summary>
        ///     укорачивает первую и последнюю кривые контура на 1 мм, а слишком короткие из них удаляет
        /// </summary>
        [UsedImplicitly]
        private CurveLoop FixOpensExceptionOpeningCreationWhenOpeningContainsSmallLine(CurveLoop cl)
        {
            var list = cl.ToList();
            // The first and last curves must be lines, because each is cast with as Line and then
            // used directly.
            var first = list.First() as Line;
            // A line no longer than ShortCurveTolerance plus one millimetre would be too short
            // after trimming, so it is dropped instead.
            if(first.Length < myDoc.Application.ShortCurveTolerance + OneMmInFoot)
            {
                list.RemoveAt(0);
            }
            else
            {
                list[0] = Line.CreateBound(first.GetEndPoint(0) + first.Direction * 1.0 / 304.8,
                    first.GetEndPoint(1));
            }

            var last = list.Last() as Line;
            if(last.Length < myDoc.Application.ShortCurveTolerance + OneMmInFoot)
            {
                list.RemoveAt(list.Count - 1);
            }
            else
            {
                // Keeps the start point and puts the end at start plus the normalized direction
                // times the length minus one millimetre. This pulls the end back by one
                // millimetre.
                list[list.Count - 1] = Line.CreateBound(last.GetEndPoint(0),
                    last.GetEndPoint(0)
                    + last.Direction.Normalize()
                    * (last.Length - OneMmInFoot));
            }

            return CurveLoop.Create(list);
        }
    }
}
