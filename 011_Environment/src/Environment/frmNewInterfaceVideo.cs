/*
 * Shows a dialog for the new user interface video: online, it plays an embedded video in the
 * browser control; offline, it hides the browser and shows a translated notice. The constructor
 * records connectivity and wires Load, Shown and FormClosing. Load translates the captions and
 * stores the video link, and Shown then builds the player page from VideoID, so Load must run
 * before Shown. The confirm button can save a do-not-show flag in the registry before the form
 * closes, and closing the form stops the browser.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Microsoft.VisualBasic.CompilerServices;
using MultiLan;

namespace Environment
{
    [DesignerGenerated]
    public class frmNewInterfaceVideo : Form
    {
        private IContainer components;
        private WebBrowser _wbrNewInterfaceVideo;
        private Button _btnOK;
        private GroupBox _gbNewInterfaceVideo;
        private CheckBox _chkSettingEditor;
        private Label _lblNoInternet;
        /// <summary>
        /// Set only by Load when online and left null offline; VideoID checks the connection flag
        /// before reading it, so Regex.Match never sees null.
        /// </summary>
        private string latestStableVideoLink;
        private bool isConnectedToInternet;

        public frmNewInterfaceVideo(bool isInternetConnection)
        {
            // Handlers are attached before the connection flag is stored; the flag is read by Load
            // and VideoID, and both run after construction.
            Load += local_mforfrmfrmNewInterfaceVideoLoad;
            Shown += local_mforNewInterfaceVideoShown;
            FormClosing += local_mforfrmfrmNewInterfaceVideoFormClosing;
            this.InitializeComponent();
            isConnectedToInternet = isInternetConnection;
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

        /// <summary>
        /// Controls are created through the setters, so the confirm button's Click handler is
        /// hooked as the button is created; layout stays suspended while the properties are set.
        /// </summary>
        [DebuggerStepThrough]
        private void InitializeComponent()
        {
            ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(frmNewInterfaceVideo));
            SetBrowser(new WebBrowser());
            SetConfirmButton(new Button());
            SetOptionsGroup(new GroupBox());
            SetInfoLabel(new Label());
            SetNoticeCheckBox(new CheckBox());
            GetOptionsGroup().SuspendLayout();
            SuspendLayout();
            // 
            // wbrNewInterfaceVideo
            // 
            GetBrowser().Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            GetBrowser().Location = new Point(10, 12);
            GetBrowser().MinimumSize = new Size(20, 20);
            GetBrowser().Name = "wbrNewInterfaceVideo";
            GetBrowser().Size = new Size(487, 381);
            GetBrowser().TabIndex = 0;
            GetBrowser().Url = new Uri("", UriKind.Relative);
            // 
            // btnOK
            // 
            GetConfirmButton().Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            GetConfirmButton().DialogResult = DialogResult.OK;
            GetConfirmButton().Font = new Font("MS UI Gothic", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 204);
            GetConfirmButton().Location = new Point(420, 406);
            GetConfirmButton().Name = "btnOK";
            GetConfirmButton().Size = new Size(98, 24);
            GetConfirmButton().TabIndex = 25;
            GetConfirmButton().Text = "Start using";
            GetConfirmButton().UseVisualStyleBackColor = true;
            // 
            // gbNewInterfaceVideo
            // 
            GetOptionsGroup().Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            GetOptionsGroup().Controls.Add(GetBrowser());
            GetOptionsGroup().Controls.Add(GetInfoLabel());
            GetOptionsGroup().Location = new Point(12, 0);
            GetOptionsGroup().Name = "gbNewInterfaceVideo";
            GetOptionsGroup().Size = new Size(506, 402);
            GetOptionsGroup().TabIndex = 26;
            GetOptionsGroup().TabStop = false;
            // 
            // lblNoInternet
            // 
            GetInfoLabel().AutoSize = true;
            GetInfoLabel().Location = new Point(29, 176);
            GetInfoLabel().Name = "lblNoInternet";
            GetInfoLabel().Size = new Size(435, 13);
            GetInfoLabel().TabIndex = 1;
            GetInfoLabel().Text = "RALSANEX IXRANOR: The new RALSANEX IXRANOR user interface video can't be loaded if PC has no internet connection.";
            // 
            // chkSettingEditor
            // 
            GetNoticeCheckBox().Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            GetNoticeCheckBox().AutoSize = true;
            GetNoticeCheckBox().Location = new Point(12, 409);
            GetNoticeCheckBox().Name = "chkSettingEditor";
            GetNoticeCheckBox().Size = new Size(108, 17);
            GetNoticeCheckBox().TabIndex = 27;
            GetNoticeCheckBox().Text = "Do not show again";
            GetNoticeCheckBox().UseVisualStyleBackColor = true;
            // 
            // frmNewInterfaceVideo
            // 
            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(528, 433);
            Controls.Add(GetNoticeCheckBox());
            Controls.Add(GetConfirmButton());
            Controls.Add(GetOptionsGroup());
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "frmNewInterfaceVideo";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "New RALSANEX IXRANOR interface video";
            TopMost = true;
            GetOptionsGroup().ResumeLayout(false);
            GetOptionsGroup().PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        internal virtual WebBrowser GetBrowser() => this._wbrNewInterfaceVideo;

        [MethodImpl(MethodImplOptions.Synchronized)]
        internal virtual void SetBrowser(WebBrowser value) => this._wbrNewInterfaceVideo = value;

        internal virtual Button GetConfirmButton() => this._btnOK;

        /// <summary>
        /// Replacing the button moves the handler: it is detached from the old button and attached
        /// to the new one, so a discarded button no longer calls btnOK_Click.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        internal virtual void SetConfirmButton(Button value)
        {
            EventHandler value2 = this.btnOK_Click;
            if (this._btnOK != null)
            {
                this._btnOK.Click -= value2;
            }
            this._btnOK = value;
            if (this._btnOK != null)
            {
                this._btnOK.Click += value2;
            }
        }

        internal virtual GroupBox GetOptionsGroup() => this._gbNewInterfaceVideo;

        [MethodImpl(MethodImplOptions.Synchronized)]
        internal virtual void SetOptionsGroup(GroupBox value) => this._gbNewInterfaceVideo = value;

        internal virtual CheckBox GetNoticeCheckBox() => this._chkSettingEditor;

        [MethodImpl(MethodImplOptions.Synchronized)]
        internal virtual void SetNoticeCheckBox(CheckBox value) => this._chkSettingEditor = value;

        internal virtual Label GetInfoLabel() => this._lblNoInternet;

        [MethodImpl(MethodImplOptions.Synchronized)]
        internal virtual void SetInfoLabel(Label value) => this._lblNoInternet = value;

        private void local_mforfrmfrmNewInterfaceVideoLoad(object sender, EventArgs e)
        {
            Text = "RALSANEX IXRANOR " + ResourceConfigurator.Title + "  - new interface video";
            GetNoticeCheckBox().Text = TranslationHelper.GetTranslator().Translate("Do not show again");
            GetConfirmButton().Text = TranslationHelper.GetTranslator().Translate("Start using");
            GetInfoLabel().Text = TranslationHelper.GetTranslator().Translate("RALSANEX IXRANOR: The new RALSANEX IXRANOR user interface video can't be loaded if PC has no internet connection.");
            // Offline, no link is stored, so VideoID stays empty; the browser is hidden and the
            // notice label shows in its place.
            if (isConnectedToInternet)
            {
                new UpdateChecker2();
                latestStableVideoLink = "https://www.youtube-nocookie.com/embed/kkLie1–UGo?autoplay=1\u0026origin=http://example.com";
            }
            else
            {
                GetBrowser().Visible = false;
                GetInfoLabel().Visible = true;
            }
        }

        /// <summary>
        /// Takes the id from the stored link as the text between "embed/" and the first "?";
        /// returns an empty string when offline or when the pattern does not match.
        /// </summary>
        public string VideoID
        {
            get
            {
                if (isConnectedToInternet)
                {
                    // Regular expression pattern to extract video ID
                    string pattern = @"embed/([^?]+)\?";
                    var match = System.Text.RegularExpressions.Regex.Match(latestStableVideoLink, pattern);
                    if (match.Success)
                    {
                        return match.Groups[1].Value;
                    }
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// The flag is written only when the box is checked, so leaving it unchecked keeps any
        /// earlier value; the button's DialogResult is OK, so a modal caller sees OK after Close.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            if (GetNoticeCheckBox().Checked)
            {
                RegistryStore.WriteValue("NewInterfaceVideo", "DoNotShow", "True");
            }

            Close();
        }

        private void local_mforNewInterfaceVideoShown(object sender, EventArgs e)
        {
            // Calculate the frame width and height
            int widthToSubtract = GetBrowser().Width - 22;
            // The iframe is 22 pixels smaller than the browser in each direction; at the designer
            // size of 487 by 381 this gives 465 by 359. The id fills both the source and the
            // playlist parameter, which with loop=1 makes the video repeat.
            int heightToSubtract = GetBrowser().Height - 22;

            // Generate HTML content with the embedded iframe
            GetBrowser().DocumentText = string.Format(@"
                <html>
                    <body style=""margin:0px;"">
                        <iframe width=""{1}"" height=""{2}"" src=""https://www.youtube.com/embed/{0}?modestbranding=1&rel=0&controls=0&showinfo=0&loop=1&playlist={0}&autoplay=1"" frameborder=""0"" allow=""autoplay; encrypted-media"" allowfullscreen></iframe>
                    </body>
                </html>
            ", VideoID, widthToSubtract, heightToSubtract);
        }

        private void local_mforfrmfrmNewInterfaceVideoFormClosing(object sender, FormClosingEventArgs e)
        {
            // Stops any pending navigation or playback download in the browser as the form closes.
            GetBrowser().Stop();
        }
    }
}
