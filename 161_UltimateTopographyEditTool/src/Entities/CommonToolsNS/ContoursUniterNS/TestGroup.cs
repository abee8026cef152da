/*
 * Reads the members of a Revit group and collects the boundary loops of every filled region among
 * them. It also takes the center of the first detail arc found as an origin. IsValid accepts the
 * group only when there is at least one loop and an origin.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.ContoursUniterNS
{
    public class TestGroup
    {
        private readonly Document _doc;
        public IList<CurveLoop> CurveLoops { get; }
        public XYZ Origin { get; }

        public TestGroup(Group group)
        {
            _doc=group.Document;

            var elements = group
                .GetMemberIds()
                .Select(_doc.GetElement)
                .ToList();

            CurveLoops = elements
                .Where(x => x is FilledRegion)
                .Cast<FilledRegion>()
                .SelectMany(s => s.GetBoundaries())
                .ToList();

            var pointer = elements.FirstOrDefault(x => x is DetailArc) as DetailArc;
            // Origin stays null when the group has no detail arc or its geometry curve is not an
            // Arc.
            Origin = (pointer?.GeometryCurve as Arc)?.Center;
        }

        public bool IsValid()
        {
            if(!CurveLoops.Any()) return false;
            return Origin != null;
        }
    }
}
