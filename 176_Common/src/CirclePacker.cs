/*
 * Keeps a random generator and a Bounds box that starts as BoundingBoxElement.Empty and can be set
 * only from inside the class; CircleSample is a mutable centre-and-radius record, and
 * CircleSumHolder pairs a list of samples with a total taken over them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DisperseElementsNew.Common.Geometry.PointsPlacement.CirclePacking;

internal sealed partial class CirclePacker
{
    private readonly Random _random;

    public CirclePacker()
    {
        _random = new Random();
        Bounds = BoundingBoxElement.Empty;
    }

    public BoundingBoxElement Bounds { get; private set; }

    internal sealed class CircleSample
    {
        public double X;
        public double Y;
        public double Radius;
    }

    private sealed partial class CircleSumHolder
    {
        private readonly List<CircleSample> _circles = new List<CircleSample>();
        private readonly double _total = 0d;

        public CircleSumHolder(List<CircleSample> circles)
        {
            _circles = circles;
            // Summed once here; _total is readonly, so later edits to the stored list do not
            // change it.
            _total = circles.Sum(SumSelector);
        }
    }
}
