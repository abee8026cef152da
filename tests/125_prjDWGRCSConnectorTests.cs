using System;
using Autodesk.Revit.DB;
using prjDWGRCSConnector;
using Xunit;

namespace EnvLoader.Tests
{
    public class DWGRCSConnectorTests
    {
        private static GeometryInstance InstanceOf(ElementType symbol) => new GeometryInstance(symbol, new GeometryElement(new GeometryObject[0]), Transform.Identity);

        [Theory]
        [InlineData("2022")] // before 2023: the parameter type of the older model
        [InlineData("2023")]
        [InlineData("2025")] // from 2024: the symbol through the instance's document
        public void EachReleaseMakesATextDefinitionAndNamesTheSymbolOfAnInstance(string version)
        {
            var doc = new Document();
            doc.Application.VersionNumber = version;
            var symbol = doc.AddElement(new ElementType { Name = "site.dwg" });

            // as 088's parameter manager creates its shared parameters from the options
            var definition = new Definitions().Create(new DWGRCSConnector(doc).GetParameterDefiniotion("Layer"));
            Assert.Equal("Layer", definition.Name);
            Assert.Equal(SpecTypeId.String.Text, definition.GetDataType());

            Assert.Equal("site.dwg", DWGRCSConnectorStatic.GeometryInstanceSymbolName(doc, InstanceOf(symbol)));
            Assert.Equal(symbol.UniqueId, DWGRCSConnectorStatic.GeometryInstanceSymbolUniqueId(doc, InstanceOf(symbol)));
        }

        [Fact]
        public void TheSymbolIsReadDirectlyUntil2023AndThroughItsDocumentFrom2024()
        {
            var doc = new Document();
            var loose = InstanceOf(new ElementType { Name = "loose" });
            doc.Application.VersionNumber = "2023";
            Assert.Equal("loose", new DWGRCSConnector(doc).GeometryInstanceSymbolName(loose));
            doc.Application.VersionNumber = "2024";
            Assert.Throws<NullReferenceException>(() => new DWGRCSConnector(doc).GeometryInstanceSymbolName(loose));
        }
    }
}
