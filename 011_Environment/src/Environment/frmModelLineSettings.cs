/*
 * Edits three settings kept in a Revit document through ClDataStorage: a color shown as the
 * preview box's background, a text note type name and a checkbox flag. On load the form translates
 * its captions, reads the saved values inside a transaction and fills the combo box with the
 * document's text note type names. The color button only changes the preview. The OK handler
 * writes all three values back in one transaction and closes, while Cancel closes without writing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using Storage;
using MultiLan;
using Color = System.Drawing.Color;

namespace Environment
{
    public partial class frmModelLineSettings
    {
        private Document m_Doc;
        private string s_appName;

        /// <summary>
        /// The Load handler is attached here but runs only when the form is shown, by which time
        /// InitializeComponent has built the controls and m_Doc is set.
        /// </summary>
        public frmModelLineSettings(Document doc)
        {
            Load += this.frmTransformLineSetting_Load;
            s_appName = StringDecoder.jb(1483198644);
            InitializeComponent();
            m_Doc = doc;
        }

        private void btn_CancelButton(object sender, EventArgs e)
        {
            Close();
        }

        public void ReplaceTextBox(System.Windows.Forms.TextBox txt)
        {
            // Uses the culture's currency decimal separator, not the number one; where that
            // separator is ",", both decoded substrings in the box become ",".
            char c = Conversions.ToChar(CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator);
            txt.Text = txt.Text.Replace(StringDecoder.jb(1483168584), Conversions.ToString(c)).Replace(StringDecoder.jb(1483168576), Conversions.ToString(c));
        }

        private void btn_Ok(object sender, EventArgs e)
        {
            Transaction transaction = new Transaction(m_Doc, TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483103928)));
            transaction.Start();
            ClDataStorage dataStorage = new ClDataStorage(m_Doc);
            // The color is stored as its signed ARGB integer in decimal text. For example,
            // Color.Red gives "-65536", which the load handler turns back into the same color with
            // Convert.ToInt32 and Color.FromArgb.
            Color backColor = m_ColorPreview.BackColor;
            dataStorage.WriteField(StringDecoder.jb(1483198554), backColor.ToArgb().ToString());
            dataStorage.WriteField(StringDecoder.jb(1483103911), m_TextStyleComboBox.Text);
            // All three writes share one transaction, committed before the form closes.
            dataStorage.WriteBoolField(StringDecoder.jb(1483103823), m_EnableCheckBox.Checked);
            transaction.Commit();
            Close();
        }

        private void frmTransformLineSetting_Load(object sender, EventArgs e)
        {
            Icon = ResourceConfigurator.WinIcon;
            Text = TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483103870));
            m_ColorGroup.Text = TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483103761));
            m_ColorLabel.Text = TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483103747));
            m_TextStyleGroup.Text = TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483103797));
            m_EnableCheckBox.Text = TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483104218));
            m_OkButton.Text = TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483187505));
            m_CancelButton.Text = TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483104206));
            Transaction transaction = new Transaction(m_Doc, TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483104242)));
            transaction.Start();
            ClDataStorage dataStorage = new ClDataStorage(m_Doc);
            // With no saved value the default is Color.Black's ARGB, "-16777216", so the preview
            // starts black.
            string data = dataStorage.ReadField(StringDecoder.jb(1483198554), Color.Black.ToArgb().ToString());
            m_ColorPreview.BackColor = Color.FromArgb(Convert.ToInt32(data));
            string data2 = dataStorage.ReadField(StringDecoder.jb(1483103911), Color.Black.ToArgb().ToString());
            FillTextNoteTypes(data2);
            m_EnableCheckBox.Checked = dataStorage.ReadBoolField(StringDecoder.jb(1483103823), false);
            transaction.Commit();
        }

        /// <summary>
        /// The saved name is selected if the document has a type with that exact name. An empty or
        /// unmatched name falls back to the first listed type, and with no types nothing is
        /// selected.
        /// </summary>
        private void FillTextNoteTypes(string nameTextType)
        {
            List<TextNoteType> list = new FilteredElementCollector(m_Doc).OfClass(typeof(TextNoteType)).WhereElementIsElementType().Cast<TextNoteType>().ToList();
            List<string> list2 = list.Select((TextNoteType noteType) => noteType.Name).ToList();
            m_TextStyleComboBox.Items.AddRange(list2.ToArray());
            // A binary comparison against the empty string, so any non-empty name, even
            // whitespace, takes this branch.
            if (Conversions.ToBoolean(Interaction.IIf(Operators.CompareString(nameTextType, string.Empty, false) != 0, true, false)))
            {
                if (m_TextStyleComboBox.Items.Contains(nameTextType))
                {
                    m_TextStyleComboBox.Text = nameTextType;
                    return;
                }
                if (m_TextStyleComboBox.Items.Count > 0)
                {
                    m_TextStyleComboBox.Text = Conversions.ToString(m_TextStyleComboBox.Items[0]);
                    return;
                }
            }
            else if (m_TextStyleComboBox.Items.Count > 0)
            {
                m_TextStyleComboBox.Text = Conversions.ToString(m_TextStyleComboBox.Items[0]);
            }
        }

        /// <summary>
        /// A missing registry value, or any text other than the decoded string (compared
        /// case-sensitively), leaves the box unchecked.
        /// </summary>
        public void GetFieldFromReestr(string parName, System.Windows.Forms.CheckBox cb)
        {
            string text = string.Empty;
            if (!RegistryHelper.TryReadRegistryValue(s_appName, parName, ref text))
            {
                cb.Checked = false;
                return;
            }
            if (Operators.CompareString(text, StringDecoder.jb(1483169249), false) == 0)
            {
                cb.Checked = true;
                return;
            }
            cb.Checked = false;
        }

        private void btn_IconSelect(object sender, EventArgs e)
        {
            ColorDialog colorDialog = new ColorDialog();
            colorDialog.Color = m_ColorPreview.BackColor;
            // Only an OK result changes the preview. The dialog opens on the current preview
            // color, and the choice reaches storage only when the form's own OK button is pressed.
            if (colorDialog.ShowDialog() == DialogResult.OK)
            {
                new RegistryStore();
                Color color = colorDialog.Color;
                m_ColorPreview.BackColor = color;
            }
        }
    }
}
