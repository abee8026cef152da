/*
 * View model for the extraction settings window. The constructor loads ExtractionOptions into
 * bindable properties, each setter raises PropertyChanged with a name taken from StringTable, and
 * BuildSettings packs the chosen values back into options. OK sets the confirmed flag before
 * closing the window, Cancel only closes it, and WasConfirmed tells which one happened. Changing
 * SelectionType updates the pick step in SelectionResultHolder and sends Esc, and SelectedCount
 * decides whether OK is enabled.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Converters;
using Autodesk.Revit.DB;
using EnvExtractSurfaceContours.Common;

partial class SettingsViewModel : INotifyPropertyChanged
{
 private Document document;
 private bool confirmed;

 public SettingsViewModel(Document document, ExtractionOptions options)
 {
  // Must come first, because GetLineStyles below opens a transaction on the stored document.
  Initialize(document);
  RadioButtonText = qe();
  // Setting 0 also sets IsOkEnabled to false.
  SelectedCount = 0;
  // This setter has side effects even during construction: it updates SelectionResultHolder and
  // sends Esc.
  SelectionType = options.SelectionType;
  LineStyles = GetLineStyles();
  SelectedLineStyle = va(options);
  ExtractModes = CreateExtractModes();
  // Null when no item matches options.ExtractMode.
  SelectedExtractMode = FindExtractMode(options);
  PrimaryContoursOnly = options.PrimaryContoursOnly;
 }

 public event PropertyChangedEventHandler PropertyChanged;
 protected void OnPropertyChanged(string propertyName)
 {
  PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
 }

 /// <summary>
 /// Each read of these properties creates a new command object.
 /// </summary>
 public RelayCommand2<bl> OkCommand => new RelayCommand2<bl>(x => Confirm(x));
 public RelayCommand2<bl> CancelCommand => new RelayCommand2<bl>(x => Cancel(x));

 private void Cancel(bl window)
 {
  window?.__n2ec5616b7671c83e8dfe192f();
 }

 private void Confirm(bl window)
 {
  confirmed = true;
  window?.__n2ec5616b7671c83e8dfe192f();
 }

 private string radioButtonText;

 public string RadioButtonText
 {
  get { return radioButtonText; }
  set
  {
   radioButtonText = value;
   OnPropertyChanged(StringTable.oy(1449926401));
  }
 }

 private ExtractModeItem FindExtractMode(ExtractionOptions options)
 {
  return ExtractModes.FirstOrDefault(y => y.GetMode() == options.ExtractMode);
 }

 private ExtractModeItem[] CreateExtractModes()
 {
  // One item per ExtractMode value, in the order Enum.GetValues returns them.
  return Enum.GetValues(typeof(ExtractMode)).Cast<ExtractMode>()
   .Select(x => new ExtractModeItem(x)).ToArray();
 }

 private Element[] GetLineStyles()
 {
  using (var tr = new Transaction(document))
  {
   tr.Start(StringTable.oy(1449926399));
   // Line styles are read from a throwaway model line on a new sketch plane; the rollback removes
   // both from the document.
   var styles = document.Create.NewModelCurve(Line.CreateBound(XYZ.Zero, XYZ.BasisX),
     SketchPlane.Create(document, Plane.CreateByNormalAndOrigin(XYZ.BasisZ, XYZ.Zero)))
    .GetLineStyleIds().Select(document.GetElement).ToArray();
   tr.RollBack();
   return styles;
  }
 }

 private void Initialize(Document document)
 {
  this.document = document;
  confirmed = false;
 }

 private int selectedCount;

 // ReSharper disable once MemberCanBePrivate.Global
 public int SelectedCount
 {
  get { return selectedCount; }
  set
  {
   selectedCount = value;
   // Example: a count of 3 enables OK, and 0 disables it.
   IsOkEnabled = SelectedCount > 0;
   OnPropertyChanged(StringTable.oy(1449926383));
  }
 }


 private ContourSelectionMode selectionType;

 public ContourSelectionMode SelectionType
 {
  get { return selectionType; }
  set
  {
   selectionType = value;
   // The primary-contours-only option applies only to element selection.
   IsPrimaryContoursOnlyEnabled = SelectionType.Equals(ContourSelectionMode.Element);
   SelectionResultHolder.SetCurrentResult(GetPickStep());
   PressKey.Esc();
   OnPropertyChanged(StringTable.oy(1449926363));
  }
 }

 private PickStep GetPickStep()
 {
  switch (SelectionType)
  {
   case ContourSelectionMode.Element:
    return PickStep.Element;
   case ContourSelectionMode.Contour:
    return PickStep.Edge;
   default:
    // Any other mode throws here, which also makes the SelectionType setter throw.
    throw new ArgumentOutOfRangeException();
  }
 }

 private Element[] lineStyles;
 public Element[] LineStyles
 {
  get { return lineStyles; }
  set
  {
   lineStyles = value;
   OnPropertyChanged(StringTable.oy(1449926327));
  }
 }

 private Element selectedLineStyle;

 // ReSharper disable once MemberCanBePrivate.Global
 public Element SelectedLineStyle
 {
  get { return selectedLineStyle; }
  set
  {
   selectedLineStyle = value;
   OnPropertyChanged(StringTable.oy(1449926304));
  }
 }


 private ExtractModeItem[] extractModes;

 public ExtractModeItem[] ExtractModes
 {
  get { return extractModes; }
  set
  {
   extractModes = value;
   OnPropertyChanged(StringTable.oy(1449926296));
  }
 }

 private ExtractModeItem selectedExtractMode;

 public ExtractModeItem SelectedExtractMode
 {
  get { return selectedExtractMode; }
  set
  {
   selectedExtractMode = value;
   OnPropertyChanged(StringTable.oy(1449926283));
  }
 }

 private bool primaryContoursOnly;
 public bool PrimaryContoursOnly
 {
  get { return primaryContoursOnly; }
  set
  {
   primaryContoursOnly = value;
   OnPropertyChanged(StringTable.oy(1449926253));
  }
 }

 private bool isPrimaryContoursOnlyEnabled;
 public bool IsPrimaryContoursOnlyEnabled
 {
  get { return isPrimaryContoursOnlyEnabled; }
  set
  {
   isPrimaryContoursOnlyEnabled = value;
   OnPropertyChanged(StringTable.oy(1449926215));
  }
 }

 private bool isOkEnabled;
 public bool IsOkEnabled
 {
  get { return isOkEnabled; }
  set
  {
   isOkEnabled = value;
   OnPropertyChanged(StringTable.oy(1449926178));
  }
 }

 public bool WasConfirmed()
 {
  return confirmed;
 }

 public ExtractionOptions BuildSettings()
 {
  // Throws if no line style or no extract mode is selected, because their members are read
  // directly.
  return new ExtractionOptions(SelectionType, SelectedLineStyle.UniqueId, SelectedExtractMode.GetMode(), PrimaryContoursOnly);
 }
}
