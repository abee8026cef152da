using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Autodesk.Revit.DB;
using InsertCivilData.Common;
using InsertCivilData.Entities.LineFilletMasterNS;
using InsertCivilData.Entities.MultiCurveNS;
using InsertCivilData.Entities.XmlCoordinateTransformerNS;
using InsertCivilData.IoC;
using Xunit;

namespace EnvLoader.Tests
{
    public class InsertCivilData101Tests
    {
        [Fact]
        public void CreateFillets_ArcVerticalCurveNode_GivesArcOfItsLengthAndTrimsTheLines()
        {
            var xml = new XmlDocument();
            xml.LoadXml("<profile><pt/><_ArcVerticalCurve length=\"20\"/><pt/><_Other length=\"20\"/><pt/></profile>");
            var transformer = IoCContainer.ResolveMain<IXmlCoordinateTransformer>();
            transformer.Init(new Document(), CoordinateSystem.ProjectInternal, xml);
            var lines = new List<Line>
            {
                Line.CreateBound(new XYZ(0, 0, 0), new XYZ(100, 0, 0)),
                Line.CreateBound(new XYZ(100, 0, 0), new XYZ(200, 0, 20)),
                Line.CreateBound(new XYZ(200, 0, 20), new XYZ(300, 0, 0)),
            };
            var nodes = xml.DocumentElement.ChildNodes.Cast<XmlNode>().ToList();
            nodes = new List<XmlNode> { nodes[0], nodes[1], nodes[3], nodes[4] };

            var result = IoCContainer.ResolveMain<ILineFilletMaster>().CreateFillets(lines, nodes);

            // Only the arc node is filleted; the unknown element stays a sharp grade break.
            Assert.Equal(4, result.Count);
            var arc = Assert.IsType<CivilArc>(result[1]);
            var length = transformer.ConvertValue(20);
            Assert.Equal(length, arc.Curve.Length, 6);
            var radius = length / XYZ.BasisX.AngleTo(lines[1].Direction);
            Assert.Equal(radius, arc.Center.DistanceTo(arc.StartPoint), 6);
            Assert.Equal(radius, arc.Center.DistanceTo(arc.EndPoint), 6);
            Assert.True(lines[0].GetEndPoint(1).IsAlmostEqualTo(arc.StartPoint));
            Assert.True(lines[1].GetEndPoint(0).IsAlmostEqualTo(arc.EndPoint));
        }
    }
}
