/*
 * Shows a Revit dialog where the user picks one element from a list the caller supplies and,
 * optionally, one level from the document. The constructor stores the document and the element
 * list. On Load, the form takes its captions from localized resources, fills the family combo from
 * the list and the level combo from all Level elements in the document, then disables the level
 * combo. Ticking the checkbox enables the level combo. Apply needs a selection and then sets
 * DialogResult to OK. After that the caller reads elId for the chosen element and z for the chosen
 * level's elevation.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Windows.Forms;
namespace prjImportTopo
{
    [Microsoft.VisualBasic.CompilerServices.DesignerGenerated()]
    public class frmChooseFamily : System.Windows.Forms.Form
    {
        /// <summary>
        /// The Load handler is attached before InitializeComponent, but doc and lst are stored
        /// after it. This works because Load fires only when the form is shown, so
        /// frmChooseFamily_Load always sees both fields set.
        /// </summary>
        public frmChooseFamily(Autodesk.Revit.DB.Document doc, List<Autodesk.Revit.DB.Element> lst)
        {
            this.Load += new System.EventHandler(frmChooseFamily_Load);
            InitializeComponent();
            oDoc = doc;
            oListElements = lst;

        }

        //Форма переопределяет метод Dispose, чтобы очистить список компонентов.
        [System.Diagnostics.DebuggerNonUserCode()]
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

        //Является обязательной для конструктора форм Windows Forms
        private System.ComponentModel.IContainer components;

        //Примечание: следующая процедура является обязательной для конструктора форм Windows Forms
        //Для ее изменения используйте конструктор форм Windows.  
        //Не изменяйте ее в редакторе исходного кода.
        [System.Diagnostics.DebuggerStepThrough()]
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(prjImportTopo.frmChooseFamily));
            this.COMBOBOX_FAMILY_SYMBOLS = new System.Windows.Forms.ComboBox();
            this.BTN_APPLY = new System.Windows.Forms.Button();
            this.BTN_CANCEL = new System.Windows.Forms.Button();
            this.LABEL_FAMILY_CHOOSE = new System.Windows.Forms.Label();
            this.LABEL_ADD_ALSO_COORD = new System.Windows.Forms.Label();
            this.COMBOBOX_LEVELS = new System.Windows.Forms.ComboBox();
            this.CHECKBOX_ADD_FOR_LEVELS = new System.Windows.Forms.CheckBox();
            this.GroupBox1 = new System.Windows.Forms.GroupBox();
            this.GroupBox1.SuspendLayout();
            this.SuspendLayout();
            // COMBOBOX_FAMILY_SYMBOLS
            // 
            this.COMBOBOX_FAMILY_SYMBOLS.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
            this.COMBOBOX_FAMILY_SYMBOLS.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.COMBOBOX_FAMILY_SYMBOLS.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 204);
            this.COMBOBOX_FAMILY_SYMBOLS.FormattingEnabled = true;
            this.COMBOBOX_FAMILY_SYMBOLS.Location = new System.Drawing.Point(11, 28);
            this.COMBOBOX_FAMILY_SYMBOLS.Name = "COMBOBOX_FAMILY_SYMBOLS";
            this.COMBOBOX_FAMILY_SYMBOLS.Size = new System.Drawing.Size(240, 21);
            this.COMBOBOX_FAMILY_SYMBOLS.TabIndex = 0;
            // 
            // BTN_APPLY
            // 
            this.BTN_APPLY.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.BTN_APPLY.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 204);
            this.BTN_APPLY.Location = new System.Drawing.Point(169, 131);
            this.BTN_APPLY.Name = "BTN_APPLY";
            this.BTN_APPLY.Size = new System.Drawing.Size(98, 24);
            this.BTN_APPLY.TabIndex = 1;
            this.BTN_APPLY.Text = "Прим&енить";
            this.BTN_APPLY.UseVisualStyleBackColor = true;
            // 
            // BTN_CANCEL
            // 
            this.BTN_CANCEL.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.BTN_CANCEL.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 204);
            this.BTN_CANCEL.Location = new System.Drawing.Point(8, 131);
            this.BTN_CANCEL.Name = "BTN_CANCEL";
            this.BTN_CANCEL.Size = new System.Drawing.Size(98, 24);
            this.BTN_CANCEL.TabIndex = 2;
            this.BTN_CANCEL.Text = "&Отменить";
            this.BTN_CANCEL.UseVisualStyleBackColor = true;
            // 
            // LABEL_FAMILY_CHOOSE
            // 
            this.LABEL_FAMILY_CHOOSE.AutoSize = true;
            this.LABEL_FAMILY_CHOOSE.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 204);
            this.LABEL_FAMILY_CHOOSE.Location = new System.Drawing.Point(19, 8);
            this.LABEL_FAMILY_CHOOSE.Name = "LABEL_FAMILY_CHOOSE";
            this.LABEL_FAMILY_CHOOSE.Size = new System.Drawing.Size(36, 13);
            this.LABEL_FAMILY_CHOOSE.TabIndex = 3;
            this.LABEL_FAMILY_CHOOSE.Text = "Text11";
            // 
            // LABEL_ADD_ALSO_COORD
            // 
            this.LABEL_ADD_ALSO_COORD.AutoSize = true;
            this.LABEL_ADD_ALSO_COORD.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 204);
            this.LABEL_ADD_ALSO_COORD.Location = new System.Drawing.Point(19, 79);
            this.LABEL_ADD_ALSO_COORD.Name = "LABEL_ADD_ALSO_COORD";
            this.LABEL_ADD_ALSO_COORD.Size = new System.Drawing.Size(33, 13);
            this.LABEL_ADD_ALSO_COORD.TabIndex = 5;
            this.LABEL_ADD_ALSO_COORD.Text = "Text22";
            // 
            // COMBOBOX_LEVELS
            // 
            this.COMBOBOX_LEVELS.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
            this.COMBOBOX_LEVELS.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.COMBOBOX_LEVELS.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 204);
            this.COMBOBOX_LEVELS.FormattingEnabled = true;
            this.COMBOBOX_LEVELS.Location = new System.Drawing.Point(11, 99);
            this.COMBOBOX_LEVELS.Name = "COMBOBOX_LEVELS";
            this.COMBOBOX_LEVELS.Size = new System.Drawing.Size(240, 21);
            this.COMBOBOX_LEVELS.TabIndex = 4;
            // 
            // CHECKBOX_ADD_FOR_LEVELS
            // 
            this.CHECKBOX_ADD_FOR_LEVELS.AutoSize = true;
            this.CHECKBOX_ADD_FOR_LEVELS.Location = new System.Drawing.Point(19, 56);
            this.CHECKBOX_ADD_FOR_LEVELS.Name = "CHECKBOX_ADD_FOR_LEVELS";
            this.CHECKBOX_ADD_FOR_LEVELS.Size = new System.Drawing.Size(70, 17);
            this.CHECKBOX_ADD_FOR_LEVELS.TabIndex = 6;
            this.CHECKBOX_ADD_FOR_LEVELS.Text = "Text111";
            this.CHECKBOX_ADD_FOR_LEVELS.UseVisualStyleBackColor = true;
            // 
            // GroupBox1
            // 
            this.GroupBox1.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
            this.GroupBox1.Controls.Add(this.LABEL_ADD_ALSO_COORD);
            this.GroupBox1.Controls.Add(this.CHECKBOX_ADD_FOR_LEVELS);
            this.GroupBox1.Location = new System.Drawing.Point(8, -3);
            this.GroupBox1.Name = "GroupBox1";
            this.GroupBox1.Size = new System.Drawing.Size(259, 128);
            this.GroupBox1.TabIndex = 7;
            this.GroupBox1.TabStop = false;
            // 
            // frmChooseFamily
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6.0f, 13.0f);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(276, 166);
            this.Controls.Add(this.GroupBox1);
            this.Controls.Add(this.COMBOBOX_LEVELS);
            this.Controls.Add(this.COMBOBOX_FAMILY_SYMBOLS);
            this.Controls.Add(this.BTN_CANCEL);
            this.Controls.Add(this.LABEL_FAMILY_CHOOSE);
            this.Controls.Add(this.BTN_APPLY);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("frmChooseFamily.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmChooseFamily";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Выбрать тип семейства и уровень";
            this.GroupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        internal virtual System.Windows.Forms.ComboBox COMBOBOX_FAMILY_SYMBOLS
        {
            get
            {
                return COMBOBOX_FAMILY_SYMBOLS_;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                COMBOBOX_FAMILY_SYMBOLS_ = value;
            }
        }

        /// <summary>
        /// The setter detaches BTN_APPLY_Click from the old button and attaches it to the new one.
        /// So the assignment in InitializeComponent is what wires the click. Removing with a fresh
        /// delegate still works because delegates compare by target and method.
        /// </summary>
        internal virtual System.Windows.Forms.Button BTN_APPLY
        {
            get
            {
                return BTN_APPLY_;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                System.EventHandler handler = new EventHandler(BTN_APPLY_Click);
                if (BTN_APPLY_ != null)
                {
                    BTN_APPLY_.Click -= handler;
                }

                BTN_APPLY_ = value;
                if (BTN_APPLY_ != null)
                {
                    BTN_APPLY_.Click += handler;
                }
            }
        }

        /// <summary>
        /// Same wiring pattern as BTN_APPLY, using BTN_CANCEL_Click.
        /// </summary>
        internal virtual System.Windows.Forms.Button BTN_CANCEL
        {
            get
            {
                return _BTN_CANCEL;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                System.EventHandler handler = new EventHandler(BTN_CANCEL_Click);
                if (_BTN_CANCEL != null)
                {
                    _BTN_CANCEL.Click -= handler;
                }

                _BTN_CANCEL = value;
                if (_BTN_CANCEL != null)
                {
                    _BTN_CANCEL.Click += handler;
                }
            }
        }

        internal virtual System.Windows.Forms.Label LABEL_FAMILY_CHOOSE
        {
            get
            {
                return LABEL_FAMILY_CHOOSE_;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                LABEL_FAMILY_CHOOSE_ = value;
            }
        }

        internal virtual System.Windows.Forms.Label LABEL_ADD_ALSO_COORD
        {
            get
            {
                return LABEL_ADD_ALSO_COORD_;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                LABEL_ADD_ALSO_COORD_ = value;
            }
        }

        internal virtual System.Windows.Forms.ComboBox COMBOBOX_LEVELS
        {
            get
            {
                return this._COMBOBOX_LEVELS;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                this._COMBOBOX_LEVELS = value;
            }
        }

        /// <summary>
        /// Same wiring pattern, for CheckedChanged. This keeps the level combo's enabled state tied
        /// to the checkbox from the moment InitializeComponent assigns the control.
        /// </summary>
        internal virtual System.Windows.Forms.CheckBox CHECKBOX_ADD_FOR_LEVELS
        {
            get
            {
                return this._CHECKBOX_ADD_FOR_LEVELS;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                System.EventHandler handler = new EventHandler(CHECKBOX_ADD_FOR_LEVELS_CheckedChanged);
                if (this._CHECKBOX_ADD_FOR_LEVELS != null)
                {
                    this._CHECKBOX_ADD_FOR_LEVELS.CheckedChanged -= handler;
                }

                this._CHECKBOX_ADD_FOR_LEVELS = value;
                if (this._CHECKBOX_ADD_FOR_LEVELS != null)
                {
                    this._CHECKBOX_ADD_FOR_LEVELS.CheckedChanged += handler;
                }
            }
        }

        internal virtual System.Windows.Forms.GroupBox GroupBox1
        {
            get
            {
                return this._GroupBox1;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                this._GroupBox1 = value;
            }
        }

        /// <summary>
        /// Returns the Revit id of the chosen element. It uses SelectedValue when that is non-null
        /// and otherwise falls back to the item at SelectedIndex. It returns null when the combo is
        /// empty or nothing is selected, for example if the dialog is closed through Cancel.
        /// </summary>
        public Autodesk.Revit.DB.ElementId elId
        {
            get
            {
                if (COMBOBOX_FAMILY_SYMBOLS.SelectedValue != null)
                    return ((frmChooseFamily.ComboItemForList)COMBOBOX_FAMILY_SYMBOLS.SelectedValue).elementId;

                // Both conditions are evaluated, since | does not short-circuit. Each one only
                // reads combo state, so the result is the same as with ||.
                if ((COMBOBOX_FAMILY_SYMBOLS.Items.Count == 0) | (COMBOBOX_FAMILY_SYMBOLS.SelectedIndex == -1))
                    return null;
                else
                    return ((frmChooseFamily.ComboItemForList)COMBOBOX_FAMILY_SYMBOLS.Items[COMBOBOX_FAMILY_SYMBOLS.SelectedIndex]).elementId;
            }
            set
            {
                Autodesk.Revit.DB.ElementId elId = ((frmChooseFamily.ComboItemForList)COMBOBOX_FAMILY_SYMBOLS.SelectedValue).elementId;
            }
        }

        /// <summary>
        /// Returns the selected level's ProjectElevation, in Revit's internal length units, only
        /// while the level combo is enabled. It returns 0 when the checkbox is off or no level is
        /// picked. The caller therefore cannot tell either of those cases apart from a level whose
        /// elevation is 0.
        /// </summary>
        public double z
        {
            get
            {
                if (COMBOBOX_LEVELS.Enabled == true)
                {
                    var current_LEVELS = (ComboItem)COMBOBOX_LEVELS.SelectedItem;
                    if (current_LEVELS != null)
                    {
                        // The cast holds because frmChooseFamily_Load stores the Level element
                        // itself in ComboItem.Value.
                        Level oLevel = (Level)current_LEVELS.Value;
                        return oLevel.ProjectElevation;
                    }

                    else
                        return 0;
                }

                else
                    return 0;
            }
        }

        private void frmChooseFamily_Load(object sender, System.EventArgs e)
        {
            // All visible captions are replaced at load time. The placeholder texts set in
            // InitializeComponent never reach the user.
            this.Text = My.Resources.langu.captionFamilyChoosing;

            LABEL_FAMILY_CHOOSE.Text = My.Resources.langu.lbFamilyText;
            this.CHECKBOX_ADD_FOR_LEVELS.Text = My.Resources.langu.cbIsLevelText;
            LABEL_ADD_ALSO_COORD.Text = My.Resources.langu.lbLevelText;
            BTN_APPLY.Text = My.Resources.langu.btnOkText;
            BTN_CANCEL.Text = My.Resources.langu.btnCancelText;


            // Each element becomes one ComboItemForList. Its Name is shown in the list and its Id
            // is kept for elId. The list order matches oListElements.
            foreach (Autodesk.Revit.DB.Element oElement in oListElements)
            {
                var oItem = new ComboItemForList(oElement);
                COMBOBOX_FAMILY_SYMBOLS.Items.Add(oItem);
            }



            // The collector returns every Level in the document. Each id is then resolved back to
            // its element, so the combo follows the collector's order.
            List<ElementId> collectedLevels = (new FilteredElementCollector(oDoc)).OfClass(typeof(Level)).ToElementIds().ToList();
            for (int i = 0; i <= collectedLevels.Count - 1; i++)
            {
                var oLvl_unknownCast = oDoc.GetElement(collectedLevels[i]);
                Level oLev = (Level)oLvl_unknownCast;
                var aItem = new ComboItem();

                var nameLevel = oLev.Name;
                aItem.Text = nameLevel;
                // The element is stored rather than its name, so z can read the elevation later
                // without another document lookup.
                aItem.Value = oLvl_unknownCast;
                COMBOBOX_LEVELS.Items.Add(aItem);
            }

            // The combo starts disabled to match the checkbox, which starts unchecked. As a result
            // z returns 0 until the user opts in.
            this.COMBOBOX_LEVELS.Enabled = false;
        }

        private void BTN_APPLY_Click(object sender, System.EventArgs e)
        {
            // With no element chosen, the form warns the user and stays open, so an OK result
            // always comes with a selection.
            if (COMBOBOX_FAMILY_SYMBOLS.SelectedIndex == -1)
            {
                System.Windows.MessageBox.Show(My.Resources.langu.msgFamilyNotSelectedText, My.Resources.langu.msgCaptionMessage);
                return;
            }

            // The dialog closes with OK only when an element list was supplied. If oListElements
            // is null, the click does nothing after the selection check.
            if (oListElements != null)
            {
                this.DialogResult = System.Windows.Forms.DialogResult.OK;
                Close();
            }
        }

        /// <summary>
        /// DialogResult is left unset here. When the form was shown with ShowDialog, closing it
        /// this way gives DialogResult.Cancel.
        /// </summary>
        private void BTN_CANCEL_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }

        private void CHECKBOX_ADD_FOR_LEVELS_CheckedChanged(object sender, System.EventArgs e)
        {
            this.COMBOBOX_LEVELS.Enabled = this.CHECKBOX_ADD_FOR_LEVELS.Checked;
        }

        /// <summary>
        /// A text/value pair for combo items. Because no DisplayMember is set, the combo shows
        /// ToString, which returns Text, while Value carries any object.
        /// </summary>
        public class ComboItem
        {
            private string _Text;
            private object _Value;

            public ComboItem()
            {
            }

            public string Text
            {
                get
                {
                    return _Text;
                }

                set
                {
                    _Text = value;
                }
            }

            public object Value
            {
                get
                {
                    return _Value;
                }

                set
                {
                    _Value = value;
                }
            }

            public override string ToString()
            {
                return Text;
            }
        }

        /// <summary>
        /// Captures an element's Id and Name when constructed. Later renames in the document are
        /// not reflected in the list.
        /// </summary>
        private sealed class ComboItemForList
        {
            public ElementId elementId;
            private string oNameId;

            public ComboItemForList(Autodesk.Revit.DB.Element oElem)
            {
                elementId = oElem.Id;
                oNameId = oElem.Name;
            }

            public override string ToString()
            {
                return oNameId;
            }
        }

        private System.Windows.Forms.ComboBox COMBOBOX_FAMILY_SYMBOLS_;
        private System.Windows.Forms.Button BTN_APPLY_;
        private System.Windows.Forms.Button _BTN_CANCEL;
        private System.Windows.Forms.Label LABEL_FAMILY_CHOOSE_;
        private System.Windows.Forms.Label LABEL_ADD_ALSO_COORD_;
        private System.Windows.Forms.ComboBox _COMBOBOX_LEVELS;
        private System.Windows.Forms.CheckBox _CHECKBOX_ADD_FOR_LEVELS;
        private System.Windows.Forms.GroupBox _GroupBox1;
        /// <summary>
        /// This is the caller's list, passed in by reference. It is read on Load and checked for
        /// null in BTN_APPLY_Click.
        /// </summary>
        private List<Autodesk.Revit.DB.Element> oListElements;
        /// <summary>
        /// The Revit document used only to collect and resolve levels in frmChooseFamily_Load.
        /// </summary>
        private Autodesk.Revit.DB.Document oDoc = null;
    }
}
