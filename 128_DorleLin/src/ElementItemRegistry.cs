/*
 * Keeps one override item per picked Revit reference and creates it on first lookup. Initialize
 * must run before any other call, because it creates the dictionary and sets the document that
 * CreateItem reads. Linked references and topography surfaces get a TopoOverrideItem, and all
 * other references get an ElementOverrideItem. The count and list methods filter the stored items
 * by state, read-only flag and applied flag.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using DorleLin.Common;

internal sealed class ElementItemRegistry : IElementRegistry
{
	/// <summary>
	/// Lookups go through FindItem's linear scan with IsSameReference, not the dictionary's own key
	/// comparison, so two Reference objects to the same element resolve to one item.
	/// </summary>
	private Dictionary<Reference, IElementOverride> items;

	private Document document;

	public void Initialize(Document activeDocument)
	{
		items = new Dictionary<Reference, IElementOverride>();
		document = activeDocument;
	}

	/// <summary>
	/// Returns the stored item when one matches; otherwise it builds, stores and returns a new one,
	/// so later calls for the same element get that same item.
	/// </summary>
	public IElementOverride GetItem(Reference reference)
	{
		return FindItem(reference) ?? AddItem(reference);
	}

	/// <summary>
	/// Counts items that are read-only and whose state is not Topo.
	/// </summary>
	public int GetTopoCount()
	{
		return items.Select((KeyValuePair<Reference, IElementOverride> kvp) => kvp.Value).Where((IElementOverride slab) => slab.IsReadOnly()).Where((IElementOverride slab) => slab.GetState() != a.ColorKey.Topo)
			.Count();
	}

	/// <summary>
	/// Counts items whose state is not Topo and that are applied.
	/// </summary>
	public int GetSlabCount()
	{
		return items.Select((KeyValuePair<Reference, IElementOverride> kvp) => kvp.Value).Where((IElementOverride slab) => slab.GetState() != a.ColorKey.Topo).Where((IElementOverride slab) => slab.IsApplied())
			.Count();
	}

	/// <summary>
	/// Lists the references that pass the same filter as GetTopoCount, with the two tests in
	/// reverse order.
	/// </summary>
	public IList<Reference> GetTopoReferences()
	{
		return (from pair in items.Where((KeyValuePair<Reference, IElementOverride> slab) => slab.Value.GetState() != a.ColorKey.Topo).Where((KeyValuePair<Reference, IElementOverride> slabPair) => slabPair.Value.IsReadOnly())
			select pair.Value.GetReference()).ToList();
	}

	/// <summary>
	/// Lists the references that pass the same filter as GetSlabCount.
	/// </summary>
	public IList<Reference> GetSlabReferences()
	{
		return (from pair in items.Where((KeyValuePair<Reference, IElementOverride> slab) => slab.Value.GetState() != a.ColorKey.Topo).Where((KeyValuePair<Reference, IElementOverride> slabPair) => slabPair.Value.IsApplied())
			select pair.Value.GetReference()).ToList();
	}

	public IList<IElementOverride> GetItems()
	{
		return items.Select((KeyValuePair<Reference, IElementOverride> kvp) => kvp.Value).ToList();
	}

	/// <summary>
	/// True when at least one item with a non-null result from that member is applied.
	/// </summary>
	public bool HasAppliedItems()
	{
		return items.Where((KeyValuePair<Reference, IElementOverride> kvp) => kvp.Value.__n00d2f29eee61d5d698ff503b() != null).Where((KeyValuePair<Reference, IElementOverride> kvp) => kvp.Value.IsApplied()).Any((KeyValuePair<Reference, IElementOverride> kvp) => kvp.Value.IsApplied());
	}

	private IElementOverride FindItem(Reference reference)
	{
		// FirstOrDefault on no match yields a default pair whose Value is null, which makes
		// GetItem fall through to AddItem.
		return items.FirstOrDefault((KeyValuePair<Reference, IElementOverride> kvp) => IsSameReference(kvp.Key, reference)).Value;
	}

	private bool IsSameReference(Reference first, Reference second)
	{
		// Both ids must match. For two non-linked references both LinkedElementIds are
		// InvalidElementId, so only ElementId decides.
		if (first.ElementId.Equals(second.ElementId))
		{
			return first.LinkedElementId.Equals(second.LinkedElementId);
		}
		return false;
	}

	private IElementOverride AddItem(Reference reference)
	{
		IElementOverride item = CreateItem(reference);
		// Add throws on a duplicate key, but it is reached only after FindItem found no match.
		items.Add(reference, item);
		return item;
	}

	private IElementOverride CreateItem(Reference reference)
	{
		// Linked references are tested first, so they never reach the topography lookup through
		// document.GetElement.
		if (IsLinked(reference))
		{
			return new TopoOverrideItem(document, reference);
		}
		if (IsTopographySurface(reference))
		{
			return new TopoOverrideItem(document, reference);
		}
		return new ElementOverrideItem(reference);
	}

	private bool IsTopographySurface(Reference reference)
	{
		return document.GetElement(reference) is TopographySurface;
	}

	private bool IsLinked(Reference reference)
	{
		return !reference.LinkedElementId.Equals(ElementId.InvalidElementId);
	}
}
