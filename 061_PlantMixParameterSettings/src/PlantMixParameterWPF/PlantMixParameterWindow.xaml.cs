/*
 * Lets the user pick an ordered list of family parameters and a separator setting for a Revit
 * document, then either writes them to the assembly parameter attributes or hands them to a
 * family-creation request. Window_Loaded fills the parameter pool, either from a fresh
 * ParametersUploader run or from the list left in ApplicationSettings by btnBrowseForFamily_Click,
 * and fitGui then restores rows and separator from JSON kept in the document. Each parameter row
 * is a Border holding a StackPanel with a TextBox, whose DataContext is the chosen FamlParameter,
 * and a Button that opens the customization form. Operate reads the rows and separator back for
 * the OK path and SaveCurrentState does so for the browse path. The Closed handler clears the
 * shared ApplicationSettings unless a family creation is pending.
 */
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using MultiLan;
using Newtonsoft.Json;
using PlantMixParameterSettings.Common;
using PlantMixParameterSettings.Entities.JsonEntities;
using PlantMixParameterSettings.Handlers;
using PlantMixParameterSettings.MainBL;
using PlantMixParameterSettings.ParametersBL;
using PlantMixParameterSettings.PlantMixParameterWPF;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Color = System.Windows.Media.Color;
using ComboBox = System.Windows.Controls.ComboBox;
using Control = System.Windows.Controls.Control;
using TextBox = System.Windows.Controls.TextBox;
using View = Autodesk.Revit.DB.View;

namespace PlantMixParameterSettings.PlantMixParameterWPF
{
    public partial class PlantMixParameterWindow : Window, ICloseable
    {
        /// <summary>
        /// Revit document that every settings read and write in this window goes to.
        /// </summary>
        private Document doc = null;
        /// <summary>
        /// Assembly tags shown in TagsList, grouped by symbol family name in Window_Loaded.
        /// </summary>
        private List<FamilySymb> familySymbs = null;
        /// <summary>
        /// Pool of parameters the rows choose from; its size caps how many rows
        /// btnAddParameter_Click may create, and it is replaced after each run of the customization
        /// form.
        /// </summary>
        private List<FamlParameter> succesfulyForChosenCategoryParamsList = null;
        /// <summary>
        /// Separator options for ChoiceComboBox; fitGui treats the last entry as the custom one,
        /// whose value comes from CustomNameTextBox.
        /// </summary>
        private List<ColumnEntry> settingNames = null;
        /// <summary>
        /// True while the window loads as a continuation after a family-creation request;
        /// Window_Loaded clears it once fitGui has run, so it affects only that load.
        /// </summary>
        private bool isForInit = false;

        private IntPtr pt;

        [DllImport("user32.dll")]
        static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        static extern int SetWindowLong(IntPtr hWnd, int nIndex, int value);

        /// <summary>
        /// Shared with each ParameterCustomizationForm opened from a row, so parameters changed
        /// there appear in AllParameters afterwards.
        /// </summary>
        private ParametersUploader parametersUploader = null;

        /// <summary>
        /// Only stores the document and the continuation flag and marks the state as Main; all data
        /// loading is left to Window_Loaded.
        /// </summary>
        public PlantMixParameterWindow(UIDocument uidoc, Document doc, bool isСontinuation)
        {
            InitializeComponent();
            isForInit = isСontinuation;
            this.doc = doc;
            string assemblyTitle = Assembly.GetExecutingAssembly().GetName().Name;
            this.Icon = (ImageSource)ResourceConfigurator.Icon;
            // With Main as the state, closing without raising a request falls into the reset
            // branch of PlantMixParameterWindow_Closed.
            ApplicationSettings.CurrentState = RequestId.Main;
        }

        internal List<ColumnEntry> GetParameterOptions()
        {
            return settingNames;
        }

        internal void SetParameterOptions(List<ColumnEntry> options)
        {
            settingNames = options;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            string familyName = null;
            // Options must be set before fitGui runs, because fitGui searches them for the saved
            // separator.
            SetParameterOptions(DefaultEntries.GetDefaultEntries());
            ChoiceComboBox.ItemsSource = GetParameterOptions();
            succesfulyForChosenCategoryParamsList = new List<FamlParameter>();
            if (!isForInit)
            {
                // Runs before fitGui reads the stored JSON from the document.
                Main.SilentCreatingDefaultSettings(doc);
                parametersUploader = new ParametersUploader(doc, this);
                parametersUploader.StartJob();
                succesfulyForChosenCategoryParamsList = parametersUploader.AllParameters;
            }
            else
            {
                // Continuation: the family name and parameter list come from ApplicationSettings,
                // where btnBrowseForFamily_Click left them, and both are cleared after being read.
                familyName = ApplicationSettings.LoadedFamilyName;
                ApplicationSettings.ResetLoadedFamily();
                // Each stored parameter is wrapped in a new FamlParameter built from it.
                ApplicationSettings.Parameters.ForEach(ob => succesfulyForChosenCategoryParamsList.Add(new FamlParameter(ob)));
                ApplicationSettings.Parameters = null;
                // On a first load the uploader does not exist yet, so it is created without
                // StartJob and given the restored list instead of collecting parameters again.
                if (parametersUploader == null)
                {
                    parametersUploader = new ParametersUploader(doc, this);
                    parametersUploader.AllParameters = succesfulyForChosenCategoryParamsList;
                }
            }
            familySymbs = new List<FamilySymb>();
            // Replaces the empty list created on the line above.
            familySymbs = Main.GetAllAssemblyTags(doc);
            TagsList.ItemsSource = familySymbs;
            // Grouping is applied to the default view of the same list bound to TagsList, so the
            // list shows one group per value of _symbolFamilyName.
            ICollectionView view = CollectionViewSource.GetDefaultView(familySymbs);
            if (view != null && view.CanGroup == true)
            {
                view.GroupDescriptions.Clear();
                view.GroupDescriptions.Add(new PropertyGroupDescription("_symbolFamilyName"));
            }
            fitGui(isForInit, familyName);
            // Cleared so the continuation path applies only to this load.
            isForInit = false;
        }
        /// <summary>
        /// Adds one row by copying sizes, margins, brushes and content from the first row and
        /// wiring the same handlers.
        /// </summary>
        private void btnAddParameter_Click(object sender, RoutedEventArgs e)
        {
            StackPanel mainStackPanel = ParameterRows.Items[0] as StackPanel;
            // Rows never outnumber available parameters; for example with 3 parameters and 3 rows
            // a click adds nothing.
            if (mainStackPanel.Children.Count < succesfulyForChosenCategoryParamsList.Count)
            {
                Border fullBorder = new Border();
                Border currentBorder = mainStackPanel.Children[0] as Border;
                
                fullBorder.BorderBrush = currentBorder.BorderBrush;
                fullBorder.BorderThickness = currentBorder.BorderThickness;
                // The negative top margin makes the new border overlap the one above by two units,
                // so adjacent rows share one edge.
                fullBorder.Margin = new Thickness(0, -2, 0, 0);

                StackPanel fullStackPanel = new StackPanel();
                StackPanel currentStackPanel = currentBorder.Child as StackPanel;
                fullStackPanel.Margin = currentStackPanel.Margin;
                fullStackPanel.Orientation = currentStackPanel.Orientation;
                fullStackPanel.Width = currentStackPanel.Width;
                fullStackPanel.Height = currentStackPanel.Height;

                TextBox newNewParamPanel = new TextBox();
                TextBox currentTextBox = currentStackPanel.Children[0] as TextBox;
                var bindingExpression = currentTextBox.GetBindingExpression(TextBox.TextProperty);
                // The parent binding is reused, so the new text box shows the Name of whatever
                // FamlParameter is later set as its DataContext.
                newNewParamPanel.SetBinding(TextBox.TextProperty, bindingExpression.ParentBinding);
                newNewParamPanel.Height = currentTextBox.Height;
                newNewParamPanel.Width = currentTextBox.Width;
                newNewParamPanel.Margin = currentTextBox.Margin;
                newNewParamPanel.BorderThickness = currentTextBox.BorderThickness;
                newNewParamPanel.TextAlignment = currentTextBox.TextAlignment;
                newNewParamPanel.VerticalAlignment = currentTextBox.VerticalAlignment;
                newNewParamPanel.VerticalContentAlignment = currentTextBox.VerticalContentAlignment;
                // Wires the focus check; the button below gets the customization handler, which
                // finds this text box as Children[0] of the button's parent.
                newNewParamPanel.LostFocus += txtSelectParameter_LostFocus;

                Button btnForNewPanel = new Button();
                Button currentButton = currentStackPanel.Children[1] as Button;
                btnForNewPanel.Height = currentButton.Height;
                btnForNewPanel.Width = currentButton.Width;
                btnForNewPanel.Margin = currentButton.Margin;
                btnForNewPanel.Content = currentButton.Content;
                btnForNewPanel.Background = currentButton.Background;
                btnForNewPanel.BorderBrush = currentButton.BorderBrush;
                btnForNewPanel.FontSize = currentButton.FontSize;
                btnForNewPanel.VerticalContentAlignment = currentButton.VerticalContentAlignment;
                btnForNewPanel.HorizontalContentAlignment = currentButton.HorizontalContentAlignment;
                btnForNewPanel.Click += new RoutedEventHandler(btnSetParameterValues_Click);

                // Order matters: the text box must be child 0 and the button child 1, since
                // Operate, SaveCurrentState, fitGui and btnSetParameterValues_Click all index a
                // row that way.
                fullStackPanel.Children.Add(newNewParamPanel);
                fullStackPanel.Children.Add(btnForNewPanel);
                fullBorder.Child = fullStackPanel;
                mainStackPanel.Children.Add(fullBorder);
            }
        }

        private void btnRemoveParameter_Click(object sender, RoutedEventArgs e)
        {
            StackPanel mainStackPanel = ParameterRows.Items[0] as StackPanel;
            // The last row is removed, but one row is always kept.
            if (mainStackPanel.Children.Count > 1) mainStackPanel.Children.RemoveAt(mainStackPanel.Children.Count - 1);
        }

        /// <summary>
        /// On confirmation with a non-empty path, the pool is handed to ApplicationSettings, the
        /// row state is saved to the document and a CreateFamily request is raised before the
        /// window closes.
        /// </summary>
        private void btnBrowseForFamily_Click(object sender, RoutedEventArgs e)
        {
            SaveFileSimplyfiedDialog dialog = new SaveFileSimplyfiedDialog(doc);
            dialog.Owner = this;
            bool? res = dialog.ShowDialog();
            if (res == true)
            {
                ApplicationSettings.PathForFamily = dialog.Tag.ToString();
                ApplicationSettings.TemplateFileName = dialog.SelectedTemplateFileName;
                if (!string.IsNullOrEmpty(ApplicationSettings.PathForFamily))
                {
                    ApplicationSettings.Parameters = new List<FamlParameter>();
                    // The list is new but holds the same FamlParameter objects as the pool.
                    succesfulyForChosenCategoryParamsList.ForEach(ob => ApplicationSettings.Parameters.Add(ob));
                    SaveCurrentState();
                    // Setting CreateFamily before Close keeps PlantMixParameterWindow_Closed from
                    // resetting the settings just stored for the request.
                    ApplicationSettings.CurrentState = RequestId.CreateFamily;
                    ApplicationFacade.MakeRequestWithoutForm(ApplicationSettings.CurrentState);
                    this.Close();
                }
            }
        }
        private void Btncncl_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void PlantMixParameterWindow_Closed(object sender, EventArgs e)
        {
            // Clears all shared settings on every close except the one that follows a
            // family-creation request.
            if (!(ApplicationSettings.CurrentState == RequestId.CreateFamily))
                ApplicationSettings.ResetAllSettings();
        }

        private void BtnOkayy_Click(object sender, RoutedEventArgs e)
        {
            // The window stays open when Operate returns false, so the user can correct the rows
            // or the separator.
            bool isOperationExected = Operate();
            if (isOperationExected)
            {
                ApplyToTypesWithParameterValue();
                this.Close();
            }
        }

        private void ApplyToTypesWithParameterValue()
        {
            Main.ApplyToTypesWithParameterValue(doc);
        }

        /// <summary>
        /// Validates the separator and the rows and, only if everything passes, writes them through
        /// Main.UpdateAssemblyParameterAttributes; true is returned only in that case.
        /// </summary>
        private bool Operate()
        {
            bool errorOccured = false;
            bool success = false;
            string currentValue = null;
            bool failure = false;
            ColumnEntry chosenSetting = ChoiceComboBox.SelectedItem as ColumnEntry;
            // A preset option's Name is the separator value; the custom option takes the text box
            // value instead, and that value must pass NamingUtils.IsValidName.
            currentValue = chosenSetting.Name;
            if (chosenSetting.IsCustom)
            {
                currentValue = CustomNameTextBox.Text;
                if (!NamingUtils.IsValidName(currentValue))
                {
                    failure = true;
                }
            }
            if (!failure)
            {
                List<FamlParameter> famlParams = new List<FamlParameter>();
                StackPanel mainStackPanel = ParameterRows.Items[0] as StackPanel;
                errorOccured = false;
                // Rows are read top to bottom, so famlParams keeps the displayed order; the first
                // row with no chosen parameter stops the loop with a warning.
                foreach (Border fullBorder in mainStackPanel.Children)
                {
                    StackPanel fullStackPanel = fullBorder.Child as StackPanel;
                    TextBox txtChosenParameter = fullStackPanel.Children[0] as TextBox;
                    if (txtChosenParameter.DataContext != null)
                    {
                        famlParams.Add(txtChosenParameter.DataContext as FamlParameter);
                    }
                    else
                    {
                        errorOccured = true;
                        MessageBox.Show(Localizer.GetLocalizedText("empty parameters in list message"), Localizer.GetLocalizedText("error message"), MessageBoxButton.OK, MessageBoxImage.Warning);
                        break;
                    }
                }
                if (!errorOccured)
                {
                    // Duplicates are detected by Name text, not by reference, so two different
                    // parameters with the same Name also count as a repeat.
                    var valids = famlParams.GroupBy(a => a.Name).Select(g => g.First());
                    if (valids.Count() != famlParams.Count)
                    {
                        errorOccured = true;
                        MessageBox.Show(Localizer.GetLocalizedText("one parameter is of two message"), Localizer.GetLocalizedText("error message"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                    if (!errorOccured)
                    {
                        // An empty list fails without a message.
                        if (!(famlParams.Any()))
                        {
                            errorOccured = true;
                        }
                        if (!errorOccured)
                        {
                            // Receives the parameters in row order together with the separator
                            // chosen above.
                            Main.UpdateAssemblyParameterAttributes(doc, famlParams, currentValue);
                            success = true;
                        }
                    }
                }
            }
            else
            {
                // Invalid custom name: the text box background turns Tomato at 0.5 s and White
                // again at 1 s, and false is returned without reading the rows.
                Storyboard storyboard = new Storyboard();
                ColorAnimationUsingKeyFrames animation = new ColorAnimationUsingKeyFrames()
                {
                    KeyFrames = new ColorKeyFrameCollection
                        {
                        new DiscreteColorKeyFrame( (Color)ColorConverter.ConvertFromString("Tomato"),
                            KeyTime.FromTimeSpan(TimeSpan.FromSeconds(.5))),
                        new DiscreteColorKeyFrame((Color)ColorConverter.ConvertFromString("White"),
                            KeyTime.FromTimeSpan(TimeSpan.FromSeconds(1)))
                        }
                };

                storyboard.Children.Add(animation);
                Storyboard.SetTarget(storyboard, CustomNameTextBox);
                Storyboard.SetTargetProperty(storyboard, new PropertyPath("Background.Color"));
                storyboard.Begin();
            }
            return success;
        }

        /// <summary>
        /// Unlike Operate it performs no checks and stores the current rows and separator through
        /// Main.SaveCurrentState.
        /// </summary>
        private void SaveCurrentState()
        {
            ColumnEntry chosenSetting = ChoiceComboBox.SelectedItem as ColumnEntry;
            string currentValue = chosenSetting.Name;
            // The custom text is taken as it is, even if it would fail NamingUtils.IsValidName.
            if (chosenSetting.IsCustom)
            {
                currentValue = CustomNameTextBox.Text;
            }
            List<FamlParameter> famlParams = new List<FamlParameter>();
            StackPanel mainStackPanel = ParameterRows.Items[0] as StackPanel;
            foreach (Border fullBorder in mainStackPanel.Children)
            {
                StackPanel fullStackPanel = fullBorder.Child as StackPanel;
                TextBox txtChosenParameter = fullStackPanel.Children[0] as TextBox;
                if (txtChosenParameter.DataContext != null)
                {
                    famlParams.Add(txtChosenParameter.DataContext as FamlParameter);
                }
                else
                {
                    // An empty row becomes a blank FamlParameter, so the saved list keeps one
                    // entry per row in the same positions.
                    famlParams.Add(new FamlParameter());
                }
            }
            if (famlParams.Any())
            {
                Main.SaveCurrentState(doc, famlParams, currentValue);
            }
        }

        /// <summary>
        /// Picks where the saved layout comes from: on a fresh start the PlantMixParameter JSON in
        /// the document, on a continuation the JsonCurrentStateForEditTag JSON; either yields
        /// attributes, types and separator for the other overload.
        /// </summary>
        private void fitGui(bool isForInit, string loadedFamilyName)
        {
            List<string> attributes = new List<string>();
            string separator = null;
            List<string> types = null;
            if (!isForInit)
            {
                string jsonTag = StorageUtils.GetFromDocument(doc, GlobalParameters.PlantMixParameter);
                JsonPlantingMixParameter plantingMixnearJson = JsonConvert.DeserializeObject
                    <JsonPlantingMixParameter>(jsonTag);
                string jsonUniqueMixIdTag = StorageUtils.GetFromDocument(doc, GlobalParameters.PlUniqueMixIdParameter);
                // Any of the three values may arrive null; the overload checks each before use.
                attributes = plantingMixnearJson.Attributes;
                types = plantingMixnearJson.Types;
                separator = plantingMixnearJson.Separator;
            }
            else
            {
                string jsonCurrentStateForEditTag = StorageUtils.GetFromDocument(doc, GlobalParameters.JsonCurrentStateForEditTag);
                JsonCurrentStateForEditTag currentStateForEditJson = JsonConvert.DeserializeObject
                    <JsonCurrentStateForEditTag>(jsonCurrentStateForEditTag);
                attributes = currentStateForEditJson.Attributes;
                types = currentStateForEditJson.Types;
                separator = currentStateForEditJson.Separator;

            }
            fitGui(attributes, types, separator);
        }

        /// <summary>
        /// Rebuilds the rows from saved parameter names and their kind labels, then selects the
        /// separator option.
        /// </summary>
        private void fitGui(List<string> attributes, List<string> types, string separator)
        {
            // With no parameters available the rows are left untouched and the first option is
            // preselected.
            if (!succesfulyForChosenCategoryParamsList.Any())
            {
                ChoiceComboBox.SelectedIndex = 0;
            }
            else
            {
                StackPanel mainStackPanel = ParameterRows.Items[0] as StackPanel;
                bool gui_fitted = false;
                if (attributes != null)
                {
                    if (attributes.Any()) //если как-таки записывался
                    {
                        gui_fitted = true;
                        // The row count is brought to attributes.Count: one saved name removes the
                        // last row and more than two add Count - 2 copies, which gives the right
                        // count only when the panel starts with two rows.
                        if (attributes.Count == 1)
                        {
                            mainStackPanel.Children.RemoveAt(mainStackPanel.Children.Count - 1);
                        }
                        else if (attributes.Count > 2)
                        {
                            // Copies are built as in btnAddParameter_Click, but without its cap on
                            // the pool size.
                            for (int i = 0; i < attributes.Count - 2; i++)
                            {
                                Border fullBorder = new Border();
                                Border currentBorder = mainStackPanel.Children[0] as Border;

                                fullBorder.BorderBrush = currentBorder.BorderBrush;
                                fullBorder.BorderThickness = currentBorder.BorderThickness;
                                fullBorder.Margin = new Thickness(0, -2, 0, 0);

                                StackPanel fullStackPanel = new StackPanel();
                                StackPanel currentStackPanel = currentBorder.Child as StackPanel;
                                fullStackPanel.Margin = currentStackPanel.Margin;
                                fullStackPanel.Orientation = currentStackPanel.Orientation;
                                fullStackPanel.Width = currentStackPanel.Width;
                                fullStackPanel.Height = currentStackPanel.Height;

                                TextBox newNewParamPanel = new TextBox();
                                TextBox currentTextBox = currentStackPanel.Children[0] as TextBox;
                                var bindingExpression = currentTextBox.GetBindingExpression(TextBox.TextProperty);
                                newNewParamPanel.SetBinding(TextBox.TextProperty, bindingExpression.ParentBinding);
                                newNewParamPanel.Height = currentTextBox.Height;
                                newNewParamPanel.Width = currentTextBox.Width;
                                newNewParamPanel.Margin = currentTextBox.Margin;
                                newNewParamPanel.BorderThickness = currentTextBox.BorderThickness;
                                newNewParamPanel.TextAlignment = currentTextBox.TextAlignment;
                                newNewParamPanel.VerticalAlignment = currentTextBox.VerticalAlignment;
                                newNewParamPanel.VerticalContentAlignment = currentTextBox.VerticalContentAlignment;
                                newNewParamPanel.LostFocus += txtSelectParameter_LostFocus;

                                Button btnForNewPanel = new Button();
                                Button currentButton = currentStackPanel.Children[1] as Button;
                                btnForNewPanel.Height = currentButton.Height;
                                btnForNewPanel.Width = currentButton.Width;
                                btnForNewPanel.Margin = currentButton.Margin;
                                btnForNewPanel.Content = currentButton.Content;
                                btnForNewPanel.Background = currentButton.Background;
                                btnForNewPanel.BorderBrush = currentButton.BorderBrush;
                                btnForNewPanel.FontSize = currentButton.FontSize;
                                btnForNewPanel.VerticalContentAlignment = currentButton.VerticalContentAlignment;
                                btnForNewPanel.HorizontalContentAlignment = currentButton.HorizontalContentAlignment;
                                btnForNewPanel.Click += new RoutedEventHandler(btnSetParameterValues_Click);

                                fullStackPanel.Children.Add(newNewParamPanel);
                                fullStackPanel.Children.Add(btnForNewPanel);
                                fullBorder.Child = fullStackPanel;
                                mainStackPanel.Children.Add(fullBorder);
                            }
                        }
                        // Each saved name is matched to a pool parameter by kind, and the kind is
                        // used only when types has one entry per attribute. A kind whose
                        // Split('-') yields more than one part searches parameters whose
                        // GlobalType is neither Type nor Instance, and a kind equal to
                        // GlobalTexts.Type searches type parameters.
                        for (int index = 0; index < attributes.Count; index++)
                        {
                            bool correctValue = false;

                            if (types != null && types.Any())
                            {
                                if (types.Count == attributes.Count)
                                {
                                    if (types[index].Split('-').Count() > 1)
                                    {
                                        // When several pool parameters share the name, the first
                                        // match wins.
                                        var namedOnly = succesfulyForChosenCategoryParamsList.Where(x => x.GlobalType.ToString() != GlobalTexts.Type && x.GlobalType.ToString() != GlobalTexts.Instance).Where(y => y.Name == attributes[index]).ToList();
                                        if (namedOnly.Any())
                                        {
                                            Border fullBorder = mainStackPanel.Children[index] as Border;
                                            StackPanel fullStackPAnel = fullBorder.Child as StackPanel;
                                            TextBox txtChosenParameter = fullStackPAnel.Children[0] as TextBox;
                                            txtChosenParameter.DataContext = namedOnly.First();
                                            correctValue = true;
                                        }
                                    }
                                    else if (types[index] == GlobalTexts.Type)
                                    {
                                        // Only parameters whose GlobalType text equals
                                        // GlobalTexts.Type are searched, again by exact Name.
                                        var typed = succesfulyForChosenCategoryParamsList.Where(x => x.GlobalType.ToString() == GlobalTexts.Type).Where(y => y.Name == attributes[index]).ToList();
                                        if (typed.Any())
                                        {
                                            Border fullBorder = mainStackPanel.Children[index] as Border;
                                            StackPanel fullStackPAnel = fullBorder.Child as StackPanel;
                                            TextBox txtChosenParameter = fullStackPAnel.Children[0] as TextBox;
                                            txtChosenParameter.DataContext = typed.First();
                                            correctValue = true;
                                        }
                                    }
                                }
                            }
                            // Fallback: match by Name among Family-section parameters. If
                            // nothing matches, the row keeps a null DataContext, which Operate
                            // later reports as an empty row.
                            if (correctValue == false)
                            {
                                var famed = succesfulyForChosenCategoryParamsList.Where(x => x.GlobalType.ToString() == GlobalTexts.Family).Where(y => y.Name == attributes[index]).ToList();
                                if (famed.Any())
                                {
                                    Border fullBorder = mainStackPanel.Children[index] as Border;
                                    StackPanel fullStackPAnel = fullBorder.Child as StackPanel;
                                    TextBox txtChosenParameter = fullStackPAnel.Children[0] as TextBox;
                                    txtChosenParameter.DataContext = famed.First();
                                }
                            }
                        }
                    }
                }
                if (!gui_fitted)
                {
                    // No saved attributes: row 0 gets the first pool parameter.
                    FamlParameter famedParameter = succesfulyForChosenCategoryParamsList[0];
                    Border fullBorderBorder = mainStackPanel.Children[0] as Border;
                    StackPanel fullStackPanelBorder = fullBorderBorder.Child as StackPanel;
                    TextBox txtChosenParameterTB = fullStackPanelBorder.Children[0] as TextBox;
                    txtChosenParameterTB.DataContext = famedParameter;

                    // The second row is filled with index 2 only when at least three parameters
                    // are in the list; otherwise it stays empty.
                    if (succesfulyForChosenCategoryParamsList.Count > 2)
                    {
                        FamlParameter typedParameter = succesfulyForChosenCategoryParamsList[2];
                        Border typeBorder = mainStackPanel.Children[1] as Border;
                        StackPanel typeStackPanel = typeBorder.Child as StackPanel;
                        TextBox txtChosenParameter = typeStackPanel.Children[0] as TextBox;
                        txtChosenParameter.DataContext = typedParameter;
                    }
                }
                // gui_fitted is reused here to track whether the separator was restored.
                gui_fitted = false;
                if (separator != null)
                {
                    // The last option is left out of the search because it is the custom entry.
                    // Example: a saved separator equal to the second option's Name selects that
                    // option, and any other text selects the last option and appears in
                    // CustomNameTextBox.
                    var candidates = GetParameterOptions().Take(GetParameterOptions().Count - 1).Where(x => x.Name == separator).ToList();
                    if (candidates.Any())
                    {
                        ChoiceComboBox.SelectedItem = candidates.First();
                        gui_fitted = true;
                    }
                    else
                    {
                        ChoiceComboBox.SelectedItem = GetParameterOptions().Last();
                        CustomNameTextBox.Text = separator;
                        gui_fitted = true;
                    }
                }
                if (!gui_fitted)
                {
                    // Null separator: the first option is selected.
                    ChoiceComboBox.SelectedIndex = 0;
                }
            }
        }


        /// <summary>
        /// Runs when a row's text box loses focus. Empty text clears the row's parameter. Otherwise
        /// focus may leave only for the OK button, the row's own button or nothing in this window's
        /// focus scope; anywhere else a TaskDialog is shown and focus is put back on the text box.
        /// </summary>
        private void txtSelectParameter_LostFocus(object sender, RoutedEventArgs e)
        {
            object nullObject = null;
            DependencyObject parObj = null;
            if (sender == nullObject)
            {
                return;
            }
            else
            {
                TextBox txtOwner = sender as TextBox;
                if (txtOwner == null) return;
                if (txtOwner.Text == string.Empty)
                {
                    txtOwner.DataContext = null;
                    return;
                }
                // Checked against the text box itself and then against its parent StackPanel,
                // which holds the row's own button.
                if (IsFocusFromPanel(txtOwner)) return;
                parObj = (sender as Control).Parent;
                if (IsFocusFromPanel(parObj)) return;
                TaskDialog.Show(Localizer.GetLocalizedText("one button for two message"), Localizer.GetLocalizedText("choose one button message"));
                // Deferred through the dispatcher so the focus change in progress completes before
                // focus is moved back.
                this.Dispatcher.BeginInvoke(new ThreadStart(() => { txtOwner.Focus(); }));
            }
                
        }
        private bool isFocusedOnButton(IInputElement focusedButton)
        {
            // Matches only a Button whose Name is exactly "btnOkay"; any other element gives
            // false.
            return (focusedButton as Button)?.Name.Equals("btnOkay" ) == true;
        }
        /// <summary>
        /// True only when the focused element is a Button whose direct parent is the given panel.
        /// </summary>
        private bool isFocusedFromPanel(IInputElement focusedControl, DependencyObject selectedTypeParametersPanel)
        {
            var focusedButton = focusedControl as Button;
            if (focusedButton == null)
                return false;

            return ReferenceEquals(focusedButton.Parent, selectedTypeParametersPanel);
        }


        /// <summary>
        /// Opens the customization form for the clicked row. After it closes, the pool is refreshed
        /// from the shared uploader, the form's custom-parameters checkbox state is kept on the
        /// uploader, and the row is bound to the FamlParameter placed in the form's Tag, if any.
        /// </summary>
        private void btnSetParameterValues_Click(object sender, RoutedEventArgs e)
        {
            // e.Source is the clicked button; its parent StackPanel is the row, whose first child
            // is the row's text box.
            Button owner = e.Source as Button;
            StackPanel ownerPanel = owner.Parent as StackPanel;
            TextBox txtOwner = ownerPanel.Children[0] as TextBox;
            ParameterCustomizationForm parameterCustomizationForm = new ParameterCustomizationForm(doc, parametersUploader);
            parameterCustomizationForm.Owner = this;
            parameterCustomizationForm.ShowDialog();
            // The form works on the shared uploader, so the pool is read again after the modal
            // call returns.
            succesfulyForChosenCategoryParamsList = parametersUploader.AllParameters;
            parametersUploader.IsCustomParametersEnabled = (bool)parameterCustomizationForm.customParametersCheckBox.IsChecked;
            FamlParameter parFam = parameterCustomizationForm.Tag as FamlParameter;
            if (parFam != null)
            {
                // Clearing before setting makes the DataContext change even when the same object
                // is chosen again.
                txtOwner.DataContext = null;
                txtOwner.DataContext = parFam;
            }
            // Focus returns to the row's text box after the dialog, deferred as in
            // txtSelectParameter_LostFocus.
            this.Dispatcher.BeginInvoke(new ThreadStart(() => { txtOwner.Focus(); }));
        }

        /// <summary>
        /// Returns true when nothing in this window has focus, when the OK button has it, or when
        /// it is a Button directly inside the given panel.
        /// </summary>
        private bool IsFocusFromPanel(DependencyObject panel)
        {
            var elementWithFocus = FocusManager.GetFocusedElement(this);
            var isFocusFromPanel = elementWithFocus == null || isFocusedOnButton(elementWithFocus) || isFocusedFromPanel(elementWithFocus, panel);
            return isFocusFromPanel;
        }

        /// <summary>
        /// Explicit ICloseable implementation that forwards to Window.Close, so the Closed handler
        /// and its settings reset run as for any other close.
        /// </summary>
        void ICloseable.Close()
        {
            Close();
        }
    }
}
