/*
 * Provides the modal WPF window for duplicating a family type, bound to a
 * DuplicateFamilyViewModel. The view model must be passed through ShowDialog(viewModel) first,
 * since the Loaded and button handlers dereference it. On load the window subscribes to the view
 * model's database request, resets its result flags and, in reload mode, starts a database load at
 * once. Create validates the typed type name unless the name comes from the database list;
 * unloading clears the binding and removes the subscription.
 */
using Autodesk.Revit.UI;
using MultiLan;
using PlantingFamilyManager.Main;
using PlantingFamilyManager.Views.PlantingDatabaseView;
using System;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Media.Animation;

namespace PlantingFamilyManager.Views.DuplicateFamilyTypeView;

public partial class DuplicateFamilyView : Window
{
    /// <summary>
    /// Null until ShowDialog(viewModel) assigns it.
    /// </summary>
    private DuplicateFamilyViewModel duplicateFamilyViewModel = null!;

    public DuplicateFamilyView()
    {
        InitializeComponent();
        string assemblyName = Assembly.GetExecutingAssembly().GetName().Name!;
        this.Icon = ResourceConfigurator.Icon;
    }

    /// <summary>
    /// The inner call resolves to the parameterless Window.ShowDialog, which blocks until the
    /// window closes.
    /// </summary>
    public void ShowDialog(DuplicateFamilyViewModel createFamilyViewModel)
    {
        duplicateFamilyViewModel = createFamilyViewModel;
        this.DataContext = duplicateFamilyViewModel;
        this.ShowDialog();
    }

    /// <summary>
    /// The database window is owned by this window and shown modally, so the view model's event
    /// invocation returns only after it closes.
    /// </summary>
    private void DuplicateFamilyViewModel_RunPlantDatabaseView(PlantDatabaseViewModel databaseViewModel)
    {
        PlantDatabaseView plantDatabaseView = new PlantDatabaseView()
        {
            Owner = this
        };
        plantDatabaseView.ShowDialog(databaseViewModel);
    }

    private void UserControl_Loaded(object sender, RoutedEventArgs e)
    {
        // Paired with the unsubscription in Window_Unloaded.
        duplicateFamilyViewModel.RunPlantDatabaseView += DuplicateFamilyViewModel_RunPlantDatabaseView;

        // Flags are reset on every load so a reused view model does not carry over a previous
        // result.
        duplicateFamilyViewModel.IsSucceed = false;
        duplicateFamilyViewModel.PlaceholderText = string.Empty;
        duplicateFamilyViewModel.LoadedFromDatabase = false;
        duplicateFamilyViewModel.FromList = false;
        this.UpdateLayout();

        if (duplicateFamilyViewModel.ReloadMode)
        {
            // Cleared before loading so the automatic database load runs only once per request.
            duplicateFamilyViewModel.ReloadMode = false;
            duplicateFamilyViewModel.LoadFromDatabaseAction();
        }
    }

    private void OnCancelButton(object sender, RoutedEventArgs e)
    {
        this.Close();
    }

    private void OnCreateButton(object sender, RoutedEventArgs e)
    {
        if (!duplicateFamilyViewModel.FromList)
        {
            bool typeExists = false;
            if (FamilesBL.IsValidTypeName(duplicateFamilyViewModel.Doc,
                                          duplicateFamilyViewModel.SelectedFamilySymbol,
                                          duplicateFamilyViewModel.TypeName,
                                          out typeExists))
            {
                duplicateFamilyViewModel.IsSucceed = true;
                this.Close();
            }
            else
            {
                // Only an existing-type conflict shows a message; any other invalid name gets just
                // the flashing box.
                if (typeExists)
                {
                    TaskDialog.Show(Localizer.jm(Constants.MessageBoxHeadings.TASK_DIALOG_HEADING_MESSAGE_CAPTION),
                                    Localizer.jm("5e3bfeb5-af39-4fde-a4a2-6c8a32c986e2"));
                }
                ErrorAnimation(TypeNameBox);
                // Selection is queued on the dispatcher so it runs after the current click
                // handling completes.
                this.Dispatcher.BeginInvoke(new ThreadStart(() => TypeNameBox.SelectAll()));
            }
        }
        else // List is selected - no need to validate the type name
        {
            duplicateFamilyViewModel.IsSucceed = true;
            this.Close();
        }
    }

    /// <summary>
    /// Flashes the control's background through two discrete colours at 0.5 s and 1 s. The property
    /// path only works when the Background is a SolidColorBrush.
    /// </summary>
    private void ErrorAnimation(DependencyObject dependencyObject)
    {
        ColorAnimationUsingKeyFrames blinkAnimation = new ColorAnimationUsingKeyFrames();
        blinkAnimation.KeyFrames = new ColorKeyFrameCollection()
        {
            new DiscreteColorKeyFrame((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FFFECFD6"),KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.5))),
            new DiscreteColorKeyFrame((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FFFEE5EF"),KeyTime.FromTimeSpan(TimeSpan.FromSeconds(1)))
        };
        Storyboard storyboard = new Storyboard();
        storyboard.Children.Add(blinkAnimation);
        Storyboard.SetTarget(storyboard, dependencyObject);
        Storyboard.SetTargetProperty(storyboard, new PropertyPath("(Control.Background).(SolidColorBrush.Color)"));
        storyboard.Begin();
    }

    private void Window_Unloaded(object sender, RoutedEventArgs e)
    {
        this.DataContext = null!;
        duplicateFamilyViewModel.RunPlantDatabaseView -= DuplicateFamilyViewModel_RunPlantDatabaseView;
    }
}
