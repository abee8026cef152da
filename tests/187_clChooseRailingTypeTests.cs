using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using clChooseRailingType;
using Xunit;

namespace EnvLoader.Tests
{
    public class clChooseRailingTypeTests
    {
        private static Document MillimetreProject(params string[] railingTypes)
        {
            var doc = new Document();
            doc.GetUnits().SetFormatOptions(SpecTypeId.Length, new FormatOptions(UnitTypeId.Millimeters, 1));
            foreach (string name in railingTypes)
                doc.AddElement(new RailingType { Name = name });
            return doc;
        }

        [Fact]
        public void CommandStopsAtTheLicenceRefusal()
        {
            var uiapp = new Autodesk.Revit.UI.UIApplication(new Autodesk.Revit.ApplicationServices.Application()) { ActiveUIDocument = new Autodesk.Revit.UI.UIDocument(MillimetreProject("900 mm")) };
            var message = string.Empty;

            Assert.Throws<UnauthorizedAccessException>(() =>
                new clCmd().Execute(new Autodesk.Revit.UI.ExternalCommandData(uiapp), ref message, new ElementSet()));
        }

        // The command's window: the railing types of the project; OK keeps the choice, offsets in feet, for the next opening.
        [Fact]
        public void TheChosenTypeAndOffsetsComeBackOnTheNextOpening()
        {
            Document doc = MillimetreProject("900 mm", "1100 mm");
            Updtr.Tests.UiThread.Run(() =>
            {
                using (var form = new frmChooseRailing(doc))
                {
                    form.Show();
                    Assert.Equal(new object[] { "900 mm", "1100 mm" }, form.cbRailingType.Items.Cast<object>());
                    form.cbRailingType.Text = "1100 mm";
                    form.tbOffset.Text = "304.8";
                    form.tbOffsetBefore.Text = "152,4";
                    form.chbShowInstanceForm.Checked = true;
                    form.btOk.PerformClick();
                }
            });

            Assert.Equal("1", clReestrParam.GetValue("OffsetAdded", "RailingType", null));
            Assert.Equal(0.5, double.Parse(clReestrParam.GetValue("OffsetBeforeAdded", "RailingType", null)));
            Updtr.Tests.UiThread.Run(() =>
            {
                using (var form = new frmChooseRailing(doc))
                {
                    form.Show();
                    Assert.Equal("1100 mm", form.cbRailingType.Text);
                    Assert.Equal(304.8, double.Parse(form.tbOffset.Text));
                    Assert.Equal(152.4, double.Parse(form.tbOffsetBefore.Text));
                    Assert.True(form.chbShowInstanceForm.Checked);
                    form.Close();
                }
            });
        }

        // Every box, label and the check box lie inside the frame, and the buttons below it inside the window.
        [Fact]
        public void TheWindowShowsEveryBoxAndItsButtons()
        {
            Updtr.Tests.UiThread.Run(() =>
            {
                using (var form = new frmChooseRailing(MillimetreProject("900 mm")))
                {
                    form.Show();
                    foreach (System.Windows.Forms.Control box in form.gbLenght.Controls)
                        Assert.True(box.Bottom <= form.gbLenght.Height, box.Name);
                    Assert.True(form.gbLenght.Bottom <= form.btOk.Top && form.btOk.Bottom <= form.ClientSize.Height);
                    form.Close();
                }
            });
        }
    }
}
