/*
 * A sign-in dialog that accepts either an address or a second kind of key, and drives the
 * follow-up dialogs. The text box enables Next when its trimmed text matches either of two
 * StringDecoder patterns. For the first pattern, NextButton_Click asks for a password through
 * frmSignInPassword and calls License.Login. The numeric result picks a message from
 * loginMessages, a retry loop through frmSignInCheckEmail for -10 and -11, or success. For the
 * second pattern it calls License.setLicense and branches on that result. On several success paths
 * the main form passed to the constructor is closed.
 */
using Autodesk.Revit.UI;
using license;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using MultiLan;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using TextBox = System.Windows.Forms.TextBox; // the host's Autodesk.Revit.UI has a TextBox too

#nullable disable
namespace Environment;

[DesignerGenerated]
public class frmSignInEmail : Form
{
  private IContainer components;
  private Label emailLabel;
  private TextBox emailTextBox;
  private Button nextButton;
  private Label hintLabel;
  private LinkLabel helpLinkLabel;
  /// <summary>
  /// The caller's form. Successful login paths close it.
  /// </summary>
  private Form mainForm;
  /// <summary>
  /// Maps result codes -5 through 0 to message keys. Any code found here is translated, shown in a
  /// TaskDialog, and ends the attempt before the switch statements are consulted.
  /// </summary>
  private Dictionary<int, string> loginMessages;

  /// <summary>
  /// The message map is built before InitializeComponent, so it exists before any control event can
  /// fire.
  /// </summary>
  public frmSignInEmail(Form mainForm)
  {
    this.Load += new EventHandler(this.frmSignInEmail_Load);
    this.loginMessages = new Dictionary<int, string>()
    {
      {
        -5,
        StringDecoder.jb(1483099264)
      },
      {
        -4,
        StringDecoder.jb(1483099228)
      },
      {
        -3,
        StringDecoder.jb(1483099257)
      },
      {
        -2,
        StringDecoder.jb(1483099232)
      },
      {
        -1,
        StringDecoder.jb(1483099149)
      },
      {
        0,
        StringDecoder.jb(1483099199)
      }
    };
    this.InitializeComponent();
    this.mainForm = mainForm;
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
    ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof (frmSignInEmail));
    this.EmailLabel(new Label());
    this.EmailTextBox(new TextBox());
    this.NextButton(new Button());
    this.HintLabel(new Label());
    this.HelpLinkLabel(new LinkLabel());
    this.SuspendLayout();
    this.EmailLabel().AutoSize = true;
    this.EmailLabel().Location = new Point(13, 65);
    this.EmailLabel().Name = StringDecoder.jb(1483097183);
    this.EmailLabel().Size = new Size(32, 13);
    this.EmailLabel().TabIndex = 0;
    this.EmailLabel().Text = StringDecoder.jb(1483097165);
    this.EmailTextBox().Location = new Point(16, 81);
    this.EmailTextBox().Name = StringDecoder.jb(1483096601);
    this.EmailTextBox().Size = new Size(368, 20);
    this.EmailTextBox().TabIndex = 1;
    this.NextButton().Font = new Font(StringDecoder.jb(1483187374), 8.25f, FontStyle.Regular, GraphicsUnit.Point, 204);
    this.NextButton().Location = new Point(269, 107);
    this.NextButton().Name = StringDecoder.jb(1483097270);
    this.NextButton().Size = new Size(115, 25);
    this.NextButton().TabIndex = 25;
    this.NextButton().Text = StringDecoder.jb(1483097252);
    this.NextButton().UseVisualStyleBackColor = true;
    this.HintLabel().Location = new Point(13, 178);
    this.HintLabel().Name = StringDecoder.jb(1483096580);
    this.HintLabel().Size = new Size(382, 26);
    this.HintLabel().TabIndex = 26;
    this.HintLabel().Text = StringDecoder.jb(1483096620);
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
    this.Controls.Add(this.NextButton());
    this.Controls.Add(this.EmailTextBox());
    this.Controls.Add(this.EmailLabel());
    this.FormBorderStyle = FormBorderStyle.FixedDialog;
    this.MaximizeBox = false;
    this.MinimizeBox = false;
    this.Name = StringDecoder.jb(1483096964);
    this.Text = StringDecoder.jb(1483097524);
    this.ResumeLayout(false);
    this.PerformLayout();
  }

  internal virtual Label EmailLabel() => this.emailLabel;

  [MethodImpl(MethodImplOptions.Synchronized)]
  internal virtual void EmailLabel(Label e) => this.emailLabel = e;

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

  internal virtual Button NextButton() => this.nextButton;

  /// <summary>
  /// Detaches NextButton_Click from any previous button before attaching it to the new one.
  /// Synchronized locks on the instance while the field is swapped.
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
  /// Routes the trimmed input to one of two flows: login with a password when the first pattern
  /// matches, or setLicense when only the second does.
  /// </summary>
  private void NextButton_Click(object sender, EventArgs e)
  {
    string str = this.EmailTextBox().Text.Trim();
    // The form is hidden before validation. The follow-up dialogs are then shown in its place.
    this.Hide();
    if (new Regex(StringDecoder.jb(1483097471), RegexOptions.IgnoreCase).IsMatch(str))
    {
      frmSignInPassword frmSignInPassword = new frmSignInPassword(str);
      if (frmSignInPassword.ShowDialog() == DialogResult.OK)
      {
        int loginResult = 0;
        try
        {
          // Both values are URL-encoded before the call. Any exception is turned into -1, which is
          // a key of loginMessages and is reported through it.
          loginResult = license.License.Login(WebUtility.UrlEncode(str), WebUtility.UrlEncode(frmSignInPassword.pass));
        }
        catch (Exception)
        {
          loginResult = -1;
        }
        if (this.loginMessages.ContainsKey(loginResult))
        {
          TaskDialog.Show(TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483100906)), TranslationHelper.GetTranslator().Translate(this.loginMessages[loginResult]));
          return;
        }
        // Codes not in loginMessages reach this switch. -10 and -11 start the retry loop, 1 is
        // success, and any other code returns without a message or a DialogResult change.
        switch (loginResult)
        {
          // -11 shows one extra message before the same retry loop that -10 uses.
          case -11:
            TaskDialog.Show(TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483100906)), TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483096912)));
            this.Hide();
            // Each pass shows frmSignInCheckEmail prefilled with str, then a password dialog for
            // the address it returns, and calls Login again. Cancelling the address dialog closes
            // this form. For example, -10, then -11, then 1 runs three passes and ends on the
            // success branch.
            while (true)
            {
              frmSignInCheckEmail signInCheckEmail = new frmSignInCheckEmail(str);
              if (signInCheckEmail.ShowDialog() != DialogResult.OK)
              {
                this.Close();
                return;
              }
              frmSignInPassword signInPassword = new frmSignInPassword(signInCheckEmail.newemail);
              if (signInPassword.ShowDialog() != DialogResult.OK)
                break;
              string pass = signInPassword.pass;
              int retryResult;
              try
              {
                retryResult = license.License.Login(WebUtility.UrlEncode(signInCheckEmail.newemail), WebUtility.UrlEncode(pass));
              }
              catch (Exception)
              {
                retryResult = -1;
              }
              // str takes the confirmed address, so the next pass prefills the address dialog with
              // it.
              str = signInCheckEmail.newemail;
              if (this.loginMessages.ContainsKey(retryResult))
              {
                TaskDialog.Show(TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483100906)), TranslationHelper.GetTranslator().Translate(this.loginMessages[retryResult]));
                this.Close();
                return;
              }
              // Any code outside loginMessages other than -10 and -11 counts as success here:
              // DialogResult becomes OK and the main form is closed.
              if (retryResult != -10 && retryResult != -11)
              {
                this.DialogResult = DialogResult.OK;
                TaskDialog.Show(TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483100906)), TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483099175)));
                this.mainForm.Close();
                return;
              }
            }
            // Reached only through the break, when the password dialog does not return OK.
            this.DialogResult = DialogResult.OK;
            return;
          case -10:
            this.Hide();
            while (true)
            {
              frmSignInCheckEmail signInCheckEmail = new frmSignInCheckEmail(str);
              if (signInCheckEmail.ShowDialog() != DialogResult.OK)
              {
                this.Close();
                return;
              }
              frmSignInPassword signInPassword = new frmSignInPassword(signInCheckEmail.newemail);
              if (signInPassword.ShowDialog() != DialogResult.OK)
                break;
              string pass = signInPassword.pass;
              str = signInCheckEmail.newemail;
              int retryResult;
              try
              {
                retryResult = license.License.Login(WebUtility.UrlEncode(signInCheckEmail.newemail), WebUtility.UrlEncode(pass));
              }
              catch (Exception)
              {
                retryResult = -1;
              }
              if (this.loginMessages.ContainsKey(retryResult))
              {
                TaskDialog.Show(TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483100906)), TranslationHelper.GetTranslator().Translate(this.loginMessages[retryResult]));
                this.Close();
                return;
              }
              if (retryResult != -10 && retryResult != -11)
              {
                this.DialogResult = DialogResult.OK;
                TaskDialog.Show(TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483100906)), TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483099175)));
                this.mainForm.Close();
                return;
              }
            }
            this.DialogResult = DialogResult.OK;
            return;
          // Direct success on the first Login call closes both this form and the main form.
          case 1:
            this.DialogResult = DialogResult.OK;
            TaskDialog.Show(TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483100906)), TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483099175)));
            this.Close();
            this.mainForm.Close();
            return;
          default:
            return;
        }
      }
      else
      {
        this.Close();
        return;
      }
    }
    else
    {
      // Input that fails the first pattern is tested against the second one, from
      // StringDecoder.jb(1483097001).
      Regex regex = new Regex(StringDecoder.jb(1483097001), RegexOptions.IgnoreCase);
      if (regex.IsMatch(str))
      {
        // Unlike Login, the key is passed to setLicense without URL-encoding. Results found in
        // loginMessages are shown and end the handler.
        int licenseResult = license.License.setLicense(str);
        if (this.loginMessages.ContainsKey(licenseResult))
        {
          TaskDialog.Show(TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483100906)), TranslationHelper.GetTranslator().Translate(this.loginMessages[licenseResult]));
          return;
        }
        switch (licenseResult)
        {
          case 0:
            TaskDialog.Show(TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483100906)), TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483099199)));
            this.Hide();
            frmSignInCheckEmail checkEmailForm = new frmSignInCheckEmail(str);
            if (checkEmailForm.ShowDialog() == DialogResult.OK)
            {
              this.DialogResult = DialogResult.OK;
              TaskDialog.Show(TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483100906)), TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483099175)));
              break;
            }
            this.Close();
            break;
          case 1:
            this.DialogResult = DialogResult.OK;
            // Blocks the UI thread for one second before the success message.
            Thread.Sleep(1000);
            TaskDialog.Show(TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483100906)), TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483099175)));
            this.Close();
            break;
        }
        // Runs after either switch branch and after any unmatched code, so the form is closed in
        // every case that reaches the switch.
        this.Close();
        return;
      }
      // Reached when neither pattern matches. The one-second pause also blocks the UI thread.
      Thread.Sleep(1000);
      MessageBox.Show(TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483096947)), TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483097384)), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
    }
  }

  /// <summary>
  /// Next starts disabled. EmailTextBox_TextChanged enables it once the text matches either
  /// pattern.
  /// </summary>
  private void frmSignInEmail_Load(object sender, EventArgs e)
  {
    this.Icon = ResourceConfigurator.WinIcon;
    this.Text = TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483101385));
    this.EmailLabel().Text = TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483096770));
    this.HintLabel().Text = TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483096862));
    this.HelpLinkLabel().Text = TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483096761));
    this.NextButton().Enabled = false;
  }

  private void HelpLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) => Process.Start(new ProcessStartInfo()
  {
    FileName = StringDecoder.jb(1483096664),
    UseShellExecute = true
  });

  /// <summary>
  /// The two regexes are rebuilt on every keystroke. Next is enabled if the trimmed text matches
  /// either one, mirroring the two branches in NextButton_Click.
  /// </summary>
  private void EmailTextBox_TextChanged(object sender, EventArgs e)
  {
    string input = this.EmailTextBox().Text.Trim();
    Regex regex1 = new Regex(StringDecoder.jb(1483097471), RegexOptions.IgnoreCase);
    Regex regex2 = new Regex(StringDecoder.jb(1483097001), RegexOptions.IgnoreCase);
    this.NextButton().Enabled = regex1.IsMatch(input) || regex2.IsMatch(input);
  }
}
