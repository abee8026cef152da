using System.Xml;
using Autodesk.Revit.DB;
using InsertCivilData.Common;
using InsertCivilData.Entities.XmlCoordinateTransformerNS;
using InsertCivilData.IoC;
using Xunit;

namespace EnvLoader.Tests
{
    public class InsertCivilData064Tests
    {
        [Fact]
        public void XmlCoordinateTransformer_WithNoFileOrAUnitlessLength_UsesTheDocumentUnits()
        {
            // A new document measures lengths in feet.
            var doc = new Document();
            var transformer = IoCContainer.ResolveMain<IXmlCoordinateTransformer>();

            transformer.Init(doc, CoordinateSystem.ProjectInternal, " ");
            Assert.Equal(2, transformer.ConvertValue(2), 9);

            var xml = new XmlDocument();
            xml.LoadXml("<LandXML><generalunits><length/></generalunits></LandXML>");
            transformer.Init(doc, CoordinateSystem.ProjectInternal, xml);
            Assert.Equal(2, transformer.ConvertValue(2), 9);
        }

        [Fact]
        public void GetPlaneCoord_OnACoordinateThatWontParse_ReturnsNull()
        {
            var xml = new XmlDocument();
            xml.LoadXml("<LandXML><P>1 2 x</P></LandXML>");
            var transformer = IoCContainer.ResolveMain<IXmlCoordinateTransformer>();
            transformer.Init(new Document(), CoordinateSystem.ProjectInternal, xml);

            Assert.Null(transformer.GetPlaneCoord(xml.DocumentElement["P"]));
        }

        [Fact]
        public void GetExistedProfilePoints_ReadsStationElevationPairsAcrossLineBreaksAndTabs()
        {
            var xml = new XmlDocument();
            xml.LoadXml("<LandXML><generalunits><length unit=\"foot\"/></generalunits><PntList2D> 0 10\n100 12\t200 15 </PntList2D></LandXML>");
            var transformer = IoCContainer.ResolveMain<IXmlCoordinateTransformer>();
            transformer.Init(new Document(), CoordinateSystem.ProjectInternal, xml);

            var points = transformer.GetExistedProfilePoints(xml.DocumentElement["PntList2D"]);

            Assert.Equal(3, points.Count);
            Assert.True(points[0].IsAlmostEqualTo(new XYZ(0, 0, 10)));
            Assert.True(points[1].IsAlmostEqualTo(new XYZ(100, 0, 12)));
            Assert.True(points[2].IsAlmostEqualTo(new XYZ(200, 0, 15)));
        }
    }
}
