using Autodesk.Revit.DB;
using MultiVersionUntil2022;
using Xunit;

namespace EnvLoader.Tests
{
    public class MultiVersionUntil2022Tests
    {
        [Fact]
        public void AddParameterHeight_AddsAnInstanceParameterToAFamilyOnly()
        {
            var family = new Document { IsFamilyDocument = true };
            var project = new Document();
            new Transaction(family).Start();
            new Transaction(project).Start();

            FamilyParameter height = FunctionsMultiVersion.AddParameterHeight(family, "Opening height");

            Assert.True(height.IsInstance);
            Assert.Same(height, family.FamilyManager.get_Parameter("Opening height"));
            Assert.Null(FunctionsMultiVersion.AddParameterHeight(project, "Opening height"));
        }
    }
}
