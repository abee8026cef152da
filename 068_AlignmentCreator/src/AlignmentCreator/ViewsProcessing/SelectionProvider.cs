/*
 * Starts and stops the plane-selection mode for a Revit session. Start builds new helpers, gives a
 * new SketchPlaneManager the same InterfaceManager and DirectShapeCreator used in setup,
 * initializes them in a fixed order and activates the manager for the active view. Stop restores
 * navigation saved by SaveViewNavigator, if any, and unsubscribes the view-activation handler.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using AlignmentCreator.Others;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Autodesk.Windows;

namespace AlignmentCreator.ViewsProcessing
{
	public class SelectionProvider
	{
		private SketchPlaneManager sketchPlaneManager;

		public ViewNavigator ViewNavigator;

		public UIApplication _uiapp;

		public SelectionProvider(UIApplication uiapp)
		{
			this._uiapp = uiapp;
		}

		public void Start()
		{
			DrawLineState drawLineState = new DrawLineState();
			IniViewStateProvider iniViewStateProvider = new IniViewStateProvider();
			InterfaceManager interfaceManager = new InterfaceManager(iniViewStateProvider);
			DirectShapeCreator directShapeCreator = new DirectShapeCreator();
			FiltersFactory filtersFactory = new FiltersFactory();
			this.sketchPlaneManager = new SketchPlaneManager(drawLineState, interfaceManager, directShapeCreator, filtersFactory);
			this.InitializeInterface(this._uiapp, this.sketchPlaneManager, interfaceManager, directShapeCreator);
		}

		public void Stop()
		{
			this.ViewNavigator?.Restore();
			this.sketchPlaneManager?.DisableViewChangeHandler(this._uiapp);
		}

		public void SaveViewNavigator()
		{
			this.ViewNavigator = new ViewNavigator();
			this.ViewNavigator.Save(this._uiapp.ActiveUIDocument);
		}

		private void InitializeInterface(UIApplication a, SketchPlaneManager b, InterfaceManager c, DirectShapeCreator d)
		{
			Document document = a.ActiveUIDocument.Document;
			// The creator gets its document before any factory can use it, and the manager's Init
			// fills its factory cache before Activate reads it.
			d.Init(document);
			b.Init(a);
			b.EnableViewChangeHandler(a);
			// InterfaceManager.Init changes view settings, so it runs in its own transaction.
			// Activate opens its own transactions, so it runs only after this one is committed.
			Transaction transaction = new Transaction(document);
			try
			{
				transaction.Start("Инициализация интерфейса");
				c.Init(a);
				transaction.Commit();
			}
			finally
			{
				((IDisposable)transaction)?.Dispose();
			}
			b.Activate(false);
		}
	}
}
