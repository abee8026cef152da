/*
 * A Windows Forms dialog where the user picks how plugin releases are handled, with the choice
 * stored as "True"/"False" strings under "ApplicationSettings" through RegistryStore. The
 * constructor hooks Load, then InitializeComponent builds the controls in English. When the form
 * is shown, Load replaces every caption with its translation and reads the stored
 * "UpdateAllAvailable" flag, which can lock the choices. OK writes three flags and closes with
 * DialogResult.OK, while Cancel closes without writing anything.
 */
using Environment;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace Environment
{
    [DesignerGenerated]
    public class frmUpdateSettings : Form
    {
        /// <summary>
        /// Load is subscribed here but only fires when the form is first shown, so the controls it
        /// touches already exist by then.
        /// </summary>
        public frmUpdateSettings()
        {
            this.Load += new EventHandler(this.frmSettingsEnvPro_Load);
            this.InitializeComponent();
        }

        /// <summary>
        /// The base Dispose runs in finally, so it still runs if disposing the components container
        /// throws.
        /// </summary>
        [DebuggerNonUserCode]
        protected override void Dispose(bool disposing)
        {
            try
            {
                // InitializeComponent never assigns components, so in the shown code this check is
                // always false.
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

        /// <summary>
        /// The captions set here are overwritten by translations in frmSettingsEnvPro_Load. The
        /// Name strings, such as "CheckBoxYes" for RadioAuto, differ from the property names. The
        /// checked block makes integer overflow throw instead of wrapping.
        /// </summary>
        [DebuggerStepThrough]
        private void InitializeComponent()
        {
            checked
            {
                ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(frmUpdateSettings));
                this.GroupBox1 = new GroupBox();
                this.UpdateChoicesGroup = new GroupBox();
                this.RadioNever = new RadioButton();
                this.RadioAsk = new RadioButton();
                this.RadioAuto = new RadioButton();
                this.NoteLabel = new Label();
                this.HeaderLabel = new Label();
                this.OkButton = new Button();
                this.CancelButton = new Button();
                this.LogoPictureBox = new PictureBox();
                this.WarningLabel = new Label();
                this.OptionalCheckBox = new CheckBox();
                this.GroupBox1.SuspendLayout();
                this.UpdateChoicesGroup.SuspendLayout();
                ((ISupportInitialize)this.LogoPictureBox).BeginInit();
                base.SuspendLayout();
                this.GroupBox1.Controls.Add(this.OptionalCheckBox);
                this.GroupBox1.Controls.Add(this.UpdateChoicesGroup);
                this.GroupBox1.Controls.Add(this.NoteLabel);
                this.GroupBox1.Controls.Add(this.HeaderLabel);
                this.GroupBox1.Location = new Point(12, 308);
                this.GroupBox1.Name = "GroupBox1";
                this.GroupBox1.Size = new Size(590, 268);
                this.GroupBox1.TabIndex = 0;
                this.GroupBox1.TabStop = false;
                this.UpdateChoicesGroup.Controls.Add(this.WarningLabel);
                this.UpdateChoicesGroup.Controls.Add(this.RadioNever);
                this.UpdateChoicesGroup.Controls.Add(this.RadioAsk);
                this.UpdateChoicesGroup.Controls.Add(this.RadioAuto);
                this.UpdateChoicesGroup.Location = new Point(16, 70);
                this.UpdateChoicesGroup.Name = "GroupBox2";
                this.UpdateChoicesGroup.Size = new Size(563, 146);
                this.UpdateChoicesGroup.TabIndex = 1;
                this.UpdateChoicesGroup.TabStop = false;
                this.UpdateChoicesGroup.Text = "choose an option";
                this.WarningLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
                this.WarningLabel.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 204);
                this.WarningLabel.Location = new Point(3, 127);
                this.WarningLabel.Name = "BackupsBoldLabel";
                this.WarningLabel.Size = new Size(554, 16);
                this.WarningLabel.TabIndex = 3;
                this.WarningLabel.Text = "* Starting with version 7.6 you need to log into the Ixvotix Database";
                this.WarningLabel.TextAlign = ContentAlignment.MiddleLeft;
                this.WarningLabel.Visible = false;
                this.RadioNever.AutoSize = true;
                this.RadioNever.Location = new Point(3, 104);
                this.RadioNever.Name = "CheckBoxNo";
                this.RadioNever.Size = new Size(104, 17);
                this.RadioNever.TabIndex = 2;
                this.RadioNever.Text = "I don't need the";
                this.RadioNever.UseVisualStyleBackColor = true;
                this.RadioAsk.AutoSize = true;
                this.RadioAsk.Location = new Point(2, 69);
                this.RadioAsk.Name = "CheckBoxYes4All";
                this.RadioAsk.Size = new Size(374, 17);
                this.RadioAsk.TabIndex = 1;
                this.RadioAsk.Text = "Yes, revert back to my existing version (I have created a backup folder)";
                this.RadioAsk.UseVisualStyleBackColor = true;
                this.RadioAuto.AutoSize = true;
                this.RadioAuto.Checked = true;
                this.RadioAuto.Location = new Point(3, 20);
                this.RadioAuto.Name = "CheckBoxYes";
                this.RadioAuto.Size = new Size(518, 43);
                this.RadioAuto.TabIndex = 0;
                this.RadioAuto.TabStop = true;
                this.RadioAuto.Text = "Yes, revert back to my existing version is applied only for the current release \r\nof the Environment plugin.\r\n(Recommended if you did not create a backup folder)";
                this.RadioAuto.UseVisualStyleBackColor = true;
                this.NoteLabel.AutoSize = true;
                this.NoteLabel.Location = new Point(15, 228);
                this.NoteLabel.Name = "Label2";
                this.NoteLabel.Size = new Size(373, 13);
                this.NoteLabel.TabIndex = 2;
                this.NoteLabel.Text = "Check if the new releases show the expected specific EU tools functionality";
                this.HeaderLabel.AutoSize = true;
                this.HeaderLabel.Location = new Point(16, 27);
                this.HeaderLabel.Name = "Label3";
                this.HeaderLabel.Size = new Size(298, 26);
                this.HeaderLabel.TabIndex = 0;
                this.HeaderLabel.Text = "The new releases are large and it may take a few hours\r\nif you deactivate the updates";
                this.OkButton.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 204);
                this.OkButton.Location = new Point(504, 576);
                this.OkButton.Name = "cmdOK";
                this.OkButton.Size = new Size(98, 24);
                this.OkButton.TabIndex = 25;
                this.OkButton.Text = "OK";
                this.OkButton.UseVisualStyleBackColor = true;
                this.CancelButton.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 204);
                this.CancelButton.Location = new Point(12, 576);
                this.CancelButton.Name = "cmdCancel";
                this.CancelButton.Size = new Size(98, 24);
                this.CancelButton.TabIndex = 26;
                this.CancelButton.Text = "Cancel";
                this.CancelButton.UseVisualStyleBackColor = true;
                this.LogoPictureBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                this.LogoPictureBox.Location = new Point(-2, -1);
                this.LogoPictureBox.Name = "PictureBox1";
                this.LogoPictureBox.Size = new Size(617, 320);
                this.LogoPictureBox.SizeMode = PictureBoxSizeMode.Zoom;
                this.LogoPictureBox.TabIndex = 27;
                this.LogoPictureBox.TabStop = false;
                this.OptionalCheckBox.AutoSize = true;
                this.OptionalCheckBox.Location = new Point(16, 246);
                this.OptionalCheckBox.Name = "CheckBoxDemoModeCancel";
                this.OptionalCheckBox.Size = new Size(125, 17);
                this.OptionalCheckBox.TabIndex = 3;
                this.OptionalCheckBox.Text = "Cancel DEMO mode";
                this.OptionalCheckBox.UseVisualStyleBackColor = true;
                this.OptionalCheckBox.Visible = false;
                this.AutoScaleDimensions = new SizeF(6F, 13F);
                this.AutoScaleMode = AutoScaleMode.Font;
                this.ClientSize = new Size(615, 616);
                this.Controls.Add(this.LogoPictureBox);
                this.Controls.Add(this.CancelButton);
                this.Controls.Add(this.OkButton);
                this.Controls.Add(this.GroupBox1);
                this.FormBorderStyle = FormBorderStyle.FixedSingle;
                this.MaximizeBox = false;
                this.MinimizeBox = false;
                this.Name = "frmUpdateSettings";
                this.Text = "Environment releases (plugin updates)";
                this.TopMost = true;
                this.GroupBox1.ResumeLayout(false);
                this.GroupBox1.PerformLayout();
                this.UpdateChoicesGroup.ResumeLayout(false);
                this.UpdateChoicesGroup.PerformLayout();
                ((ISupportInitialize)this.LogoPictureBox).EndInit();
                base.ResumeLayout(false);
            }
        }

        [field: AccessedThroughProperty("GroupBox1")]
        internal virtual GroupBox GroupBox1 { get; set; }

        [field: AccessedThroughProperty("NoteLabel")]
        internal virtual Label NoteLabel { get; set; }

        [field: AccessedThroughProperty("UpdateChoicesGroup")]
        internal virtual GroupBox UpdateChoicesGroup { get; set; }

        [field: AccessedThroughProperty("RadioNever")]
        internal virtual RadioButton RadioNever { get; set; }

        [field: AccessedThroughProperty("RadioAsk")]
        internal virtual RadioButton RadioAsk { get; set; }

        [field: AccessedThroughProperty("RadioAuto")]
        internal virtual RadioButton RadioAuto { get; set; }

        /// <summary>
        /// The setter unhooks cmdOK_Click from the old button and hooks it to the new one.
        /// Assigning a new Button in InitializeComponent is therefore what wires up the OK click.
        /// </summary>
        internal virtual Button OkButton
        {
            get
            {
                return this._OkButton;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new EventHandler(this.cmdOK_Click);
                Button button = this._OkButton;
                if (button != null)
                {
                    button.Click -= handler;
                }
                this._OkButton = value;
                button = this._OkButton;
                if (button != null)
                {
                    button.Click += handler;
                }
            }
        }

        /// <summary>
        /// Declared with new, so this hides Form.CancelButton. Assignments made through this class
        /// set this property and not the base form's cancel button. Like OkButton, the setter moves
        /// cmdCancel_Click to the new button.
        /// </summary>
        internal new virtual Button CancelButton
        {
            get
            {
                return this._CancelButton;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new EventHandler(this.cmdCancel_Click);
                Button button = this._CancelButton;
                if (button != null)
                {
                    button.Click -= handler;
                }
                this._CancelButton = value;
                button = this._CancelButton;
                if (button != null)
                {
                    button.Click += handler;
                }
            }
        }

        [field: AccessedThroughProperty("LogoPictureBox")]
        internal virtual PictureBox LogoPictureBox { get; set; }

        [field: AccessedThroughProperty("HeaderLabel")]
        internal virtual Label HeaderLabel { get; set; }

        [field: AccessedThroughProperty("WarningLabel")]
        internal virtual Label WarningLabel { get; set; }

        [field: AccessedThroughProperty("OptionalCheckBox")]
        internal virtual CheckBox OptionalCheckBox { get; set; }

        /// <summary>
        /// Stored values per radio choice are: RadioAuto gives "True"/"True"; RadioAsk gives
        /// "False"/"True"; RadioNever gives "False"/"False". CancelDemoMode separately mirrors the
        /// checkbox.
        /// </summary>
        private void cmdOK_Click(object sender, EventArgs e)
        {
            if (this.RadioAsk.Checked || this.RadioAuto.Checked)
            {
                // The reminder appears only for the two choices that keep updates active.
                MessageBox.Show(TranslationHelper.GetTranslator().Translate("Please, analyze EU tools for bugs !"), TranslationHelper.GetTranslator().Translate("PLUGIN UPDATE"));
            }
            string text = Conversions.ToString(Interaction.IIf(this.RadioAuto.Checked, "True", "False"));
            RegistryStore.WriteValue("UpdateAllAvailable", "ApplicationSettings", text);
            string text2 = Conversions.ToString(Interaction.IIf(this.RadioAuto.Checked | this.RadioAsk.Checked, "True", "False"));
            RegistryStore.WriteValue("UpdateAllAvailableForNextReleases", "ApplicationSettings", text2);
            string text3 = Conversions.ToString(Interaction.IIf(this.OptionalCheckBox.Checked, "True", "False"));
            RegistryStore.WriteValue("CancelDemoMode", "ApplicationSettings", text3);
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// No registry keys are written here, so the previously stored settings stay as they were.
        /// </summary>
        private void cmdCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// The texts are translated here, at load time, so they follow the current translator
        /// rather than the designer defaults.
        /// </summary>
        private void frmSettingsEnvPro_Load(object sender, EventArgs e)
        {
            this.Icon = MultiLan.ResourceConfigurator.WinIcon;
            this.LogoPictureBox.Image = ResourceImages.ManifestBitmap04();
            this.Text = TranslationHelper.GetTranslator().Translate("Environment releases (plugin updates)");
            this.OkButton.Text = TranslationHelper.GetTranslator().Translate("OK");
            this.CancelButton.Text = TranslationHelper.GetTranslator().Translate("Cancel");
            this.HeaderLabel.Text = TranslationHelper.GetTranslator().Translate("The new releases are large and it may take a few hours\r\nif you deactivate the updates");
            this.UpdateChoicesGroup.Text = TranslationHelper.GetTranslator().Translate("choose an option");
            this.RadioAuto.Text = TranslationHelper.GetTranslator().Translate("Yes, revert back to my existing version is applied only for the current release \r\nof the Environment plugin.\r\n(Recommended if you did not create a backup folder)");
            this.RadioAsk.Text = TranslationHelper.GetTranslator().Translate("Yes, revert back to my existing version (I have created a backup folder)");
            this.RadioNever.Text = TranslationHelper.GetTranslator().Translate("I don't need the");
            this.NoteLabel.Text = TranslationHelper.GetTranslator().Translate("Check if the new releases show the expected specific EU tools functionality");
            this.WarningLabel.Text = TranslationHelper.GetTranslator().Translate("* Starting with version 7.6 you need to log into the Ixvotix Database");
            this.OptionalCheckBox.Text = TranslationHelper.GetTranslator().Translate("Cancel DEMO mode");
            // The comparison is binary, so only the exact string "True" matches; a missing value
            // defaults to "False". When it matches, RadioNever is forced and the group is
            // disabled, so pressing OK then stores "False" for both update flags.
            if (Operators.CompareString(RegistryStore.ReadStringValue("UpdateAllAvailable", "ApplicationSettings", "False"), "True", false) == 0)
            {
                this.RadioNever.Checked = true;
                this.UpdateChoicesGroup.Enabled = false;
                this.WarningLabel.Visible = true;
                this.OptionalCheckBox.Visible = true;
            }
            this.Focus();
        }

        private IContainer components;

        [AccessedThroughProperty("OkButton")]
        private Button _OkButton;

        [AccessedThroughProperty("CancelButton")]
        private Button _CancelButton;
    }
}
