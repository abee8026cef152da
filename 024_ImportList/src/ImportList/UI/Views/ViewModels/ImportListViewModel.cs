/*
 * View model for a Revit import-list window. On construction it fills three pick lists: element
 * types from the document whose family name equals Utils.TOSOLID, elevation bases from
 * ElevationBase.Get, and four fixed length units. It preselects the first type, the "Sea level"
 * base and meters. Its bound properties raise PropertyChanged. Changing ImportMode or
 * DuplicateFamilyType also asks DatabaseViewModel to refresh its selected family symbol. Both
 * commands share RunCommand, which records ImportAll, either runs the import directly or hands an
 * action to ImportListController, and then closes the window.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using clLengthUnit;

using ImportList.Common;
using ImportList.Common.Data;
using ImportList.UI.Views.DataBaseView.ViewModels;
using ImportList.UI.Views.DataBaseView.ViewModels.Common;

using MultiLan;
using CheckMulti;

namespace ImportList.UI.Views.ViewModels
{
	public class ImportListViewModel : INotifyPropertyChanged
	{
		#region Properties

		private Document doc;
		/// <summary>
		/// The constructor does not assign this field, so it may stay null; every use below goes
		/// through the null-conditional operator.
		/// </summary>
		public GeneralDatabaseViewModel DatabaseViewModel;
		private ImportMode importMode = ImportMode.CreateTopography;
		private bool isVisibleToposolidTypes = false;
		private bool isEnabledToposolidTypes = false;
		private bool isEnabledImportProperties = false;
		private bool duplicateFamilyType = false;
		private ObservableCollection<ElementType> toposolidTypes = new ObservableCollection<ElementType>();
		private ElementType selectedToposolidType = null;
		private CoordinateSystemBasis coordinateSystemBasis = CoordinateSystemBasis.Shared;
		private ObservableCollection<ElevationBase> elevationBases = new ObservableCollection<ElevationBase>();
		private ElevationBase selectedElevationBase = null;
		/// <summary>
		/// RunCommand sets this before dispatching: true for the import-all command, false for
		/// importing selected rows only.
		/// </summary>
		public bool ImportAll = false;
		private ObservableCollection<UnitsUtils> units = new ObservableCollection<UnitsUtils> { };
		private UnitsUtils selectedUnitsItem = null;
		private ElementId selectedFamilySymbol;
		private bool isStartedFromTopographyTools = false;
		private bool blockLocateObjects = false;
		private ICommand importAllCommand;
		private ICommand importOnlySelectedRowsCommand;
		#endregion

		#region Constructors
		public ImportListViewModel(Document doc)
		{
			this.doc = doc;
			Initialize();
		}
		#endregion

		#region Events (InotifyPropertyChanged)
		public event PropertyChangedEventHandler PropertyChanged;

		private void RaisePropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
		#endregion

		#region Private Methods
		private void Initialize()
		{
			InitializeToposolidTypes();
			InitializeElevationBases();
			InitializeUnits();
		}

		private void InitializeToposolidTypes()
		{
			// Collects every element type in the document and keeps only those whose FamilyName
			// equals Utils.TOSOLID.
			List<ElementType> bbb =
			new Autodesk.Revit.DB.FilteredElementCollector(doc).WhereElementIsElementType().OfClass(
				typeof(Autodesk.Revit.DB.ElementType)).Cast<ElementType>().Where(x => x.FamilyName == Utils.TOSOLID).ToList();

			ToposolidTypes = new ObservableCollection<ElementType>(bbb);
			// This is null when no type matched.
			SelectedToposolidType = ToposolidTypes.FirstOrDefault();
			// The list is shown even when it is empty.
			IsVisibleToposolidTypes = true;
		}
		private void InitializeElevationBases()
		{
			ElevationBases = new ObservableCollection<ElevationBase>(ElevationBase.Get(doc));
			// Matching uses the literal name "Sea level", so if no base has that name the
			// selection is null.
			SelectedElevationBase = ElevationBases.FirstOrDefault(x => x.Name == "Sea level");
		}

		private void InitializeUnits()
		{
			// Display names come from Language by numeric id, and the order of these Add calls is
			// the order shown to the user.
			Units.Add(new UnitsUtils
			{
				Name = Language.GetFunctionLocalName(137859),
				Units = clLengthUnit.UnitsName.Meters,
			});

			Units.Add(new UnitsUtils
			{
				Name = Language.GetFunctionLocalName(137863),
				Units = clLengthUnit.UnitsName.Millimeters,
			});

			Units.Add(new UnitsUtils
			{
				Name = Language.GetFunctionLocalName(137860),
				Units = clLengthUnit.UnitsName.Feets,
			});

			Units.Add(new UnitsUtils
			{
				Name = Language.GetFunctionLocalName(137861),
				Units = clLengthUnit.UnitsName.Inches,
			});

			// Meters is the default unit.
			SelectedUnitsItem = Units.FirstOrDefault(x => x.Units == clLengthUnit.UnitsName.Meters);

		}

		private void RunCommand(bool importAll)
		{
			// With no controller or starter the command does nothing and the window stays open.
			if (ImportListController.Current?.Starter == null) return;

			ImportAll = importAll;

			switch (ImportMode)
			{
				case ImportMode.CreateTopography:
					// When started from topography tools, the import runs here and its points go
					// to the starter. A false result returns early, which skips the close below
					// and keeps the window open.
					if (ImportListController.Current?.Starter?.IsStartedFromTopographyTools ?? false)
					{
						ImportDataHandler pointsFrm = new ImportDataHandler(doc, DatabaseViewModel, ImportListController.Current.Starter.IsStartedFromTopographyTools);
						bool result = pointsFrm.Execute();
						if (result)
							ImportListController.Current.Starter.Points = pointsFrm.Points;
						else return;
					}
					else ImportListController.Current.CurrentAction = UIAction.CreateTopography;
					break;
				case ImportMode.LocateObjects:
					ImportListController.Current.CurrentAction = UIAction.LocateObjects;
					break;
			}
			// Topography-tools launches close the window owned by DatabaseViewModel and swallow
			// any exception from that; other launches close through WindowStyleNative.
			if (ImportListController.Current?.Starter?.IsStartedFromTopographyTools ?? false)
			{
				try { DatabaseViewModel?.ImportListWindow?.Close(); }
				catch (Exception) { }
			}
			else WindowStyleNative.Close();
		}
		#endregion

		#region Data Binding 
		public ImportMode ImportMode
		{
			get { return importMode; }
			set
			{
				// If LocateObjects is picked while blocked, a warning dialog is shown with the
				// window disabled, and the value is then forced back to CreateTopography. So the
				// property never holds LocateObjects while BlockLocateObjects is true.
				if (value == ImportMode.LocateObjects && BlockLocateObjects)
				{
					DatabaseViewModel?.IsEnabledWindow(false);
					TaskDialog td = new TaskDialog(Language.GetFunctionLocalName(137857))
					{
						MainIcon = TaskDialogIcon.TaskDialogIconWarning,
						CommonButtons = TaskDialogCommonButtons.Ok,
						MainInstruction = Language.GetMessageLocalName(8801),
						TitleAutoPrefix = false
					};
					td.Show();
					DatabaseViewModel?.IsEnabledWindow(true);
					value = ImportMode.CreateTopography;
				}
				importMode = value;
				RaisePropertyChanged(nameof(ImportMode));
				// Assigning the current field re-runs that setter, which recomputes enabling from
				// the new mode.
				IsEnabledToposolidTypes = isEnabledToposolidTypes;
				DatabaseViewModel?.UpdateSelectedFamilySymbol(false);
			}
		}

		public bool IsVisibleToposolidTypes
		{
			get { return isVisibleToposolidTypes; }
			set
			{
				isVisibleToposolidTypes = value;
				RaisePropertyChanged(nameof(IsVisibleToposolidTypes));
			}
		}

		public bool IsEnabledToposolidTypes
		{
			get { return isEnabledToposolidTypes; }
			set
			{
				// This setter ignores the value it is given. The result is false when started from
				// topography tools, and otherwise true only in CreateTopography mode. Callers
				// assign the current field just to force this recomputation.
				if (IsStartedFromTopographyTools)
					value = false;
				else
					value = ImportMode.Equals(ImportMode.CreateTopography);

				isEnabledToposolidTypes = value;
				RaisePropertyChanged(nameof(IsEnabledToposolidTypes));

			}
		}

		public bool IsEnabledImportProperties
		{
			get
			{
				return isEnabledImportProperties;
			}
			set
			{
				isEnabledImportProperties = value;
				RaisePropertyChanged(nameof(IsEnabledImportProperties));
			}
		}

		public bool DuplicateFamilyType
		{
			get { return duplicateFamilyType; }
			set
			{
				duplicateFamilyType = value;
				RaisePropertyChanged(nameof(DuplicateFamilyType));
				// Refreshes the family symbol, as a change of mode does.
				DatabaseViewModel?.UpdateSelectedFamilySymbol(false);
			}
		}

		/// <summary>
		/// This setter raises no notification, so replacing the collection after the view binds
		/// would not update the view. It is only replaced during construction.
		/// </summary>
		public ObservableCollection<ElementType> ToposolidTypes
		{
			get { return toposolidTypes; }
			set { toposolidTypes = value; }
		}

		public ElementType SelectedToposolidType
		{
			get
			{
				return selectedToposolidType;
			}
			set
			{
				selectedToposolidType = value;
				RaisePropertyChanged(nameof(SelectedToposolidType));
			}
		}

		public CoordinateSystemBasis CoordinateSystemBasis
		{
			get { return coordinateSystemBasis; }
			set
			{
				coordinateSystemBasis = value;
				RaisePropertyChanged(nameof(CoordinateSystemBasis));
			}
		}

		public ObservableCollection<ElevationBase> ElevationBases
		{
			get { return elevationBases; }
			set { elevationBases = value; }
		}

		public ElevationBase SelectedElevationBase
		{
			get
			{
				return selectedElevationBase;
			}
			set
			{
				selectedElevationBase = value;
				RaisePropertyChanged(nameof(SelectedElevationBase));
			}
		}

		public ObservableCollection<UnitsUtils> Units
		{
			get { return units; }
			set { units = value; }
		}

		public UnitsUtils SelectedUnitsItem
		{
			get
			{
				return selectedUnitsItem;
			}
			set
			{
				selectedUnitsItem = value;
				RaisePropertyChanged(nameof(SelectedUnitsItem));
			}
		}

		/// <summary>
		/// This property raises no change notification, unlike its neighbours.
		/// </summary>
		public ElementId SelectedFamilySymbol
		{
			get
			{
				return selectedFamilySymbol;
			}
			set
			{
				selectedFamilySymbol = value;
			}
		}

		public bool IsStartedFromTopographyTools
		{
			get
			{
				return isStartedFromTopographyTools;
			}
			set
			{
				isStartedFromTopographyTools = value;
				RaisePropertyChanged(nameof(IsStartedFromTopographyTools));
				// Re-evaluates toposolid type enabling, which depends on this flag.
				IsEnabledToposolidTypes = isEnabledToposolidTypes;
			}
		}

		public bool BlockLocateObjects
		{
			get
			{
				return blockLocateObjects;
			}
			set
			{
				blockLocateObjects = value;
				RaisePropertyChanged(nameof(BlockLocateObjects));
			}
		}
		#endregion

		#region Commands
		public ICommand ImportAllCommand
		{
			// The command is created on first access and cached, so the same instance is returned
			// every time afterward.
			get { return importAllCommand ?? (importAllCommand = new RelayCommand(() => RunCommand(true), true)); }
		}

		public ICommand ImportOnlySelectedRowsCommand
		{
			get { return importOnlySelectedRowsCommand ?? (importOnlySelectedRowsCommand = new RelayCommand(() => RunCommand(false), true)); }
		}
		#endregion
	}
}
