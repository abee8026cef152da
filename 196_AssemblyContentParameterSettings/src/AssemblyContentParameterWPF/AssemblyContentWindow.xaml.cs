/*
 * Runs a Revit dialog where the user picks an assembly tag type, a name for the target parameter
 * and an ordered list of family parameters, then writes those choices to the document through
 * Main, StorageUtils and ParameterUtils. On load it builds the parameter list with a
 * ParametersUploader or, when reopened as a continuation, rebuilds it from ApplicationSettings. It
 * then restores saved selections into the tag combo box, the name combo box and a variable number
 * of rows. Each row is a Border around a StackPanel holding a TextBox, whose DataContext is the
 * chosen FamlParameter, and a Button that opens the custom parameter form. The file button copies
 * the state into ApplicationSettings, requests family creation and closes, and Window_Closed keeps
 * those settings only in that case.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Autodesk.Revit.UI;
using MultiLan;
using MultiLangResources;
using System.Windows.Interop;
using System.Reflection;
using System.Linq;
using System.Windows.Media;
using Autodesk.Revit.DB;
using AssemblyContentParameterSettings.Common;
using AssemblyContentParameterSettings.Handlers;
using AssemblyContentParameterSettings.MainBL;
using AssemblyContentParameterSettings.ParametersBL;
using TextBox = System.Windows.Controls.TextBox;
using Control = System.Windows.Controls.Control;
using Color = System.Windows.Media.Color;

namespace AssemblyContentParameterSettings.AssemblyContentParameterWPF
{
    /// <summary>
    /// Interaction logic for AssemblyContentWindow.xaml
    /// </summary>
    public partial class AssemblyContentWindow : Window, ICloseable
    {
        /// <summary>
        /// Native handle of this window; it stays IntPtr.Zero until Window_SourceInitialized runs,
        /// and HideMinimizeAndMaximizeButtons does nothing while it is zero.
        /// </summary>
        private IntPtr hwnd;

        /// <summary>
        /// Win32 reads of the window's style word, paired with SetWindowLong below to clear single
        /// style bits.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hwnd, int index);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hwnd, int index, int newStyle);

        /// <summary>
        /// Revit document that every Main, StorageUtils and ParameterUtils call in this window
        /// reads or changes.
        /// </summary>
        private Document m_doc = null;
        /// <summary>
        /// Assembly tag types offered in cBox_tagList; SetCheckBoxAndComboBox searches this list by
        /// Name to restore a selection.
        /// </summary>
        private List<FamilySymb> m_familySymbs = null;
        /// <summary>
        /// Parameters that the rows may be bound to; its count also caps how many rows
        /// AddButton_OnClick lets the user create.
        /// </summary>
        private List<FamlParameter> m_famlParams = null;
        /// <summary>
        /// Items of the parameter-name combo box; SetTextBoxes treats the last entry as the
        /// free-text choice that goes with cBoxTxt_newParam.
        /// </summary>
        private List<AuxiliaryInfo> m_tabsWrapper;
        /// <summary>
        /// True only for the first load after the window is reopened from a pending request;
        /// WindowFNSchedule_Loaded clears it once restoring is done.
        /// </summary>
        private bool isContinuation = false;
        /// <summary>
        /// Shared with ParameterCustomizationForm, which may add parameters to it; ButtonFile_Click
        /// then reloads m_famlParams from its AllParameters.
        /// </summary>
        ParametersUploader paraUploader = null;

        public AssemblyContentWindow(UIDocument uidoc, Document doc, bool isСontinuation)
        {
            // The named controls used below exist only after InitializeComponent, so it has to
            // come before anything touches them.
            InitializeComponent();
            isContinuation = isСontinuation;
            m_doc = doc;
            string executingAssebmblyName = Assembly.GetExecutingAssembly().GetName().Name;
            this.Icon = ResourceConfigurator.Icon;
            // Marks the window as open in its normal state; Window_Closed resets all settings
            // unless a handler has changed this to CreateFamily.
            ApplicationSettings.CurrentState = RequestId.Main;
        }
        internal List<AuxiliaryInfo> GetTabsWrapper()
        {
            return m_tabsWrapper;
        }
        internal void SetTabsWrapper(List<AuxiliaryInfo> tabsWrapper)
        {
            m_tabsWrapper = tabsWrapper;
        }

        /// <summary>
        /// Index -16 is the Win32 GWL_STYLE slot, and 0x00010000 and 0x00020000 are the
        /// maximize-box and minimize-box bits, so masking both out removes those title-bar buttons
        /// while leaving the other style bits as they were.
        /// </summary>
        protected void HideMinimizeAndMaximizeButtons()
        {
            if (hwnd != IntPtr.Zero)
            {
                SetWindowLong(hwnd, -16, (GetWindowLong(hwnd, -16) & ~0x00010000 & ~0x00020000));
            }
        }

        /// <summary>
        /// SourceInitialized is the first point where WindowInteropHelper can return a real handle,
        /// which is why the style change runs here and not in the constructor.
        /// </summary>
        private void Window_SourceInitialized(object sender, EventArgs e)
        {
            hwnd = new WindowInteropHelper(this).Handle;
            HideMinimizeAndMaximizeButtons();
        }

        /// <summary>
        /// Fills every control when the window loads; the parameter list must be ready before
        /// SetControlParamsData, because SetTextBoxes matches saved names and GUIDs against
        /// m_famlParams.
        /// </summary>
        private void WindowFNSchedule_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            paramGPanel.Visibility = Visibility.Collapsed;
            string param = null;

            // The name choices are stored in m_tabsWrapper as well as in the combo box, because
            // SetTextBoxes later searches that list.
            SetTabsWrapper(AuxiliaryInfoProvider.GetTabsWrapper());
            cBox_pNameSymb.ItemsSource = GetTabsWrapper();
            m_famlParams = new List<FamlParameter>();

            //если не из истории запросов
            if (!isContinuation)
            {
                // On a fresh start, default settings are created first and the uploader then
                // gathers every parameter the rows can offer.
                Main.SilentCreatingDefaultSettings(m_doc);

                paraUploader = new ParametersUploader(m_doc, this);
                paraUploader.StartJob();

                m_famlParams = paraUploader.AllParameters;
            }
            else //из истории запросов
            {
                // The continuation branch takes back what FileDest_OnClick stored: the family name
                // picked for the tag and copies of the parameters, then clears both so a later
                // open starts fresh.
                param = ApplicationSettings.LoadedFamilyName;
                ApplicationSettings.ResetLoadedFamily();
                ApplicationSettings.Parameters.ForEach(param => m_famlParams.Add(new FamlParameter(param)));
                ApplicationSettings.Parameters = null;

                // The field starts as null, so on this first load an uploader is always created;
                // it has to exist because ButtonFile_Click reads AllParameters from it.
                if (paraUploader == null)
                {
                    paraUploader = new ParametersUploader(m_doc, this);
                    paraUploader.AllParameters = m_famlParams;
                }
            }

            //check for assemblies existing with no tag
            bool isAssembliesWithoutTag = Main.CheckIfAssembliesWithoutParameterValueExist(m_doc);
            // The panel for assemblies that lack a value stays visible only while such assemblies
            // exist; ApplytoAssembliesWithoutParam_Click repeats this check after applying.
            if (isAssembliesWithoutTag)
                paramGPanel.Visibility = Visibility.Visible;
            else
                paramGPanel.Visibility = Visibility.Collapsed;


            m_familySymbs = new List<FamilySymb>();
            // The empty list created on the line above is replaced at once by the list from Main.
            m_familySymbs = Main.GetAllAssemblyTags(m_doc);
            cBox_tagList.ItemsSource = m_familySymbs;

            // param is null on a fresh start, so tag selection then falls back to the stored tag
            // or to the first item.
            SetControlParamsData(isContinuation, param);

            // Cleared so that any later call in this window takes the normal, non-continuation
            // path.
            isContinuation = false;
        }

        /// <summary>
        /// Adds one row by cloning the look of the first row; nothing happens once the row count
        /// reaches the number of available parameters.
        /// </summary>
        private void AddButton_OnClick(object sender, RoutedEventArgs e)
        {
            StackPanel stackPanel = lView_rowList.Items[0] as StackPanel;

            if (stackPanel.Children.Count < m_famlParams.Count)
            {
                Border border = new Border();
                Border firstBrd = stackPanel.Children[0] as Border;

                border.BorderBrush = firstBrd.BorderBrush;
                border.BorderThickness = firstBrd.BorderThickness;
                // The negative top margin pulls the new row up by two units so that its border
                // overlaps the one above and no double line appears.
                border.Margin = new Thickness(0, -2, 0, 0);

                StackPanel sp = new StackPanel();

                StackPanel sp_sp = firstBrd.Child as StackPanel;
                sp.Margin = sp_sp.Margin;
                sp.Orientation = sp_sp.Orientation;
                sp.Width = sp_sp.Width;
                sp.Height = sp_sp.Height;

                TextBox txtBox1 = new TextBox();
                TextBox frsttxt_box = sp_sp.Children[0] as TextBox;

                // Reusing the first box's binding makes the new box show whatever FamlParameter
                // later becomes its DataContext, the same way the first box does.
                BindingExpression be = frsttxt_box.GetBindingExpression(TextBox.TextProperty);
                txtBox1.SetBinding(TextBox.TextProperty, be.ParentBinding);
                txtBox1.Height = frsttxt_box.Height;
                txtBox1.Width = frsttxt_box.Width;
                txtBox1.Margin = frsttxt_box.Margin;
                txtBox1.BorderThickness = frsttxt_box.BorderThickness;
                txtBox1.TextAlignment = frsttxt_box.TextAlignment;
                txtBox1.VerticalAlignment = frsttxt_box.VerticalAlignment;
                txtBox1.VerticalContentAlignment = frsttxt_box.VerticalContentAlignment;

                // New rows get the same validation and custom-parameter handlers as the rows
                // defined in the markup.
                txtBox1.LostFocus += TextBoxParameter_LostFocus;

                Button btn = new Button();
                Button frstbtn = sp_sp.Children[1] as Button;

                btn.Height = frstbtn.Height;
                btn.Width = frstbtn.Width;
                btn.Margin = frstbtn.Margin;
                btn.Content = frstbtn.Content;
                btn.Background = frstbtn.Background;
                btn.BorderBrush = frstbtn.BorderBrush;
                btn.FontSize = frstbtn.FontSize;
                btn.VerticalContentAlignment = frstbtn.VerticalContentAlignment;
                btn.HorizontalContentAlignment = frstbtn.HorizontalContentAlignment;

                btn.Click += ButtonFile_Click;

                sp.Children.Add(txtBox1);
                sp.Children.Add(btn);

                border.Child = sp;

                stackPanel.Children.Add(border);
            }

        }

        /// <summary>
        /// Removes the last row but never the only one, so at least one row always stays for
        /// UpdateAssemblyParameters to read.
        /// </summary>
        private void RemButton_OnClick(object sender, RoutedEventArgs e)
        {
            StackPanel stackPanel = lView_rowList.Items[0] as StackPanel;
            if (stackPanel.Children.Count > 1)
                stackPanel.Children.RemoveAt(stackPanel.Children.Count - 1);
        }

        /// <summary>
        /// A path is taken only when the dialog returns true and its Tag holds a non-empty string;
        /// cancelling or an empty path leaves the window open.
        /// </summary>
        private void FileDest_OnClick(object sender, RoutedEventArgs e)
        {
            SaveFileSimplyfiedDialog SFSDialog = new SaveFileSimplyfiedDialog();
            SFSDialog.Owner = this;
            var isUserSetPath = SFSDialog.ShowDialog() ?? false;
            if (isUserSetPath)
            {
                ApplicationSettings.PathForFamily = SFSDialog.Tag.ToString();
                if (!string.IsNullOrEmpty(ApplicationSettings.PathForFamily))
                {
                    // Copies are stored rather than the live objects; WindowFNSchedule_Loaded
                    // copies them back when the window is reopened as a continuation.
                    ApplicationSettings.Parameters = new List<FamlParameter>();
                    m_famlParams.ForEach(param => ApplicationSettings.Parameters.Add(new FamlParameter(param)));
                    SaveCurrentState();
                    // Set before Close so that Window_Closed sees CreateFamily and keeps the
                    // settings just stored for the request.
                    ApplicationSettings.CurrentState = RequestId.CreateFamily;
                    ApplicationFacade.MakeRequestWithoutForm(ApplicationSettings.CurrentState);
                    Close();
                }
            }
        }

        private void Cancel_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        //закрывать окно
        private void Window_Closed(object sender, EventArgs e)
        {
            if (ApplicationSettings.CurrentState != RequestId.CreateFamily)
                ApplicationSettings.ResetAllSettings();
        }

        //Apply to existing assemlies
        private void SaveButton_OnClick(object sender, RoutedEventArgs e)
        {
            //updating assembly tag
            bool isSuccess = UpdateAsemblyTagCategory();

            if (isSuccess)
            {
                //updating assembly parameters
                bool isSuccessParam = UpdateAssemblyParameters();

                if (isSuccessParam)
                {
                    //проверка на serial number
                    if (!ParameterUtils.CheckIfParameterExist(m_doc))
                    {
                        //creating a new parameter        
                        TaskDialog taskDialog = new TaskDialog(aliases.msgWarning);
                        taskDialog.MainContent = aliases.msgSrlNumberNotexist;
                        taskDialog.AllowCancellation = true;
                        taskDialog.CommonButtons = TaskDialogCommonButtons.Yes | TaskDialogCommonButtons.No;
                        // On Yes the read-only parameter is created before existing assemblies are
                        // updated; on No that update is skipped, yet the window still closes.
                        TaskDialogResult tdresult = taskDialog.Show();

                        if (tdresult == TaskDialogResult.Yes)
                        {
                            ParameterUtils.CreateReadOnlyParameter(m_doc);
                            SetCurrentStateForComponents();
                        }
                    }
                    else
                    {
                        SetCurrentStateForComponents();
                    }
                    Close();
                }
            }
        }

        /// <summary>
        /// Unlike SaveButton_OnClick, this does not touch the tag or ask before creating the
        /// read-only parameter, and it leaves the window open.
        /// </summary>
        private void ApplytoNewAssemblies_Click(object sender, RoutedEventArgs e)
        {
            bool isUpdated = UpdateAssemblyParameters();
            if (isUpdated)
            {
                if (!ParameterUtils.CheckIfParameterExist(m_doc))
                {
                    ParameterUtils.CreateReadOnlyParameter(m_doc);
                }
                SetCurrentStateForComponents();
            }
        }

        private void SetCurrentStateForComponents()
        {
            Main.ApplyToExistingAssemblies(m_doc);
        }

        /// <summary>
        /// Returns false and warns when no tag type is selected, so callers stop before changing
        /// any parameters.
        /// </summary>
        private bool UpdateAsemblyTagCategory()
        {
            bool result = false;

            FamilySymb familySymb = cBox_tagList.SelectedItem as FamilySymb;
            bool isInvalid = false;

            if (familySymb == null)
            {
                isInvalid = true;
                MessageBox.Show(aliases.noAssemblyTagSelectionWarningBody,
                    aliases.warning, MessageBoxButton.OK, MessageBoxImage.Warning);
            }

            if (!isInvalid)
            {
                Main.UpdateAssemblyTagOption(m_doc, familySymb);
                result = true;
            }

            return result;
        }

        //Update Assembly Parameters
        private bool UpdateAssemblyParameters()
        {
            bool result = false;

            // The check box state is turned into the text "True" or "False"; SetControlParamsData
            // compares with "True" when it reads this back.
            string includeCustomParams = ((bool)ckBox_custPar.IsChecked).ToString();

            bool isInvalid = false;
            AuxiliaryInfo auxInfo = cBox_pNameSymb.SelectedItem as AuxiliaryInfo;
            string newParamName = auxInfo.Name;
            // Only the custom entry takes its name from the free-text box, and only that name is
            // checked with NamingUtils.
            if (auxInfo.IsCustom)
            {
                //we just take it from the ControlBox itsef
                newParamName = cBoxTxt_newParam.Text;
                if (!NamingUtils.IsValidName(newParamName))
                    isInvalid = true;
            }

            if (!isInvalid)
            {
                List<FamlParameter> updatedFamlParams = new List<FamlParameter>();
                StackPanel stackPanel = lView_rowList.Items[0] as StackPanel;
                bool isTxtBoxNull = false;
                foreach (Border brd in stackPanel.Children)
                {
                    StackPanel sp = brd.Child as StackPanel;
                    TextBox txtBox = sp.Children[0] as TextBox;

                    // A row whose text box has no DataContext has no parameter bound; the first
                    // such row cancels the whole update.
                    if (txtBox.DataContext != null)
                    {
                        updatedFamlParams.Add(txtBox.DataContext as FamlParameter);
                    }
                    else
                    {
                        isTxtBoxNull = true;

                        MessageBox.Show(aliases.warningBodyNoParam, aliases.warning, MessageBoxButton.OK, MessageBoxImage.Warning);

                        break;
                    }
                }

                if (!isTxtBoxNull)
                {
                    // One item is kept per GUID string, so a shorter result means a repeat: rows
                    // A, B, A give 2 groups against 3 rows and raise the warning.
                    var updatedGroup = updatedFamlParams.GroupBy(c => c.GuidString).Select(g => g.First());
                    bool isGUIDRepeated = updatedGroup.Count() != updatedFamlParams.Count;

                    if (isGUIDRepeated)
                    {
                        isTxtBoxNull = true;
                        MessageBox.Show(aliases.wrngMsgUnnecParamsSetRep, aliases.warning, MessageBoxButton.OK, MessageBoxImage.Warning);
                    }

                    if (!isTxtBoxNull)
                    {
                        if (!updatedFamlParams.Any())
                            isTxtBoxNull = true;

                        if (!isTxtBoxNull)
                        {
                            Main.UpdateAssemblyParameterAttributes(m_doc, updatedFamlParams, newParamName, includeCustomParams);
                            result = true;
                        }
                    }
                }
            }
            else
            {
                Storyboard storyboard1;
                // An invalid name makes the text box background turn red at 0.5 s and back to
                // white at 1 s, with no message box.
                ColorAnimationUsingKeyFrames colorAnimation1 = new ColorAnimationUsingKeyFrames()
                {
                    KeyFrames = new ColorKeyFrameCollection()
                    {
                       new DiscreteColorKeyFrame( (Color)ColorConverter.ConvertFromString("Red"), KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.5))),
                       new DiscreteColorKeyFrame((Color)ColorConverter.ConvertFromString("White"), KeyTime.FromTimeSpan(TimeSpan.FromSeconds(1)))
                    }
                };

                storyboard1 = new Storyboard();
                storyboard1.Children.Add(colorAnimation1);
                Storyboard.SetTarget(storyboard1, this.cBoxTxt_newParam);
                Storyboard.SetTargetProperty(storyboard1, new PropertyPath(BackgroundProperty));

                storyboard1.Begin();
            }

            return result;
        }

        //сохранение в хранилище
        private void SaveCurrentState()
        {
            List<FamlParameter> updatedFamlParams = new List<FamlParameter>();
            string includeCustomParams = ((bool)ckBox_custPar.IsChecked).ToString();
            AuxiliaryInfo auxInfo = cBox_pNameSymb.SelectedItem as AuxiliaryInfo;

            string newParamName = auxInfo.Name;
            if (auxInfo.IsCustom)
            {
                newParamName = cBoxTxt_newParam.Text;
            }

            StackPanel stackPanel = lView_rowList.Items[0] as StackPanel;
            foreach (Border brd in stackPanel.Children)
            {
                StackPanel sp = brd.Child as StackPanel;
                TextBox txtBox = sp.Children[0] as TextBox;

                if (txtBox.DataContext != null)
                {
                    updatedFamlParams.Add(txtBox.DataContext as FamlParameter);
                }
                else
                {
                    // Unbound rows are saved as empty parameters so that the row count and order
                    // are kept in the saved state.
                    updatedFamlParams.Add(new FamlParameter());
                }
            }

            FamilySymb currentTag = cBox_tagList.SelectedItem as FamilySymb;
            if (currentTag == null)
                currentTag = new FamilySymb();

            if (updatedFamlParams.Any())
            {
                Main.SaveCurrentState(m_doc, updatedFamlParams, newParamName, currentTag, includeCustomParams);
            }
        }

        /// <summary>
        /// Reads either the stored settings (fresh start) or the saved state (continuation) and
        /// hands the results to SetTextBoxes, SetCheckBoxAndComboBox and the check box, in that
        /// order.
        /// </summary>
        private void SetControlParamsData(bool isLoadHistory, string param)
        {
            List<string> wrappedParams = new List<string>();
            List<string> assemblyGuids = null;

            //if we don't need to load history then just load from storage
            string newParamName = null;
            string assemblyGuid = null;
            string tag_label = null;
            string tag_typeguid = null;
            bool isCustPar = false;

            string customParams = null;
            if (!isLoadHistory)
            {
                // Stored settings return the parameter list directly, with the matching GUIDs or
                // markers joined by '|' in one string; a stored tag that is found enables the tag
                // lookup.
                wrappedParams = StorageUtils.GetCurrentAsmblContSettings(m_doc, out newParamName,
                   out assemblyGuid, out customParams);

                if (assemblyGuid != null)
                    assemblyGuids = assemblyGuid.Split('|').ToList();

                if (StorageUtils.GetCurrentAsmblTag(m_doc, out tag_label, out tag_typeguid))
                    isCustPar = true;
            }
            else //load history
            {
                // The saved state joins both lists with '|'; for instance "A|B" with "g1|g2" gives
                // two rows, each paired with the entry at the same index.
                var wrappedParam = StorageUtils.GetCurrentAsmblContSettingsState(m_doc, out assemblyGuid,
                    out newParamName, out tag_label, out tag_typeguid, out customParams);

                if (wrappedParam != null)
                    wrappedParams = wrappedParam.Split('|').ToList();

                if (assemblyGuid != null)
                    assemblyGuids = assemblyGuid.Split('|').ToList();

                // Only a saved state that has both a tag label and a type GUID allows the tag to
                // be restored from it.
                if (tag_label != null && tag_typeguid != null)
                    isCustPar = true;
            }

            SetTextBoxes(wrappedParams, assemblyGuids, newParamName);

            SetCheckBoxAndComboBox(isCustPar, tag_label, tag_typeguid, param);

            //справочник параметров
            if (customParams == "True")
                ckBox_custPar.IsChecked = true;
            else
                ckBox_custPar.IsChecked = false;

        }

        /// <summary>
        /// Picks the tag in this order: the family name passed from a continuation, then the saved
        /// tag label, then the first list item; with an empty list nothing is selected.
        /// </summary>
        private void SetCheckBoxAndComboBox(bool isCustPar, string tag_label, string tag_typeguid, string param)
        {
            //just for load from history
            bool isSet = false;
            if (param != null)
            {
                if (param != string.Empty)
                {
                    if (m_familySymbs.Count > 0)
                    {
                        // Names are compared exactly, and the first match wins when several tag
                        // types share a name.
                        var familyList = m_familySymbs.Where(fSymb => fSymb.Name == param).ToList();
                        if (familyList.Any())
                        {
                            cBox_tagList.SelectedItem = familyList.First();
                            isSet = true;
                        }
                    }
                }
            }

            if (!isSet)
            {
                if (isCustPar)
                {
                    if (tag_label != null && tag_typeguid != null)
                    {
                        if (tag_label != string.Empty && tag_typeguid != string.Empty)
                        {
                            if (m_familySymbs.Count > 0)
                            {
                                var familyList = m_familySymbs.Where(fSymb => fSymb.Name == tag_label).ToList();
                                if (familyList.Any())
                                {
                                    cBox_tagList.SelectedItem = familyList.First();
                                    isSet = true;
                                }
                            }

                        }
                    }
                }
            }

            if (!isSet)
            {
                if (m_familySymbs.Count > 0)
                    cBox_tagList.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Resizes the rows to match the saved list, binds each row to a parameter and restores the
        /// target name; with no parameters available it changes nothing.
        /// </summary>
        private void SetTextBoxes(List<string> wrappedParams, List<string> assemblyGuids, string newParamName)
        {
            //if there are any parameters then set the texboxes
            if (m_famlParams.Any())
            {
                StackPanel sp_stack = lView_rowList.Items[0] as StackPanel;

                bool wasSet = false;

                if (wrappedParams != null)
                {
                    if (wrappedParams.Any())
                    {
                        wasSet = true;

                        // The row count is changed from the panel's current rows: one saved entry
                        // removes the last row, and N entries above two add N-2 rows, so a two-row
                        // panel ends up with five rows for five entries.
                        if (wrappedParams.Count == 1)
                        {
                            sp_stack.Children.RemoveAt(sp_stack.Children.Count - 1);
                        }

                        else if (wrappedParams.Count > 2)
                        {
                            for (int i = 0; i < wrappedParams.Count - 2; ++i)
                            {
                                Border border = new Border();
                                Border firstBrd = sp_stack.Children[0] as Border;

                                border.BorderBrush = firstBrd.BorderBrush;
                                border.BorderThickness = firstBrd.BorderThickness;
                                border.Margin = new Thickness(0, -2, 0, 0);

                                StackPanel sp = new StackPanel();

                                StackPanel sp_sp = firstBrd.Child as StackPanel;
                                sp.Margin = sp_sp.Margin;
                                sp.Orientation = sp_sp.Orientation;
                                sp.Width = sp_sp.Width;
                                sp.Height = sp_sp.Height;

                                TextBox txtBox1 = new TextBox();
                                TextBox frsttxt_box = sp_sp.Children[0] as TextBox;

                                BindingExpression be = frsttxt_box.GetBindingExpression(TextBox.TextProperty);
                                txtBox1.SetBinding(TextBox.TextProperty, be.ParentBinding);
                                txtBox1.Height = frsttxt_box.Height;
                                txtBox1.Width = frsttxt_box.Width;
                                txtBox1.Margin = frsttxt_box.Margin;
                                txtBox1.BorderThickness = frsttxt_box.BorderThickness;
                                txtBox1.TextAlignment = frsttxt_box.TextAlignment;
                                txtBox1.VerticalAlignment = frsttxt_box.VerticalAlignment;
                                txtBox1.VerticalContentAlignment = frsttxt_box.VerticalContentAlignment;

                                txtBox1.LostFocus += TextBoxParameter_LostFocus;

                                Button btn = new Button();
                                Button frstbtn = sp_sp.Children[1] as Button;

                                btn.Height = frstbtn.Height;
                                btn.Width = frstbtn.Width;
                                btn.Margin = frstbtn.Margin;
                                btn.Content = frstbtn.Content;
                                btn.Background = frstbtn.Background;
                                btn.BorderBrush = frstbtn.BorderBrush;
                                btn.FontSize = frstbtn.FontSize;
                                btn.VerticalContentAlignment = frstbtn.VerticalContentAlignment;
                                btn.HorizontalContentAlignment = frstbtn.HorizontalContentAlignment;

                                btn.Click += ButtonFile_Click;

                                sp.Children.Add(txtBox1);
                                sp.Children.Add(btn);

                                border.Child = sp;

                                sp_stack.Children.Add(border);
                            }
                        }

                        for (int i = 0; i < wrappedParams.Count; ++i)
                        {
                            bool isSetCorrectly = false;

                            // GUID matching is used only when both lists have the same length, so
                            // each GUID lines up with the name at its index; otherwise every row
                            // is matched by name below.
                            if (assemblyGuids != null && assemblyGuids.Any())
                            {
                                if (assemblyGuids.Count == wrappedParams.Count)
                                {
                                    // An entry that contains a dash is matched against each
                                    // parameter's GuidStr, which is compared with the saved list
                                    // item at that index.
                                    if (assemblyGuids[i].Split('-').Count() > 1)
                                    {
                                        List<FamlParameter> list = m_famlParams.Where(x => x.GUIDString != null).
                                        Where(p => p.GuidStr.ToString() == wrappedParams[i]).ToList();
                                        bool sda = list.Any();
                                        if (sda)
                                        {
                                            Border bBorder = sp_stack.Children[i] as Border;
                                            StackPanel sp1 = bBorder.Child as StackPanel;
                                            TextBox txtB = sp1.Children[0] as TextBox;

                                            txtB.DataContext = list.First();
                                            isSetCorrectly = true;
                                        }
                                    }
                                    else
                                    {
                                        // This marker string means the row is matched by the
                                        // parameter name instead of a GUID.
                                        if (assemblyGuids[i] == "INSTANCE_RBSLABEL_PARAM_5")
                                        {
                                            List<FamlParameter> list = m_famlParams.Where(x => x.Name != null).
                                            Where(p => p.Name == wrappedParams[i]).ToList();

                                            if (list.Any())
                                            {
                                                Border bBorder = sp_stack.Children[i] as Border;
                                                StackPanel sp1 = bBorder.Child as StackPanel;
                                                TextBox txtB = sp1.Children[0] as TextBox;

                                                txtB.DataContext = list.First();
                                                isSetCorrectly = true;
                                            }
                                        }
                                    }
                                }
                            }

                            // Rows not matched above fall back to a name match; a row with no
                            // match stays unbound and UpdateAssemblyParameters will warn about it.
                            if (!isSetCorrectly)
                            {
                                List<FamlParameter> list = m_famlParams.Where(x => x.Name != null).
                                        Where(p => p.Name == wrappedParams[i]).ToList();

                                if (list.Any())
                                {
                                    Border bBorder = sp_stack.Children[i] as Border;
                                    StackPanel sp1 = bBorder.Child as StackPanel;
                                    TextBox txtB = sp1.Children[0] as TextBox;

                                    txtB.DataContext = list.First();
                                }
                            }
                        }
                    }
                }

                // With nothing saved, the first row is bound to the first parameter and the second
                // row to the third.
                if (!wasSet)
                {
                    FamlParameter famLParam = m_famlParams[0];
                    var brd = sp_stack.Children[0] as Border;
                    var sp = brd.Child as StackPanel;
                    var tBox = sp.Children[0] as TextBox;
                    tBox.DataContext = famLParam;

                    FamlParameter famLParam2 = m_famlParams[2];
                    var brd2 = sp_stack.Children[1] as Border;
                    var sp2 = brd2.Child as StackPanel;
                    var tBox2 = sp2.Children[0] as TextBox;
                    tBox2.DataContext = famLParam2;
                }

                wasSet = false;

                if (newParamName != null)
                {
                    var combSrc = GetTabsWrapper();
                    // Every entry but the last is searched by name; when none matches, the last
                    // entry is selected and the saved name is put into the free-text box.
                    var filtCombSrc = combSrc.Take(combSrc.Count - 1).Where(x => x.Name == newParamName).ToList();
                    if (filtCombSrc.Any())
                    {
                        cBox_pNameSymb.SelectedItem = filtCombSrc.First();
                        wasSet = true;
                    }
                    else
                    {
                        cBox_pNameSymb.SelectedItem = GetTabsWrapper().Last();
                        cBoxTxt_newParam.Text = newParamName;
                        wasSet = true;
                    }
                }

                // No saved name selects the first entry.
                if (!wasSet)
                    cBox_pNameSymb.SelectedIndex = 0;
            }
        }

        //post validation if something needs to be validated for TextBoxes
        private void TextBoxParameter_LostFocus(object sender, RoutedEventArgs e)
        {
            if (sender == null)
                return;

            TextBox textBox = sender as TextBox;
            if (textBox == null)
            {
                return;
            }

            if (textBox.Text == string.Empty)
            {
                textBox.DataContext = null;
                return;
            }

            if (SetParameterByText(textBox))
            {
                return;
            }

            DependencyObject stackPanelParent = (sender as Control).Parent;

            if (MouseWasClickedOn(stackPanelParent))
            {
                return;
            }

            TaskDialog.Show(aliases.txtBoxIntegrityWarning, aliases.txtBoxIntegrityWarningBody);

            // Focus is given back through the dispatcher because this handler runs while the focus
            // change is still under way, so a direct Focus call would be overridden.
            Dispatcher.BeginInvoke((ThreadStart)(() => (sender as TextBox).Focus()));
        }

        //creating another custom parameter
        private void ButtonFile_Click(object sender, RoutedEventArgs e)
        {
            Button btn = e.Source as Button;
            StackPanel stackPanel = btn.Parent as StackPanel;
            TextBox txtBox = stackPanel.Children[0] as TextBox;

            //opens up a custom parameter window
            ParameterCustomizationForm ParamCustForm = new ParameterCustomizationForm(m_doc, paraUploader);
            ParamCustForm.Owner = this;
            ParamCustForm.ShowDialog();
            // The form may have added parameters through the shared uploader, so the list used for
            // name matching and the row cap is refreshed from it.
            m_famlParams = paraUploader.AllParameters;
            paraUploader.IsCustomParametersEnabled = ((bool)ParamCustForm.refparam.IsChecked);
            paraUploader.Set_sharedGuid((ParamCustForm.comparambox.SelectedItem as ComTabItem).GetParameterName());

            FamlParameter fLParam = ParamCustForm.Tag as FamlParameter;

            //just for it to trigger to work
            if (fLParam != null)
            {
                // Clearing the DataContext first makes the binding update even when the form
                // returns the object that was already bound.
                txtBox.DataContext = null;
                txtBox.DataContext = fLParam;
            }

            // Deferred so that the text box gets focus once the modal form has closed; when it
            // loses focus again, TextBoxParameter_LostFocus checks it.
            Dispatcher.BeginInvoke((ThreadStart)(() => txtBox.Focus()));
        }

        //binds the text box to the parameter whose name was typed in
        private bool SetParameterByText(TextBox textBox)
        {
            bool result = false;
            string text = textBox.Text;

            // Names must match exactly; when several parameters share a name the first one is
            // used.
            List<FamlParameter> list = m_famlParams.Where(p => p.Name == text).ToList();
            if (list.Any())
            {
                FamlParameter famlParameter = list.FirstOrDefault();
                textBox.DataContext = famlParameter;
                result = true;
            }

            return result;
        }

        //check whether the mouse was clicked on the element ("Parameter").
        private bool MouseWasClickedOn(DependencyObject dependencyObject)
        {
            IInputElement inputElement = FocusManager.GetFocusedElement(this);
            bool stopController = inputElement == null ||
                this.NotButtonAndName(inputElement) ||
                this.NotButtonAndChildrenAndParent(inputElement, dependencyObject);

            return stopController;
        }

        //check whether the element was called because of button toggling
        private bool NotButtonAndName(IInputElement inputElement)
        {
            // Despite the name, this is true when the focused element is a button with that name,
            // and false for anything that is not a button.
            bool result = (inputElement as Button)?.Name.Equals(aliases.btnTaskDiagName) ?? false;

            return result;
        }

        //check whether the focused button belongs to the given parent
        private bool NotButtonAndChildrenAndParent(IInputElement inputElement, DependencyObject dependencyObject)
        {
            Button btn = inputElement as Button;
            if (!(btn != null))
                return false;

            bool res = btn.Parent == dependencyObject;

            return res;
        }

        /// <summary>
        /// Height is fixed to one value by also setting MinHeight and MaxHeight: 445 when the
        /// GroupBox that raised the event is collapsed and 560 otherwise, so the window cannot be
        /// resized vertically.
        /// </summary>
        private void Window_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            GroupBox gBox = sender as GroupBox;
            if (gBox != null)
            {
                if (gBox.Visibility == Visibility.Collapsed)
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

        /// <summary>
        /// Writes the parameter settings, creates the read-only parameter if it is missing, applies
        /// to assemblies that still lack a value, then checks again so the panel hides once none
        /// are left.
        /// </summary>
        private void ApplytoAssembliesWithoutParam_Click(object sender, RoutedEventArgs e)
        {
            bool isSuccessParam = UpdateAssemblyParameters();
            if (isSuccessParam)
            {
                //проверка на serial number
                if (!ParameterUtils.CheckIfParameterExist(m_doc))
                {
                    //creating a new parameter     
                    ParameterUtils.CreateReadOnlyParameter(m_doc);
                }

                Main.ApplyToNewAssembliesWithoutParameters(m_doc);

                bool isAssembliesWithoutTag = Main.CheckIfAssembliesWithoutParameterValueExist(m_doc);
                if (isAssembliesWithoutTag)
                    this.paramGPanel.Visibility = Visibility.Visible;
                else
                    this.paramGPanel.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// The ICloseable form calls the base Window.Close, which raises Closed and so also runs
        /// Window_Closed.
        /// </summary>
        void ICloseable.Close()
        {
            base.Close();
        }
    }
}
