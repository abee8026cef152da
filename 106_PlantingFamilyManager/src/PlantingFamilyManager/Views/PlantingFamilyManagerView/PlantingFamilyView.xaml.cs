/*
 * Hosts a WPF window whose tabs each show a Revit preview of a family view, and routes requests
 * from the main view model to modal dialogs and preview updates. Show(MainViewModel) stores the
 * view model and sets the DataContext, and the Loaded handler then subscribes to its events; the
 * Unloaded handler removes those subscriptions. Tab switches and update requests are queued on the
 * dispatcher. Each one disposes the current PreviewControl and builds a new one for the selected
 * tab, which is placed into a named ContentControl inside the tab's content. Closing asks the view
 * model first and releases the preview only if the close was not cancelled.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using EnvironmentTextBox;
using MultiLan;
using PlantingFamilyManager.Views.CreateNewPlantingFamilyView;
using PlantingFamilyManager.Views.DuplicateFamilyTypeView;
using PlantingFamilyManager.Views.ModifyGraphicRepresentationView;
using PlantingFamilyManager.Views.PlantingDatabaseView;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewModels;
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using TabControl = System.Windows.Controls.TabControl; // not the Revit stand-in's ribbon tab control

namespace PlantingFamilyManager.Views.PlantingFamilyManagerView
{
    /// <summary>
    /// PlantingFamilyView.xaml 的交互逻辑
    /// </summary>
    public partial class PlantingFamilyView : Window
    {
        /// <summary>
        /// Set only by Show(MainViewModel); the Loaded, Closing and Unloaded handlers all
        /// dereference it, so the window must be opened through that overload.
        /// </summary>
        private MainViewModel _viewModel = null;
        /// <summary>
        /// The single live PreviewControl, owned by this window; null when no preview is shown or
        /// after it has been disposed.
        /// </summary>
        private Autodesk.Revit.UI.PreviewControl _container = null;
        /// <summary>
        /// Last tab seen by TabControl_SelectionChanged, used to ignore selection events that do
        /// not change the tab.
        /// </summary>
        private TabViewModelBase _currentTab = null;

        public PlantingFamilyView()
        {
            var unit = EnvTextBox.UnitTypeProperty;
            InitializeComponent();

            var appName = Assembly.GetExecutingAssembly().GetName().Name;

            //设置窗口Icon图标
            this.Icon = (ImageSource)ResourceConfigurator.Icon;
        }
        /// <summary>
        /// 重载Show方法，设置DataContext后显示窗口
        /// </summary>
        /// <param name="shellViewModel"></param>
        public void Show(MainViewModel shellViewModel)
        {
            // Assigned before Show() so that _viewModel is already set when the Loaded handler
            // subscribes to its events.
            _viewModel = shellViewModel;
            this.DataContext = _viewModel;
            this.Show();
        }

        /// <summary>
        /// 当一个跳转到ModifyView的请求产生时，设置窗口的Owner，然后调用对应ViewModel的ShowDialog方法
        /// 确保复合窗的ShowDialog方法被执行，得到一致的关闭动作。
        /// </summary>
        /// <param name="vm">The vm.</param>
        private void Shell_ToModifyRepresentationView(ModifyGraphRepresentationViewModel vm)
        {
            ModifyGraphRepresentationView modifyRepresentationView = new ModifyGraphRepresentationView();
            // Setting the owner keeps the modal dialog above this window; ShowDialog(vm) blocks
            // until the dialog closes.
            modifyRepresentationView.Owner = this;
            modifyRepresentationView.ShowDialog(vm);
        }

        /// <summary>
        /// Shows the plant database view on request.
        /// </summary>
        /// <param name="vm">The vm.</param>
        private void Shell_RequestShowPlantDatabaseView(PlantDatabaseViewModel vm)
        {
            PlantDatabaseView plantDatabaseView = new PlantDatabaseView();
            plantDatabaseView.Owner = this;
            plantDatabaseView.ShowDialog(vm);
        }

        /// <summary>
        /// 当一个跳转到CreateNewFamilyView的请求产生时，设置窗口的Owner，然后调用对应ViewModel的ShowDialog方法
        /// 确保复合窗的ShowDialog方法被执行，得到一致的关闭动作。
        /// </summary>
        private void Shell_RequestShowCreateNewFamilyView(CreateNewFamilyViewModel vm)
        {
            CreateNewFamilyView createNewFamilyView = new CreateNewFamilyView();
            createNewFamilyView.Owner = this;
            createNewFamilyView.ShowDialog(vm);
        }

        /// <summary>
        /// Shows the duplicate family view on request.
        /// </summary>
        /// <param name="vm">The vm.</param>
        private void Shell_RequestShowDuplicateFamilyView(DuplicateFamilyViewModel vm)
        {
            DuplicateFamilyView duplicateFamilyView = new DuplicateFamilyView();

            duplicateFamilyView.Owner = this;
            duplicateFamilyView.ShowDialog(vm);
        }

        /// <summary>
        /// 窗体加载时注册事件（代码更容易维护）
        /// </summary>
        private void PlantingFamilyView_Loaded(object sender, RoutedEventArgs e)
        {
            // 订阅关闭请求
            _viewModel.RequestClose += Close;

            // 订阅所有从 ViewModel 传出的跳转请求
            _viewModel.RunModifyView += Shell_ToModifyRepresentationView;
            _viewModel.RunPlantDatabaseView += Shell_RequestShowPlantDatabaseView;
            _viewModel.RunCreateNewFamilyView += Shell_RequestShowCreateNewFamilyView;
            _viewModel.RunDuplicateFamilyView += Shell_RequestShowDuplicateFamilyView;

            // 订阅不透明Family切换时，对不透明Family预览页面ZoomToFit的请求
            _viewModel.RequestUpdatePreviewContainer += PlantingFamilyView_RequestUpdatePreviewControlLayout;
            // 订阅当删除最后一个植物时，清空Preview的窗体需求
            _viewModel.RequestCleanPreviewContainer += PlantingFamilyView_RequestDisposeCurrentPreviewControl;
            // Unlike the update request, a zoom request reuses the current preview and only refits
            // it.
            _viewModel.RequestZoomPreview += PlantingFamilyView_RequestZoomPreview;
            // Closing is hooked here rather than in the constructor, so it runs only after
            // _viewModel exists.
            this.Closing += PlantingFamilyView_Closing;
        }

        private void PlantingFamilyView_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The view model may set e.Cancel, for example to keep the window open; cleanup below
            // runs only when the close proceeds.
            _viewModel.MainWindow_Closing(sender, e);
            if (e.Cancel == true)
            {
                return;
            }

            // The preview is disposed before the DataContext is cleared, so bindings are dropped
            // after the Revit control is released.
            PlantingFamilyView_RequestDisposeCurrentPreviewControl();
            this.DataContext = null;
        }

        /// <summary>
        /// 卸载窗体时随之卸载所有事件（代码更容易维护）
        /// </summary>
        private void PlantingFamilyView_Unloaded(object sender, EventArgs e)
        {
            // 取消订阅关闭请求
            _viewModel.RequestClose -= this.Close;

            // 取消订阅所有从 ViewModel 传出的跳转请求
            _viewModel.RunModifyView -= Shell_ToModifyRepresentationView;
            _viewModel.RunPlantDatabaseView -= Shell_RequestShowPlantDatabaseView;
            _viewModel.RunCreateNewFamilyView -= Shell_RequestShowCreateNewFamilyView;
            _viewModel.RunDuplicateFamilyView -= Shell_RequestShowDuplicateFamilyView;

            // 取消订阅不透明Family切换时，对不透明Family预览页面ZoomToFit的请求
            _viewModel.RequestUpdatePreviewContainer -= PlantingFamilyView_RequestUpdatePreviewControlLayout;
            // 取消订阅当删除最后一个植物时，清空Preview的窗体需求
            _viewModel.RequestCleanPreviewContainer -= PlantingFamilyView_RequestDisposeCurrentPreviewControl;
            _viewModel.RequestZoomPreview -= PlantingFamilyView_RequestZoomPreview;

            // Called after every handler has been detached, so the view model gets no more calls
            // from this window.
            _viewModel.Unsubscribe();
            this.Closing -= PlantingFamilyView_Closing;
        }

        /// <summary>
        /// 关闭按钮点击事件
        /// </summary>
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// 切换到另一个Tab页时，更新预览窗体
        /// </summary>
        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The handler is attached to the TabControl; the pattern match binds tabControl for
            // the code below.
            if (sender is TabControl tabControl == false)
            {
                return;
            }

            TabViewModelBase currentTab = tabControl.SelectedItem as TabViewModelBase;
            // SelectionChanged is a routed event, so selectors inside a tab also raise it here;
            // when the selected tab has not changed, the preview is left alone. A null selection
            // on the first call also matches the initial null.
            if (currentTab == _currentTab)
            {
                return;
            }
            else
            {
                _currentTab = currentTab;
                PlantingFamilyView_RequestUpdatePreviewControlLayout();
            }
        }

        /// <summary>
        /// 预览控件加载后缩放至合适大小，并把ViewModel里的IsFormEnabled重设为true
        /// 避免在Create New Family界面造成的界面锁定。
        /// </summary>
        private void PreviewControl_Loaded_ZoomToFit(object sender, EventArgs e)
        {
            if (sender is Autodesk.Revit.UI.PreviewControl previewControl == false)
            {
                return;
            }

            // A control that is not loaded or has zero width has no usable view yet, so zooming is
            // skipped, and IsFormEnabled also stays unchanged.
            if (previewControl.IsLoaded == false || previewControl.ActualWidth.Equals(0))
            {
                return;
            }
            bool hasValidUIView = true;
            //避免刷新日志材料时，找不到预览族的问题
            try { hasValidUIView = previewControl.UIView?.IsValidObject ?? false; }
            catch (Exception) { return; }

            // IsFormEnabled is set back to true only after a successful ZoomToFit; if UIView
            // throws or is invalid, it keeps its current value.
            if (hasValidUIView == true)
            {
                previewControl.UIView.ZoomToFit();
                _viewModel.IsFormEnabled = true;
            }
        }

        /// <summary>
        /// Refits the preview already hosted, using the same checks as the Loaded handler but
        /// without touching IsFormEnabled.
        /// </summary>
        private void PlantingFamilyView_RequestZoomPreview()
        {
            if (_container == null)
            {
                return;
            }

            if (_container.IsLoaded == false || _container.ActualWidth.Equals(0))
            {
                return;
            }

            bool hasValidUIView = true;
            //避免刷新日志材料时，找不到预览族的问题
            try { hasValidUIView = _container.UIView?.IsValidObject ?? false; }
            catch (Exception) { return; }

            if (hasValidUIView == true)
            {
                _container.UIView.ZoomToFit();
            }

            return;
        }

        /// <summary>
        /// 更新Preview代表不透明Family的预览窗体
        /// </summary>
        private void PlantingFamilyView_RequestUpdatePreviewControlLayout()
        {
            // Queued at Background priority so that it runs after pending higher-priority work
            // such as layout and rendering, by which time the selected tab's content can be found
            // in the visual tree.
            this.Dispatcher.BeginInvoke(new Action(DisplayRepresentationPageInternal), System.Windows.Threading.DispatcherPriority.Background);
        }

        /// <summary>
        /// 清空预览窗体
        /// </summary>
        private void PlantingFamilyView_RequestDisposeCurrentPreviewControl()
        {
            if (_container != null)
            {
                // Detaches the control from its host first, so that a disposed control never
                // remains in the visual tree.
                if (_container.Parent is ContentControl parent)
                {
                    parent.Content = null;
                }

                // Unhooked so that a later Loaded event cannot zoom a disposed control.
                _container.Loaded -= PreviewControl_Loaded_ZoomToFit;
                _container?.Dispose();
                // Setting the field to null makes repeated calls harmless; the next call finds
                // nothing to dispose.
                _container = null;
            }
        }

        /// <summary>
        /// 辅助方法：查找视觉树中指定名称的元素
        /// </summary>
        public static T FindChild<T>(DependencyObject parent, string childName = null) where T : DependencyObject
        {
            // Searches depth-first, visiting each child before its descendants, and returns the
            // first match or null. With no name, the first element of type T wins; with a name, a
            // T whose name differs is still searched below.
            if (parent == null)
            {
                return null;
            }

            T foundChild = null;
            int childrenCount = VisualTreeHelper.GetChildrenCount(parent);

            for (int i = 0; i < childrenCount; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                // For example, with childName "A", a T named "B" does not match, but the recursion
                // below still looks inside it for "A".
                if (child is T t)
                {
                    // 如果指定了名称，检查名称是否匹配
                    if (!string.IsNullOrEmpty(childName))
                    {
                        if (child is FrameworkElement element && element.Name == childName)
                        {
                            foundChild = t;
                            break;
                        }
                    }
                    else
                    {
                        foundChild = t;
                        break;
                    }
                }

                // 递归查找子元素
                foundChild = FindChild<T>(child, childName);
                // The result of the recursion replaces foundChild, so the loop stops only when a
                // descendant actually matched.
                if (foundChild != null)
                {
                    break;
                }
            }

            return foundChild;
        }

        #region 加载预览图

        /// <summary>
        /// 在XAML里只做好占位，不直接生成PreviewControl；
        /// 切换Tab时查找当前选中内容里的ContentControl，再把新建的PreviewControl赋给其Content。
        /// </summary>
        private void DisplayRepresentationPageInternal()
        {
            // The view model is read from the DataContext and not from _viewModel.
            MainViewModel shellViewModel = DataContext as MainViewModel;

            TabControl mainTabControl = this.MainTabControl;

            // Only one PreviewControl is kept alive at a time. The previous one is taken out of its
            // host, unhooked and disposed before a new one is built, on every tab switch or update
            // request.
            PlantingFamilyView_RequestDisposeCurrentPreviewControl();

            // Returns after the old preview has been disposed, so a null or non-view-model
            // selection leaves the area empty.
            TabViewModelBase newTab = mainTabControl.SelectedItem as TabViewModelBase;
            if (newTab == null)
            {
                return;
            }

            // A null or InvalidElementId result means the tab has no view to preview, and no
            // control is created.
            ElementId newPreviewId = shellViewModel.GetPreviewViewIdForTab(newTab);

            if (newPreviewId != null && newPreviewId != ElementId.InvalidElementId)
            {
                _container = new Autodesk.Revit.UI.PreviewControl(shellViewModel.Doc, newPreviewId);

                // Zooming waits for Loaded, because the control has no size or valid view until it
                // is in the visual tree.
                _container.Loaded += PreviewControl_Loaded_ZoomToFit;

                // The template's PART_SelectedContentHost, the selected tab's content host (the
                // tab headers hold ContentPresenters too).
                ContentPresenter selectedContentHost =
                    FindChild<ContentPresenter>(mainTabControl, "PART_SelectedContentHost");

                // The search starts from PART_SelectedContentHost, the template part that holds
                // the selected tab's content. This avoids the ContentPresenters in the tab headers
                // and finds the placeholder of the visible tab only.
                ContentControl bottomContentContainer =
                    FindChild<ContentControl>(selectedContentHost, "BottomContentContainerID");

                // If the placeholder is not found, the new control is created but not placed in
                // the window.
                if (bottomContentContainer != null)
                {
                    bottomContentContainer.Content = _container;
                }

            }
        }
        #endregion
    }
}
