using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Cls_ChooseGrid;
using Xunit;

namespace EnvLoader.Tests
{
    // 130: the grid chooser lists the grid types kept for the user and keeps the one chosen as the standard.
    [Collection("updtr")]
    public class ClsChooseGridTests
    {
        private static IEnumerable<Control> All(Control parent) => parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));

        private static (Document doc, UIApplication uiapp) Project(params string[] gridTypes)
        {
            var doc = new Document();
            foreach (string name in gridTypes)
                doc.AddElement(new GridType { Name = name });
            return (doc, new UIApplication(doc.Application) { ActiveUIDocument = new UIDocument(doc) });
        }

        [Fact]
        public void Command_StopsAtTheLicenceRefusal()
        {
            var (doc, uiapp) = Project("G1");
            string message = string.Empty;
            Assert.Throws<Autodesk.Revit.Exceptions.OperationCanceledException>(() =>
                new Cls_ChooseGrid.Cls_ChooseGrid().Execute(new ExternalCommandData(uiapp), ref message, new ElementSet()));
        }

        [Fact]
        public void Choosing_ListsTheKeptGridTypesAndKeepsThePickedOneAsTheStandard()
        {
            var (doc, uiapp) = Project("G1", "G2", "G3");
            Mdl_ChooseGrid.Rgs_Add("G2");
            Mdl_ChooseGrid.Rgs_Add("G2");
            List<string> listed = null;
            Updtr.Tests.UiThread.Run(() =>
            {
                using (var timer = new Timer { Interval = 100 })
                {
                    // As the user: the kept type is shown; it is picked, then OK.
                    timer.Tick += (s, e) =>
                    {
                        foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                        {
                            var list = All(form).OfType<ListBox>().Single();
                            listed = list.Items.Cast<object>().Select(i => i.ToString()).ToList();
                            list.SelectedIndex = 0;
                            All(form).OfType<Button>().Single(b => b.Name == "Btn_Ok").PerformClick();
                        }
                    };
                    timer.Start();
                    new Cls_ChooseGrid.Cls_ChooseGrid().LoadChooseGridFamilies(uiapp, doc, true);
                }
            });

            Assert.Equal(new[] { "G2" }, listed);
            string standard = null;
            Assert.True(Mdl_ChooseGrid.Rgs_Get(ref standard, "Std_GrTpName"));
            Assert.Equal("G2", standard);
            Assert.Equal("Std_Grids", Frm_Setting.C.Number);
            Mdl_ChooseGrid.Rgs_Remove("G2");
            var kept = new List<string>();
            Mdl_ChooseGrid.Rgs_Fill_Values(ref kept);
            Assert.Empty(kept);
        }
    }
}
