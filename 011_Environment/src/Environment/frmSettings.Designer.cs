using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using MultiLan;

namespace Environment
{
    [DesignerGenerated]
    public class frmSettings : Form
    {
        public frmSettings()
        {
            this.Load += this.frmSettings_Load;
            this.InitializeComponent();
        }

        [DebuggerNonUserCode]
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing && this.components != null)
                {
                    this.components.Dispose();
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
            this.OptionsGroup = new System.Windows.Forms.GroupBox();
            this.ChildCheckBox = new System.Windows.Forms.CheckBox();
            this.SaveButton = new System.Windows.Forms.Button();
            this.CancelButton = new System.Windows.Forms.Button();
            this.ParentCheckBox = new System.Windows.Forms.CheckBox();
            this.OptionCheckBox = new System.Windows.Forms.CheckBox();
            this.OptionsGroup.SuspendLayout();
            this.SuspendLayout();

            this.OptionsGroup.Controls.Add(this.ChildCheckBox);
            this.OptionsGroup.Controls.Add(this.ParentCheckBox);
            this.OptionsGroup.Controls.Add(this.OptionCheckBox);
            this.OptionsGroup.Location = new Point(13, 13);
            this.OptionsGroup.Name = StringDecoder.jb(1483187390);
            this.OptionsGroup.Size = new Size(679, 170);
            this.OptionsGroup.TabIndex = 0;
            this.OptionsGroup.TabStop = false;

            this.ChildCheckBox.AutoSize = true;
            this.ChildCheckBox.Location = new Point(10, 74);
            this.ChildCheckBox.Name = StringDecoder.jb(1483097688);
            this.ChildCheckBox.Size = new Size(371, 17);
            this.ChildCheckBox.TabIndex = 2;
            this.ChildCheckBox.Text = StringDecoder.jb(1483097664);
            this.ChildCheckBox.UseVisualStyleBackColor = true;

            this.ParentCheckBox.AutoSize = true;
            this.ParentCheckBox.Location = new Point(10, 19);
            this.ParentCheckBox.Name = StringDecoder.jb(1483097661);
            this.ParentCheckBox.Size = new Size(471, 17);
            this.ParentCheckBox.TabIndex = 1;
            this.ParentCheckBox.Text = StringDecoder.jb(1483098075);
            this.ParentCheckBox.UseVisualStyleBackColor = true;

            this.OptionCheckBox.AutoSize = true;
            this.OptionCheckBox.Location = new Point(10, 47);
            this.OptionCheckBox.Name = StringDecoder.jb(1483098047);
            this.OptionCheckBox.Size = new Size(402, 17);
            this.OptionCheckBox.TabIndex = 0;
            this.OptionCheckBox.Text = StringDecoder.jb(1483097939);
            this.OptionCheckBox.UseVisualStyleBackColor = true;

            this.SaveButton.Font = new Font(StringDecoder.jb(1483187374), 8.25f, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.SaveButton.Location = new Point(577, 188);
            this.SaveButton.Name = StringDecoder.jb(1483186983);
            this.SaveButton.Size = new Size(115, 25);
            this.SaveButton.TabIndex = 25;
            this.SaveButton.Text = StringDecoder.jb(1483186387);
            this.SaveButton.UseVisualStyleBackColor = true;

            this.CancelButton.DialogResult = DialogResult.Cancel;
            this.CancelButton.Font = new Font(StringDecoder.jb(1483187374), 8.25f, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.CancelButton.Location = new Point(12, 189);
            this.CancelButton.Name = StringDecoder.jb(1483186252);
            this.CancelButton.Size = new Size(115, 25);
            this.CancelButton.TabIndex = 26;
            this.CancelButton.Text = StringDecoder.jb(1483186546);
            this.CancelButton.UseVisualStyleBackColor = true;

            this.AcceptButton = this.SaveButton;
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            base.CancelButton = this.CancelButton;
            this.ClientSize = new Size(702, 225);
            this.Controls.Add(this.CancelButton);
            this.Controls.Add(this.SaveButton);
            this.Controls.Add(this.OptionsGroup);
            this.MaximizeBox = false;
            this.MaximumSize = new Size(718, 264);
            this.MinimizeBox = false;
            this.MinimumSize = new Size(718, 264);
            this.Name = StringDecoder.jb(1483097919);
            this.Text = StringDecoder.jb(1483102054);
            this.OptionsGroup.ResumeLayout(false);
            this.OptionsGroup.PerformLayout();
            this.ResumeLayout(false);
        }

        internal virtual System.Windows.Forms.GroupBox OptionsGroup { get; [MethodImpl(MethodImplOptions.Synchronized)] set; }

        internal virtual System.Windows.Forms.CheckBox ChildCheckBox { get; [MethodImpl(MethodImplOptions.Synchronized)] set; }

        internal virtual System.Windows.Forms.Button SaveButton
        {
            get
            {
                return this.__SaveButton;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler eventHandler = new EventHandler(this.btnOK_Click);
                Button button = this.__SaveButton;
                if (button != null)
                {
                    button.Click -= eventHandler;
                }
                this.__SaveButton = value;
                button = this.__SaveButton;
                if (button != null)
                {
                    button.Click += eventHandler;
                }
            }
        }

        internal new virtual System.Windows.Forms.Button CancelButton { get; [MethodImpl(MethodImplOptions.Synchronized)] set; }

        internal virtual System.Windows.Forms.CheckBox ParentCheckBox
        {
            get
            {
                return this.__ParentCheckBox;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler eventHandler = new EventHandler(this.chkEnableBasePointCenteringSetting_CheckedChanged);
                CheckBox checkBox = this.__ParentCheckBox;
                if (checkBox != null)
                {
                    checkBox.CheckedChanged -= eventHandler;
                }
                this.__ParentCheckBox = value;
                checkBox = this.__ParentCheckBox;
                if (checkBox != null)
                {
                    checkBox.CheckedChanged += eventHandler;
                }
            }
        }

        internal virtual System.Windows.Forms.CheckBox OptionCheckBox { get; [MethodImpl(MethodImplOptions.Synchronized)] set; }

        private void frmSettings_Load(object sender, EventArgs e)
        {
            this.Icon = ResourceConfigurator.WinIcon;
            this.ChildCheckBox.Text = TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483097889));
            this.ParentCheckBox.Text = TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483097292));
            this.OptionCheckBox.Text = TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483097325));
            this.SaveButton.Text = TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483187505));
            this.CancelButton.Text = TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483104206));
            this.Text = TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483097220));
            this.loadConfig(StringDecoder.jb(1483169232), this.ParentCheckBox, StringDecoder.jb(1483169222));
            this.loadConfig(StringDecoder.jb(1483168727), this.OptionCheckBox, StringDecoder.jb(1483169222));
            this.loadConfig(StringDecoder.jb(1483184144), this.ChildCheckBox, StringDecoder.jb(1483169222));
            this.ChildCheckBox.Visible = this.ParentCheckBox.Checked;
        }

        private void loadConfig(string key, CheckBox checkBox, string section)
        {
            if (Operators.CompareString(RegistryStore.ReadStringValue(key, section, StringDecoder.jb(1483169257)), StringDecoder.jb(1483169249), false) == 0)
            {
                checkBox.Checked = true;
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            string text = Conversions.ToString(Interaction.IIf(this.ParentCheckBox.Checked, StringDecoder.jb(1483169249), StringDecoder.jb(1483169257)));
            RegistryStore.WriteValue(StringDecoder.jb(1483169232), StringDecoder.jb(1483169222), text);
            string text2 = Conversions.ToString(Interaction.IIf(this.OptionCheckBox.Checked, StringDecoder.jb(1483169249), StringDecoder.jb(1483169257)));
            RegistryStore.WriteValue(StringDecoder.jb(1483168727), StringDecoder.jb(1483169222), text2);
            if (Operators.CompareString(text, StringDecoder.jb(1483169249), false) == 0)
            {
                string value = Conversions.ToString(Interaction.IIf(this.ChildCheckBox.Checked, StringDecoder.jb(1483169249), StringDecoder.jb(1483169257)));
                RegistryStore.WriteValue(StringDecoder.jb(1483184144), StringDecoder.jb(1483169222), value);
            }
            this.Close();
        }

        private void chkEnableBasePointCenteringSetting_CheckedChanged(object sender, EventArgs e)
        {
            this.ChildCheckBox.Visible = this.ParentCheckBox.Checked;
        }

        private IContainer components;
        [AccessedThroughProperty("SaveButton")]
        private System.Windows.Forms.Button __SaveButton;
        [AccessedThroughProperty("ParentCheckBox")]
        private System.Windows.Forms.CheckBox __ParentCheckBox;
    }
}
