/*
 * Shows a Revit preview of the view that belongs to the selected tab, in a WPF window bound to a
 * MainViewModel. Show sets the view model as DataContext, OnLoaded subscribes to its events for
 * child dialogs, preview rebuild, clearing, zoom and close, and OnUnloaded removes them. A tab
 * change queues UpdatePreviewContainer, which disposes the old PreviewControl, asks the view model
 * for the tab's preview view id, and puts a new control into the "PlaceHolder" ContentControl
 * found in the visual tree. Once that control loads and is valid, it zooms to fit and enables the
 * form.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewModels;
using PlantingFamilyManager.Views.CreateNewPlantingFamilyView;
using PlantingFamilyManager.Views.DuplicateFamilyTypeView;
using PlantingFamilyManager.Views.ModifyGraphicRepresentationView;
using PlantingFamilyManager.Views.PlantingDatabaseView;
using MultiLan;

namespace PlantingFamilyManager.Views.PlantingFamilyManagerView;

public partial class PlantingFamilyView : Window
{
    /// <summary>
    /// Set only by Show(MainViewModel), which must run before the window loads, because OnLoaded
    /// and the other handlers dereference it without a null check.
    /// </summary>
    private MainViewModel _shellViewModel = null;
    /// <summary>
    /// The single live preview: UpdatePreviewContainer always clears the old one before creating
    /// another, so at most one exists at a time.
    /// </summary>
    private PreviewControl _pc = null;

    /// <summary>
    /// Remembers the last selected tab so a SelectionChanged that leaves the same tab selected does
    /// not rebuild the preview.
    /// </summary>
    private TabViewModelBase _lastTab = null;

    public PlantingFamilyView()
    {
        var test = EnvironmentTextBox.EnvTextBox.UnitTypeProperty; // to mention this member
        InitializeComponent();
        string appName = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name;
        Icon = ResourceConfigurator.Icon;
    }

    /// <summary>
    /// The view model is assigned before the window is shown, so bindings and OnLoaded already see
    /// it.
    /// </summary>
    public void Show(MainViewModel shellViewModel)
    {
        _shellViewModel = shellViewModel;
        DataContext = _shellViewModel;
        this.Show();
    }


    private void OnOpenModifyGraphView(ModifyGraphRepresentationViewModel viewModel)
    {
        // Owner = this keeps the modal dialog tied to this window.
        var dialog = new ModifyGraphRepresentationView { Owner = this };
        dialog.ShowDialog(viewModel);
    }



    private void OnOpenPlantDatabaseView(PlantDatabaseViewModel viewModel)
    {
        var dialog = new PlantDatabaseView { Owner = this };
        dialog.ShowDialog(viewModel);
    }


    private void OnOpenCreateNewFamilyView(CreateNewFamilyViewModel viewModel)
    {
        var dialog = new CreateNewFamilyView { Owner = this };
        dialog.ShowDialog(viewModel);
    }


    private void OnOpenDuplicateFamilyView(DuplicateFamilyViewModel viewModel)
    {
        var dialog = new DuplicateFamilyView { Owner = this };
        dialog.ShowDialog(viewModel);
    }



    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        // Each subscription here has a matching removal in OnUnloaded, so the handlers attach and
        // detach together.
        _shellViewModel.RequestClose += Close;
        _shellViewModel.RunModifyView += OnOpenModifyGraphView;
        _shellViewModel.RunPlantDatabaseView += OnOpenPlantDatabaseView;
        _shellViewModel.RunCreateNewFamilyView += OnOpenCreateNewFamilyView;
        _shellViewModel.RunDuplicateFamilyView += OnOpenDuplicateFamilyView;
        _shellViewModel.RequestUpdatePreviewContainer += RequestUpdatePreviewContainer;
        _shellViewModel.RequestCleanPreviewContainer += RequestCleanPreviewContainer;
        _shellViewModel.RequestZoomPreview += ZoomPreview;
        Closing += OnClosing;
    }


    private void OnClosing(object? sender, CancelEventArgs e)
    {


        // The view model decides first and may set e.Cancel. Only a close that is not cancelled
        // disposes the preview and clears the DataContext.
        _shellViewModel.OnClosing(sender, e);
        if (e.Cancel) return;

        RequestCleanPreviewContainer();

        DataContext = null;
    }


    private void OnUnloaded(object sender, RoutedEventArgs e)
    {
        _shellViewModel.RequestClose -= Close;
        _shellViewModel.RunModifyView -= OnOpenModifyGraphView;
        _shellViewModel.RunPlantDatabaseView -= OnOpenPlantDatabaseView;
        _shellViewModel.RunCreateNewFamilyView -= OnOpenCreateNewFamilyView;
        _shellViewModel.RunDuplicateFamilyView -= OnOpenDuplicateFamilyView;
        _shellViewModel.RequestUpdatePreviewContainer -= RequestUpdatePreviewContainer;
        _shellViewModel.RequestCleanPreviewContainer -= RequestCleanPreviewContainer;
        _shellViewModel.RequestZoomPreview -= ZoomPreview;

        _shellViewModel.Unsubscribe();

        Closing -= OnClosing;
    }


    private void RequestClose(object sender, RoutedEventArgs e)
    {
        Close();
    }


    private void MainTabs_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (sender is not TabControl) return;
        var newSelected = ((TabControl)sender).SelectedItem as TabViewModelBase;

        // Equal references mean no real change, so the preview is not rebuilt.
        if (newSelected == _lastTab) return;

        _lastTab = newSelected;

        RequestUpdatePreviewContainer();
    }


    private void PreviewControl_Loaded(object? sender, RoutedEventArgs e)
    {
        // Zooming waits for a loaded control with nonzero width, because before layout the view
        // has no size to fit.
        if (sender is not PreviewControl pc) return;
        if (!pc.IsLoaded) return;
        if (pc.ActualWidth.Equals(0)) return;
        bool isValid = true;
        try
        {
            // If reading the view's validity throws, the handler returns without zooming and
            // leaves the form disabled.
            isValid = pc.UIView?.IsValidObject == true;
        }
        catch (Exception exception)
        {
            return;
        }

        if (isValid)
        {
            pc.UIView.ZoomToFit();
            // The form is enabled only after a valid preview has been fitted.
            _shellViewModel.IsFormEnabled = true;
        }
    }

    /// <summary>
    /// Uses the same guards as PreviewControl_Loaded but leaves IsFormEnabled unchanged, and does
    /// nothing when no preview exists.
    /// </summary>
    private void ZoomPreview()
    {
        if (_pc == null)
            return;

        if (!_pc.IsLoaded) return;
        if (_pc.ActualWidth.Equals(0)) return;
        bool isValid = true;

        try
        {
            isValid = _pc.UIView?.IsValidObject == true;
        }
        catch (Exception exception)
        {
            return;
        }

        if (isValid)
        {
            _pc.UIView.ZoomToFit();
        }
    }

    private void RequestUpdatePreviewContainer()
    {
        // Background priority defers the rebuild until after pending layout, so the newly selected
        // tab's content, including PlaceHolder, is already in the visual tree.
        Dispatcher.BeginInvoke(new Action(UpdatePreviewContainer), DispatcherPriority.Background);
    }
    private void RequestCleanPreviewContainer()
    {
        if (_pc != null)
        {         
            // The control is detached from its host before Dispose, and the field is nulled so
            // repeated calls do nothing.
            if ((_pc.Parent as ContentControl) is { } parent)
            {
                parent.Content = null;
            }
            _pc.Loaded -= PreviewControl_Loaded;
           
            _pc?.Dispose();
            _pc = null;
        }


    }
    private void UpdatePreviewContainer()
    {
        var vm = DataContext as MainViewModel;
        var mainTabControl = tabControl;
        // remove old control
        RequestCleanPreviewContainer();

        // find current selected element in TabControl
        var selectedItem = mainTabControl.SelectedItem as TabViewModelBase;
        if (selectedItem == null)
            return;

        // get PreviewView.ID
        var id = vm.GetPreviewViewIdForTab(selectedItem);
        // A null or invalid id leaves the placeholder empty, since the old control was already
        // removed.
        if (id != null && id != ElementId.InvalidElementId)
        {
            _pc = new PreviewControl(vm.Doc, id);
            _pc.Loaded += PreviewControl_Loaded;

            // The first ContentPresenter found depth-first is searched for PlaceHolder. If either
            // is missing, the new control stays unplaced.
            var contentPresenter = FindChild<ContentPresenter>(mainTabControl);
            var container = contentPresenter != null ? FindChild<ContentControl>(contentPresenter, "PlaceHolder") : null;
            if (container != null)
            {
                container.Content = _pc; 
            }
        }
    }



    /// <summary>
    /// Searches the tree depth-first in pre-order and tests each child before descending into it.
    /// It returns the first element of type T whose Name equals childName, or any T when childName
    /// is null or empty, and returns null when nothing matches. For example, with children
    /// [Border→Button "a", Button "b"] and name "b", the search goes into Border, rejects "a", then
    /// matches "b".
    /// </summary>
    public static T? FindChild<T>(DependencyObject parent, string? childName = null) where T : DependencyObject
    {
        if (parent == null)
            return null;

        T? foundChild = null;

        int childrenCount = VisualTreeHelper.GetChildrenCount(parent);
        for (int i = 0; i < childrenCount; i++)
        {
            var child = VisualTreeHelper.GetChild(parent, i);

            var typedChild = child as T;
            bool namingMatches = typedChild != null &&
                                   (string.IsNullOrEmpty(childName) ||
                                    (child is FrameworkElement frameworkElement && frameworkElement.Name == childName));

            if (namingMatches)
            {
                foundChild = typedChild;
                break;
            }
            else
            {
                foundChild = FindChild<T>(child, childName);
                if (foundChild != null)
                    break;
            }
        }

        return foundChild;
    }
}
