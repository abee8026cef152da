/*
 * Decides during interactive picking which elements and geometry references the user may select.
 * AllowElement admits an element only when the active view is supported, the element is not
 * excluded, it fails both the extensible-storage filter and the factory-made filter, and it is not
 * the service container's excluded id. AllowReference resolves linked references into the link
 * document, then accepts topography surfaces, faces and meshes.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class ExtensibleStorageSelectionFilter : ISelectionFilter
{
	private readonly Document document;

	private readonly ExtensibleStorageFilter storageFilter;

	private ISelectionFilterFactory filterFactory;

	private readonly UIDocument uiDocument;

	private readonly IElementExclusion exclusion;

	public bool AllowElement(Element element)
	{
		if (!this.IsViewSupported())
		{
			return false;
		}
		if (this.IsExcluded(element))
		{
			return false;
		}
		// An element that passes the storage filter, or has the service's excluded id, is
		// rejected. Any other element is allowed only if it fails the filter the factory builds.
		return (this.storageFilter.PassesFilter(element) || ServiceContainer.GetInstance().GetExcludedElementId().Equals(element.Id) ? false : !this.filterFactory.CreateFilter().PassesFilter(element));
	}

	private bool IsExcluded(Element element)
	{
		return this.exclusion.IsExcluded(element);
	}

	private bool IsViewSupported()
	{
		return this.filterFactory.IsViewSupported(this.uiDocument.ActiveGraphicalView);
	}

	public bool AllowReference(Reference reference, XYZ position)
	{
		Element element = this.document.GetElement(reference);
		// An excluded element is accepted here outright, unlike in AllowElement, where the same
		// check rejects it.
		if (this.IsExcluded(element))
		{
			return true;
		}
		// A topography surface goes straight to IsSelectableGeometry, which accepts it. A link
		// instance is resolved into its link document first. Any other element has its referenced
		// geometry inspected.
		return (!(element is TopographySurface) ? element as RevitLinkInstance : element) is RevitLinkInstance ? this.IsSelectableLinkedGeometry(element as RevitLinkInstance, reference) : this.IsSelectableGeometry(element, reference);
	}

	private bool IsSelectableGeometry(Element element, Reference reference)
	{
		if (element == null)
		{
			return false;
		}
		if (element is TopographySurface)
		{
			return true;
		}
		// For non-topography elements only the picked sub-object counts: a face or mesh is
		// accepted, and edges or other geometry are not.
		GeometryObject geometryObjectFromReference = element.GetGeometryObjectFromReference(reference);
		return (geometryObjectFromReference is Face ? true : geometryObjectFromReference is Mesh);
	}

	private bool IsSelectableLinkedGeometry(RevitLinkInstance link, Reference reference)
	{
		// The linked element id and a link-relative reference are both needed, because the host
		// document's reference points at the link instance, not the linked element.
		Element element = link.GetLinkDocument().GetElement(reference.LinkedElementId);
		Reference linkedReference = reference.CreateReferenceInLink();
		return this.IsSelectableGeometry(element, linkedReference);
	}
}
