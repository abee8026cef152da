using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using CurveDrawerNS.Entities.Data;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Builds an arc from a face point, an edge point and the face normal
/// </summary>
internal sealed class ThreePointArcBuilder
{
    /// <summary>
    /// The point on the face
    /// </summary>
    private readonly XYZ pointOnFace;

    /// <summary>
    /// The point on the edge
    /// </summary>
    private readonly XYZ pointOnEdge;

    /// <summary>
    /// The face normal
    /// </summary>
    private readonly XYZ normalDir;

    /// <summary>
    /// The curve settings
    /// </summary>
    private readonly CurveSettings curveSettings;

    /// <summary>
    /// The computed point on the arc
    /// </summary>
    private XYZ arcPoint;

    /// <summary>
    ///  Initializes a new instance of the <see cref="ThreePointArcBuilder" /> class.
    /// </summary>
    /// <param name="p1OnFace">The first main arc point: point on component face</param>
    /// <param name="p2OnEdge">The second main arc point: point on face edge line</param>
    /// <param name="p3Normal">The normal direction: component face normal direction</param>
    /// <param name="curveTwoPoint">Curve settings for the new curve</param>
    public ThreePointArcBuilder(
        XYZ p1OnFace,
        XYZ p2OnEdge,
        XYZ p3Normal,
        CurveSettings curveTwoPoint)
    {
        this.pointOnFace = p1OnFace;
        this.pointOnEdge = p2OnEdge;
        this.normalDir = p3Normal;
        this.curveSettings = curveTwoPoint;
    }

    /// <summary>
    /// Creates the arc through the face point and the edge point
    /// </summary>
    /// <returns>Returning the arc on <see cref="Curve"/>, or null when it can't be built</returns>
    public Curve CreateArc()
    {
        Curve arcScenario;
        
        try
        {
            // Without settings no curve can be built, so null is returned before any geometry
            // work.
            if (this.curveSettings == null)
            {
                return null;
            }
            var line1Pt = this.pointOnFace;
            var line2Pt = this.pointOnEdge;

            // get the topbot line plane
            var topBotCrossDir = VectorExtensions.ComputeNormal(new List<XYZ> { line1Pt, line2Pt, line1Pt + this.normalDir });
            // The face normal crossed with that perpendicular gives the in-plane line through the
            // face point on which the center must lie.
            var topBotPlaneDir = topBotCrossDir.CrossProduct(this.normalDir).Normalize();
            var topBotPlane = Line.CreateUnbound(line1Pt, topBotPlaneDir);

            // draw line plane 2, midway between the top + bot and containing the normal arc
            var normal = (line2Pt - line1Pt).Normalize();
            // This direction, perpendicular to the chord within the arc plane, gives the chord's
            // bisector, which is the second line the center lies on.
            var normalArcCrossDir = topBotCrossDir.CrossProduct(normal).Normalize();
            var midPt = (line2Pt + line1Pt) * 0.5;
            var midMidPlane = Line.CreateUnbound(midPt, normalArcCrossDir);

            // get the center point of the normal arc
            var intCenter = CurveIntersector.GetIntersections(topBotPlane, midMidPlane).FirstOrDefault();
            // Parallel lines, as when the chord runs along the face normal, have no intersection
            // and yield null.
            if (intCenter == null)
            {
                return null;
            }
            
            // get the radius of the arc (the normal line length)
            var ctrdist = intCenter.DistanceTo(line1Pt);
            // draw the normal rentavex from the radius and center
            this.arcPoint = intCenter + (midPt - intCenter).Normalize() * ctrdist;
            
            // correct it based on the direction of the topbot line vs the end point of the arc
            var adjDirOfTopBot = (line1Pt - intCenter).Normalize();
            var topBotCrossAdjDir = adjDirOfTopBot.CrossProduct(this.normalDir);
            var arcNormCross = midPt - intCenter;
            var newTopBotCross = adjDirOfTopBot.CrossProduct(arcNormCross);
            // Only the Z signs are compared, so this check assumes the arc plane is not
            // horizontal; a zero Z counts as sign 0.
            var sameDir = Math.Sign(topBotCrossAdjDir.Z) == Math.Sign(newTopBotCross.Z);

            if (!sameDir)
            {
                // adjust the end point
                this.arcPoint = intCenter - (midPt - intCenter).Normalize() * ctrdist;
            }

            var drawPt = Arc.Create(line1Pt, line2Pt, this.arcPoint);

            // The tangent at the edge point, met with the face-normal line through the face point,
            // gives the control point for the built curve.
            var parm = drawPt.Project(this.pointOnEdge).Parameter;
            var derivative = drawPt.ComputeDerivatives(parm, false);
            var tan = derivative.BasisX;
            var revTanLine = Line.CreateUnbound(this.pointOnEdge, tan);
            var ginFaceDirLine = Line.CreateUnbound(this.pointOnFace, this.normalDir);

            var intRevTan = CurveIntersector.GetIntersections(revTanLine, ginFaceDirLine).FirstOrDefault();
            if (intRevTan == null)
            {
                return null;
            }

            var ptargs = new List<XYZ>
            {
                this.pointOnFace,
                intRevTan,
                this.pointOnEdge
            };
            // The points must stay in order face point, tangent intersection, edge point, since
            // the middle one controls the shape between the ends.
            var con = CurveBuilder.BuildCurve(ptargs, this.curveSettings);

            // Create the arc
            arcScenario = con;
        }
        catch
        {
            arcScenario = null;
        }
        
        return arcScenario;
    }

    #region Revit

    /// <summary>
    /// Gets the defining points that are set
    /// </summary>
    /// <returns>Returning the points on <see cref="List{T}"/> - <see cref="XYZ"/></returns>
    public List<XYZ> GetNonNullPoints()
    {
        // The middle point stays null until CreateArc has set it, and any null entries are
        // dropped, so the list holds two or three points.
        var result = new List<XYZ>
        {
            // start point
            this.pointOnFace,

            // point on the arc
            this.arcPoint,

            // end point
            this.pointOnEdge
        }.Where(x => x != null).ToList();

        return result;
    }

    #endregion
}
