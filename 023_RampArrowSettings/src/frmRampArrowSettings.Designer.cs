using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using RampArrowSettings.Common.MultilangManagerNS;

namespace RampArrowSettings
{
    [DesignerGenerated()]
    public partial class frmRampArrowSettings : Form
    {
        // Form переопределяет метод dispose для очистки списка компонентов.
        [DebuggerNonUserCode()]
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing && components is object)
                {
                    components.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        // Является обязательной для конструктора форм Windows Forms
        private IContainer components;

        // Может быть изменена с помощью конструктора форм Windows Forms.  
        // Не изменяйте ее в редакторе исходного кода.
        [DebuggerStepThrough()]
        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(frmRampArrowSettings));
            SetOkButton(new Button());
            SetCancelButton(new Button());
            SetLineTypeLabel(new Label());
            SetLineTypeCombo(new ComboBox());
            SetSettingsGroup(new GroupBox());
            SetCombineCheckBox(new CheckBox());
            SetCombineLabel(new Label());
            SetSizeTextBox(new TextBox());
            SetSizeLabel(new Label());
            SetAngleTextBox(new TextBox());
            SetShowArrowsCheckBox(new CheckBox());
            SetExtensionCheckBox(new CheckBox());
            SetShowArrowsLabel(new Label());
            SetExtensionLabel(new Label());
            SetAngleLabel(new Label());
            SetApplyButton(new Button());
            _gbSettings.SuspendLayout();
            SuspendLayout();
            // 
            // btnOk
            // 
            _btnOk.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f);
            _btnOk.Location = new System.Drawing.Point(374, 267);
            _btnOk.Margin = new Padding(4);
            _btnOk.Name = "btnOk";
            _btnOk.Size = new System.Drawing.Size(90, 30);
            _btnOk.TabIndex = 3;
            _btnOk.Text = "OK";
            _btnOk.UseVisualStyleBackColor = true;
            // 
            // btnCancel
            // 
            _btnCancel.DialogResult = DialogResult.Cancel;
            _btnCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f);
            _btnCancel.Location = new System.Drawing.Point(266, 267);
            _btnCancel.Margin = new Padding(4);
            _btnCancel.Name = "btnCancel";
            _btnCancel.Size = new System.Drawing.Size(100, 30);
            _btnCancel.TabIndex = 2;
            _btnCancel.Text = "Cancel";
            _btnCancel.UseVisualStyleBackColor = true;
            // 
            // lbLineType
            // 
            _lbLineType.AutoSize = true;
            _lbLineType.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f);
            _lbLineType.Location = new System.Drawing.Point(8, 18);
            _lbLineType.Margin = new Padding(4, 0, 4, 0);
            _lbLineType.Name = "lbLineType";
            _lbLineType.Size = new System.Drawing.Size(71, 17);
            _lbLineType.TabIndex = 44;
            _lbLineType.Text = "Line Type:";
            // 
            // cbLineType
            // 
            _cbLineType.DropDownStyle = ComboBoxStyle.DropDownList;
            _cbLineType.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f);
            _cbLineType.FormattingEnabled = true;
            _cbLineType.Location = new System.Drawing.Point(88, 15);
            _cbLineType.Margin = new Padding(4);
            _cbLineType.Name = "cbLineType";
            _cbLineType.Size = new System.Drawing.Size(346, 25);
            _cbLineType.TabIndex = 1;
            // 
            // gbSettings
            // 
            _gbSettings.Controls.Add(_cbUnion);
            _gbSettings.Controls.Add(_lbUnion);
            _gbSettings.Controls.Add(_txtSizeArrow);
            _gbSettings.Controls.Add(_lbArrowSize);
            _gbSettings.Controls.Add(_tbOffset);
            _gbSettings.Controls.Add(_cbShowArrowsBeforeLanding);
            _gbSettings.Controls.Add(_cbExtentionToBoundary);
            _gbSettings.Controls.Add(_lbShowArrowsBeforeLanding);
            _gbSettings.Controls.Add(_lbExtentionToBoundary);
            _gbSettings.Controls.Add(_lbArrowAngle);
            _gbSettings.Controls.Add(_cbLineType);
            _gbSettings.Controls.Add(_lbLineType);
            _gbSettings.Location = new System.Drawing.Point(16, 10);
            _gbSettings.Margin = new Padding(4);
            _gbSettings.Name = "gbSettings";
            _gbSettings.Padding = new Padding(4);
            _gbSettings.Size = new System.Drawing.Size(448, 250);
            _gbSettings.TabIndex = 20;
            _gbSettings.TabStop = false;
            // 
            // cbUnion
            // 
            _cbUnion.AutoSize = true;
            _cbUnion.Location = new System.Drawing.Point(415, 91);
            _cbUnion.Margin = new Padding(4);
            _cbUnion.Name = "cbUnion";
            _cbUnion.Size = new System.Drawing.Size(18, 17);
            _cbUnion.TabIndex = 54;
            _cbUnion.UseVisualStyleBackColor = true;
            // 
            // lbUnion
            // 
            _lbUnion.AutoSize = true;
            _lbUnion.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f);
            _lbUnion.Location = new System.Drawing.Point(8, 90);
            _lbUnion.Margin = new Padding(4, 0, 4, 0);
            _lbUnion.Name = "lbUnion";
            _lbUnion.Size = new System.Drawing.Size(270, 17);
            _lbUnion.TabIndex = 53;
            _lbUnion.Text = "Combine multiple arrows (In one view only):";
            // 
            // txtSizeArrow
            // 
            _txtSizeArrow.Location = new System.Drawing.Point(280, 196);
            _txtSizeArrow.Margin = new Padding(4);
            _txtSizeArrow.Name = "txtSizeArrow";
            _txtSizeArrow.Size = new System.Drawing.Size(154, 22);
            _txtSizeArrow.TabIndex = 52;
            // 
            // lbArrowSize
            // 
            _lbArrowSize.AutoSize = true;
            _lbArrowSize.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f);
            _lbArrowSize.Location = new System.Drawing.Point(8, 199);
            _lbArrowSize.Margin = new Padding(4, 0, 4, 0);
            _lbArrowSize.Name = "lbArrowSize";
            _lbArrowSize.Size = new System.Drawing.Size(75, 17);
            _lbArrowSize.TabIndex = 51;
            _lbArrowSize.Text = "Arrow Size:";
            // 
            // txtOffset
            // 
            _tbOffset.Location = new System.Drawing.Point(280, 159);
            _tbOffset.Margin = new Padding(4);
            _tbOffset.Name = "txtOffset";
            _tbOffset.Size = new System.Drawing.Size(154, 22);
            _tbOffset.TabIndex = 50;
            // 
            // cbShowArrowsBeforeLanding
            // 
            _cbShowArrowsBeforeLanding.AutoSize = true;
            _cbShowArrowsBeforeLanding.Location = new System.Drawing.Point(415, 57);
            _cbShowArrowsBeforeLanding.Margin = new Padding(4);
            _cbShowArrowsBeforeLanding.Name = "cbShowArrowsBeforeLanding";
            _cbShowArrowsBeforeLanding.Size = new System.Drawing.Size(18, 17);
            _cbShowArrowsBeforeLanding.TabIndex = 49;
            _cbShowArrowsBeforeLanding.UseVisualStyleBackColor = true;
            // 
            // cbExtentionToBoundary
            // 
            _cbExtentionToBoundary.AutoSize = true;
            _cbExtentionToBoundary.Location = new System.Drawing.Point(415, 128);
            _cbExtentionToBoundary.Margin = new Padding(4);
            _cbExtentionToBoundary.Name = "cbExtentionToBoundary";
            _cbExtentionToBoundary.Size = new System.Drawing.Size(18, 17);
            _cbExtentionToBoundary.TabIndex = 48;
            _cbExtentionToBoundary.UseVisualStyleBackColor = true;
            // 
            // lbShowArrowsBeforeLanding
            // 
            _lbShowArrowsBeforeLanding.AutoSize = true;
            _lbShowArrowsBeforeLanding.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f);
            _lbShowArrowsBeforeLanding.Location = new System.Drawing.Point(8, 57);
            _lbShowArrowsBeforeLanding.Margin = new Padding(4, 0, 4, 0);
            _lbShowArrowsBeforeLanding.Name = "lbShowArrowsBeforeLanding";
            _lbShowArrowsBeforeLanding.Size = new System.Drawing.Size(184, 17);
            _lbShowArrowsBeforeLanding.TabIndex = 47;
            _lbShowArrowsBeforeLanding.Text = "Show arrows befor landing:";
            // 
            // lbExtentionToBoundary
            // 
            _lbExtentionToBoundary.AutoSize = true;
            _lbExtentionToBoundary.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f);
            _lbExtentionToBoundary.Location = new System.Drawing.Point(8, 128);
            _lbExtentionToBoundary.Margin = new Padding(4, 0, 4, 0);
            _lbExtentionToBoundary.Name = "lbExtentionToBoundary";
            _lbExtentionToBoundary.Size = new System.Drawing.Size(147, 17);
            _lbExtentionToBoundary.TabIndex = 46;
            _lbExtentionToBoundary.Text = "Extention to boundary:";
            // 
            // lbArrowAngle
            // 
            _lbArrowAngle.AutoSize = true;
            _lbArrowAngle.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f);
            _lbArrowAngle.Location = new System.Drawing.Point(8, 162);
            _lbArrowAngle.Margin = new Padding(4, 0, 4, 0);
            _lbArrowAngle.Name = "lbArrowAngle";
            _lbArrowAngle.Size = new System.Drawing.Size(170, 17);
            _lbArrowAngle.TabIndex = 45;
            _lbArrowAngle.Text = "Arrow angle degree (0-180):";
            // 
            // btnApply
            // 
            _btnApply.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f);
            _btnApply.Location = new System.Drawing.Point(15, 267);
            _btnApply.Margin = new Padding(4);
            _btnApply.Name = "btnApply";
            _btnApply.Size = new System.Drawing.Size(243, 30);
            _btnApply.TabIndex = 21;
            _btnApply.Text = "Apply to all selected items";
            _btnApply.UseVisualStyleBackColor = true;
            // 
            // frmRampArrowSettings
            // 
            AcceptButton = _btnOk;
            AutoScaleDimensions = new SizeF(8.0f, 16.0f);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = _btnCancel;
            ClientSize = new System.Drawing.Size(476, 310);
            Controls.Add(_btnApply);
            Controls.Add(_btnCancel);
            Controls.Add(_gbSettings);
            Controls.Add(_btnOk);
            Icon = MultiLangManager.GetIcon();
            Margin = new Padding(4);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "frmRampArrowSettings";
            StartPosition = FormStartPosition.Manual;
            Text = "Ramp Arrow Settings";
            _gbSettings.ResumeLayout(false);
            _gbSettings.PerformLayout();
            ResumeLayout(false);
        }

        private Button _btnOk;

        internal virtual Button GetOkButton()
        {
            return _btnOk;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        internal virtual void SetOkButton(Button value)
        {
            EventHandler evHandler = btnOk_Click;
            var itemLock = _btnOk;
            if (itemLock is object)
            {
                itemLock.Click -= evHandler;
            }

            _btnOk = value;
            itemLock = _btnOk;
            if (itemLock is object)
            {
                itemLock.Click += evHandler;
            }
        }

        private Button _btnCancel;

        internal virtual Button GetCancelButton()
        {
            return _btnCancel;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        internal virtual void SetCancelButton(Button value)
        {
            EventHandler evHandler = btnCancel_Click;
            var itemLock = _btnCancel;
            if (itemLock is object)
            {
                itemLock.Click -= evHandler;
            }

            _btnCancel = value;
            itemLock = _btnCancel;
            if (itemLock is object)
            {
                itemLock.Click += evHandler;
            }
        }

        private Label _lbLineType;

        internal virtual Label GetLineTypeLabel()
        {
            return _lbLineType;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        internal virtual void SetLineTypeLabel(Label value)
        {
            _lbLineType = value;
        }

        private ComboBox _cbLineType;

        internal virtual ComboBox GetLineTypeCombo()
        {
            return _cbLineType;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        internal virtual void SetLineTypeCombo(ComboBox value)
        {
            _cbLineType = value;
        }

        private GroupBox _gbSettings;

        internal virtual GroupBox GetSettingsGroup()
        {
            return _gbSettings;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        internal virtual void SetSettingsGroup(GroupBox value)
        {
            _gbSettings = value;
        }

        private TextBox _txtSizeArrow;

        internal virtual TextBox GetSizeTextBox()
        {
            return _txtSizeArrow;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        internal virtual void SetSizeTextBox(TextBox value)
        {
            EventHandler evHandler = txtSizeArrow_LostFocus;
            var itemLock = _txtSizeArrow;
            if (itemLock is object)
            {
                itemLock.LostFocus -= evHandler;
            }

            _txtSizeArrow = value;
            itemLock = _txtSizeArrow;
            if (itemLock is object)
            {
                itemLock.LostFocus += evHandler;
            }
        }

        private TextBox _tbOffset;

        internal virtual TextBox GetAngleTextBox()
        {
            return _tbOffset;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        internal virtual void SetAngleTextBox(TextBox value)
        {
            _tbOffset = value;
        }

        private CheckBox _cbShowArrowsBeforeLanding;

        internal virtual CheckBox GetShowArrowsCheckBox()
        {
            return _cbShowArrowsBeforeLanding;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        internal virtual void SetShowArrowsCheckBox(CheckBox value)
        {
            _cbShowArrowsBeforeLanding = value;
        }

        private Label _lbShowArrowsBeforeLanding;

        internal virtual Label GetShowArrowsLabel()
        {
            return _lbShowArrowsBeforeLanding;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        internal virtual void SetShowArrowsLabel(Label value)
        {
            _lbShowArrowsBeforeLanding = value;
        }

        private Label _lbExtentionToBoundary;

        internal virtual Label GetExtensionLabel()
        {
            return _lbExtentionToBoundary;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        internal virtual void SetExtensionLabel(Label value)
        {
            _lbExtentionToBoundary = value;
        }

        private Label _lbArrowAngle;

        internal virtual Label GetAngleLabel()
        {
            return _lbArrowAngle;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        internal virtual void SetAngleLabel(Label value)
        {
            _lbArrowAngle = value;
        }

        private Button _btnApply;

        internal virtual Button GetApplyButton()
        {
            return _btnApply;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        internal virtual void SetApplyButton(Button value)
        {
            EventHandler evHandler = btnApply_Click;
            var itemLock = _btnApply;
            if (itemLock is object)
            {
                itemLock.Click -= evHandler;
            }

            _btnApply = value;
            itemLock = _btnApply;
            if (itemLock is object)
            {
                itemLock.Click += evHandler;
            }
        }

        private CheckBox _cbExtentionToBoundary;

        internal virtual CheckBox GetExtensionCheckBox()
        {
            return _cbExtentionToBoundary;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        internal virtual void SetExtensionCheckBox(CheckBox value)
        {
            EventHandler evHandler = chbExtentionToBoundary_CheckedChanged;
            var itemLock = _cbExtentionToBoundary;
            if (itemLock is object)
            {
                itemLock.CheckedChanged -= evHandler;
            }

            _cbExtentionToBoundary = value;
            itemLock = _cbExtentionToBoundary;
            if (itemLock is object)
            {
                itemLock.CheckedChanged += evHandler;
            }
        }

        private Label _lbArrowSize;

        internal virtual Label GetSizeLabel()
        {
            return _lbArrowSize;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        internal virtual void SetSizeLabel(Label value)
        {
            _lbArrowSize = value;
        }

        private CheckBox _cbUnion;

        internal virtual CheckBox GetCombineCheckBox()
        {
            return _cbUnion;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        internal virtual void SetCombineCheckBox(CheckBox value)
        {
            EventHandler evHandler = cbUnion_CheckedChanged;
            var itemLock = _cbUnion;
            if (itemLock is object)
            {
                itemLock.CheckedChanged -= evHandler;
            }

            _cbUnion = value;
            itemLock = _cbUnion;
            if (itemLock is object)
            {
                itemLock.CheckedChanged += evHandler;
            }
        }

        private Label _lbUnion;

        internal virtual Label GetCombineLabel()
        {
            return _lbUnion;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        internal virtual void SetCombineLabel(Label value)
        {
            _lbUnion = value;
        }
    }
}
