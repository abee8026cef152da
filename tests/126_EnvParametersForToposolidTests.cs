using System.Linq;
using Autodesk.Revit.DB;
using EnvParametersForToposolid.ParameterUtils;
using Xunit;

namespace EnvLoader.Tests
{
    public class EnvParametersForToposolidTests
    {
        private static Document ProjectWithToposolidType()
        {
            var doc = new Document();
            doc.AddElement(new ToposolidType(1.0, false) { Name = "Site" });
            doc.AddElement(new Level { Name = "Level 1" });
            return doc;
        }

        [Fact]
        public void CreateParameters_BindsTheFiveEarthworkParametersToToposolids()
        {
            var doc = ProjectWithToposolidType();
            Assert.False(ParametersBL.CheckIfParameterExist(doc, out _));

            ParametersBL.CreateParameters(doc);

            Assert.True(ParametersBL.CheckIfParameterExist(doc, out long parameterId));
            var yesNo = doc.Elements.OfType<SharedParameterElement>().Single(s => s.GuidValue.ToString() == ParametersBL.CALCULATEEARTHWORKSGUID);
            Assert.Equal(yesNo.Id.Value, parameterId);
            // The probe's throwaway toposolid is rolled back.
            Assert.Empty(doc.Elements.OfType<Toposolid>());
        }

        [Fact]
        public void DeleteExistingParameter_RemovesOnlyTheEarthworkSharedParameters()
        {
            var doc = ProjectWithToposolidType();
            ParametersBL.CreateParameters(doc);
            Assert.Equal(5, doc.Elements.OfType<SharedParameterElement>().Count());

            ParametersBL.DeleteExistingParameterIfExistsButWithoutBinding(doc);

            Assert.Empty(doc.Elements.OfType<SharedParameterElement>());
        }
    }
}
