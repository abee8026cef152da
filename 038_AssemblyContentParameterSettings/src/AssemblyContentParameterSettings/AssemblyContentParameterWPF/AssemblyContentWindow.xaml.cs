/*
 * A WPF dialog inside Revit for building an ordered list of assembly parameters, choosing a
 * predefined or custom target parameter name, a tag family type and a cut-to-value flag, and then
 * writing these settings to the document. On load it either runs a fresh ParametersUploader job or
 * copies the parameters that ApplicationSettings carried over from a previous run, and SetUI then
 * restores the rows and selections from stored settings. Each parameter row is a Border holding a
 * StackPanel whose first child is a TextBox; the FamlParameter chosen for that row lives in the
 * TextBox's DataContext, and that is where SaveSelectedParameters and SaveCurrentState read it
 * back from. ApplicationSettings is the state shared with the rest of the add-in: BtnApply sets
 * CurrentState to CreateFamily before closing, and any other way of closing resets all settings.
 */
using System;
using Autodesk.Revit.UI;
using AssemblyContentParameterSettings.Common;
using System.Linq;
using System.Windows;
using System.Collections.Generic;
using System.Windows.Media.Animation;
using Autodesk.Revit.DB;
using AssemblyContentParameterSettings.MainBL;
using System.Windows.Controls;
using System.Runtime.InteropServices;
using System.Windows.Input;
using System.Windows.Media;
using MultiLan;
using AssemblyContentParameterSettings.ParametersBL;
using System.Reflection;
using Autodesk.Revit.UI.Events;
using AssemblyContentParameterSettings.Handlers;
using System.Threading;
using System.Windows.Data;
using Color = System.Windows.Media.Color;
using TextBox = System.Windows.Controls.TextBox;

namespace AssemblyContentParameterSettings.AssemblyContentParameterWPF
{
    /// <summary>
    /// Interaction logic for AssemblyContentWindow.xaml
    /// </summary>
    public partial class AssemblyContentWindow : Window, ICloseable
    {
        /// <summary>
        /// Document passed to every Main, StorageUtils and ParameterUtils call made by this window.
        /// </summary>
        private Document _doc = null;
        /// <summary>
        /// Tag types loaded in Window_Loaded; they back FamilyTypeBox and are searched by
        /// SetCurrentSelectedTag.
        /// </summary>
        private List<FamilySymb> _tags = null;
        /// <summary>
        /// Pool of parameters the rows can show. Row DataContexts point at its items, and its Count
        /// caps how many rows BtnAddParam_Click may create.
        /// </summary>
        private List<FamlParameter> _parameters = null;
        /// <summary>
        /// Options shown in ParameterTypeBox. SetParameterSections treats the last item as the
        /// custom-name entry.
        /// </summary>
        private List<TagItem> _predefParameters = null;
        /// <summary>
        /// True only for the first Loaded pass after the window is reopened to continue work;
        /// Window_Loaded clears it at the end.
        /// </summary>
        private bool _isСontinuationOfWork = false;
        /// <summary>
        /// Uploader shared with ParameterCustomizationForm; its AllParameters list is the source
        /// that _parameters is refreshed from.
        /// </summary>
        private ParametersUploader _uploader = null;


        /// <param name="isСontinuation">
        ///     Variable to determine if it's a next run 
        ///     after creating new Assembly Content family
        /// </param>
        public AssemblyContentWindow(UIDocument uidoc, Document doc, bool isСontinuation)
        {
            // Must run before anything else so the named XAML controls exist.
            this.InitializeComponent();
            _isСontinuationOfWork = isСontinuation;
            _doc = doc;

            string assName = Assembly.GetExecutingAssembly().GetName().Name;

            this.Icon = ResourceConfigurator.Icon;

            // Marks the window as the main request. Window_Closed keeps the settings only if
            // BtnApply has since switched this to CreateFamily.
            ApplicationSettings.CurrentState = RequestId.Main;
        }


        #region GETTERS AND SETTERS


        /// <summary>
        /// Returns the list reference itself, so callers see later replacements only by calling
        /// again.
        /// </summary>
        internal List<TagItem> GetParameterOptions()
        {
            return _predefParameters;
        }


        /// <summary>
        /// Replaces the option list. Controls already bound to the old list are not rebound here;
        /// Window_Loaded rebinds ParameterTypeBox right after calling this.
        /// </summary>
        internal void SetParameterOptions(List<TagItem> value)
        {
            _predefParameters = value;
        }

        #endregion

        #region HIDEWINDOWELEMENTS

        /// <summary>
        /// Win32 index that makes GetWindowLong and SetWindowLong read and write the window style.
        /// </summary>
        private const int GWL_STYLE = -16;
        private const int WS_MAXIMIZEBOX = 0x10000; //maximize button
        private const int WS_MINIMIZEBOX = 0x20000; //minimize button

        /// <summary>
        /// Win32 imports used to change the native style of this window's HWND.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hwnd, int index);

        [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
        private static extern int SetWindowLong(IntPtr hwnd, int index, int newStyle);

        /// <summary>
        /// Clears both caption-button bits from the style. Example: a style of 0x16CF0000 becomes
        /// 0x16CC0000, because 0x10000 and 0x20000 are removed.
        /// </summary>
        protected void HideMinimizeAndMaximizeButtons()
        {
            IntPtr hwnd = _hwndSource;
            // The handle stays zero until SourceInitialized has run, so a call made before then
            // does nothing.
            if (hwnd != IntPtr.Zero)
            {
                SetWindowLong(hwnd, GWL_STYLE, (GetWindowLong(hwnd, GWL_STYLE) & ~WS_MAXIMIZEBOX & ~WS_MINIMIZEBOX));
            }
        }

        /// <summary>
        /// Native window handle, captured in Window_SourceInitialized.
        /// </summary>
        private IntPtr _hwndSource;

        private void Window_SourceInitialized(object sender, EventArgs e)
        {
            // SourceInitialized is the earliest point at which a WPF window has an HWND, so the
            // style change can only be made here or later.
            _hwndSource = new System.Windows.Interop.WindowInteropHelper(this).Handle;
            HideMinimizeAndMaximizeButtons();
        }

        #endregion

        #region WINDOWHANDLERS

        /// <summary>
        /// Sets up data before the UI. The option list, the parameters, the unset-group visibility
        /// and the tags must all be ready before SetUI, which matches stored names against them.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            string addedParams = null;
            _parameters = new List<FamlParameter>();

            // Collapsed first; the real visibility is decided after the parameters are prepared.
            UnsetParametersGroup.Visibility = Visibility.Collapsed;

            // The option list has to exist before SetUI, because SetParameterSections looks up the
            // saved parameter name in it.
            this.SetParameterOptions(DefaultTagList.CreateDefaultTags());
            ParameterTypeBox.ItemsSource = this.GetParameterOptions();

            // Fresh run: make sure default settings exist, then let the uploader gather the
            // parameters.
            if (!_isСontinuationOfWork)
            {
                // Called before the uploader starts, so the job runs against a document that
                // already holds default settings.
                Main.SilentCreatingDefaultSettings(_doc);

                _uploader = new ParametersUploader(_doc, this);
                _uploader.StartJob();

                // _parameters now refers to the uploader's list object, so changes made through
                // either name are shared.
                _parameters = _uploader.AllParameters;
            }
            else
            {
                // parameters //
                addedParams = ApplicationSettings.LoadedFamilyName;

                // The loaded family name has already been copied into addedParams, so clearing it
                // here loses nothing for this pass.
                ApplicationSettings.ResetLoadedFamily();

                // Copies each carried-over parameter through the FamlParameter copy constructor.
                // Setting the source to null afterwards keeps a later run from reusing stale
                // values.
                ApplicationSettings.Parameters.ForEach(AddToParamGroup);
                ApplicationSettings.Parameters = null;

                // -- //

                if (_uploader == null)
                {
                    // In the continuation path the uploader is built without StartJob and is
                    // handed the copied list as its AllParameters.
                    _uploader = new ParametersUploader(_doc, this);

                    _uploader.AllParameters = _parameters;
                }
            }

            // buttons enabling //
            if (Main.CheckIfAssembliesWithoutParameterValueExist(_doc))
            {
                // The group is shown only while assemblies without a parameter value exist. Its
                // IsVisibleChanged handler also resizes the window.
                UnsetParametersGroup.Visibility = Visibility.Visible;
            }
            else
            {
                UnsetParametersGroup.Visibility = Visibility.Collapsed;
            }


            // tags //
            _tags = new List<FamilySymb>();
            // Replaces the empty list created just above with the tags found in the document.
            _tags = Main.GetAllAssemblyTags(_doc);

            FamilyTypeBox.ItemsSource = _tags;

            // -- //
            SetUI(_isСontinuationOfWork, addedParams);

            // Cleared so any later Loaded pass takes the fresh-run path.
            _isСontinuationOfWork = false;
        }

        /// <summary>
        /// Adds a copy, so edits to rows never reach the list held in ApplicationSettings.
        /// </summary>
        private void AddToParamGroup(FamlParameter parameter)
        {
            _parameters.Add(new FamlParameter(parameter));
        }

        /// <summary>
        /// Adds one parameter row by rebuilding the first row's Border, StackPanel, TextBox and
        /// Button with matching layout values.
        /// </summary>
        private void BtnAddParam_Click(object sender, RoutedEventArgs e)
        {
            // The rows live in a StackPanel that is the first item of ParameterRowsList; every row
            // handler goes through this same item.
            var sectionPanel = this.ParameterRowsList.Items[0] as StackPanel;

            // Example: with 5 available parameters and 5 rows already present, the click does
            // nothing.
            if (sectionPanel.Children.Count < _parameters.Count) // создаем лишь пока не достигнем предела
            {
                // создаем незаметную обертку для красоты
                var border = new Border();
                // The template is always row 0, which BtnRemoveParam_Click never removes.
                var sample = sectionPanel.Children[0] as Border;

                // копируем стиль из образца
                border.BorderBrush = sample.BorderBrush;
                border.BorderThickness = sample.BorderThickness;
                // A top margin of -2 pulls each new row up so its border overlaps the one above.
                border.Margin = new Thickness(0, -2, 0, 0);

                // создаем новый контрол
                StackPanel newSubPanel = new StackPanel();
                var sample2 = sample.Child as StackPanel;


                // копируем стиль из образца
                newSubPanel.Margin = sample2.Margin;
                newSubPanel.Orientation = sample2.Orientation;
                newSubPanel.Width = sample2.Width;
                newSubPanel.Height = sample2.Height;

                // создаем textBox              
                TextBox paramNameTextBox = new TextBox();
                TextBox sample_textBox = sample2.Children[0] as TextBox;
                BindingExpression binding_1 = sample_textBox.GetBindingExpression(TextBox.TextProperty);

                // Reuses the template's Binding, so the new box shows the same property path
                // against its own DataContext, which stays null until a parameter is chosen.
                paramNameTextBox.SetBinding(TextBox.TextProperty, binding_1.ParentBinding);

                paramNameTextBox.Height = sample_textBox.Height;
                paramNameTextBox.Width = sample_textBox.Width;
                paramNameTextBox.Margin = sample_textBox.Margin;
                paramNameTextBox.BorderThickness = sample_textBox.BorderThickness;
                paramNameTextBox.TextAlignment = sample_textBox.TextAlignment;
                paramNameTextBox.VerticalAlignment = sample_textBox.VerticalAlignment;
                paramNameTextBox.VerticalContentAlignment = sample_textBox.VerticalContentAlignment;

                // Wired like the template row so the same text checks apply.
                paramNameTextBox.LostFocus += ParamTextBox_LostFocus;

                // создаем button
                Button button = new Button();
                var sample_button = sample2.Children[1] as Button;
                button.Height = sample_button.Height;
                button.Width = sample_button.Width;
                button.Margin = sample_button.Margin;
                button.Content = sample_button.Content;
                button.Background = sample_button.Background;
                button.BorderBrush = sample_button.BorderBrush;
                button.FontSize = sample_button.FontSize;
                button.VerticalContentAlignment = sample_button.VerticalContentAlignment;
                button.HorizontalContentAlignment = sample_button.HorizontalContentAlignment;

                // The row button opens the parameter chooser for this row.
                button.Click += Parameter_Click;
                // добавляем их уже новому StackPanel
                newSubPanel.Children.Add(paramNameTextBox);
                newSubPanel.Children.Add(button);

                // вставляем в созданный обвертку
                border.Child = newSubPanel;

                // наконец добавляем непосредственно в sectionPanel
                sectionPanel.Children.Add(border);
            }
        }

        /// <summary>
        /// Removes the last row. Because removal stops at one row, row 0 is always there to serve
        /// as the template.
        /// </summary>
        private void BtnRemoveParam_Click(object sender, RoutedEventArgs e)
        {
            var sectionPanel = this.ParameterRowsList.Items[0] as StackPanel;

            if (sectionPanel.Children.Count > 1) // не дадим стереть самый первый параметр
            {
                sectionPanel.Children.RemoveAt(sectionPanel.Children.Count - 1);
            }
        }

        /// <summary>
        /// Saves the current state, carries the parameters over through ApplicationSettings and
        /// asks the application to create a family at the chosen path.
        /// </summary>
        private void BtnApply_Click(object sender, RoutedEventArgs e)
        {
            SaveFileSimplyfiedDialog dialog = new SaveFileSimplyfiedDialog();
            dialog.Owner = this;
            // GetValueOrDefault turns a null result (closed without a choice) into false, so
            // nothing happens then.
            if (dialog.ShowDialog().GetValueOrDefault())
            {
                // The dialog returns the chosen path through its Tag.
                ApplicationSettings.PathForFamily = dialog.Tag.ToString();

                if (!string.IsNullOrEmpty(ApplicationSettings.PathForFamily))
                {
                    ApplicationSettings.Parameters = new List<FamlParameter>();
                    // Each parameter is copied, so the carried list is independent of this
                    // window's objects.
                    _parameters.ForEach(param => ApplicationSettings.Parameters.Add(new FamlParameter(param)));
                    // Runs before CurrentState changes and before Close, while the controls still
                    // hold the user's choices.
                    SaveCurrentState();

                    ApplicationSettings.CurrentState = RequestId.CreateFamily;
                    // Asks for family creation without opening a form; the window then closes.
                    ApplicationFacade.MakeRequestWithoutForm(ApplicationSettings.CurrentState);

                    // CurrentState is already CreateFamily, so Window_Closed keeps the settings
                    // for the next run.
                    this.Close();
                }
            }
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Any close except the family-creation path discards all shared settings.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            if (ApplicationSettings.CurrentState != RequestId.CreateFamily)
            {
                ApplicationSettings.ResetAllSettings();
            }
        }

        /// <summary>
        /// The tag is saved first, then the parameters; if either step fails, nothing else happens
        /// and the window stays open.
        /// </summary>
        private void BtnUpdateParameters_Click(object sender, RoutedEventArgs e)
        {
            if (SaveSelectedAssemblyTag())
            {
                if (SaveSelectedParameters())
                {
                    if (!Common.ParameterUtils.CheckIfParameterExist(_doc))
                    {
                        // When the read-only parameter is missing, the user is asked whether to
                        // create it before assemblies are updated.
                        var dialog = new TaskDialog(Languages.CurrentLanguage.Dialog_Message_Caption_Header);

                        dialog.MainContent = Languages.CurrentLanguage.Dialog_Message_Caption_WithoutParameter;
                        dialog.AllowCancellation = true;
                        dialog.CommonButtons = TaskDialogCommonButtons.Yes | TaskDialogCommonButtons.No;


                        var result = dialog.Show();

                        // Only Yes creates the parameter and updates assemblies. No or cancel
                        // skips both, but the window still closes below.
                        if (result == TaskDialogResult.Yes)
                        {
                            Common.ParameterUtils.CreateReadOnlyParameter(_doc);
                            UpdateParamsOfExistingAssemblies();
                        }
                    }
                    else
                    {
                        UpdateParamsOfExistingAssemblies();
                    }

                    this.Close();
                }
            }
        }

        /// <summary>
        /// Like BtnUpdateParameters_Click but without saving the tag or asking: the parameter is
        /// created if missing, and the window stays open.
        /// </summary>
        private void UpdateWithoutClosingBtn_Click(object sender, RoutedEventArgs e)
        {
            if (SaveSelectedParameters())
            {
                if (!Common.ParameterUtils.CheckIfParameterExist(_doc))
                {
                    Common.ParameterUtils.CreateReadOnlyParameter(_doc);
                }

                UpdateParamsOfExistingAssemblies();
            }
        }

        /// <summary>
        /// Applies the saved settings only to assemblies that lack a value, then recomputes whether
        /// the unset group should still be shown.
        /// </summary>
        private void BtnApplyToNewAssemblies_Click(object sender, RoutedEventArgs e)
        {
            if (SaveSelectedParameters())
            {
                if (!Common.ParameterUtils.CheckIfParameterExist(_doc))
                {
                    Common.ParameterUtils.CreateReadOnlyParameter(_doc);
                }

                // The read-only parameter is guaranteed to exist by this point, because the check
                // above creates it when missing.
                Main.ApplyToNewAssembliesWithoutParameters(_doc);

                if (Main.CheckIfAssembliesWithoutParameterValueExist(_doc))
                {
                    UnsetParametersGroup.Visibility = Visibility.Visible;
                }
                else
                {
                    UnsetParametersGroup.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Shared by both update buttons so they run the same call.
        /// </summary>
        private void UpdateParamsOfExistingAssemblies()
        {
            Main.ApplyToExistingAssemblies(_doc);
        }

        /// <summary>
        /// Returns true only when a tag is selected and has been written through
        /// Main.UpdateAssemblyTagOption.
        /// </summary>
        private bool SaveSelectedAssemblyTag()
        {
            bool isComplete = false;

            FamilySymb tag = (FamilySymb)FamilyTypeBox.SelectedItem;

            bool isValid = false;

            // The flag is set when no tag is selected; the update below runs only while it stays
            // false.
            if (tag == null)
            {
                isValid = true;
                MessageBox.Show(Languages.CurrentLanguage.Warning_Message_AssemblyTagNotSelected,
                    Languages.CurrentLanguage.Warning_Message_Caption, MessageBoxButton.OK, MessageBoxImage.Warning);
            }

            if (!isValid)
            {
                Main.UpdateAssemblyTagOption(_doc, tag);
                isComplete = true;
            }

            return isComplete;
        }

        /// <summary>
        /// Checks the target name and rows, then writes them. It returns true only when every row
        /// has a parameter, the names are distinct and at least one row exists.
        /// </summary>
        private bool SaveSelectedParameters()
        {
            bool isComplete = false;

            // bool.ToString gives "True" or "False", and that text is what gets stored.
            string isItCutToValue = IsDefaultCheck.IsChecked.Value.ToString();
            bool isValid = false;

            TagItem selectedPredefParameter = ParameterTypeBox.SelectedItem as TagItem;

            // For a predefined option the option's own Name becomes the target parameter name.
            string parameterName = selectedPredefParameter.Name;

            if (selectedPredefParameter.IsCustom)
            {
                // For the custom option the typed name is used instead and must pass
                // NamingUtils.IsValidName; otherwise the flash animation below runs.
                parameterName = CustomNameBox.Text;
                if (!NamingUtils.IsValidName(parameterName))
                {
                    isValid = true;
                }
            }

            if (!isValid)
            {
                List<FamlParameter> currentParameters = new List<FamlParameter>();

                var sectionPanel = this.ParameterRowsList.Items[0] as StackPanel;

                bool hasErrors = false;

                // Rows are read in panel order, so the stored order matches what the user sees.
                foreach (var childElement in sectionPanel.Children)
                {
                    var _childElement = childElement as Border;
                    var stackPanel = _childElement.Child as StackPanel;
                    var parameterPanel = stackPanel.Children[0] as TextBox;

                    // A row has no DataContext if it was never assigned or if
                    // ParamTextBox_LostFocus cleared it.
                    if (parameterPanel.DataContext != null)
                    {
                        currentParameters.Add(parameterPanel.DataContext as FamlParameter);
                    }
                    else
                    {
                        hasErrors = true;
                        MessageBox.Show(Languages.CurrentLanguage.Warning_Message_Incorrect_Parameter, Languages.CurrentLanguage.Warning_Message_Caption,
                        MessageBoxButton.OK, MessageBoxImage.Warning);
                        // Stops at the first empty row, so only one warning is shown.
                        break;
                    }
                }

                if (!hasErrors)
                {
                    // Groups the rows by Name. Example: names A, B, A make 2 groups against 3
                    // rows, so the repeated-parameter warning is shown.
                    var distParams = currentParameters.GroupBy(param => param.Name).Select(param => param.First());

                    if (distParams.Count() != currentParameters.Count)
                    {
                        hasErrors = true;
                        MessageBox.Show(Languages.CurrentLanguage.Warning_Message_Repeated_Parameters, Languages.CurrentLanguage.Warning_Message_Caption,
                        MessageBoxButton.OK, MessageBoxImage.Warning);
                    }

                    if (!hasErrors)
                    {
                        // An empty row list fails without any message.
                        if (currentParameters.Count == 0)
                        {
                            hasErrors = true;
                        }

                        if (!hasErrors)
                        {
                            // Reached only when the name is valid and the rows are complete and
                            // distinct.
                            Main.UpdateAssemblyParameterAttributes(_doc, currentParameters, parameterName, isItCutToValue);
                            isComplete = true;
                        }

                    }
                }
            }
            else
            {
                Storyboard storyboard;
                // Discrete frames: the background jumps to REDCOLOR at 0.5 s and to GRAYCOLOR at 1
                // s, briefly flagging the invalid custom name.
                ColorAnimationUsingKeyFrames colorChange = new ColorAnimationUsingKeyFrames()
                {
                    KeyFrames = new ColorKeyFrameCollection
                    {
                        new DiscreteColorKeyFrame(
                            (Color)ColorConverter.ConvertFromString(Common.Constants.REDCOLOR),
                            KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.5))),
                        new DiscreteColorKeyFrame(
                            (Color)ColorConverter.ConvertFromString(Common.Constants.GRAYCOLOR),
                            KeyTime.FromTimeSpan(TimeSpan.FromSeconds(1)))
                    }
                };

                storyboard = new Storyboard();
                storyboard.Children.Add(colorChange);
                // Targets the custom-name box's Background, the one field that failed validation.
                Storyboard.SetTarget(storyboard, CustomNameBox);
                Storyboard.SetTargetProperty(
                    storyboard,
                    new PropertyPath(Control.BackgroundProperty));
                storyboard.Begin();
            }


            return isComplete;
        }


        /// <summary>
        /// Unlike SaveSelectedParameters this does no validation: empty rows become blank
        /// FamlParameter placeholders so row count and positions are preserved, and a missing tag
        /// becomes an empty FamilySymb.
        /// </summary>
        private void SaveCurrentState()
        {
            List<FamlParameter> parameters = new List<FamlParameter>();

            // Stored as "True" or "False", the same way SaveSelectedParameters stores it.
            string isItCutToValue = IsDefaultCheck.IsChecked.Value.ToString();
            TagItem selectedPredefParameter = ParameterTypeBox.SelectedItem as TagItem;
            string parameterName = selectedPredefParameter.Name;

            if (selectedPredefParameter.IsCustom)
            {
                // The custom name is stored even if it would fail NamingUtils.IsValidName.
                parameterName = CustomNameBox.Text;
            }

            // saving selected parameters
            var sectionPanel = this.ParameterRowsList.Items[0] as StackPanel;

            foreach (var childElement in sectionPanel.Children)
            {
                var _childElement = childElement as Border;
                var stackPanel = _childElement.Child as StackPanel;
                var parameterPanel = stackPanel.Children[0] as TextBox;

                if (parameterPanel.DataContext != null)
                {
                    parameters.Add(parameterPanel.DataContext as FamlParameter);
                }
                else
                {
                    parameters.Add(new FamlParameter());
                }
            }

            FamilySymb tag = (FamilySymb)FamilyTypeBox.SelectedItem;

            if (tag == null)
            {
                tag = new FamilySymb();
            }

            // saving to step
            if (parameters.Count > 0)
            {
                // Skipped only when there are no rows; since row 0 cannot be removed, at least one
                // row is normally present.
                Main.SaveCurrentState(_doc, parameters, parameterName, tag, isItCutToValue);
            }
        }

        /// <summary>
        /// Restores the rows, tag and cut flag either from saved settings (fresh run) or from the
        /// saved state written by SaveCurrentState (continuation).
        /// </summary>
        private void SetUI(bool isContinued, string addedParameterName)
        {
            List<string> selectedParameterRawValues = new List<string>();
            List<string> selectedParameterStepValues = null;
            string stepValues = null;
            string selectedParameterName = null;
            string tagFamilyName = null;
            string tagTypeName = null;
            string valueToCut = null;
            bool hasAnnotation = false;

            if (!isContinued)
            {
                // A fresh run gets the saved parameter names already split into a list.
                selectedParameterRawValues = Common.StorageUtils.GetCurrentAsmblContSettings(_doc, out selectedParameterName, out stepValues, out valueToCut);

                if (stepValues != null)
                {
                    // Step values are '|'-separated. Example: "a|b-c" becomes ["a", "b-c"].
                    selectedParameterStepValues = stepValues.Split('|').ToList();
                }

                if (Common.StorageUtils.GetCurrentAsmblTag(_doc, out tagFamilyName, out tagTypeName))
                {
                    hasAnnotation = true;
                }
            }
            else
            {
                // The continuation state returns the names as one '|'-joined string together with
                // the tag names.
                string rawValues = Common.StorageUtils.GetCurrentAsmblContSettingsState(_doc, out stepValues, out selectedParameterName, out tagFamilyName, out tagTypeName, out valueToCut);

                if (rawValues != null)
                {
                    selectedParameterRawValues = rawValues.Split('|').ToList();
                }

                if (stepValues != null)
                {
                    selectedParameterStepValues = stepValues.Split('|').ToList();
                }

                // A tag counts as saved only when both its family and type names came back.
                if (tagFamilyName != null && tagTypeName != null)
                {
                    hasAnnotation = true;
                }
            }

            // Rows are filled before the tag, and both depend on _parameters and _tags having been
            // set in Window_Loaded.
            SetParameterSections(selectedParameterRawValues, selectedParameterStepValues, selectedParameterName);

            SetCurrentSelectedTag(hasAnnotation, tagFamilyName, tagTypeName, addedParameterName);

            // сохранялась ли переменная
            if (valueToCut == Constants.TRUE)
            {
                // Checked only when the stored value equals Constants.TRUE; a null or any other
                // value leaves it unchecked.
                IsDefaultCheck.IsChecked = true;
            }
            else
            {
                IsDefaultCheck.IsChecked = false;
            }
        }

        /// <summary>
        /// Resizes the row panel to the number of saved names and gives each row the matching
        /// parameter from _parameters. It then selects the target parameter option, or falls back
        /// to the defaults.
        /// </summary>
        private void SetParameterSections(List<string> selectedParameterRawValues, List<string> selectedParameterStepValues, string selectedParameterName)
        {
            bool updated = false;
            // Changing sections to designed values
            if (_parameters != null && _parameters.Count > 0)
            {
                var sectionPanel = this.ParameterRowsList.Items[0] as StackPanel;
                bool isAdded = false;

                // A null or empty saved list leaves isAdded false, and the default rows are filled
                // below.
                if (selectedParameterRawValues != null)
                {
                    if (selectedParameterRawValues.Count > 0)
                    {
                        isAdded = true;

                        // One saved value removes the last row; more than two add Count - 2 rows.
                        // These adjustments reach the saved count when the panel starts with two
                        // rows, as the default branch below also assumes. Example: 4 saved values
                        // add 2 rows.
                        if (selectedParameterRawValues.Count == 1)
                        { // если задано лишь одно значение - отнимем его по максимому
                            sectionPanel.Children.RemoveAt(sectionPanel.Children.Count - 1);
                        }
                        else if (selectedParameterRawValues.Count > 2)
                        {
                            // вернем утерянные секции
                            for (int j = 0; j < selectedParameterRawValues.Count - 2; j++)
                            {
                                // создаем незаметную обертку для красоты
                                var border = new Border();
                                // Same row cloning as BtnAddParam_Click, from row 0 as the
                                // template.
                                var sample = sectionPanel.Children[0] as Border;

                                // копируем стиль из образца
                                border.BorderBrush = sample.BorderBrush;
                                border.BorderThickness = sample.BorderThickness;
                                border.Margin = new Thickness(0, -2, 0, 0);

                                // создаем новый контрол
                                StackPanel newSubPanel = new StackPanel();
                                var sample2 = sample.Child as StackPanel;


                                // копируем стиль из образца
                                newSubPanel.Margin = sample2.Margin;
                                newSubPanel.Orientation = sample2.Orientation;
                                newSubPanel.Width = sample2.Width;
                                newSubPanel.Height = sample2.Height;

                                // создаем textBox              
                                TextBox paramNameTextBox = new TextBox();
                                TextBox sample_textBox = sample2.Children[0] as TextBox;
                                BindingExpression binding_1 = sample_textBox.GetBindingExpression(TextBox.TextProperty);

                                paramNameTextBox.SetBinding(TextBox.TextProperty, binding_1.ParentBinding);

                                paramNameTextBox.Height = sample_textBox.Height;
                                paramNameTextBox.Width = sample_textBox.Width;
                                paramNameTextBox.Margin = sample_textBox.Margin;
                                paramNameTextBox.BorderThickness = sample_textBox.BorderThickness;
                                paramNameTextBox.TextAlignment = sample_textBox.TextAlignment;
                                paramNameTextBox.VerticalAlignment = sample_textBox.VerticalAlignment;
                                paramNameTextBox.VerticalContentAlignment = sample_textBox.VerticalContentAlignment;

                                paramNameTextBox.LostFocus += ParamTextBox_LostFocus;

                                // создаем button
                                Button button = new Button();
                                var sample_button = sample2.Children[1] as Button;
                                button.Height = sample_button.Height;
                                button.Width = sample_button.Width;
                                button.Margin = sample_button.Margin;
                                button.Content = sample_button.Content;
                                button.Background = sample_button.Background;
                                button.BorderBrush = sample_button.BorderBrush;
                                button.FontSize = sample_button.FontSize;
                                button.VerticalContentAlignment = sample_button.VerticalContentAlignment;
                                button.HorizontalContentAlignment = sample_button.HorizontalContentAlignment;

                                button.Click += Parameter_Click;
                                // добавляем их уже новому StackPanel
                                newSubPanel.Children.Add(paramNameTextBox);
                                newSubPanel.Children.Add(button);

                                // вставляем в созданный обвертку
                                border.Child = newSubPanel;

                                // наконец добавляем непосредственно в sectionPanel
                                sectionPanel.Children.Add(border);
                            }
                        }

                        // сформируем вывод
                        for (int i = 0; i < selectedParameterRawValues.Count; i++)
                        {
                            // Row i receives saved value i, so the rows follow the saved order.
                            var child = sectionPanel.Children[i] as Border;

                            updated = false;

                            // Step values are used only when there is one for every raw value;
                            // otherwise each row falls back to a lookup by raw name.
                            if (selectedParameterStepValues != null && selectedParameterStepValues.Count > 0)
                            {
                                if (selectedParameterStepValues.Count == selectedParameterRawValues.Count)
                                {
                                    string selectedName = selectedParameterRawValues[i];
                                    // Counts the '-'-separated parts. Example: "x-y" gives 2, so
                                    // the row is matched by the raw name.
                                    var numOfStr = selectedParameterStepValues[i].Split('-').Count();
                                    if (numOfStr > 1)
                                    {
                                        var savedParams = _parameters.Where(param => param.Name == selectedName).ToList();
                                        if (savedParams.Count > 0)
                                        {
                                            var stackPanel_inner = child.Child as StackPanel;
                                            var paramPanel = stackPanel_inner.Children[0] as TextBox;
                                            paramPanel.DataContext = savedParams.First();
                                            updated = true;
                                        }
                                    }
                                    else
                                    {
                                        // A single-part step equal to the localized
                                        // assembly-description label maps to the
                                        // DS_ASSEMBLY_DESCRIPTION_NAME parameter instead of the
                                        // raw name.
                                        if (selectedParameterStepValues[i] == Languages.CurrentLanguage.Dialog_Input_Message_Assembly_Tag_Description)
                                        {
                                            var savedParams = _parameters.Where(param => param.Name == FamlParameter.DS_ASSEMBLY_DESCRIPTION_NAME).ToList();
                                            if (savedParams.Count > 0)
                                            {
                                                var stackPanel_inner = child.Child as StackPanel;
                                                var paramPanel = stackPanel_inner.Children[0] as TextBox;
                                                paramPanel.DataContext = savedParams.First();
                                                updated = true;
                                            }
                                        }
                                    }
                                }
                            }

                            // Fallback lookup by raw name. If nothing matches, the row keeps no
                            // DataContext and SaveSelectedParameters will reject it.
                            if (!updated)
                            {
                                var savedParams = _parameters.Where(param => param.Name == selectedParameterRawValues[i]).ToList(); ;
                                if (savedParams.Count > 0)
                                {
                                    var stackPanel_inner = child.Child as StackPanel;
                                    var paramPanel = stackPanel_inner.Children[0] as TextBox;
                                    paramPanel.DataContext = savedParams.First();
                                    updated = true;
                                }
                            }
                        }
                    }
                }

                // With nothing saved, rows 0 and 1 show _parameters[0] and _parameters[2].
                if (!isAdded) // если нет сохраненных параметров - выводим первое и второе значение
                {
                    var selectedParamChild1 = _parameters[0];

                    var child1 = sectionPanel.Children[0] as Border;
                    var stackPanel_inner1 = child1.Child as StackPanel;
                    var paramPanel1 = stackPanel_inner1.Children[0] as TextBox;
                    paramPanel1.DataContext = selectedParamChild1;

                    var selectedParamChild2 = _parameters[2];

                    var child2 = sectionPanel.Children[1] as Border;
                    var stackPanel_inner2 = child2.Child as StackPanel;
                    var paramPanel2 = stackPanel_inner2.Children[0] as TextBox;
                    paramPanel2.DataContext = selectedParamChild2;
                }


                updated = false;
                // is user saved custom parameter or parameter with custom name?
                if (selectedParameterName != null)
                {
                    // Take(Count - 1) leaves out the last option, the custom entry. Example: with
                    // 5 options only the first 4 are searched.
                    var selParamName = this.GetParameterOptions()
                        .Take(this.GetParameterOptions().Count - 1)
                        .Where(item => item.Name == selectedParameterName).ToList();

                    if (selParamName.Count > 0)
                    {
                        ParameterTypeBox.SelectedItem = selParamName.First();
                        updated = true;
                    }
                    else
                    {
                        // seems to be custom parameter from DLL settings
                        ParameterTypeBox.SelectedItem = this.GetParameterOptions().Last();
                        // A name that matches no predefined option is shown as a custom name, with
                        // the custom entry selected.
                        CustomNameBox.Text = selectedParameterName;
                        updated = true;
                    }
                }

                if (!updated)
                {
                    // With no saved name, the first option is selected.
                    ParameterTypeBox.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// Picks the tag in priority order: the just-loaded family by family name only, then the
        /// saved tag by family and type name, then the first tag in the list.
        /// </summary>
        private void SetCurrentSelectedTag(bool hasSavedTag, string tagFamilyName, string tagTypeName, string loadedFamilyName)
        {
            bool isSelected = false;

            // The name of a family loaded on the previous run overrides the saved tag.
            if (loadedFamilyName != null &&
                loadedFamilyName != string.Empty)
            {
                if (_tags.Count > 0)
                {
                    var selectedTag = _tags.Where(item => item.FamilyName == loadedFamilyName).ToList();

                    if (selectedTag.Count > 0)
                    {
                        FamilyTypeBox.SelectedItem = selectedTag.First();
                        isSelected = true;
                    }
                }
            }

            // The saved tag is tried only when both names are non-empty and no loaded family
            // matched.
            if (!isSelected && hasSavedTag)
            {
                if (tagFamilyName != null &&
                tagTypeName != null &&
                tagFamilyName != string.Empty &&
                tagTypeName != string.Empty)
                {
                    if (_tags.Count > 0)
                    {
                        var selectedTag = _tags.Where(item => item.Name == tagTypeName &&
                        item.FamilyName == tagFamilyName).ToList();

                        if (selectedTag.Count > 0)
                        {
                            FamilyTypeBox.SelectedItem = selectedTag.First();
                            isSelected = true;
                        }
                    }
                }
            }

            if (!isSelected)
            {
                if (_tags.Count > 0)
                {
                    // If no tag exists, nothing is selected; SaveSelectedAssemblyTag then warns.
                    FamilyTypeBox.SelectedIndex = 0;
                }
            }

        }

        /// <summary>
        /// Обрабатывает TextBox завязанный на BIND-ING
        /// </summary>
        private void ParamTextBox_LostFocus(object sender = null, RoutedEventArgs e = null)
        {
            // для привязки по bind'ингу
            if (sender == null) return;

            // A TextBox sender is required because the handler works on the box's own text and
            // parent.
            var paramTextBox = sender as TextBox;
            if (paramTextBox == null) return;

            // если строка полностью пустая - убираем DataContext, чтобы проигнорировать при выводе
            if (paramTextBox.Text == string.Empty)
            {
                // Clearing the text unassigns the row. SaveSelectedParameters then rejects the
                // row, and SaveCurrentState stores a blank placeholder for it.
                paramTextBox.DataContext = null;
                return;
            }

            // если была нажата кнопка удаления - игнорируем
            if (IsFocusedOnDeleteButton(paramTextBox)) return;
            // The box's Parent is the row StackPanel, so focus on a button whose Parent is that
            // panel means focus moved to this row's own chooser button.
            var sectionPanel = (sender as Control).Parent;

            if (IsFocusedOnDeleteButton(sectionPanel))
                return;

            // Non-empty text that is left for anything other than the remove button or this row's
            // button is treated as an incorrect parameter.
            TaskDialog.Show(Languages.CurrentLanguage.Warning_Message_Caption, Languages.CurrentLanguage.Warning_Message_Incorrect_Parameter);

            // Queued on the dispatcher so the text is cleared after the current focus change has
            // finished.
            this.Dispatcher.BeginInvoke(new ThreadStart(() =>
            {
                paramTextBox.Text = string.Empty;
            }));
        }

        /// <summary>
        /// Opens the parameter chooser for the clicked row, then stores the chosen parameter in
        /// that row's TextBox.
        /// </summary>
        private void Parameter_Click(object sender, RoutedEventArgs e)
        {
            var button = e.Source as Button;
            // The clicked button and its TextBox share the same row StackPanel; the TextBox is
            // child 0.
            var sectionPanel = button.Parent as StackPanel;
            TextBox textBox = sectionPanel.Children[0] as TextBox;

            // The form works on the shared uploader, so its changes are read back from _uploader
            // once the modal dialog closes.
            var customParametersForm = new ParameterCustomizationForm(_doc, _uploader);
            customParametersForm.Owner = this;
            customParametersForm.ShowDialog();

            // Refreshes the pool, since the form may have changed the uploader's parameter list.
            _parameters = _uploader.AllParameters;
            _uploader.IsCustomParametersEnabled = customParametersForm.CustomParametersCheckBox.IsChecked.Value;
            // Stores a clone of the selected measure, so later edits to the form's item do not
            // reach the uploader.
            _uploader.SetSelectedMeasure((customParametersForm.FamilyComboBox.SelectedItem as SettingItem).Clone());

            if (customParametersForm.Tag as FamlParameter != null)
            {
                // Setting null first forces a DataContext change, so the binding refreshes even if
                // the form returned the same object.
                textBox.DataContext = null;
                textBox.DataContext = customParametersForm.Tag as FamlParameter;
            }

            // Focus goes back to the row's TextBox once the current input processing is done.
            this.Dispatcher.BeginInvoke(new ThreadStart(delegate
            {
                textBox.Focus();
            }));
        }

        /// <summary>
        /// True when nothing has focus, when the focused element is the remove button, or when it
        /// is a button whose Parent is the given element.
        /// </summary>
        private bool IsFocusedOnDeleteButton(DependencyObject dependencyObject)
        {
            var focused = FocusManager.GetFocusedElement(this);

            bool isComplete = focused == null || IsFocusedElementDeleteButton(focused) || IsFocusedElementCreate(focused, dependencyObject);

            return isComplete;
        }

        private bool IsFocusedElementDeleteButton(IInputElement focused)
        {
            // Matches the remove button by its control name "btnRemoveParam"; any non-button focus
            // gives false.
            bool isComplete = (focused as Button)?.Name.Equals("btnRemoveParam") ?? false;
            return isComplete;
        }

        private bool IsFocusedElementCreate(IInputElement focused, DependencyObject dependencyObject)
        {
            var btn = focused as Button;
            if (btn == null)
                return false;

            // True for a button placed directly inside the given element, such as a row's chooser
            // button.
            return (btn.Parent == dependencyObject);
        }

        /// <summary>
        /// Fixes the window height from the visibility of the sending GroupBox: 445 when it is
        /// collapsed, 560 when it is shown. Setting MinHeight and MaxHeight to the same value stops
        /// the user from resizing.
        /// </summary>
        private void AssemblyContentWindow_IsVisibleChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            GroupBox groupBox = sender as GroupBox;
            if (groupBox != null)
            {
                if (groupBox.Visibility == System.Windows.Visibility.Collapsed)
                {
                    this.Height = 445;
                    this.MaxHeight = 445;
                    this.MinHeight = 445;
                }
                else
                {
                    this.Height = 560;
                    this.MaxHeight = 560;
                    this.MinHeight = 560;
                }
            }
        }


        #endregion
    }
}
