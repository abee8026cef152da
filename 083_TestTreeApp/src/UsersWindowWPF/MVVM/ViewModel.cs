/*
 * Backs a WPF window that works on a Revit document, holding the state its bindings read and write
 * and raising PropertyChanged after each change. The constructor fills two lists from the
 * document: planting family types, grouped and sorted for display, and line styles. It then
 * restores the selection saved for this project under the document title, and SetCurrentCmbValues
 * saves the current selection back under the same key. Several setters keep related flags
 * consistent, so that one of the four panels or one of the three connection modes is active at a
 * time. Choosing a type or a connection mode during a picking or placing state also changes shared
 * ApplicationSettings and calls WindowHandler.CancelSelection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using Autodesk.Revit.DB;
using AssemblyContentParameterSettings.Common;
using AssemblyContentParameterSettings.MainBL;
using TestTreeApp.Common;
using TestTreeApp.Handlers;
using TestTreeApp.PressKeyNS;
using TestTreeApp.UsersWindowWPF.MVVM.Entities;
using FamilyCollectionKeeper = TestTreeApp.UsersWindowWPF.MVVM.Entities.FamilyCollectionKeeper;

namespace TestTreeApp.UsersWindowWPF.MVVM;
public class ViewModel : INotifyPropertyChanged
{
	private Document document = default!;

	private bool isCreateAssemblyIsNeeded = false;

	private bool isCreateAssembliesPanelIsEnabled = false;

	private bool isConnectionsModePanelEnabled = false;

	private ElementId lineStyleId = default!;

	private EnvLineStyle lineStyleItem = default!;

	private List<EnvLineStyle> lineStyles = default!;

	private ElementId typeId = default!;

	private EnvPlantingFamilies typeItem = default!;

	private ListCollectionView types = default!;

	private bool isCreateConnectionTabIsEnabled = false;

	private bool isPlaceAndConnectTabIsEnabled = false;

	private bool isGridForPlaceTagIsEnabled = false;

	private int tabSelectedIndex = 0;

	private Visibility isDefaultPanelIsEnabled = default!;

	private Visibility isEditConnectionPanelIsEnabled = default!;

	private Visibility isFlipArcsPanelIsEnabled = default!;

	private Visibility isFindExistingPanelIsEnabled = default!;

	private bool lineConnectionMode = false;

	private bool arcConnectionMode = false;

	private bool splineConnectionMode = false;

	private ConnectionLineType connectionLineType = default!;

	private string flipArcType = default!;

	private bool isFlipArcsButtonIsEnabled = false;

	public event PropertyChangedEventHandler? PropertyChanged;

	public Document Document
	{
		get => document;
		set
		{
			document = value;
			OnPropertyChanged("Document");
		}
	}

	/// <summary>
	/// Setting true may be overridden. The setter checks only when ChangedProgrammatically is None
	/// and ParameterExist is None. It then clears PlaceAndConnect, runs
	/// SilentCreatingDefaultSettings and stores whether the parameter now exists. If ParameterExist
	/// was already set, true is kept. Setting false is always kept and has no side effects.
	/// </summary>
	public bool IsCreateAssemblyIsNeeded
	{
		get => isCreateAssemblyIsNeeded;
		set
		{
			isCreateAssemblyIsNeeded = value;
			if (isCreateAssemblyIsNeeded)
			{
				if (ApplicationSettings.ChangedProgrammatically == FamilyChangedProgrammatically.None)
				{
					if (ApplicationSettings.ParameterExist == ContentParameterExist.None)
					{
						ApplicationSettings.PlaceAndConnect = PlaceAndConnect.None;
						Main.SilentCreatingDefaultSettings(Document);
						bool parameterExists = ParameterUtils.CheckIfParameterExist(Document);
						if (parameterExists)
						{
							ApplicationSettings.ParameterExist = ContentParameterExist.Exist;
							isCreateAssemblyIsNeeded = true;
						}
						else
						{
							isCreateAssemblyIsNeeded = false;
						}
					}
					else
					{
						isCreateAssemblyIsNeeded = true;
					}
				}
			}
			OnPropertyChanged("IsCreateAssemblyIsNeeded");
		}
	}

	public bool IsCreateAssembliesPanelIsEnabled
	{
		get => isCreateAssembliesPanelIsEnabled;
		set
		{
			isCreateAssembliesPanelIsEnabled = value;
			OnPropertyChanged("IsCreateAssembliesPanelIsEnabled");
		}
	}

	public bool IsConnectionsModePanelEnabled
	{
		get => isConnectionsModePanelEnabled;
		set
		{
			isConnectionsModePanelEnabled = value;
			OnPropertyChanged("IsConnectionsModePanelEnabled");
		}
	}

	/// <summary>
	/// While LineStyles is non-empty, this setter points lineStyleItem at the style with this id.
	/// If no style matches, First throws and the catch selects the first style; an InvalidElementId
	/// also selects the first style. LineStyles must already be assigned, because Any is called on
	/// it.
	/// </summary>
	public ElementId LineStyleId
	{
		get => lineStyleId;
		set
		{
			lineStyleId = value;
			if (LineStyles.Any())
			{
				if (lineStyleId != ElementId.InvalidElementId)
				{
					try
					{
						lineStyleItem = LineStyles.Where((EnvLineStyle a) => a.Id == lineStyleId).First();
					}
					catch (Exception)
					{
						lineStyleItem = LineStyles.FirstOrDefault();
					}
				}
				else
				{
					lineStyleItem = LineStyles.FirstOrDefault();
				}
			}
			OnPropertyChanged("LineStyleId");
			OnPropertyChanged("LineStyleItem");
		}
	}

	/// <summary>
	/// Writes the backing id field directly, so the lookup in LineStyleId is not rerun. A null item
	/// throws when its Id is read.
	/// </summary>
	public EnvLineStyle LineStyleItem
	{
		get => lineStyleItem;
		set
		{
			lineStyleItem = value;
			lineStyleId = lineStyleItem.Id;
			OnPropertyChanged("LineStyleItem");
			OnPropertyChanged("LineStyleId");
		}
	}

	public List<EnvLineStyle> LineStyles
	{
		get => lineStyles;
		set
		{
			lineStyles = value;
			OnPropertyChanged("LineStyles");
		}
	}

	/// <summary>
	/// Searches the unsorted SourceCollection by SymbId. The fallback, GetItemAt(0), returns the
	/// first item in the view's grouped and sorted order, which can differ from the first item of
	/// the source list. Unlike TypeItem, this setter never posts a change-family request.
	/// </summary>
	public ElementId TypeId
	{
		get => typeId;
		set
		{
			typeId = value;
			if (Types.Count > 0)
			{
				if (typeId != ElementId.InvalidElementId)
				{
					try
					{
						typeItem = Types.SourceCollection.Cast<EnvPlantingFamilies>().Where((EnvPlantingFamilies a) => a.SymbId == typeId).First();
					}
					catch (Exception)
					{
						typeItem = (EnvPlantingFamilies)Types.GetItemAt(0);
					}
				}
				else
				{
					typeItem = (EnvPlantingFamilies)Types.GetItemAt(0);
				}
			}
			OnPropertyChanged("TypeId");
			OnPropertyChanged("TypeItem");
		}
	}

	/// <summary>
	/// When the user picks a type during PlaceTree or AddTree, and the change is not flagged as
	/// programmatic, the request is posted as a continuation after a 200 ms delay. The setter
	/// therefore returns before CurrentState changes.
	/// </summary>
	public EnvPlantingFamilies TypeItem
	{
		get => typeItem;
		set
		{
			typeItem = value;
			typeId = typeItem.SymbId;
			OnPropertyChanged("TypeItem");
			OnPropertyChanged("TypeId");
			if (ApplicationSettings.ChangedProgrammatically == FamilyChangedProgrammatically.None && (ApplicationSettings.CurrentState == RequestId.PlaceTree || ApplicationSettings.CurrentState == RequestId.AddTree))
			{
				Task.Delay(200).ContinueWith(delegate
				{
					PutChangeFamilySymbolRequest();
				});
			}
		}
	}

	public ListCollectionView Types
	{
		get => types;
		set
		{
			types = value;
			OnPropertyChanged("Types");
		}
	}

	public bool IsCreateConnectionTabIsEnabled
	{
		get => isCreateConnectionTabIsEnabled;
		set
		{
			isCreateConnectionTabIsEnabled = value;
			OnPropertyChanged("IsCreateConnectionTabIsEnabled");
		}
	}

	public bool IsPlaceAndConnectTabIsEnabled
	{
		get => isPlaceAndConnectTabIsEnabled;
		set
		{
			isPlaceAndConnectTabIsEnabled = value;
			OnPropertyChanged("IsPlaceAndConnectTabIsEnabled");
		}
	}

	public bool IsGridForPlaceTagIsEnabled
	{
		get => isGridForPlaceTagIsEnabled;
		set
		{
			isGridForPlaceTagIsEnabled = value;
			OnPropertyChanged("IsGridForPlaceTagIsEnabled");
		}
	}

	public int TabSelectedIndex
	{
		get => tabSelectedIndex;
		set
		{
			tabSelectedIndex = value;
			OnPropertyChanged("TabSelectedIndex");
		}
	}

	/// <summary>
	/// Making this panel Visible collapses the other three through their fields and notifies each
	/// of them. Collapsing it changes nothing else, so all four panels can end up hidden. The three
	/// setters below follow the same rule.
	/// </summary>
	public Visibility IsDefaultPanelIsEnabled
	{
		get => isDefaultPanelIsEnabled;
		set
		{
			isDefaultPanelIsEnabled = value;
			if (isDefaultPanelIsEnabled == Visibility.Visible)
			{
				isFindExistingPanelIsEnabled = Visibility.Collapsed;
				isFlipArcsPanelIsEnabled = Visibility.Collapsed;
				isEditConnectionPanelIsEnabled = Visibility.Collapsed;
				OnPropertyChanged("IsFindExistingPanelIsEnabled");
				OnPropertyChanged("IsFlipArcsPanelIsEnabled");
				OnPropertyChanged("IsEditConnectionPanelIsEnabled");
			}
			OnPropertyChanged("IsDefaultPanelIsEnabled");
		}
	}

	public Visibility IsEditConnectionPanelIsEnabled
	{
		get => isEditConnectionPanelIsEnabled;
		set
		{
			isEditConnectionPanelIsEnabled = value;
			if (IsEditConnectionPanelIsEnabled == Visibility.Visible)
			{
				isFindExistingPanelIsEnabled = Visibility.Collapsed;
				isFlipArcsPanelIsEnabled = Visibility.Collapsed;
				isDefaultPanelIsEnabled = Visibility.Collapsed;
				OnPropertyChanged("IsFindExistingPanelIsEnabled");
				OnPropertyChanged("IsFlipArcsPanelIsEnabled");
				OnPropertyChanged("IsDefaultPanelIsEnabled");
			}
			OnPropertyChanged("IsEditConnectionPanelIsEnabled");
		}
	}

	public Visibility IsFlipArcsPanelIsEnabled
	{
		get => isFlipArcsPanelIsEnabled;
		set
		{
			isFlipArcsPanelIsEnabled = value;
			if (isFlipArcsPanelIsEnabled == Visibility.Visible)
			{
				isFindExistingPanelIsEnabled = Visibility.Collapsed;
				isDefaultPanelIsEnabled = Visibility.Collapsed;
				isEditConnectionPanelIsEnabled = Visibility.Collapsed;
				OnPropertyChanged("IsFindExistingPanelIsEnabled");
				OnPropertyChanged("IsDefaultPanelIsEnabled");
				OnPropertyChanged("IsEditConnectionPanelIsEnabled");
			}
			OnPropertyChanged("IsFlipArcsPanelIsEnabled");
		}
	}

	public Visibility IsFindExistingPanelIsEnabled
	{
		get => isFindExistingPanelIsEnabled;
		set
		{
			isFindExistingPanelIsEnabled = value;
			if (isFindExistingPanelIsEnabled == Visibility.Visible)
			{
				isFlipArcsPanelIsEnabled = Visibility.Collapsed;
				isDefaultPanelIsEnabled = Visibility.Collapsed;
				isEditConnectionPanelIsEnabled = Visibility.Collapsed;
				OnPropertyChanged("IsFlipArcsPanelIsEnabled");
				OnPropertyChanged("IsDefaultPanelIsEnabled");
				OnPropertyChanged("IsEditConnectionPanelIsEnabled");
			}
			OnPropertyChanged("IsFindExistingPanelIsEnabled");
		}
	}

	/// <summary>
	/// Setting true switches connectionLineType to Line if it differs. During any of the seven
	/// pick, place, edit or change-family states it also posts a recreate request. It then clears
	/// the other two modes through their fields, so their setters and side effects do not run.
	/// Setting false only notifies, which can leave all three modes false.
	/// </summary>
	public bool LineConnectionMode
	{
		get => lineConnectionMode;
		set
		{
			lineConnectionMode = value;
			if (lineConnectionMode)
			{
				if (ConnectionLineType != ConnectionLineType.Line)
				{
					connectionLineType = ConnectionLineType.Line;
					if (ApplicationSettings.CurrentState == RequestId.PickTree || ApplicationSettings.CurrentState == RequestId.ResetPickTree || ApplicationSettings.CurrentState == RequestId.EditConnection || ApplicationSettings.CurrentState == RequestId.PlaceTree || ApplicationSettings.CurrentState == RequestId.ChangeFamilyPlaceTree || ApplicationSettings.CurrentState == RequestId.ChangeFamilyAddTree || ApplicationSettings.CurrentState == RequestId.AddTree)
					{
						PutRecreateLineRequest();
					}
				}
				isFlipArcsButtonIsEnabled = false;
				OnPropertyChanged("IsFlipArcsButtonIsEnabled");
				arcConnectionMode = false;
				splineConnectionMode = false;
				OnPropertyChanged("ArcConnectionMode");
				OnPropertyChanged("SplineConnectionMode");
				// FlipArcType is not changed here; only its notification is raised again.
				OnPropertyChanged("FlipArcType");
			}
			OnPropertyChanged("LineConnectionMode");
		}
	}

	/// <summary>
	/// Same pattern as LineConnectionMode, but arc is the only mode that enables the flip-arcs
	/// button.
	/// </summary>
	public bool ArcConnectionMode
	{
		get => arcConnectionMode;
		set
		{
			arcConnectionMode = value;
			if (arcConnectionMode)
			{
				if (ConnectionLineType != ConnectionLineType.Arc)
				{
					connectionLineType = ConnectionLineType.Arc;
					if (ApplicationSettings.CurrentState == RequestId.PickTree || ApplicationSettings.CurrentState == RequestId.ResetPickTree || ApplicationSettings.CurrentState == RequestId.EditConnection || ApplicationSettings.CurrentState == RequestId.PlaceTree || ApplicationSettings.CurrentState == RequestId.ChangeFamilyPlaceTree || ApplicationSettings.CurrentState == RequestId.ChangeFamilyAddTree || ApplicationSettings.CurrentState == RequestId.AddTree)
					{
						PutRecreateLineRequest();
					}
				}
				isFlipArcsButtonIsEnabled = true;
				OnPropertyChanged("IsFlipArcsButtonIsEnabled");
				lineConnectionMode = false;
				splineConnectionMode = false;
				OnPropertyChanged("LineConnectionMode");
				OnPropertyChanged("SplineConnectionMode");
				OnPropertyChanged("FlipArcType");
			}
			OnPropertyChanged("ArcConnectionMode");
		}
	}

	/// <summary>
	/// Same pattern as LineConnectionMode, for spline, with the flip-arcs button disabled.
	/// </summary>
	public bool SplineConnectionMode
	{
		get => splineConnectionMode;
		set
		{
			splineConnectionMode = value;
			if (splineConnectionMode)
			{
				if (ConnectionLineType != ConnectionLineType.Spline)
				{
					connectionLineType = ConnectionLineType.Spline;
					if (ApplicationSettings.CurrentState == RequestId.PickTree || ApplicationSettings.CurrentState == RequestId.ResetPickTree || ApplicationSettings.CurrentState == RequestId.EditConnection || ApplicationSettings.CurrentState == RequestId.PlaceTree || ApplicationSettings.CurrentState == RequestId.ChangeFamilyPlaceTree || ApplicationSettings.CurrentState == RequestId.ChangeFamilyAddTree || ApplicationSettings.CurrentState == RequestId.AddTree)
					{
						PutRecreateLineRequest();
					}
				}
				isFlipArcsButtonIsEnabled = false;
				OnPropertyChanged("IsFlipArcsButtonIsEnabled");
				arcConnectionMode = false;
				lineConnectionMode = false;
				OnPropertyChanged("ArcConnectionMode");
				OnPropertyChanged("LineConnectionMode");
				OnPropertyChanged("FlipArcType");
			}
			OnPropertyChanged("SplineConnectionMode");
		}
	}

	/// <summary>
	/// Sets the mode flags through their fields, so no recreate request is posted and the flip-arcs
	/// button is untouched. None shows as line mode while ConnectionLineType stays None. For
	/// example, after None is set, a later LineConnectionMode = true still sees a difference,
	/// switches the type to Line and may post a recreate request.
	/// </summary>
	public ConnectionLineType ConnectionLineType
	{
		get => connectionLineType;
		set
		{
			connectionLineType = value;
			switch (connectionLineType)
			{
				case ConnectionLineType.None:
					lineConnectionMode = true;
					arcConnectionMode = false;
					splineConnectionMode = false;
					break;
				case ConnectionLineType.Line:
					lineConnectionMode = true;
					arcConnectionMode = false;
					splineConnectionMode = false;
					break;
				case ConnectionLineType.Arc:
					arcConnectionMode = true;
					lineConnectionMode = false;
					splineConnectionMode = false;
					break;
				case ConnectionLineType.Spline:
					splineConnectionMode = true;
					lineConnectionMode = false;
					arcConnectionMode = false;
					break;
			}
			OnPropertyChanged("ArcConnectionMode");
			OnPropertyChanged("LineConnectionMode");
			OnPropertyChanged("SplineConnectionMode");
			OnPropertyChanged("FlipArcType");
		}
	}

	public bool IsFlipArcsButtonIsEnabled
	{
		get => isFlipArcsButtonIsEnabled;
		set
		{
			isFlipArcsButtonIsEnabled = value;
			OnPropertyChanged("IsFlipArcsButtonIsEnabled");
		}
	}

	public string FlipArcType
	{
		get => flipArcType;
		set
		{
			flipArcType = value;
			OnPropertyChanged("FlipArcType");
		}
	}

	/// <summary>
	/// The assignment order matters. Document must be set before Document.Title is read, and both
	/// lists must exist before the saved selections are applied, because those setters search them.
	/// </summary>
	public ViewModel(Document doc)
	{
		Document = doc;
		FlipArcType = Utils.GetResourceString("TransferElevationValueArc");
		IsDefaultPanelIsEnabled = Visibility.Visible;
		IsCreateAssemblyIsNeeded = false;
		IsCreateConnectionTabIsEnabled = true;
		IsConnectionsModePanelEnabled = true;
		IsPlaceAndConnectTabIsEnabled = true;
		IsGridForPlaceTagIsEnabled = true;
		IsCreateAssembliesPanelIsEnabled = true;
		IsFlipArcsButtonIsEnabled = true;
		LineConnectionMode = true;
		// FamilyCollectionKeeper.Families is replaced by a new list filled from the same
		// collection, so adding or removing entries in one list does not change the other.
		List<EnvPlantingFamilies> allPlantingFamilies = GetAllPlantingFamilies(doc);
		Types = new ListCollectionView(allPlantingFamilies);
		Types.GroupDescriptions.Add(new PropertyGroupDescription("Family.Name"));
		Types.SortDescriptions.Add(new SortDescription("SymbName", ListSortDirection.Ascending));
		FamilyCollectionKeeper.Families = new List<EnvPlantingFamilies>();
		FamilyCollectionKeeper.Families.AddRange(allPlantingFamilies);
		LineStyles = GetAllLineStyles(doc);
		ElementId defaultLineStyleId = default!;
		ElementId defaultTypeId = default!;
		(defaultLineStyleId, defaultTypeId) = FileSystemUtils.TryToGetDefaultDataForCurrentProject(Document.Title);
		if (LineStyles.Any())
		{
			if (defaultLineStyleId != null)
			{
				try
				{
					// Assigning through LineStyleItem keeps lineStyleId in step. First throws when
					// the saved id is no longer in the document, which selects the first style
					// instead.
					LineStyleItem = LineStyles.Where((EnvLineStyle a) => a.Id == defaultLineStyleId).First();
				}
				catch (Exception)
				{
					LineStyleItem = LineStyles.FirstOrDefault();
				}
			}
			else
			{
				LineStyleItem = LineStyles.FirstOrDefault();
			}
		}

		if (Types.Count > 0)
		{
			if (defaultTypeId != null)
			{
				try
				{
					// Assigning through the TypeItem setter means a restored type can also
					// schedule a change-family request if ApplicationSettings is already in
					// PlaceTree or AddTree.
					TypeItem = Types.SourceCollection.Cast<EnvPlantingFamilies>().Where((EnvPlantingFamilies a) => a.SymbId == defaultTypeId).First();
				}
				catch (Exception)
				{
					TypeItem = (EnvPlantingFamilies)Types.GetItemAt(0);
				}
			}
			else
			{
				TypeItem = (EnvPlantingFamilies)Types.GetItemAt(0);
			}
		}
	}

	/// <summary>
	/// With no argument, the name defaults to the calling member's name. Nothing is raised when
	/// there are no subscribers.
	/// </summary>
	protected void OnPropertyChanged([CallerMemberName] string? name = null)
	{
		PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
	}

	/// <summary>
	/// Collects every element type in the planting category and casts each one to FamilySymbol. A
	/// 50 by 50 preview is converted for display; entries without a preview keep Picture unset. The
	/// family id is stored as text.
	/// </summary>
	public List<EnvPlantingFamilies> GetAllPlantingFamilies(Document activeDoc)
	{
		System.Drawing.Size size = default!;
		size = new System.Drawing.Size(50, 50);
		List<EnvPlantingFamilies> list = new List<EnvPlantingFamilies>();
		FilteredElementCollector collector = new FilteredElementCollector(activeDoc).OfCategory(BuiltInCategory.OST_Planting).WhereElementIsElementType();
		IEnumerable<FamilySymbol> symbols = collector.Cast<FamilySymbol>();
		foreach (FamilySymbol symbol in symbols)
		{
			EnvPlantingFamilies envPlantingFamilies = new EnvPlantingFamilies();
			envPlantingFamilies.SymbName = symbol.Name;
			envPlantingFamilies.SymbId = symbol.Id;
			envPlantingFamilies.Family.Name = symbol.FamilyName;
			envPlantingFamilies.Family.Id = symbol.Family.Id.ToString();
			Bitmap previewImage = symbol.GetPreviewImage(size);
			if (previewImage != null)
			{
				envPlantingFamilies.Picture = TestTreeApp.Common.Converters.ImageConverterFromResource(previewImage);
			}
			list.Add(envPlantingFamilies);
		}

		return list;
	}

	/// <summary>
	/// Revit lists the line styles valid for a given curve, so a temporary unit line from the
	/// origin along X is drawn in the active view. Its style ids are read and resolved to names,
	/// and the transaction is rolled back so the curve never stays in the model. This needs an
	/// active view that accepts a detail curve, and no other open transaction on the document.
	/// </summary>
	public List<EnvLineStyle> GetAllLineStyles(Document activeDoc)
	{
		Document doc = default!;
		doc = activeDoc;
		List<EnvLineStyle> list = new List<EnvLineStyle>();
		using (Transaction transaction = new Transaction(doc))
		{
			transaction.Start(Utils.GetResourceString("GettingLinesStyles"));
			DetailCurve detailCurve = doc.Create.NewDetailCurve(doc.ActiveView, Line.CreateBound(XYZ.Zero, XYZ.BasisX));
			list = (from a in detailCurve.GetLineStyleIds()
					select doc.GetElement(a) into a
					select new EnvLineStyle
					{
						Name = a.Name,
						Id = a.Id
					}).ToList();
			transaction.RollBack();
		}

		return list;
	}

	/// <summary>
	/// If a selection is null, the exception is swallowed and InvalidElementId is saved in its
	/// place. The data is keyed by Document.Title, the same key the constructor reads.
	/// </summary>
	public void SetCurrentCmbValues()
	{
		ElementId elementId = ElementId.InvalidElementId;
		ElementId elementId2 = ElementId.InvalidElementId;
		try
		{
			elementId = LineStyleItem.Id;
		}
		catch
		{
		}

		try
		{
			elementId2 = TypeItem.SymbId;
		}
		catch
		{
		}

		FileSystemUtils.SetDefaultDataForCurrentProject(Document.Title, elementId, elementId2);
	}

	/// <summary>
	/// Only raises NeedToRecreateSpline in ApplicationSettings; the connection is not rebuilt here.
	/// CancelSelection runs a second time when EscCount is DoubleEsc.
	/// </summary>
	private void PutRecreateLineRequest()
	{
		WindowHandler.CancelSelection();
		if (ApplicationSettings.EscCount == EscCount.DoubleEsc)
		{
			WindowHandler.CancelSelection();
		}

		ApplicationSettings.NeedToRecreateSpline = NeedToRecreateSpline.RecreateSpline;
	}

	/// <summary>
	/// Runs after the 200 ms delay, so CurrentState is read at that moment. PlaceTree becomes
	/// ChangeFamilyPlaceTree, and any other state becomes ChangeFamilyAddTree.
	/// </summary>
	private void PutChangeFamilySymbolRequest()
	{
		WindowHandler.CancelSelection();
		if (ApplicationSettings.EscCount == EscCount.DoubleEsc)
		{
			WindowHandler.CancelSelection();
		}

		if (ApplicationSettings.CurrentState == RequestId.PlaceTree)
		{
			ApplicationSettings.CurrentState = RequestId.ChangeFamilyPlaceTree;
		}
		else
		{
			ApplicationSettings.CurrentState = RequestId.ChangeFamilyAddTree;
		}
	}

	/// <summary>
	/// Matches the text against localized resource strings. Null, empty or unmatched input returns
	/// None. For example, the string stored for TransferElevationValueArc, which is FlipArcType's
	/// initial value, returns Arc.
	/// </summary>
	public static ConnectionLineType GetConnectionLineTypeFromString(string connectionType)
	{
		ConnectionLineType connectionLineType = ConnectionLineType.None;
		if (connectionType != null && connectionType != string.Empty)
		{
			if (connectionType == Utils.GetResourceString("TransferElevationValueLine"))
			{
				connectionLineType = ConnectionLineType.Line;
			}
			else if (connectionType == Utils.GetResourceString("TransferElevationValueLine"))
			{
				connectionLineType = ConnectionLineType.Line;
			}
			else if (connectionType == Utils.GetResourceString("TransferElevationValueArc"))
			{
				connectionLineType = ConnectionLineType.Arc;
			}
			else if (connectionType == Utils.GetResourceString("TransferElevationValueSpline"))
			{
				connectionLineType = ConnectionLineType.Spline;
			}
		}

		return connectionLineType;
	}
}
