/*
 * Backs the curb ramp form. It holds the ramp settings, the chosen face material and the undo/redo
 * menu state as bindable properties, and raises PropertyChanged for each change. The constructor
 * reads a JSON snapshot from the document through GetDataFromStorage and either restores the saved
 * values or falls back to built-in defaults. StorageData writes the current values back in one
 * transaction, so the two methods form a round trip. The three mode flags act as a radio group and
 * push the chosen mode into the shared ApplicationSettings.CurrentState, which StorageData later
 * saves as the mode string.
 */
using Autodesk.Revit.DB;
using CurbRampCreator.Entities;
using CurbRampCreator.Handlers;
using CurbRampCreator.PressKeyNS;
using EnvironmentTextBox;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using CurbRampCreator.Storage;
using CurbRampCreator.CurbRampCreatorView.ViewEntities;
using CurbRampCreator.CurbRampCreatorView.Controls;
using CurbRampCreator.CurbRampCreatorView.Parsers;
using ValidatorForBigValues.Modules;
using WindowHandler = CurbRampCreator.PressKeyNS.WindowHandler;

namespace CurbRampCreator.CurbRampCreatorView
{
    public class CurbRampViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Setting the mode and target properties here also changes
        /// ApplicationSettings.CurrentState and may call WindowHandler.CancelSelection, so building
        /// the view model has those side effects.
        /// </summary>
        public CurbRampViewModel(Document activeDoc)
        {
            // Doc must be set first, because GetDataFromStorage and GetMaterialsList both read the
            // document through it.
            Doc = activeDoc;
            StorageData storageData = GetDataFromStorage();
            clOldConnector unitsConvert = new clOldConnector(Doc);

            IsFormEnabled = true;
            IsOkEnabled = false;

            string asmName = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name;
            // Loads the PNG from the executing assembly's own Resources folder through a WPF pack
            // URI built from the assembly's runtime name.
            imageControl = new BitmapImage(new Uri(@"pack://application:,,,/" + asmName + ";component/Resources/ModeReferenceLines.png"));
            IsUndoEnabled = false;
            IsRedoEnabled = false;
            undoTransactionsCount = 0;
            redoTransactionsCount = 0;

            // The list is filled before the saved material is restored, because UpdateMaterial
            // searches it by id. It holds only Material elements, so the 'By elements' entry is
            // never in it.
            EnvFaceMaterials = GetMaterialsList();

            if (storageData != null)
            {
                string storageDataRampMode = storageData.RampMode;
                // The case labels match the RequestId names that StorageData saves through
                // CurrentState.ToString(). Any other saved string selects no mode and leaves all
                // three flags false.
                switch (storageDataRampMode)
                {
                    case "TwoPointsAutoMode":
                        TwoPointsWithFlaresMode = true;
                        break;
                    case "TwoPointsWithoutFlaresAutoMode":
                        TwoPointsWithoutFlaresMode = true;
                        break;
                    case "FourPointsManualMode":
                        FourPointsMode = true;
                        break;
                }
                SpecifyRampTarget = storageData.SpecifyRampTarget;
                PlaceRampFamily = storageData.PlaceRampForFamily;

                double? storageRunningSlopeDouble = storageData.RunningSlopeDouble;
                // A null saved slope falls back to 8 percent, converted to Revit's internal ratio
                // (0.08).
                if (storageRunningSlopeDouble is double pRunningSlope)
                {
                    RunningSlope = pRunningSlope;
                }
                else
                {
                    RunningSlope = UnitUtils.ConvertToInternalUnits(8d, DisplayUnitType.DUT_PERCENTAGE);
                }

                double? storageFlareLateralSlopeDouble = storageData.FlareLateralSlopeDouble;
                // A null saved flare slope falls back to 10 percent, which is 0.1 internally.
                if (storageFlareLateralSlopeDouble is double pFlareLaterSlope)
                {
                    FlareLateralSlope = pFlareLaterSlope;
                }
                else
                {
                    FlareLateralSlope = UnitUtils.ConvertToInternalUnits(10d, DisplayUnitType.DUT_PERCENTAGE);
                }

                RampHeight = storageData.RampHeight;
                OffsetFromTarget = storageData.OffsetFromTarget;

                // The 'By elements' choice is saved as the invalid element id string, so an equal
                // string restores that entry without any document lookup.
                if (storageData.FaceMaterial == ElementId.InvalidElementId.ToString())
                {
                    EnvFaceMaterialItem = new EnvFaceMaterial() { Id = ElementId.InvalidElementId.ToString(), Name = "By elements", ByElements = true };
                }
                else
                {
                    // Any other saved value must be an integer id string. If the id resolves to no
                    // element, or to an element that is not a Material, the choice falls back to
                    // 'By elements'.
                    int envFaceMaterialIDInt = int.Parse(storageData.FaceMaterial);
                    var elementFromStorage = activeDoc.GetElement(new ElementId(envFaceMaterialIDInt));
                    if (elementFromStorage != null)
                    {
                        var materialFromStorage = elementFromStorage as Material;
                        if (materialFromStorage != null)
                        {
                            // UpdateMaterial also falls back to 'By elements' when the material is
                            // absent from EnvFaceMaterials.
                            UpdateMaterial(materialFromStorage);
                        }
                        else
                        {
                            EnvFaceMaterialItem = new EnvFaceMaterial() { Id = ElementId.InvalidElementId.ToString(), Name = "By elements", ByElements = true };
                        }
                    }
                    else
                    {
                        EnvFaceMaterialItem = new EnvFaceMaterial() { Id = ElementId.InvalidElementId.ToString(), Name = "By elements", ByElements = true };
                    }
                }
            }
            else
            {
                // When nothing is saved, the defaults are: two-point mode with flares, target and
                // family placement on, 8 and 10 percent slopes, zero offset and 'By elements'.
                TwoPointsWithFlaresMode = true;
                SpecifyRampTarget = true;
                PlaceRampFamily = true;
                RunningSlope = UnitUtils.ConvertToInternalUnits(8d, DisplayUnitType.DUT_PERCENTAGE);
                FlareLateralSlope = UnitUtils.ConvertToInternalUnits(10d, DisplayUnitType.DUT_PERCENTAGE);
                // The default height is whatever clOldConnector.Convert returns for -4 between the
                // two clLengthUnit arguments.
                double rampHeight = unitsConvert.Convert(-4d, new clLengthUnit(clLengthUnit.UnitsName.Centimeters), new clLengthUnit(clLengthUnit.UnitsName.Millimeters));
                RampHeight = rampHeight;
                OffsetFromTarget = 0d;
                EnvFaceMaterialItem = new EnvFaceMaterial() { Id = ElementId.InvalidElementId.ToString(), Name = "By elements", ByElements = true };
            }
        }
        private Document doc;
        public Document Doc
        {
            get { return doc; }
            set { doc = value; OnPropertyChanged("Document"); }
        }

        private ImageSource imageControl;

        /// <summary>
        /// Must be assigned from outside before UpdateUndoRedoStatusAfterTransaction runs, since
        /// that method fills this control's undoControl and redoControl menus.
        /// </summary>
        private UndoRedo undoRedoControl;
        private bool isUndoEnabled;
        private bool isRedoEnabled;
        private bool twoPointsWithFlaresMode;
        private bool twoPointsWithoutFlaresMode;
        private bool fourPointsMode;
        private double runningSlope;
        private string runningSlopeWithUnits;
        private double flareLateralSlope;
        private string flareLateralSlopeWithUnits;
        private double rampHeight;
        private string rampHeightWithUnits;
        private double offsetFromTarget;
        private string offsetFromTargetWithUnits;
        private bool specifyRampTarget;
        private bool isFormEnabled;
        private bool placeRampFamily;
        private bool isSucceed = false;
        private bool isOkEnabled;
        /// <summary>
        /// UpdateUndoRedoStatusAfterTransaction changes both counters through these fields, so that
        /// path raises no notification for UndoTransactionsCount or RedoTransactionsCount.
        /// </summary>
        private int undoTransactionsCount;
        private int redoTransactionsCount;
        private List<EnvFaceMaterial> envFaceMaterials;
        private EnvFaceMaterial envFaceMaterialItem;
        /// <summary>
        /// Derived from EnvFaceMaterialItem in its setter. StorageData saves this id, not the item
        /// itself.
        /// </summary>
        private ElementId envFaceMaterialId;
        private string envFaceMaterialName;

        public UndoRedo UndoRedoControl { get => undoRedoControl; set { undoRedoControl = value; OnPropertyChanged("UndoRedoControl"); } }
        public ElementId EnvFaceMaterialId => envFaceMaterialId;
        public string EnvFaceMaterialName => envFaceMaterialName;
        public ImageSource Image => imageControl;

        public bool IsUndoEnabled { get => isUndoEnabled; set { isUndoEnabled = value; OnPropertyChanged("IsUndoEnabled"); } }
        public bool IsRedoEnabled { get => isRedoEnabled; set { isRedoEnabled = value; OnPropertyChanged("IsRedoEnabled"); } }
        /// <summary>
        /// Setting true clears the other two mode fields directly rather than through their
        /// setters, which avoids recursion. It then notifies them, records the mode in
        /// ApplicationSettings.CurrentState and cancels any selection. Setting false only stores
        /// and notifies, so all three flags can end up false.
        /// </summary>
        public bool TwoPointsWithFlaresMode
        {
            get => twoPointsWithFlaresMode;
            set
            {
                twoPointsWithFlaresMode = value;
                if (twoPointsWithFlaresMode == true)
                {
                    twoPointsWithoutFlaresMode = false;
                    fourPointsMode = false;
                    OnPropertyChanged("TwoPointsWithoutFlaresMode");
                    OnPropertyChanged("FourPointsMode");
                    ApplicationSettings.CurrentState = RequestId.TwoPointsAutoMode;
                    WindowHandler.CancelSelection();
                }
                OnPropertyChanged("TwoPointsWithFlaresMode");
            }
        }
        /// <summary>
        /// Follows the same radio-group rule as TwoPointsWithFlaresMode, recording
        /// RequestId.TwoPointsWithoutFlaresAutoMode.
        /// </summary>
        public bool TwoPointsWithoutFlaresMode
        {
            get => twoPointsWithoutFlaresMode;
            set
            {
                twoPointsWithoutFlaresMode = value;
                if (twoPointsWithoutFlaresMode == true)
                {
                    twoPointsWithFlaresMode = false;
                    fourPointsMode = false;
                    OnPropertyChanged("TwoPointsWithFlaresMode");
                    OnPropertyChanged("FourPointsMode");
                    ApplicationSettings.CurrentState = RequestId.TwoPointsWithoutFlaresAutoMode;
                    WindowHandler.CancelSelection();
                }
                OnPropertyChanged("TwoPointsWithoutFlaresMode");
            }
        }
        /// <summary>
        /// Follows the same radio-group rule, recording RequestId.FourPointsManualMode.
        /// </summary>
        public bool FourPointsMode
        {
            get => fourPointsMode;
            set
            {
                fourPointsMode = value;
                if (fourPointsMode == true)
                {
                    twoPointsWithFlaresMode = false;
                    twoPointsWithoutFlaresMode = false;
                    OnPropertyChanged("TwoPointsWithFlaresMode");
                    OnPropertyChanged("TwoPointsWithoutFlaresMode");
                    ApplicationSettings.CurrentState = RequestId.FourPointsManualMode;
                    WindowHandler.CancelSelection();
                }
                OnPropertyChanged("FourPointsMode");
            }
        }
        public double RunningSlope { get => runningSlope; set { runningSlope = value; OnPropertyChanged("RunningSlope"); } }
        public string RunningSlopeWithUnits { get => runningSlopeWithUnits; set { runningSlopeWithUnits = value; OnPropertyChanged("RunningSlopeWithUnits"); } }
        public double FlareLateralSlope { get => flareLateralSlope; set { flareLateralSlope = value; OnPropertyChanged("FlareLateralSlope"); } }
        public string FlareLateralSlopeWithUnits { get => flareLateralSlopeWithUnits; set { flareLateralSlopeWithUnits = value; OnPropertyChanged("FlareLateralSlopeWithUnits"); } }
        public double RampHeight { get => rampHeight; set { rampHeight = value; OnPropertyChanged("RampHeight"); } }
        public string RampHeightWithUnits { get => rampHeightWithUnits; set { rampHeightWithUnits = value; OnPropertyChanged("RampHeightWithUnits"); } }
        public double OffsetFromTarget { get => offsetFromTarget; set { offsetFromTarget = value; OnPropertyChanged("OffsetFromTarget"); } }
        public string OffsetFromTargetWithUnits { get => offsetFromTargetWithUnits; set { offsetFromTargetWithUnits = value; OnPropertyChanged("OffsetFromTargetWithUnits"); } }
        public bool SpecifyRampTarget
        {
            get => specifyRampTarget;
            set
            {
                specifyRampTarget = value;
                // Selection is cancelled only while ApplicationSettings.TargetPick equals
                // TargetElementPick.TargetPick. Otherwise the flag is just stored and notified.
                if (ApplicationSettings.TargetPick == TargetElementPick.TargetPick)
                {
                    WindowHandler.CancelSelection();
                }
                OnPropertyChanged("SpecifyRampTarget");
            }
        }
        public List<EnvFaceMaterial> EnvFaceMaterials { get => envFaceMaterials; set { envFaceMaterials = value; OnPropertyChanged("EnvFaceMaterials"); } }
        /// <summary>
        /// The value must be non-null and its Id must parse as an integer. The setter derives
        /// envFaceMaterialId and envFaceMaterialName from it before notifying; for example, the 'By
        /// elements' entry yields ElementId.InvalidElementId.
        /// </summary>
        public EnvFaceMaterial EnvFaceMaterialItem
        {
            get => envFaceMaterialItem;
            set
            {
                envFaceMaterialItem = value;
                int materialId = int.Parse(envFaceMaterialItem.Id);
                envFaceMaterialId = new ElementId(materialId);
                envFaceMaterialName = envFaceMaterialItem.Name;
                OnPropertyChanged("EnvFaceMaterialItem");
                OnPropertyChanged("EnvFaceMaterialName");
                OnPropertyChanged("ImageControl");
            }
        }
        public bool PlaceRampFamily { get => placeRampFamily; set { placeRampFamily = value; OnPropertyChanged("PlaceRampFamily"); } }
        public bool IsSucceed { get => isSucceed; set { isSucceed = value; OnPropertyChanged("IsSucceed"); } }
        public bool IsOkEnabled
        {
            get => isOkEnabled;
            set
            {
                isOkEnabled = value;
                OnPropertyChanged("IsOkEnabled");
            }
        }
        public bool IsFormEnabled
        {
            get => isFormEnabled;
            set
            {
                isFormEnabled = value;
                OnPropertyChanged("IsFormEnabled");
            }
        }

        public int UndoTransactionsCount
        {
            get => undoTransactionsCount;
            set
            {
                undoTransactionsCount = value;
                OnPropertyChanged("UndoTransactionsCount");
            }
        }

        public int RedoTransactionsCount
        {
            get => redoTransactionsCount;
            set
            {
                redoTransactionsCount = value;
                OnPropertyChanged("RedoTransactionsCount");
            }
        }

        private ICommand additionalActionSlopeInDegreesCommand;

        /// <summary>
        /// Created on first access and reused afterwards. It wraps AdditionalSlopeInDegreesAction
        /// as a Predicate&lt;double&gt;.
        /// </summary>
        public ICommand AdditionalActionSlopeInDegreesCommand
        {
            get
            {
                if (additionalActionSlopeInDegreesCommand == null)
                    additionalActionSlopeInDegreesCommand = new RelayCommandWithResult(new Predicate<double>(AdditionalSlopeInDegreesAction));
                return additionalActionSlopeInDegreesCommand;
            }
        }

        /// <summary>
        /// Converts the internal slope ratio to degrees and accepts anything up to 75 degrees
        /// inclusive. A ratio of 0.08 is about 4.6 degrees and passes; a ratio of 4 is about 76
        /// degrees and fails.
        /// </summary>
        public bool AdditionalSlopeInDegreesAction(double internalSlope)
        {
            var degreesValue = UnitUtils.ConvertFromInternalUnits(internalSlope, DisplayUnitType.DUT_SLOPE_DEGREES);
            if (degreesValue <= 75)
            {
                return true;
            }
            return false;
        }

        private List<EnvFaceMaterial> GetMaterialsList()
        {
            List<EnvFaceMaterial> materialsList = new List<EnvFaceMaterial>();
            // Runs the same query as UpdateMaterialsList but returns the list so the constructor
            // can assign it. Each entry carries the element's name and its id as a string.
            List<Element> materials = new FilteredElementCollector(doc).OfClass(typeof(Material)).ToList();
            materialsList = materials.Select(e => new EnvFaceMaterial() { Name = e.Name, Id = e.Id.ToString(), ByElements = false }).ToList();
            return materialsList;
        }
        /// <summary>
        /// Re-reads the document's materials and assigns them through the property so bound lists
        /// refresh. The current EnvFaceMaterialItem is left as it was.
        /// </summary>
        public void UpdateMaterialsList()
        {
            List<Element> materials = new FilteredElementCollector(doc).OfClass(typeof(Material)).ToList();
            EnvFaceMaterials = materials.Select(e => new EnvFaceMaterial() { Name = e.Name, Id = e.Id.ToString(), ByElements = false }).ToList();
        }
        /// <summary>
        /// Matches by id string and selects the first match. A null material changes nothing, and a
        /// material absent from EnvFaceMaterials selects 'By elements'.
        /// </summary>
        public void UpdateMaterial(Material currentMaterial)
        {
            if (currentMaterial != null)
            {
                List<EnvFaceMaterial> currentMatList = EnvFaceMaterials.Where(m => m.Id == currentMaterial.Id.ToString()).ToList();
                if (currentMatList.CheckIfAny())
                {
                    EnvFaceMaterialItem = currentMatList.First();
                }
                else
                {
                    EnvFaceMaterialItem = new EnvFaceMaterial() { Id = ElementId.InvalidElementId.ToString(), Name = "By elements", ByElements = true };
                }
            }
        }

        /// <summary>
        /// Looks up by name rather than id and selects the first entry with that name. With no
        /// match it returns false and leaves the selection unchanged.
        /// </summary>
        public bool CheckIfMaterialIsValid(string currentMaterialName)
        {
            bool returnResult = false;

            List<EnvFaceMaterial> currentMatNameList = EnvFaceMaterials.Where(m => m.Name == currentMaterialName).ToList();

            if (currentMatNameList.CheckIfAny())
            {
                returnResult = true;
                EnvFaceMaterialItem = currentMatNameList.First();
            }
            return returnResult;
        }

        public void DefaultMaterial()
        {
            EnvFaceMaterialItem = new EnvFaceMaterial() { Id = ElementId.InvalidElementId.ToString(), Name = "By elements", ByElements = true };
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Called after each ramp transaction. A new transaction discards any redo history, then
        /// the undo menu is rebuilt from scratch with one identical entry per counted transaction,
        /// followed by a separator and a Cancel item. For example, after two earlier transactions
        /// the count becomes 3 and the menu holds three entries, the separator and Cancel.
        /// </summary>
        public void UpdateUndoRedoStatusAfterTransaction()
        {
            if (redoTransactionsCount > 0)
            {
                // Redo items are cleared only when some exist, and clearing them also disables the
                // redo button.
                redoTransactionsCount = 0;
                UndoRedoControl.redoControl.Items.Clear();
                IsRedoEnabled = false;
            }
            UndoRedoControl.undoControl.Items.Clear();
            undoTransactionsCount++;
            for (int i = 0; i < undoTransactionsCount; i++)
            {
                MenuItem menuItemEnv = new MenuItem()
                {
                    Header = ApplicationSettings.CurbRampTransactionName,
                    Tag = "UndoMenuItem",
                    Margin = new System.Windows.Thickness(0)
                };
                menuItemEnv.MouseEnter += new MouseEventHandler(UndoRedoControl.UndoMenuItem_MouseEnter);
                menuItemEnv.MouseLeave += new MouseEventHandler(UndoRedoControl.UndoMenuItem_MouseLeave);
                menuItemEnv.Click += new System.Windows.RoutedEventHandler(UndoRedoControl.UndoMenuItem_Click);
                UndoRedoControl.undoControl.Items.Add(menuItemEnv);
            }
            UndoRedoControl.undoControl.Items.Add(new Separator()
            {
                Tag = "UndoSeparator",
                Margin = new System.Windows.Thickness(-30, 0, 0, 0)
            });
            var undoCancelMenuItem = new MenuItem()
            {
                Header = "Cancel",
                Tag = "UndoCancelMenuItem",
                Margin = new System.Windows.Thickness(0),
                HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch
            };
            undoCancelMenuItem.MouseEnter += new MouseEventHandler(UndoRedoControl.UndoCancelMenuItem_MouseEnter);
            undoCancelMenuItem.MouseLeave += new MouseEventHandler(UndoRedoControl.UndoCancelMenuItem_MouseLeave);
            UndoRedoControl.undoControl.Items.Add(undoCancelMenuItem);
            // Undo is enabled only on the step from zero to one transaction; later calls leave
            // IsUndoEnabled as it is.
            if (undoTransactionsCount == 1)
            {
                IsUndoEnabled = true;
            }
        }

        /// <summary>
        /// Snapshots the current settings, serialises them to JSON with Json.NET and writes them
        /// inside a transaction, since Revit allows document changes only while one is open.
        /// GetDataFromStorage reads the same shape back.
        /// </summary>
        public void StorageData()
        {
            // The mode comes from the shared ApplicationSettings.CurrentState, not from the three
            // flags. It therefore matches the constructor's switch only when that state is one of
            // the three named modes.
            var rampMode = ApplicationSettings.CurrentState.ToString();
            var slope = runningSlope;
            var flareLateralSlopeToStorage = flareLateralSlope;
            var height = rampHeight;
            var fromTarget = offsetFromTarget;
            var specifyRampTargetToStorage = specifyRampTarget;
            var flareFamilyToStorage = placeRampFamily;

            // 'By elements' is saved as the invalid element id string, which the constructor
            // checks before any lookup.
            string faceMaterial = envFaceMaterialId.ToString();

            var storage = new StorageData
            {
                RampMode = rampMode,
                FaceMaterial = faceMaterial,
                FlareLateralSlopeDouble = flareLateralSlopeToStorage,
                OffsetFromTarget = fromTarget,
                PlaceRampForFamily = flareFamilyToStorage,
                RampHeight = height,
                RunningSlopeDouble = slope,
                SpecifyRampTarget = specifyRampTargetToStorage
            };

            var json = JsonConvert.SerializeObject(storage);
            using (var ts = new Transaction(Doc))
            {
                ts.Start("Update user data");
                UserFormDataStorage.StorageRampJsonData(Doc, json, true);
                ts.Commit();
            }
        }

        /// <summary>
        /// Returns null when storage yields an empty string, which makes the constructor apply its
        /// defaults.
        /// </summary>
        public StorageData GetDataFromStorage()
        {
            StorageData storageDataObject = null;
            string jsonData = UserFormDataStorage.GetRampJsonData(Doc);
            if (jsonData != string.Empty)
            {
                storageDataObject = JsonConvert.DeserializeObject<StorageData>(jsonData);
            }
            return storageDataObject;
        }
    }
}
