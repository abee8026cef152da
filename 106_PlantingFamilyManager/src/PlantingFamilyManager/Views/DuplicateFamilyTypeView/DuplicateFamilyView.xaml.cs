/*
 * Code-behind for the modal window that duplicates a family type, bound to a
 * DuplicateFamilyViewModel. On load it subscribes to the view model's database request, resets the
 * result flags, and in reload mode starts a database load straight away. OK accepts a name chosen
 * from the database list as it is; a typed name is first validated, and a rejected one makes the
 * text box flash. On unload the DataContext and the event subscription are removed.
 */
using System;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Autodesk.Revit.UI;
using MultiLan;
using PlantingFamilyManager.Common;
using PlantingFamilyManager.Main;
using PlantingFamilyManager.Views.CreateNewPlantingFamilyView;
using PlantingFamilyManager.Views.PlantingDatabaseView;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities;

namespace PlantingFamilyManager.Views.DuplicateFamilyTypeView
{
    public partial class DuplicateFamilyView : Window
    {
        public DuplicateFamilyView()
        {
            InitializeComponent();
            string executingAssemblyName = Assembly.GetExecutingAssembly().GetName().Name;
            Icon = ResourceConfigurator.Icon;
        }

        private DuplicateFamilyViewModel viewModel = null;


        /// <summary>
        /// The view model must arrive through this overload. The Loaded handler dereferences
        /// viewModel, so showing the window through the plain ShowDialog would leave it null.
        /// </summary>
        public void ShowDialog(DuplicateFamilyViewModel createFamilyViewModel)
        {
            viewModel                             = createFamilyViewModel;
            this.DataContext                        = viewModel;
            ShowDialog();
        }

        private void RunPlantDatabaseView(PlantDatabaseViewModel viewModel)
        {
            // Owning the database dialog keeps it above this window. Its modal ShowDialog blocks,
            // so the view model's code after raising the event sees the finished result.
            var databaseView = new PlantDatabaseView()
            {
                Owner = this
            };
            databaseView.ShowDialog(viewModel);
        }


        /// <summary>
        /// Flags are reset on every load so a result from an earlier showing of the same view model
        /// cannot carry over. ReloadMode is cleared before loading so the automatic load runs once
        /// only.
        /// </summary>
        private void DuplicateFamilyViewLoadedAction(object sender, RoutedEventArgs e)
        {
            viewModel.RunPlantDatabaseView += RunPlantDatabaseView;
            viewModel.IsSucceed           = false;
            viewModel.PlaceholderText = String.Empty;
            viewModel.LoadedFromDatabase = false;
            viewModel.FromList = false;
            UpdateLayout();
            if (viewModel.ReloadMode)
            {
                viewModel.ReloadMode = false;
                viewModel.LoadFromDatabaseAction();
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            // FromList means the name came from the database list, so no name validation is done.
            if (!viewModel.FromList)
            {
                var isWarning = false;
                if (FamilesBL.IsValidTypeName(viewModel.Doc, viewModel.SelectedFamilySymbol, viewModel.TypeName, out isWarning))
                {
                    viewModel.IsSucceed = true;
                    Close();
                }
                else
                {
                    // isWarning marks a rejection caused by the Type Mark. Only that case shows
                    // the extra dialog. IsSucceed stays false and the window stays open for a
                    // correction.
                    if (isWarning)
                    {
                        var message = LocalizationHelper.Localize("A_mark_parameter_has_incorrect_value");
                        var additional = LocalizationHelper.Localize("Single_value_of_Type_Mark_for_one_Type_of_Plant_Family");
                        TaskDialog.Show(message,additional);
                    }
                    GetMissedParameter(typeNameTextBox);
                    this.Dispatcher.BeginInvoke(new ThreadStart(() => { }));
                }
            }
            else
            {
                viewModel.IsSucceed = true;
                Close();
            }
        }
        
        /// <summary>
        /// Animates the element's background brush colour to red at 0.5 s and back to white at 1 s,
        /// using discrete keyframes, as a brief highlight of the rejected field.
        /// </summary>
        private void GetMissedParameter(DependencyObject uiElement)
        {
            var animation = new ColorAnimationUsingKeyFrames
            {
              KeyFrames = new  ColorKeyFrameCollection()
              {
                  new DiscreteColorKeyFrame((Color) ColorConverter.ConvertFromString("Red"), KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.5))),
                  new DiscreteColorKeyFrame((Color) ColorConverter.ConvertFromString("White"), KeyTime.FromTimeSpan(TimeSpan.FromSeconds(1)))
              }
            };
            var storyboard = new Storyboard();
            storyboard.Children.Add(animation);
            //set target to your control, which has the brush with the color that has to be animated
            Storyboard.SetTarget(storyboard, uiElement);
            Storyboard.SetTargetProperty(storyboard, new PropertyPath("(Panel.Background).(SolidColorBrush.Color)"));
            //begin your animation
            storyboard.Begin();
        }

        /// <summary>
        /// Unsubscribing is needed because Loaded subscribes on every showing. Without it, a reused
        /// view model would also call this closed window's handler.
        /// </summary>
        private void DuplicateFamilyViewUnloadedAction(object sender, EventArgs e)
        {
            this.DataContext                = null;
            viewModel.RunPlantDatabaseView -= RunPlantDatabaseView;
        }
    }
}
