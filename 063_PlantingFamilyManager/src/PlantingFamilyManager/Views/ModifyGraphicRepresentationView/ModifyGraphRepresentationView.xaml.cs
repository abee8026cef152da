/*
 * Runs a modal window for editing how planting geometry is shown, driven entirely by a view model
 * that the caller passes to the ShowDialog overload, which sets it as DataContext. On Loaded the
 * window subscribes to two view model requests: one opens a family selector child dialog, the
 * other returns a collection of RPC families for a Revit document. OK sets IsSucceed to true
 * before closing, and any other close leaves it false, so the caller can tell accept from cancel.
 * Context menu items on list entries rename or delete geometry files on disk and update the view
 * model. Closed undoes the subscriptions and clears DataContext.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows;
using PlantingFamilyManager.Common;
using System.IO;
using Newtonsoft.Json;
using PlantingFamilyManager.Models.Entities;
using PlantingFamilyManager.Utilities;
using Newtonsoft.Json.Linq;
using PlantingFamilyManager.Views.PlantCatalog;
using CheckMulti;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using clLengthUnit;
using System.Windows.Data;
using PlantingFamilyManager.Main;
using PlantingFamilyManager.Views.ModifyGraphicRepresentationView.ChildViews;
using PlantingFamilyManager.Views.ModifyGraphicRepresentationView.ViewEntities;
using ContextMenu = System.Windows.Controls.ContextMenu;
using MenuItem = System.Windows.Controls.MenuItem;

namespace PlantingFamilyManager.Views.ModifyGraphicRepresentationView
{
    /// <summary>
    /// Logique d'interaction pour ModifyGraphRepresentationView.xaml
    /// </summary>
    public partial class ModifyGraphRepresentationView : Window
    {
        /// <summary>
        /// Null until the ShowDialog overload runs; Loaded, the menu handlers and Closed all read
        /// it.
        /// </summary>
        private ModifyGraphRepresentationViewModel _modifyGraphRepresentationViewModel = null;
              
        public ModifyGraphRepresentationView()
        {
            //Access the static property in the specified namespace
            var unitTypeId = EnvironmentTextBox.EnvTextBox.UnitTypeProperty;
            InitializeComponent();
           
            string assemblyVersion = System.Reflection.Assembly
                                      .GetExecutingAssembly()
                                      .GetName()
                                      .Name;

            // Some Operation
            Icon = MultiLan.ResourceConfigurator.Icon;
        }

        /// <summary>
        /// The view model must be passed here before the window loads, because the Loaded handler
        /// reads the field. The parameterless ShowDialog blocks until the window closes.
        /// </summary>
        public void ShowDialog(ModifyGraphRepresentationViewModel modifyGraphRepresentationViewModel)
        {
            _modifyGraphRepresentationViewModel = modifyGraphRepresentationViewModel;
            DataContext = _modifyGraphRepresentationViewModel;
            ShowDialog();
        }

        /// <summary>
        /// Handlers are subscribed before RestoreGraphicState runs. IsSucceed is reset here so that
        /// only Ok_Clicked can report success.
        /// </summary>
        private void ModifyGraphRepresentationView_Loaded(object sender, RoutedEventArgs e)
        {
            _modifyGraphRepresentationViewModel.RunFamilySelectorView += HandleOpenCrownFamilySelectorRequest;
            _modifyGraphRepresentationViewModel.RunRPCLoaderView += HandleLoadingRPCFamiliesRequest;
            _modifyGraphRepresentationViewModel.RestoreGraphicState();
            _modifyGraphRepresentationViewModel.IsSucceed = false;
        }

        /// <summary>
        /// Making this window the Owner keeps the selector in front of it; ShowDialog blocks until
        /// the selector closes.
        /// </summary>
        private void HandleOpenCrownFamilySelectorRequest(FamilyGraphicSelectorViewModel crownFamilySelectorViewModel)
        {
            FamilyGraphicSelector familyGraphicSelector = new FamilyGraphicSelector()
            {
                Owner = this
            };
            familyGraphicSelector.ShowDialog(crownFamilySelectorViewModel);
        }

        /// <summary>
        /// Answers the view model's request by passing the document and this window to
        /// ModifyGraphicBL and returning its collection unchanged.
        /// </summary>
        private ListCollectionView HandleLoadingRPCFamiliesRequest(Document revitDocument)
        {
            ListCollectionView rpcFamiliesWrapper = ModifyGraphicBL.GetAllExistingRpcFamilies(revitDocument, this);
            return rpcFamiliesWrapper;
        }

        /// <summary>
        /// Opens the button's own context menu on a normal click, where WPF would otherwise open it
        /// only on right click.
        /// </summary>
        private void MenuButton_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            button.ContextMenu.IsOpen = true;
        }

        private void Cancel_Clicked(object sender, RoutedEventArgs e)
        {
            Close();
   
        }       

        /// <summary>
        /// The item's DataContext becomes the 3D selection; items bound to any other type are
        /// ignored.
        /// </summary>
        private void ListBoxItem_SelectionChanged_3d(object sender, MouseButtonEventArgs e)
        {
            ListBoxItem listBoxItem = sender as ListBoxItem;
            if (listBoxItem != null)
            {
                EnvViewGeometryEntity envPlantingGeometry = listBoxItem.DataContext as EnvViewGeometryEntity;
                if(envPlantingGeometry != null)
                {
                    _modifyGraphRepresentationViewModel.SelectedPlantingGeometry3d = envPlantingGeometry;
                }
            }
        }

        /// <summary>
        /// Same as the 3D handler, but sets the 2D selection.
        /// </summary>
        private void ListBoxItem_SelectionChanged_2d(object sender, MouseButtonEventArgs e)
        {
            ListBoxItem listBoxItem = sender as ListBoxItem;
            if (listBoxItem != null)
            {
                EnvViewGeometryEntity envPlantingGeometry = listBoxItem.DataContext as EnvViewGeometryEntity;
                if (envPlantingGeometry != null)
                {
                    _modifyGraphRepresentationViewModel.SelectedPlantingGeometry2d = envPlantingGeometry;
                }
            }
        }

        private void Ok_Clicked(object sender, RoutedEventArgs e)
        {
            _modifyGraphRepresentationViewModel.IsSucceed = true;
            Close();
        }

        /// <summary>
        /// Renames the geometry file behind the clicked entry. For example, if the path is
        /// folder\Oak plus some extension and the user types " Maple ", the target is folder\Maple
        /// with the same extension.
        /// </summary>
        private void RenameMenuButton_OnClick(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;

            RenameDialog replaceDialog = new RenameDialog(Localizer.ResourceString("renameMenu"), Localizer.ResourceString("newMatherialName"));
            replaceDialog.ShowDialog();
            // Closing the dialog without OK does nothing.
            if (replaceDialog.OkClicked)
            {
                // The entry is taken from the context menu's DataContext, which Button_Loaded
                // copies from the list item. The rename goes ahead only if that entry is an
                // EnvPlantingGeometry.
                ContextMenu contextMenu = menuItem.FindParent<ContextMenu>();
                if (contextMenu != null)
                {
                    EnvPlantingGeometry envPlantingGeometry = contextMenu.DataContext as EnvPlantingGeometry;
                    if (envPlantingGeometry != null)
                    {
                        string newPlantingGeometryName = replaceDialog.RenameInputTextbox.Text.Trim();
                        // If the current file no longer exists, nothing is renamed and no message
                        // is shown.
                        if (File.Exists(envPlantingGeometry.EnvironmentGeometryPath))
                        {
                            string directoryPath = Path.GetDirectoryName(envPlantingGeometry.EnvironmentGeometryPath);
                            string geometryExtension = Path.GetExtension(envPlantingGeometry.EnvironmentGeometryPath);
                            string newEnvironmentGeometryPath = Path.Combine(directoryPath, newPlantingGeometryName+ geometryExtension);
                            // The case-insensitive comparison keeps a rename to the same name, or
                            // one that only changes letter case, from being treated as a clash
                            // with another file.
                            if (File.Exists(newEnvironmentGeometryPath) && !string.Equals(newEnvironmentGeometryPath, envPlantingGeometry.EnvironmentGeometryPath, StringComparison.OrdinalIgnoreCase))
                            {
                                TaskDialog deleteMsg = new TaskDialog(Localizer.ResourceString("deleteFile"))
                                {
                                    MainInstruction = Localizer.ResourceString("deleteFileMsg"),
                                    AllowCancellation = true,
                                    CommonButtons = TaskDialogCommonButtons.Yes | TaskDialogCommonButtons.No
                                };
                                
                                TaskDialogResult result = deleteMsg.Show();
                                if (result == TaskDialogResult.Yes)
                                {
                                    // Overwriting means deleting the other file and dropping its
                                    // entry from the view model. If the user declines, the method
                                    // returns and the rename is abandoned.
                                    File.Delete(newEnvironmentGeometryPath);
                                    _modifyGraphRepresentationViewModel.RemoveGeometryIfExists(newEnvironmentGeometryPath);
                                }
                                else
                                {
                                    return;
                                }
                            }

                            // Passes the entry, the new name and path, and the currently selected
                            // view type to FileSystemBL to apply the rename.
                            FileSystemBL.UpdateCurrentPlantingGeometryPaths(envPlantingGeometry, newPlantingGeometryName, newEnvironmentGeometryPath, _modifyGraphRepresentationViewModel.SelectedViewType);
                        }
                    }
                }
            }
        }

        private void DeleteMenuButton_console_Click(object sender, RoutedEventArgs e)
        {
            TaskDialog deleteMsg = new TaskDialog(Localizer.ResourceString("deleteFile"))
            {
                MainInstruction = Localizer.ResourceString("deleteProfileMsg"),
                AllowCancellation = true,
                CommonButtons = TaskDialogCommonButtons.Yes | TaskDialogCommonButtons.No
            };

            // Nothing happens unless the user confirms with Yes.
            TaskDialogResult result = deleteMsg.Show();
            if (result == TaskDialogResult.Yes)
            {
                MenuItem menuItem = sender as MenuItem;
                ContextMenu contextMenu = menuItem.FindParent<ContextMenu>();
                if (contextMenu != null)
                {
                    EnvPlantingGeometry envPlantingGeometry = contextMenu.DataContext as EnvPlantingGeometry;
                    if (envPlantingGeometry != null)
                    {
                        if (File.Exists(envPlantingGeometry.EnvironmentGeometryPath))
                        {
                            // The file is deleted only if it exists. The entry is removed from the
                            // view model either way, so a missing file still clears the list
                            // entry.
                            File.Delete(envPlantingGeometry.EnvironmentGeometryPath);
                        }
                        _modifyGraphRepresentationViewModel.RemovePlantingGeometry(envPlantingGeometry);
                    }
                }
            }
        }

        /// <summary>
        /// A context menu is not part of the list item's visual tree and does not inherit its
        /// DataContext. Copying the item's DataContext here is what lets the rename and delete
        /// handlers find their entry.
        /// </summary>
        private void Button_Loaded(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            ListBoxItem listBoxItem = button.FindParent<ListBoxItem>();
            button.ContextMenu.DataContext = listBoxItem.DataContext;
        }
        /// <summary>
        /// Reverses the subscriptions made in Loaded, so the view model no longer calls into this
        /// closed window.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            DataContext = null;
            _modifyGraphRepresentationViewModel.RunFamilySelectorView -= HandleOpenCrownFamilySelectorRequest;
            _modifyGraphRepresentationViewModel.RunRPCLoaderView -= HandleLoadingRPCFamiliesRequest;
        }
    }
}
