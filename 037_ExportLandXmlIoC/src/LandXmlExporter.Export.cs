/*
 * Writes selected surfaces to a LandXML file and runs the export dialog's state.
 * LandXmlExporter.Export resets its per-run fields and builds the LandXML object tree. Resident
 * surfaces become point-and-face definitions, each read from a mesh inside a transaction that is
 * rolled back; linked surfaces go to SurfaceExporter. The tree is then serialized and a localized
 * summary is shown. ExportViewModel holds the bound dialog values, reports changes through
 * PropertyChanged, and drives the next step by setting the shared state's CurrentAction and
 * sending Esc key presses.
 */
namespace ExportLandXmlIoC; // the export's own classes: other parts hold global classes of the same names
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;
using static NordeZa.GeometryTools.FaceTools;
using static NordeZa.TopographyTools.TopoCreationTools;
using Converters;
using ExportLandXmlIoC.Entities.LandXmlExporterNS;
using ExportLandXmlIoC.Entities.MultilangManagerNS;
using ResultingSurfaceIoC.Entities.GapsRemoverNS;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using CoordinateSystemType = Converters.ProjectScope;
using PickMode = Converters.SurfacePosition;

internal sealed partial class LandXmlExporter : ExportWorkerBase
{
	/// <summary>
	/// Supplies every localized string: dialog texts, the transaction name and the failed-id
	/// suffix.
	/// </summary>
	private readonly Localizer _dialogWrapper;

	private readonly SurfaceExporter _newTopographyBuilder;

	/// <summary>
	/// Set at the start of each Export call; every later helper reads elements, titles and
	/// locations from it.
	/// </summary>
	private Document _document;

	/// <summary>
	/// When Shared, points are moved by the inverse of the active project location transform;
	/// otherwise they keep internal coordinates.
	/// </summary>
	private CoordinateSystemType _type;

	private DisplayUnit _systemUnit;

	/// <summary>
	/// Element ids whose surface could not be produced. The list is recreated on every run, so
	/// failures never carry over between exports.
	/// </summary>
	private IList<string> _failedElements;

	/// <summary>
	/// Count of elements handed to Export. Only zero versus non-zero matters when the closing
	/// message is chosen.
	/// </summary>
	private int _totalUnits;

	public LandXmlExporter(Localizer dialogWrapper, SurfaceExporter newTopographyBuilder)
	{
		_dialogWrapper = dialogWrapper;
		_newTopographyBuilder = newTopographyBuilder;
	}

	/// <summary>
	/// The per-run fields must be set before any file work, because AddSurface and the message
	/// helpers read them. Any exception, including I/O or serialization errors, is shown as a
	/// dialog with its message and is not rethrown. The summary appears only after the file was
	/// written.
	/// </summary>
	public void Export(Document document, MeasurementSettings exportSettings, IList<SurfaceReference> elementsToExport)
	{
		PreparaFileExport(exportSettings, elementsToExport);
		try
		{
			_document = document;
			// An existing file is deleted first so that FileMode.CreateNew below does not throw on
			// a name that is already taken.
			if (File.Exists(exportSettings.GetLabel()))
			{
				File.Delete(exportSettings.GetLabel());
			}
			FileStream fileStream = new FileStream(exportSettings.GetLabel(), FileMode.CreateNew);
			try
			{
				ExportLandXmlIoC.Entities.LandXmlExporterNS.LandXML obj = CreateLandXmlFile(elementsToExport, exportSettings);
				// AlignmentCurveXML and ProfilePoint are passed as extra known types so that
				// instances of them inside the tree can be serialized.
				new XmlSerializer(typeof(ExportLandXmlIoC.Entities.LandXmlExporterNS.LandXML), new Type[2]
				{
					typeof(AlignmentCurveXML),
					typeof(ProfilePoint)
				}).Serialize(fileStream, obj);
			}
			finally
			{
				((IDisposable)fileStream)?.Dispose();
			}
			CalculatePathResultMessage();
		}
		catch (Exception ex)
		{
			TaskDialog.Show("Export", ex.Message);
		}
	}

	/// <summary>
	/// An empty selection gets the plain completion text. Any other count goes on to the
	/// success-or-partial text.
	/// </summary>
	private void CalculatePathResultMessage()
	{
		if (_totalUnits == 0)
		{
			ShowMessageExportCompleted();
		}
		else
		{
			ShowMessageSomeStepsCompleted();
		}
	}

	private void ShowMessageSomeStepsCompleted()
	{
		// Partial wording is used as soon as one element failed, even if all the others were
		// written.
		string text = (_failedElements.Any() ? _dialogWrapper.Translate2(MultiLangKey.MsgPartiallyCompleted) : _dialogWrapper.Translate2(MultiLangKey.MsgSuccessfullyCompleted));
		if (_failedElements.Any())
		{
			// The failed ids are appended one per line under a localized heading. Example: two
			// failures give heading\nid1\nid2.
			text = text + "\n" + _dialogWrapper.Translate2(MultiLangKey.MsgFollowingElementsFailed) + "\n" + string.Join("\n", _failedElements);
		}
		TaskDialog.Show("Export", text);
	}

	private void ShowMessageExportCompleted()
	{
		TaskDialog.Show("Export", _dialogWrapper.Translate2(MultiLangKey.TdExportCompleted));
	}

	private void PreparaFileExport(MeasurementSettings exportSettings, IList<SurfaceReference> elementsToExport)
	{
		_type = exportSettings.CoordinateType;
		_systemUnit = exportSettings.SelectedSystemOfMeasurement;
		_failedElements = new List<string>();
		_totalUnits = elementsToExport.Count;
	}

	private ExportLandXmlIoC.Entities.LandXmlExporterNS.LandXML CreateLandXmlFile(IList<SurfaceReference> elements, MeasurementSettings exportSettings)
	{
		ExportLandXmlIoC.Entities.LandXmlExporterNS.LandXML landXML = new ExportLandXmlIoC.Entities.LandXmlExporterNS.LandXML();
		Init(landXML);
		// Resident surfaces get mesh-based definitions here. The filter delegates are created once
		// and cached in static fields, so later calls reuse them.
		AddSurface(landXML, elements.Where(ExportDelegateCache.ResidentTopoFilter ?? (ExportDelegateCache.ResidentTopoFilter = ExportDelegateCache.Instance.Evaluate)).ToList());
		// Elements matching the linked filter go to SurfaceExporter together with the settings
		// instead of being turned into meshes here.
		AddSurface(landXML, elements.Where(ExportDelegateCache.LinkedTopoFilter ?? (ExportDelegateCache.LinkedTopoFilter = ExportDelegateCache.Instance.EvaluateLinked)).ToList(), exportSettings);
		return landXML;
	}

	private void AddSurface(ExportLandXmlIoC.Entities.LandXmlExporterNS.LandXML xml, List<SurfaceReference> elements, MeasurementSettings exportSettings)
	{
		_newTopographyBuilder.ExportAlignments(_document, xml, elements, exportSettings);
	}

	private void AddSurface(ExportLandXmlIoC.Entities.LandXmlExporterNS.LandXML xml, IList<SurfaceReference> elements)
	{
		// The array gets one slot per element. An element that fails keeps a null slot, because it
		// is skipped before any assignment.
		xml.Surfaces.SurfaceList = new ExportLandXmlIoC.Entities.LandXmlExporterNS.Surface[elements.Count];
		// The transform is computed once and applied to every vertex of every surface in this
		// call.
		Transform transformToChangeToMeters = GetTransformToChangeToMeters();
		for (int i = 0; i < elements.Count; i++)
		{
			SurfaceReference selectedElement = elements[i];
			// Each element gets its own transaction because building a surface from faces changes
			// the document. The changes are rolled back once the points are read, so the model is
			// left unchanged.
			Transaction transaction = new Transaction(_document);
			try
			{
				transaction.Start(_dialogWrapper.Translate2(MultiLangKey.TransactExportLandXMLText));
				try
				{
					TopographySurface topographySurface = GetTopographySurfaceToExport(selectedElement);
					if (topographySurface == null)
					{
						AddToFailedElements(selectedElement.GetReference());
						// continue skips the explicit rollback; the finally block still disposes
						// the transaction.
						continue;
					}
					IList<Mesh> list = GetMeshesList(topographySurface);
					if (!list.Any())
					{
						AddToFailedElements(selectedElement.GetReference());
						continue;
					}
					foreach (Mesh item in list)
					{
						ExportLandXmlIoC.Entities.LandXmlExporterNS.Definition definition = new ExportLandXmlIoC.Entities.LandXmlExporterNS.Definition();
						// Point ids are 1-based positions in this list. Face strings refer to
						// vertices through the index selector applied below.
						List<XYZ> list2 = item.Vertices.ToList();
						definition.PointSet = new ExportLandXmlIoC.Entities.LandXmlExporterNS.Points();
						definition.PointSet.PList = new ExportLandXmlIoC.Entities.LandXmlExporterNS.NamedPoint[list2.Count];
						for (int j = 0; j < list2.Count; j++)
						{
							definition.PointSet.PList[j] = new ExportLandXmlIoC.Entities.LandXmlExporterNS.NamedPoint();
							definition.PointSet.PList[j].id = (j + 1).ToString();
							XYZ xYZ = transformToChangeToMeters.OfPoint(list2[j]);
							if (_systemUnit.Equals(DisplayUnit.IMPERIAL))
							{
								// In imperial mode, coordinates are scaled by 0.3048 after the
								// coordinate transform.
								xYZ *= 0.3048;
							}
							ExportLandXmlIoC.Entities.LandXmlExporterNS.NamedPoint obj = definition.PointSet.PList[j];
							// The point text is Y, X, Z with three decimals and invariant culture,
							// which is the northing–easting–elevation order of LandXML points.
							// Example: X=10, Y=20.5, Z=3 gives "20.500 10.000 3.000".
							string[] obj2 = new string[5]
							{
								xYZ.Y.ToString("0.000", CultureInfo.InvariantCulture),
								" ",
								null,
								null,
								null
							};
							string[] obj3 = obj2;
							int num = 2;
							obj3[num] = xYZ.X.ToString("0.000", CultureInfo.InvariantCulture);
							obj2[3] = " ";
							string[] obj4 = obj2;
							int num2 = 4;
							obj4[num2] = xYZ.Z.ToString("0.000", CultureInfo.InvariantCulture);
							obj.text = string.Concat(obj2);
						}
						definition.Faces = new ExportLandXmlIoC.Entities.LandXmlExporterNS.Faces();
						definition.Faces.FList = new string[item.NumTriangles];
						for (int k = 0; k < item.NumTriangles; k++)
						{
							MeshTriangle meshTriangle = item.get_Triangle(k);
							// Repeated vertex indices are removed by Distinct, so a collapsed
							// triangle has fewer than three entries and is skipped.
							List<uint> list3 = Enumerable.Range(0, 3).Select(meshTriangle.get_Index).Distinct()
								.Select(ExportDelegateCache.IndexSelector ?? (ExportDelegateCache.IndexSelector = ExportDelegateCache.Instance.Evaluate))
								.ToList();
							// A triangle is written only if it has three distinct indices and none
							// fails the invalid-index check. A skipped triangle leaves its FList
							// slot null.
							if (!list3.Any(ExportDelegateCache.InvalidIndexFilter ?? (ExportDelegateCache.InvalidIndexFilter = ExportDelegateCache.Instance.IsInvalidIndex)) && list3.Count() == 3)
							{
								definition.Faces.FList[k] = string.Join(" ", list3);
							}
						}
						// The slot is indexed by element, not by mesh, so each mesh of one element
						// writes to the same slot.
						xml.Surfaces.SurfaceList[i] = new ExportLandXmlIoC.Entities.LandXmlExporterNS.Surface
						{
							name = selectedElement.GetName(),
							Definition = definition
						};
					}
					transaction.RollBack();
				}
				catch (Exception)
				{
					// Any failure while reading one element is recorded and rolled back, and the
					// loop continues with the next element.
					AddToFailedElements(selectedElement.GetReference());
					transaction.RollBack();
				}
			}
			finally
			{
				((IDisposable)transaction)?.Dispose();
			}
		}
	}

	private void AddToFailedElements(Reference element)
	{
		// A reference with no linked id names an element of the host document. Otherwise the
		// linked id is recorded, followed by the localized suffix.
		if (element.LinkedElementId.Equals(ElementId.InvalidElementId))
		{
			AddStandardElement(element);
		}
		else
		{
			AddLinkedElement(element);
		}
	}

	private void AddLinkedElement(Reference element)
	{
		_failedElements.Add(element.LinkedElementId.ToString() + " " + _dialogWrapper.Translate2(MultiLangKey.FailedIdsText) + ")");
	}

	private void AddStandardElement(Reference element)
	{
		_failedElements.Add(element.ElementId.ToString());
	}

	private IList<Mesh> GetMeshesList(TopographySurface topographySurface)
	{
		// Only Mesh objects from the default geometry are kept. A surface with none is treated as
		// failed by the caller.
		return (from x in topographySurface.get_Geometry(new Options())
			where x is Mesh
			select x as Mesh).ToList();
	}

	/// <summary>
	/// A native topography that is not moved by a link transform is used as it is. Anything else is
	/// rebuilt from its top or bottom faces, chosen by GetFloorFace, with the link transform
	/// applied. The rebuilt surface is passed through GapsRemover. Returns null if no surface could
	/// be created from the faces.
	/// </summary>
	private TopographySurface GetTopographySurfaceToExport(SurfaceReference element)
	{
		Element element2 = GetElementFromSelection(element);
		Transform transform = GetTransformFromLinkedInstance(element);
		if (element2 is TopographySurface && transform.AlmostEqual(Transform.Identity))
		{
			return element2 as TopographySurface;
		}
		IList<Face> list = element.GetFloorFace().Equals(FloorFace.Top) ? FaceAnalyser.GetTopFaces(element2, new Options(), transform) : FaceAnalyser.GetBottomFaces(element2, new Options(), transform);
		TopographySurface topographySurface = TopoFromFaces.Create(_document, list, 1.0);
		if (topographySurface == null)
		{
			return null;
		}
		return new GapsRemover(0.0032808398950131233).Fix(topographySurface);
	}

	private Element GetElementFromSelection(SurfaceReference element)
	{
		// For a reference into a link, the host element is the RevitLinkInstance, and the real
		// element is looked up in the link document by LinkedElementId.
		Element element2 = _document.GetElement(element.GetReference());
		if (element2 is RevitLinkInstance)
		{
			return (element2 as RevitLinkInstance).GetLinkDocument().GetElement(element.GetReference().LinkedElementId);
		}
		return element2;
	}

	/// <summary>
	/// Host elements get Identity, which lets native topographies skip the rebuild in
	/// GetTopographySurfaceToExport.
	/// </summary>
	private Transform GetTransformFromLinkedInstance(SurfaceReference element)
	{
		RevitLinkInstance revitLinkInstance = _document.GetElement(element.GetReference()) as RevitLinkInstance;
		if (revitLinkInstance != null)
		{
			return revitLinkInstance.GetTotalTransform();
		}
		return Transform.Identity;
	}

	private Transform GetTransformToChangeToMeters()
	{
		if (!_type.Equals(CoordinateSystemType.Shared))
		{
			return Transform.Identity;
		}
		return _document.ActiveProjectLocation.GetTotalTransform().Inverse;
	}

	/// <summary>
	/// Project, units, application header and an empty Surfaces container are set before any
	/// AddSurface call, which writes into xml.Surfaces.
	/// </summary>
	private void Init(ExportLandXmlIoC.Entities.LandXmlExporterNS.LandXML xml)
	{
		xml.Project = new ExportLandXmlIoC.Entities.LandXmlExporterNS.Project(_document.Title);
		xml.Units = new ExportLandXmlIoC.Entities.LandXmlExporterNS.Units();
		CreateUnitMeasurement(xml);
		xml.Application = new ExportLandXmlIoC.Entities.LandXmlExporterNS.Application
		{
			Author = new Author
			{
				company = _document.ProjectInformation.OrganizationName,
				createdBy = _document.ProjectInformation.Author,
				createdByEmail = string.Empty
			},
			manufacturer = "Sample Vendor",
			manufacturerURL = "http://www.vendor.example/",
			name = string.Empty
		};
		xml.Surfaces = new ExportLandXmlIoC.Entities.LandXmlExporterNS.Surfaces();
	}

	private void CreateUnitMeasurement(ExportLandXmlIoC.Entities.LandXmlExporterNS.LandXML xml)
	{
		// Exactly one units block is created when the unit is METRIC or IMPERIAL. Any other value
		// leaves Units empty.
		if (_systemUnit.Equals(DisplayUnit.METRIC))
		{
			xml.Units.Imperial = new Imperial();
		}
		if (_systemUnit.Equals(DisplayUnit.IMPERIAL))
		{
			xml.Units.Metric = new Metric();
		}
	}

	[Serializable]
	private sealed partial class ExportDelegateCache
	{
		/// <summary>
		/// Lazily assigned from Instance on first use by CreateLandXmlFile and AddSurface, then
		/// reused on every later call.
		/// </summary>
		public static Func<SurfaceReference, bool> ResidentTopoFilter;

		public static Func<SurfaceReference, bool> LinkedTopoFilter;

		public static Func<uint, uint> IndexSelector;

		public static Func<uint, bool> InvalidIndexFilter;

		public static readonly ExportDelegateCache Instance = new ExportDelegateCache();
	}
}
/// <summary>
/// View model for the export dialog. Settings, counts and file path are exposed as properties that
/// raise PropertyChanged, and the next step is requested through the shared state.
/// </summary>
internal sealed class ExportViewModel : INotifyPropertyChanged
{
	private readonly ExportPathStore _fileService;

	private CoordinateSystemType _coordinateType;

	private string _filePath;

	private IList<DisplayUnit> _comboBoxItems;

	private DisplayUnit _selectedSystemOfMeasurement;

	private string _selectedTopoCount;

	private bool _isExportEnable;

	private PickMode _selectionType;

	/// <summary>
	/// Holds the selection type that was active before the last change into or out of Single.
	/// </summary>
	private PickMode _PreviousSelectionType;

	private readonly UIApplication _uiApplication;

	/// <summary>
	/// Raised when the selection type changes between two different non-Single values. Handlers are
	/// added through SubscribeSelectionChanged.
	/// </summary>
	private event Action SelectionChanged;

	/// <summary>
	/// Each read creates a new command object bound to the same handler.
	/// </summary>
	public RelayCommand<IClosableWindow> CloseWindowCommand => new RelayCommand<IClosableWindow>(CloseWindow);

	public RelayCommand<IClosableWindow> ExportCommand => new RelayCommand<IClosableWindow>(Export);

	public DelegateCommand ChooseFileCommand => new DelegateCommand(ChooseFile, null);

	public event PropertyChangedEventHandler PropertyChanged;

	public CoordinateSystemType CoordinateType
	{
		get
		{
			return _coordinateType;
		}
		set
		{
			_coordinateType = value;
			OnPropertyChanged("CoordinateType");
		}
	}

	public string FilePath
	{
		get
		{
			return _filePath;
		}
		set
		{
			_filePath = value;
			OnPropertyChanged("FilePath");
		}
	}

	public IList<DisplayUnit> ComboBoxItems
	{
		get
		{
			return _comboBoxItems;
		}
		set
		{
			_comboBoxItems = value;
			OnPropertyChanged("ComboBoxItems");
		}
	}

	public DisplayUnit SelectedSystemOfMeasurement
	{
		get
		{
			return _selectedSystemOfMeasurement;
		}
		set
		{
			_selectedSystemOfMeasurement = value;
			OnPropertyChanged("SelectedSystemOfMeasurement");
		}
	}

	public string NumberOfTopo
	{
		get
		{
			return _selectedTopoCount;
		}
		set
		{
			_selectedTopoCount = value;
			// The value must parse as an integer, otherwise int.Parse throws before the flag or
			// the notification is updated. Export is enabled for any non-zero count.
			int num = int.Parse(value);
			IsExportActive = num != 0;
			OnPropertyChanged("NumberOfTopo");
		}
	}

	public bool IsExportActive
	{
		get
		{
			return _isExportEnable;
		}
		set
		{
			_isExportEnable = value;
			OnPropertyChanged("IsExportActive");
		}
	}

	public PickMode SelectionType
	{
		get
		{
			return _selectionType;
		}
		// The old value is captured before assignment so that both helpers can compare old and
		// new. A change between two non-Single modes raises SelectionChanged. A change that enters
		// or leaves Single stores the old mode, sets CurrentAction to ChangeSelectionType and
		// sends Esc. A change that keeps the same value does neither.
		set
		{
			PickMode selectionType = _selectionType;
			_selectionType = value;
			OnPropertyChanged("SelectionType");
			if (FromSingleToAnything(selectionType))
			{
				SelectionChanged?.Invoke();
			}
			if (!FromSingleToAnythingOrViceVersa(selectionType))
			{
				return;
			}
			_PreviousSelectionType = selectionType;
			DependencyContainer.GetCurrentState().CurrentAction = ExportLandXmlIoC.Common.Action.ChangeSelectionType;
			ExportLandXmlIoC.Common.MiscClasses.PressKey.Esc();
		}
	}

	public PickMode PreviousSelectionType => _PreviousSelectionType;

	private bool FromSingleToAnything(PickMode selectionTypeWindow)
	{
		// False whenever either side is Single; otherwise true only if the value actually changed.
		if (SelectionType.Equals(PickMode.Single) || selectionTypeWindow.Equals(PickMode.Single))
		{
			return false;
		}
		return !selectionTypeWindow.Equals(SelectionType);
	}

	/// <summary>
	/// True when exactly one of the old and new values is Single.
	/// </summary>
	private bool FromSingleToAnythingOrViceVersa(PickMode selectionTypeWindow)
	{
		if (selectionTypeWindow.Equals(PickMode.Single) && !SelectionType.Equals(PickMode.Single))
		{
			return true;
		}
		if (!selectionTypeWindow.Equals(PickMode.Single) && SelectionType.Equals(PickMode.Single))
		{
			return true;
		}
		return false;
	}

	public ExportViewModel(UIApplication uiApplication, ExportPathStore fileService, SelectionTypeSettings exportSettings)
	{
		_uiApplication = uiApplication;
		// Defaults are set through the properties, so each one raises PropertyChanged.
		// NumberOfTopo "0" leaves export disabled.
		CoordinateType = CoordinateSystemType.Shared;
		ComboBoxItems = Enum.GetValues(typeof(DisplayUnit)).Cast<DisplayUnit>().ToList();
		SelectedSystemOfMeasurement = uiApplication.ActiveUIDocument.Document.DisplayUnitSystem;
		_fileService = fileService;
		FilePath = GetInitialDirectory();
		NumberOfTopo = "0";
		// Assigned last. The setter's side effects run here, comparing against the field's default
		// value, while SelectionChanged still has no subscribers.
		SelectionType = exportSettings.SelectionType;
	}

	private void OnPropertyChanged(string name)
	{
		PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
	}

	/// <summary>
	/// Brings the Revit main window to the front, records the requested action, and then sends two
	/// Esc presses, one from the keyboard helper and one from Esc. The presses are separated by 50
	/// ms pauses.
	/// </summary>
	public void ActivateOnSingleReferenceSelection(ExportLandXmlIoC.Common.Action action)
	{
		BringWindowToForeground();
		Thread.Sleep(50);
		DependencyContainer.GetCurrentState().CurrentAction = action;
		ExportLandXmlIoC.Common.MiscClasses.PressKey.EscFromKeyBoard();
		Thread.Sleep(50);
		ExportLandXmlIoC.Common.MiscClasses.PressKey.Esc();
	}

	/// <summary>
	/// Any failure while reading the stored directory gives an empty path instead of an exception.
	/// </summary>
	private string GetInitialDirectory()
	{
		try
		{
			return _fileService.ReadDirectoryFromSharedFile();
		}
		catch (Exception)
		{
			return string.Empty;
		}
	}

	private void ChooseFilePathCommand()
	{
		SaveFileDialog saveFileDialog = new SaveFileDialog();
		saveFileDialog.Filter = "XML Files|*.xml";
		saveFileDialog.RestoreDirectory = true;
		if (saveFileDialog.ShowDialog() == DialogResult.OK)
		{
			FilePath = saveFileDialog.FileName;
		}
	}

	private void CloseWindow(IClosableWindow window)
	{
		if (window != null)
		{
			window.CloseWindow();
		}
	}

	/// <summary>
	/// Nothing happens if the dialog is cancelled. On OK, the path is stored, CurrentAction is set
	/// to Export, the window closes, and then the chosen directory is saved.
	/// </summary>
	private void Export(IClosableWindow window)
	{
		SaveFileDialog saveFileDialog = new SaveFileDialog();
		saveFileDialog.Filter = "XML Files|*.xml";
		saveFileDialog.RestoreDirectory = true;
		saveFileDialog.InitialDirectory = _fileService.ReadDirectoryFromSharedFile();
		if (saveFileDialog.ShowDialog() == DialogResult.OK)
		{
			FilePath = saveFileDialog.FileName;
			DependencyContainer.GetCurrentState().CurrentAction = ExportLandXmlIoC.Common.Action.Export;
			if (window != null)
			{
				window.CloseWindow();
			}
			SaveCurrentPathInSharedFile();
		}
	}

	public MeasurementSettings BuildExportSettings()
	{
		return new MeasurementSettings(FilePath, CoordinateType, SelectedSystemOfMeasurement);
	}

	/// <summary>
	/// Only the directory part of FilePath is saved. Any exception from the store is swallowed.
	/// </summary>
	private void SaveCurrentPathInSharedFile()
	{
		try
		{
			_fileService.SavePathInSharedFile(Path.GetDirectoryName(FilePath));
		}
		catch
		{
		}
	}

	/// <summary>
	/// Only red, green and blue are copied; alpha is dropped.
	/// </summary>
	public Color ToRevitColor(System.Windows.Media.Color color)
	{
		return new Color(color.R, color.G, color.B);
	}

	private void BringWindowToForeground()
	{
		SetForegroundWindow(_uiApplication.MainWindowHandle);
	}

	[DllImport("user32.dll")]
	private static extern bool SetForegroundWindow(IntPtr hWnd);

	/// <summary>
	/// Returns a new settings object holding the current SelectionType.
	/// </summary>
	public SelectionTypeSettings GetSelectionOptions()
	{
		return new SelectionTypeSettings(SelectionType);
	}

	public void SubscribeSelectionChanged(Action exportTransaction)
	{
		SelectionChanged += exportTransaction;
	}

	private void ChooseFile(object obj)
	{
		ChooseFilePathCommand();
	}
}
