using System.Linq;
using System.Runtime.Serialization;
using Autodesk.Revit.DB;
using MBImportTopo.MVVM.VM;
using Xunit;

namespace EnvLoader.Tests
{
    public class MBImportTopoTests
    {
        [Fact]
        public void TheWindowListsFamilyTypesPlacedOnOneLevel_OnlyOfModelCategories()
        {
            var doc = new Document();
            var model = new Category(BuiltInCategory.OST_GenericModel);
            var onLevel = doc.AddElement(new FamilySymbol { Name = "Oak", Category = model, Family = doc.AddElement(new Family { Name = "Tree" }) });
            doc.AddElement(new FamilySymbol { Name = "Post", Category = model, Family = doc.AddElement(new Family { Name = "Post", FamilyPlacementType = FamilyPlacementType.WorkPlaneBased }) });
            doc.AddElement(new FamilySymbol { Name = "Loose", Family = doc.AddElement(new Family { Name = "Loose" }) });
            doc.AddElement(new FloorType { Name = "Slab", Category = new Category(BuiltInCategory.OST_Floors) });
            doc.AddElement(new FamilyInstance { Symbol = onLevel, Category = model });
            // The list is the window model's own; the WPF window itself doesn't open here.
            var viewModel = (MainViewModel)FormatterServices.GetUninitializedObject(typeof(MainViewModel));

            Assert.Equal(new[] { onLevel.Id }, viewModel.filterSymbolsSiteComponent(doc).Select(e => e.Id));
        }
    }
}
