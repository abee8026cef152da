/*
 * Reads a Revit group and collects the boundary loops of every filled region among its members,
 * plus the centre of the first detail arc it finds as an origin. The origin stays null when no
 * member is a detail arc or when that arc's curve is not an Arc. IsValid is true only when at
 * least one loop and an origin were both found.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.IFC;


namespace UltimateTopographyEditTool.Entities.CommonToolsNS.ContoursUniterNS
{
    public class TestGroup
    {
        private readonly Document _doc;

        private readonly IList<CurveLoop> _curveLoops;


        private readonly XYZ _origin;

        public TestGroup(Group group)
        {
            _doc = group.Document;
            List<Element> group1 = group
                .GetMemberIds().Select(_doc.GetElement).ToList();
            _curveLoops = group1.Where(x => x is FilledRegion)
                .Cast<FilledRegion>()
                .SelectMany(x => x.GetBoundaries())
                .ToList();
            _origin = ((group1.FirstOrDefault(x => x is DetailArc) as
                DetailArc)?.GeometryCurve as Arc)
                ?.Center;
        }

        public IList<CurveLoop> CurveLoops => _curveLoops;


        public XYZ Origin => _origin;


        public bool IsValid()
        {
            return CurveLoops.Any() && Origin != null;
        }
    }
}
