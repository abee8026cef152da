using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using Converters;
using ExportLandXmlIoC;
using ExportLandXmlIoC.Commands;
using Xunit;

namespace EnvLoader.Tests
{
    public class LandXmlExportTests
    {
        private static readonly XNamespace LandXml = "http://www.landxml.org/schema/LandXML-1.2";

        // A topography surface of four known points in two triangles, exported as the export worker writes it; the file read back.
        private static XElement Export(DisplayUnit unit)
        {
            var doc = new Document();
            TopographySurface topography;
            using (var transaction = new Transaction(doc, "Topography"))
            {
                transaction.Start();
                var points = new List<XYZ> { new XYZ(0, 0, 1), new XYZ(10, 0, 2), new XYZ(0, 20, 3), new XYZ(10, 20, 4) };
                topography = TopographySurface.Create(doc, points, new List<PolymeshFacet> { new PolymeshFacet(0, 1, 2), new PolymeshFacet(1, 3, 2) });
                transaction.Commit();
            }
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".xml");
            var surface = new SurfaceReference(doc, new Reference(topography), FloorFace.Top);

            DependencyContainer.Resolve<ExportWorkerBase>().Export(doc, new MeasurementSettings(file, ProjectScope.ProjectInternal, unit), new List<SurfaceReference> { surface });

            return XDocument.Load(file).Root;
        }

        [Fact]
        public void ExportWritesTheSurfacesPointsAndFaces()
        {
            var surface = Export(DisplayUnit.METRIC).Element(LandXml + "Surfaces").Element(LandXml + "Surface");

            // Each point as "northing easting elevation", ids from 1; each face by its points' ids.
            var points = surface.Descendants(LandXml + "P").Select(p => p.Attribute("id").Value + ": " + p.Value);
            Assert.Equal(new[] { "1: 0.000 0.000 1.000", "2: 0.000 10.000 2.000", "3: 20.000 0.000 3.000", "4: 20.000 10.000 4.000" }, points);
            Assert.Equal(new[] { "1 2 3", "2 4 3" }, surface.Descendants(LandXml + "F").Select(f => f.Value));
        }

        [Fact]
        public void AnImperialModelIsWrittenInMetres()
        {
            var root = Export(DisplayUnit.IMPERIAL);

            // The model's feet become metres, and the file says so; a metric model keeps its internal feet (Imperial).
            Assert.Equal("meter", root.Element(LandXml + "Units").Element(LandXml + "Metric").Attribute("linearUnit").Value);
            Assert.Null(root.Element(LandXml + "Units").Element(LandXml + "Imperial"));
            Assert.Equal("6.096 3.048 1.219", root.Descendants(LandXml + "P").Last().Value);
        }

        [Fact]
        public void APreviewWhoseShapeIsNotCreatedIsQuietlyNotShown()
        {
            var doc = new Document();
            TopographySurface topography;
            using (var transaction = new Transaction(doc, "Topography"))
            {
                transaction.Start();
                topography = TopographySurface.Create(doc, new List<XYZ> { new XYZ(0, 0, 1), new XYZ(10, 0, 2), new XYZ(0, 20, 3) }, new List<PolymeshFacet> { new PolymeshFacet(0, 1, 2) });
                transaction.Commit();
            }
            var preview = new FloorElement(doc, new SurfaceReference(doc, new Reference(topography), FloorFace.Top));

            // Outside a transaction the shape factory creates nothing and answers the invalid id.
            preview.Show();

            Assert.False(preview.IsShown);
        }

        [Fact]
        public void CommandEndsAtTheLicenceRefusal()
        {
            var uiapp = new UIApplication(new Autodesk.Revit.ApplicationServices.Application()) { ActiveUIDocument = new UIDocument(new Document()) };
            string message = string.Empty;

            Assert.Throws<Autodesk.Revit.Exceptions.OperationCanceledException>(() => new ExportLandXmlCommand().Execute(new ExternalCommandData(uiapp), ref message, new ElementSet()));
        }
    }
}
