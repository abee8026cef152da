using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using InsertCivilData.Common;
using InsertCivilData.Entities.CivilElements.RoadwayNS;
using InsertCivilData.Entities.CrossSectionDuplicateRemoverNS;
using InsertCivilData.Entities.CrossSectionMergerNS;
using InsertCivilData.Entities.LineFilletMasterNS;
using InsertCivilData.Entities.MainViewItemNS;
using InsertCivilData.Entities.MultiCurveNS;
using InsertCivilData.Entities.RevitAlignmentCreator.JSONFeatures.JSONClasses;
using InsertCivilData.Entities.SpiralManagerNS;
using InsertCivilData.TransitionCreationFactoryNS;
using InsertCivilData.Entities.XmlCoordinateTransformerNS;
using InsertCivilData.IoC;
using InsertCivilData.TestExternalCommandsNS;
using Newtonsoft.Json;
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
        public void CivilArc_WithItsEndMoved_KeepsTheNewEndWhenTransformed()
        {
            var arc = new CivilArc(new XYZ(10, 0, 0), new XYZ(0, 10, 0), XYZ.Zero, new XYZ(10, 10, 0), new XYZ(Math.Sqrt(50), Math.Sqrt(50), 0));

            arc.AdjustEndPoint(new XYZ(-6, 8, 0));
            var moved = arc.CreateTransformed(Transform.CreateTranslation(XYZ.BasisZ));

            Assert.True(moved.Curve.GetEndPoint(1).IsAlmostEqualTo(new XYZ(-6, 8, 1)));
        }

        [Fact]
        public void CivilArc_OfAProfile_IsTurnedIntoThePlan()
        {
            var arc = new CivilArc(new XYZ(-6, 0, 8), new XYZ(6, 0, 8), XYZ.Zero, new XYZ(0, 0, 10));

            var turned = arc.CreateTransformed(Transform.CreateRotation(XYZ.BasisX, -Math.PI * 0.5));

            Assert.True(turned.Curve.GetEndPoint(1).IsAlmostEqualTo(new XYZ(6, 8, 0)));
        }

        [Fact]
        public void SpiralTestCommand_DrawsTheTwoSpiralsBetweenTheAxisLines()
        {
            var doc = new Document();
            doc.AddElement(new ModelLine { LineStyle = new GraphicsStyle { Name = "AX-1" }, GeometryCurve = Line.CreateBound(new XYZ(-3000, 0, 0), new XYZ(0, 0, 0)) });
            doc.AddElement(new ModelLine { LineStyle = new GraphicsStyle { Name = "AX-2" }, GeometryCurve = Line.CreateBound(new XYZ(0, 0, 0), new XYZ(2000, 2000, 0)) });
            var data = new ExternalCommandData(new UIApplication(new Application()) { ActiveUIDocument = new UIDocument(doc) });
            string message = string.Empty;
            // The command reads its units from a file named "Straight" in the working folder.
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            File.WriteAllText(Path.Combine(folder, "Straight"), "<LandXML/>");
            var previous = System.Environment.CurrentDirectory;
            System.Environment.CurrentDirectory = folder;
            try
            {
                Assert.Equal(Result.Succeeded, new TransactionWithoutArcTestExternalCommand().Execute(data, ref message, new ElementSet()));
            }
            finally
            {
                System.Environment.CurrentDirectory = previous;
            }

            var curves = doc.Elements.OfType<DirectShape>().SelectMany(s => s.get_Geometry(new Options())).OfType<Curve>().ToList();
            // Spiral in leaves the first axis, spiral out reaches the second, and the two meet.
            Assert.Equal(2, curves.Count);
            Assert.Equal(0, curves[0].GetEndPoint(0).Y, 6);
            Assert.True(curves[0].GetEndPoint(1).IsAlmostEqualTo(curves[1].GetEndPoint(0), 1e-6));
            var end = curves[1].GetEndPoint(1);
            Assert.Equal(end.X, end.Y, 6);
        }

        [Fact]
        public void CrossSections_OpenOutlinesOfOneSideAreJoined_AndAnOutlineLyingOnAnotherIsDropped()
        {
            RoadwayCrossSection Section(Side side, params XYZ[] points) =>
                new RoadwayCrossSection(points.Zip(points.Skip(1), (a, b) => (Curve)Line.CreateBound(a, b)).ToList(), side, null);
            var left = Section(Side.Left, new XYZ(0, 0, 0), new XYZ(0, 5, 0));
            var leftOn = Section(Side.Left, new XYZ(0, 5, 0), new XYZ(0, 9, 1));
            var right = Section(Side.Right, new XYZ(0, 9, 1), new XYZ(0, 12, 0));

            var merged = IoCContainer.ResolveMain<ICrossSectionMerger>().Merge(new List<RoadwayCrossSection> { left, leftOn, right });

            Assert.Equal(2, merged.Count);
            var joined = merged.Single(x => x.Side == Side.Left);
            Assert.Equal(2, joined.CurveLoop.Count());
            Assert.Same(right, merged.Single(x => x.Side == Side.Right));

            var part = Section(Side.Left, new XYZ(0, 1, 0), new XYZ(0, 4, 0));
            var kept = IoCContainer.ResolveMain<ICrossSectionDuplicateRemover>().RemoveDuplicated(new List<RoadwayCrossSection> { joined, part, right });
            Assert.Equal(2, kept.Count);
            Assert.DoesNotContain(part, kept);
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

        [Fact]
        public void SpiralManager_BuildsAJapaneseCubicSpiralOfItsLength_WhenTheNodeGivesNoTotalX()
        {
            var xml = new XmlDocument();
            xml.LoadXml("<LandXML><generalunits><length unit=\"foot\"/></generalunits>"
                + "<Spiral spiType=\"japaneseCubic\" length=\"60\" radiusStart=\"INF\" radiusEnd=\"300\" rot=\"ccw\"><Start>0 0</Start><End>0 60</End></Spiral></LandXML>");
            IoCContainer.ResolveMain<IXmlCoordinateTransformer>().Init(new Document(), CoordinateSystem.ProjectInternal, xml);

            var spiral = IoCContainer.ResolveMain<ISpiralManager>().GetCivilCurve(xml.DocumentElement.LastChild);

            Assert.Equal(SpiralType.JapaneseCubic, Assert.IsType<SpiralCurve>(spiral).SpiralType);
            Assert.Equal(60, spiral.Length, 6);
        }

        [Fact]
        public void Station_ReadsItsOutlinesAcrossTheAxis_DropsALinkLyingOnAShape_AndKeepsUnselectedShapesFromSolids()
        {
            var xml = new XmlDocument();
            xml.LoadXml("<CrossSlope Name=\"A\" Station=\"50\">"
                + "<CrossSectionData Name=\"Pave\" Side=\"Right\" Closed=\"true\"><P>0 10</P><P>4 10</P><P>4 9</P><P>0 9</P></CrossSectionData>"
                + "<CrossSectionData Name=\"Link\" Side=\"Right\"><P>0 10</P><P>4 10</P></CrossSectionData></CrossSlope>");
            IoCContainer.ResolveMain<IXmlCoordinateTransformer>().Init(new Document(), CoordinateSystem.ProjectInternal, xml);
            var baseLine = new AlignmentBaseLine(
                new MultiCurve(new List<Curve> { Line.CreateBound(XYZ.Zero, new XYZ(100, 0, 0)) }, MultiCurveType.Alignment),
                new MultiCurve(new List<Curve> { Line.CreateBound(new XYZ(0, 0, 10), new XYZ(100, 0, 10)) }, MultiCurveType.Profile));

            var station = new AlignmentStation(xml.DocumentElement, baseLine, new List<CrossSectionElement>(), 0, 100);

            Assert.Equal(2, station.FullCrossSections.Count);
            var shape = station.FullCrossSections[0];
            Assert.True(shape.IsClosed);
            // Offsets run along the axis' right-hand normal, elevations stay as read.
            var vertices = shape.CurveLoop.Select(c => c.GetEndPoint(0)).ToList();
            Assert.True(vertices[1].IsAlmostEqualTo(new XYZ(50, -4, 10)));
            Assert.True(vertices[3].IsAlmostEqualTo(new XYZ(50, 0, 9)));
            Assert.False(station.FullCrossSections[1].IsClosed);
            // The link lies on the shape's edge and goes as a duplicate; the shape, closed and not
            // chosen, builds no solid.
            Assert.Empty(station.CrossSectionsForSolidCreation);
        }

        [Fact]
        public void BaseLine_WithAProfileOfOnePoint_IsInvalid()
        {
            var xml = new XmlDocument();
            xml.LoadXml("<Alignment><CoordGeom><Line><Start>0 0</Start><End>0 100</End></Line></CoordGeom>"
                + "<Profiles><ProfileAlignDes name=\"P\"><PVI>0 10</PVI></ProfileAlignDes></Profiles></Alignment>");
            IoCContainer.ResolveMain<IXmlCoordinateTransformer>().Init(new Document(), CoordinateSystem.ProjectInternal, xml);

            Assert.False(new AlignmentBaseLine(xml.DocumentElement, "P").IsValid);
        }

        [Fact]
        public void CrossSections_AnOutlineOfSeveralCurvesIsJoinedAtItsLastEnd()
        {
            RoadwayCrossSection Section(params XYZ[] points) =>
                new RoadwayCrossSection(points.Zip(points.Skip(1), (a, b) => (Curve)Line.CreateBound(a, b)).ToList(), Side.Left, null);
            var first = Section(new XYZ(0, 0, 0), new XYZ(0, 5, 0), new XYZ(0, 9, 0));
            var second = Section(new XYZ(0, 15, 0), new XYZ(0, 12, 0), new XYZ(0, 9, 0));

            var merged = IoCContainer.ResolveMain<ICrossSectionMerger>().Merge(new List<RoadwayCrossSection> { first, second });

            Assert.Equal(4, Assert.Single(merged).CurveLoop.Count());
        }

        [Fact]
        public void JsonPoint_ReadsAWholeNumberOfItsFloat64Group()
        {
            var point = JsonConvert.DeserializeObject<EnvJSONPoint>("{\"float64\":{\"x\":3,\"y\":4.5}}");

            Assert.Equal(3, point.x);
            Assert.Equal(4.5, point.y);
        }
    }
}
