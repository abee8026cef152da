/*
 * Implements a Revit custom-export context that walks a view and records a Reference for each
 * element passing the supplied filter, including elements inside linked models. OnLinkBegin and
 * OnLinkEnd toggle a flag that routes element lookups and reference creation through the current
 * link instance. Start must run before any element callback, because it creates the list that
 * GetReferences returns. Every callback answers Proceed, so the filter decides only what is
 * recorded, never what is visited.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace AlignToSurface.Entities.RevitExporterNS
{
	public abstract class ExporterInstance : IExportContext
	{
		private readonly Document mDocument;
		private readonly ElementFilter mElementFilter;
		private bool mIsLinkedDocument;
		/// <summary>
		/// Last RevitLinkInstance met by OnElementAction, read only while mIsLinkedDocument is
		/// true. The link instance element must therefore be visited before its OnLinkBegin.
		/// </summary>
		private RevitLinkInstance mLinkInstance;
		private IList<Reference> mReferences;

		protected ExporterInstance(Document doc, ElementFilter elementFilter)
		{
			mDocument = doc;
			mElementFilter = elementFilter;
			mIsLinkedDocument = false;
		}

		public bool Start()
		{
			// A new list for each export run, so references from an earlier run are dropped.
			mReferences = new List<Reference>();
			return true;
		}

		public void Finish()
		{
		}

		public bool IsCanceled()
		{
			return false;
		}

		public RenderNodeAction OnViewBegin(ViewNode node)
		{
			return RenderNodeAction.Proceed;
		}

		public void OnViewEnd(ElementId elementId)
		{
		}

		public RenderNodeAction OnElementBegin(ElementId elementId)
		{
			return OnElementAction(elementId);
		}

		protected RenderNodeAction OnElementAction(ElementId elementId)
		{
			Element element = GetCurrentDocument().GetElement(elementId);
			// Ids that resolve to nothing, or to an element that is no longer valid, are skipped
			// without stopping the walk.
			if (element?.IsValidObject != true) return RenderNodeAction.Proceed;

			if (element is RevitLinkInstance instance)
			{
				mLinkInstance = instance;
				return RenderNodeAction.Proceed;
			}

			if (!PassesFilter(element)) return RenderNodeAction.Proceed;

			var reference = CreateReference(element);
			mReferences.Add(reference);
			return RenderNodeAction.Proceed;
		}

		private Reference CreateReference(Element element)
		{
			var reference = new Reference(element);
			if (!mIsLinkedDocument)
				return reference;
			// The element was found in the link document, so its reference is turned into one
			// relative to the host through the link instance.
			return reference.CreateLinkReference(mLinkInstance);
		}

		private bool PassesFilter(Element element)
		{
			return mElementFilter.PassesFilter(element);
		}

		private Document GetCurrentDocument()
		{
			if (!mIsLinkedDocument) return mDocument;
			return mLinkInstance.GetLinkDocument();
		}

		public void OnElementEnd(ElementId elementId)
		{
		}

		public RenderNodeAction OnInstanceBegin(InstanceNode node)
		{
			return RenderNodeAction.Proceed;
		}

		public void OnInstanceEnd(InstanceNode node)
		{
		}

		public RenderNodeAction OnLinkBegin(LinkNode node)
		{
			mIsLinkedDocument = true;
			return RenderNodeAction.Proceed;
		}

		public void OnLinkEnd(LinkNode node)
		{
			mIsLinkedDocument = false;
		}

		public RenderNodeAction OnFaceBegin(FaceNode node)
		{
			return RenderNodeAction.Proceed;
		}

		public void OnFaceEnd(FaceNode node)
		{
		}

		public void OnRPC(RPCNode node)
		{
		}

		public void OnLight(LightNode node)
		{
		}

		public void OnMaterial(MaterialNode node)
		{
		}

		public void OnPolymesh(PolymeshTopology node)
		{
		}

		public IList<Reference> GetReferences()
		{
			return mReferences;
		}

		public RenderNodeAction OnCurve(CurveNode node)
		{
			return RenderNodeAction.Proceed;
		}

		public RenderNodeAction OnPolyline(PolylineNode node)
		{
			return RenderNodeAction.Proceed;
		}

		public void OnLineSegment(LineSegment segment)
		{
		}

		public void OnPolylineSegments(PolylineSegments segments)
		{
		}

		public void OnText(TextNode node)
		{
		}
	}
}
