/*
 * Copies the openings hosted by one element onto another element, for use when elements are
 * merged.
 */
using Autodesk.Revit.DB;
using RevitClashDetective.Entities;
using System;
using System.Linq;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class OpeningRecreator : IElementMerger
{
	public OpeningRecreator()
	{
	}

	/// <summary>
	/// Copies each Opening that depends on the source onto the target, using the same boundary
	/// curves. The source's openings are collected into a list before any new ones are created. An
	/// opening that fails to copy is skipped, and the remaining ones are still attempted.
	/// </summary>
	public void MergeElements(Element source, Element target)
	{
		OpeningRecreator.ElementHolder holder = new OpeningRecreator.ElementHolder();
		holder.host = source;
		// The class filter limits the dependents to Opening elements, so the cast to Opening does
		// not fail.
		foreach (Opening opening in Enumerable.ToList<Opening>(Enumerable.Cast<Opening>(Enumerable.Select<ElementId, Element>(holder.host.GetDependentElements(new ElementClassFilter(typeof(Opening))), new Func<ElementId, Element>(holder.GetElement)))))
		{
			try
			{
				this.CreateOpening(target, opening);
			}
			catch
			{
			}
		}
	}

	private void CreateOpening(Element target, Opening opening)
	{
		// The new opening is created in the target's own document, from the source opening's
		// boundary curves.
		target.Document.Create.NewOpening(target, opening.BoundaryCurves, false);
	}

	private sealed partial class ElementHolder
	{
		public Element host;

		public ElementHolder()
		{
		}
	}
}
