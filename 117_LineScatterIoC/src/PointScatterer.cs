/*
 * Computes placement points along a path loop, either evenly spaced or randomly spread. Positions
 * are chosen as normalized factors from 0 to 1 of the loop length and turned into points by
 * CurveGeometryHelpers.GetPointAtLoopLength. Factors that give no point are skipped, so the list
 * can be shorter than planned. Regular mode can also anchor the spacing on an existing family
 * instance, or fit a whole number of gaps to the path length.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ScatterOptions;
namespace LineScatterIoC; // the line scatter tool's own classes: other parts hold global classes of the same names

internal static class PointScatterer
{
    /// <summary>
    /// Shared by all calls, so successive random scatters draw different sequences.
    /// </summary>
    private static Random NumbersGenerator = new Random();

    public static List<XYZ> ScatterPoints(Document doc,
        ArrayOptions x)
    {
        var RESULT = new List<XYZ>();
        // Modes other than Regular and Random give an empty list.
        if (x.PlacementMethod.Equals(
                ScatterMode.Regular
            )
           )
        {
            RESULT = GetPoints_Regular(
                x
            );
        }
        else if (x.PlacementMethod.Equals(
                     ScatterMode.Random
                 )
                )
        {
            RESULT = GetPoints_Random(
                x
            );
        }

        return RESULT;
    }

    private static List<XYZ> GetPoints_Random(
        ArrayOptions x)
    {
        var points = new List<XYZ>();
        var Count = x.GetItemCount();
        if (CollectionHelper.HasItems(points)
            && x.KeepRelatedPosition)
        {
            if (x.GetFamilyInstance()?.IsValidObject == true)
            {
                Count--;
            }
        }

        var Index = 0;
        while (Index < Count)
        {
            // Each point falls at a random spot inside its own equal slice of the loop: with Count
            // 4, Index 2 and a draw of 0.3, the factor is 2.3 / 4 = 0.575, inside the slice from
            // 0.5 to 0.75. A Count of zero or less gives no points.
            var factorDistance =
                Convert.ToDouble(Index + NumbersGenerator.NextDouble()) / Convert.ToDouble(
                    Count
                );
            var position = CurveGeometryHelpers.GetPointAtLoopLength(
                x.GetPathLoop(),

                factorDistance,

                true,

                out _
            );
            if (position != null)
            {
                points.Add(position);
            }

            Index++;
        }

        return points;
    }

    private static List<XYZ> GetPoints_Regular(
        ArrayOptions x)
    {
        // A copy is flipped, so the caller's path loop keeps its direction.
        var loop = CurveLoop.CreateViaCopy(
            x.GetPathLoop()
        );
        if (x.FlipDirection)
        {
            loop?.Flip();
        }

        var target = new List<XYZ>();

        var pathLength = loop.GetExactLength();


        if (!x.AdaptToPathLength)
        {
            // Spacing as a fraction of the loop length: a loop of length 10 with spacing 3 gives
            // 0.3, so the plain walk yields factors 0, 0.3, 0.6 and 0.9.
            var interval = (double)x.DistanceBetweenItems / pathLength;
            // Anchoring applies only when KeepRelatedPosition is set and the options still hold a
            // valid family instance.
            var keepPosition = x.KeepRelatedPosition
                               && x?.GetFamilyInstance()?.IsValidObject == true;

            if (!keepPosition)
            {
                var factor_Min = 0.0;
                // The bound is inclusive, so a factor landing exactly on 1.0 adds the loop end;
                // accumulated rounding decides whether it gets there.
                while (factor_Min <= 1.0)
                {
                    var position = CurveGeometryHelpers.GetPointAtLoopLength(
                        loop,

                        factor_Min,

                        true,

                        out _
                    );
                    if (position != null)
                    {
                        target.Add(

                            position
                        );
                    }

                    factor_Min += interval;
                }
            }
            else
            {
                try
                {
                    // The anchor is the middle of the instance's bounding box in model
                    // coordinates, taken through the box transform and moved to the Z of the
                    // loop's first curve start before it is projected onto the loop.
                    var bBox = x.GetFamilyInstance().get_BoundingBox(
                        null
                    );
                    var point = GeometryExtensions.WithZ(
                        bBox
                            .Transform.OfPoint(
                                bBox.Min
                            )
                            .Add(
                                bBox.Transform.OfPoint(
                                    bBox.Max
                                )
                            )
                            .Multiply(
                                0.5
                            ),

                        loop.FirstOrDefault()!.GetEndPoint(
                            0
                        )
                        .Z
                    );

                    var projection = CurveGeometryHelpers.ProjectPointOnLoop(
                        loop,

                        point,

                        true,

                        out var position_Parameter
                    );
                    // When the projection finds no point, this branch adds nothing.
                    if (projection.Item1 != null)
                    {
                        var factor_Min = CurveGeometryHelpers.GetNormalizedParameter(
                            loop,

                            position_Parameter
                        );


                        // From the anchor factor, the walk steps back by whole intervals while it
                        // stays at or above 0, then forward while it stays at or below 1; the
                        // anchor itself is not added. With anchor 0.5 and interval 0.3, the
                        // factors are 0.2 and then 0.8.
                        while (factor_Min - interval >= 0.0)
                        {
                            factor_Min -= interval;

                            var position = CurveGeometryHelpers.GetPointAtLoopLength(
                                loop,

                                factor_Min,

                                true,

                                out _
                            );
                            if (position != null)
                            {
                                target.Add(

                                    position
                                );
                            }
                        }

                        var factor_Max = CurveGeometryHelpers.GetNormalizedParameter(
                            loop,

                            position_Parameter
                        );

                        while (factor_Max + interval <= 1.0)
                        {
                            factor_Max += interval;


                            var position = CurveGeometryHelpers.GetPointAtLoopLength(
                                loop,

                                factor_Max,

                                true,

                                out _
                            );
                            if (position != null)
                            {
                                target.Add(

                                    position
                                );
                            }
                        }
                    }
                }
                catch
                {
                    // Any exception during anchoring falls back to the plain walk from 0, but with
                    // an exclusive bound, so factor 1.0 is never added here; points added before
                    // the failure stay in the list.
                    var factor_Min = 0.0;
                    while (factor_Min < 1.0)
                    {
                        var position = CurveGeometryHelpers.GetPointAtLoopLength(
                            loop,

                            factor_Min,

                            true,

                            out _
                        );
                        if (position != null)
                        {
                            target.Add(

                                position
                            );
                        }

                        factor_Min += interval;
                    }
                }
            }
        }
        else
        {
            // Adapt mode fits a whole number of gaps: a length of 10 with spacing 3 gives 3 gaps,
            // an actual spacing of about 3.33. A path shorter than one spacing gets a single point
            // at its middle.
            var pointsCount = Math.Truncate(pathLength / x.DistanceBetweenItems);
            if (pointsCount < 1)
            {
                var point = CurveGeometryHelpers.GetPointAtLoopLength(loop, 0.5, true, out _);

                if (point != null)
                {
                    target.Add(
                        point
                    );
                }

                return target;
            }

            var count = pointsCount;
            // On a closed loop, factor 1 meets factor 0, so the last index is dropped: the example
            // gives factors 0, 1/3, 2/3 and 1 on an open path but only the first three on a closed
            // one.
            if (!loop.IsOpen())
            {
                count = pointsCount - 1;
            }


            var index = 0;
            while (index <= count)
            {
                var factor = Convert.ToDouble(index) / Convert.ToDouble(pointsCount);

                var position = CurveGeometryHelpers.GetPointAtLoopLength(
                    loop,

                    factor,

                    true,

                    out _
                );

                if (position != null)
                {
                    target.Add(

                        position
                    );
                }

                index++;
            }
        }

        return target;
    }
}
