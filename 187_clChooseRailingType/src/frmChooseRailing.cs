/*
 * Windows Forms dialog for choosing a Revit railing type and entering three length offsets plus a
 * show-form flag, all saved through clReestrParam under the "RailingType" subfolder. The
 * constructor collects the document's RailingType elements and lists their names in the combo box.
 * OnLoad restores the saved values, turning stored internal lengths into the document's display
 * length unit at three decimals, and only then attaches the TextChanged handlers. OnOk normalizes
 * the decimal separators of the edited boxes, checks that all three offsets parse as numbers, and
 * saves the type name, only the edited offsets (converted back to internal units) and the check
 * box. It then closes with OK.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace clChooseRailingType
{
    /// <summary>
    /// Controls are created in InitializeComponent and reached through property wrappers over the
    /// withEventsField_ fields; only the btOk and btCancel setters attach Click handlers.
    /// </summary>
    [DesignerGenerated()]
    public class frmChooseRailing : System.Windows.Forms.Form
    {
        private IContainer components;

        /// <summary>
        /// Backing fields hidden from the debugger; code reads and writes them through the
        /// properties of the same name below.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private GroupBox withEventsField_gbLenght;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Label withEventsField_Label2;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Button withEventsField_btOk;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Button withEventsField_btCancel;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ComboBox withEventsField_cbRailingType;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Label withEventsField_label2;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private CheckBox withEventsField_chbShowInstanceForm;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private TextBox withEventsField_tbOffset;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Label withEventsField_label1;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private TextBox withEventsField_tbOffsetAfter;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Label withEventsField_Label3;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private TextBox withEventsField_tbOffsetBefore;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Label withEventsField_Label4;

        /// <summary>
        /// Revit document used to read the railing types and the project's length display unit for
        /// every conversion.
        /// </summary>
        private Document doc;
        private List<Autodesk.Revit.DB.Element> railingTypes;
        /// <summary>
        /// Each flag becomes true once its text box is edited after OnLoad; OnOk normalizes and
        /// saves only the offsets whose flag is set.
        /// </summary>
        private bool isTextboxOffsetAddedReplaced;
        private bool isTextboxOffsetBeforeAddedReplaced;
        private bool isTextboxOffsetAfterAddedReplaced;
        /// <summary>
        /// Subfolder name passed to every clReestrParam read and write, so all of this dialog's
        /// values are grouped under it.
        /// </summary>
        private string subfolderName;

        /// <summary>
        /// Load and KeyDown are hooked before InitializeComponent; assigning btOk and btCancel
        /// there goes through their property setters, which is how OnOk and OnCancel get attached.
        /// </summary>
        public frmChooseRailing(Document doc)
        {
            Load += new EventHandler(this.OnLoad);
            KeyDown += new KeyEventHandler(this.OnKeyDown);
            railingTypes = new List<Autodesk.Revit.DB.Element>();
            isTextboxOffsetAddedReplaced = false;
            isTextboxOffsetBeforeAddedReplaced = false;
            isTextboxOffsetAfterAddedReplaced = false;
            subfolderName = "RailingType";
            this.InitializeComponent();
            this.doc = doc;
            // Collects every element of class RailingType in the document; the combo box lists
            // their names in collector order.
            var rlt = new FilteredElementCollector(doc).OfClass(typeof(RailingType));
            railingTypes = (List<Element>)rlt.ToElements();

            foreach (RailingType rl in railingTypes)
            {
                cbRailingType.Items.Add(rl.Name);
            }
        }

        /// <summary>
        /// Releases the designer container when it is set, and always runs the base disposal in
        /// finally.
        /// </summary>
        [DebuggerNonUserCode()]
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing && components != null)
                {
                    components.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Designer layout; btOk carries DialogResult.OK and is the AcceptButton, so Enter also
        /// triggers OnOk, while btCancel is the CancelButton for Escape.
        /// </summary>
        [DebuggerStepThrough()]
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(frmChooseRailing));
            gbLenght = new GroupBox();
            tbOffsetAfter = new TextBox();
            Label3 = new Label();
            tbOffsetBefore = new TextBox();
            Label4 = new Label();
            label2 = new Label();
            chbShowInstanceForm = new CheckBox();
            tbOffset = new TextBox();
            label1 = new Label();
            cbRailingType = new ComboBox();
            Label2 = new Label();
            btOk = new Button();
            btCancel = new Button();
            gbLenght.SuspendLayout();
            this.SuspendLayout();
            // 
            // gbLenght
            // 
            gbLenght.Controls.Add(tbOffsetAfter);
            gbLenght.Controls.Add(Label3);
            gbLenght.Controls.Add(tbOffsetBefore);
            gbLenght.Controls.Add(Label4);
            gbLenght.Controls.Add(label2);
            gbLenght.Controls.Add(chbShowInstanceForm);
            gbLenght.Controls.Add(tbOffset);
            gbLenght.Controls.Add(label1);
            gbLenght.Controls.Add(cbRailingType);
            gbLenght.Controls.Add(Label2);
            gbLenght.Font = new Font("Microsoft Sans Serif", 10f);
            gbLenght.Location = new System.Drawing.Point(12, 7);
            gbLenght.Margin = new Padding(4);
            gbLenght.Name = "gbLenght";
            gbLenght.Padding = new Padding(4);
            gbLenght.Size = new Size(353, 186);
            gbLenght.TabIndex = 0;
            gbLenght.TabStop = false;
            // 
            // tbOffsetAfter
            // 
            tbOffsetAfter.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, Convert.ToByte(204));
            tbOffsetAfter.Location = new System.Drawing.Point(176, 126);
            tbOffsetAfter.Name = "tbOffsetAfter";
            tbOffsetAfter.Size = new Size(162, 20);
            tbOffsetAfter.TabIndex = 12;
            tbOffsetAfter.Text = "0";
            // 
            // Label3
            // 
            Label3.AutoSize = true;
            Label3.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, Convert.ToByte(204));
            Label3.Location = new System.Drawing.Point(15, 125);
            Label3.Margin = new Padding(4, 0, 4, 0);
            Label3.Name = "Label3";
            Label3.Size = new Size(82, 13);
            Label3.TabIndex = 11;
            Label3.Text = "Смещение после";
            // 
            // tbOffsetBefore
            // 
            tbOffsetBefore.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, Convert.ToByte(204));
            tbOffsetBefore.Location = new System.Drawing.Point(176, 91);
            tbOffsetBefore.Name = "tbOffsetBefore";
            tbOffsetBefore.Size = new Size(162, 20);
            tbOffsetBefore.TabIndex = 10;
            tbOffsetBefore.Text = "0";
            // 
            // Label4
            // 
            Label4.AutoSize = true;
            Label4.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, Convert.ToByte(204));
            Label4.Location = new System.Drawing.Point(15, 90);
            Label4.Margin = new Padding(4, 0, 4, 0);
            Label4.Name = "Label4";
            Label4.Size = new Size(82, 13);
            Label4.TabIndex = 9;
            Label4.Text = "Смещение до";
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, Convert.ToByte(204));
            label2.Location = new System.Drawing.Point(15, 160);
            label2.Margin = new Padding(4, 0, 4, 0);
            label2.Name = "label2";
            label2.Size = new Size(152, 13);
            label2.TabIndex = 8;
            label2.Text = "Показывать форму свойств";
            // 
            // chbShowInstanceForm
            // 
            chbShowInstanceForm.AutoSize = true;
            chbShowInstanceForm.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, Convert.ToByte(204));
            chbShowInstanceForm.ImageAlign = ContentAlignment.TopLeft;
            chbShowInstanceForm.Location = new System.Drawing.Point(176, 161);
            chbShowInstanceForm.Name = "chbShowInstanceForm";
            chbShowInstanceForm.RightToLeft = RightToLeft.Yes;
            chbShowInstanceForm.Size = new Size(15, 14);
            chbShowInstanceForm.TabIndex = 6;
            chbShowInstanceForm.TextAlign = ContentAlignment.TopLeft;
            chbShowInstanceForm.UseVisualStyleBackColor = true;
            // 
            // tbOffset
            // 
            tbOffset.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, Convert.ToByte(204));
            tbOffset.Location = new System.Drawing.Point(176, 56);
            tbOffset.Name = "tbOffset";
            tbOffset.Size = new Size(162, 20);
            tbOffset.TabIndex = 5;
            tbOffset.Text = "0";
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, Convert.ToByte(204));
            label1.Location = new System.Drawing.Point(15, 55);
            label1.Margin = new Padding(4, 0, 4, 0);
            label1.Name = "label1";
            label1.Size = new Size(87, 13);
            label1.TabIndex = 4;
            label1.Text = "Отступ до/после";
            // 
            // cbRailingType
            // 
            cbRailingType.DropDownStyle = ComboBoxStyle.DropDownList;
            cbRailingType.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, Convert.ToByte(204));
            cbRailingType.FormattingEnabled = true;
            cbRailingType.Location = new System.Drawing.Point(176, 20);
            cbRailingType.Name = "cbRailingType";
            cbRailingType.Size = new Size(162, 21);
            cbRailingType.TabIndex = 3;
            // 
            // Label2
            // 
            Label2.AutoSize = true;
            Label2.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, Convert.ToByte(204));
            Label2.Location = new System.Drawing.Point(15, 20);
            Label2.Margin = new Padding(4, 0, 4, 0);
            Label2.Name = "Label2";
            Label2.Size = new Size(62, 13);
            Label2.TabIndex = 2;
            Label2.Text = "Тип поруччя";
            // 
            // btOk
            // 
            btOk.DialogResult = DialogResult.OK;
            btOk.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, Convert.ToByte(204));
            this.btOk.Location = new System.Drawing.Point(267, 201);
            btOk.Margin = new Padding(4);
            btOk.Name = "btOk";
            btOk.Size = new Size(98, 24);
            btOk.TabIndex = 1;
            btOk.Text = "Применить";
            btOk.UseVisualStyleBackColor = true;
            // 
            // btCancel
            // 
            btCancel.DialogResult = DialogResult.Cancel;
            btCancel.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, Convert.ToByte(204));
            this.btCancel.Location = new System.Drawing.Point(12, 201);
            btCancel.Margin = new Padding(4);
            btCancel.Name = "btCancel";
            btCancel.Size = new Size(98, 24);
            btCancel.TabIndex = 2;
            btCancel.Text = "Отмена";
            btCancel.UseVisualStyleBackColor = true;
            // 
            // frmChooseRailing
            // 
            AcceptButton = btOk;
            this.AutoScaleDimensions = new SizeF(8f, 16f);
            this.AutoScaleMode = AutoScaleMode.Font;
            CancelButton = btCancel;
            this.ClientSize = new System.Drawing.Size(372, 237);
            this.Controls.Add(btCancel);
            this.Controls.Add(btOk);
            this.Controls.Add(gbLenght);
            this.Font = new Font("Microsoft Sans Serif", 10f);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Icon = (Icon)resources.GetObject("$this.Icon");
            this.Margin = new Padding(4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmChooseRailing";
            this.SizeGripStyle = SizeGripStyle.Hide;
            this.Text = "Выбор типа поручня";
            gbLenght.ResumeLayout(false);
            gbLenght.PerformLayout();
            this.ResumeLayout(false);
        }

        internal virtual GroupBox gbLenght
        {
            get
            {
                return withEventsField_gbLenght;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                withEventsField_gbLenght = value;
            }
        }

        internal virtual Label Label2
        {
            get
            {
                return withEventsField_Label2;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                withEventsField_Label2 = value;
            }
        }

        /// <summary>
        /// The setter removes OnOk from the previous button and adds it to the new one, so
        /// reassigning moves the subscription instead of doubling it; a fresh delegate for the same
        /// method and target compares equal, so the removal works.
        /// </summary>
        internal virtual Button btOk
        {
            get
            {
                return withEventsField_btOk;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler obj = new EventHandler(this.OnOk);
                Button withEventsField_btOk = this.withEventsField_btOk;
                if (withEventsField_btOk != null)
                {
                    withEventsField_btOk.Click -= obj;
                }

                this.withEventsField_btOk = value;
                withEventsField_btOk = this.withEventsField_btOk;
                if (withEventsField_btOk != null)
                {
                    withEventsField_btOk.Click += obj;
                }
            }
        }

        /// <summary>
        /// Same move-the-handler pattern as btOk, for OnCancel.
        /// </summary>
        internal virtual Button btCancel
        {
            get
            {
                return withEventsField_btCancel;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler obj = new EventHandler(this.OnCancel);
                Button withEventsField_btCancel = this.withEventsField_btCancel;
                if (withEventsField_btCancel != null)
                {
                    withEventsField_btCancel.Click -= obj;
                }

                this.withEventsField_btCancel = value;
                withEventsField_btCancel = this.withEventsField_btCancel;
                if (withEventsField_btCancel != null)
                {
                    withEventsField_btCancel.Click += obj;
                }
            }
        }

        internal virtual ComboBox cbRailingType
        {
            get
            {
                return withEventsField_cbRailingType;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                withEventsField_cbRailingType = value;
            }
        }

        internal virtual Label label1
        {
            get
            {
                return withEventsField_label1;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                withEventsField_label1 = value;
            }
        }

        internal virtual CheckBox chbShowInstanceForm
        {
            get
            {
                return withEventsField_chbShowInstanceForm;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                withEventsField_chbShowInstanceForm = value;
            }
        }

        internal virtual TextBox tbOffset
        {
            get
            {
                return withEventsField_tbOffset;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                withEventsField_tbOffset = value;
            }
        }

        internal virtual Label label2
        {
            get
            {
                return withEventsField_label2;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                withEventsField_label2 = value;
            }
        }

        internal virtual TextBox tbOffsetBefore
        {
            get
            {
                return withEventsField_tbOffsetBefore;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                withEventsField_tbOffsetBefore = value;
            }
        }

        internal virtual Label Label4
        {
            get
            {
                return withEventsField_Label4;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                withEventsField_Label4 = value;
            }
        }

        internal virtual TextBox tbOffsetAfter
        {
            get
            {
                return withEventsField_tbOffsetAfter;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                withEventsField_tbOffsetAfter = value;
            }
        }

        internal virtual Label Label3
        {
            get
            {
                return withEventsField_Label3;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                withEventsField_Label3 = value;
            }
        }

        /// <summary>
        /// Closes without saving; btCancel's DialogResult makes the dialog return Cancel.
        /// </summary>
        private void OnCancel(object sender, EventArgs e)
        {
            Close();
        }

        public object ReplaceValue(string str)
        {
            object ReplaceValueRet = default;
            char itm = CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator[0];
            str = str.Replace(".", Conversions.ToString(itm)).Replace(",", Conversions.ToString(itm));
            ReplaceValueRet = str;
            return ReplaceValueRet;
        }

        /// <summary>
        /// Same separator normalization as ReplaceValue, written back into the text box in place.
        /// </summary>
        public void ReplaceTextBox(TextBox txt)
        {
            char itm = CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator[0];
            txt.Text = txt.Text.Replace(".", Conversions.ToString(itm)).Replace(",", Conversions.ToString(itm));
        }

        /// <summary>
        /// Only boxes edited since OnLoad are normalized; the others still hold the text OnLoad
        /// produced. Checks run in order, and the first box that fails to parse gets focus.
        /// </summary>
        private void OnOk(object sender, EventArgs e)
        {
            if (isTextboxOffsetAddedReplaced)
            {
                ReplaceTextBox(tbOffset);
            }

            if (isTextboxOffsetBeforeAddedReplaced)
            {
                ReplaceTextBox(tbOffsetBefore);
            }

            if (isTextboxOffsetAfterAddedReplaced)
            {
                ReplaceTextBox(tbOffsetAfter);
            }

            // Read before validation but saved only when all three offsets parse.
            string sType = cbRailingType.Text;
            if (double.TryParse(tbOffset.Text, out double result) == false)

            {
                MessageBox.Show("Не верный ввод!", "Не возможно преобразовать!");
                tbOffset.Focus();
                // Resets the OK result that btOk would otherwise apply, so the dialog stays open
                // for correction.
                DialogResult = DialogResult.None;
            }

            else if (double.TryParse(tbOffsetBefore.Text, out double result1) == false)
            {
                MessageBox.Show("Не верный ввод!", "Не возможно преобразовать!");
                tbOffsetBefore.Focus();
                DialogResult = DialogResult.None;
            }
            else if (double.TryParse(tbOffsetAfter.Text, out double result2) == false)
            {
                MessageBox.Show("Не верный ввод!", "Не возможно преобразовать!");
                tbOffsetAfter.Focus();
                DialogResult = DialogResult.None;
            }
            else
            {
                // The check box is stored as "1" or "0", the value GetValueToCheckBox reads back
                // as checked or not.
                string isChecked = Conversions.ToString(Interaction.IIf(chbShowInstanceForm.Checked, "1", "0"));

                // The type name is always saved, even when nothing is selected and the combo text
                // is empty.
                clReestrParam.saveValueToReestr("RailingTypeName", subfolderName, sType);
                // Untouched offsets keep their stored value. An edited offset is saved in internal
                // units; for example, with millimetres displayed, 300 is stored as about 0.984
                // (300 / 304.8 feet).
                if (isTextboxOffsetAddedReplaced)
                {
                    clReestrParam.saveValueToReestr("OffsetAdded", subfolderName, convertToFeet(doc, result).ToString());
                }

                if (isTextboxOffsetBeforeAddedReplaced)
                {
                    clReestrParam.saveValueToReestr("OffsetBeforeAdded", subfolderName, convertToFeet(doc, result1).ToString());
                }

                if (isTextboxOffsetAfterAddedReplaced)
                {
                    clReestrParam.saveValueToReestr("OffsetAfterAdded", subfolderName, convertToFeet(doc, result2).ToString());
                }

                clReestrParam.saveValueToReestr("ShowInstanceForm", subfolderName, isChecked);

                // Sets OK explicitly because an earlier failed attempt may have left DialogResult
                // at None.
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        /// <summary>
        /// Handlers are attached only at the end of OnLoad, so these flags record user edits and
        /// not the restore.
        /// </summary>
        private void tbOffset_TextChanged(object sender, EventArgs e)
        {
            isTextboxOffsetAddedReplaced = true;
        }

        private void tbOffsetBefore_TextChanged(object sender, EventArgs e)
        {
            isTextboxOffsetBeforeAddedReplaced = true;
        }

        private void tbOffsetAfter_TextChanged(object sender, EventArgs e)
        {
            isTextboxOffsetAfterAddedReplaced = true;
        }

        /// <summary>
        /// The throwaway TextBox only receives the saved type name from GetValueToTextBox. The
        /// program folder is created before the subfolder beneath it is used.
        /// </summary>
        private void OnLoad(object sender, EventArgs e)
        {
            var textBox = new TextBox();
            clReestrParam.MakeReestrFolder(clReestrParam.putProg);
            clReestrParam.MakeReestrFolder(subfolderName);
            clReestrParam.GetValueToTextBox("RailingTypeName", textBox, subfolderName, string.Empty);

            // The saved name is selected only if it matches an item exactly, using a
            // case-sensitive binary comparison; otherwise the combo box stays unselected.
            foreach (var item in cbRailingType.Items)
            {
                if (Operators.CompareString(item.ToString(), textBox.Text, false) == 0)
                {
                    cbRailingType.Text = textBox.Text;
                }
            }

            // Number of decimals shown for restored offsets; midpoints round away from zero.
            int round = 3;

            // When nothing is stored, the default is convertToFeet(doc, 0), which is 0. A stored
            // 0.984251968503937 with millimetres displayed comes back as 300 and shows as "300".
            double tolerance = Conversions.ToDouble(ReplaceValue(clReestrParam.GetValue("OffsetAdded", subfolderName, convertToFeet(doc, 0).ToString())));
            tbOffset.Text = Math.Round(convertFromFeetToUnits(doc, tolerance), round, MidpointRounding.AwayFromZero).ToString();

            double tolerance1 = Conversions.ToDouble(ReplaceValue(clReestrParam.GetValue("OffsetBeforeAdded", subfolderName, convertToFeet(doc, 0).ToString())));
            tbOffsetBefore.Text = Math.Round(convertFromFeetToUnits(doc, tolerance1), round, MidpointRounding.AwayFromZero).ToString();

            double tolerance2 = Conversions.ToDouble(ReplaceValue(clReestrParam.GetValue("OffsetAfterAdded", subfolderName, convertToFeet(doc, 0).ToString())));
            tbOffsetAfter.Text = Math.Round(convertFromFeetToUnits(doc, tolerance2), round, MidpointRounding.AwayFromZero).ToString();

            // Restores the check box; it stays unchecked if nothing is stored.
            clReestrParam.GetValueToCheckBox("ShowInstanceForm", chbShowInstanceForm, subfolderName, false);

            // Attached after the restoring assignments above. Attaching them earlier would flag
            // every offset as edited and make OnOk re-save all three.
            tbOffset.TextChanged += new EventHandler(this.tbOffset_TextChanged);
            tbOffsetBefore.TextChanged += new EventHandler(this.tbOffsetBefore_TextChanged);
            tbOffsetAfter.TextChanged += new EventHandler(this.tbOffsetAfter_TextChanged);
        }

        /// <summary>
        /// Converts a value in the project's length display unit to Revit internal units (feet),
        /// using the format options of the document's length units.
        /// </summary>
        public double convertToFeet(Document doc, double val)
        {
            double convertToFeetRet = default;
            var units = doc.GetUnits();
            FormatOptions formatOptions = units.GetFormatOptions(UnitType.UT_Length);
            double real = UnitUtils.ConvertToInternalUnits(val, formatOptions.DisplayUnits);
            convertToFeetRet = real;
            return convertToFeetRet;
        }

        /// <summary>
        /// Inverse of convertToFeet: turns an internal length into the document's length display
        /// unit.
        /// </summary>
        public double convertFromFeetToUnits(Document doc, double val)
        {
            double convertFromFeetToUnitsRet = default;
            var units = doc.GetUnits();
            FormatOptions formatOptions = units.GetFormatOptions(UnitType.UT_Length);
            double real = UnitUtils.ConvertFromInternalUnits(val, formatOptions.DisplayUnits);
            convertFromFeetToUnitsRet = real;
            return convertFromFeetToUnitsRet;
        }

        /// <summary>
        /// Escape closes the dialog with Cancel, saving nothing.
        /// </summary>
        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                DialogResult = DialogResult.Cancel;
                Close();
            }
        }
    }
}
