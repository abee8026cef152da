/*
 * Brings a SolidGroupBuilder target into focus by selecting its LevelId element in the active UI
 * document and, when an active 3D view exists, briefly switching to that view and back. During the
 * switch the ViewActivating handler is detached and a DocumentChanged handler is attached, and the
 * IsBusy flag decides whether the round trip went through. Afterwards an open view matching
 * ViewFilter is closed, the handlers are restored, the selection is reapplied if needed, and
 * success depends on the target's arg object still being valid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

internal sealed partial class ViewElementHelper
{
	public ViewElementHelper()
	{
	}

	public static bool ShowElementInView(SolidGroupBuilder element)
	{
		ViewElementHelper.SelectionArgs args = new ViewElementHelper.SelectionArgs();
		args.Target = element;

		bool result;

		// A null UI document makes the conditional access null, which GetValueOrDefault turns into
		// false.
		bool? isValidObject = RevitSession.ActiveUiDocument?.IsValidObject;
		if (!isValidObject.GetValueOrDefault())
		{
			result = false;
		}
		else
		{
			// Any failure while setting the selection ends the call with false.
			try
			{
				RevitSession.ActiveUiDocument.Selection.SetElementIds(new List<Autodesk.Revit.DB.ElementId> { args.Target.LevelId });
			}
			catch
			{
				result = false;
				return result;
			}

			isValidObject = RevitSession.ActiveView3D?.IsValidObject;
			bool flag = isValidObject.GetValueOrDefault();
			if (flag)
			{
				// IsBusy is cleared here, so a true value after the view switch shows it was set
				// during the switch, and that ends the call with false.
				DocumentLabels.IsBusy = false;

				Autodesk.Revit.UI.UIApplication uiApplication = RevitSession.UiApplication;
				EventHandler<Autodesk.Revit.UI.Events.ViewActivatingEventArgs> viewActivatingHandler;

				// Each delegate is created once and cached in ViewEventCache, so every add and
				// remove uses the same instance.
				if ((viewActivatingHandler = ViewElementHelper.ViewEventCache.ViewActivatingHandler) == null)
				{
					viewActivatingHandler = (ViewElementHelper.ViewEventCache.ViewActivatingHandler = new EventHandler<Autodesk.Revit.UI.Events.ViewActivatingEventArgs>(ViewEventHandlers.OnViewActivating));
				}
				uiApplication.ViewActivating -= viewActivatingHandler;

				Autodesk.Revit.ApplicationServices.Application application = RevitSession.RevitApplication;
				EventHandler<Autodesk.Revit.DB.Events.DocumentChangedEventArgs> documentChangedHandler;

				if ((documentChangedHandler = ViewElementHelper.ViewEventCache.DocumentChangedHandler) == null)
				{
					documentChangedHandler = (ViewElementHelper.ViewEventCache.DocumentChangedHandler = new EventHandler<Autodesk.Revit.DB.Events.DocumentChangedEventArgs>(DocumentChangeHooks.OnTransactionNamesChanged));
				}
				application.DocumentChanged += documentChangedHandler;

				// The current view is remembered so it can be made active again after the 3D view
				// has been shown; errors from either switch are ignored.
				Autodesk.Revit.DB.View activeView = RevitSession.ActiveDocument.ActiveView;
				try
				{
					UIDocument activeUiDocument = RevitSession.ActiveUiDocument;
					activeUiDocument.ActiveView = RevitSession.ActiveView3D;
				}
				catch (Exception)
				{
				}

				bool flag2 = DocumentLabels.IsBusy;
				if (flag2)
				{
					result = false;
					return result;
				}

				try
				{
					UIDocument activeUiDocument2 = RevitSession.ActiveUiDocument;
					activeUiDocument2.ActiveView = activeView;
				}
				catch (Exception)
				{
				}

				Autodesk.Revit.ApplicationServices.Application application2 = RevitSession.RevitApplication;
				EventHandler<Autodesk.Revit.DB.Events.DocumentChangedEventArgs> documentChangedHandler2;

				if ((documentChangedHandler2 = ViewElementHelper.ViewEventCache.DocumentChangedHandler) == null)
				{
					documentChangedHandler2 = (ViewElementHelper.ViewEventCache.DocumentChangedHandler = new EventHandler<Autodesk.Revit.DB.Events.DocumentChangedEventArgs>(DocumentChangeHooks.OnTransactionNamesChanged));
				}
				// The DocumentChanged handler is detached before the view cleanup, so only the
				// switch itself reaches OnTransactionNamesChanged.
				application2.DocumentChanged -= documentChangedHandler2;

				// Only the first open view that passes ViewFilter, built once from the cached aje
				// predicate, is closed; a failing Close is ignored.
				UIView uIView = RevitSession.ActiveUiDocument.GetOpenUIViews().Where(ViewElementHelper.ViewPredicateCache.ViewFilter ?? (ViewElementHelper.ViewPredicateCache.ViewFilter = new Func<UIView, bool>(ViewElementHelper.ViewPredicateCache.Instance.aje))).FirstOrDefault<UIView>();
				bool flag3 = uIView != null;
				if (flag3)
				{
					try
					{
						uIView.Close();
					}
					catch
					{
					}
				}

				Autodesk.Revit.UI.UIApplication uiApplication2 = RevitSession.UiApplication;
				EventHandler<Autodesk.Revit.UI.Events.ViewActivatingEventArgs> viewActivatingHandler2;

				if ((viewActivatingHandler2 = ViewElementHelper.ViewEventCache.ViewActivatingHandler) == null)
				{
					viewActivatingHandler2 = (ViewElementHelper.ViewEventCache.ViewActivatingHandler = new EventHandler<Autodesk.Revit.UI.Events.ViewActivatingEventArgs>(ViewEventHandlers.OnViewActivating));
				}
				// ViewActivating is attached again only after the views have been switched and
				// closed.
				uiApplication2.ViewActivating += viewActivatingHandler2;
			}

			// The LevelId selection is applied again only when no selected id satisfies args.aiz.
			bool flag4 = !RevitSession.ActiveUiDocument.Selection.GetElementIds().Any(new Func<Autodesk.Revit.DB.ElementId, bool>(args.aiz));
			if (flag4)
			{
				try
				{
					RevitSession.ActiveUiDocument.Selection.SetElementIds(new List<Autodesk.Revit.DB.ElementId> { args.Target.LevelId });
				}
				catch
				{
					result = false;
					return result;
				}
			}

			// A null arg yields null, which reads as false, so the call succeeds only when arg
			// exists and is valid.
			isValidObject = args.Target.arg?.IsValidObject;
			bool flag5 = !isValidObject.GetValueOrDefault();
			if (flag5)
			{
				result = false;
			}
			else
			{
				result = true;
			}
		}
		return result;
	}

	private sealed partial class SelectionArgs
	{
		public SelectionArgs()
		{
		}

		public SolidGroupBuilder Target;
	}

	[Serializable]
	private sealed partial class ViewPredicateCache
	{
		public ViewPredicateCache()
		{
		}

		public static readonly ViewElementHelper.ViewPredicateCache Instance = new ViewElementHelper.ViewPredicateCache();

		public static Func<UIView, bool> ViewFilter;
	}

	private static class ViewEventCache
	{
		public static EventHandler<Autodesk.Revit.UI.Events.ViewActivatingEventArgs> ViewActivatingHandler;

		public static EventHandler<Autodesk.Revit.DB.Events.DocumentChangedEventArgs> DocumentChangedHandler;
	}
}
