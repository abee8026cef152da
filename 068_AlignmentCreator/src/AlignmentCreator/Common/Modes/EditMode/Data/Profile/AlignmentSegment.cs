/*
 * Holds one alignment segment: its curves, the base GUIDs it connects, the DirectShape drawn for
 * it, and its slope and index. It is highlightable, and it exposes itself through
 * IAlignmentElement, whose position is the element's center. GetCenterPosition instead measures
 * the midpoint along the segment's own curves.
 */
using Autodesk.Revit.DB;
using AlignmentCreator.Common.Data.Enums;
using AlignmentCreator.Common.Modes.Core;
using AlignmentCreator.Extensions;
using AlignmentCreator.Geometry.Curves;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace AlignmentCreator.Common.Modes.EditMode.Data.Profile
{
    public class AlignmentSegment : HighlightElement, IAlignmentElement
    {
        public Guid Guid;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<Guid> _baseGuids = new List<Guid>();
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<Curve> _curves = new List<Curve>();
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DirectShape _element;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double _slope = 0;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _index = 0;
        public Guid TrajectoryCurveGuid;
        public List<Guid> BaseGuids { get => _baseGuids; set => _baseGuids = value; }
        public List<Curve> Curves { get => _curves; set => _curves = value; }
        public DirectShape Element { get => _element; set => _element = value; }
        public double Slope { get => _slope; set => _slope = value; }
        public int Index { get => _index; set => _index = value; }

        public AlignmentSegment(IEnumerable<Guid> baseGuids, IEnumerable<Curve> curves)
        {
            // Each construction gets a fresh Guid, and the inputs are copied into new lists, so
            // later changes to the passed sequences do not reach this segment.
            Guid = Guid.NewGuid();
            BaseGuids = baseGuids.ToList();
            Curves = curves.ToList();
        }

        Guid IAlignmentElement.GetGuid() => Guid;

        /// <summary>
        /// Returns null while no element has been assigned.
        /// </summary>
        XYZ IAlignmentElement.GetPosition() => Element?.GetCenter();

        AlignmentElementType IAlignmentElement.GetType() => AlignmentElementType.Segment;

        DirectShape IAlignmentElement.GetElement() => Element;

        bool IAlignmentElement.IsHighlighted() => IsHighlighted;

        public XYZ GetCenterPosition()
        {
            XYZ centerPosition = null;
            try
            {
                // The curves are joined into loops, and the first non-null loop is used. The
                // helper is then asked for the point at 0.5 of that loop's length.
                CurveLoop loop = CurveFunctions.CreateCurveLoops(Curves.ToList(), false, null)?.FirstOrDefault(x => x != null);
                if (loop != null)
                    centerPosition = LineScatterIoC.CurveGeometryHelpers.GetPointAtLoopLength(loop, 0.5, true, out Curve curve);
            }
            catch (Exception ex)
            {
                ex.PrintError();
            }

            // Stays null when no loop could be formed or an exception was caught.
            return centerPosition;
        }
    }
}
