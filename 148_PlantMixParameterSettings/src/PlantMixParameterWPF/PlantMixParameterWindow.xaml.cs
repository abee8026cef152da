/*
 * A Revit settings window in WPF that lets the user choose which family parameters make up a
 * planting-mix assembly tag and which separator joins them. When it loads, it gets the parameter
 * list either from a new ParametersUploader scan or from ApplicationSettings.Parameters, which a
 * previous session left there. It then rebuilds the editable parameter rows from JSON saved in the
 * document's storage. From there it applies the settings to the assembly types, or saves them and
 * hands control to a CreateFamily request, or closes. The rows live in the first item of
 * FamParameterNameListView. Each row is a Border around a StackPanel holding a TextBox and a
 * Button, and the TextBox's DataContext holds the chosen FamlParameter. ApplicationSettings is
 * shared state: OnClosed clears it unless a family-creation request is pending.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Microsoft.Win32;
using Newtonsoft.Json;
using PlantMixParameterSettings.Common;
using PlantMixParameterSettings.Entities.JsonEntities;
using PlantMixParameterSettings.Handlers;
using PlantMixParameterSettings.MainBL;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Button = System.Windows.Controls.Button;
using Color = System.Windows.Media.Color;
using Control = System.Windows.Controls.Control;
using TextBox = System.Windows.Controls.TextBox;

namespace PlantMixParameterSettings.PlantMixParameterWPF
{
  /// <inheritdoc cref="System.Windows.Window" />
  public partial class PlantMixParameterWindow : ICloseable
  {
    private IntPtr windowHandle;
    private Document document = null;
    /// <summary>
    /// Assembly tag types read from the document, shown in ListOfAssembly and grouped by
    /// FamilyName.
    /// </summary>
    private List<FamilySymb> allTypesInFamily = null;
    /// <summary>
    /// Every parameter the user can pick from. Rows look up names here, and PlusBtn_Click uses its
    /// count as the most rows allowed.
    /// </summary>
    private List<ParametersBL.FamlParameter> famParameters = null;
    /// <summary>
    /// Items of the separator combo box. FillParameters treats the last item as the custom entry
    /// whose text comes from customEntparamssId.
    /// </summary>
    private List<ComboBoxItemsModel> comboBoxEntparam = null;
    /// <summary>
    /// True only between construction and the end of OnLoaded, when the window reopens after a
    /// save. OnLoaded sets it back to false once the rows are filled.
    /// </summary>
    private bool renderingState = false;
    /// <summary>
    /// Shared with ParameterCustomizationForm, so parameters added in that dialog show up here
    /// through uploader.AllParameters.
    /// </summary>
    private ParametersBL.ParametersUploader uploader = null;

    [DllImport("user32.dll")]
    private static extern int GetWindowLong(IntPtr hWnd, int nIndex);
    [DllImport("user32.dll")]
    private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

    /// <summary>
    /// isСontinuation is true when the window reopens to continue a save. In that case OnLoaded
    /// reads parameters from ApplicationSettings instead of scanning the document again.
    /// </summary>
    public PlantMixParameterWindow(UIDocument uidoc, Document doc, bool isСontinuation)
    {
      InitializeComponent();
      renderingState = isСontinuation;
      this.document = doc;

      var assemblyName = Assembly.GetExecutingAssembly().GetName().Name;
      this.Icon = MultiLan.ResourceConfigurator.Icon;

      // Marks the main form as the current request. OnClosed relies on this state not being
      // CreateFamily to reset the settings.
      ApplicationSettings.CurrentState = RequestId.Main;
    }

    internal List<ComboBoxItemsModel> GetComboBoxEntparams()
    {
      return comboBoxEntparam;
    }

    internal void SetComboBoxEntparams(List<ComboBoxItemsModel> entparams)
    {
      comboBoxEntparam = entparams;
    }

    /// <summary>
    /// Окно с параметрами
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnLoaded(object sender, RoutedEventArgs e)
    {
      string path = null;
      // The combo box must be filled before FillProportiesAndEntparams, because that method picks
      // the selected separator item from this same list.
      SetComboBoxEntparams(ComboBoxItemsData.GetData());
      comBoxEntparamssId.ItemsSource = GetComboBoxEntparams();

      famParameters = new List<ParametersBL.FamlParameter>();
      // On a first open, default settings are written silently before anything is read.
      // FillProportiesAndEntparams then deserializes the planted-tag storage, which these defaults
      // seed.
      if (renderingState == false)
      {
        Main.SilentCreatingDefaultSettings(document);

        uploader = new ParametersBL.ParametersUploader(document, this);
        uploader.StartJob();
        famParameters = uploader.AllParameters;
      }

      else
      {
        // On a continuation, the loaded family name is copied before the reset clears it. It is
        // passed on as the path argument.
        path = ApplicationSettings.LoadedFamilyName;
        ApplicationSettings.ResetLoadedFamily();

        // Each stored parameter is copied into a new FamlParameter, then the shared list is set to
        // null, so a later open does not reuse stale data.
        ApplicationSettings.Parameters.ForEach(x => famParameters.Add(new ParametersBL.FamlParameter(x)));
        ApplicationSettings.Parameters = null;

        // The uploader is still built without StartJob and given the restored list, so the
        // customization dialog can work on the same parameters.
        if (uploader == null)
        {
          uploader = new ParametersBL.ParametersUploader(document, this);
          uploader.AllParameters = famParameters;
        }
      }

      allTypesInFamily = new List<FamilySymb>();
      allTypesInFamily = Main.GetAllAssemblyTags(document);
      ListOfAssembly.ItemsSource = allTypesInFamily;

      // Grouping by FamilyName is added only when the default view supports it. Any earlier group
      // descriptions are cleared first so groups are not doubled.
      var collectionView = CollectionViewSource.GetDefaultView(allTypesInFamily);
      if (collectionView != null && collectionView.CanGroup)
      {
        collectionView.GroupDescriptions.Clear();
        collectionView.GroupDescriptions.Add(new PropertyGroupDescription("FamilyName"));
      }

      // Runs after famParameters and the combo box are ready, because filling the rows matches
      // saved names against famParameters.
      FillProportiesAndEntparams(renderingState, path);
      renderingState = false;
    }

    /// <summary>
    /// Обрабатывает клик по кнопке добавления еще одного параметра
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void PlusBtn_Click(object sender, RoutedEventArgs e)
    {
      // The new row is cloned from the first row, so the list must always keep at least one row.
      // MinusBtn_Click keeps that rule.
      var paramStackPanel = (FamParameterNameListView.Items[0] as StackPanel);
      // Rows are capped at famParameters.Count. For example, with 4 parameters and 4 rows, the
      // click does nothing.
      if (paramStackPanel.Children.Count < famParameters.Count)
      {
        var firstBorder = new Border();
        var stackPanel1 = (paramStackPanel.Children[0] as Border).Child as StackPanel;

        firstBorder.BorderBrush = (paramStackPanel.Children[0] as Border).BorderBrush;
        firstBorder.BorderThickness = (paramStackPanel.Children[0] as Border).BorderThickness;
        // The -2 top margin makes the new border overlap the one above it, so two borders do not
        // add up to a double line.
        firstBorder.Margin = new Thickness(0, -2, 0, 0);

        var stackPanel2 = new StackPanel();
        stackPanel2.Margin = stackPanel1.Margin;
        stackPanel2.Orientation = stackPanel1.Orientation;
        stackPanel2.Width = stackPanel1.Width;
        stackPanel2.Height = stackPanel1.Height;

        var textBox1 = new TextBox();
        var textBox2 = (stackPanel1.Children[0] as TextBox);
        // The new TextBox reuses the first row's binding definition, not its expression. It
        // resolves the same path against whatever DataContext it gets later.
        var line1 = textBox2.GetBindingExpression(TextBox.TextProperty);
        textBox1.SetBinding(TextBox.TextProperty, line1.ParentBinding);
        textBox1.Height = textBox2.Height;
        textBox1.Width = textBox2.Width;
        textBox1.Margin = textBox2.Margin;
        textBox1.BorderThickness = textBox2.BorderThickness;
        textBox1.TextAlignment = textBox2.TextAlignment;
        textBox1.VerticalAlignment = textBox2.VerticalAlignment;
        textBox1.VerticalContentAlignment = textBox2.VerticalContentAlignment;
        // The cloned controls get the same LostFocus and Click handlers as the original row.
        // Without them, typed names would never be matched and the row's button would open no
        // dialog.
        textBox1.LostFocus += textBox_LostFocus;

        var button1 = new Button();
        var button2 = (stackPanel1.Children[1] as Button);
        button1.Height = button2.Height;
        button1.Width = button2.Width;
        button1.Margin = button2.Margin;
        button1.Content = button2.Content;
        button1.Background = button2.Background;
        button1.BorderBrush = button2.BorderBrush;
        button1.FontSize = button2.FontSize;
        button1.VerticalContentAlignment = button2.VerticalContentAlignment;
        button1.HorizontalContentAlignment = button2.HorizontalContentAlignment;
        button1.Click += customProprButton_Click;

        stackPanel2.Children.Add(textBox1);
        stackPanel2.Children.Add(button1);
        firstBorder.Child = stackPanel2;
        paramStackPanel.Children.Add(firstBorder);
      }
    }

    /// <summary>
    /// Обрабатывает клик по кнопке удаления последнего не пустого параметра
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void MinusBtn_Click(object sender, RoutedEventArgs e)
    {
      var paramStackPanel = (FamParameterNameListView.Items[0] as StackPanel);
      // The last row is kept, so PlusBtn_Click always has a row to clone.
      if (paramStackPanel.Children.Count > 1)
      {
        paramStackPanel.Children.RemoveAt(paramStackPanel.Children.Count - 1);
      }
    }

    /// <summary>
    /// Сохранение типоразмера
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void SaveFileTypeBtn(object sender, RoutedEventArgs e)
    {
      var dialog = new SaveFileSimplyfiedDialog(document);
      dialog.Owner = this;
      var res = dialog.ShowDialog();

      if (res == true)
      {
        // dialog.Tag holds the chosen family path. An empty path stops the save at the next check.
        ApplicationSettings.PathForFamily = dialog.Tag.ToString();
        ApplicationSettings.TemplateFileName = dialog.SelectedTemplateFileName;


        if (!string.IsNullOrEmpty(ApplicationSettings.PathForFamily))
        {
          // Parameters are copied into ApplicationSettings because this window closes. A new
          // window opened with the continuation flag rebuilds famParameters from this list.
          ApplicationSettings.Parameters = new List<ParametersBL.FamlParameter>();
          famParameters.ForEach(x => ApplicationSettings.Parameters.Add(new ParametersBL.FamlParameter(x)));
          // The current rows and separator are written to the document first. The later
          // FillProportiesAndEntparams continuation branch reads them back from
          // CurrentStateForEditTag.
          SaveParametersMem();
          ApplicationSettings.CurrentState = RequestId.CreateFamily;
          ApplicationFacade.MakeRequestWithoutForm(ApplicationSettings.CurrentState);
          // Closing happens after CurrentState is set to CreateFamily, so OnClosed keeps the
          // settings the pending request needs.
          Close();
        }
      }
    }

    /// <summary>
    /// Закрытие окна
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void CancelBtn_Click(object sender, RoutedEventArgs e)
    {
      Close();
    }

    /// <summary>
    /// Срабатывает при закрытии окна
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnClosed(object sender, EventArgs e)
    {
      // Every close except a save that starts family creation clears the shared settings.
      if (ApplicationSettings.CurrentState != RequestId.CreateFamily)
      {
        ApplicationSettings.ResetAllSettings();
      }
    }

    /// <summary>
    /// Срабатывает при нажатии на кнопку, которая применяет введенные в форму настройки к выбранному типу сборки
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void ApplyButton_Click(object sender, RoutedEventArgs e)
    {
      // The window closes only when ApplyParams has actually written the attributes. A failed
      // check leaves the form open for correction.
      bool isValidState = ApplyParams();
      if (isValidState)
      {
        sendReqApply();
        this.Close();
      }

    }

    /// <summary>
    /// Срабатывает при отправке запроса на применение настроек к выбранному типу сборки
    /// </summary>
    private void sendReqApply()
    {
      Main.ApplyToTypesWithParameterValue(document);
      return;
    }


    /// <summary>
    /// Validates the form and writes the attributes. It returns true only when a valid separator, a
    /// bound parameter in every row, no duplicate names and at least one row all hold. Each check
    /// runs only when the earlier ones passed, tracked by haveToBreak. A rejected custom separator
    /// flashes the border of the custom text box. A row without a parameter, or duplicate names,
    /// shows a warning box instead.
    /// </summary>
    private bool ApplyParams()
    {
      bool haveToBreak = false;
      bool paramUpdateState = false;
      List<ParametersBL.FamlParameter> inFaces;

      // The combo box must have a selected item here. FillParameters makes sure of this on load by
      // selecting an index or item.
      string plantingMark = ((ComboBoxItemsModel)comBoxEntparamssId.SelectedItem).Name;
      if (((ComboBoxItemsModel)comBoxEntparamssId.SelectedItem).IsCustom == true)
      {
        plantingMark = customEntparamssId.Text;

        // Only a custom separator is checked with NamingUtils. Predefined separators are accepted
        // as they are.
        if (!NamingUtils.IsValidName(plantingMark))
        {
          haveToBreak = true;
        }
      }

      if (!haveToBreak)
      {
        inFaces = new List<ParametersBL.FamlParameter>();
        var stackPanel = FamParameterNameListView.Items[0] as StackPanel;

        /// Перебираем параметры в списке
        foreach (var childItemBorder in stackPanel.Children)
        {
          var stackPanel1 = (childItemBorder as Border).Child as StackPanel;
          var textBox = stackPanel1.Children[0] as TextBox;
          // A row whose text never matched a parameter has a null DataContext. The first such row
          // stops the loop and blocks the apply.
          if (textBox.DataContext != null)
          {
            inFaces.Add((ParametersBL.FamlParameter)textBox.DataContext);
          }
          else
          {
            haveToBreak = true;
            MessageBox.Show(LocalizationHelper.GetLocalizedString("Subcommand.PlantMixParameterSettings.PlantPlantMixParam.TooltipCommand8"), LocalizationHelper.GetLocalizedString("Subcommand.PlantMixParameterSettings.PlantPlantMixParam.TooltipCommand9"), MessageBoxButton.OK, MessageBoxImage.Warning);
            break;
          }
        }

        if (!haveToBreak)
        {
          /// Проверяем были ли продублированы параметры
          var groupedPar = inFaces.GroupBy(x => x.Name).Select(g => g.First()); ;
          // Grouping by Name keeps one parameter per name. For example, rows A, B, A give 2 groups
          // against 3 entries, so the apply is rejected.
          if (groupedPar.Count() != inFaces.Count)
          {
            haveToBreak = true;
            MessageBox.Show(LocalizationHelper.GetLocalizedString("Subcommand.PlantMixParameterSettings.ParametersBL.FamlParameter.SolutionParamtName"), LocalizationHelper.GetLocalizedString("Subcommand.PlantMixParameterSettings.PlantPlantMixParam.TooltipCommand9"), MessageBoxButton.OK, MessageBoxImage.Warning);
          }

          /// Проверяем, что добавлен хотя бы 1 параметр
          if (!haveToBreak)
          {
            // An empty row list stops the apply without a message.
            if (!inFaces.Any())
            {
              haveToBreak = true;
            }

            if (!haveToBreak)
            {
              // The ordered row parameters and the separator are passed together. Row order
              // decides the order of parts in the tag.
              Main.UpdateAssemblyParameterAttributes(document, inFaces, plantingMark);
              paramUpdateState = true;
            }

          }
        }
      }

      else
      {
        // Reached only when the custom separator name is invalid. The keyframes change the border
        // color at 0.5 s and set the second color at 1 s.
        var animation = new ColorAnimationUsingKeyFrames();
        animation.KeyFrames = new ColorKeyFrameCollection();
        animation.KeyFrames.Add(new DiscreteColorKeyFrame((Color)ColorConverter.ConvertFromString("#FFFF352B"), KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.5))));
        animation.KeyFrames.Add(new DiscreteColorKeyFrame((Color)ColorConverter.ConvertFromString("#FFABADB3"), KeyTime.FromTimeSpan(TimeSpan.FromSeconds(1))));

        var storyboard = new Storyboard();
        storyboard.Children.Add(animation);
        Storyboard.SetTarget(storyboard, customEntparamssId);
        Storyboard.SetTargetProperty(storyboard, new PropertyPath("BorderBrush.Color"));
        storyboard.Begin();
      }

      return paramUpdateState;
    }

    /// <summary>
    /// Функция запроса на перезапись параметров при применении
    /// </summary>
    private void SaveParametersMem()
    {
      // Saves a snapshot of the rows without checking them. Unlike ApplyParams, an unbound row is
      // saved as an empty FamlParameter, so the row count and positions are kept for the reopened
      // form.
      List<ParametersBL.FamlParameter> inFaces = new List<ParametersBL.FamlParameter>();
      ComboBoxItemsModel selected = (comBoxEntparamssId.SelectedItem as ComboBoxItemsModel);

      string plantingMark = selected.Name;
      if (selected.IsCustom == true)
      {
        plantingMark = customEntparamssId.Text;
      }


      var stackPanel = FamParameterNameListView.Items[0] as StackPanel;

      /// Перебираем параметры в списке
      foreach (var childItemBorder in stackPanel.Children)
      {
        var stackPanel1 = (childItemBorder as Border).Child as StackPanel;
        TextBox textBox = stackPanel1.Children[0] as TextBox;
        if (textBox.DataContext != null)
        {
          inFaces.Add((ParametersBL.FamlParameter)textBox.DataContext);
        }
        else
        {
          inFaces.Add(new ParametersBL.FamlParameter());
        }
      }

      // With at least one row always present, this list is not empty after the loop.
      if (inFaces.Any())
      {
        Main.SaveCurrentState(document, inFaces, plantingMark);
      }
    }

    /// <summary>
    /// Заполнение комбо-бокса с настройками сборки в зависимости от сохраненности настроек или от конкретного пути к файлу со стораджем
    /// </summary>
    /// <param name="isContinuation">Состояние продолжения раьоты с ранее сохраненной формой</param>
    /// <param name="pathToFamily">Путь к семейству для чтения стораджа</param>
    private void FillProportiesAndEntparams(bool isContinuation, string pathToFamily)
    {
      List<string> parameters = new List<string>();
      string separator = null;
      List<string> savedPlantMarks = null;

      /// Заполнение по конкретному пути к семейству
      if (isContinuation == false)
      {
        // A first open reads the tag settings from document storage. A continuation reads the
        // snapshot that SaveParametersMem wrote. Both JSON shapes provide Attributes, Types and
        // Separator.
        string familySettings = Common.StorageUtils.GetFromDocument(document, Common.ProstoreKeys.PlantingMixPlantedTagStorage);
        var deserializedObj = JsonConvert.DeserializeObject<JsonPlantingMixParameter>(familySettings);

        string familySettingsEntParamm = Common.StorageUtils.GetFromDocument(document, Common.ProstoreKeys.TagStorage);
        parameters = deserializedObj.Attributes;
        savedPlantMarks = deserializedObj.Types;
        separator = deserializedObj.Separator;

      }

      /// Заполнение после сохранения параметров
      else
      {
        string familySettings = Common.StorageUtils.GetFromDocument(document, Common.ProstoreKeys.CurrentStateForEditTag);
        var deserializedObj = JsonConvert.DeserializeObject<JsonCurrentStateForEditTag>(familySettings);
        parameters = deserializedObj.Attributes;
        savedPlantMarks = deserializedObj.Types;
        separator = deserializedObj.Separator;
      }

      // The path argument is not read on either branch, and only the deserialized lists and
      // separator are passed on.
      FillParameters(parameters, savedPlantMarks, separator);
      return;
    }


    /// <summary>
    /// Заполнение списка параметров на основе json объекта
    /// </summary>
    /// <param name="parameters">Спиок параметров со знаком субсимволом</param>
    /// <param name="savedEntparams">Список сохраненных обозначений сборок</param>
    /// <param name="separator">Сохраненный разделитель</param>
    private void FillParameters
    (
      List<string> parameters,
      List<string> savedEntparams,
      string separator
    )
    {
      // With no known parameters, no row, DataContext or separator selection changes.
      if (famParameters.Any())
      {
        var mainStackPanel = FamParameterNameListView.Items[0] as StackPanel;
        bool haveToSkip = false;

        if (parameters != null)
        {
          if (parameters.Any())
          {
            haveToSkip = true;
            
            // The row arithmetic assumes the list starts with two rows. One attribute removes one
            // row, two keep both, and n > 2 adds n − 2. For example, 5 attributes add 3 clones,
            // giving 5 rows.
            if (parameters.Count == 1)
            {
              mainStackPanel.Children.RemoveAt(mainStackPanel.Children.Count - 1);
            }

            else if (parameters.Count > 2)
            {
              // Each clone copies the first row the same way PlusBtn_Click does, including the
              // shared binding and both handlers.
              for (int i = 0; i < parameters.Count - 2; i++)
              {
                var firstBorder = new Border();
                var stackPanel1 = (mainStackPanel.Children[0] as Border).Child as StackPanel;

                firstBorder.BorderBrush = (mainStackPanel.Children[0] as Border).BorderBrush;
                firstBorder.BorderThickness = (mainStackPanel.Children[0] as Border).BorderThickness;
                firstBorder.Margin = new Thickness(0, -2, 0, 0);

                var stackPanel2 = new StackPanel();
                stackPanel2.Margin = stackPanel1.Margin;
                stackPanel2.Orientation = stackPanel1.Orientation;
                stackPanel2.Width = stackPanel1.Width;
                stackPanel2.Height = stackPanel1.Height;

                var textBox1 = new TextBox();
                var textBox2 = (stackPanel1.Children[0] as TextBox);
                var line1 = textBox2.GetBindingExpression(TextBox.TextProperty);
                textBox1.SetBinding(TextBox.TextProperty, line1.ParentBinding);
                textBox1.Height = textBox2.Height;
                textBox1.Width = textBox2.Width;
                textBox1.Margin = textBox2.Margin;
                textBox1.BorderThickness = textBox2.BorderThickness;
                textBox1.TextAlignment = textBox2.TextAlignment;
                textBox1.VerticalAlignment = textBox2.VerticalAlignment;
                textBox1.VerticalContentAlignment = textBox2.VerticalContentAlignment;
                textBox1.LostFocus += textBox_LostFocus;

                var button1 = new Button();
                var button2 = (stackPanel1.Children[1] as Button);
                button1.Height = button2.Height;
                button1.Width = button2.Width;
                button1.Margin = button2.Margin;
                button1.Content = button2.Content;
                button1.Background = button2.Background;
                button1.BorderBrush = button2.BorderBrush;
                button1.FontSize = button2.FontSize;
                button1.VerticalContentAlignment = button2.VerticalContentAlignment;
                button1.HorizontalContentAlignment = button2.HorizontalContentAlignment;
                button1.Click += customProprButton_Click;

                stackPanel2.Children.Add(textBox1);
                stackPanel2.Children.Add(button1);
                firstBorder.Child = stackPanel2;
                mainStackPanel.Children.Add(firstBorder);
              }
            }

            /// Заполняем комбо бокс с семействами сборок, каждый из параметров описывает конкретную сободочуную сборку
            for (int i = 0; i < parameters.Count; i++)
            {
              // Row i is bound to saved attribute i. It is left unbound when no parameter of that
              // name exists, which later blocks ApplyParams.
              bool haveReqParams = false;
              var stackPanel1 = (mainStackPanel.Children[i] as Border).Child as StackPanel;

              // Saved types count only when there is one per attribute. Otherwise each row falls
              // back to the lookup for a non-shared parameter.
              if (savedEntparams.Any())
              {
                if (savedEntparams.Count == parameters.Count)
                {
                  // A type containing '-' marks a shared parameter. For example, "X-Y" splits into
                  // 2 parts, so only shared parameters named parameters[i] are taken.
                  if (savedEntparams[i].Split('-').Count() > 1)
                  {
                    var resParam = famParameters.Where(x => x.IsSharedParameter).Where(x => x.Name == parameters[i]).ToList();
                    if (resParam.Any())
                    {
                      var textBox = (stackPanel1.Children[0] as TextBox);
                      textBox.DataContext = resParam.First();
                      haveReqParams = true;
                    }
                  }

                  else
                  {
                    // A type equal to the localized unused-parameter text picks a non-shared
                    // parameter with that name.
                    if (savedEntparams[i] == LocalizationHelper.GetLocalizedString("PlantingMixPlant.UnusedParameter"))
                    {
                      var resParam = famParameters.Where(x => !x.IsSharedParameter).Where(x => x.Name == parameters[i]).ToList();
                      if (resParam.Any())
                      {
                        var textBox = (stackPanel1.Children[0] as TextBox);
                        textBox.DataContext = resParam.First();
                        haveReqParams = true;
                      }
                    }
                  }
                }
              }
       
              // If neither rule found a parameter, the name is tried once more among non-shared
              // parameters only.
              if (!haveReqParams)
              {
                var resParamCurr = famParameters.Where(x => !x.IsSharedParameter).Where(x => x.Name == parameters[i]).ToList();
                if (resParamCurr.Any())
                {
                  var textBox = (stackPanel1.Children[0] as TextBox);
                  textBox.DataContext = resParamCurr.First();
                }
              }
            }
          }
        }

        // With no saved attributes, the default rows take famParameters[0] and famParameters[2].
        // This needs at least three parameters and two rows.
        if (!haveToSkip)
        {
          /// Стандартное заполенение номера пачки
          var currentPar = famParameters[0];
          var stackPanel1 = (mainStackPanel.Children[0] as Border).Child as StackPanel;
          var textBoxMy = (stackPanel1.Children[0] as TextBox);
          textBoxMy.DataContext = currentPar;

          /// Стандартное заполенение номера сорта
          currentPar = famParameters[2];
          var stackPanel2 = (mainStackPanel.Children[1] as Border).Child as StackPanel;
          var textBoxPlant = (stackPanel2.Children[0] as TextBox);
          textBoxPlant.DataContext = currentPar;
        }


        bool haveToBreakComboBoxSet = false;
        if (separator != null)
        {
          // The last combo item is left out of the search because it is the custom entry. A
          // separator found among the predefined items is selected directly.
          var someComboBoxParams = comboBoxEntparam.Take(comboBoxEntparam.Count - 1).Where(x => x.Name == separator).ToList();

          /// Стандартное значение для комбобокса
          if (someComboBoxParams.Any())
          {
            comBoxEntparamssId.SelectedItem = someComboBoxParams.First();
            haveToBreakComboBoxSet = true;
          }

          else
          {
            // An unknown separator selects the custom entry and puts the saved text into the
            // custom box, where ApplyParams will check it.
            comBoxEntparamssId.SelectedItem = comboBoxEntparam.Last();
            customEntparamssId.Text = separator;
            haveToBreakComboBoxSet = true;
          }
        }

        if (!haveToBreakComboBoxSet)
        {
          // Without a saved separator, the first predefined item is selected.
          comBoxEntparamssId.SelectedIndex = 0;
        }
      }

      return;
    }


    /// <summary>
    /// Позволяет вводить текст только корректный текст
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void textBox_LostFocus(object sender, RoutedEventArgs e)
    {
      if (sender == null) { return; }

      TextBox currentTextBox = sender as TextBox;
      if (currentTextBox == null) { return; }
      // Clearing the text unbinds the row, which ApplyParams then reports as an empty parameter.
      if (currentTextBox.Text == string.Empty)
      {
        currentTextBox.DataContext = null; return;
      }

      // An exact, case-sensitive name match binds the first parameter with that name and ends the
      // check.
      bool haveTobreak = TrySetCurrentStateToSessionData(currentTextBox);
      if (haveTobreak) { return; }


      var someControlEnitity = sender as Control;
      var parent = someControlEnitity.Parent;

      // No warning is shown when focus went nowhere, to the repair button, or to the button in the
      // same row. That lets the user move from a typed name to the row's own picker.
      if(TryHaveCustomFocus(parent)) return;


      // The invalid name is reported with a Revit TaskDialog.
      TaskDialog.Show(LocalizationHelper.GetLocalizedString("RevitAPI.TaskDialog.Title"), LocalizationHelper.GetLocalizedString("RevitAPI.TaskDialog.Parameter"));

      // The unbind is queued on the dispatcher instead of run inline, so it happens after the
      // current focus-change handling ends.
      Dispatcher.BeginInvoke(new ThreadStart(() =>
      {
        (sender as TextBox).DataContext = null;
      }));

      return;
    }

    /// <summary>
    /// Позволяет заполнять поле ввода проверяя введенные данные
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void customProprButton_Click(object sender, RoutedEventArgs e)
    {
      var someButton = e.Source as System.Windows.Controls.Button;
      // The row's TextBox is found as the first child of the button's parent panel, which matches
      // the row layout built in XAML and by the cloning code.
      var stackPanel = (someButton.Parent as StackPanel);
      var currentTextBox = stackPanel.Children[0] as TextBox;
      var dialog = new ParameterCustomizationForm(document, uploader);
      dialog.Owner = this;
      dialog.ShowDialog();

      // Reloaded after the modal dialog closes, because the dialog can change the uploader's
      // parameter list. Later name lookups and the row cap use the new list.
      famParameters = uploader.AllParameters;
      // IsChecked.Value assumes the check box is not in the indeterminate state.
      uploader.IsCustomParametersEnabled = dialog.CustomParametersCheckBox.IsChecked.Value;

      ParametersBL.FamlParameter choosedParam = dialog.Tag as ParametersBL.FamlParameter;
      if (choosedParam != null)
      {
        // Setting null first makes the bindings re-evaluate even when the chosen parameter is the
        // same object already bound.
        currentTextBox.DataContext = null;
        currentTextBox.DataContext = choosedParam;
      }


      // The choice is applied again through the dispatcher. A LostFocus handler queued by the
      // dialog may clear the DataContext, and this later callback restores the chosen parameter.
      Dispatcher.BeginInvoke(new ThreadStart(() =>
      {
        if (choosedParam != null) currentTextBox.DataContext = choosedParam;
      }));

    }

    /// <summary>
    /// Запись в поле текущей специфики
    /// </summary>
    /// <param name="currentTextBox">Текущее поле</param>
    /// <returns>Состояние - производилась ли запись</returns>
    private bool TrySetCurrentStateToSessionData(TextBox currentTextBox)
    {
      string txtToFind = currentTextBox.Text;
      // Returns true only when a parameter name equals the typed text exactly. The first match
      // wins if names repeat.
      var res = famParameters.Where(x => x.Name == txtToFind).ToList();

      if (res.Any())
      {
        currentTextBox.DataContext = res.FirstOrDefault();
        return true;
      }

      return false;
    }

    /// <summary>
    /// Обработка не старндартного выхода на событие "LostFocus"
    /// </summary>
    /// <param name="parent">Родительский контроллер</param>
    /// <returns>Состояние - дожна ли программа корректно выйти или нет</returns>
    private bool TryHaveCustomFocus(DependencyObject parent)
    {
      var focusControl = FocusManager.GetFocusedElement(this);
      // True stops the warning in textBox_LostFocus. Each case checks where focus moved within
      // this window.
      if (focusControl == null || TryHaveCustomControl(focusControl) || TryHaveCustomCall(focusControl, parent))
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// Находится ли фокус на кнопке восстановления семейства
    /// </summary>
    /// <param name="focusControl"></param>
    /// <returns></returns>
    private bool TryHaveCustomControl(IInputElement focusControl)
    {
      // The null-conditional with ?? false handles focus on something that is not a button, which
      // gives false.
      if ((focusControl as System.Windows.Controls.Button)?.Name.Equals("btnRepairFamily") ?? false)
        return true;
      return false;
    }

    /// <summary>
    /// Присутвуют ли дочерние кнопки, в случае наличия которых выйди из программы штатно
    /// </summary>
    /// <param name="focusControl">Текущий контроллер</param>
    /// <param name="parent">Родительский контроллер</param>
    /// <returns></returns>
    private bool TryHaveCustomCall(IInputElement focusControl, DependencyObject parent)
    {
      var res = focusControl as System.Windows.Controls.Button;
      if (res == null) { return false; }
      // The focused button is compared by reference with the parent of the text box that lost
      // focus. That parent is the row's StackPanel, so only the same row's button matches.
      if (res.Parent == parent) { return true; }

      return false;
    }

    /// <summary>
    /// The explicit ICloseable implementation lets code holding only the interface close the window
    /// through Window.Close.
    /// </summary>
    void ICloseable.Close()
    {
      base.Close();
    }
  }
}
