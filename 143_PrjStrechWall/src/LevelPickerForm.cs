/*
 * Shows a modal dialog that lists every Level in a Revit document and returns the one the user
 * picks. The constructor stores the document and sets translated texts. The list is filled only
 * when the form loads, so the document is already in place before ShowDialog fills it. Ok closes
 * with DialogResult.OK only once a level is selected, and callers then read it through
 * GetSelectedLevel. The button click handlers are attached by the property setters when
 * InitializeComponent assigns the buttons.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using MultiLan;

[DesignerGenerated]
internal sealed partial class LevelPickerForm : System.Windows.Forms.Form
{
    private IContainer components;
    private Button _okButton;
    private Button _cancelButton;
    private Label _infoLabel;
    private ComboBox _levelComboBox;
    private GroupBox _optionsGroup;
    private Label _hintLabel;
    /// <summary>
    /// Document whose levels fill the combo box on load; set once by the constructor.
    /// </summary>
    private Autodesk.Revit.DB.Document Curdoc;
    public LevelPickerForm(Autodesk.Revit.DB.Document doc)
    {
        // Subscribed before InitializeComponent; the handler runs only when the form is first
        // shown, by which time Curdoc has been set.
        Load += new System.EventHandler(LevelPickerForm_Load);
        InitializeComponent();
        // Runs after InitializeComponent, so these translated texts replace the designer's
        // placeholder texts, including both button captions.
        Text = TranslatorHolder.GetTranslator().Translate("Schedule for Extrusion Start At Parameter");
        HintLabel.Text = TranslatorHolder.GetTranslator().Translate("Cannot write Start At of Extrusion element, element already has Start At instance parameter. Write Start At parameter to family type instead.");
        InfoLabel.Text = TranslatorHolder.GetTranslator().Translate("Family type level on wall family:");
        OkButton.Text = TranslatorHolder.GetTranslator().Translate("Ok");
        CancelButton.Text = TranslatorHolder.GetTranslator().Translate("Cancel");
        Curdoc = doc;
        // Replaces the icon that InitializeComponent loaded from resources.
        Icon = ResourceConfigurator.WinIcon;
    }
    [DebuggerNonUserCode]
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

    [DebuggerStepThrough]
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LevelPickerForm));
        OkButton = new System.Windows.Forms.Button();
        CancelButton = new System.Windows.Forms.Button();
        InfoLabel = new System.Windows.Forms.Label();
        LevelComboBox = new System.Windows.Forms.ComboBox();
        OptionsGroup = new System.Windows.Forms.GroupBox();
        HintLabel = new System.Windows.Forms.Label();
        OptionsGroup.SuspendLayout();
        SuspendLayout();
        OkButton.Anchor = ((AnchorStyles.Bottom | AnchorStyles.Right));
        OkButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 204);
        OkButton.Location = new System.Drawing.Point(182, 136);
        OkButton.Name = "offsetlbl";
        OkButton.Size = new System.Drawing.Size(98, 24);
        OkButton.TabIndex = 1;
        OkButton.Text = "Cancel";
        OkButton.UseVisualStyleBackColor = true;
        CancelButton.Anchor = ((AnchorStyles.Bottom | AnchorStyles.Left));
        CancelButton.DialogResult = DialogResult.Cancel;
        CancelButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 204);
        CancelButton.Location = new System.Drawing.Point(5, 136);
        CancelButton.Name = "btnCancel";
        CancelButton.Size = new System.Drawing.Size(98, 24);
        CancelButton.TabIndex = 2;
        CancelButton.Text = "Ok";
        CancelButton.UseVisualStyleBackColor = true;
        InfoLabel.AutoSize = true;
        InfoLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 204);
        InfoLabel.Location = new System.Drawing.Point(6, 62);
        InfoLabel.Name = "Headerlbl";
        InfoLabel.Size = new System.Drawing.Size(33, 13);
        InfoLabel.TabIndex = 5;
        InfoLabel.Text = "lbl";
        LevelComboBox.Anchor = ((AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right));
        LevelComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        LevelComboBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 204);
        LevelComboBox.FormattingEnabled = true;
        LevelComboBox.Location = new System.Drawing.Point(6, 83);
        LevelComboBox.Name = "cmbLevel";
        LevelComboBox.Size = new System.Drawing.Size(260, 21);
        LevelComboBox.TabIndex = 4;
        OptionsGroup.Anchor = ((AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right));
        OptionsGroup.Controls.Add(HintLabel);
        OptionsGroup.Controls.Add(InfoLabel);
        OptionsGroup.Controls.Add(LevelComboBox);
        OptionsGroup.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 204);
        OptionsGroup.Location = new System.Drawing.Point(5, 10);
        OptionsGroup.Name = "CreLvl";
        OptionsGroup.Size = new System.Drawing.Size(275, 118);
        OptionsGroup.TabIndex = 7;
        OptionsGroup.TabStop = false;
        HintLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 204);
        HintLabel.Location = new System.Drawing.Point(10, 16);
        HintLabel.Name = "Header";
        HintLabel.Size = new System.Drawing.Size(259, 42);
        HintLabel.TabIndex = 6;
        HintLabel.Text = "Cannot write Start At of Extrusion element, element already has Start At instance parameter. Write Start At parameter to family type instead.";
        AcceptButton = OkButton;
        AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
        AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        base.CancelButton = CancelButton;
        ClientSize = new System.Drawing.Size(284, 170);
        Controls.Add(CancelButton);
        Controls.Add(OkButton);
        Controls.Add(OptionsGroup);
        Icon = (System.Drawing.Icon)(resources.GetObject("$this.Icon"));
        MaximizeBox = false;
        MaximumSize = new System.Drawing.Size(300, 209);
        MinimizeBox = false;
        MinimumSize = new System.Drawing.Size(300, 209);
        Name = "Write_Extrusion_Start_At_Dialog";
        StartPosition = System.Windows.Forms.FormStartPosition.Manual;
        Text = "Schedule for Extrusion Start At Parameter";
        OptionsGroup.ResumeLayout(false);
        OptionsGroup.PerformLayout();
        ResumeLayout(false);
    }

    internal Button OkButton
    {
        get
        {
            return _okButton;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        set
        {
            // Moves the Click handler from the old button to the new one, so btnOk_Click stays
            // attached only to the button held in the field, including when InitializeComponent
            // first assigns it.
            EventHandler value2 = btnOk_Click;
            Button button = _okButton;
            if (button != null)
            {
                button.Click -= value2;
            }
            _okButton = value;
            button = _okButton;
            if (button != null)
            {
                button.Click += value2;
            }
        }
    }

    /// <summary>
    /// Hides Form.CancelButton; InitializeComponent sets the form's own cancel button through
    /// base.CancelButton.
    /// </summary>
    internal new Button CancelButton
    {
        get
        {
            return _cancelButton;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        set
        {
            // Same handler swap as OkButton, here for btnCancel_Click.
            EventHandler value2 = btnCancel_Click;
            Button button = _cancelButton;
            if (button != null)
            {
                button.Click -= value2;
            }
            _cancelButton = value;
            button = _cancelButton;
            if (button != null)
            {
                button.Click += value2;
            }
        }
    }

    internal Label InfoLabel
    {
        get
        {
            return _infoLabel;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        set
        {
            _infoLabel = value;
        }
    }

    internal ComboBox LevelComboBox
    {
        get
        {
            return _levelComboBox;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        set
        {
            _levelComboBox = value;
        }
    }

    internal GroupBox OptionsGroup
    {
        get
        {
            return _optionsGroup;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        set
        {
            _optionsGroup = value;
        }
    }

    internal Label HintLabel
    {
        get
        {
            return _hintLabel;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        set
        {
            _hintLabel = value;
        }
    }

    /// <summary>
    /// Returns null when the combo box is disabled or has no selection, otherwise the Level stored
    /// in the selected LevelItem; btnOk_Click relies on that null to refuse closing with OK.
    /// </summary>
    public Level GetSelectedLevel()
    {
        Level result;
        if (LevelComboBox.Enabled)
        {
            // A null SelectedItem casts to a null LevelItem without throwing, and the next check
            // catches it.
            object item = (LevelItem)LevelComboBox.SelectedItem;
            if (!Information.IsNothing(item))
            {
                result = (Level)((LevelItem)item).GetValue();
            }
            else
            {
                result = null;
            }
        }
        else
        {
            result = null;
        }
        return result;
    }

    private void LevelPickerForm_Load(object sender, EventArgs e)
    {
        // All Level elements of the document in collector order; the combo box lists them in that
        // order, unsorted.
        List<ElementId> levelIds = new FilteredElementCollector(Curdoc).OfClass(typeof(Level)).ToElementIds().ToList();
        checked
        {
            // With no levels num is -1, so the loop adds nothing, the list stays empty and Ok is
            // refused.
            int num = levelIds.Count - 1;

            for (int idx = 0; idx <= num; idx++)
            {
                Element curLevelelement = Curdoc.GetElement(levelIds[idx]);
                Level curitem = (Level)curLevelelement;
                LevelItem comboBoxItem = new LevelItem();
                string str = curitem.Name;
                // Each item shows the level name, because ToString returns its text, and keeps the
                // element itself as its value for GetSelectedLevel.
                comboBoxItem.Settext(str);
                comboBoxItem.Setvalue(curLevelelement);
                LevelComboBox.Items.Add(comboBoxItem);
            }
        }
    }

    private void btnOk_Click(object sender, EventArgs e)
    {
        // Keeps the dialog open until a level is picked, so a caller that sees DialogResult.OK
        // always gets a non-null level.
        if (Information.IsNothing(GetSelectedLevel()))
        {
            MessageBox.Show(TranslatorHolder.GetTranslator().Translate("Select or enter Start At value"), TranslatorHolder.GetTranslator().Translate("No Value Entered"));
            LevelComboBox.Focus();
            return;
        }
        DialogResult = System.Windows.Forms.DialogResult.OK;
        Close();
    }

    private void btnCancel_Click(object sender, EventArgs e)
    {
        // Closing a modal form whose DialogResult is still unset makes ShowDialog return Cancel.
        Close();
    }

    public sealed partial class LevelItem
    {
        private string Text;

        private object Value;

        public LevelItem()
        {
        }

        /// <summary>
        /// The combo box calls ToString to display each item, so this text is what the user sees.
        /// </summary>
        public override string ToString()
        {
            return Gettext();
        }
    }
}
