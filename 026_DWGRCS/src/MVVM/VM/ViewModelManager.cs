/*
 * Routes calls from other code to one MainViewModel held in a static field. SetViewModel stores
 * it, and every other static method reads or writes that instance's properties or calls its
 * methods, so SetViewModel must run first or those calls throw NullReferenceException. The setters
 * toggle enable flags on the view model, and the getters return shared state such as the document,
 * the shared parameter file manager or the block parameter lists. SelectFamily1 passes the picked
 * family to SetNameInCmbFamily so the combobox shows the same family.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using DWGR;
using DWGRCS.MVVM.DataValidation;
using DWGRCS.SharedParameterFileManagerNS;

namespace DWGRCS.MVVM.VM
{
    /// <summary>
    /// Static class that contains styonger views tools that are noneccessary for MVVM architecture,
    /// for example call of function in another window etc...
    /// </summary>
    public class ViewModelManager
    {
        /// <summary>
        /// The single shared view model; it is null until SetViewModel runs and is replaced by each
        /// later call.
        /// </summary>
        private static MainViewModel _mainViewModel;

        /// <summary>
        /// Nothing to initialise, since all state and all other members are static.
        /// </summary>
        public ViewModelManager()
        {
        }

        public static void SetViewModel(MainViewModel mainViewModel, Document doc)
        {
            _mainViewModel = mainViewModel;
        }

        public static MainViewModel GetViewModel()
        {
            MainViewModel viewModel = _mainViewModel;
            return viewModel;
        }

        public static void SetApply(bool enable)
        {
            _mainViewModel.AreMainControlsEnabled = enable;
        }

        /// <summary>
        /// gets collections of instances of BlockRevitParameters class
        /// </summary>
        /// <returns></returns>
        public static List<BlockRevitParameters> GetBlockRevitParmeters()
        {
            return (_mainViewModel.BlockTypesRevitParameters);
        }

        public static WrongOriginsMessage GetWrongOriginsMessage()
        {
            return _mainViewModel._wrongOriginsMessage;
        }

        public static bool GetIsLocateByBlockCener()
        {
            return _mainViewModel.isLocateByBlockCener;
        }

        public static long GetSelectedFamily()
        {
            return _mainViewModel.SelectedItem;
        }

        public static void SetOkButton(bool enable)
        {
            _mainViewModel.IsApplyEnabled = enable;
        }

        /// <summary>
        /// Updobg attribute grid in case of change of selection in revit model
        /// </summary>
        public static void UpdateAttributeGrid()
        {
            _mainViewModel.UpdateAttributeGrid();
        }

        /// <summary>
        /// Sets in listbox those blocks elements that are selected before the opening of main
        /// window of DWGR
        /// </summary>
        public static void SetSelectedElemantsInListBox()
        {
            _mainViewModel.SetSelectedElemantsInListBox();
        }

        /// <summary>
        /// Enables or disables block selection, the select-blocks button and advanced settings
        /// together; SetSelectBlocksButtonEnabled changes only the button flag.
        /// </summary>
        public static void SetSelectBlocksButtons(bool enable)
        {
            _mainViewModel.IsSelectionBlocksEnabled = enable;
            _mainViewModel.isSelectBlocksButtonEnabled = enable;
            _mainViewModel.IsAdvancedSettingsEnabled = enable;
        }

        public static void SetRadionButtons(bool enable)
        {
            // The radio buttons follow enable only when DwgCommand.IsDWGExists; without a DWG they
            // stay disabled even if enable is true.
            if (DwgCommand.IsDWGExists)
            {
                _mainViewModel.IsRadionButtonsEnabled = enable;
            }
            else
            {
                _mainViewModel.IsRadionButtonsEnabled = false;
            }
        }

        public static void SetSelectBlocksButtonEnabled(bool enable)
        {
            _mainViewModel.isSelectBlocksButtonEnabled = enable;
        }

        /// <summary>
        /// Set number of selected blocks
        /// </summary>
        /// <param name="number"></param>
        public static void SetSelectedBlocks(int number)
        {
            // Stored as text, so 12 becomes "12".
            _mainViewModel.cntSelected = number.ToString();
        }

        /// <summary>
        /// sets revit instance parameters as items of one od controls of view
        /// </summary>
        public static void SetInstancesParametersList()
        {
            // Each pass removes the parameters that match no attribute of the current block, so
            // after the loop only parameters matching an attribute in every block of lstBlocks
            // remain. For example, a parameter matching attributes of blocks A and B but not C is
            // dropped on C's pass. Both static lists are filtered in place.
            foreach (clBlocks clBl in MainViewModel.lstBlocks)
            {
                MainViewModel.lstFamiliesParameters.RemoveAll(p => !clBl.AcadAttributes.Exists(a => MainViewModel.CheckIfExistFormettedName(p, a)));
                MainViewModel.lstFamiliesMeasurableOnlyParameters.RemoveAll(p => !clBl.AcadAttributes.Exists(a => MainViewModel.CheckIfExistFormettedName(p, a)));
            }

            // Only the filtered general list is appended; the property-changed notification lets
            // bound controls pick up the new items before the datagrid comboboxes are set.
            _mainViewModel.InstancesParametersList.AddRange(MainViewModel.lstFamiliesParameters);
            _mainViewModel.OnPropertyChanged("InstancesParametersList");
            _mainViewModel.SetDatagridComboboxes();
        }

        public static void EraseDate()
        {
            // Raises the view model's erase event instead of doing the work here.
            _mainViewModel._EraseEvent.Raise();
        }

        public static void SaveSettings()
        {
            _mainViewModel.SaveSettings();
        }

        public static void SelectFamily1(Autodesk.Revit.UI.UIDocument _uidoc)
        {
            // The result of SelectFamily becomes SelectedItem, and the combobox is then synced to
            // it.
            _mainViewModel.SelectedItem = MainViewModel.SelectFamily(_uidoc, _mainViewModel.FamSymbs);
            SetNameInCmbFamily(_mainViewModel.SelectedItem);
        }

        public static Document GetDocument()
        {
            return _mainViewModel.CurrentDocument;
        }

        public static bool GetIsDuplicate()
        {
            return _mainViewModel.isDuplicate;
        }

        public static SharedParameterFileManager GetSharedFileManager()
        {
            return _mainViewModel.CurrentSharedFileManager;
        }

        public static void SetDocument(Document doc)
        {
            _mainViewModel.CurrentDocument = doc;
        }

        public static void AddReferenceToHostReferenceList(Autodesk.Revit.DB.Reference r)
        {
            _mainViewModel.HostReferenceList.Add(r);
        }

       
        private static void SetNameInCmbFamily(long FamilyId)
        {
            // Does nothing when groupedCmb is null or FamilyId is 0.
            if (_mainViewModel.groupedCmb != null)
            {
                if (FamilyId != 0)
                {
                    //Set names in cmb Label
                    for (int i = 0; i <= _mainViewModel.groupedCmb.GetCmbFromControl().Items.Count - 1; i++)
                    {
                        // Each combobox item is cast to FamilyToPlace, and its SymbId.Value is
                        // compared with FamilyId.
                        GroupedCmbForRevitFamilies.FamilyToPlace famToPlace = (GroupedCmbForRevitFamilies.FamilyToPlace)_mainViewModel.groupedCmb.GetCmbFromControl().Items[i];
                        long familieSymbolId = famToPlace.SymbId.Value;

                        // The loop does not stop at a match, so if several items share the id, the
                        // last one stays selected.
                        if (familieSymbolId == FamilyId)
                        {
                            _mainViewModel.SelectedItem = familieSymbolId;
                            _mainViewModel.groupedCmb.GetCmbFromControl().SelectedItem = _mainViewModel.groupedCmb.GetCmbFromControl().Items[i];
                        }
                    }
                }
            }
        }
        
    }
}
