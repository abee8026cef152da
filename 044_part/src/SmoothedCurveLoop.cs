/*
 * Wraps a Revit CurveLoop, appending its curves to itself and building a sampler per curve, a
 * de-duplicated endpoint list and one FittedCurve standing for the whole loop. The constructor
 * does all of this work. An empty loop only sets ErrorMessage and leaves IsValid false.
 * PointAtLength maps a length, or a 0–1 fraction, onto the segment whose OrderedLengths range
 * holds it. ProjectPoint picks the nearest segment and can store it in ActiveCurve, which
 * ComputeFrame sets and then reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

/// <summary>
/// CurveLoop에 대해 Index, Margin, Split, Spline가 추가된 커브 클래스 입니다.
/// </summary>
internal sealed class SmoothedCurveLoop : CurveLoop
{
    public CurveLoop SourceLoop;

    /// <summary>
    /// Error 원인
    /// </summary>
    public string ErrorMessage = string.Empty;

    public bool IsValid = false;

    /// <summary>
    /// CurveLoop의 길이 입니다.
    /// </summary>
    public double TotalLength = 0;

    /// <summary>
    /// CurveSampler의 리스트 입니다.
    /// </summary>
    public IList<CurveSampler> Segments = new List<CurveSampler>();

    /// <summary>
    /// 커브의 끝과 끝점의 리스트 입니다.
    /// </summary>
    public IList<XYZ> Points = new List<XYZ>();

    /// <summary>
    /// 커브의 각각의 길이가 CurveLoop에서 차지하는 비율 입니다.
    /// </summary>
    public IList<double> Parameters = new List<double>();

    public Curve ActiveCurve;

    /// <summary>
    /// CurveLoop을 하나로 근사한 커브입니다.
    /// </summary>
    public Curve FittedCurve;

    /// <summary>
    /// 컨스트럭터 입니다.
    /// </summary>
    public SmoothedCurveLoop(CurveLoop @as)
    {
        // An empty loop throws nothing; every list stays empty and FittedCurve stays null.
        if (!@as.Any())
        {
            this.ErrorMessage = "CurveLoop이 정의되어 있지 않습니다.";
            this.IsValid = false;
        }
        else
        {
            this.IsValid = true;
            this.SourceLoop = @as;
            this.TotalLength = @as.GetExactLength();

            foreach (var @is in @as)
            {
                this.Append(@is);
            }

            // The running value is passed into each sampler and its result is fed to the next, so
            // each segment continues from the one before and the loop's curve order matters.
            double on = 0;
            foreach (var @is in @as)
            {
                CurveSampler @in = new CurveSampler(@is);
                on = @in.ComputeExtendedParameter(on);
                this.Segments.Add(@in);
            }

            foreach (var @is in @as)
            {
                this.Points.Add(@is.GetEndPoint(0));
                this.Points.Add(@is.GetEndPoint(1));
            }

            // Each joint between adjacent curves was added twice. The list is reduced with a
            // rounding argument of 9, so nearly equal joint points can count as one.
            this.Points = this.Points.DistinctRoundedIList(9);

            if (this.Segments.Count.Equals(1))
            {
                this.FittedCurve = this.Segments.First().BaseCurve.FlattenToZero();
                return;
            }

            // The branch is chosen only by comparing each segment's type name with "ic".
            if (this.Segments.All(x => x.BaseCurve.GetType().Name.Equals("ic")))
            {
                var by = this.Segments.Select(x => x.BaseCurve as Line).ToList();

                // Equals(0) is an exact test, so even a tiny Z component sends the loop on to the
                // spline fit.
                if (by.All(xx => xx.Direction.Z.Equals(0)))
                {
                    this.FittedCurve = Line.CreateBound(by.First().GetEndPoint(0), by.Last().GetEndPoint(1));
                    return;
                }
            }

            try
            {
                var bd = new List<XYZ>();

                foreach (var @az in this.Segments)
                {

                    var @do = new List<XYZ>();
                    if (this.Segments.Any(x => !x.BaseCurve.GetType().Name.Equals("ic")))
                    {
                        // The three ranges are divided by 10000, de-duplicated and sorted, which
                        // leaves 10000 normalized parameters from 0 to 0.9999 in steps of 0.0001.
                        // They are used for every segment once any segment is not "ic".
                        var @if = Enumerable.Range(0, 1000).Select(x => ((double)x)).ToList();

                        var @aw = Enumerable.Range(0, 10000).Select(x => ((double)x)).ToList();

                        @if.AddRange(@aw);
                        @if.AddRange(@aw.Select(xx => xx).Reverse());

                        @if = @if.Select(x => x / 10000).Distinct().OrderBy(c => c).ToList();

                        @do.AddRange(@if.Select(x => @az.BaseCurve.Evaluate(x, true)).ToList());
                    }

                    @do.AddRange(@az.BaseCurve.Tessellate());

                    // Sorting by projected parameter interleaves the dense samples with the
                    // tessellation points in curve order.
                    @do = @do.OrderBy(x => @az.BaseCurve.Project(x).Parameter).ToList();

                    bd.AddRange(@do);
                }

                bd = GeometryHelper2.RemoveClosePoints(bd, 0.0001);

                // If any step throws, FittedCurve stays null while IsValid remains true.
                this.FittedCurve = HermiteSpline.Create(bd, false);
            }
            catch (Exception)
            {
            }
        }
    }


    /// <summary>
    /// When by is true, the input is a fraction: 0.25 on a 40-long loop becomes 10. Null is
    /// returned when no segment's OrderedLengths range contains the length. Example: a segment
    /// spans lengths 10 to 30 with ApproximateLength 20 and parameters 0 to 2. Then on is 10 per
    /// parameter unit, length 15 gives an offset of 0.5, and the point is evaluated at raw
    /// parameter 0.5.
    /// </summary>
    public XYZ PointAtLength(double @as, bool by)
    {
        double @if = @as;

        Autodesk.Revit.DB.XYZ @in = null;

        if (by)
        {
            @if = this.Remap(@if, 0, 1, 0, this.TotalLength);
        }

        var @do = this.Segments.Where(xx => xx.OrderedLengths.Min() <= @if && xx.OrderedLengths.Max() >= @if).FirstOrDefault();

        if (@do == null)
        {
            return @in;
        }

        var @is = @do.Parameters.Last() - @do.Parameters.First();

        var on = @do.BaseCurve.ApproximateLength / @is;

        var @or = (@if - @do.OrderedLengths.First()) / on;

        var add = @do.Parameters.First() + @or;

        @in = @do.BaseCurve.Evaluate(add, false);

        return @in;
    }

    private double Remap(double @as, double by, double @do, double @if, double @in)
    {
        // Linear map from the range by–@do onto @if–@in. For example, 0.5 from 0–1 onto 0–40 gives
        // 20.
        return (@as - by) / (@do - by) * (@in - @if) + @if;
    }

    /// <summary>
    /// Keeps the result with the smallest Distance over all segments. If no segment projects, the
    /// default tuple makes the result null. ActiveCurve is updated only when by is true.
    /// </summary>
    public IntersectionResult ProjectPoint(XYZ @as, bool by)
    {
        var @do = new List<(IntersectionResult, Curve)> { };

        foreach (var by2 in this.Segments)
        {
            var @is = by2.BaseCurve.Project(@as);

            if (@is != null)
            {
                @do.Add((@is, by2.BaseCurve));
            }
        }

        var @if = @do.OrderBy(x => x.Item1.Distance).FirstOrDefault();

        if (by)
        {
            this.ActiveCurve = @if.Item2;
        }

        return @if.Item1;
    }

    public XYZ PointByIndex(int @as)
    {
        return this.Points[@as];
    }

    public double ParameterAt(int @as)
    {
        return this.Parameters[@as];
    }

    /// <summary>
    /// ActiveCurve must come from the projection just above. Each basis vector is scaled to unit
    /// length but not made orthogonal.
    /// </summary>
    public Transform ComputeFrame(XYZ @as)
    {
        var by = this.ProjectPoint(@as, true);

        Transform @do = this.ActiveCurve.ComputeDerivatives(by.Parameter, false);

        @do.BasisX = @do.BasisX.Normalize();
        @do.BasisY = @do.BasisY.Normalize();
        @do.BasisZ = @do.BasisZ.Normalize();

        return @do;
    }
}
