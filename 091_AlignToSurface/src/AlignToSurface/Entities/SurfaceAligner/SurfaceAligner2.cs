namespace AlignToSurface.Entities.SurfaceAligner
{
    using System.Collections.Generic;
    using System.Linq;
    using Autodesk.Revit.DB;
    using Messages.NotAllElementsFoundHostMessageNS;
    using MultilangManagerNS;
    using Tools;

    /// <summary>
    /// Casts a ray straight up at each element's plan position from below every host, and moves the element to the highest
    /// host surface it meets, plus the offset. A host in a linked model is met through a copy of its geometry, made for the
    /// run and deleted after it. Elements that meet no host stay where they are, and the warning is posted.
    /// </summary>
    internal sealed class SurfaceAligner2 : ISurfaceAligner
    {
        private readonly IMultiLangManager _multiLangManager;
        private readonly INotAllElementsFoundHostMessage _notAllElementsFoundHostMessage;

        public SurfaceAligner2(IMultiLangManager multiLangManager, INotAllElementsFoundHostMessage notAllElementsFoundHostMessage)
        {
            this._multiLangManager = multiLangManager;
            this._notAllElementsFoundHostMessage = notAllElementsFoundHostMessage;
        }

        public void Align(Document document, IList<Element> elements, IList<Reference> hostReferences, double offset)
        {
            using (var transaction = new Transaction(document, this._multiLangManager.Translate2(MultiLangKey.TransactAlignToSurface)))
            {
                transaction.Start();
                var temporaryIds = new List<ElementId>();
                var hosts = hostReferences.Select(r => this.GetHost(document, r, temporaryIds)).Where(e => e != null).ToList();
                document.Regenerate();
                var view3D = View3D.CreateIsometric(document, new FilteredElementCollector(document).OfClass(typeof(ViewFamilyType))
                    .Cast<ViewFamilyType>().FirstOrDefault(t => t.ViewFamily == ViewFamily.ThreeDimensional)?.Id);
                temporaryIds.Add(view3D.Id);
                var boxes = hosts.Select(h => h.get_BoundingBox(null)).Where(b => b != null).ToList();
                var allFound = boxes.Any();
                if (allFound)
                {
                    // One foot below the lowest host, so every ray starts under every surface.
                    var bottom = boxes.Min(b => b.Min.Z) - 1;
                    var intersector = new ReferenceIntersector(hosts.Select(h => h.Id).ToList(), FindReferenceTarget.All, view3D);
                    foreach (var element in elements)
                    {
                        allFound &= this.Align(document, element, intersector, bottom, offset);
                    }
                }

                document.Delete(temporaryIds);
                if (!allFound)
                {
                    this._notAllElementsFoundHostMessage.Post(document);
                }

                transaction.Commit();
            }
        }

        /// <summary>
        /// False when the element has a point location and no host lies above or below it.
        /// </summary>
        private bool Align(Document document, Element element, ReferenceIntersector intersector, double bottom, double offset)
        {
            if (!(element.Location is LocationPoint location))
            {
                return true;
            }

            var hits = intersector.Find(new XYZ(location.Point.X, location.Point.Y, bottom), XYZ.BasisZ);
            if (!hits.Any())
            {
                return false;
            }

            var height = hits.Max(h => h.GetReference().GlobalPoint.Z);
            ElementTransformUtils.MoveElement(document, element.Id, XYZ.BasisZ * (height + offset - location.Point.Z));
            return true;
        }

        /// <summary>
        /// The host itself, or for a host in a linked model a copy of its geometry placed as the link places it.
        /// </summary>
        private Element GetHost(Document document, Reference reference, List<ElementId> temporaryIds)
        {
            var element = document.GetElement(reference);
            if (!(element is RevitLinkInstance link))
            {
                return element;
            }

            var linkedElement = link.GetLinkDocument()?.GetElement(reference.LinkedElementId);
            var geometry = linkedElement == null ? null : GeomUtils.GetGeometryObjectWithModifyToSolid(linkedElement, link.GetTotalTransform());
            var copy = geometry == null ? null : GeomUtils.CreateDirectShape(geometry, document, false);
            if (copy != null)
            {
                temporaryIds.Add(copy.Id);
            }

            return copy;
        }
    }
}
