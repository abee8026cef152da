/*
 * A modal WPF window that edits a planting family's 2D and 3D graphic representations through a
 * view model handed to ShowDialog. On load it subscribes to two view model events, so the view
 * model can open a child family selector and ask for the document's RPC families, and on unload it
 * unsubscribes them. Clicks on list items push the chosen 2D or 3D geometry into the view model.
 * Each item's context menu renames or deletes the geometry file on disk and keeps the view model's
 * list in step. OK sets IsSucceed to true before closing, while any other way of closing leaves it
 * false.
 */
namespace PlantingFamilyManager.Views.ModifyGraphicRepresentationView
{
    public partial class ModifyGraphRepresentationView : System.Windows.Window
    {
        /// <summary>
        /// Set only by ShowDialog(viewModel) and dereferenced by the event handlers below, so the
        /// window must be opened through that overload rather than the base ShowDialog or Show.
        /// </summary>
        private ModifyGraphRepresentationViewModel viewModel;


        #region 构造函数
        /// <summary>
        /// Builds the XAML content and takes the window icon from the shared resource configurator.
        /// </summary>
        public ModifyGraphRepresentationView()
        {
            var unitTypeProperty = EnvironmentTextBox.EnvTextBox.UnitTypeProperty;
            InitializeComponent();
            var currentAssemblyName = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name;
            this.Icon = (System.Windows.Media.ImageSource)MultiLan.ResourceConfigurator.Icon;
        }
        #endregion 构造函数

        /// <summary>
        /// Stores the view model and makes it the DataContext before the base ShowDialog runs, so
        /// bindings and OnLoaded already see it. The call blocks until the window closes, after
        /// which the caller can read IsSucceed.
        /// </summary>
        public void ShowDialog(ModifyGraphRepresentationViewModel modifyGraphRepresentationViewModel)
        {
            this.viewModel = modifyGraphRepresentationViewModel;
            base.DataContext = this.viewModel;
            base.ShowDialog();
        }

        #region 特殊事件

        /// <summary>
        /// Runs when the window has loaded. It wires up the child-view callbacks, restores the
        /// saved graphic state and resets IsSucceed, so closing by any path other than OK reports
        /// failure.
        /// </summary>
        private void OnLoaded(object sender, System.Windows.RoutedEventArgs e)
        {
            this.viewModel.RunFamilySelectorView += this.ShowFamilySelector;
            this.viewModel.RunRPCLoaderView += this.LoadRpcFamilies;
            this.viewModel.RestoreGraphicState();
            this.viewModel.IsSucceed = false;
        }

        /// <summary>
        /// Callback for RunFamilySelectorView. Setting Owner to this window makes the selector a
        /// child modal that blocks this window until it is closed.
        /// </summary>
        private void ShowFamilySelector(PlantingFamilyManager.Views.ModifyGraphicRepresentationView.ChildViews.FamilyGraphicSelectorViewModel selectorViewModel)
        {
            PlantingFamilyManager.Views.ModifyGraphicRepresentationView.ChildViews.FamilyGraphicSelector familyGraphicSelector = new PlantingFamilyManager.Views.ModifyGraphicRepresentationView.ChildViews.FamilyGraphicSelector();
            familyGraphicSelector.Owner = this;
            familyGraphicSelector.ShowDialog(selectorViewModel);
        }

        /// <summary>
        /// Callback for RunRPCLoaderView. It returns the collection view that ModifyGraphicBL
        /// builds for the given Revit document, passing this window along.
        /// </summary>
        private System.Windows.Data.ListCollectionView LoadRpcFamilies(Autodesk.Revit.DB.Document document)
        {
            System.Windows.Data.ListCollectionView allExistingRpcFamilies = PlantingFamilyManager.Main.ModifyGraphicBL.GetAllExistingRpcFamilies(document, this);
            return allExistingRpcFamilies;
        }

        /// <summary>
        /// Opens the button's context menu on an ordinary click instead of waiting for a
        /// right-click.
        /// </summary>
        private void OpenContextMenu(object sender, System.Windows.RoutedEventArgs e)
        {
            (sender as System.Windows.Controls.Button).ContextMenu.IsOpen = true;
        }

        private void CancelButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Copies the clicked item's geometry entity into SelectedPlantingGeometry3d. Senders that
        /// are not list items, and items whose DataContext is not an EnvViewGeometryEntity, are
        /// ignored.
        /// </summary>
        private void Geometry3dItem_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            System.Windows.Controls.ListBoxItem listBoxItem = sender as System.Windows.Controls.ListBoxItem;
            if (listBoxItem != null)
            {
                PlantingFamilyManager.Views.ModifyGraphicRepresentationView.ViewEntities.EnvViewGeometryEntity environmentPlantingGeometry = listBoxItem.DataContext as PlantingFamilyManager.Views.ModifyGraphicRepresentationView.ViewEntities.EnvViewGeometryEntity;
                if (environmentPlantingGeometry != null)
                {
                    this.viewModel.SelectedPlantingGeometry3d = environmentPlantingGeometry;
                }
            }
        }

        /// <summary>
        /// Does the same for the 2D list, setting SelectedPlantingGeometry2d.
        /// </summary>
        private void Geometry2dItem_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            System.Windows.Controls.ListBoxItem listBoxItem = sender as System.Windows.Controls.ListBoxItem;
            if (listBoxItem != null)
            {
                PlantingFamilyManager.Views.ModifyGraphicRepresentationView.ViewEntities.EnvViewGeometryEntity environmentPlantingGeometry = listBoxItem.DataContext as PlantingFamilyManager.Views.ModifyGraphicRepresentationView.ViewEntities.EnvViewGeometryEntity;
                if (environmentPlantingGeometry != null)
                {
                    this.viewModel.SelectedPlantingGeometry2d = environmentPlantingGeometry;
                }
            }
        }

        /// <summary>
        /// Marks success before closing so the caller of ShowDialog sees IsSucceed as true.
        /// </summary>
        private void OkButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.viewModel.IsSucceed = true;
            this.Close();
        }

        /// <summary>
        /// Renames the geometry behind the context menu. The new path keeps the old directory and
        /// extension and swaps in the trimmed name, so "C:\g\oak.png" with the name " maple "
        /// becomes "C:\g\maple.png". Nothing happens if the dialog is cancelled, the menu has no
        /// geometry, or the source file is missing.
        /// </summary>
        private void RenameMenuItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            PlantingFamilyManager.Views.ModifyGraphicRepresentationView.ViewEntities.EnvPlantingGeometry environmentPlantingGeometry = null;
            string text;
            Autodesk.Revit.UI.TaskDialog taskDialog;
            System.Windows.Controls.ContextMenu contextMenu;
            string text2;
            System.Windows.Controls.MenuItem menuItem = sender as System.Windows.Controls.MenuItem;
            PlantingFamilyManager.Views.ModifyGraphicRepresentationView.ChildViews.RenameDialog renameDialog = new PlantingFamilyManager.Views.ModifyGraphicRepresentationView.ChildViews.RenameDialog(LocalizationHelper.Localize(StringLookup.ke(726357244)), LocalizationHelper.Localize(StringLookup.ke(726357194)));
            renameDialog.ShowDialog();
            bool okClicked = renameDialog.OkClicked;
            if (okClicked)
            {
                // The menu's DataContext was copied from the list item in MenuButton_Loaded, which
                // is how this handler learns which geometry was clicked.
                contextMenu = PlantingFamilyManager.Common.VisualTreeHelperExtensions.FindParent<System.Windows.Controls.ContextMenu>(menuItem);
                if (contextMenu != null)
                {
                    environmentPlantingGeometry = (contextMenu.DataContext as PlantingFamilyManager.Views.ModifyGraphicRepresentationView.ViewEntities.EnvPlantingGeometry);
                    bool hasGeometry = environmentPlantingGeometry != null;
                    if (hasGeometry)
                    {
                        text2 = renameDialog.NameTextBox.Text.Trim();
                        bool flag = System.IO.File.Exists(environmentPlantingGeometry.EnvironmentGeometryPath);
                        if (flag)
                        {
                            string directoryName = System.IO.Path.GetDirectoryName(environmentPlantingGeometry.EnvironmentGeometryPath);
                            string extension = System.IO.Path.GetExtension(environmentPlantingGeometry.EnvironmentGeometryPath);
                            text = System.IO.Path.Combine(directoryName, text2 + extension);
                            // If the target resolves to the same full path, ignoring case, there
                            // is nothing to rename. A case-only change such as "oak" to "Oak"
                            // therefore stops here.
                            if (string.Equals(System.IO.Path.GetFullPath(text), System.IO.Path.GetFullPath(environmentPlantingGeometry.EnvironmentGeometryPath), System.StringComparison.OrdinalIgnoreCase))
                            {
                                return;
                            }
                            // When a different file already holds the target name, the user must
                            // confirm. Choosing Yes deletes that file and drops its entry from the
                            // view model, and choosing No or cancelling aborts the rename.
                            bool flag2 = System.IO.File.Exists(text);
                            if (flag2)
                            {
                                taskDialog = new Autodesk.Revit.UI.TaskDialog(LocalizationHelper.Localize("图集管理器"));
                                taskDialog.MainInstruction = LocalizationHelper.Localize("是否替换已有的图形文件吗？");
                                taskDialog.AllowCancellation = true;
                                taskDialog.CommonButtons = Autodesk.Revit.UI.TaskDialogCommonButtons.Yes | Autodesk.Revit.UI.TaskDialogCommonButtons.No;
                                bool flag3 = taskDialog.Show() == Autodesk.Revit.UI.TaskDialogResult.Yes;
                                if (flag3)
                                {
                                    System.IO.File.Delete(text);
                                    this.viewModel.RemoveGeometryIfExists(text);
                                }
                                else
                                {
                                    return;
                                }
                            }
                            // This method does not move the file itself. It hands the new name,
                            // the new path and the current view type to FileSystemBL.
                            PlantingFamilyManager.Main.FileSystemBL.UpdateCurrentPlantingGeometryPaths(environmentPlantingGeometry, text2, text, this.viewModel.SelectedViewType);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Asks for confirmation first, then deletes the geometry file if it exists. The entry is
        /// removed from the view model even when the file was already missing.
        /// </summary>
        private void DeleteMenuItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            var menuItem = sender as System.Windows.Controls.MenuItem;
            Autodesk.Revit.UI.TaskDialog taskDialog = new Autodesk.Revit.UI.TaskDialog(LocalizationHelper.Localize("图集管理器"));
            taskDialog.MainInstruction = LocalizationHelper.Localize("是否删除已有的图形文件吗？");
            taskDialog.AllowCancellation = true;
            taskDialog.CommonButtons = Autodesk.Revit.UI.TaskDialogCommonButtons.Yes | Autodesk.Revit.UI.TaskDialogCommonButtons.No;
            bool flag = taskDialog.Show() == Autodesk.Revit.UI.TaskDialogResult.Yes;
            if (flag)
            {
                System.Windows.Controls.ContextMenu contextMenu = PlantingFamilyManager.Common.VisualTreeHelperExtensions.FindParent<System.Windows.Controls.ContextMenu>(menuItem);
                if (contextMenu != null)
                {
                    var environmentPlantingGeometry = contextMenu.DataContext as PlantingFamilyManager.Views.ModifyGraphicRepresentationView.ViewEntities.EnvPlantingGeometry;
                    if (environmentPlantingGeometry != null)
                    {
                        bool flag2 = System.IO.File.Exists(environmentPlantingGeometry.EnvironmentGeometryPath);
                        if (flag2)
                        {
                            System.IO.File.Delete(environmentPlantingGeometry.EnvironmentGeometryPath);
                        }
                        this.viewModel.RemovePlantingGeometry(environmentPlantingGeometry);
                    }
                }
            }
        }

        /// <summary>
        /// A ContextMenu opens in its own popup tree and does not inherit the list item's
        /// DataContext. Copying the item's DataContext here is what lets the rename and delete
        /// handlers find their geometry.
        /// </summary>
        private void MenuButton_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            System.Windows.Controls.Button button = sender as System.Windows.Controls.Button;
            System.Windows.Controls.ListBoxItem listBoxItem = PlantingFamilyManager.Common.VisualTreeHelperExtensions.FindParent<System.Windows.Controls.ListBoxItem>(button);
            button.ContextMenu.DataContext = listBoxItem.DataContext;
        }
        #endregion 特殊事件

        /// <summary>
        /// Undoes the subscriptions made in OnLoaded and clears the DataContext. Without this, a
        /// view model used again would keep calling back into this closed window.
        /// </summary>
        private void OnUnloaded(object sender, System.EventArgs e)
        {
            base.DataContext = null;
            this.viewModel.RunFamilySelectorView -= this.ShowFamilySelector;
            this.viewModel.RunRPCLoaderView -= this.LoadRpcFamilies;
        }
    }
}
