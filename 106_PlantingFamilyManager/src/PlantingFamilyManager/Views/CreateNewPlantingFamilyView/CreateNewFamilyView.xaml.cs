/*
 * Code-behind for the modal dialog that collects a new planting family's name and type name. The
 * caller opens it through ShowDialog(viewModel), which binds the view model before the window
 * loads. Loaded resets the view model's flags and subscribes to its request for the plant database
 * dialog, and Unloaded undoes both. OK checks the names and reports success through IsSucceed,
 * which the caller reads after the dialog closes; a failed check flashes the border of the
 * offending box and gives it focus again.
 */
using System;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace PlantingFamilyManager.Views.CreateNewPlantingFamilyView
{
    /// <summary>
    /// Interaction logic for CreateNewFamilyView.xaml
    /// </summary>
    public partial class CreateNewFamilyView : Window
    {
        CreateNewFamilyViewModel createFamilyVM = null;
        public CreateNewFamilyView()
        {
            InitializeComponent();
            var version = Assembly.GetExecutingAssembly().GetName().Name;
            this.Icon = (ImageSource)MultiLan.ResourceConfigurator.Icon;
        }

        /// <summary>
        /// Open the window through this overload rather than the inherited ShowDialog, because the
        /// handlers dereference createFamilyVM, which is set only here; it blocks until the window
        /// closes.
        /// </summary>
        public void ShowDialog(CreateNewFamilyViewModel createFamilyViewModel)
        {
            createFamilyVM = createFamilyViewModel;
            this.DataContext = createFamilyVM;
            base.ShowDialog();
        }

        private void FamilyView_Loaded(object sender, RoutedEventArgs e)
        {
            createFamilyVM.RunPlantDatabaseView += CreateFamilyVM_RunPlantDatabaseView;
            // Starting from false means that closing by Cancel or the title bar reports no
            // success.
            createFamilyVM.IsSucceed = false;
            createFamilyVM.PlaceholderText = "Search in " + LocalizationHelper.Localize(" Database for ") + " Category";

            createFamilyVM.LoadedFromDatabase = false;
            createFamilyVM.FromList = false;
            this.UpdateLayout();
            // A reload request is used once: the flag is cleared before loading, so a later Loaded
            // does not repeat it.
            if (createFamilyVM.ReloadMode)
            {
                createFamilyVM.ReloadMode = false;
                createFamilyVM.LoadFromDatabaseAction();
            }
        }

        private void CreateFamilyVM_RunPlantDatabaseView(PlantingFamilyManager.Views.PlantingDatabaseView.PlantDatabaseViewModel plantDatabaseViewModel)
        {
            // As the owner, this window keeps the database dialog above it, and the nested
            // ShowDialog blocks until that dialog closes.
            var plantDatabaseView = new PlantingFamilyManager.Views.PlantingDatabaseView.PlantDatabaseView()
            {
                Owner = this
            };
            plantDatabaseView.ShowDialog(plantDatabaseViewModel);
        }

        private void FamilyView_Unloaded(object sender, RoutedEventArgs e)
        {
            // After this the view model no longer holds a handler that points back at this window.
            this.DataContext = null;
            createFamilyVM.RunPlantDatabaseView -= CreateFamilyVM_RunPlantDatabaseView;
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            bool checkFileExists = false;
            // The validation fills checkFileExists, which separates a family that already exists
            // from a name that is invalid for another reason.
            if (PlantingFamilyManager.Main.FamilesBL.IsValidFamilyName(createFamilyVM.Doc, createFamilyVM.FamilyName, out checkFileExists))
            {
                bool existsInvalidName = false;
                // The type name is checked only when it was typed rather than picked from a list,
                // and an empty type name passes.
                if (createFamilyVM.FromList == false)
                {
                    if (!string.IsNullOrEmpty(createFamilyVM.TypeName))
                    {
                        if (!Autodesk.Revit.DB.NamingUtils.IsValidName(createFamilyVM.TypeName))
                        {
                            existsInvalidName = true;
                        }
                    }
                }

                if (!existsInvalidName)
                {
                    // This is the only place success is signalled; the caller reads IsSucceed
                    // after ShowDialog returns.
                    createFamilyVM.IsSucceed = true;
                    this.Close();
                }
                else
                {
                    FadeComboBoxBorder(this.TypeNameTextBox);
                    // Focus is queued on the dispatcher, so it is applied after the click handling
                    // has finished.
                    this.Dispatcher.BeginInvoke(new ThreadStart(() => TypeNameTextBox.Focus()));
                }
            }
            else if (checkFileExists)
            {
                // Only a duplicate family name gets a message box; other invalid names just flash
                // the border.
                Autodesk.Revit.UI.TaskDialog.Show(LocalizationHelper.Localize("Wrong family name"), LocalizationHelper.Localize("Existing family with the same name was found!"));

                FadeComboBoxBorder(this.FamilyNameTextBox);
                this.Dispatcher.BeginInvoke(new ThreadStart(() => FamilyNameTextBox.Focus()));
            }
            else
            {
                FadeComboBoxBorder(this.FamilyNameTextBox);
                this.Dispatcher.BeginInvoke(new ThreadStart(() => FamilyNameTextBox.Focus()));
            }
        }

        /// <summary>
        /// Discrete key frames switch the border colour to ForestGreen at 0.5 s and to Red at 1 s,
        /// and the default hold-end fill keeps it red afterwards. The property path needs an
        /// element whose BorderBrush has a Color, here one of the two text boxes.
        /// </summary>
        private void FadeComboBoxBorder(DependencyObject tboxFamilyName)
        {
            // Create a ColorAnimation
            ColorAnimationUsingKeyFrames colorAnimation = new ColorAnimationUsingKeyFrames()
            {
                KeyFrames = new ColorKeyFrameCollection()
                    {
                        new DiscreteColorKeyFrame((Color)ColorConverter.ConvertFromString("ForestGreen"), KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.5))),
                        new DiscreteColorKeyFrame((Color)ColorConverter.ConvertFromString("Red"), KeyTime.FromTimeSpan(TimeSpan.FromSeconds(1))),
                    }
            };

            // Create a storyboard
            Storyboard storyboard = new Storyboard();
            storyboard.Children.Add(colorAnimation);

            Storyboard.SetTarget(storyboard, tboxFamilyName);
            Storyboard.SetTargetProperty(storyboard, new PropertyPath("BorderBrush.Color"));

            storyboard.Begin();
        }
    }
}
