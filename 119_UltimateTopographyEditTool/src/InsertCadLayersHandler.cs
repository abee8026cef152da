/*
 * Decides whether a picked reference is accepted by letting the user choose layers for it. Layer
 * items come from the reference manager, and when there are none the decision passes to
 * AllowWithoutLayers. Otherwise a modal layer dialog, owned by and centred on the main application
 * window, is shown. The reference is accepted, and its chosen layer ids are stored back in the
 * reference manager, only when the dialog reports success.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ModelingInputCollectionNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InsertCadLayersViewNS.MVVM.View;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InsertCadLayersViewNS.MVVM.ViewModel;
using UltimateTopographyEditTool.StaticClasses.AutomaticCopyLinksProviderNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class InsertCadLayersHandler : ISelectionFilter2
{
	private readonly IReferenceManager referenceManager;

	public InsertCadLayersHandler(IReferenceManager referenceManager)
	{
		this.referenceManager = referenceManager;
	}

	public bool AllowReference(UIApplication application, Reference reference)
	{
		IList<CheckableElementItem> list = GetLayerItems(reference);
		if (!list.Any())
		{
			return AllowWithoutLayers();
		}
		LayerSelectionViewModel viewModel = new LayerSelectionViewModel(list);
		InsertCadLayersView window = new InsertCadLayersView
		{
			DataContext = viewModel
		};
		// The owner must be set before ShowDialog, because CenterOwner positions the window
		// relative to that owner.
		SetOwner(window, application);
		CenterOnOwner(window);
		window.ShowDialog();
		// Closing the dialog without success returns false and leaves the reference manager
		// unchanged.
		if (!viewModel.IsSucceed)
		{
			return false;
		}
		IList<ElementId> selectedLayerIds = viewModel.GetSelectedLayerIds;
		referenceManager.SetSelectedLayers(reference, selectedLayerIds);
		return true;
	}

	private void SetOwner(Window window, UIApplication application)
	{
		// The owner is set through the Win32 handle of the main window, since that window is not a
		// WPF window.
		new WindowInteropHelper(window).Owner = application.MainWindowHandle;
	}

	private void CenterOnOwner(Window window)
	{
		window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
	}

	private IList<CheckableElementItem> GetLayerItems(Reference reference)
	{
		return referenceManager.GetReferenceInfo(reference);
	}
}
