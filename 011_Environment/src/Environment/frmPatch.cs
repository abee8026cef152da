/*
 * Asks whether to apply a patch and offers a do-not-show-again box. The constructor wires Load,
 * builds the controls and keeps the given patch version, and Load then replaces the designer
 * captions with translated text. Apply stores the box state in the registry under Patch/DoNotShow
 * and sets DialogResult to OK. Cancel only sets DialogResult to Cancel, so the caller learns the
 * choice from the dialog result.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using MultiLan;

namespace Environment
{
    [DesignerGenerated]
    public class frmPatch : Form
    {
        private IContainer components;
        private Label _label1;
        private Button _applyButton;
        private Button _cancelButton;
        private GroupBox _groupBox1;
        private CheckBox _checkBox1;
        private string patchVersion;

        public frmPatch(string patchVersion)
        {
            Load += local_mforfrmfrmNewInterfaceVideoLoad;
            InitializeComponent();
            this.patchVersion = patchVersion;
            Icon = ResourceConfigurator.WinIcon;
        }

        // Clean up any resources being used.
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
            ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(frmPatch));
            SetMessageLabel(new Label());
            SetApplyButton(new Button());
            SetCancelButton(new Button());
            SetOptionsGroup(new GroupBox());
            SetSelectionCheckBox(new CheckBox());
            GetOptionsGroup().SuspendLayout();
            SuspendLayout();
            // 
            // label1
            // 
            GetMessageLabel().AutoSize = true;
            GetMessageLabel().Location = new Point(29, 26);
            GetMessageLabel().Name = "label1";
            GetMessageLabel().Size = new Size(253, 13);
            GetMessageLabel().TabIndex = 0;
            GetMessageLabel().Text = "RALSANEX IXRANOR patch is present. Apply the patch?\r\n";
            // 
            // btnOK
            // 
            GetApplyButton().Location = new Point(283, 98);
            GetApplyButton().Name = "btnOK";
            GetApplyButton().Size = new Size(75, 23);
            GetApplyButton().TabIndex = 1;
            GetApplyButton().Text = "Start using";
            GetApplyButton().UseVisualStyleBackColor = true;
            // 
            // cancelButton
            // 
            GetCancelButton().Location = new Point(12, 98);
            GetCancelButton().Name = "cancelButton";
            GetCancelButton().Size = new Size(75, 23);
            GetCancelButton().TabIndex = 2;
            GetCancelButton().Text = "Cancel";
            GetCancelButton().UseVisualStyleBackColor = true;
            // 
            // gbNewInterfaceVideo
            // 
            GetOptionsGroup().Controls.Add(GetSelectionCheckBox());
            GetOptionsGroup().Controls.Add(GetMessageLabel());
            GetOptionsGroup().Location = new Point(12, 7);
            GetOptionsGroup().Name = "gbNewInterfaceVideo";
            GetOptionsGroup().Size = new Size(346, 85);
            GetOptionsGroup().TabIndex = 3;
            GetOptionsGroup().TabStop = false;
            // 
            // checkBox1
            // 
            GetSelectionCheckBox().AutoSize = true;
            GetSelectionCheckBox().Location = new Point(32, 54);
            GetSelectionCheckBox().Name = "checkBox1";
            GetSelectionCheckBox().Size = new Size(100, 17);
            GetSelectionCheckBox().TabIndex = 1;
            GetSelectionCheckBox().Text = "Do not show again";
            GetSelectionCheckBox().UseVisualStyleBackColor = true;
            // 
            // frmPatch
            // 
            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(370, 133);
            Controls.Add(GetCancelButton());
            Controls.Add(GetApplyButton());
            Controls.Add(GetOptionsGroup());
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "frmPatch";
            Text = "RALSANEX IXRANOR - Patch";
            TopMost = true;
            GetOptionsGroup().ResumeLayout(false);
            GetOptionsGroup().PerformLayout();
            ResumeLayout(false);
        }

        internal virtual Label GetMessageLabel() => this._label1;

        [MethodImpl(MethodImplOptions.Synchronized)]
        internal virtual void SetMessageLabel(Label value) => this._label1 = value;

        internal virtual Button GetApplyButton() => this._applyButton;

        /// <summary>
        /// Moves OKButton_Click from the old button to the new one, so a replaced button no longer
        /// triggers it; SetCancelButton does the same for cancelButton_Click.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        internal virtual void SetApplyButton(Button value)
        {
            EventHandler value2 = this.OKButton_Click;
            if (this._applyButton != null)
            {
                this._applyButton.Click -= value2;
            }
            this._applyButton = value;
            if (this._applyButton != null)
            {
                this._applyButton.Click += value2;
            }
        }

        internal virtual Button GetCancelButton() => this._cancelButton;

        [MethodImpl(MethodImplOptions.Synchronized)]
        internal virtual void SetCancelButton(Button value)
        {
            EventHandler value2 = this.cancelButton_Click;
            if (this._cancelButton != null)
            {
                this._cancelButton.Click -= value2;
            }
            this._cancelButton = value;
            if (this._cancelButton != null)
            {
                this._cancelButton.Click += value2;
            }
        }

        internal virtual GroupBox GetOptionsGroup() => this._groupBox1;

        [MethodImpl(MethodImplOptions.Synchronized)]
        internal virtual void SetOptionsGroup(GroupBox value) => this._groupBox1 = value;

        internal virtual CheckBox GetSelectionCheckBox() => this._checkBox1;

        [MethodImpl(MethodImplOptions.Synchronized)]
        internal virtual void SetSelectionCheckBox(CheckBox value) => this._checkBox1 = value;

        /// <summary>
        /// Runs on Load, after InitializeComponent, so the translated text overwrites the designer
        /// defaults; the message is looked up without the trailing line break that the designer
        /// text carries.
        /// </summary>
        private void local_mforfrmfrmNewInterfaceVideoLoad(object sender, EventArgs e)
        {
            Text = TranslationHelper.GetTranslator().Translate("RALSANEX IXRANOR - Patch");
            GetMessageLabel().Text = TranslationHelper.GetTranslator().Translate("RALSANEX IXRANOR patch is present. Apply the patch?");
            GetSelectionCheckBox().Text = TranslationHelper.GetTranslator().Translate("Do not show again");
            GetCancelButton().Text = TranslationHelper.GetTranslator().Translate("Cancel");
            GetApplyButton().Text = TranslationHelper.GetTranslator().Translate("Start using");
        }

        private void OKButton_Click(object sender, EventArgs e)
        {
            // The flag is always written, as "True" or "False", so unchecking the box clears an
            // earlier True, unlike the video form, which writes only when checked.
            string text = Interaction.IIf(GetSelectionCheckBox().Checked, "True", "False").ToString();
            RegistryStore.WriteValue("Patch", "DoNotShow", text);
            // Setting DialogResult on a modally shown form closes it and returns OK to the caller
            // without an explicit Close.
            DialogResult = DialogResult.OK;
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            // Cancel leaves the registry untouched, so any stored flag keeps its previous value.
            DialogResult = DialogResult.Cancel;
        }
    }
}
