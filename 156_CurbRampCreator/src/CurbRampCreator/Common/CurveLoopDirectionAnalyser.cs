/*
 * Sets the direction of curve loops by ray casting against the element they came from. For each
 * loop, a point is placed just beside the midpoint of its first curve, on the left of the curve's
 * direction, below the element's bounding box. If a ray cast upward from there hits the element,
 * the loop is reversed. A temporary isometric 3D view is created for the rays and deleted
 * afterwards, so the caller must have an open transaction.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
#pragma warning disable CS0618
namespace CurbRampCreator.Common
{
    public class CurveLoopDirectionAnalyser
    {
        private Document m_document;
        private double m_zValue;

        /// <summary>
        /// Orients each curve loop by casting a ray upward along the z-axis from a point
        /// just below the element, offset sideways from the first curve of the loop.
        /// Loops whose ray hits the element are reversed.
        /// </summary>
        public IList<List<Curve>> OrientByElement(IList<List<Curve>> curveLoops, Element elem)
        {
            // Cache the document and the z-value (this is cached because it prevents us from having to calculate the z-value for each curve loop)
            m_document = elem.Document;
            var view = GetFilterView3D();
            // The start height is one internal unit under the lowest point of the element's box,
            // so the upward ray begins outside the element.
            m_zValue = GetZValue(elem, view) - 1;

            IList<List<Curve>> result;
            // Without a 3D view family type no view can be made, so the loops are returned
            // unchanged.
            if (view == null) result = curveLoops;
            else
            {
                result = GetOriented(elem, curveLoops, view);
                DeleteFilterView3D(view);
            }

            return result;
        }

        private double GetZValue(Element a, View3D e)
        {
            var z = a.get_BoundingBox(e).Min.Z;
            return z;
        }

        private IList<List<Curve>> GetOriented(Element elem, IList<List<Curve>> curveLoops, View3D view3d)
        {
            // The intersector only tests this element, so hits on other elements are ignored.
            var raycaster = new ReferenceIntersector(elem.Id, FindReferenceTarget.Element, view3d);
            var curveLoopsOrient = curveLoops.Select(curveLoop => GetOriented(curveLoop, raycaster)).ToList();
            return curveLoopsOrient;
        }

        private List<Curve> GetOriented(List<Curve> curveLoop, ReferenceIntersector referenceIntersector)
        {
            var normal = GetNormal(curveLoop);
            var point = GetPoint(curveLoop, normal);

            // A hit means the element lies to the left of the first curve, so the loop is
            // reversed; a miss keeps it as it is.
            var refWithContext = referenceIntersector.FindNearest(point, XYZ.BasisZ);
            var result = IsValid(refWithContext) ? Opposite(curveLoop) : curveLoop;
            return result;
        }

        private void CreateDirectShape(XYZ point)
        {
            GeomUtils.CreateDirectShape(m_document, Line.CreateBound(point, point + 10 * XYZ.BasisZ));
        }

        private List<Curve> Opposite(List<Curve> curveLoop)
        {
            // Each curve is reversed and so is the list order, so the loop stays joined end to
            // start: A→B, B→C becomes C→B, B→A.
            var result = curveLoop.Select(ci => ci.CreateReversed()).Reverse().ToList();
            return result;
        }

        private bool IsValid(ReferenceWithContext refWithContext)
        {
            var result = refWithContext != null && refWithContext.IsValidObject;
            return result;
        }

        private XYZ GetPoint(List<Curve> curveLoop, XYZ normal)
        {
            var curve = curveLoop.First();
            // Parameter 0.5 is normalized, so this is the curve's midpoint whatever its parameter
            // range.
            var midPoint = curve.Evaluate(0.5, true);
            var elevation = new XYZ(midPoint.X, midPoint.Y, m_zValue);
            // The 1.0e-4 sideways shift moves the ray just off the edge so that it falls clearly
            // on one side.
            elevation += normal * 1.0e-4;
            return elevation;
        }

        private XYZ GetNormal(List<Curve> curveLoop)
        {
            var curve = curveLoop.First();
            var derivatives = curve.ComputeDerivatives(0.5, true);
            var tangent = derivatives.BasisX;
            var tangentPlanar = new XYZ(tangent.X, tangent.Y, 0);
            // Z crossed with the flattened tangent turns it 90 degrees to the left: a tangent of
            // (1,0,0) gives (0,1,0).
            var normal = XYZ.BasisZ.CrossProduct(tangentPlanar).Normalize();
            return normal;
        }

        private void DeleteFilterView3D(View3D view)
        {
            m_document.Delete(view.Id);
        }

        private View3D GetFilterView3D()
        {
            var collectorCl = new FilteredElementCollector(m_document);
            var viewFamilyType = collectorCl
                .OfClass(typeof(ViewFamilyType))
                .Cast<ViewFamilyType>()
                .FirstOrDefault(e => e.ViewFamily.Equals(ViewFamily.ThreeDimensional));
            var view = viewFamilyType == null ? null : View3D.CreateIsometric(m_document, viewFamilyType.Id);
            return view;
        }
    }
}
#pragma warning restore CS0618
