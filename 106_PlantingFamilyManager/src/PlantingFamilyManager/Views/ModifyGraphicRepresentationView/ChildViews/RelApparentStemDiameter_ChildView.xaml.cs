/*
 * Dialog that asks for a name, with the title and prompt text supplied by the caller. OK closes it
 * with OkClicked true only when the text box is non-empty and FileInfo accepts its trimmed text as
 * a path. Otherwise the dialog stays open without feedback. Cancel closes it with OkClicked left
 * false.
 */
using Autodesk.Revit.DB;
using PlantingFamilyManager.Views.ModifyGraphicRepresentationView.ChildViews;
using System;
using System.Windows;

namespace PlantingFamilyManager.Views.ModifyGraphicRepresentationView.ChildViews
{
    /// <summary>
    /// Interaction logic for RelApparentStemDiameter_ChildView.xaml
    /// </summary>
    public partial class RenameDialog : Window
    {
        public RenameDialog(string title, string txtBlockName)
        {
            InitializeComponent();

            this.Title = title;
            NameTextBlock.Text = txtBlockName;

            OkClicked = false;

            this.Icon = MultiLan.ResourceConfigurator.Icon;
        }

        public bool OkClicked { get; private set; }


        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(NameTextBox.Text))
            {
                bool test = IsValidPathname(NameTextBox.Text.Trim());
                if (test == true)
                {
                    OkClicked = true;
                    this.Close();
                }
            }
        }
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Checks only the form of the path: FileInfo's constructor throws on a malformed one, and
        /// the file does not need to exist.
        /// </summary>
        private bool IsValidPathname(string pathname)
		{
			try
			{
				System.IO.FileInfo fi = new System.IO.FileInfo(pathname);
				return true;
			}
			catch (ArgumentException) { return false; }
			catch (System.IO.PathTooLongException) { return false; }
			catch (NotSupportedException) { return false; }
		}
    }
}
