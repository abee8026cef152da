/*
 * Keeps one sketch-plane factory per view and drives it through activation. Init must run first to
 * bind the active document and create the empty cache. Activate gets or creates the factory for
 * the active graphical view: View3D and ViewPlan get specific factories and other views get none.
 * On first activation it hides work planes, activates the factory and applies work-plane
 * overrides, each in its own transaction, then always resets view settings in a last transaction.
 */
using System;
using System.Collections.Generic;
using AlignmentCreator.Extensions;
using AlignmentCreator.Others;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using File = System.IO.File;

namespace AlignmentCreator.ViewsProcessing
{
	public class SketchPlaneManager
	{
		private readonly DrawLineState drawLineState;

		private readonly InterfaceManager interfaceManager;

		private readonly FiltersFactory filtersFactory;

		private readonly DirectShapeCreator directShapeCreator;

		private UIDocument uiDocument;

		private Autodesk.Revit.DB.Document document;

		/// <summary>
		/// Keyed by view id; views that are neither 3D nor plan are cached with a null value, so
		/// their type check runs only once.
		/// </summary>
		private Dictionary<ElementId, ISketchPlaneFactory> factories;

		public SketchPlaneManager(DrawLineState currentState, InterfaceManager interfaceManager, DirectShapeCreator directShapeCreator, FiltersFactory filtersFactory)
		{
			this.drawLineState = currentState;
			this.interfaceManager = interfaceManager;
			this.directShapeCreator = directShapeCreator;
			this.filtersFactory = filtersFactory;
		}

		public void Init(UIApplication uiApp)
		{
			this.InitDocument(uiApp);
			this.factories = new Dictionary<ElementId, ISketchPlaneFactory>();
		}

		private void InitDocument(UIApplication a)
		{
			this.uiDocument = a.ActiveUIDocument;
			this.document = a.ActiveUIDocument.Document;
		}

		private void OnViewActivated(object a, ViewActivatedEventArgs b)
		{
			// The state is set before the selection is cancelled.
			this.drawLineState.EscSender = EscSender.User;
			WindowTools.CancelSelection(false);
		}

		private ISketchPlaneFactory CreateFactory(View a)
		{
			View3D view3D = a as View3D;
			bool isProper = view3D != null;
			ISketchPlaneFactory result;
			if (isProper)
			{
				result = new View3DSketchPlaneFactory(view3D, this.filtersFactory, this.directShapeCreator, this.interfaceManager);
			}
			else
			{
				ViewPlan a1 = a as ViewPlan;
				bool flag = a1 is null;
				if (flag)
				{
					result = null;
				}
				else
				{
					result = new ViewPlanSketchPlaneFactory(a1, this.interfaceManager, this.directShapeCreator);
				}
			}
			return result;
		}

		public void Activate(bool maxElevationNeeded)
		{
			// This reads the cache filled by Init; before Init, factories is null and the lookup
			// throws.
			ISketchPlaneFactory sketchPlaneFactory = this.GetOrCreateFactory(this.uiDocument.ActiveGraphicalView);
			bool flag = sketchPlaneFactory is null;
			if (flag)
			{
				return;
			}
			// isActivated is true when the factory is not yet active; an already active factory
			// skips setup and only gets the reset below.
			bool isActivated = !sketchPlaneFactory.IsActivated;
			if (isActivated)
			{
				// Each step commits separately, so if a later step throws, the earlier ones stay
				// in the model.
				this.HideWorkPlanes(sketchPlaneFactory);
				this.ActivateFactory(sketchPlaneFactory, maxElevationNeeded);
				this.OverrideWorkPlaneSettings(sketchPlaneFactory);
			}
			this.ResetViewSettings(sketchPlaneFactory);
		}
		private void HideWorkPlanes(ISketchPlaneFactory a)
		{
			Transaction transaction = new Transaction(this.document);
			try
			{
				transaction.Start("Скрыть рабочие плоскости");
				a.Hide();
				transaction.Commit();
			}
			finally
			{
				((IDisposable)transaction)?.Dispose();
			}
		}

		private void ResetViewSettings(ISketchPlaneFactory a)
		{
			Transaction transaction = new Transaction(this.document);
			try
			{
				transaction.Start("Сбросить настройки рабочих плоскостей");
				a.ResetViewSettings();
				transaction.Commit();
			}
			finally
			{
				((IDisposable)transaction)?.Dispose();
			}
		}

		private ISketchPlaneFactory GetOrCreateFactory(View a)
		{
			// A view cached with a null factory returns null and is not recreated.
			ISketchPlaneFactory sketchPlaneFactory = this.factories.ContainsKey(a.Id) ? this.FindFactory(a) : this.AddFactory(a);
			return sketchPlaneFactory;
		}

		private ISketchPlaneFactory AddFactory(View a)
		{
			ISketchPlaneFactory sketchPlaneFactory = this.CreateFactory(a);
			// Add would throw on a duplicate id, but GetOrCreateFactory calls this only for ids
			// not yet in the cache.
			this.factories.Add(a.Id, sketchPlaneFactory);
			ISketchPlaneFactory sketchPlaneFactory1 = sketchPlaneFactory;
			return sketchPlaneFactory1;
		}

		private ISketchPlaneFactory FindFactory(View a)
		{
			bool flag = !this.factories.ContainsKey(a.Id);
			ISketchPlaneFactory sketchPlaneFactory;
			if (flag)
			{
				sketchPlaneFactory = null;
			}
			else
			{
				sketchPlaneFactory = this.factories[a.Id];
			}
			return sketchPlaneFactory;
		}

		private void OverrideWorkPlaneSettings(ISketchPlaneFactory a)
		{
			Transaction transaction = new Transaction(this.document);
			try
			{
				transaction.Start("Установить настройки");
				a.OverrideSettingsForWorkPlane();
				transaction.Commit();
			}
			finally
			{
				((IDisposable)transaction)?.Dispose();
			}
		}

		private void ActivateFactory(ISketchPlaneFactory a, bool b)
		{
			Transaction transaction = new Transaction(this.document);
			try
			{
				transaction.Start("Установить настройки");
				a.Activate(b);
				transaction.Commit();
			}
			finally
			{
				((IDisposable)transaction)?.Dispose();
			}
		}

		public void Reset()
		{
			// Null entries for unsupported views are skipped.
			foreach (ISketchPlaneFactory value in this.factories.Values)
			{
				bool flag = value != null;
				if (!flag)
				{
					continue;
				}
				value.Reset();
			}
		}

		public void EnableViewChangeHandler(UIApplication uiApp)
		{
			// Each call adds another subscription, so enabling twice runs the handler twice per
			// activation.
			uiApp.ViewActivated += new EventHandler<ViewActivatedEventArgs>(this.OnViewActivated);
		}

		public void DisableViewChangeHandler(UIApplication uiApp)
		{
			// A new delegate over the same method and instance compares equal, so this removes the
			// one added by EnableViewChangeHandler.
			uiApp.ViewActivated -= new EventHandler<ViewActivatedEventArgs>(this.OnViewActivated);
		}
	}
}
