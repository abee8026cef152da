/*
 * Extends IHighlightElement with a point type, an XYZ position and an RTree rectangle. It adds
 * operations that reset the point in a topo element by a vector, make a transformed copy or a
 * clone, delete, set halftone, and check and update the representation.
 */
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.DTO.TopoElementNS;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.HighlightedPointsManagerNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS
{
    internal interface ITopoPoint : IHighlightElement
    {
        TopoPointType TopoPointType { get; }

        XYZ XYZPoint { get; }

        RTree.Rectangle Rectangle { get; }

        void ResetPointInTopo(ITopoElement topo, XYZ addedVector);

        ITopoPoint CreateTransformed(Transform transform);

        ITopoPoint Clone();

        void Delete();

        void SetHalftone();

        bool IsRepresentationValid();

        void Update();
    }
}
