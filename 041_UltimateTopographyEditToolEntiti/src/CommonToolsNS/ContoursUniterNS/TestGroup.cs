/*
 * Collects the boundary loops of every filled region in a Revit group, plus the center of its
 * first detail arc as an origin. IsValid needs at least one loop and an origin.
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
            _doc = group.Document;
            var elements = group.GetMemberIds().Select(_doc.GetElement).ToList();
            CurveLoops = elements.Where(x => x is FilledRegion).Cast<FilledRegion>().SelectMany(s => s.GetBoundaries()).ToList();
            // Only the first detail arc counts; with none, or a non-Arc curve, Origin stays null.
            var detailArc = elements.FirstOrDefault(x => x is DetailArc) as DetailArc;
            Origin = (detailArc?.GeometryCurve as Arc)?.Center;
        }

        public bool IsValid()
        {
            return CurveLoops.Any() && Origin != null;
        }
    }
}
