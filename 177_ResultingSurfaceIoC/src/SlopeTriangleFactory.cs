/*
 * Builds the extra slope triangles at a corner joint. The joint's vertex is paired with two
 * directions: the outgoing edge direction reversed, and the incoming edge direction. Each
 * direction produces four triangles that reach up to the selection's upper bound and out by the
 * settings' horizontal offset and slope length. The two sets are joined, triangles that fail
 * IsValid are dropped, and every remaining triangle is marked as an additional slope.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using ResultingSurfaceIoC.Services.Common;
using ResultingSurfaceIoC.Utils;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed partial class SlopeTriangleFactory : ITriangleCreator
{
    private IElementSession _session;

    public IEnumerable<ITriangle> CreateTriangles(Document document, CornerJoint joint, SurfaceSelection selection)
    {
        // The outgoing direction is negated so that both directions point the same way relative to
        // the vertex. Only the incoming side passes flipSide, so the two sides are offset in
        // opposite senses.
        IList<ITriangle> firstSide = CreateSideTriangles(joint.GetVertex(), joint.GetOutgoingDirection().Normalize().Negate(), selection, false);
        IList<ITriangle> secondSide = CreateSideTriangles(joint.GetVertex(), joint.GetIncomingDirection().Normalize(), selection, true);
        // Each side yields four triangles, so at most eight reach the caller. Degenerate ones are
        // removed here, before their type is set.
        List<ITriangle> triangles = firstSide.Concat(secondSide).Where(IsSlopeTriangleKept).ToList();

        foreach (ITriangle triangle in triangles)
        {
            triangle.Type = TriType.AdditionalSlope;
        }

        return triangles;
    }

    /// <summary>A slope triangle that is a triangle (not degenerate).</summary>
    private static bool IsSlopeTriangleKept(ITriangle triangle) => triangle.IsValid();

    private IList<ITriangle> CreateSideTriangles(EnvPoint vertex, EnvPoint direction, SurfaceSelection selection, bool flipSide)
    {
        double step = 0.16666666666666666;
        EnvPoint stepPoint = vertex + step * direction;
        EnvPoint raisedPoint = new GeometryHelpers().EnvPointWithElevation(stepPoint, selection.GetUpperBound());

        // The side vector comes from crossing the direction with the Z basis. It is negated when
        // flipSide is set.
        EnvPoint side = direction.CrossProduct(EnvPoint.BasisZ).Normalize();
        if (flipSide)
        {
            side = side.Negate();
        }

        EnvTransform offset = EnvTransform.CreateTranslation(side * selection.GetSettings().HorizontalOffset);
        List<EnvPoint> shifted = new List<EnvPoint> { vertex, raisedPoint }
            .Select(point => offset.OfPoint(point))
            .ToList();

        List<ITriangle> triangles = new List<ITriangle>
        {
            new SurfaceTriangle(new List<EnvPoint> { vertex, shifted[0], shifted[1] }),
            new SurfaceTriangle(new List<EnvPoint> { vertex, raisedPoint, shifted[1] })
        };

        // The back point is moved against side by the same step used along the direction, then
        // raised to the upper bound.
        EnvPoint backPoint = vertex - side * step;
        EnvPoint raisedBackPoint = new GeometryHelpers().EnvPointWithElevation(backPoint, selection.GetUpperBound());
        triangles.Add(new SurfaceTriangle(new List<EnvPoint> { vertex, raisedPoint, raisedBackPoint }));

        // The slope length grows from the height still to be covered between the vertex and the
        // upper bound. The slope end lies that far beyond the shifted vertex along side, at the
        // upper bound.
        double height = selection.GetUpperBound() - vertex.Z;
        double slopeLength = selection.GetSettings().ComputeSlope(height);
        EnvPoint slopePoint = shifted[0] + side * slopeLength;
        EnvPoint slopeEnd = new GeometryHelpers().EnvPointWithElevation(slopePoint, selection.GetUpperBound());
        triangles.Add(new SurfaceTriangle(new List<EnvPoint> { shifted[0], shifted[1], slopeEnd }));

        return triangles;
    }

    public void SetDispatcher(IElementSession session)
    {
        _session = session;
    }
}
