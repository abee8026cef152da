using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ComboBox = System.Windows.Forms.ComboBox; // the host's Autodesk.Revit.UI has a ComboBox too
using Form = System.Windows.Forms.Form;
using Point = System.Drawing.Point;

namespace DWGR
{
    /// <summary>
    /// The import's settings window: the family type placed for the blocks, the level, and how the
    /// blocks are placed (at their centre, turned, with Z as the offset, named as instances). OK places
    /// an instance of the type at every block of the selected drawing, with the block's attributes
    /// written to shared parameters of the same names; Pick (Yes) closes it so that a placed instance
    /// can be picked, whose type is then offered first.
    /// </summary>
    public class frmBlocks : Form
    {
        private readonly UIDocument _uidoc;
        private readonly Document _doc;
        private readonly ComboBox cmbFamily = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(12, 12), Width = 360 };
        private readonly ComboBox cmbLevel = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(12, 42), Width = 360 };
        private readonly CheckBox chkCenter = new CheckBox { Text = "Block centre", Location = new Point(12, 72), AutoSize = true };
        private readonly CheckBox chkRotate = new CheckBox { Text = "Rotate", Location = new Point(12, 96), AutoSize = true, Checked = true };
        private readonly CheckBox chkZ = new CheckBox { Text = "Z as offset", Location = new Point(12, 120), AutoSize = true };
        private readonly CheckBox chkName = new CheckBox { Text = "Name as instance", Location = new Point(12, 144), AutoSize = true };

        public frmBlocks(UIDocument uidoc, Document doc)
        {
            _uidoc = uidoc;
            _doc = doc;
            Text = "DWG blocks";
            ClientSize = new Size(384, 210);
            List<FamilySymbol> symbols = new FilteredElementCollector(doc).OfClass(typeof(FamilySymbol)).Cast<FamilySymbol>().ToList();
            foreach (FamilySymbol symbol in symbols)
                cmbFamily.Items.Add(new ListItem(symbol.FamilyName + ": " + symbol.Name, symbol.Id));
            FamilySymbol picked = symbols.FirstOrDefault(s => s.Name == RevitHelpers.defaultName);
            if (cmbFamily.Items.Count > 0)
                cmbFamily.SelectedIndex = picked == null ? 0 : symbols.IndexOf(picked);
            cmbLevel.Items.Add(new ListItem("-", ElementId.InvalidElementId));
            foreach (Level level in new FilteredElementCollector(doc).OfClass(typeof(Level)).Cast<Level>())
                cmbLevel.Items.Add(new ListItem(level.Name, level.Id));
            cmbLevel.SelectedIndex = cmbLevel.Items.Count > 1 ? 1 : 0;
            var btnOK = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(297, 175) };
            var btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(216, 175) };
            var btnPick = new Button { Text = "Pick", DialogResult = DialogResult.Yes, Location = new Point(12, 175) };
            btnOK.Click += (sender, e) => PlaceBlocks(ReadSettings());
            btnPick.Click += (sender, e) => RevitHelpers.isEnabled = true;
            Controls.AddRange(new Control[] { cmbFamily, cmbLevel, chkCenter, chkRotate, chkZ, chkName, btnOK, btnCancel, btnPick });
            AcceptButton = btnOK;
            CancelButton = btnCancel;
        }

        /// <summary>The settings chosen; set when OK is pressed.</summary>
        public clSettings Settings { get; private set; }

        internal clSettings ReadSettings()
        {
            Settings = new clSettings
            {
                FamilyId = (cmbFamily.SelectedItem as ListItem)?.Id ?? ElementId.InvalidElementId,
                LevelId = ((ListItem)cmbLevel.SelectedItem).Id,
                isLocateByBlockCener = chkCenter.Checked,
                isRotate = chkRotate.Checked,
                isZForOffset = chkZ.Checked,
                isNameAsInstance = chkName.Checked,
                Attributes = new List<clAcadAttribute>(),
            };
            return Settings;
        }

        /// <summary>
        /// Places the chosen type at every block of the drawing selected in the document; each block's
        /// attributes go to the shared parameters of their names.
        /// </summary>
        internal void PlaceBlocks(clSettings settings)
        {
            ElementId linkId = _uidoc.Selection.GetElementIds().FirstOrDefault(id => _doc.GetElement(id) is ImportInstance);
            if (linkId == null)
                return;
            int version = Convert.ToInt32(_doc.Application.VersionNumber);
            foreach (clBlocks block in DwgCommand.GetBlocks(_doc, _uidoc.Application, linkId) ?? new List<clBlocks>())
            {
                foreach (clAcadAttribute attribute in block.AcadAttributes)
                {
                    attribute.RevitName = attribute.RevitName ?? attribute.Name;
                    if (!settings.Attributes.Any(a => a.Name == attribute.Name))
                        settings.Attributes.Add(attribute);
                }
                block.FamilyId = settings.FamilyId;
                block.CreateInstance(_doc, settings, version, block.AcadAttributes);
            }
        }

        private sealed class ListItem
        {
            public ListItem(string text, ElementId id)
            {
                Text = text;
                Id = id;
            }

            public ElementId Id { get; }

            public string Text { get; }

            public override string ToString() => Text;
        }
    }
}
