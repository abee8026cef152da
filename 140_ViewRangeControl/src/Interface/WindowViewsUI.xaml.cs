/*
 * Fills a window with two checkable lists read from GlobalVars.Doc. The first holds non-template
 * plan views, grouped by browser folder with a blank spacer row after each group. The second holds
 * plan view templates, with a warning icon where the view range is not controlled by the template.
 * Each row's Tag holds the view's element id as a string. Checking a row enables the change
 * button, and that button turns the checked rows back into ViewPlans, stores them in
 * ViewRangeSettings.ViewPlans and opens WindowViewRangeUI. Closing the window re-enables
 * ViewRangeSettings.WindowRoot and resets both GlobalVars and ViewRangeSettings.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ViewRangeControl.Entities;
using ViewRangeControl.Common;
using System.Reflection;
using System.Windows.Media;
using Autodesk.Revit.UI;
using System.Windows.Media.Imaging;
using MultiLan;

namespace ViewRangeControl.Interface
{
    /// <summary>
    /// Logique d'interaction pour WindowViewsUI.xaml
    /// </summary>
    public partial class WindowViewsUI : Window
    {
        /// <summary>
        /// The lists are filled before Show, and MinWidth is set after it, once the window has been
        /// laid out and ActualWidth holds its rendered width.
        /// </summary>
        public WindowViewsUI()
        {
            InitializeComponent();
            Title = MLService.Translate("captionGlobalViewRange");
            SetDataInWindowViewsUI();
            Show();
            Topmost = true;
            MinWidth = ActualWidth + 100;
        }
        /// <summary>
        /// Uses ResourceConfigurator.Icon when it is set, otherwise the embedded environment.ico;
        /// if loading that fails, the exception is swallowed and the icon stays null.
        /// </summary>
        private void SetIcon()
        {
            Icon = ResourceConfigurator.Icon;
            if (Icon is null)
            {
                try
                {
                    string Namespace = Assembly.GetExecutingAssembly().GetName().Name;
                    Icon = new BitmapImage(new Uri($"pack://application:,,,/{Namespace};component/Resources/environment.ico"));
                }
                catch { }
            }
        }
        public void SetDataInWindowViewsUI()
        {
            // The assembly name forms the pack URIs for every embedded image loaded below.
            string Namespace = Assembly.GetExecutingAssembly().GetName().Name;
            SetIcon();

            // Get BrowserOrganization
            BrowserOrganization org = BrowserOrganization.GetCurrentBrowserOrganizationForViews(GlobalVars.Doc);

            // Collect all ViewPlan
            List<ViewPlan> listAllViewPlanRoot = new FilteredElementCollector(GlobalVars.Doc)
                .OfClass(typeof(ViewPlan))
                .Cast<ViewPlan>()
                .ToList();

            // Sorting by name here also sets the order of views inside each folder group below.
            List<ViewPlan> listViewPlanRoot = listAllViewPlanRoot
                .Where(x => x.IsTemplate == false)
                .OrderBy(x => x.Name)
                .ToList();

            List<ViewPlan> listViewPlanTemplates = listAllViewPlanRoot
                .Where(x => x.IsTemplate == true)
                .OrderBy(x => x.Name)
                .ToList();
            // Templates are re-sorted by the view type's string and then by name, so an "AreaPlan"
            // template comes before a "CeilingPlan" one, and that before a "FloorPlan" one.
            listViewPlanTemplates = listViewPlanTemplates.OrderBy(x => x.ViewType.ToString()).ThenBy(x => x.Name).ToList();

            // Set dictionary with level and its views
            Dictionary<string, List<ViewPlan>> dicoLevelViewsInFolder = new Dictionary<string, List<ViewPlan>>();
            // Each view is grouped under the name of its first browser folder item; a view with no
            // folder item goes under the empty-string key, which sorts first.
            foreach (ViewPlan viewPlan in listViewPlanRoot)
            {
                string levelFolder = org.GetFolderItems(viewPlan.Id).FirstOrDefault()?.Name ?? string.Empty;
                if (dicoLevelViewsInFolder.ContainsKey(levelFolder)) dicoLevelViewsInFolder[levelFolder].Add(viewPlan);
                else dicoLevelViewsInFolder.Add(levelFolder, new List<ViewPlan>() { viewPlan });
            }
            // The dictionary is rebuilt from the key-sorted pairs, so folders are shown
            // alphabetically in insertion order.
            dicoLevelViewsInFolder = dicoLevelViewsInFolder.OrderBy(x => x.Key).ToDictionary(x => x.Key, x => x.Value);

            // Display
            foreach (string levelFolder in dicoLevelViewsInFolder.Keys)
            {
                // count marks the first row added in a group, which gets a 1-pixel border as a
                // group header; addSplit records that the group added at least one row and so
                // needs a spacer.
                int count = 0;
                bool addSplit = false;
                foreach (ViewPlan viewPlan in dicoLevelViewsInFolder[levelFolder])
                {
                    // Skips views already present, so calling this method again adds no duplicate
                    // rows; spacer rows carry the Tag "<null>", which never equals a numeric id.
                    ViewRow v = listViewPlans.Items.Cast<ViewRow>().Where(x => x.Tag != null).Where(x => x.Tag.ToString().Equals(viewPlan.Id.ToString())).FirstOrDefault();
                    if (v is null)
                    {
                        addSplit = true;
                        // The id string in Tag is what buttonChangeViewRange_Click later parses
                        // back into an ElementId.
                        v = new ViewRow() { IsEnabled = true, Tag = viewPlan.Id.ToString() };
                        v.ImageTemplate.Source = new BitmapImage(new Uri($"pack://application:,,,/{Namespace};component/Resources/view_templates_access.ico"));
                        v.TextBlockViewName.Text = viewPlan.Name + " (" + viewPlan.ViewType.ToString() + ")";
                        v.TextBlockViewName.ToolTip = viewPlan.Name + " (" + viewPlan.ViewType.ToString() + ")";
                        v.TextBlockViewName.Tag = viewPlan.ViewType.ToString();
                        v.CheckBoxView.IsChecked = false;
                        v.CheckBoxView.Checked += CheckBoxView_Checked;
                        v.CheckBoxView.Unchecked += CheckBoxView_Unchecked;
                        if (count.Equals(0)) v.BorderThickness = new Thickness(1);

                        // A view with a template assigned keeps a disabled, faded checkbox and
                        // grey text, so it cannot be selected; the template's name becomes the
                        // icon tooltip, and the "imageTemplate" tag marks the row for the icon
                        // pass below.
                        if (!viewPlan.ViewTemplateId.Equals(ElementId.InvalidElementId))
                        {
                            v.ImageTemplate.Tag = "imageTemplate";
                            v.CheckBoxView.Opacity = 0.25;
                            v.CheckBoxView.IsEnabled = false;
                            v.CheckBoxView.IsChecked = false;
                            v.TextBlockViewName.Foreground = Brushes.Gray;
                            v.ImageTemplate.ToolTip = GlobalVars.Doc.GetElement(viewPlan.ViewTemplateId).Name;
                        }
                        listViewPlans.Items.Add(v);
                        count++;
                    }
                }
                // The spacer is a disabled row with a hidden checkbox and divider, appended after
                // the last row of its group.
                if (addSplit)
                {
                    ViewRow viewRow = new ViewRow() { IsEnabled = false, Tag = "<null>" };
                    viewRow.TextBlockViewName.Text = String.Empty;
                    viewRow.BorderSplit.Visibility = Visibility.Hidden;
                    viewRow.BorderBrush = Brushes.Transparent;
                    viewRow.CheckBoxView.Visibility = Visibility.Hidden;
                    listViewPlans.Items.Add(viewRow);
                }
            }

            // Views templates
            foreach (ViewPlan viewPlan in listViewPlanTemplates)
            {
                
                // The view range counts as template-controlled only if PLAN_VIEW_RANGE is among
                // the template parameter ids and is not among the non-controlled ones; a match in
                // the second list overrides a match in the first.
                List<ElementId> listControlledViewTemplateParameters = viewPlan.GetTemplateParameterIds().ToList();
                List<ElementId> listNotControlledViewTemplateParameters = viewPlan.GetNonControlledTemplateParameterIds().ToList();

                bool isParameterViewRangeInViewTemplate = false;
                foreach (ElementId elementId in listControlledViewTemplateParameters)
                    if (elementId.Equals(new ElementId(BuiltInParameter.PLAN_VIEW_RANGE)))
                    {
                        isParameterViewRangeInViewTemplate = true;
                        break;
                    }
                foreach (ElementId elementId in listNotControlledViewTemplateParameters)
                    if (elementId.Equals(new ElementId(BuiltInParameter.PLAN_VIEW_RANGE)))
                    {
                        isParameterViewRangeInViewTemplate = false;
                        break;
                    }

                // Template rows always get a string Tag, so no null filter is needed here.
                ViewRow v = listViewTemplates.Items.Cast<ViewRow>().Where(x => x.Tag.ToString().Equals(viewPlan.Id.ToString())).FirstOrDefault();
                if (v is null)
                {
                    v = new ViewRow() { IsEnabled = true, Tag = viewPlan.Id.ToString() };
                    v.TextBlockViewName.Text = viewPlan.Name + " (" + viewPlan.ViewType.ToString() + ")";
                    v.TextBlockViewName.ToolTip = viewPlan.Name + " (" + viewPlan.ViewType.ToString() + ")";
                    v.CheckBoxView.Checked += CheckBoxView_Checked;
                    v.CheckBoxView.Unchecked += CheckBoxView_Unchecked;
                    // When the template does not control the view range, the row shows an
                    // exclamation icon with a translated tooltip but stays checkable; its tag
                    // marks it for the second icon pass.
                    if (!isParameterViewRangeInViewTemplate)
                    {
                        v.ImageTemplate.Source = new BitmapImage(new Uri($"pack://application:,,,/{Namespace};component/Resources/exclamation_mark.png"));
                        v.ImageTemplate.ToolTip = MLService.Translate("tooltipParameterViewRangeNotIncludedInTemplate");
                        v.ImageTemplate.Tag = "imageExclamation";
                    }
                    listViewTemplates.Items.Add(v);
                }
            }
            // The first template row gets the same 1-pixel header border as the first row of each
            // plan group.
            if (!listViewTemplates.Items.Count.Equals(0)) listViewTemplates.Items.Cast<ViewRow>().ToList().FirstOrDefault().BorderThickness = new Thickness(1);


            // Set Image template
            List<ViewRow> listViewRow = listViewPlans.Items.Cast<ViewRow>().ToList();
            foreach (ViewRow v in listViewRow)
            {
                if (v.ImageTemplate.Tag is not null)
                {
                    string tag = v.ImageTemplate.Tag.ToString();
                    if (tag.Equals("imageTemplate"))
                    {
                        Image img = new Image();
                        img.Source = new BitmapImage(new Uri($"pack://application:,,,/{Namespace};component/Resources/view_templates_access.ico"));
                        img.ToolTip = v.ImageTemplate.ToolTip;
                        img.Stretch = Stretch.Uniform;
                        img.Height = 16;
                        img.Width = 16;
                        v.ImageTemplate.Visibility = Visibility.Visible;
                        v.ImageTemplate = img;
                    }
                }
            }
            // The same icon replacement runs for template rows tagged "imageExclamation", using
            // the exclamation image and the translated tooltip.
            listViewRow = listViewTemplates.Items.Cast<ViewRow>().ToList();
            foreach (ViewRow v in listViewRow)
            {
                if (v.ImageTemplate.Tag is not null)
                {
                    string tag = v.ImageTemplate.Tag.ToString();
                    if (tag.Equals("imageExclamation"))
                    {
                        Image img = new Image();
                        img.Source = new BitmapImage(new Uri($"pack://application:,,,/{Namespace};component/Resources/exclamation_mark.png"));
                        img.ToolTip = MLService.Translate("tooltipParameterViewRangeNotIncludedInTemplate");
                        img.Stretch = Stretch.Uniform;
                        img.Height = 16;
                        img.Width = 16;
                        v.ImageTemplate.Visibility = Visibility.Visible;
                        v.ImageTemplate = img;
                    }
                }
            }
        }
        /// <summary>
        /// Gathers checked rows from both lists and resolves each Tag string to a ViewPlan in
        /// GlobalVars.Doc through Int64.Parse; with nothing checked, it returns without opening
        /// anything.
        /// </summary>
        private void buttonChangeViewRange_Click(object sender, RoutedEventArgs e)
        {
            // Set ViewRangeSettings.ViewPlans
            List<ViewRow> listViewRow = listViewPlans.Items.Cast<ViewRow>().Where(x => x.Tag != null).ToList();
            List<ViewRow> listViewRow2 = listViewTemplates.Items.Cast<ViewRow>().Where(x => x.Tag != null).ToList();
            listViewRow.AddRange(listViewRow2);
            listViewRow = listViewRow.Where(x => x.CheckBoxView.IsChecked.Equals(true)).ToList();
            List<ViewPlan> listViewPlan = listViewRow.Select(x => GlobalVars.Doc.GetElement(new ElementId(Int64.Parse(x.Tag.ToString())))).Cast<ViewPlan>().ToList();
            if (listViewPlan.Count.Equals(0)) return;
            // The selection is stored in the shared static settings first, and then the view range
            // window is created with this window passed to it.
            ViewRangeSettings.ViewPlans = listViewPlan;

            // Open change ViewRange UI
            WindowViewRangeUI windowViewRangeUI = new WindowViewRangeUI(this);
        }
        /// <summary>
        /// Any single check is enough to enable the button.
        /// </summary>
        private void CheckBoxView_Checked(object sender, RoutedEventArgs e)
        {
            buttonChangeViewRange.IsEnabled = true;
        }
        /// <summary>
        /// The button stays enabled while any row in either list is still checked; for example,
        /// with one plan and one template checked, unchecking the plan leaves it enabled.
        /// </summary>
        private void CheckBoxView_Unchecked(object sender, RoutedEventArgs e)
        {
            List<ViewRow> listViewRow = listViewPlans.Items.Cast<ViewRow>().Where(x => x.Tag != null).ToList();
            List<ViewRow> listViewRow2 = listViewTemplates.Items.Cast<ViewRow>().Where(x => x.Tag != null).ToList();
            listViewRow.AddRange(listViewRow2);
            buttonChangeViewRange.IsEnabled = !listViewRow.All(x => x.CheckBoxView.IsChecked.Equals(false));
        }
        /// <summary>
        /// Only plan rows with an enabled checkbox are checked, so views governed by a template
        /// stay unchecked, while every template row is checked; the Checked handlers then enable
        /// the button.
        /// </summary>
        private void ButtonCheckAll_Click(object sender, RoutedEventArgs e)
        {
            List<ViewRow> listViewRow = listViewPlans.Items.Cast<ViewRow>().Where(x => x.CheckBoxView.IsEnabled).ToList();
            listViewRow.ForEach(x => x.CheckBoxView.IsChecked = true);
            listViewRow = listViewTemplates.Items.Cast<ViewRow>().ToList();
            listViewRow.ForEach(x => x.CheckBoxView.IsChecked = true);
        }
        /// <summary>
        /// Mirrors ButtonCheckAll_Click, and the Unchecked handlers disable the button once no row
        /// is left checked.
        /// </summary>
        private void ButtonCheckNone_Click(object sender, RoutedEventArgs e)
        {
            List<ViewRow> listViewRow = listViewPlans.Items.Cast<ViewRow>().Where(x => x.CheckBoxView.IsEnabled).ToList();
            listViewRow.ForEach(x => x.CheckBoxView.IsChecked = false);
            listViewRow = listViewTemplates.Items.Cast<ViewRow>().ToList();
            listViewRow.ForEach(x => x.CheckBoxView.IsChecked = false);
        }
        /// <summary>
        /// Runs however the window closes, including through both buttons, so the root window is
        /// always re-enabled and the shared state is cleared for the next run.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (ViewRangeSettings.WindowRoot != null)
                ViewRangeSettings.WindowRoot.IsEnabled = true;
            GlobalVars.Reset();
            ViewRangeSettings.Reset();
        }
        /// <summary>
        /// Scrolls the outer viewer by the wheel delta and marks the event handled so the inner
        /// list does not take it; a delta of 120 at offset 300 moves to offset 180, which is
        /// upward.
        /// </summary>
        private void listViewViewPlans_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            scrollViewerPlans.ScrollToVerticalOffset(scrollViewerPlans.VerticalOffset - e.Delta);
            e.Handled = true;
        }
        /// <summary>
        /// Same wheel forwarding as for the plan list, applied to the templates scroll viewer.
        /// </summary>
        private void listViewTemplates_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            scrollViewerTemplates.ScrollToVerticalOffset(scrollViewerTemplates.VerticalOffset - e.Delta);
            e.Handled = true;
        }
        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        /// <summary>
        /// OK only closes the window and applies nothing itself; changes are made through the view
        /// range window.
        /// </summary>
        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
