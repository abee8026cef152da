/*
 * Dialog that edits the comment stored for one file path in the view model's
 * CommentFilesDictionary, keyed by that path. The DataContext must be an
 * ExternalCivilDataViewModel before SetDefault or OK runs, since both cast it. SetDefault fills
 * and preselects the combo box from any stored comment. OK writes the chosen or typed comment
 * back, and Cancel closes without touching the dictionary.
 */
using System.Windows;
using System.Windows.Controls;
using System.Reflection;
using System;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using RhinoImport;
using InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel;
using S = h.S;

namespace InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.View
{
    /// <summary>
    /// Interaction logic for AddComment.xaml
    /// </summary>
    public partial class AddComment : Window
    {
        /// <summary>
        /// Key into CommentFilesDictionary for both reading and writing.
        /// </summary>
        string _filePath;
        public AddComment(string filePath)
        {
            InitializeComponent();
            SetIcon();
            _filePath = filePath;
            try { }
            catch { }
        }


        /// <summary>
        /// Uses the shared icon when set, else a pack URI into the executing assembly; a failed
        /// load is ignored and leaves the window without an icon.
        /// </summary>
        private void SetIcon()
        {
            this.Icon = MultiLan.ResourceConfigurator.Icon;
            if(this.Icon == null)
            {
                try
                {
                    string resourceFolder = Assembly.GetExecutingAssembly().GetName().Name;
                    this.Icon = new BitmapImage(new Uri("pack://application:,,,/" + resourceFolder + ";component/" + "Resources/RevitBrowser.ico"));
                }
                catch { }
            }
        }

        /// <summary>
        /// Acts only when the path already has a comment: it binds the items two-way, selects the
        /// item equal to the stored comment, and falls back to setting the text so a free-typed
        /// comment still shows.
        /// </summary>
        public void SetDefault()
        {
            var dataContext = (ExternalCivilDataViewModel)DataContext;

            if (dataContext.CommentFilesDictionary.ContainsKey(_filePath))
            {
               
                Binding binding = new Binding(S.A.fz(-710562738))
                {
                    Mode = BindingMode.TwoWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                };
                CommentComboBox.SetBinding(ItemsControl.ItemsSourceProperty, binding);

                // Items are compared with string ==, so the match is exact and case-sensitive.
                foreach (string item in CommentComboBox.Items)
                {
                    if(item == dataContext.CommentFilesDictionary[_filePath])
                    {
                        CommentComboBox.SelectedItem = item;
                    }
                }
                if (CommentComboBox.SelectedItem == null)
                {
                    CommentComboBox.Text = dataContext.CommentFilesDictionary[_filePath];
                }
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            var dataContext = (ExternalCivilDataViewModel)DataContext;
            string comment = string.Empty;
            // A selected item wins over whatever is typed in the box.
            if(CommentComboBox.SelectedItem != null)
            {
                comment = (string)CommentComboBox.SelectedItem;
            }
            else
            {
                comment = CommentComboBox.Text;
            }

            // A new path with a non-empty comment is added; the indexer runs for an existing path
            // and also for a new path with an empty comment.
            if (!dataContext.CommentFilesDictionary.ContainsKey(_filePath) && !string.IsNullOrEmpty(comment))
            {
                dataContext.CommentFilesDictionary.Add(_filePath, comment);
            }
            else
            {
                dataContext.CommentFilesDictionary[_filePath] = comment;
            }
            this.Close();
        }
    }
}
