/*
 * Runs an interactive pick loop in which each pick on an element toggles it in or out of a
 * highlighted set, and then hands the picked references to a callback. SetSelectionArgs supplies
 * the filter and prompt, and SetPostCommand supplies the callback, before Execute runs. Execute
 * prepares the open printable views, highlights any references already held in CurrentState, and
 * then picks repeatedly until an interruption ends the loop. Every change is made inside one
 * transaction group that is rolled back at the end, so the view changes, painting and created
 * shapes never persist. CurrentState.EscSender tells the loop whether the user applied, cancelled,
 * closed or only pressed Esc.
 */
using NordeZa.InterfaceTools;
using NordeZa.InterfaceTools.ViewNavigatorNS;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System;
using System.Collections.Generic;
using System.Linq;
using MatchSlope.Common;
using MatchSlope.Events;
using MatchSlope.Common.MultilangManagerNS;
using MatchSlope.Common.MaterialManagerNS;
using MatchSlope.MVVM.VM;

internal sealed partial class HighlightExternalHandler : IExtendedExtrenalEventHandler
{
	private PostCommand postCommand;
	private ISelectionFilter selectionFilter;
	private string message;
	private Document m_Doc;
	private UIDocument m_UIDoc;
	List<View> uiViews;
	private Color HighlightColor;
	/// <summary>
	/// Maps each picked reference to the DirectShape built for it when it came from a link, or to
	/// InvalidElementId for a host element, so removal knows whether to delete a shape or undo
	/// painting.
	/// </summary>
	private Dictionary<Reference, ElementId> ReferenceHighliteDictionary;
	private ElementId PatternForTransparencyID;
	/// <summary>
	/// For each host element id, holds the override settings that each open view had for it before
	/// highlighting, keyed by view id.
	/// </summary>
	private Dictionary<ElementId, Dictionary<ElementId, OverrideGraphicSettings>> uiViewOverrides;
	private UIApplication uiApplication;
	private IViewNavigator viewNavigator;

	public void Execute(UIApplication uiapp)
	{
		viewNavigator = WindowTools.ViewNavigator;
		CurrentState.EscSender = EscSender.User;
		m_UIDoc = uiapp.ActiveUIDocument;
		m_Doc = uiapp.ActiveUIDocument.Document;
		this.uiApplication = uiapp;
		this.ReferenceHighliteDictionary = new Dictionary<Reference, ElementId>();
		uiViewOverrides = new Dictionary<ElementId, Dictionary<ElementId, OverrideGraphicSettings>>();
		HighlightColor = HighlightTools.HighlightSettings.Get().Item1;
		PatternForTransparencyID = GetFillPatternForTransparency();

		uiViews = GetUiViews();

		bool isFinished = false;

		// Every transaction below belongs to this group, so the single RollBack after the loop
		// discards all temporary highlighting, shapes and view changes.
		using (var trg = new TransactionGroup(m_Doc))
		{
			trg.Start(MatchSlope.LocalizationHelper.GetText(MultiLangKey.TransactGrSelectionText));

			// Views are prepared first, detaching their templates, before the references carried
			// in CurrentState.RefToHighlite are highlighted in them.
			TemporaryModeHighliteElement(uiViews);
			TemporaryModeHighliteElement();

			while (true)
			{
				try
				{
					// Each pick gets its own transaction, so a pick that ends in an exception
					// leaves the earlier picks committed within the group.
					using (var trans = new Transaction(m_Doc))
					{
						trans.Start("TransHighliteFace");
						HighliteSelectedItem();
						trans.Commit();
					}

					ViewModelManager.SetCount(ReferenceHighliteDictionary.Count);
				}

				catch (Exception)
				{
					// PickObject ends by throwing when picking is interrupted, and EscSender tells
					// why. User means a plain Esc: picking goes on while the window is still
					// active, otherwise the window is closed and the loop stops.
					if (CurrentState.EscSender.Equals(EscSender.User))
					{

						if (CurrentState.IsWindowActive)
						{
							continue;
						}
						else
						{
							ViewModelManager.CloseWindow();

							break;
						}
					}

					// Cancel and Close stop without running the callback, and each branch resets
					// EscSender to User so that the next interruption reads as a plain Esc.
					if (CurrentState.EscSender.Equals(EscSender.Cancel))
					{
						CurrentState.EscSender = EscSender.User;
						break;
					}

					if (CurrentState.EscSender.Equals(EscSender.Close))
					{
						CurrentState.EscSender = EscSender.User;
						break;
					}

					// Apply is the only exit that marks the selection as finished.
					if (CurrentState.EscSender.Equals(EscSender.Apply))
					{
						CurrentState.EscSender = EscSender.User;
						isFinished = true;
						break;
					}
					CurrentState.EscSender = EscSender.User;
				}
			}

			viewNavigator.Save(m_UIDoc);
			// Rolling back discards everything done since trg.Start, including any DirectShapes
			// created for linked picks.
			trg.RollBack();
			viewNavigator.Restore();
		}
		if (isFinished)
		{
			// Only the picked references are passed on, because the ids they map to belong to
			// shapes the rollback has removed.
			postCommand?.Invoke(ReferenceHighliteDictionary.Select(_ => _.Key).ToList());
		}
	}

	private void TemporaryModeHighliteElement()
	{
		using (var trans = new Transaction(m_Doc))
		{
			trans.Start("TransHighliteElem");

			// GetElement builds a DirectShape for linked references, and references that resolve
			// to no element are skipped.
			CurrentState.RefToHighlite.Select(r => GetElement(r)).Where(_ => _ != null).ToList().ForEach(TemporaryModeHighliteElement);
			trans.Commit();
		}
	}

	private void TemporaryModeHighliteElement(Element element)
	{

		// The solid fill pattern is looked up again for each element, and InvalidElementId is
		// passed on when the document has none.
		var fpElement = new FilteredElementCollector(m_Doc).OfClass(typeof(FillPatternElement)).Cast<FillPatternElement>().FirstOrDefault(x => x.GetFillPattern().IsSolidFill);

		var toHighlite = fpElement?.Id ?? ElementId.InvalidElementId;

		uiViews.ForEach(_ => TemporaryModeHighliteElement(_, element, toHighlite));
	}



	private List<View> GetUiViews()
	{
		// Open views whose element cannot be found, view templates and views that cannot be
		// printed are left out.
		return m_UIDoc.GetOpenUIViews().Select(_ => m_Doc.GetElement(_.ViewId)).Where(_ => _ != null).Cast<View>().Where(_ => _.IsTemplate == false && _.CanBePrinted == true).ToList();
	}
	private void TemporaryModeHighliteElement(List<View> uiViews)
	{
		using (var trans = new Transaction(m_Doc))
		{
			trans.Start("TransHighliteView");
			uiViews.ForEach(TemporaryModeHighliteElement);
			trans.Commit();

		}
	}



	private void HighliteSelectedItem()
	{
		var pickedObj = PickObject();

		var foundItem = GetRefAlreadyInList(pickedObj);

		if (foundItem == null)
		{
			AddReferenceToHighlite(pickedObj);
		}
		else
		{
			RemoveElementHighlite(foundItem);
		}
	}

	/// <summary>
	/// A valid stored id is a DirectShape made for a linked pick and is simply deleted, while a
	/// host element has its view overrides reset and its faces unpainted.
	/// </summary>
	private void RemoveElementHighlite(Reference foundItem)
	{
		var elementIdUsed = ReferenceHighliteDictionary[foundItem];
		if (!elementIdUsed.Equals(ElementId.InvalidElementId))
		{
			m_Doc.Delete(elementIdUsed);
		}
		else
		{
			UnpaintReferenceFaceFromItem(foundItem.ElementId);
		}

		ReferenceHighliteDictionary.Remove(foundItem);

	}

	private void UnpaintReferenceFaceFromItem(ElementId toWork)
	{
		uiViews.ForEach(_ => ResetOverride(_, toWork));
		MaterialManager.UnpaintFaces(m_Doc.GetElement(toWork));
		uiViewOverrides.Remove(toWork);
	}

	private void AddReferenceToHighlite(Reference pickedObj)
	{
		// For a link pick the element is a new DirectShape copied from the linked geometry and its
		// id is stored, while host picks store InvalidElementId. If no element resolves, the pick
		// is dropped without being recorded.
		var linkInstance = m_Doc.GetElement(pickedObj) as RevitLinkInstance;
		var elemSelected = linkInstance != null ? GetLinkElement(pickedObj) : m_Doc.GetElement(pickedObj);

		if (elemSelected == null)
		{
			return;
		}

		ReferenceHighliteDictionary.Add(pickedObj, linkInstance != null ? elemSelected.Id : ElementId.InvalidElementId);

		ReplaceElementByDirectShape(elemSelected);
		MaterialManager.PaintFaces(uiApplication, elemSelected);
	}

	private void ReplaceElementByDirectShape(Element elemSelected)
	{
		// Earlier view overrides are recorded only for elements that are not DirectShapes.
		if (!(elemSelected is DirectShape))
			ReplaceElementInViewsBYDirectShape(elemSelected);

		uiViews.ForEach(_ => ReplaceDirectShapeVisibility(_, elemSelected));
	}

	private Element GetLinkElement(Reference pickedObj)
	{
		var link = m_Doc.GetElement(pickedObj) as RevitLinkInstance;
		if (link == null)
		{
			return null;
		}

		var linkedDoc = link.GetLinkDocument();
		var linkedElem = linkedDoc?.GetElement(pickedObj.LinkedElementId);
		// The linked geometry is placed with the link's total transform, so the new shape sits
		// where the link shows that element in the host.
		var shape = GeomUtils.GetGeometryObject(linkedElem, link.GetTotalTransform(), m_UIDoc);
		var directShape = GeomUtils.CreateDirectShape(shape, m_Doc);
		return directShape;
	}

	private Reference GetRefAlreadyInList(Reference pickedObj)
	{

		var foundItem = ReferenceHighliteDictionary.FirstOrDefault(_ => RefAreSame(_.Key, pickedObj));

		// FirstOrDefault returns a default pair with a null key when nothing matches, and that
		// pair is what this compares against.
		if (foundItem.Equals(default(KeyValuePair<Reference, ElementId>)))
		{
			return null;
		}

		return foundItem.Key;
	}

	private Reference PickObject()
	{
		return m_UIDoc.Selection.PickObject(ObjectType.PointOnElement, selectionFilter, message);
	}

	public string GetName()
	{
		return "ExtendedExtrenalEventHandler";
	}

	public void SetPostCommand(PostCommand obj)
	{
		postCommand = obj;
	}

	public void SetSelectionArgs(SelectionArgs obj)
	{
		// When link selection is needed, the caller's filter is wrapped so that it also judges
		// elements inside links.
		selectionFilter = !obj.IsSelectionInLinkNeeded ? obj.Filter : new LinkAwareSelectionFilter(obj.Filter);
		message = obj.Message;
	}

	private ElementId GetFillPatternForTransparency()
	{
		var pattern = new FilteredElementCollector(m_Doc).OfClass(typeof(FillPatternElement)).Cast<FillPatternElement>().FirstOrDefault(_ => _.GetFillPattern().IsSolidFill);
		if (pattern != null)
		{
			return pattern.Id;
		}

		return ElementId.InvalidElementId;
	}

	private bool RefAreSame(Reference r1, Reference r2)
	{
		// Two references match when they point at the same host element and the same linked
		// element, so a second pick on another face of the same element still toggles it off.
		return r1.ElementId.Equals(r2.ElementId) && r1.LinkedElementId.Equals(r2.LinkedElementId);
	}

	private Element GetElement(Reference r)
	{
		return m_Doc.GetElement(r) is RevitLinkInstance ? GetLinkElement(r) : m_Doc.GetElement(r);
	}

	#region Process

	/// <summary>
	/// AllowElement accepts every link instance and remembers its document, and AllowReference then
	/// applies the inner filter to the linked element under the cursor. AllowReference relies on
	/// AllowElement having already set hostDocument and linkedDocument.
	/// </summary>
	private sealed class LinkAwareSelectionFilter : ISelectionFilter
	{
		private ISelectionFilter selectionFilter;
		private Document linkedDocument;
		private Document hostDocument;

		public LinkAwareSelectionFilter(ISelectionFilter filter)
		{
			this.selectionFilter = filter;
		}

		public bool AllowElement(Element element)
		{
			hostDocument = element.Document;
			if (element is RevitLinkInstance r)
			{
				linkedDocument = r.GetLinkDocument();
				return true;
			}

			var toRet = selectionFilter.AllowElement(element);
			linkedDocument = element.Document;

			return toRet;

		}

		public bool AllowReference(Reference reference, XYZ position)
		{
			if (hostDocument.GetElement(reference) is RevitLinkInstance)
			{
				var element = linkedDocument.GetElement(reference.LinkedElementId);
				return selectionFilter.AllowElement(element);
			}

			return true;
		}
	}

	#endregion Process

	private void ReplaceElementInViewsBYDirectShape(Element element)
	{
		// Captures each open view's current overrides for the element, keyed by view id, and Add
		// throws if the element is already recorded.
		var elem = uiViews.ToDictionary(_ => _.Id, _ => _.GetElementOverrides(element.Id));
		uiViewOverrides.Add(element.Id, elem);
	}

	private void TemporaryModeHighliteElement(View view)
	{

		// Views in temporary hide/isolate mode are left untouched.
		if (view.IsInTemporaryViewMode(TemporaryViewMode.TemporaryHideIsolate) == true) return;

		// Detaching the view template lets the category and element visibility below be changed on
		// the view itself.
		view.ViewTemplateId = ElementId.InvalidElementId;
		// When the constraints category is hidden, the category is shown again but every
		// constraint element currently in the view is hidden individually, so those elements stay
		// out of sight.
		if (view.GetCategoryHidden(new ElementId(BuiltInCategory.OST_Constraints)))
		{
			view.SetCategoryHidden(new ElementId(BuiltInCategory.OST_Constraints), false);
			view.HideElements(new FilteredElementCollector(m_Doc, view.Id).OfCategory(BuiltInCategory.OST_Constraints).ToElementIds());
		}

	}
}
