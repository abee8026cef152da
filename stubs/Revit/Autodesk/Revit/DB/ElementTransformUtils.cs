// Stand-in for the host (Revit API): copies, moves and rotates elements; a moved element's box follows its location, unless that location cannot move; a host's sketch and solid move with it; a direct shape's curves move with it; a rotated toposolid turns its shape.
using System.Collections.Generic;
using System.Linq;
namespace Autodesk.Revit.DB
{
    public static class ElementTransformUtils
    {
        public static ICollection<ElementId> CopyElement(Document document, ElementId elementToCopy, XYZ translation) =>
            throw new Autodesk.Revit.Exceptions.InvalidOperationException("The stand-in does not copy elements.");

        public static ICollection<ElementId> CopyElements(Document sourceDocument, ICollection<ElementId> elementsToCopy, Document destinationDocument, Transform transform, CopyPasteOptions options)
        {
            var copies = new List<ElementId>();
            foreach (var id in elementsToCopy)
            {
                var source = sourceDocument.GetElement(id);
                if (source == null)
                    continue;
                var copy = (Element)System.Activator.CreateInstance(source.GetType());
                copy.Name = source.Name;
                copy.Category = source.Category;
                copy.Location = source.Location is LocationPoint p ? new LocationPoint(transform == null ? p.Point : transform.OfPoint(p.Point)) : source.Location;
                copies.Add(destinationDocument.AddElement(copy).Id);
            }
            return copies;
        }
        /// <summary>Copies view-specific elements from one view into another: each copy keeps its kind, name, category and parameter values, stands in the destination view, moved by the transform.</summary>
        public static ICollection<ElementId> CopyElements(View sourceView, ICollection<ElementId> elementsToCopy, View destinationView, Transform additionalTransform, CopyPasteOptions options)
        {
            var copies = new List<ElementId>();
            foreach (var id in elementsToCopy)
            {
                var source = sourceView.Document.GetElement(id);
                if (source == null)
                    continue;
                var copy = (Element)System.Activator.CreateInstance(source.GetType());
                copy.Name = source.Name;
                copy.Category = source.Category;
                copy.TypeId = source.TypeId;
                copy.OwnerViewId = destinationView.Id;
                copy.Location = source.Location is LocationPoint p ? new LocationPoint(additionalTransform == null ? p.Point : additionalTransform.OfPoint(p.Point)) : source.Location;
                foreach (var parameter in source.GetOrderedParameters())
                    copy.AddParameter(parameter.Copy());
                copies.Add(destinationView.Document.AddElement(copy).Id);
            }
            return copies;
        }

        /// <summary>Mirrors the elements about the plane: copies of them when mirrorCopies (the originals stay), else the elements themselves.</summary>
        public static void MirrorElements(Document document, ICollection<ElementId> elementsToMirror, Plane plane, bool mirrorCopies)
        {
            var n = plane.Normal.Normalize();
            XYZ Reflect(XYZ v) => v - n * (2 * v.DotProduct(n));
            var reflection = new Transform(Transform.Identity) { BasisX = Reflect(XYZ.BasisX), BasisY = Reflect(XYZ.BasisY), BasisZ = Reflect(XYZ.BasisZ), Origin = n * (2 * plane.Origin.DotProduct(n)) };
            if (mirrorCopies)
            {
                CopyElements(document, elementsToMirror, document, reflection, new CopyPasteOptions());
                return;
            }
            foreach (var element in elementsToMirror.Select(document.GetElement))
            {
                if (element?.Location is LocationPoint p)
                    element.Location = new LocationPoint(reflection.OfPoint(p.Point));
                else if (element?.Location is LocationCurve c)
                    c.Curve = c.Curve.CreateTransformed(reflection);
            }
        }

        public static void MoveElement(Document document, ElementId elementToMove, XYZ translation) =>
            MoveElements(document, new List<ElementId> { elementToMove }, translation);

        /// <summary>Moves each element once, however often the collection names it.</summary>
        public static void MoveElements(Document document, ICollection<ElementId> elementsToMove, XYZ translation)
        {
            foreach (var id in elementsToMove.Distinct())
            {
                var element = document.GetElement(id) ?? throw new Autodesk.Revit.Exceptions.ArgumentException("The element is not in the document.");
                element.Location?.Move(translation);
                if (element is HostObject host)
                    host.MoveShape(translation);
                if (element is DirectShape shape)
                    shape.SetShape(shape.get_Geometry(new Options()).Select(g => g is Curve c ? c.CreateTransformed(Transform.CreateTranslation(translation)) : g).ToList());
            }
        }

        public static void RotateElement(Document document, ElementId elementId, Line axis, double angle)
        {
            var element = document.GetElement(elementId);
            var rotation = Transform.CreateRotationAtPoint(axis.Direction, angle, axis.Origin);
            if (element?.Location is LocationPoint p)
                element.Location = new LocationPoint(rotation.OfPoint(p.Point)) { Rotation = p.Rotation + (axis.Direction.Z < 0 ? -angle : angle) };
            else if (element?.Location is LocationCurve c)
                c.Curve = c.Curve.CreateTransformed(rotation);
            else if (element is Toposolid toposolid)
                toposolid.TransformShape(rotation);
        }
    }
}
