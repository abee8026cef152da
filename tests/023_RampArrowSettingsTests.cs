using System;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using RampArrow;
using RampArrowSettings;
using Xunit;

namespace EnvLoader.Tests
{
    public class RampArrowSettingsTests
    {
        // A project with two line styles and stored settings: "Thin", 45 degrees, arrows before landings.
        private static Document Project()
        {
            var doc = new Document();
            doc.AddElement(new GraphicsStyle { Name = "Thin" });
            doc.AddElement(new GraphicsStyle { Name = "Arrow" });
            var transaction = new Transaction(doc);
            transaction.Start();
            var storage = new ClRampArrowDataStorage(doc);
            storage.WriteField("sTypeName", "Thin");
            storage.WriteField("ArrowSectionY", "45");
            storage.WriteBoolField("ViewProjection", true);
            transaction.Commit();
            return doc;
        }

        [Fact]
        public void SettingsWindow_ShowsTheStoredSettings_AndOkSavesThem()
        {
            var doc = Project();
            DialogResult result = DialogResult.None;
            Updtr.Tests.UiThread.Run(() =>
            {
                using (var form = new frmRampArrowSettings(doc, "2020", CultureInfo.InvariantCulture))
                {
                    form.Show();
                    Application.DoEvents();
                    Assert.Equal(new[] { "Arrow", "Thin" }, form.GetLineTypeCombo().Items.Cast<string>());
                    Assert.Equal("Thin", form.LineType);
                    Assert.Equal(Math.PI / 4, form.ArAngle, 9);
                    Assert.True(form.bShowArrowsBeforeLanding);
                    // Combining the arrows keeps the arrows before landings and locks that box.
                    form.GetShowArrowsCheckBox().Checked = false;
                    form.GetCombineCheckBox().Checked = true;
                    Assert.True(form.bShowArrowsBeforeLanding);
                    Assert.False(form.GetShowArrowsCheckBox().Enabled);
                    form.GetOkButton().PerformClick();
                    result = form.DialogResult;
                }
            });

            Assert.Equal(DialogResult.OK, result);
            var storage = new ClRampArrowDataStorage(doc);
            Assert.True(storage.ReadBoolField("UnionArrows", false));
            Assert.Equal("Thin", storage.ReadField("sTypeName", string.Empty));
            // The size was not edited, so none is written.
            Assert.Equal("none", storage.ReadField("ArrowSectionX", "none"));
        }

        [Fact]
        public void Save_RefusesAnAngleOutside10To120_UnlessTheArrowIsExtended()
        {
            var doc = Project();
            Updtr.Tests.UiThread.Run(() =>
            {
                using (var form = new frmRampArrowSettings(doc, "2020", CultureInfo.InvariantCulture))
                {
                    form.Show();
                    form.GetAngleTextBox().Text = "150";
                    Assert.False(form.save());
                    form.GetAngleTextBox().Text = "abc";
                    Assert.False(form.save());
                    form.GetExtensionCheckBox().Checked = true;
                    Assert.True(form.save());
                }
            });

            Assert.Equal("abc", new ClRampArrowDataStorage(doc).ReadField("ArrowSectionY", string.Empty));
        }

        [Fact]
        public void Apply_GivesTheRampArrowsTheWindowsSettings()
        {
            var doc = Project();
            var transaction = new Transaction(doc);
            transaction.Start();
            var ramp = StandInRamp.WithArrow(doc, new ArrowInfo("Arrow", 1, 0.5, true, true, false), 0, 8, 12, 20);
            transaction.Commit();
            Assert.Equal(2, StandInRamp.Arrows(doc, ramp).Count);
            DialogResult result = DialogResult.None;
            Updtr.Tests.UiThread.Run(() =>
            {
                using (var form = new frmRampArrowSettings(doc, "2020", CultureInfo.InvariantCulture))
                {
                    form.Show();
                    form.GetCombineCheckBox().Checked = true;
                    form.GetApplyButton().PerformClick();
                    result = form.DialogResult;
                }
            });

            Assert.Equal(DialogResult.Yes, result);
            var shape = StandInRamp.Arrows(doc, ramp).Single();
            Assert.Equal(6, StandInRamp.Lines(shape).Count);
            Assert.All(StandInRamp.Lines(shape), l => Assert.Equal(doc.Elements.OfType<GraphicsStyle>().Single(s => s.Name == "Thin").Id, l.GraphicsStyleId));
        }
    }
}
