/*
 * Tracks one picked curve, possibly inside a linked model, and shows it in the host document as a
 * temporary highlight element plus point markers. The constructor resolves the referenced element
 * and takes its geometry as seen in the active view. It moves that geometry into host coordinates
 * with the link transform, expands meshes and keeps the first curve found. Highlight and
 * StopConsumer create or reuse the highlight element and apply different display settings to it.
 * StartConsumer deletes the highlight and the markers and clears the highlighted flag. highlightId
 * and markers are the state these methods read and replace.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class LinkedCurveSelectionTracker : IConsumerActions
{
	public LinkedCurveSelectionTracker(Reference i)
	{
		this.document = ServiceLocator.ent().Document;
		this.reference = i;
		// reference is assigned first because both lookups below read it through LinkedReference.
		Element element = this.GetReferencedElement();
		Transform transform = this.GetLinkTransform();
		this.geometry = element.get_Geometry(new Options
		{
			View = this.document.ActiveView
		}).GetTransformed(transform).SelectMany(new Func<GeometryObject, IEnumerable<GeometryObject>>(this.ExpandGeometry)).ToList<GeometryObject>();
		// curve stays null when the geometry holds no Curve, and CreateMarkers then receives it as
		// is.
		this.curve = (from x in this.geometry
		where x is Curve
		select x).FirstOrDefault<GeometryObject>() as Curve;
		this.highlightId = ElementId.InvalidElementId;
		this.markers = new List<ITopoPoint>();
	}

	/// <summary>
	/// A reference to a non-link element yields Transform.Identity, so its geometry stays where it
	/// is. For a link, GetTotalTransform maps link coordinates into the host.
	/// </summary>
	private Transform GetLinkTransform()
	{
		RevitLinkInstance revitLinkInstance = this.document.GetElement(this.LinkedReference) as RevitLinkInstance;
		if (revitLinkInstance == null)
		{
			return Transform.Identity;
		}
		return revitLinkInstance.GetTotalTransform();
	}

	/// <summary>
	/// For a RevitLinkInstance the element is fetched from the link's own document using
	/// LinkedElementId. Otherwise the host element itself is returned.
	/// </summary>
	private Element GetReferencedElement()
	{
		Element element = this.document.GetElement(this.LinkedReference);
		RevitLinkInstance revitLinkInstance = element as RevitLinkInstance;
		if (revitLinkInstance == null)
		{
			return element;
		}
		return revitLinkInstance.GetLinkDocument().GetElement(this.LinkedReference.LinkedElementId);
	}

	/// <summary>
	/// Meshes are replaced by whatever the external call returns for them. Every other object
	/// passes through as a one-item list, so SelectMany keeps it.
	/// </summary>
	private IEnumerable<GeometryObject> ExpandGeometry(GeometryObject i)
	{
		Mesh mesh = i as Mesh;
		if (mesh != null)
		{
			return ServiceLocator.eog().__n1fdbe24f30961d6319142d32(mesh);
		}
		return new List<GeometryObject>
		{
			i
		};
	}

	public void Highlight()
	{
		this.highlightId = this.GetOrCreateHighlight();
		// No highlight element could be created or found, so nothing is shown and the highlighted
		// flag keeps its value.
		if (((object)this.highlightId).Equals(ElementId.InvalidElementId))
		{
			return;
		}
		ServiceLocator.enr().Set(this.document.GetElement(this.highlightId));
		ServiceLocator.enp().SetHighlightingSettings(this.highlightId);
		// Lifts the highlight 0.1 internal length units straight up along Z.
		ElementTransformUtils.MoveElement(ServiceLocator.ent().Document, this.highlightId, XYZ.BasisZ * 0.1);
		this.SetHighlighted(true);
		this.markers = this.CreateMarkers();
	}

	private ElementId GetOrCreateHighlight()
	{
		if (!this.HasHighlight())
		{
			return ServiceLocator.enq().__n88ba3b253f24b88ec050735a(this.geometry);
		}
		return this.highlightId;
	}

	/// <summary>
	/// True only when highlightId is set and still resolves to a live element. A highlight that was
	/// deleted makes GetOrCreateHighlight build a new one from the stored geometry.
	/// </summary>
	private bool HasHighlight()
	{
		if (!((object)this.highlightId).Equals(ElementId.InvalidElementId))
		{
			Element element = ServiceLocator.ent().Document.GetElement(this.highlightId);
			if (element == null)
			{
				return false;
			}
			return element.IsValidObject;
		}
		return false;
	}

	public void StartConsumer()
	{
		if (!this.HasHighlight())
		{
			return;
		}
		ServiceLocator.ent().Document.Delete(this.highlightId);
		this.DeleteMarkers();
		this.SetHighlighted(false);
	}

	public bool IsHighlighted
	{
		get
		{
			return this.highlighted;
		}
	}

	private void SetHighlighted(bool i)
	{
		this.highlighted = i;
	}

	public Reference LinkedReference
	{
		get
		{
			return this.reference;
		}
	}

	public void StopConsumer()
	{
		this.highlightId = this.GetOrCreateHighlight();
		if (((object)this.highlightId).Equals(ElementId.InvalidElementId))
		{
			return;
		}
		ServiceLocator.enr().Set(this.document.GetElement(this.highlightId));
		ServiceLocator.enp().SetPreHighlightOverrides(this.highlightId);
	}

	public void ResetConsumer()
	{
		this.DeleteMarkers();
		this.markers = this.CreateMarkers();
		this.MoveMarkers();
	}

	private void MoveMarkers()
	{
		foreach (ITopoPoint marker in this.markers)
		{
			marker.__n92aa77eb7c706471323250e4();
		}
	}

	public IList<ITopoPoint> GetPoints()
	{
		return this.markers;
	}

	private IList<ITopoPoint> CreateMarkers()
	{
		return ServiceLocator.eoi().__n644ccba7b43de61899404ba6(this.curve, ServiceLocator.eoc().__n1f07081e1746e12edba6b722());
	}

	private void DeleteMarkers()
	{
		List<ElementId> ids = this.markers.Select((ITopoPoint x) => x.__n23ed3e8a9e4b7d03097645b8()).Where((ElementId x) => !x.Equals(ElementId.InvalidElementId)).ToList<ElementId>();
		if (CollectionHelper.bhg<ElementId>(ids))
		{
			this.document.Delete(ids);
		}
	}

	private IList<GeometryObject> geometry;

	private ElementId highlightId;

	private Document document;

	private readonly Curve curve;

	private IList<ITopoPoint> markers;

	private bool highlighted;

	private readonly Reference reference;
}
