using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Autodesk.Revit.DB;
using InsertCivilData.Common;
using InsertCivilData.Entities.LineFilletMasterNS;
using InsertCivilData.Entities.MultiCurveNS;
using InsertCivilData.Entities.SpiralManagerNS;
using InsertCivilData.TransitionCreationFactoryNS;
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

        [Fact]
        public void SpiralManager_BuildsTheKindItsSpiTypeNames_FromTheNodesStart_AndNoneForAnUnknownKind()
        {
            var xml = new XmlDocument();
            xml.LoadXml("<LandXML><generalunits><length unit=\"foot\"/></generalunits>"
                + "<Spiral spiType=\"clothoid\" length=\"60\" radiusStart=\"INF\" radiusEnd=\"300\" rot=\"ccw\"><Start>0 0</Start><End>0 60</End></Spiral>"
                + "<Spiral spiType=\"unknown\" length=\"60\" radiusStart=\"INF\" radiusEnd=\"300\"><Start>0 0</Start><End>0 60</End></Spiral></LandXML>");
            IoCContainer.ResolveMain<IXmlCoordinateTransformer>().Init(new Document(), CoordinateSystem.ProjectInternal, xml);
            var spirals = xml.DocumentElement.GetElementsByTagName("Spiral");
            var manager = IoCContainer.ResolveMain<ISpiralManager>();

            // LandXML gives northing then easting, so the spiral runs from the origin along X.
            var spiral = Assert.IsType<SpiralCurve>(manager.GetCivilCurve(spirals[0]));
            Assert.Equal(SpiralType.Clothoid, spiral.SpiralType);
            Assert.True(spiral.Start.IsAlmostEqualTo(XYZ.Zero));
            Assert.True((spiral.End - spiral.Start).Normalize().IsAlmostEqualTo(XYZ.BasisX));
            Assert.Null(manager.GetCivilCurve(spirals[1]));
        }
    }
}
