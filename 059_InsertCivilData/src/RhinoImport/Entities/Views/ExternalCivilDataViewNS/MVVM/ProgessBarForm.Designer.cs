using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM
{
    public class ProgessBarForm : Form
    {
        public ProgessBarForm()
        {
            InitializeComponent();
            System.Drawing.Icon icon = BitmapImageToIcon(MultiLan.ResourceConfigurator.Icon);
            this.Icon = icon;
        }

        private System.Drawing.Icon BitmapImageToIcon(System.Windows.Media.Imaging.BitmapImage bmpImage)
        {
            var encoder = new System.Windows.Media.Imaging.PngBitmapEncoder();
            encoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(bmpImage));

            using (var stream = new System.IO.MemoryStream())
            {
                encoder.Save(stream);
                stream.Seek(0, System.IO.SeekOrigin.Begin);

                using (var bitmap = new System.Drawing.Bitmap(stream))
                {
                    IntPtr hIcon = bitmap.GetHicon();
                    return System.Drawing.Icon.FromHandle(hIcon);
                }
            }
        }

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Освободить все используемые ресурсы.
        /// </summary>
        /// <param name="disposing">истинно, если управляемый ресурс должен быть удален; иначе ложно.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Код, автоматически созданный конструктором форм Windows

        /// <summary>
        /// Обязательный метод для поддержки конструктора - не изменяйте
        /// содержимое данного метода при помощи редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ProgessBarForm));
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.SuspendLayout();
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(12, 23);
            this.progressBar.Name = h.S.A.fz(-710561146);
            this.progressBar.Size = new System.Drawing.Size(848, 31);
            this.progressBar.TabIndex = 0;
            // 
            // ProgessBarForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 18F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(872, 79);
            this.Controls.Add(this.progressBar);
            this.Font = new System.Drawing.Font(h.S.A.fz(-710561100), 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject(h.S.A.fz(-710561455))));
            this.Name = h.S.A.fz(-710561472);
            this.Text = h.S.A.fz(-710561413);
            this.ResumeLayout(false);

        }

        #endregion

        public System.Windows.Forms.ProgressBar progressBar;
    }
}
