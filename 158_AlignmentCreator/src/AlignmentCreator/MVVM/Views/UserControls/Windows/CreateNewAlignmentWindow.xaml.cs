using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Reflection;
using System.Windows.Media.Imaging;
using MultiLan;
using AlignmentCreator.Others;
using System.Windows.Controls;
using System.Windows.Input;
using Application = System.Windows.Application;
using CheckBox = System.Windows.Controls.CheckBox;

namespace AlignmentCreator.MVVM.Views.UserControls.Windows
{
    /// <summary>
    /// Window for creating a new alignment.
    /// </summary>
    public partial class CreateNewAlignmentWindow
    {
        /// <summary>
        /// Represents the Revit document where the alignment will be created.
        /// </summary>
        private readonly Document _doc;

        /// <summary>
        /// Store all directShapeTypes in project
        /// </summary>
        private List<DirectShapeType> _directShapeTypes = new List<DirectShapeType>();

        /// <summary>
        /// Determines whether the alignment creation is successful.
        /// </summary>
        public bool IsOk = false;

        /// <summary>
        /// Represents the name of the alignment.
        /// </summary>
        public string AlignmentName = string.Empty;

        /// <summary>
        /// Constructor for initializing the window for creating a new alignment.
        /// </summary>
        /// <param name="doc">Revit document for creating the alignment.</param>
        public CreateNewAlignmentWindow(Document doc)
        {
            _doc = doc;
            // Existing DirectShapeType names are collected once, when the window opens; types
            // added while it is open are not seen by the duplicate check.
            _directShapeTypes = new FilteredElementCollector(doc).OfClass(typeof(DirectShapeType)).Cast<DirectShapeType>().ToList();
            InitializeComponent();

            Title = Localizer.GetLocalizedText("Create New Alignment");
            SetIcon();

            nameTextBox.Text = Localizer.GetLocalizedText("MyAlignment");
            // The caret is placed at the end of the default name so typing appends to it.
            nameTextBox?.Focus();
            nameTextBox.CaretIndex = nameTextBox.Text.Length;
            WindowTools.SetStartupLocation(new UIDocument(doc).Application, this);
        }

        /// <summary>
        /// Sets up the window's icon. Tries to fetch it from a configuration. 
        /// If not found, uses the executing assembly's resource.
        /// </summary>
        private void SetIcon()
        {
            this.Icon = MultiLan.ResourceConfigurator.Icon;

            if (this.Icon == null)
            {
                try
                {
                    var assemblyNameString = Assembly.GetExecutingAssembly().GetName().Name;
                    this.Icon = new BitmapImage(new Uri($"pack://application:,,,/{assemblyNameString};component/{AlignmentCreator.Common.Data.Constants.IconName}"));
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Handler for creating a new alignment.
        /// </summary>
        /// <param name="sender">Sender of request.</param>
        /// <param name="e">Event arguments.</param>
        private void CreateAlignment_Click(object sender, RoutedEventArgs e)
        {
            // Blank or whitespace-only names are refused before NamingUtils checks them.
            if (string.IsNullOrWhiteSpace(nameTextBox.Text) || !NamingUtils.IsValidName(nameTextBox.Text))
            {
                TaskDialog.Show(Localizer.GetLocalizedText("Alignment Creator"), Localizer.GetLocalizedText("Invalid name for alignment."));
            }
            else
            {
                // Names are compared without regard to case, so "Road" clashes with "road".
                // ToLower uses the current culture.
                if (_directShapeTypes.Any(_=> _.Name.ToLower().Equals(nameTextBox.Text.ToLower())))
                {
                    TaskDialog.Show(Localizer.GetLocalizedText("Alignment Creator"), Localizer.GetLocalizedText("Alignment with the same name already exists. \nPlease choose a different name."));
                }
                else
                {
                    IsOk = true;
                    // Callers read IsOk and AlignmentName after the window closes; the name is
                    // kept only on success.
                    AlignmentName = nameTextBox.Text;
                    Close();
                    WindowTools.SetFocusToRevit();
                }
            }
        }

        /// <summary>
        /// Handler for canceling the alignment creation.
        /// </summary>
        /// <param name="sender">Sender of request.</param>
        /// <param name="e">Event arguments.</param>
        private void CloseWindow(object sender, RoutedEventArgs e)
        {
            IsOk = false;
            Close();
            WindowTools.SetFocusToRevit();
        }


        /// <summary>
        /// Runs on every close path, including Escape, so focus always goes back to Revit.
        /// </summary>
        private void Closed_Click(object sender, EventArgs e)
        {
            WindowTools.SetFocusToRevit();
        }

        private void WindowSetOperator_OnContentRendered(object sender, EventArgs e)
        {
            WindowTools.SetAsForeground(this);
        }

        /// <summary>
        /// Handler for keyboard buttons down
        /// </summary>
        /// <param name="sender"> Sender of request. </param>
        /// <param name="e"> Event arguments. </param>
        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            // Escape cancels the same way the Cancel button does.
            if (e.Key.Equals(Key.Escape))
            {
                IsOk = false;
                Close();
            }
        }
    }
}
