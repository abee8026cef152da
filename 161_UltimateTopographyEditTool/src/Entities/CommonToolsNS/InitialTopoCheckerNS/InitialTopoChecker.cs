/*
 * Checks whether a topo element stays within a distance limit of the origin. Only
 * TopographySurface elements are checked; null elements and other types pass. If any point is
 * 29999 or more from the origin, a message is posted and the check returns false.
 */
using System;
using System.Linq;
using UltimateTopographyEditTool.Common.DTO.TopoElementNS;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.MessageOutsideRevitBoundariesNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.InitialTopoCheckerNS
{
    internal class InitialTopoChecker : IInitialTopoChecker
    {
        private readonly IMessageOutsideRevitBoundaries _messageOutsideRevitBoundaries;
        /// <summary>
        /// The comparison is strict, so a point exactly 29999 from the origin fails the check.
        /// </summary>
        private const double MaxRevitDistance = 29999;


        public InitialTopoChecker(IMessageOutsideRevitBoundaries messageOutsideRevitBoundaries)
        {
            _messageOutsideRevitBoundaries = messageOutsideRevitBoundaries;
        }


        public bool IsValid(ITopoElement topoElement)
        {
            if (topoElement is null) return true;
            if (!topoElement.Type.Equals(TopoElemType.TopographySurface)) return true;
            return ArePointsInsideRevitBoundaries(topoElement);
        }

        private bool ArePointsInsideRevitBoundaries(ITopoElement topoElement)
        {
            // All stops at the first point outside the limit. An element with no points passes and
            // posts no message.
            var result = topoElement.GetPoints().All(IsInsideMaxSphereRadius);
            if (!result)
                _messageOutsideRevitBoundaries.Post();
            return result;
        }

        private bool IsInsideMaxSphereRadius(Autodesk.Revit.DB.XYZ point)
        {
            // GetLength measures the distance from the origin, so the allowed region is a sphere
            // centred there.
            return point.GetLength() < MaxRevitDistance;
        }
    }
}
