/*
 * Shows a license text window. The Load handler sets the icon and translated captions and loads
 * License.html from the folder returned by clRegistration.Path() into the rich text box; the OK
 * button closes the form.
 */
using System;

namespace Environment
{
    public partial class frmLicenseAgreement : global::System.Windows.Forms.Form
    {
        public frmLicenseAgreement()
            : base()
        {
            Load += frmLicenseAgreement_Load;
            InitializeComponent();
        }

        //Обработчик события Загрузка формы

        private void frmLicenseAgreement_Load(object sender, EventArgs e)
        {
            this.Icon = MultiLan.ResourceConfigurator.WinIcon;
            this.Text = TranslationHelper.GetTranslator().Translate("Пользовательское соглашение");
            GetButtonClose().Text = TranslationHelper.GetTranslator().Translate("OK");
            GetLicenseText().LoadFile(clRegistration.Path() + @"\License.html");
        }
        //Обработчик события клика кнопки OK

        private void btnLicenseAgreement_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
