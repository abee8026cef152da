/*
 * Asks for the name of a new alignment and returns it to the caller through the public IsOk and
 * AlignmentName fields. The constructor takes a snapshot of the document's DirectShapeType
 * elements, and OK checks the typed name against their names. OK closes the window only when the
 * name is non-blank, valid and unused; Cancel and Escape close it with IsOk false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using AlignmentCreator.Others;
using Key = System.Windows.Input.Key;
using System.Reflection;

namespace AlignmentCreator.MVVM.Views.UserControls.Windows
{
    public partial class CreateNewAlignmentWindow : Window
    {
        private Document document;
        /// <summary>
        /// Filled once in the constructor, so types created while the window is open are not
        /// included in the duplicate check.
        /// </summary>
        private List<DirectShapeType> directShapeTypes = new();

        /// <summary>
        /// Gets or sets a value indicating whether process is Ok.
        /// </summary>
        public bool IsOk = false;

        /// <summary>
        /// Gets or sets name of alignment.
        /// </summary>
        public string AlignmentName = string.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="CreateNewAlignmentWindow"/> class.
        /// </summary>
        public CreateNewAlignmentWindow(Document doc)
        {
            document = doc;
            directShapeTypes = new FilteredElementCollector(doc).OfClass(typeof(DirectShapeType)).Cast<DirectShapeType>().ToList();

            this.InitializeComponent();

            this.Title = LocalizationHelper.Translate("Create New Alignment");
            SetWindowIcon();

            // Fills in a default name, focuses the box and puts the caret after the last character
            // so the user can keep typing.
            AlignmentNameBox.Text = LocalizationHelper.Translate("New Alignment");
            AlignmentNameBox?.Focus();
            AlignmentNameBox.CaretIndex = AlignmentNameBox.Text.Length;

            WindowTools.SetStartupLocation(new UIDocument(doc).Application, this);
        }

        /// <summary>
        /// Sets window icon.
        /// </summary>
        private void SetWindowIcon()
        {
            this.Icon = MultiLan.ResourceConfigurator.Icon;
            if (Icon == null)
                try
                {
                    string assemblyName = Assembly.GetExecutingAssembly().GetName().Name;
                    Icon = new BitmapImage(new Uri("pack://application:,,,/" + assemblyName + ";component/Resources/Icon2026.ico"));
                }
                catch
                {
                }
        }

        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            // A blank or invalid name shows a message and keeps the window open with IsOk
            // unchanged.
            if (string.IsNullOrWhiteSpace(AlignmentNameBox.Text) || !NamingUtils.IsValidName(AlignmentNameBox.Text))
                TaskDialog.Show(LocalizationHelper.Translate("Query"), LocalizationHelper.Translate("This is not a valid name." +
                                        "\nPlease enter valid name."));
            else if (directShapeTypes.Any(i => i.Name.ToLower().Equals(AlignmentNameBox.Text.ToLower())))
                TaskDialog.Show(LocalizationHelper.Translate("Query"), LocalizationHelper.Translate("There is an alignment with this name." +
                                        "\nPlease enter new name."));
            else
            {
                // IsOk and AlignmentName are set before Close, so a caller can read both after the
                // window has closed.
                IsOk = true;
                AlignmentName = AlignmentNameBox.Text;
                this.Close();
                WindowTools.SetFocusToRevit();
            }
        }

        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            IsOk = false;
            this.Close();
            WindowTools.SetFocusToRevit();
        }

        /// <summary>
        /// Runs for every way of closing, including Escape, which does not call SetFocusToRevit
        /// itself.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e) => WindowTools.SetFocusToRevit();

        private void Window_ContentRendered(object sender, EventArgs e) => WindowTools.SetAsForeground(this);

        private void Window_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Every key except Escape is ignored here.
            if (!e.Key.Equals(Key.Escape))
                return;

            IsOk = false;
            this.Close();
        }
    }
}
