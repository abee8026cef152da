/*
 * Dialog that collects two length values in the units of a Revit document. The constructor builds
 * the controls through the Set methods, which attach the event handlers, then replaces the
 * designer texts with translations and prefills both boxes. When either box loses focus its text
 * is reformatted through clOldConnector in document units. Confirm validates both boxes and closes
 * with OK, while Quit closes with the button's Cancel result. Callers then read the values through
 * GetValueOneText and GetValueTwoText.
 */
using MultiLan;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Document = Autodesk.Revit.DB.Document;
using Microsoft.VisualBasic.CompilerServices;

internal sealed class ValueInputForm : Form
{
    // Fields
    private IContainer components;
    private Label valueOneLabel;
    private TextBox valueOneBox;
    private TextBox valueTwoBox;
    private Label valueTwoLabel;
    private Button quitButton;
    private Button confirmButton;
    private GroupBox inputGroup;
    private PictureBox valueOneIcon;
    private PictureBox valueTwoIcon;
    private PrintPreviewDialog previewDialog;
    /// <summary>
    /// Supplies the units used both to parse the boxes in ValidateInput and to reformat them in
    /// FormatLength.
    /// </summary>
    private Document document;

    // Constructors
    public ValueInputForm(Document document, string valueTwo = "", string valueOne = "")
    {
        this.Load += new EventHandler(this.ValueInputForm_Load);
        this.InitializeComponent();
        // GetTranslator creates the translator if needed, so these Translate calls never find it
        // missing; they overwrite the placeholder texts set in InitializeComponent.
        this.GetValueOneLabel().Text = TranslatorHolder.GetTranslator().Translate(StringResolver.bu(1845480476));
        this.GetValueTwoLabel().Text = TranslatorHolder.GetTranslator().Translate(StringResolver.bu(1845480571));
        this.GetQuitButton().Text = TranslatorHolder.GetTranslator().Translate(StringResolver.bu(1845480529));
        this.GetConfirmButton().Text = TranslatorHolder.GetTranslator().Translate(StringResolver.bu(1845480516));
        this.Text = TranslatorHolder.GetTranslator().Translate(StringResolver.bu(1845480635));
        this.document = document;
        // Note the parameter order, with valueTwo before valueOne; the default empty strings leave
        // both boxes blank.
        this.GetValueTwoBox().Text = valueTwo;
        this.GetValueOneBox().Text = valueOne;
        // Replaces the icon that InitializeComponent loaded from the form's resources.
        this.Icon = MultiLan.ResourceConfigurator.WinIcon;
    }

    // Methods
    [DebuggerNonUserCode]
    protected override void Dispose(bool disposing)
    {
        // base.Dispose runs in finally, so it still runs if disposing the components throws.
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

    /// <summary>
    /// Controls are created through the Set methods so their handlers are attached. The Quit
    /// button's DialogResult is Cancel, and the AcceptButton and CancelButton settings make Enter
    /// trigger Confirm and Escape trigger Quit.
    /// </summary>
    [DebuggerStepThrough]
    private void InitializeComponent()
    {
        ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(ValueInputForm));
        this.SetValueOneLabel(new Label());
        this.SetValueOneBox(new TextBox());
        this.SetValueTwoBox(new TextBox());
        this.SetValueTwoLabel(new Label());
        this.SetQuitButton(new Button());
        this.SetConfirmButton(new Button());
        this.SetInputGroup(new GroupBox());
        this.SetValueOneIcon(new PictureBox());
        this.SetValueTwoIcon(new PictureBox());
        this.SetPreviewDialog(new PrintPreviewDialog());
        this.GetInputGroup().SuspendLayout();
        ((ISupportInitialize)this.GetValueOneIcon()).BeginInit();
        ((ISupportInitialize)this.GetValueTwoIcon()).BeginInit();
        this.SuspendLayout();
        this.GetValueOneLabel().AutoSize = true;
        this.GetValueOneLabel().Font = new Font(StringResolver.bu(1845480595), 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0xcc);
        this.GetValueOneLabel().Location = new Point(0x3f, 0x17);
        this.GetValueOneLabel().Margin = new Padding(4, 0, 4, 0);
        this.GetValueOneLabel().Name = StringResolver.bu(1845480584);
        this.GetValueOneLabel().Size = new Size(0x39, 13);
        this.GetValueOneLabel().TabIndex = 6;
        this.GetValueOneLabel().Text = StringResolver.bu(1845480675);
        this.GetValueOneBox().Font = new Font(StringResolver.bu(1845480595), 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0xcc);
        this.GetValueOneBox().Location = new Point(0xbb, 20);
        this.GetValueOneBox().Margin = new Padding(4, 3, 4, 3);
        this.GetValueOneBox().Name = StringResolver.bu(1845480658);
        this.GetValueOneBox().Size = new Size(0x80, 20);
        this.GetValueOneBox().TabIndex = 7;
        this.GetValueOneBox().TextAlign = HorizontalAlignment.Right;
        this.GetValueTwoBox().Font = new Font(StringResolver.bu(1845480595), 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0xcc);
        this.GetValueTwoBox().Location = new Point(0xbb, 0x3e);
        this.GetValueTwoBox().Margin = new Padding(4, 3, 4, 3);
        this.GetValueTwoBox().Name = StringResolver.bu(1845480644);
        this.GetValueTwoBox().Size = new Size(0x80, 20);
        this.GetValueTwoBox().TabIndex = 8;
        this.GetValueTwoBox().TextAlign = HorizontalAlignment.Right;
        this.GetValueTwoLabel().AutoSize = true;
        this.GetValueTwoLabel().Font = new Font(StringResolver.bu(1845480595), 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0xcc);
        this.GetValueTwoLabel().Location = new Point(0x3f, 0x42);
        this.GetValueTwoLabel().Margin = new Padding(4, 0, 4, 0);
        this.GetValueTwoLabel().Name = StringResolver.bu(1845480765);
        this.GetValueTwoLabel().Size = new Size(0x3e, 13);
        this.GetValueTwoLabel().TabIndex = 10;
        this.GetValueTwoLabel().Text = StringResolver.bu(1845480727);
        this.GetQuitButton().DialogResult = DialogResult.Cancel;
        this.GetQuitButton().Font = new Font(StringResolver.bu(1845480595), 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0xcc);
        this.GetQuitButton().Location = new Point(10, 0x79);
        this.GetQuitButton().Margin = new Padding(4, 3, 4, 3);
        this.GetQuitButton().Name = StringResolver.bu(1845480709);
        this.GetQuitButton().Size = new Size(0x72, 0x1c);
        this.GetQuitButton().TabIndex = 14;
        this.GetQuitButton().Text = StringResolver.bu(1845480820);
        this.GetQuitButton().UseVisualStyleBackColor = true;
        this.GetConfirmButton().Font = new Font(StringResolver.bu(1845480595), 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0xcc);
        this.GetConfirmButton().Location = new Point(0xe1, 0x79);
        this.GetConfirmButton().Margin = new Padding(4, 3, 4, 3);
        this.GetConfirmButton().Name = StringResolver.bu(1845480807);
        this.GetConfirmButton().Size = new Size(0x72, 0x1c);
        this.GetConfirmButton().TabIndex = 13;
        this.GetConfirmButton().Text = StringResolver.bu(1845480786);
        this.GetConfirmButton().UseVisualStyleBackColor = true;
        this.GetInputGroup().Controls.Add(this.GetValueOneIcon());
        this.GetInputGroup().Controls.Add(this.GetValueTwoIcon());
        this.GetInputGroup().Controls.Add(this.GetValueOneBox());
        this.GetInputGroup().Controls.Add(this.GetValueTwoLabel());
        this.GetInputGroup().Controls.Add(this.GetValueOneLabel());
        this.GetInputGroup().Controls.Add(this.GetValueTwoBox());
        this.GetInputGroup().Location = new Point(10, 12);
        this.GetInputGroup().Margin = new Padding(4, 3, 4, 3);
        this.GetInputGroup().Name = StringResolver.bu(1845480793);
        this.GetInputGroup().Padding = new Padding(4, 3, 4, 3);
        this.GetInputGroup().Size = new Size(0x149, 0x67);
        this.GetInputGroup().TabIndex = 12;
        this.GetInputGroup().TabStop = false;
        this.GetValueOneIcon().Image = (Image)componentResourceManager.GetObject(StringResolver.bu(1845480783));
        this.GetValueOneIcon().Location = new Point(7, 0x34);
        this.GetValueOneIcon().Margin = new Padding(4, 3, 4, 3);
        this.GetValueOneIcon().Name = StringResolver.bu(1845480874);
        this.GetValueOneIcon().Size = new Size(0x25, 0x25);
        this.GetValueOneIcon().TabIndex = 14;
        this.GetValueOneIcon().TabStop = false;
        this.GetValueTwoIcon().Image = (Image)componentResourceManager.GetObject(StringResolver.bu(1845480835));
        this.GetValueTwoIcon().Location = new Point(7, 8);
        this.GetValueTwoIcon().Margin = new Padding(4, 3, 4, 3);
        this.GetValueTwoIcon().Name = StringResolver.bu(1845480959);
        this.GetValueTwoIcon().Size = new Size(0x25, 0x25);
        this.GetValueTwoIcon().TabIndex = 13;
        this.GetValueTwoIcon().TabStop = false;
        this.GetPreviewDialog().AutoScrollMargin = new Size(0, 0);
        this.GetPreviewDialog().AutoScrollMinSize = new Size(0, 0);
        this.GetPreviewDialog().ClientSize = new Size(400, 300);
        this.GetPreviewDialog().Enabled = true;
        this.GetPreviewDialog().Icon = (Icon)componentResourceManager.GetObject(StringResolver.bu(1845480913));
        this.GetPreviewDialog().Name = StringResolver.bu(1845481010);
        this.GetPreviewDialog().Visible = false;
        this.AcceptButton = this.GetConfirmButton();
        this.AutoScaleDimensions = new SizeF(7f, 15f);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.CancelButton = this.GetQuitButton();
        this.ClientSize = new Size(348, 158);
        this.Controls.Add(this.GetQuitButton());
        this.Controls.Add(this.GetConfirmButton());
        this.Controls.Add(this.GetInputGroup());
        this.FormBorderStyle = FormBorderStyle.FixedSingle;
        this.Icon = (Icon)componentResourceManager.GetObject(StringResolver.bu(1845481000));
        this.Margin = new Padding(4, 3, 4, 3);
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = StringResolver.bu(1845480991);
        this.SizeGripStyle = SizeGripStyle.Hide;
        this.StartPosition = FormStartPosition.Manual;
        this.Text = StringResolver.bu(1845481074);
        this.GetInputGroup().ResumeLayout(false);
        this.GetInputGroup().PerformLayout();
        ((ISupportInitialize)this.GetValueOneIcon()).EndInit();
        ((ISupportInitialize)this.GetValueTwoIcon()).EndInit();
        this.ResumeLayout(false);
    }

    internal Label GetValueOneLabel()
    {
        return this.valueOneLabel;
    }
    [MethodImpl(MethodImplOptions.Synchronized)]
    internal void SetValueOneLabel(Label value)
    {
        this.valueOneLabel = value;
    }

    internal TextBox GetValueOneBox()
    {
        return this.valueOneBox;
    }
    /// <summary>
    /// Detaches both handlers from the previous box before attaching them to the new one. Fresh
    /// delegates still match for removal because they share target and method. Storing the same box
    /// again, as ValidateInput does, therefore leaves exactly one subscription per event.
    /// </summary>
    [MethodImpl(MethodImplOptions.Synchronized)]
    internal void SetValueOneBox(TextBox value)
    {
        EventHandler textChangedHandler = new EventHandler(this.ValueOneBox_TextChanged);
        EventHandler lostFocusHandler = new EventHandler(this.ValueOneBox_LostFocus);
        TextBox box = this.valueOneBox;
        if (box != null)
        {
            box.TextChanged -= textChangedHandler;
            box.LostFocus -= lostFocusHandler;
        }
        this.valueOneBox = value;
        box = this.valueOneBox;
        if (box != null)
        {
            box.TextChanged += textChangedHandler;
            box.LostFocus += lostFocusHandler;
        }
    }

    internal TextBox GetValueTwoBox()
    {
        return this.valueTwoBox;
    }
    [MethodImpl(MethodImplOptions.Synchronized)]
    internal void SetValueTwoBox(TextBox value)
    {
        // This box has only a LostFocus handler; unlike value one it has no TextChanged handler.
        EventHandler lostFocusHandler = new EventHandler(this.ValueTwoBox_LostFocus);
        TextBox box = this.valueTwoBox;
        if (box != null)
        {
            box.LostFocus -= lostFocusHandler;
        }
        this.valueTwoBox = value;
        box = this.valueTwoBox;
        if (box != null)
        {
            box.LostFocus += lostFocusHandler;
        }
    }

    internal Label GetValueTwoLabel()
    {
        return this.valueTwoLabel;
    }
    [MethodImpl(MethodImplOptions.Synchronized)]
    internal void SetValueTwoLabel(Label value)
    {
        this.valueTwoLabel = value;
    }

    internal Button GetQuitButton()
    {
        return this.quitButton;
    }
    [MethodImpl(MethodImplOptions.Synchronized)]
    internal void SetQuitButton(Button value)
    {
        // The click only closes the form; the Cancel result comes from the button's DialogResult
        // property.
        EventHandler clickHandler = new EventHandler(this.QuitButton_Click);
        Button button = this.quitButton;
        if (button != null)
        {
            button.Click -= clickHandler;
        }
        this.quitButton = value;
        button = this.quitButton;
        if (button != null)
        {
            button.Click += clickHandler;
        }
    }

    internal Button GetConfirmButton()
    {
        return this.confirmButton;
    }
    [MethodImpl(MethodImplOptions.Synchronized)]
    internal void SetConfirmButton(Button value)
    {
        EventHandler clickHandler = new EventHandler(this.ConfirmButton_Click);
        Button button = this.confirmButton;
        if (button != null)
        {
            button.Click -= clickHandler;
        }
        this.confirmButton = value;
        button = this.confirmButton;
        if (button != null)
        {
            button.Click += clickHandler;
        }
    }

    internal GroupBox GetInputGroup()
    {
        return this.inputGroup;
    }
    [MethodImpl(MethodImplOptions.Synchronized)]
    internal void SetInputGroup(GroupBox value)
    {
        this.inputGroup = value;
    }

    internal PictureBox GetValueOneIcon()
    {
        return this.valueOneIcon;
    }
    [MethodImpl(MethodImplOptions.Synchronized)]
    internal void SetValueOneIcon(PictureBox value)
    {
        this.valueOneIcon = value;
    }

    internal PictureBox GetValueTwoIcon()
    {
        return this.valueTwoIcon;
    }
    [MethodImpl(MethodImplOptions.Synchronized)]
    internal void SetValueTwoIcon(PictureBox value)
    {
        this.valueTwoIcon = value;
    }

    internal PrintPreviewDialog GetPreviewDialog()
    {
        return this.previewDialog;
    }
    [MethodImpl(MethodImplOptions.Synchronized)]
    internal void SetPreviewDialog(PrintPreviewDialog value)
    {
        EventHandler loadHandler = new EventHandler(this.PreviewDialog_Load);
        PrintPreviewDialog dialog = this.previewDialog;
        if (dialog != null)
        {
            dialog.Load -= loadHandler;
        }
        this.previewDialog = value;
        dialog = this.previewDialog;
        if (dialog != null)
        {
            dialog.Load += loadHandler;
        }
    }

    // Properties
    public object GetValueTwoText()
    {
        // Returns the raw box text as an object; no unit conversion is applied here.
        return this.GetValueTwoBox().Text;
    }
    public void SetValueTwoText(object value)
    {
        // Conversions.ToString applies Visual Basic conversion rules, so a number such as 2.5
        // becomes its culture-formatted text.
        this.GetValueTwoBox().Text = Conversions.ToString(value);
    }

    public object GetValueOneText()
    {
        return this.GetValueOneBox().Text;
    }
    public void SetValueOneText(object value)
    {
        this.GetValueOneBox().Text = Conversions.ToString(value);
    }

    private bool ValidateInput()
    {
        // This single variable receives both parses; the parsed value is discarded and only
        // success matters.
        double length = 0;
        bool isValid = false;
        try
        {
            TextBox box = this.GetValueTwoBox();
            // The box is passed by ref, so it may come back as a different instance. It is stored
            // through the setter so that the handlers follow it.
            WallLevelTools.NormalizeDecimalPoint(ref box);
            this.SetValueTwoBox(box);
            box = this.GetValueOneBox();
            WallLevelTools.NormalizeDecimalPoint(ref box);
            this.SetValueOneBox(box);
            // CompareString treats null and empty as equal. Either case becomes "0", so a blank
            // box counts as zero length rather than as a parse failure.
            if (Operators.CompareString(this.GetValueTwoBox().Text, string.Empty, false) == 0)
            {
                this.GetValueTwoBox().Text = Conversions.ToString(0);
            }
            if (Operators.CompareString(this.GetValueOneBox().Text, string.Empty, false) == 0)
            {
                this.GetValueOneBox().Text = Conversions.ToString(0);
            }
            clOldConnector connector = new clOldConnector(this.document);
            // Value two is checked first; on failure it shows the message, focuses that box and
            // returns without checking value one.
            if (!connector.TryParse(this.GetValueTwoBox().Text, this.document.GetUnits(), InternalUnitType.Length, ref length))
            {
                MessageBox.Show(TranslatorHolder.GetTranslator().Translate(StringResolver.bu(1845481063)));
                this.GetValueTwoBox().Focus();
                return false;
            }
            if (!connector.TryParse(this.GetValueOneBox().Text, this.document.GetUnits(), InternalUnitType.Length, ref length))
            {
                MessageBox.Show(TranslatorHolder.GetTranslator().Translate(StringResolver.bu(1845481063)));
                this.GetValueOneBox().Focus();
                return false;
            }
            isValid = true;
        }
        catch (Exception ex)
        {
            // Any exception is recorded and cleared, and isValid stays false, so the dialog stays
            // open without showing a message.
            ProjectData.SetProjectError(ex);
            ProjectData.ClearProjectError();
        }
        return isValid;
    }

    // Event handlers
    private void ConfirmButton_Click(object sender, EventArgs e)
    {
        // Sets OK only when both boxes parse; otherwise the form stays open with the offending box
        // focused.
        if (this.ValidateInput())
        {
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
    }

    private void QuitButton_Click(object sender, EventArgs e)
    {
        this.Close();
    }

    private void PreviewDialog_Load(object sender, EventArgs e)
    {
    }

    private void ValueInputForm_Load(object sender, EventArgs e)
    {
    }

    private void ValueOneBox_TextChanged(object sender, EventArgs e)
    {
    }

    private void ValueOneBox_LostFocus(object sender, EventArgs e)
    {
        this.FormatLength((TextBox)sender);
    }

    private void FormatLength(TextBox box)
    {
        clOldConnector connector = new clOldConnector(this.document);
        // Commas become periods before reformatting, so "2,5" is passed as "2.5". The box text is
        // then replaced by the connector's formatted string in the document's length units.
        box.Text = connector.ChangeTextToExternalUnitFormat(box.Text.Replace(',', '.'), this.document.GetUnits(), InternalUnitType.Length);
    }

    private void ValueTwoBox_LostFocus(object sender, EventArgs e)
    {
        this.FormatLength((TextBox)sender);
    }
}
