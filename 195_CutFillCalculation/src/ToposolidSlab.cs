using Autodesk.Revit.DB;

using System;
using System.Collections.Generic;
using System.Linq;

internal static partial class UnitConstants
{
    public static double ScaleTolerance = 0.0026;
    /// <summary>
    /// Elevation limit in feet.
    /// </summary>
    public static double ElevationLimitFeet = 32800;
}

/// <summary>
/// Represents a toposolid prepared for the calculation.
/// </summary>
internal sealed class ToposolidSlab
{
    /// <summary>
    /// The toposolid.
    /// </summary>
    public Toposolid HostToposolid;

    /// <summary>
    /// The original bounding box of the toposolid.
    /// </summary>
    public BoundingBoxXYZ OriginalBox;

    /// <summary>
    /// The transformed bounding box of the toposolid.
    /// </summary>
    public BoundingBoxXYZ UpdatedBox;

    /// <summary>
    /// The transformed profile of the toposolid.
    /// </summary>
    public List<CurveLoop> OuterLoops = new List<CurveLoop>();

    /// <summary>
    /// The original profile of the toposolid.
    /// </summary>
    public List<CurveLoop> InnerLoops = new List<CurveLoop>();

    /// <summary>
    /// Initializes a new instance of the <see cref="ToposolidSlab"/> class.
    /// </summary>
    /// <param name="elem">The element representing the toposolid.</param>
    /// <param name="doFlipMove">Whether to work on a copy moved down by the toposolid's thickness.</param>
    /// <param name="type">The toposolid type.</param>
    public ToposolidSlab(Element elem, bool doFlipMove, ToposolidType type)
    {
        // Null when the element is not a toposolid, which makes the later calls throw.
        HostToposolid = elem as Toposolid;

        if (doFlipMove)
        {
            // Outline is taken from the original before the copy, so InnerLoops keeps the
            // unshifted profile.
            InnerLoops = SolidGeometryTools.GetToposolidOutline(HostToposolid);

            var z_diff = GetDifferenceBetweenFaces(HostToposolid);

            // Copies the toposolid downward by its thickness; the original stays, and
            // HostToposolid then points to the copy.
            var copiedSlab = Autodesk.Revit.DB.ElementTransformUtils.CopyElement(HostToposolid.Document,
            HostToposolid.Id, XYZ.BasisZ.Negate() * z_diff)
            .FirstOrDefault();

            HostToposolid = HostToposolid.Document.GetElement(copiedSlab) as Toposolid;
        }

        // Always taken from the element passed in, so with doFlipMove it is the box before the
        // move.
        OriginalBox = elem.get_BoundingBox(null);
        // The type change comes before reading loops and the box so both show the new type.
        HostToposolid.ChangeTypeId(type.Id);
        OuterLoops = HostToposolid.GetCurveLoopsFromTopSurface();
        UpdatedBox = HostToposolid.get_BoundingBox(null);
    }

    private double GetDifferenceBetweenFaces(Toposolid slab)
    {
        var bottomFaces = HostObjectUtils.GetBottomFaces(slab).Select(r => slab.GetGeometryObjectFromReference(r) as Face).ToList();
        var topFaces = HostObjectUtils.GetTopFaces(slab).Select(r => slab.GetGeometryObjectFromReference(r) as Face).ToList();

        var bottomZ = SolidGeometryTools.GetFaceExtent(bottomFaces, true);
        var topZ = SolidGeometryTools.GetFaceExtent(topFaces, true);

        // Absolute difference, so the order of the two face extents does not matter.
        return Math.Abs(topZ - bottomZ);
    }
}
