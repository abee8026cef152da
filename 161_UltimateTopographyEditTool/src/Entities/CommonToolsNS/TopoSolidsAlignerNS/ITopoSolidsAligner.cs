using Autodesk.Revit.DB;
using System.Collections.Generic;
using UltimateTopographyEditTool.Common.DTO.TopoElementNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.TopoSolidsAlignerNS
{
    /// <summary>
    /// Changes points of the source solid to align to the reference on its facets.
    /// </summary>
    internal interface ITopoSolidsAligner
    {
        /// <summary>
        /// Returns the source points after they are moved onto the reference facets.
        /// </summary>
        IList<XYZ> Align(Toposolid reference, Toposolid source);

        /// <summary>
        /// Returns all the points of both solids together.
        /// </summary>
        IList<XYZ> GetAllPoints(Toposolid reference, Toposolid source);

        /// <summary>
        /// Aligns to the given faces instead of a reference solid.
        /// </summary>
        IList<XYZ> Align(IList<Face> referenceFaces, Toposolid source);

        /// <summary>
        /// Aligns by the points where the edges intersect.
        /// </summary>
        IList<XYZ> AlignByEdgeIntersectionPoints(Toposolid initial, Toposolid forEditing);

        /// <summary>
        /// Aligns only the boundary points.
        /// </summary>
        IList<XYZ> AlignBorderPoints(Toposolid initialToposolid, Toposolid forEditing);

        /// <summary>
        /// Compares with the result of the first alignment pass.
        /// </summary>
        IList<XYZ> AlignByEdgeIntersectionPoints(Toposolid toposolid, ITopoElement firstIterationToposolid);
    }
}
