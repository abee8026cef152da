/*
 * Keeps an in-memory map from element id value to a wrapper for each DirectShape in a document
 * that passes a category filter built once at construction. UpdateShape(Document) must run first:
 * it stores the document and rebuilds the map, and every later create, delete, lookup and reverse
 * search works against that document and map. Creation and deletion change both the document and
 * the map so they stay in step, while lookups read only the map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using CurveDrawerNS.Entities.CurveElementManagerNS;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed class CurveElementRegistry : IDirectShapeManager
{
	private Document document;

	private readonly ElementFilter filter;

	/// <summary>
	/// Keyed by ElementId.Value and replaced wholesale by UpdateShape(Document), so any reference
	/// to the old dictionary goes stale.
	/// </summary>
	private Dictionary<long, EnvCurveElement> curveElements;

	public CurveElementRegistry(ElementFilterFactory filterByCategoryEvent)
	{
		curveElements = new Dictionary<long, EnvCurveElement>();
		filter = filterByCategoryEvent.CreateFilter();
	}

	public void UpdateShape(Document document)
	{
		this.document = document;
		// ToDictionary throws if two wrappers report the same id value.
		curveElements = (from x in new FilteredElementCollector(this.document).OfClass(typeof(DirectShape)).WherePasses(filter)
			.OfType<DirectShape>()
			select new EnvCurveElement(x)).ToDictionary((EnvCurveElement x) => x.Id.Value, (EnvCurveElement x) => x);
	}

	public EnvCurveElement CreateElement(Curve curve)
	{
		// A null curve creates nothing and the method returns null.
		EnvCurveElement result = null;
		if (curve != null)
		{
			EnvCurveElement envCurveElement = new EnvCurveElement(document, curve);
			// Add throws if the new element's id value is already registered.
			curveElements.Add(envCurveElement.Id.Value, envCurveElement);
			result = envCurveElement;
		}
		return result;
	}

	public void UpdateShape(ElementId elementId, Curve curve)
	{
		// A null curve means delete, and an unregistered id given a curve is ignored.
		if (curve == null)
		{
			DeleteElement(elementId);
		}
		else if (curveElements.ContainsKey(elementId.Value))
		{
			curveElements[elementId.Value].SetNewCurve(curve);
		}
	}

	public void UpdateShape(DirectShape directShape, Curve curve)
	{
		UpdateShape(directShape.Id, curve);
	}

	public IList<Curve> GetAllCurves()
	{
		IList<Curve> result = (from x in curveElements.Select((KeyValuePair<long, EnvCurveElement> x) => x.Value).Select((EnvCurveElement x) => x.OriginalCurve)
			select x).ToList();
		return result;
	}

	public Curve FindCurve(Reference reference)
	{
		return GetCurve(reference.ElementId);
	}

	public Curve GetCurve(ElementId elementId)
	{
		if (!curveElements.ContainsKey(elementId.Value))
		{
			return null;
		}
		return curveElements[elementId.Value].OriginalCurve;
	}

	public void DeleteElement(ElementId elementId)
	{
		// Removal from the document and from the map both go through the list overload.
		UpdateShape(new List<ElementId> { elementId });
	}

	public void UpdateShape(IList<ElementId> elementIds)
	{
		// A failed delete is swallowed so the map entries below are still removed, even for ids
		// the document could not delete.
		try
		{
			document.Delete(elementIds);
		}
		catch (Exception)
		{
		}
		foreach (ElementId elementId in elementIds)
		{
			if (curveElements.ContainsKey(elementId.Value))
			{
				curveElements.Remove(elementId.Value);
			}
		}
	}

	public IList<EnvCurveElement> GetAllElements()
	{
		IList<EnvCurveElement> result = curveElements.Select((KeyValuePair<long, EnvCurveElement> x) => x.Value).ToList();
		return result;
	}

	public EnvCurveElement GetElement(ElementId elementId)
	{
		// Unlike GetCurve and FindElement, this throws KeyNotFoundException for an unregistered
		// id.
		return curveElements[elementId.Value];
	}

	public void DeleteElements(IList<ElementId> elementIdsToAccept)
	{
		// Ids that resolve to no DirectShape are skipped; each resolved shape is wrapped anew and
		// either added or overwrites its existing map entry, so nothing is removed here.
		List<EnvCurveElement> list = elementIdsToAccept.Select(document.GetElement).OfType<DirectShape>().Select((DirectShape x) => new EnvCurveElement(x))
			.ToList();
		foreach (EnvCurveElement item in list)
		{
			if (!curveElements.ContainsKey(item.Id.Value))
			{
				curveElements.Add(item.Id.Value, null);
			}
			curveElements[item.Id.Value] = item;
		}
	}

	public EnvCurveElement FindElement(Reference reference)
	{
		if (curveElements.TryGetValue(reference.ElementId.Value, out var value))
		{
			return value;
		}
		return null;
	}

	public Reference FindReference(Curve candidateCurve)
	{
		IEnumerable<KeyValuePair<long, EnvCurveElement>> source = from x in curveElements
			where RevitCommonAPI.AreCurvesEqual(candidateCurve, x.Value.OriginalCurve)
			select x;
		// With no match FirstOrDefault yields a default pair whose Value is null, which the check
		// below turns into a null result; the first matching entry in dictionary order wins.
		KeyValuePair<long, EnvCurveElement> keyValuePair = source.FirstOrDefault();
		if (keyValuePair.Value == null)
		{
			return null;
		}
		return new Reference(document.GetElement(new ElementId((int)keyValuePair.Key)));
	}
}
