using Autodesk.Revit.DB;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using AI.RevitFloorIsogypsumGenerator.Utils.Extensions;

namespace AI.RevitFloorIsogypsumGenerator.Entities.Isogypsums;

/// <summary>Represents IsogypsumTriangleSections closed loop</summary>
public class IsogypsumTriangleSectionLoop: IEnumerable<IsogypsumTriangleSection>
{
    /// <summary>Represents list of IsogypsumTriangleSection</summary>
    private readonly List<IsogypsumTriangleSection> sections = new();

    /// <summary>Represent minimal tessellation length</summary>
    private readonly double minimalTessellationLength = UnitUtils.ConvertToInternalUnits(0.8, UnitTypeId.Millimeters);
    
    /// <summary>Initializes a new instance of an IsogypsumTriangleSections closed loop.</summary>
    /// <param name="startSection">Represent a start section of IsogypsumTriangleSections closed loop</param>
    public IsogypsumTriangleSectionLoop(IsogypsumTriangleSection startSection)
    {
        sections.Add(startSection);
    }
    
    /// <summary>Initializes a new instance of an IsogypsumTriangleSections closed loop.</summary>
    /// <param name="sections">A collection of IsogypsumTriangleSections</param>
    private IsogypsumTriangleSectionLoop(List<IsogypsumTriangleSection> sections)
    {
        this.sections = sections;
    }
    
    /// <summary>Represent a start point of IsogypsumTriangleSections closed loop</summary>
    public XYZ StartPoint => sections[0].StartPoint;

    /// <summary>Presents an end point of IsogypsumTriangleSections closed loop</summary>
    public XYZ EndPoint => sections[^1].EndPoint;

    /// <summary>Represent the process of Isogypsums creation based on the Triangles sections sections</summary>
    /// <param name="applicationShortCurveTolerance">Represent application short curve tolerance</param>
    /// <param name="tessellationLength">Represent tessellation edge length</param>
    /// <returns>Isogypsum curve</returns>
    public IEnumerable<Curve> CreateIsogypsums(double applicationShortCurveTolerance, double tessellationLength)
    {
        // The spline always starts at the first section's start point; the end point is held back
        // and appended once after filtering so it is never dropped as a near duplicate.
        List<XYZ> points = new List<XYZ> {sections[0].StartPoint};
        XYZ lastPoint = sections[^1].EndPoint;

        // Each section enumerates its own points, so joints between sections repeat; points closer
        // than the short curve tolerance to the previous kept point or to the final end point are
        // skipped, since such short spans give spline segments the application cannot accept.
        foreach (XYZ deformedTriangleSectionPoint in sections.SelectMany(section => section))
        {
            bool difference = deformedTriangleSectionPoint.DistanceTo(points[^1]).IsMoreThan(applicationShortCurveTolerance) &&
                              deformedTriangleSectionPoint.DistanceTo(lastPoint).IsMoreThan(applicationShortCurveTolerance);
            if (difference)
            {
                points.Add(deformedTriangleSectionPoint);
            }
        }

        // True when the last kept point is farther than the tolerance from the end point, so the
        // end point still has to be appended; when the two lie within tolerance, the kept point
        // stands in for the end.
        bool isLoopClosed = lastPoint.DistanceTo(points[^1]).IsMoreThan(applicationShortCurveTolerance);
        if (isLoopClosed)
        {
            points.Add(lastPoint);
        }

        // A spline needs at least two points; a loop that collapses to one point yields no curves.
        if (points.Count < 2)
        {
            return Enumerable.Empty<Curve>();
        }

        // IsEmpty with a predicate is taken here as "no start point has Z near zero"; only then is
        // the spline built without explicit tangents.
        bool areAllSameZValues = sections.Select(x => x.StartPoint).IsEmpty(z => z.Z.IsAlmostEqualTo(0.0));

        if (areAllSameZValues)
        {
            return SplitCurve(HermiteSpline.Create(points, false));
        }

        // Tangents are taken from the first start point and the last end point whose Z is above
        // zero; if no such point exists, the spline is built without explicit tangents.
        XYZ? firstPoint = sections.Select(x => x.StartPoint).FirstOrDefault(z => z.Z.IsMoreThan(0));

        XYZ? endingPoint = sections.AsEnumerable().Reverse().Select(x => x.EndPoint).FirstOrDefault(z => z.Z.IsMoreThan(0));

        if (firstPoint is null || endingPoint is null)
        {
            return SplitCurve(HermiteSpline.Create(points, false));
        }
        
        HermiteSplineTangents tangents = new HermiteSplineTangents
        {
            StartTangent = firstPoint,
            EndTangent = endingPoint
        };
        
        return SplitCurve(HermiteSpline.Create(points, false, tangents));
    }
    
    /// <summary>Attempts to add an IsogypsumTriangleSection to the curve.</summary>
    /// <param name="section">Represent IsogypsumTriangleSection</param>
    /// <returns>true if section is added</returns>
    public bool TryAdd(IsogypsumTriangleSection section)
    {
        // The end is tried first, so a section that fits both ends is always appended rather than
        // prepended.
        return TryAddAtEnd(section) || TryAddAtStart(section);
    }
    
    /// <summary>Attempts to add an IsogypsumTriangleSectionLoop to the curve.</summary>
    /// <param name="sectionLoop">Represent IsogypsumTriangleSectionLoop</param>
    /// <returns>true if IsogypsumTriangleSectionLoop is added</returns>
    public bool TryAdd(IsogypsumTriangleSectionLoop sectionLoop, double tolerance)
    {
        // Same order as for single sections: a loop that fits both ends is joined at the end.
        return TryAddAtEnd(sectionLoop, tolerance) || TryAddAtStart(sectionLoop, tolerance);
    }

    /// <summary>Represent the process of IsogypsumTriangleSections creation</summary>
    /// <returns>Create reversed loop for IsogypsumTriangleSections</returns>
    public IsogypsumTriangleSectionLoop CreateReversed()
    {
        // Both the order of sections and the direction of each section are reversed, so the new
        // loop runs from the old end point to the old start point.
        List<IsogypsumTriangleSection> sections = this.sections.Select(x => x.CreateReversed()).Reverse().ToList();
        IsogypsumTriangleSectionLoop loop = new IsogypsumTriangleSectionLoop(sections);
        return loop;
    }

    /// <inheritdoc />
    public IEnumerator<IsogypsumTriangleSection> GetEnumerator() => sections.GetEnumerator();

    /// <inheritdoc />
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    /// <summary>Return reversed or same triangle section to add to the end of the loop based on the last triangle section</summary>
    /// <param name="section">Represent triangle section to add</param>
    /// <returns>Reversed or same triangle section to add to the end of the loop</returns>
    private bool TryAddAtEnd(IsogypsumTriangleSection section)
    {
        // Only the current last section is compared, so a section can join only at the open end of
        // the chain.
        IsogypsumTriangleSection? validSection = CreateValidSectionAtEnd(section, sections.Last());
        if (validSection is null)
        {
            return false;
        }
            
        sections.Add(validSection);
        return true;
    }
    
    /// <summary>Return reversed or same triangle section to add to the start of the loop based on the first triangle section</summary>
    /// <param name="section">Represent triangle section to add</param>
    /// <returns>Reversed or same triangle section to add to the start of the loop</returns>
    private bool TryAddAtStart(IsogypsumTriangleSection section)
    {
        IsogypsumTriangleSection? validSection = CreateValidSectionAtStart(section, sections.First());
        if (validSection is null)
        {
            return false;
        }
            
        sections.Insert(0, validSection);
        return true;
    }

    /// <summary>Try create sectionLoop to the end of the loop based on the last triangle section</summary>
    /// <param name="sectionLoop">Represent loop of triangle sections</param>
    /// <param name="tolerance">Provides tolerance for calculation</param>
    /// <returns>Reversed or same sectionLoop to add to the end of the loop</returns>
    private bool TryAddAtEnd(IsogypsumTriangleSectionLoop sectionLoop, double tolerance)
    {
        IsogypsumTriangleSectionLoop? valid = CreateValidSectionLoopAtEnd(sectionLoop, tolerance);
        if (valid is null)
        {
            return false;
        }

        sections.AddRange(valid);
        return true;
    }
    
    /// <summary>Try create sectionLoop to the start of the loop based on the first triangle section</summary>
    /// <param name="sectionLoop">Represent loop of triangle sections</param>
    /// <param name="tolerance">Provides tolerance for calculation</param>
    /// <returns>Reversed or same sectionLoop to be added to the start of the loop</returns>
    private bool TryAddAtStart(IsogypsumTriangleSectionLoop sectionLoop, double tolerance)
    {
        IsogypsumTriangleSectionLoop? valid = CreateValidSectionLoopAtStart(sectionLoop, tolerance);
        if (valid is null)
        {
            return false;
        }

        // Union removes sections already in this loop, so a section shared by both loops is kept
        // once, in its prepended position.
        List<IsogypsumTriangleSection> sections = valid.Union(this.sections).ToList();
        this.sections.Clear();
        this.sections.AddRange(sections);
        return true;
    }

    /// <summary>Represent find valid triangle section for adding to the loop at the end</summary>
    /// <param name="section">Represent triangle section to add</param>
    /// <param name="toSection">Represent triangle section to add the startSection to</param>
    /// <returns>Valid triangle section</returns>
    private static IsogypsumTriangleSection? CreateValidSectionAtEnd(IsogypsumTriangleSection section, IsogypsumTriangleSection toSection)
    {
        // Exact-match joining uses IsAlmostEqualTo, unlike loop joining, which uses the caller's
        // distance tolerance.
        if (section.StartPoint.IsAlmostEqualTo(toSection.EndPoint))
        {
            return section;
        }
        
        // A section whose end meets the loop end is reversed so that its start becomes the joint
        // and the chain direction stays consistent.
        if (section.EndPoint.IsAlmostEqualTo(toSection.EndPoint))
        {
            return section.CreateReversed();
        }
        
        return null;
    }
    
    /// <summary>Represent find valid triangle section for adding to the loop at the start</summary>
    /// <param name="section">Represent triangle section to add</param>
    /// <param name="toSection">Represent triangle section to add the startSection to</param>
    /// <returns>Valid triangle section</returns>
    private static IsogypsumTriangleSection? CreateValidSectionAtStart(IsogypsumTriangleSection section, IsogypsumTriangleSection toSection)
    {
        if (section.EndPoint.IsAlmostEqualTo(toSection.StartPoint))
        {
            return section;
        }
        
        // A section whose start meets the loop start is reversed so that its end becomes the joint
        // before it is inserted at index 0.
        if (section.StartPoint.IsAlmostEqualTo(toSection.StartPoint))
        {
            return section.CreateReversed();
        }
        
        return null;
    }
    
    /// <summary>Represent find valid sectionLoop for adding to the loop at the end</summary>
    /// <param name="sectionLoop">Represent triangle section loop to add</param>
    /// <param name="tolerance">Provides tolerance for calculation</param>
    /// <returns>Valid section loop</returns>
    private IsogypsumTriangleSectionLoop? CreateValidSectionLoopAtEnd(IsogypsumTriangleSectionLoop sectionLoop, double tolerance)
    {
        // Distances must be strictly less than the tolerance; a gap equal to the tolerance does
        // not join.
        if (sectionLoop.StartPoint.DistanceTo(EndPoint).IsLessThan(tolerance))
        {
            return sectionLoop;
        }

        bool isLoopEndWithStartPoint = sectionLoop.EndPoint.DistanceTo(EndPoint).IsLessThan(tolerance);
        if (isLoopEndWithStartPoint)
        {
            return sectionLoop.CreateReversed();
        }

        return null;
    }
    
    /// <summary>Represent find valid sectionLoop for adding to the loop at the start</summary>
    /// <param name="sectionLoop">Represent triangle section loop to add</param>
    /// <param name="tolerance">Provides tolerance for calculation</param>
    /// <returns>Valid section loop</returns>
    private IsogypsumTriangleSectionLoop? CreateValidSectionLoopAtStart(IsogypsumTriangleSectionLoop sectionLoop, double tolerance)
    {
        if (sectionLoop.EndPoint.DistanceTo(StartPoint).IsLessThan(tolerance))
        {
            return sectionLoop;
        }

        bool isLoopStartWithEndPoint = sectionLoop.StartPoint.DistanceTo(StartPoint).IsLessThan(tolerance);
        if (isLoopStartWithEndPoint)
        {
            return sectionLoop.CreateReversed();
        }

        return null;
    }

    /// <summary>Represent split curve into Lines</summary>
    /// <param name="curve">Represent isogypsum</param>
    /// <returns>IEnumerable of Lines</returns>
    private IEnumerable<Curve> SplitCurve(Curve curve)
    {
        // Null comes from a failed MakeBound on a half below; it contributes no curves instead of
        // stopping the recursion.
        if (curve is null)
        {
            return new List<Curve>();
        }
        
        // Curves shorter than about 0.8 mm along their length are dropped entirely.
        if (curve.Length.IsLessThan(minimalTessellationLength))
        {
            return Enumerable.Empty<Curve>();
        }
            
        // The chord between the end points, not the arc length, decides splitting, so a curve that
        // returns close to its start is still split.
        double actualEdgeLength = curve.GetEndPoint(0).DistanceTo(curve.GetEndPoint(1));
        bool requirementToSplitCurve = actualEdgeLength.IsAlmostEqualToOrMoreThan(minimalTessellationLength);

        // A chord of at least the minimal length keeps the whole curve as one piece.
        if (requirementToSplitCurve)
        {
            return new[] {curve};
        }
            
        // The curve is halved at the parameter midpoint; for example a range 0..1 gives pieces
        // 0..0.5 and 0.5..1, and each half recurses until its chord is long enough or its length
        // is below the minimum.
        Curve firstCurve = curve.Clone();
        try
        {
            firstCurve.MakeBound(curve.GetEndParameter(0), 0.5 * (curve.GetEndParameter(1) + curve.GetEndParameter(0)));
        }
        catch
        {
            firstCurve = null;
        }
            
        Curve secondCurve = curve.Clone();
        try
        {
            secondCurve.MakeBound(0.5 * (curve.GetEndParameter(1) + curve.GetEndParameter(0)), curve.GetEndParameter(1));
        }
        catch
        {
            secondCurve = null;
        }

        // Union drops equal curve instances only; distinct halves are all kept in order.
        return SplitCurve(firstCurve).Union(SplitCurve(secondCurve));
    }
}
