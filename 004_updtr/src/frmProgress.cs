/*
 * A fixed-size form holding a single multiline text box. textBox1 is public so other code can
 * write into it, and Dispose releases the components container before the base form.
 */
using System.Drawing;

namespace updtr
{
    public class frmProgress : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        public System.Windows.Forms.TextBox textBox1;

        public frmProgress()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // textBox1
            // 
            this.textBox1.Location = new System.Drawing.Point(3, 3);
            this.textBox1.Multiline = true;
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(285, 266);
            this.textBox1.TabIndex = 0;
            // 
            // frmProgress
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(291, 272);
            this.Controls.Add(this.textBox1);
            this.Name = "frmProgress";
            this.Text = "frmProgress";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
