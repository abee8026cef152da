/*
 * Shows and edits the view range of the plan views held in ViewRangeSettings.ViewPlans, in a WPF
 * window that takes the place of a parent views window while it is open. On construction the
 * parent is hidden and disabled. SetDataInWindowViewRangeUI then fills four level combo boxes and
 * four offset boxes, using the first plan as reference and showing a translated "varies" entry
 * wherever the plans disagree. Apply and OK validate the fields with CheckFieldsOnValidValues and
 * pack the choices into ViewRangeManagement entries with ApplyChangesViewRange. They store those
 * entries in ViewRangeSettings and raise ViewRangeSettings.ExternalEvent. Closing the window
 * re-enables and shows the parent.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using MultiLan;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using ViewRangeControl.Common;
using ViewRangeControl.Entities;
using ComboBox = System.Windows.Controls.ComboBox;
using TextBox = System.Windows.Controls.TextBox;

namespace ViewRangeControl.Interface
{
    /// <summary>
    /// Interaction logic for WindowViewRangeUI.xaml
    /// </summary>
    public partial class WindowViewRangeUI : Window
    {
        /// <summary>
        /// The views window this one replaces while open; hidden and disabled in the constructor
        /// and restored in Window_Closing.
        /// </summary>
        private WindowViewsUI WindowParent = null;

        /// <summary>
        /// Requires GlobalVars.Doc to be set and ViewRangeSettings.ViewPlans to hold at least one
        /// plan, because filling the window reads the first plan's view range and the document's
        /// levels.
        /// </summary>
        public WindowViewRangeUI(WindowViewsUI windowParent)
        {
            InitializeComponent();

            this.Title = MLService.Translate("captionViewRange");

            WindowParent = windowParent;
            // The parent is hidden and disabled before this window shows, so only one of the two
            // can be used at a time; Window_Closing undoes both steps.
            WindowParent.Hide();
            WindowParent.IsEnabled = false;

            buttonShowMoreInfo.Content = MLService.Translate("btnShow");

            // Filling the controls sets selections and texts, which fire ComboBox_SelectionChanged
            // and TextBox_TextChanged, and both of those turn Apply on.
            SetDataInWindowViewRangeUI();

            // Apply is switched off only after filling, so it starts disabled until the user
            // actually changes something.
            buttonApply.IsEnabled = false;
            this.Show();
            // Published so other code can reach this open window through ViewRangeSettings.
            ViewRangeSettings.WindowViewRange = this;
        }

        /// <summary>
        /// Uses the shared ResourceConfigurator icon if one is set, otherwise loads environment.ico
        /// embedded in the executing assembly; a failed load is swallowed and leaves the window
        /// without an icon.
        /// </summary>
        private void SetIcon()
        {
            Icon = ResourceConfigurator.Icon;

            if (Icon == null)
            {
                try
                {
                    string assemblyName = Assembly.GetExecutingAssembly().GetName().Name;

                    Icon = new BitmapImage(new Uri(
                                    $@"pack://application:,,,/{assemblyName};component/Resources/environment.ico"));
                }
                catch { }
            }
        }

        /// <summary>
        /// For each of the four planes this takes the first plan's level id and offset as reference
        /// and uses All to check whether every plan matches. A shared level id is selected in the
        /// combo box and a shared offset is shown formatted in document length units, while
        /// disagreement yields the translated "varies" text. The four blocks repeat one pattern,
        /// each with its own set of extra entries.
        /// </summary>
        private void SetDataInWindowViewRangeUI()
        {
            string assemblyName = Assembly.GetExecutingAssembly().GetName().Name;

            SetIcon();
            try
            {
                // The explanatory picture is optional; if the resource cannot be loaded the image
                // simply stays empty.
                imageMoreInfo.Source = new BitmapImage(new Uri(
                $@"pack://application:,,,/{assemblyName};component/Resources/view_range_more_info.png"));
            }
            catch { }

            // Clearing first makes the lists contain only the items added below.
            ComboBoxTop.Items.Clear();
            ComboBoxCutPlane.Items.Clear();
            ComboBoxBottom.Items.Clear();
            ComboBoxViewDepth.Items.Clear();

            // Handlers are attached before the selections below are made, so the initial
            // selections already run ComboBox_SelectionChanged, which disables an offset box whose
            // plane starts on "Unlimited".
            ComboBoxTop.SelectionChanged += ComboBox_SelectionChanged;
            ComboBoxCutPlane.SelectionChanged += ComboBox_SelectionChanged;
            ComboBoxBottom.SelectionChanged += ComboBox_SelectionChanged;
            ComboBoxViewDepth.SelectionChanged += ComboBox_SelectionChanged;

            // FindResource throws if TextBlockStyle cannot be found from this window, so the style
            // must exist in its resources.
            Style styleTextBlock = FindResource("TextBlockStyle") as Style;

            // One connector is reused to format all four offsets shown below.
            clOldConnector connector = new clOldConnector(GlobalVars.Doc);

            Units units = GlobalVars.Doc.GetUnits();

            // The first plan is the reference; every "same value" test below compares all plans
            // against it.
            PlanViewRange pvr = ViewRangeSettings.ViewPlans.FirstOrDefault().GetViewRange();

            // All levels in the document, lowest elevation first, so each combo box lists levels
            // bottom to top and SelectedIndex 0 means the lowest level.
            List<Level> levels = new FilteredElementCollector(GlobalVars.Doc).OfClass(typeof(Level))
                .Cast<Level>().OrderBy(x => x.Elevation).ToList();

            //Fill Top
            ElementId topElem = pvr.GetLevelId(PlanViewPlane.TopClipPlane);

            // True only if every selected plan uses the same top level id; with a single plan it
            // is always true.
            bool isSameValueTop = ViewRangeSettings.ViewPlans.All(x =>
                x.GetViewRange().GetLevelId(PlanViewPlane.TopClipPlane).Equals(topElem));

            // Level items carry the level id as a string Tag, which the selection lookups below
            // compare and long.TryParse in ApplyChangesViewRange parses.
            List<TextBlock> blocks = levels.Select(x => new TextBlock()
            {
                Text = x.Name,
                Tag = x.Id.ToString(),
                Style = styleTextBlock
            }).ToList();

            foreach (TextBlock block in blocks)
                ComboBoxTop.Items.Add(block);

            // Special entries carry a PlanViewRange ElementId as Tag, except "Associated Level",
            // whose Tag is its own text; ApplyChangesViewRange recognises that text to set the
            // AssociatedLevel flag.
            TextBlock tbLA = new TextBlock() { Text = "Level Above", Tag = PlanViewRange.LevelAbove, Style = styleTextBlock };
            ComboBoxTop.Items.Add(tbLA);

            TextBlock tbU = new TextBlock() { Text = "Unlimited", Tag = PlanViewRange.Unlimited, Style = styleTextBlock };
            ComboBoxTop.Items.Add(tbU);

            TextBlock tbAL = new TextBlock() { Text = "Associated Level", Tag = "Associated Level", Style = styleTextBlock };
            ComboBoxTop.Items.Add(tbAL);

            if (isSameValueTop)
            {
                // An id of -1 is shown by selecting the Unlimited entry, found by comparing each
                // item's Tag text with the text of PlanViewRange.Unlimited.
                if (topElem.Equals(new ElementId(-1L)))
                {
                    TextBlock item = ComboBoxTop.Items.Cast<TextBlock>()
                        .Where(x => x.Tag.ToString().Equals(PlanViewRange.Unlimited.ToString())).FirstOrDefault();
                    ComboBoxTop.SelectedItem = item;
                }
                else if (topElem.Equals(PlanViewRange.LevelAbove))
                {
                    TextBlock item = ComboBoxTop.Items.Cast<TextBlock>()
                        .Where(x => x.Tag.ToString().Equals(PlanViewRange.LevelAbove.ToString())).FirstOrDefault();
                    ComboBoxTop.SelectedItem = item;
                }
                else
                {
                    // An id that still resolves to a Level is selected by matching its id text
                    // against the level items' Tags; any other id falls back to index 0, the
                    // lowest level.
                    if (GlobalVars.Doc.GetElement(topElem) is Level)
                    {
                        TextBlock item = ComboBoxTop.Items.Cast<TextBlock>()
                            .Where(x => x.Tag.ToString().Equals(topElem.ToString())).FirstOrDefault();
                        ComboBoxTop.SelectedItem = item;
                    }
                    else
                    {
                        try
                        {
                            ComboBoxTop.SelectedIndex = 0;
                        }
                        catch { }
                    }
                }
            }
            else
            {
                // Disagreeing plans get a "varies" item at index 0 with Tag "<null>". Selecting it
                // keeps it in the list, because ComboBox_SelectionChanged removes it only once
                // another item is chosen. CheckFieldsOnValidValues refuses to apply while it is
                // still selected.
                ComboBoxTop.Items.Insert(0, new TextBlock()
                {
                    Text = MLService.Translate("textVaries"),
                    Tag = "<null>",
                    Style = styleTextBlock
                });
                ComboBoxTop.SelectedIndex = 0;
            }

            // Offsets come in Revit internal units and are compared below with exact double
            // equality.
            double topValue = pvr.GetOffset(PlanViewPlane.TopClipPlane);

            bool isSameTopValue = ViewRangeSettings.ViewPlans.All(x =>
                x.GetViewRange().GetOffset(PlanViewPlane.TopClipPlane).Equals(topValue));

            // A shared offset is converted to display units and printed. A decimal comma is turned
            // into a point, so "1,2" becomes "1.2". The connector then reformats the text in the
            // document's length units.
            if (!isSameTopValue)
                TextBoxOffsetTop.Text = MLService.Translate("textVaries");
            else
                TextBoxOffsetTop.Text = connector.ChangeTextToExternalUnitFormat(ConvertFromInternalUnits(topValue)
                .ToString().Replace(",", "."), units, InternalUnitType.Length);

            //Fill CutPlane
            ElementId cutplaneElem = pvr.GetLevelId(PlanViewPlane.CutPlane);

            bool isSameValueCutPlane = ViewRangeSettings.ViewPlans.All(x =>
                x.GetViewRange().GetLevelId(PlanViewPlane.CutPlane).Equals(cutplaneElem));

            blocks = levels.Select(x => new TextBlock()
            {
                Text = x.Name,
                Tag = x.Id.ToString(),
                Style = styleTextBlock
            }).ToList();

            foreach (TextBlock block in blocks)
                ComboBoxCutPlane.Items.Add(block);

            // The cut plane list gets only the "Associated Level" extra entry; it has no Level
            // Above, Level Below or Unlimited items.
            tbAL = new TextBlock() { Text = "Associated Level", Tag = "Associated Level", Style = styleTextBlock };
            ComboBoxCutPlane.Items.Add(tbAL);

            if (isSameValueCutPlane)
            {
                if (cutplaneElem.Equals(new ElementId(-1L)))
                {
                    TextBlock item = ComboBoxCutPlane.Items.Cast<TextBlock>()
                        .Where(x => x.Tag.ToString().Equals(PlanViewRange.Unlimited.ToString())).FirstOrDefault();
                    ComboBoxCutPlane.SelectedItem = item;
                }
                else if (cutplaneElem.Equals(new ElementId(-4L)))
                {
                    TextBlock item = ComboBoxCutPlane.Items.Cast<TextBlock>()
                        .Where(x => x.Tag.ToString().Equals(PlanViewRange.LevelBelow.ToString())).FirstOrDefault();
                    ComboBoxCutPlane.SelectedItem = item;
                }
                else
                {
                    if (GlobalVars.Doc.GetElement(cutplaneElem) is Level)
                    {
                        TextBlock item = ComboBoxCutPlane.Items.Cast<TextBlock>()
                        .Where(x => x.Tag.ToString().Equals(cutplaneElem.ToString())).FirstOrDefault();
                        ComboBoxCutPlane.SelectedItem = item;
                    }
                    else
                    {
                        try
                        {
                            ComboBoxCutPlane.SelectedIndex = 0;
                        }
                        catch { }
                    }
                }
            }
            else
            {
                ComboBoxCutPlane.Items.Insert(0, new TextBlock()
                {
                    Text = MLService.Translate("textVaries"),
                    Tag = "<null>",
                    Style = styleTextBlock
                });
                ComboBoxCutPlane.SelectedIndex = 0;
            }

            double cutPlaneValue = ViewRangeSettings.ViewPlans.FirstOrDefault()
                .GetViewRange().GetOffset(PlanViewPlane.CutPlane);

            // Example: cut offsets of 4.0, 4.0 and 4.0 give true and the value is shown once; 4.0,
            // 4.0 and 5.0 give false and the box shows "varies".
            bool isSameCutPlaneValue = ViewRangeSettings.ViewPlans.All(x =>
                x.GetViewRange().GetOffset(PlanViewPlane.CutPlane).Equals(cutPlaneValue));

            if (!isSameCutPlaneValue)
                TextBoxOffsetCutPlane.Text = MLService.Translate("textVaries");
            else
                TextBoxOffsetCutPlane.Text = connector.ChangeTextToExternalUnitFormat(ConvertFromInternalUnits(cutPlaneValue)
                    .ToString().Replace(",", "."), units, InternalUnitType.Length);

            //Fill Bottom
            ElementId bottomElem = pvr.GetLevelId(PlanViewPlane.BottomClipPlane);

            bool isSameValueBottom = ViewRangeSettings.ViewPlans.All(x =>
                x.GetViewRange().GetLevelId(PlanViewPlane.BottomClipPlane).Equals(bottomElem));

            blocks = levels.Select(x => new TextBlock()
            {
                Text = x.Name,
                Tag = x.Id.ToString(),
                Style = styleTextBlock
            }).ToList();

            foreach (TextBlock block in blocks)
                ComboBoxBottom.Items.Add(block);

            // Bottom and view depth share the same extra entries: Level Below, Unlimited and
            // Associated Level.
            TextBlock tbLB = new TextBlock() { Text = "Level Below", Tag = PlanViewRange.LevelBelow, Style = styleTextBlock };
            ComboBoxBottom.Items.Add(tbLB);

            tbU = new TextBlock() { Text = "Unlimited", Tag = PlanViewRange.Unlimited, Style = styleTextBlock };
            ComboBoxBottom.Items.Add(tbU);

            tbAL = new TextBlock() { Text = "Associated Level", Tag = "Associated Level", Style = styleTextBlock };
            ComboBoxBottom.Items.Add(tbAL);

            if (isSameValueBottom)
            {
                // -1 selects Unlimited and -4 selects Level Below, both found by comparing Tag
                // text with the text of the matching PlanViewRange id.
                if (bottomElem.Equals(new ElementId(-1L)))
                {
                    TextBlock item = ComboBoxBottom.Items.Cast<TextBlock>()
                        .Where(x => x.Tag.ToString().Equals(PlanViewRange.Unlimited.ToString())).FirstOrDefault();
                    ComboBoxBottom.SelectedItem = item;
                }
                else if (bottomElem.Equals(new ElementId(-4L)))
                {
                    TextBlock item = ComboBoxBottom.Items.Cast<TextBlock>()
                        .Where(x => x.Tag.ToString().Equals(PlanViewRange.LevelBelow.ToString())).FirstOrDefault();
                    ComboBoxBottom.SelectedItem = item;
                }
                else
                {
                    if (GlobalVars.Doc.GetElement(bottomElem) is Level)
                    {
                        TextBlock item = ComboBoxBottom.Items.Cast<TextBlock>()
                            .Where(x => x.Tag.ToString().Equals(bottomElem.ToString())).FirstOrDefault();
                        ComboBoxBottom.SelectedItem = item;
                    }
                    else
                    {
                        try
                        {
                            ComboBoxBottom.SelectedIndex = 0;
                        }
                        catch { }
                    }
                }
            }
            else
            {
                ComboBoxBottom.Items.Insert(0, new TextBlock()
                {
                    Text = MLService.Translate("textVaries"),
                    Tag = "<null>",
                    Style = styleTextBlock
                });
                ComboBoxBottom.SelectedIndex = 0;
            }

            double bottomValue = ViewRangeSettings.ViewPlans.FirstOrDefault()
                .GetViewRange().GetOffset(PlanViewPlane.BottomClipPlane);

            bool isSameBottomValue = ViewRangeSettings.ViewPlans.All(x =>
                x.GetViewRange().GetOffset(PlanViewPlane.BottomClipPlane).Equals(bottomValue));

            if (!isSameBottomValue)
                TextBoxOffsetBottom.Text = MLService.Translate("textVaries");
            else
                TextBoxOffsetBottom.Text = connector.ChangeTextToExternalUnitFormat(ConvertFromInternalUnits(bottomValue)
                .ToString().Replace(",", "."), units, InternalUnitType.Length);

            //Fill ViewDepth
            ElementId viewDepthElem = pvr.GetLevelId(PlanViewPlane.ViewDepthPlane);

            bool isSameValueViewDepth = ViewRangeSettings.ViewPlans.All(x =>
                x.GetViewRange().GetLevelId(PlanViewPlane.ViewDepthPlane).Equals(viewDepthElem));

            blocks = levels.Select(x => new TextBlock()
            {
                Text = x.Name,
                Tag = x.Id.ToString(),
                Style = styleTextBlock
            }).ToList();

            foreach (TextBlock block in blocks)
                ComboBoxViewDepth.Items.Add(block);

            tbLB = new TextBlock() { Text = "Level Below", Tag = PlanViewRange.LevelBelow, Style = styleTextBlock };
            ComboBoxViewDepth.Items.Add(tbLB);

            tbU = new TextBlock() { Text = "Unlimited", Tag = PlanViewRange.Unlimited, Style = styleTextBlock };
            ComboBoxViewDepth.Items.Add(tbU);

            tbAL = new TextBlock() { Text = "Associated Level", Tag = "Associated Level", Style = styleTextBlock };
            ComboBoxViewDepth.Items.Add(tbAL);

            // Same selection rules as the bottom plane, applied to the view depth plane.
            if (isSameValueViewDepth)
            {
                if (viewDepthElem.Equals(new ElementId(-1L)))
                {
                    TextBlock item = ComboBoxViewDepth.Items.Cast<TextBlock>()
                        .Where(x => x.Tag.ToString().Equals(PlanViewRange.Unlimited.ToString())).FirstOrDefault();
                    ComboBoxViewDepth.SelectedItem = item;
                }
                else if (viewDepthElem.Equals(new ElementId(-4L)))
                {
                    TextBlock item = ComboBoxViewDepth.Items.Cast<TextBlock>()
                        .Where(x => x.Tag.ToString().Equals(PlanViewRange.LevelBelow.ToString())).FirstOrDefault();
                    ComboBoxViewDepth.SelectedItem = item;
                }
                else
                {
                    if (GlobalVars.Doc.GetElement(viewDepthElem) is Level)
                    {
                        TextBlock item = ComboBoxViewDepth.Items.Cast<TextBlock>()
                            .Where(x => x.Tag.ToString().Equals(viewDepthElem.ToString())).FirstOrDefault();
                        ComboBoxViewDepth.SelectedItem = item;
                    }
                    else
                    {
                        try
                        {
                            ComboBoxViewDepth.SelectedIndex = 0;
                        }
                        catch { }
                    }
                }
            }
            else
            {
                ComboBoxViewDepth.Items.Insert(0, new TextBlock()
                {
                    Text = MLService.Translate("textVaries"),
                    Tag = "<null>",
                    Style = styleTextBlock
                });
                ComboBoxViewDepth.SelectedIndex = 0;
            }

            double viewDepthValue = ViewRangeSettings.ViewPlans.FirstOrDefault()
                .GetViewRange().GetOffset(PlanViewPlane.ViewDepthPlane);

            bool isSameViewDepthValue = ViewRangeSettings.ViewPlans.All(x =>
                x.GetViewRange().GetOffset(PlanViewPlane.ViewDepthPlane).Equals(viewDepthValue));

            if (!isSameViewDepthValue)
                TextBoxOffsetViewDepth.Text = MLService.Translate("textVaries");
            else
                TextBoxOffsetViewDepth.Text = connector.ChangeTextToExternalUnitFormat(ConvertFromInternalUnits(viewDepthValue)
                .ToString().Replace(",", "."), units, InternalUnitType.Length);
        }

        /// <summary>
        /// Runs for every selection in the four level combo boxes, including those made while
        /// filling. It enables Apply and drops the "varies" placeholder once a real entry is
        /// chosen. It also disables the matching offset box when "Unlimited" is picked, so that
        /// plane's offset is neither validated nor set.
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            buttonApply.IsEnabled = true;

            ComboBox cb = (ComboBox)sender;

            // SelectedItem can be null when nothing is selected; nothing else happens then.
            TextBlock block = cb.SelectedItem as TextBlock;

            if (block != null)
            {
                // The placeholder is identified by its translated display text, not by its
                // "<null>" Tag.
                if (!block.Text.Equals(MLService.Translate("textVaries")))
                {
                    TextBlock itemVaries = cb.Items.Cast<TextBlock>().Where(
                        x => x.Text.Equals(MLService.Translate("textVaries"))).FirstOrDefault();
                    if (itemVaries != null)
                        cb.Items.Remove(itemVaries);
                }

                // The combo box's own Tag names its plane and must be set; a value other than the
                // four cases leaves all offset boxes unchanged.
                string cbName = cb.Tag.ToString();

                switch (cbName)
                {
                    case "Top":
                        // "Unlimited" is matched by display text, the untranslated label given to
                        // that entry during filling.
                        if (block.Text.Equals("Unlimited"))
                            TextBoxOffsetTop.IsEnabled = false;
                        else
                            TextBoxOffsetTop.IsEnabled = true;
                        break;

                    case "CutPlane":
                        if (block.Text.Equals("Unlimited"))
                            TextBoxOffsetCutPlane.IsEnabled = false;
                        else
                            TextBoxOffsetCutPlane.IsEnabled = true;
                        break;

                    case "Bottom":
                        if (block.Text.Equals("Unlimited"))
                            TextBoxOffsetBottom.IsEnabled = false;
                        else
                            TextBoxOffsetBottom.IsEnabled = true;
                        break;

                    case "ViewDepth":
                        if (block.Text.Equals("Unlimited"))
                            TextBoxOffsetViewDepth.IsEnabled = false;
                        else
                            TextBoxOffsetViewDepth.IsEnabled = true;
                        break;

                    default: break;
                }
            }
        }

        /// <summary>
        /// Parses an offset typed in the document's length format through the connector and returns
        /// it converted out of internal units, so the result is in display units. Unparsable text
        /// throws, and CheckFieldsOnValidValues uses that as its validity test.
        /// </summary>
        private double Evaluate(string expression, Document doc)
        {
            clOldConnector connector = new clOldConnector(doc);

            double evaluatedResult = 0;
            if (!connector.TryParse(expression, doc.GetUnits(), InternalUnitType.Length, ref evaluatedResult))
            {
                throw new Exception("Wrong data");
            }
            else
            {
                evaluatedResult = connector.ConvertFromInternalUnits(doc, evaluatedResult, InternalUnitType.Length);
                return evaluatedResult;
            }
        }

        /// <summary>
        /// Converts a length from Revit internal units to the document's display units through the
        /// connector.
        /// </summary>
        private double ConvertFromInternalUnits(double value)
        {
            clOldConnector connector = new clOldConnector(GlobalVars.Doc);
            return connector.ConvertFromInternalUnits(GlobalVars.Doc, value, InternalUnitType.Length);
        }

        /// <summary>
        /// Inverse of ConvertFromInternalUnits; ApplyChangesViewRange uses it to turn Evaluate's
        /// display-unit result back into internal units.
        /// </summary>
        private double ConvertToInternalUnits(double value)
        {
            clOldConnector connector = new clOldConnector(GlobalVars.Doc);
            return connector.ConvertToInternalUnits(GlobalVars.Doc, value, InternalUnitType.Length);
        }

        /// <summary>
        /// Closing raises the Closing event, so Window_Closing restores the parent window.
        /// </summary>
        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Keeps the window open. After validation the entries are stored, the external event is
        /// raised and CloseWindowRangeUI is set to false, and Apply is disabled until the next
        /// change. On invalid input a dialog has already been shown and the window is brought back
        /// to the front.
        /// </summary>
        private void ButtonApply_Click(object sender, RoutedEventArgs e)
        {
            if (CheckFieldsOnValidValues())
            {
                if (buttonApply != null)
                    buttonApply.IsEnabled = false;
                ApplyChangesViewRange();
                // Raise only queues the external event, whose handler Revit runs later, so the
                // flag set on the next line is already in place when that handler executes.
                ViewRangeSettings.ExternalEvent.Raise();
                ViewRangeSettings.CloseWindowRangeUI = false;
            }
            else
                this.Activate();
        }

        /// <summary>
        /// Same path as Apply, but it leaves the Apply button's state alone and sets
        /// CloseWindowRangeUI to true instead of false.
        /// </summary>
        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            if (CheckFieldsOnValidValues())
            {
                ApplyChangesViewRange();
                ViewRangeSettings.ExternalEvent.Raise();
                ViewRangeSettings.CloseWindowRangeUI = true;
            }
            else
                this.Activate();
        }

        /// <summary>
        /// Returns false at the first problem, after telling the user in a TaskDialog. Level
        /// choices are checked first, and a combo box still on "varies" blocks the apply. Then each
        /// enabled offset box must parse through Evaluate, while disabled boxes are skipped.
        /// Example: top on a level and cut plane on "varies" returns false at the cut plane check,
        /// without looking at any offset.
        /// </summary>
        private bool CheckFieldsOnValidValues()
        {
            TextBlock block = ComboBoxTop.SelectedItem as TextBlock;
            if (block != null)
            {
                if (block.Text.Equals(MLService.Translate("textVaries")))
                {
                    TaskDialog.Show(MLService.Translate("tdTitleEnvironment"), 
                        MLService.Translate("msgUnableToApplyValueVaries"));
                    return false;
                }
            }

            block = ComboBoxCutPlane.SelectedItem as TextBlock;
            if (block != null)
            {
                if (block.Text.Equals(MLService.Translate("textVaries")))
                {
                    TaskDialog.Show(MLService.Translate("tdTitleEnvironment"), 
                        MLService.Translate("msgUnableToApplyValueVaries"));
                    return false;
                }
            }

            block = ComboBoxBottom.SelectedItem as TextBlock;
            if (block != null)
            {
                if (block.Text.Equals(MLService.Translate("textVaries")))
                {
                    TaskDialog.Show(MLService.Translate("tdTitleEnvironment"),
                        MLService.Translate("msgUnableToApplyValueVaries"));
                    return false;
                }
            }

            block = ComboBoxViewDepth.SelectedItem as TextBlock;
            if (block != null)
            {
                if (block.Text.Equals(MLService.Translate("textVaries")))
                {
                    TaskDialog.Show(MLService.Translate("tdTitleEnvironment"), 
                        MLService.Translate("msgUnableToApplyValueVaries"));
                    return false;
                }
            }

            if (TextBoxOffsetTop.IsEnabled)
            {
                try
                {
                    // Only success matters here; the parsed value is discarded and computed again
                    // in ApplyChangesViewRange.
                    double res = Evaluate(TextBoxOffsetTop.Text, GlobalVars.Doc);
                }
                catch
                {
                    TaskDialog.Show(MLService.Translate("tdTitleEnvironment"),
                        MLService.Translate("msgViewRangeCannotBeSet"));
                    return false;
                }
            }

            if (TextBoxOffsetCutPlane.IsEnabled)
            {
                try
                {
                    double res = Evaluate(TextBoxOffsetCutPlane.Text, GlobalVars.Doc);
                }
                catch
                {
                    TaskDialog.Show(MLService.Translate("tdTitleEnvironment"),
                        MLService.Translate("msgViewRangeCannotBeSet"));
                    return false;
                }
            }

            if (TextBoxOffsetBottom.IsEnabled)
            {
                try
                {
                    double res = Evaluate(TextBoxOffsetBottom.Text, GlobalVars.Doc);
                }
                catch
                {
                    TaskDialog.Show(MLService.Translate("tdTitleEnvironment"), 
                        MLService.Translate("msgViewRangeCannotBeSet"));
                    return false;
                }
            }

            if (TextBoxOffsetViewDepth.IsEnabled)
            {
                try
                {
                    double res = Evaluate(TextBoxOffsetViewDepth.Text, GlobalVars.Doc);
                }
                catch
                {
                    TaskDialog.Show(MLService.Translate("tdTitleEnvironment"),
                        MLService.Translate("msgViewRangeCannotBeSet"));
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// On leaving an offset box, its text gets a point as decimal separator and is reformatted
        /// in document length units; text the connector cannot format is left as typed.
        /// </summary>
        private void TextBoxOffset_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox tb = (TextBox)sender;
            try
            {
                clOldConnector connector = new clOldConnector(GlobalVars.Doc);
                tb.Text = connector.ChangeTextToExternalUnitFormat(tb.Text.Replace(",", "."),
                    GlobalVars.Doc.GetUnits(), InternalUnitType.Length);
            }
            catch { }
        }

        /// <summary>
        /// Builds one ViewRangeManagement entry per plane and stores the four together in
        /// ViewRangeSettings.ListViewRange. The entries are in the order Top, Bottom, CutPlane,
        /// ViewDepth, the order ViewRangeSetter reads them in.
        /// </summary>
        public void ApplyChangesViewRange()
        {
            List<ViewRangeManagement> list = new List<ViewRangeManagement>();

            // One entry per selected plan, in ViewPlans order, with InvalidElementId for a plan
            // without a GenLevel, so index i lines up with plan i. The same list instance is
            // shared by all four entries.
            List<ElementId> associatedLevelsId = new List<ElementId>();

            foreach (ViewPlan viewPlan in ViewRangeControl.Entities.ViewRangeSettings.ViewPlans)
            {
                Level associatedViewLevel = viewPlan.GenLevel;
                if (associatedViewLevel != null)
                    associatedLevelsId.Add(associatedViewLevel.Id);
                else
                    associatedLevelsId.Add(ElementId.InvalidElementId);
            }

            // Needs a selection in each combo box, since the cast and the Tag access run on
            // SelectedItem. A level Tag parses as a long and becomes LevelId. The "Associated
            // Level" text fails to parse, so LevelId stays null and AssociatedLevel is set
            // instead.
            string topKey = ((TextBlock)ComboBoxTop.SelectedItem).Tag.ToString();

            ElementId topId = null;
            long topValue = 0;
            bool isId = long.TryParse(topKey, out topValue);
            if (isId)
                topId = new ElementId(topValue);

            double topOffset = 0;
            // Offset starts at 0 and is replaced only when the offset box is enabled and its text
            // evaluates.
            ViewRangeManagement vrmTop = new ViewRangeManagement()
            {
                Offset = topOffset,
                LevelId = topId,
                PlanViewPlane = PlanViewPlane.TopClipPlane,
                AssociatedLevels = associatedLevelsId
            };
            if (topKey.Equals("Associated Level"))
                vrmTop.AssociatedLevel = true;

            // SetOffset follows the box's enabled state, so a plane set to "Unlimited" keeps
            // SetOffset false and Offset 0.
            if (TextBoxOffsetTop.IsEnabled)
            {
                vrmTop.SetOffset = true;
                try
                {
                    // Evaluate yields display units, and converting back puts Offset in internal
                    // units, the same units GetOffset gave when the window was filled. A parse
                    // failure is swallowed, leaving Offset at 0; on the Apply and OK paths
                    // CheckFieldsOnValidValues has already rejected such text.
                    topOffset = ConvertToInternalUnits(
                        Evaluate(TextBoxOffsetTop.Text, GlobalVars.Doc));

                    vrmTop.Offset = topOffset;
                }
                catch { }
            }

            list.Add(vrmTop);

            string cutPlaneKey = ((TextBlock)ComboBoxCutPlane.SelectedItem).Tag.ToString();

            ElementId cutPlaneId = null;
            long cutPlaneValue = 0;
            isId = long.TryParse(cutPlaneKey, out cutPlaneValue);
            if (isId)
                cutPlaneId = new ElementId(cutPlaneValue);

            double cutPlaneOffset = 0;
            // The cut plane entry is built here but added to the list only after the bottom entry.
            ViewRangeManagement vrmCP = new ViewRangeManagement()
            {
                Offset = cutPlaneOffset,
                LevelId = cutPlaneId,
                PlanViewPlane = PlanViewPlane.CutPlane,
                AssociatedLevels = associatedLevelsId
            };
            if (cutPlaneKey.Equals("Associated Level"))
                vrmCP.AssociatedLevel = true;
            if (TextBoxOffsetCutPlane.IsEnabled)
            {
                vrmCP.SetOffset = true;
                try
                {
                    cutPlaneOffset = ConvertToInternalUnits(
                    Evaluate(TextBoxOffsetCutPlane.Text, GlobalVars.Doc));
                    vrmCP.Offset = cutPlaneOffset;
                }
                catch { }
            }

            string bottomKey = ((TextBlock)ComboBoxBottom.SelectedItem).Tag.ToString();

            ElementId bottomId = null;
            long bottomValue = 0;
            isId = long.TryParse(bottomKey, out bottomValue);
            if (isId)
                bottomId = new ElementId(bottomValue);

            double bottomOffset = 0;
            ViewRangeManagement vrmB = new ViewRangeManagement()
            {
                Offset = bottomOffset,
                LevelId = bottomId,
                PlanViewPlane = PlanViewPlane.BottomClipPlane,
                AssociatedLevels = associatedLevelsId
            };
            if (bottomKey.Equals("Associated Level"))
                vrmB.AssociatedLevel = true;
            if (TextBoxOffsetBottom.IsEnabled)
            {
                vrmB.SetOffset = true;
                try
                {
                    bottomOffset = ConvertToInternalUnits(
                    Evaluate(TextBoxOffsetBottom.Text, GlobalVars.Doc));
                    vrmB.Offset = bottomOffset;
                }
                catch { }
            }
            // Bottom goes in before the cut plane, giving the order stated in the summary.
            list.Add(vrmB);
            list.Add(vrmCP);

            string viewDepthKey = ((TextBlock)ComboBoxViewDepth.SelectedItem).Tag.ToString();

            ElementId viewDepthId = null;
            long viewDepthValue = 0;
            isId = long.TryParse(viewDepthKey, out viewDepthValue);
            if (isId)
                viewDepthId = new ElementId(viewDepthValue);

            double viewDepthOffset = 0;
            ViewRangeManagement vrmVD = new ViewRangeManagement()
            {
                Offset = viewDepthOffset,
                LevelId = viewDepthId,
                PlanViewPlane = PlanViewPlane.ViewDepthPlane,
                AssociatedLevels = associatedLevelsId
            };
            if (viewDepthKey.Equals("Associated Level"))
                vrmVD.AssociatedLevel = true;
            if (TextBoxOffsetViewDepth.IsEnabled)
            {
                vrmVD.SetOffset = true;
                try
                {
                    viewDepthOffset = ConvertToInternalUnits(
                    Evaluate(TextBoxOffsetViewDepth.Text, GlobalVars.Doc));
                    vrmVD.Offset = viewDepthOffset;
                }
                catch { }
            }
            list.Add(vrmVD);

            // Replaces any earlier list rather than appending to it.
            ViewRangeSettings.ListViewRange = list;
        }

        /// <summary>
        /// Undoes what the constructor did to the parent. The parent is re-enabled first in every
        /// case; errors from showing or activating it are ignored.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (WindowParent != null)
            {
                WindowParent.IsEnabled = true;
                try
                {
                    WindowParent.Show();
                    WindowParent.Activate();
                }
                catch { }
            }   
        }

        /// <summary>
        /// Any text edit enables Apply. buttonApply is checked for null because TextChanged can
        /// fire while InitializeComponent is still loading the XAML, before that field is
        /// connected.
        /// </summary>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (buttonApply != null)
                buttonApply.IsEnabled = true;
        }

        /// <summary>
        /// Opens the link with the shell's default handler and marks the event handled so WPF does
        /// not try to navigate itself; a failure to start the process is ignored.
        /// </summary>
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
            }
            catch { }
            e.Handled = true;
        }

        /// <summary>
        /// Toggles the sample group box according to the button's translated caption. Showing it
        /// widens the window from 430 to 965 and moves Left back by 535 (965 − 430), so the right
        /// edge stays put and the panel opens to the left. Hiding it reverses both changes.
        /// </summary>
        private void ButtonShowMoreInfo_Click(object sender, RoutedEventArgs e)
        {
            Button button = (Button)sender;

            if (button.Content.ToString().Equals(MLService.Translate("btnShow")))
            {
                button.Content = MLService.Translate("btnHide");
                GroupBoxSample.Visibility = Visibility.Visible;
                this.Width = 965;
                this.Left -= 535;
            }
            else
            {
                button.Content = MLService.Translate("btnShow");
                GroupBoxSample.Visibility = Visibility.Collapsed;
                this.Width = 430;
                this.Left += 535;
            }
        }
    }
}
