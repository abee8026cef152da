/*
 * A modal dialog that shows an address passed in by the caller and returns the confirmed text in
 * newemail. The constructor wires the controls and fills the text box. While the user types, the
 * Next button is enabled only when the trimmed text matches the regex from
 * StringDecoder.jb(1483097471). Clicking Next checks the same pattern again and either accepts the
 * dialog or keeps it open. Callers read newemail after ShowDialog returns OK. The open button and
 * help link only start shell targets, and the open button also copies the untrimmed text into
 * newemail.
 */
namespace Environment;

using MultiLan;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;

[DesignerGenerated()]
public class frmSignInCheckEmail : Form
{
  private IContainer components;
  private Button nextButton;
  private TextBox emailTextBox;
  private Label emailLabel;
  private Button openMailButton;
  private Label hintLabel;
  private LinkLabel helpLinkLabel;
  public string newemail;

  /// <summary>
  /// InitializeComponent runs before Text is assigned, so the TextChanged handler is already
  /// attached. A changed value therefore updates Next's Enabled state at once.
  /// </summary>
  public frmSignInCheckEmail(string email)
  {
    this.Load += new EventHandler(this.frmSignInCheckEmail_Load);
    // newemail stays empty until one of the two buttons copies the text box into it.
    this.newemail = string.Empty;
    this.InitializeComponent();
    this.EmailTextBox().Text = email;
    this.Icon = ResourceConfigurator.WinIcon;
  }

  [DebuggerNonUserCode]
  protected override void Dispose(bool disposing)
  {
    try
    {
      if (!disposing || this.components == null)
        return;
      this.components.Dispose();
    }
    finally
    {
      base.Dispose(disposing);
    }
  }

  [DebuggerStepThrough]
  private void InitializeComponent()
  {
    ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof (frmSignInCheckEmail));
    this.NextButton(new Button());
    this.EmailTextBox(new TextBox());
    this.EmailLabel(new Label());
    this.OpenMailButton(new Button());
    this.HintLabel(new Label());
    this.HelpLinkLabel(new LinkLabel());
    this.SuspendLayout();
    this.NextButton().DialogResult = DialogResult.OK;
    this.NextButton().Font = new Font(StringDecoder.jb(1483187374), 8.25f, FontStyle.Regular, GraphicsUnit.Point, 204);
    this.NextButton().Location = new Point(274, 115);
    this.NextButton().Name = StringDecoder.jb(1483097270);
    this.NextButton().Size = new Size(115, 25);
    this.NextButton().TabIndex = 28;
    this.NextButton().Text = StringDecoder.jb(1483097252);
    this.NextButton().UseVisualStyleBackColor = true;
    this.EmailTextBox().Location = new Point(21, 89);
    this.EmailTextBox().Name = StringDecoder.jb(1483099599);
    this.EmailTextBox().Size = new Size(368, 20);
    this.EmailTextBox().TabIndex = 27;
    this.EmailLabel().AutoSize = true;
    this.EmailLabel().Location = new Point(18, 73);
    this.EmailLabel().Name = StringDecoder.jb(1483097183);
    this.EmailLabel().Size = new Size(32, 13);
    this.EmailLabel().TabIndex = 26;
    this.EmailLabel().Text = StringDecoder.jb(1483097165);
    this.OpenMailButton().Font = new Font(StringDecoder.jb(1483187374), 8.25f, FontStyle.Regular, GraphicsUnit.Point, 204);
    this.OpenMailButton().Location = new Point(21, 146);
    this.OpenMailButton().Name = StringDecoder.jb(1483097209);
    this.OpenMailButton().Size = new Size(368, 25);
    this.OpenMailButton().TabIndex = 29;
    this.OpenMailButton().Text = StringDecoder.jb(1483100025);
    this.OpenMailButton().UseVisualStyleBackColor = true;
    this.HintLabel().AutoSize = true;
    this.HintLabel().Location = new Point(18, 9);
    this.HintLabel().Name = StringDecoder.jb(1483097184);
    this.HintLabel().Size = new Size(211, 26);
    this.HintLabel().TabIndex = 30;
    this.HintLabel().Text = StringDecoder.jb(1483097110);
    this.HelpLinkLabel().AutoSize = true;
    this.HelpLinkLabel().Location = new Point(22, 116);
    this.HelpLinkLabel().Name = StringDecoder.jb(1483097540);
    this.HelpLinkLabel().Size = new Size(104, 13);
    this.HelpLinkLabel().TabIndex = 36;
    this.HelpLinkLabel().TabStop = true;
    this.HelpLinkLabel().Text = StringDecoder.jb(1483097583);
    this.AcceptButton = this.NextButton();
    this.AutoScaleDimensions = new SizeF(6f, 13f);
    this.AutoScaleMode = AutoScaleMode.Font;
    this.ClientSize = new Size(407, 213);
    this.Controls.Add(this.HelpLinkLabel());
    this.Controls.Add(this.HintLabel());
    this.Controls.Add(this.OpenMailButton());
    this.Controls.Add(this.NextButton());
    this.Controls.Add(this.EmailTextBox());
    this.Controls.Add(this.EmailLabel());
    this.FormBorderStyle = FormBorderStyle.FixedDialog;
    this.MaximizeBox = false;
    this.MinimizeBox = false;
    this.Name = StringDecoder.jb(1483097482);
    this.Text = StringDecoder.jb(1483097524);
    this.ResumeLayout(false);
    this.PerformLayout();
  }

  internal virtual Button NextButton() => this.nextButton;

  /// <summary>
  /// Synchronized locks on the form instance. The setter detaches NextButton_Click from any
  /// previous button before attaching it to the new one, so a swapped control never keeps a stale
  /// handler.
  /// </summary>
  [MethodImpl(MethodImplOptions.Synchronized)]
  internal virtual void NextButton(Button e)
  {
    EventHandler eventHandler = new EventHandler(this.NextButton_Click);
    Button oldButton = this.nextButton;
    if (oldButton != null)
      oldButton.Click -= eventHandler;
    this.nextButton = e;
    Button button = this.nextButton;
    if (button == null)
      return;
    button.Click += eventHandler;
  }

  internal virtual TextBox EmailTextBox() => this.emailTextBox;

  [MethodImpl(MethodImplOptions.Synchronized)]
  internal virtual void EmailTextBox(TextBox e)
  {
    EventHandler eventHandler = new EventHandler(this.EmailTextBox_TextChanged);
    TextBox oldTextBox = this.emailTextBox;
    if (oldTextBox != null)
      oldTextBox.TextChanged -= eventHandler;
    this.emailTextBox = e;
    TextBox textBox = this.emailTextBox;
    if (textBox == null)
      return;
    textBox.TextChanged += eventHandler;
  }

  internal virtual Label EmailLabel() => this.emailLabel;

  [MethodImpl(MethodImplOptions.Synchronized)]
  internal virtual void EmailLabel(Label e) => this.emailLabel = e;

  internal virtual Button OpenMailButton() => this.openMailButton;

  [MethodImpl(MethodImplOptions.Synchronized)]
  internal virtual void OpenMailButton(Button e)
  {
    EventHandler eventHandler = new EventHandler(this.OpenMailButton_Click);
    Button oldButton = this.openMailButton;
    if (oldButton != null)
      oldButton.Click -= eventHandler;
    this.openMailButton = e;
    Button button = this.openMailButton;
    if (button == null)
      return;
    button.Click += eventHandler;
  }

  internal virtual Label HintLabel() => this.hintLabel;

  [MethodImpl(MethodImplOptions.Synchronized)]
  internal virtual void HintLabel(Label e) => this.hintLabel = e;

  internal virtual LinkLabel HelpLinkLabel() => this.helpLinkLabel;

  [MethodImpl(MethodImplOptions.Synchronized)]
  internal virtual void HelpLinkLabel(LinkLabel e)
  {
    LinkLabelLinkClickedEventHandler clickedEventHandler = new LinkLabelLinkClickedEventHandler(this.HelpLinkLabel_LinkClicked);
    LinkLabel oldLinkLabel = this.helpLinkLabel;
    if (oldLinkLabel != null)
      oldLinkLabel.LinkClicked -= clickedEventHandler;
    this.helpLinkLabel = e;
    LinkLabel linkLabel = this.helpLinkLabel;
    if (linkLabel == null)
      return;
    linkLabel.LinkClicked += clickedEventHandler;
  }

  /// <summary>
  /// Stores the text without trimming. A later Next click overwrites newemail with the trimmed
  /// value.
  /// </summary>
  private void OpenMailButton_Click(object sender, EventArgs e)
  {
    Process.Start(new ProcessStartInfo()
    {
      FileName = StringDecoder.jb(1483097507),
      UseShellExecute = true
    });
    this.newemail = this.EmailTextBox().Text;
  }

  /// <summary>
  /// With an input of "  x  ", newemail becomes "x" before the pattern test. On a mismatch the
  /// warning is shown and DialogResult None undoes the OK the button set, so the dialog stays open.
  /// </summary>
  private void NextButton_Click(object sender, EventArgs e)
  {
    this.newemail = this.EmailTextBox().Text.Trim();
    if (!new Regex(StringDecoder.jb(1483097471), RegexOptions.IgnoreCase).IsMatch(this.newemail))
    {
      MessageBox.Show(TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483097357)), TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483097384)), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
      this.DialogResult = DialogResult.None;
    }
    else
      this.DialogResult = DialogResult.OK;
  }

  /// <summary>
  /// Replaces the designer texts with translated strings each time the form loads.
  /// </summary>
  private void frmSignInCheckEmail_Load(object sender, EventArgs e)
  {
    this.Text = TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483101385));
    this.NextButton().Text = TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483096784));
    this.EmailLabel().Text = TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483096770));
    this.OpenMailButton().Text = TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483096820));
    this.HintLabel().Text = TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483096735));
    this.HelpLinkLabel().Text = TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483096761));
  }

  /// <summary>
  /// Uses the same pattern and trimming as NextButton_Click, so Next is enabled only for text that
  /// the click handler will accept.
  /// </summary>
  private void EmailTextBox_TextChanged(object sender, EventArgs e) => this.NextButton().Enabled = new Regex(StringDecoder.jb(1483097471), RegexOptions.IgnoreCase).IsMatch(this.EmailTextBox().Text.Trim());

  /// <summary>
  /// Starts the help target through the shell, and the dialog itself is left as it was.
  /// </summary>
  private void HelpLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) => Process.Start(new ProcessStartInfo()
  {
    FileName = StringDecoder.jb(1483096664),
    UseShellExecute = true
  });
}
