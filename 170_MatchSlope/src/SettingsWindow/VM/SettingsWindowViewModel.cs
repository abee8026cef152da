/*
 * View model for the slope-matching settings dialog. The constructor builds four combo box
 * entries, one per shape-copy direction, and enables each according to which meshes exist. It
 * preselects the start option's type when that entry is enabled, otherwise the first enabled
 * entry. Setters raise PropertyChanged for binding, and ImageVisibility also rewrites the toggle
 * button caption. Ok closes the window and sets IsSucceed. A caller can then read Options, which
 * packs the selected type, elevation offset, accuracy and reset flag into a new SlopeCloneOptions.
 */
using Autodesk.Revit.DB;
using MatchSlope.Annotations;
using MatchSlope.Common;
using MatchSlope.Common.MultilangManagerNS;
using MatchSlope.MVVM.View;
using MatchSlope.MVVM.VM;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;

namespace MatchSlope.SettingsWindow.VM
{
  // ReSharper disable once InconsistentNaming
  public class SettingsWindowViewModel : INotifyPropertyChanged
  {
    bool _isRelatedElevationValid;
    bool _isSucceed;
    List<ComboBoxItem> _comboBoxItems;
    ComboBoxItem _selectedItem;
    Visibility _imageVisibility;
    private string _buttonText;
    private double _relatedElevationDouble;
    private bool _isOkEnabled;
    private double _accuracy;
    private bool _isResetShape;
    Document _document;

    /// <summary>
    /// startOptions supplies the initial selection, offset, accuracy and reset flag; the three
    /// booleans only decide which entries are enabled.
    /// </summary>
    public SettingsWindowViewModel(Document document, SlopeCloneOptions startOptions, bool isVariableFloorExist, bool isAnyTopMeshExist, bool isAnyBottomMeshExist)
    {
      Document = document;
      ComboBoxItems = InitializeComboBoxItems(isVariableFloorExist, isAnyTopMeshExist, isAnyBottomMeshExist);
      if (ComboBoxItems.Any())
      {
        // Example: if the start type is BaseToTop while a variable floor exists, that entry is
        // disabled. The fallback below then picks TopToTop, provided a top mesh exists.
        var selected = ComboBoxItems.Where(x => x.IsEnabled).FirstOrDefault(x => x.Type.Equals(startOptions.Type));
        // First throws InvalidOperationException when every entry is disabled, for example when
        // isAnyTopMeshExist and isAnyBottomMeshExist are both false.
        if (selected == null) selected = ComboBoxItems.First(x => x.IsEnabled);
        SelectedItem = selected;
      }

      // Going through the setter also fills ButtonText, so the button starts with the Show
      // caption.
      ImageVisibility = Visibility.Collapsed;
      RelatedElevationDouble = startOptions.Offset;
      // The setter also sets IsOkEnabled to true.
      IsRelatedElevationValid = true;
      // Only Ok turns this to true, so a dialog closed any other way reports false.
      IsSucceed = false;

      Accuracy = startOptions.Accuracy;
      IsResetShape = startOptions.IsResetShape;
    }

    public event PropertyChangedEventHandler PropertyChanged;
    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    private void Cancel(ICloseable window)
    {
      window?.Close();
    }
    /// <summary>
    /// Unlike Cancel, this records success; with a null window nothing is closed, but IsSucceed is
    /// still set.
    /// </summary>
    private void Ok(ICloseable window)
    {
      window?.Close();
      IsSucceed = true;
    }

    public Document Document
    {
      get => _document;
      set
      {
        _document = value;
        OnPropertyChanged(nameof(Document));
      }
    }

    public List<ComboBoxItem> ComboBoxItems
    {
      get => _comboBoxItems;
      set
      {
        _comboBoxItems = value;
        OnPropertyChanged(nameof(ComboBoxItems));
      }
    }

    public ComboBoxItem SelectedItem
    {
      get => _selectedItem;
      set
      {
        _selectedItem = value;
        OnPropertyChanged(nameof(SelectedItem));
      }
    }

    public Visibility ImageVisibility
    {
      get => _imageVisibility;
      set
      {
        _imageVisibility = value;
        // ButtonText is recomputed and announced before ImageVisibility's own notification.
        ButtonText = CreateButtonText(_imageVisibility);
        OnPropertyChanged(nameof(ImageVisibility));
      }
    }

    private void ShowHideImage(object obj)
    {
      // Any value other than Collapsed, including Hidden, switches the image to Collapsed.
      if (ImageVisibility.Equals(Visibility.Collapsed))
      {
        ImageVisibility = Visibility.Visible;
      }
      else
      {
        ImageVisibility = Visibility.Collapsed;
      }
    }

    private List<ComboBoxItem> InitializeComboBoxItems(
      bool isVariableFloorExist,
      bool isAnyTopMeshExist, 
      bool isAnyBottomMeshExist)
    {
      // This order is the combo box order and also the order in which the constructor looks for a
      // fallback entry.
      return new[] { 
        ShapeCopyType.TopToTop, 
        ShapeCopyType.BaseToBase, 
        ShapeCopyType.BaseToTop,
        ShapeCopyType.TopToBase }
      .Select(x => new ComboBoxItem(x, isVariableFloorExist, isAnyTopMeshExist, isAnyBottomMeshExist))
        .ToList();
    }

    private string CreateButtonText(Visibility visibility)
    {
      // The extra space goes after the Show text but before the Hide text.
      return visibility.Equals(Visibility.Collapsed)
          ? LocalizationHelper.GetText(MultiLangKey.StrShow) + " "
          : " " + LocalizationHelper.GetText(MultiLangKey.StrHide);
    }

    public string ButtonText
    {
      get => _buttonText;
      set
      {
        _buttonText = value;
        OnPropertyChanged(nameof(ButtonText));
      }
    }

    public RelayCommand ShowHideCommand
    {
      get
      {
        // Each read of this property, and of the two below, builds a new command instance.
        return new RelayCommand(ShowHideImage, null); 
      }
    }

    public RelayCommand<ICloseable> CancelCommand
    {
      get
      {
        return new RelayCommand<ICloseable>(Cancel); 
      }
    }

    public RelayCommand<ICloseable> OkCommand
    {
      get
      {
        return new RelayCommand<ICloseable>(Ok); 
      }
    }

    public double RelatedElevationDouble
    {
      get => _relatedElevationDouble;
      set
      {
        _relatedElevationDouble = value;
        OnPropertyChanged(nameof(RelatedElevationDouble));
      }
    }

    public bool IsRelatedElevationValid
    {
      get => _isRelatedElevationValid;
      set
      {
        _isRelatedElevationValid = value;
        // The OK button's enabled state follows elevation validity directly.
        IsOkEnabled = IsRelatedElevationValid;
        OnPropertyChanged(nameof(IsRelatedElevationValid));
      }
    }

    public bool IsSucceed
    {
      get => _isSucceed;
      // The private setter raises no PropertyChanged, so bindings are not told when it changes.
      private set => _isSucceed = value;
    }

    public bool IsOkEnabled
    {
      get => _isOkEnabled;
      set
      {
        _isOkEnabled = value;
        OnPropertyChanged(nameof(IsOkEnabled));
      }
    }

    public SlopeCloneOptions Options
    {
      get
      {
        // Built fresh on each read from the values current at that moment.
        return new SlopeCloneOptions(SelectedItem.Type, RelatedElevationDouble, Accuracy, IsResetShape);
      }
    }

    public double Accuracy
    {
      get => _accuracy;
      set
      {
        _accuracy = value;
        OnPropertyChanged(nameof(Accuracy));
      }
    }

    public bool IsResetShape
    {
      get => _isResetShape;
      set
      {
        _isResetShape = value;
        OnPropertyChanged(nameof(IsResetShape));
      }
    }

    /// <summary>
    /// Fixed entry pairing a direction with its localized name and whether it can be chosen; all
    /// three are set in the constructor.
    /// </summary>
    public class ComboBoxItem
    {
      readonly string _name;
      readonly ShapeCopyType type;
      readonly bool _isEnabled;

      public ComboBoxItem(ShapeCopyType type, bool isVariableFloorExist, bool isAnyTopMeshExist, bool isAnyBottomMeshExist)
      {
        this.type = type;
        _name = InitializeName(type);
        // InitializeIsEnabled reads Type, so the type field has to be assigned before this call,
        // as it is above.
        _isEnabled = InitializeIsEnabled(isVariableFloorExist, isAnyTopMeshExist, isAnyBottomMeshExist);
      }

      /// <summary>
      /// TopToBase and BaseToBase need a bottom mesh, while TopToTop and BaseToTop need a top mesh.
      /// BaseToTop and BaseToBase are also disabled whenever a variable floor exists.
      /// </summary>
      private bool InitializeIsEnabled(bool isVariableFloorExist, bool isAnyTopMeshExist, bool isAnyBottomMeshExist)
      {
        var isEnabled = false;
        switch (Type)
        {
          case ShapeCopyType.TopToBase:
            isEnabled = isAnyBottomMeshExist;
            break;
          case ShapeCopyType.BaseToTop:
            isEnabled = !isVariableFloorExist && isAnyTopMeshExist;
            break;
          case ShapeCopyType.TopToTop:
            isEnabled = isAnyTopMeshExist;
            break;
          case ShapeCopyType.BaseToBase:
            isEnabled = !isVariableFloorExist && isAnyBottomMeshExist;
            break;
          default:
            // Reached only for an integer cast to ShapeCopyType outside the four named values.
            throw new ArgumentOutOfRangeException();
        }

        return isEnabled;
      }

      private string InitializeName(ShapeCopyType type)
      {
        switch (type)
        {
          case ShapeCopyType.TopToBase:
            return LocalizationHelper.GetText(MultiLangKey.StrTopToBase);
          case ShapeCopyType.BaseToTop:
            return LocalizationHelper.GetText(MultiLangKey.StrBaseToTop);
          case ShapeCopyType.TopToTop:
            return LocalizationHelper.GetText(MultiLangKey.StrTopToTop);
          case ShapeCopyType.BaseToBase:
            return LocalizationHelper.GetText(MultiLangKey.StrBaseToBase);
          default:
            // An undefined type gets an empty name here, but the constructor then throws in
            // InitializeIsEnabled.
            return string.Empty;
        }
      }

      public string Name => _name;

      public ShapeCopyType Type => type;

      public bool IsEnabled => _isEnabled;
    }
  }
}
