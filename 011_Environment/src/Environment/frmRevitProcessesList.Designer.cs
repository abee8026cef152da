using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Microsoft.VisualBasic.CompilerServices;
using MultiLan;

namespace Environment
{
    [DesignerGenerated]
    public class frmRevitProcessesList : Form
    {
        public frmRevitProcessesList()
        {
            this.Load += this.frmRevitProcessesList_Load;
            this.currentProcess = Process.GetCurrentProcess();
            this.InitializeComponent();
            this.processes = Enumerable.ToList(Process.GetProcessesByName(StringDecoder.jb(1483169188)));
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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(frmRevitProcessesList));
            this.ProcessList = new System.Windows.Forms.ListBox();
            this.RetryButton = new System.Windows.Forms.Button();
            this.btnKillAll = new System.Windows.Forms.Button();
            this.CancelButton = new System.Windows.Forms.Button();
            this.InfoLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();

            this.ProcessList.FormattingEnabled = true;
            this.ProcessList.Location = new Point(13, 65);
            this.ProcessList.Name = StringDecoder.jb(1483099006);
            this.ProcessList.Size = new Size(324, 147);
            this.ProcessList.TabIndex = 0;

            this.RetryButton.Location = new Point(13, 218);
            this.RetryButton.Name = StringDecoder.jb(1483098987);
            this.RetryButton.Size = new Size(75, 23);
            this.RetryButton.TabIndex = 1;
            this.RetryButton.Text = StringDecoder.jb(1483098909);
            this.RetryButton.UseVisualStyleBackColor = true;

            this.btnKillAll.Location = new Point(136, 218);
            this.btnKillAll.Name = StringDecoder.jb(1483098893);
            this.btnKillAll.Size = new Size(75, 23);
            this.btnKillAll.TabIndex = 2;
            this.btnKillAll.Text = StringDecoder.jb(1483098943);
            this.btnKillAll.UseVisualStyleBackColor = true;

            this.CancelButton.Location = new Point(262, 218);
            this.CancelButton.Name = StringDecoder.jb(1483186252);
            this.CancelButton.Size = new Size(75, 23);
            this.CancelButton.TabIndex = 3;
            this.CancelButton.Text = StringDecoder.jb(1483186546);
            this.CancelButton.UseVisualStyleBackColor = true;

            this.InfoLabel.Location = new Point(12, 9);
            this.InfoLabel.Name = StringDecoder.jb(1483098927);
            this.InfoLabel.Size = new Size(325, 42);
            this.InfoLabel.TabIndex = 4;
            this.InfoLabel.Text = StringDecoder.jb(1483098320);

            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(344, 251);
            this.Controls.Add(this.InfoLabel);
            this.Controls.Add(this.CancelButton);
            this.Controls.Add(this.btnKillAll);
            this.Controls.Add(this.RetryButton);
            this.Controls.Add(this.ProcessList);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = StringDecoder.jb(1483098124);
            this.Text = StringDecoder.jb(1483098152);
            this.ResumeLayout(false);
        }

        internal virtual System.Windows.Forms.ListBox ProcessList { get; [MethodImpl(MethodImplOptions.Synchronized)] set; }

        internal virtual System.Windows.Forms.Button RetryButton
        {
            get
            {
                return this.__RetryButton;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler eventHandler = new EventHandler(this.btnReload_Click);
                Button button = this.__RetryButton;
                if (button != null)
                {
                    button.Click -= eventHandler;
                }
                this.__RetryButton = value;
                button = this.__RetryButton;
                if (button != null)
                {
                    button.Click += eventHandler;
                }
            }
        }

        internal virtual System.Windows.Forms.Button btnKillAll
        {
            get
            {
                return this.__btnKillAll;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler eventHandler = new EventHandler(this.btnKillAll_Click);
                Button button = this.__btnKillAll;
                if (button != null)
                {
                    button.Click -= eventHandler;
                }
                this.__btnKillAll = value;
                button = this.__btnKillAll;
                if (button != null)
                {
                    button.Click += eventHandler;
                }
            }
        }

        internal new virtual System.Windows.Forms.Button CancelButton
        {
            get
            {
                return this.__CancelButton;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler eventHandler = new EventHandler(this.btnCancel_Click);
                Button button = this.__CancelButton;
                if (button != null)
                {
                    button.Click -= eventHandler;
                }
                this.__CancelButton = value;
                button = this.__CancelButton;
                if (button != null)
                {
                    button.Click += eventHandler;
                }
            }
        }

        internal virtual System.Windows.Forms.Label InfoLabel { get; [MethodImpl(MethodImplOptions.Synchronized)] set; }

        private void frmRevitProcessesList_Load(object sender, EventArgs e)
        {
            this.Icon = ResourceConfigurator.WinIcon;
            this.Text = TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483098581));
            this.RetryButton.Text = TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483098602));
            this.btnKillAll.Text = TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483098512));
            this.CancelButton.Text = TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483104206));
            this.InfoLabel.Text = TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483098502));
            this.RefreshProcessList();
        }

        public void RefreshProcessList()
        {
            this.ProcessList.Items.Clear();
            using (List<Process>.Enumerator enumerator = this.processes.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    Process process = enumerator.Current;
                    if (process.Id != this.currentProcess.Id)
                    {
                        string productName = process.MainModule.FileVersionInfo.ProductName;
                        string fileVersion = process.MainModule.FileVersionInfo.FileVersion;
                        this.ProcessList.Items.Add((object)(productName + StringDecoder.jb(1483098539) + fileVersion + StringDecoder.jb(1483098532)));
                    }
                }
            }
        }

        private void btnReload_Click(object sender, EventArgs e)
        {
            this.processes = Enumerable.ToList(Process.GetProcessesByName(StringDecoder.jb(1483169188)));
            if (this.processes.Count == 1)
            {
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            this.RefreshProcessList();
        }

        private void btnKillAll_Click(object sender, EventArgs e)
        {
            this.processes = Enumerable.ToList(Process.GetProcessesByName(StringDecoder.jb(1483169188)));
            foreach (Process process in this.processes)
            {
                if (process.Id != this.currentProcess.Id)
                {
                    process.Kill();
                }
            }
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private IContainer components;
        private System.Windows.Forms.Button __RetryButton;
        private System.Windows.Forms.Button __btnKillAll;
        private System.Windows.Forms.Button __CancelButton;
        private List<Process> processes;
        private Process currentProcess;
    }
}
