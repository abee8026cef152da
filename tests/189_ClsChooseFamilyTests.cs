using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Storage;
using Xunit;

namespace EnvLoader.Tests
{
    // 189: the choose-family command lists the family types kept in the project's storage and stores the one chosen.
    public class ClsChooseFamilyTests
    {
        private static FamilySymbol Symbol(Document doc, string family, string type, FamilyPlacementType placement = FamilyPlacementType.OneLevelBased, bool editable = true)
        {
            var fam = doc.AddElement(new Family { Name = family, FamilyPlacementType = placement, IsEditable = editable });
            return doc.AddElement(new FamilySymbol { Family = fam, FamilyName = family, Name = type, Category = doc.Settings.Categories.get_Item(BuiltInCategory.OST_GenericModel) });
        }

        private static IEnumerable<Control> All(Control parent) => parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));

        [Fact]
        public void Command_StoresTheFamilyTypeChosenFromTheStoredList()
        {
            var doc = new Document();
            Symbol(doc, "Tree", "Oak");
            using (var t = new Transaction(doc, "list"))
            {
                t.Start();
                new ClDataStorage(doc).WriteArrayField("long_variable", new List<string> { "Tree_Oak_" });
                t.Commit();
            }
            var uiapp = new UIApplication(doc.Application) { ActiveUIDocument = new UIDocument(doc) };
            string message = string.Empty;
            Result result = Result.Failed;
            Updtr.Tests.UiThread.Run(() =>
            {
                using (var timer = new Timer { Interval = 100 })
                {
                    // As the user: the first listed type is picked, then OK.
                    timer.Tick += (s, e) =>
                    {
                        foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                        {
                            All(form).OfType<ListBox>().Single().SelectedIndex = 0;
                            All(form).OfType<Button>().Single(b => b.Name == "btn_ok").PerformClick();
                        }
                    };
                    timer.Start();
                    result = new Cls_ChooseFamily.Cls_ChooseFamily().Execute(new ExternalCommandData(uiapp), ref message, new ElementSet());
                }
            });

            Assert.Equal(Result.Succeeded, result);
            Assert.Equal("Tree_Oak_", new ClDataStorage(doc).ReadField("Family_Save", null));
            Assert.Equal("No", new ClDataStorage(doc).ReadField("isPathFamily", null));
        }

        [Fact]
        public void OnlyEditableFamilyTypesPlacedOnOneLevelAreOffered()
        {
            var doc = new Document();
            var oak = Symbol(doc, "Tree", "Oak");
            Symbol(doc, "Door", "D1", FamilyPlacementType.OneLevelBasedHosted);
            Symbol(doc, "System", "S1", editable: false);
            Assert.Equal(new[] { oak.Id }, new Cls_ChooseFamily.Cls_ChooseFamily().filterSymbolsSiteComponent1(doc).Select(e => e.Id));
        }
    }
}
