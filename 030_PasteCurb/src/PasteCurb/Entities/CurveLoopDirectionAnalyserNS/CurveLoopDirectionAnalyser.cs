/*
 * Makes curve loops face the same way relative to a given element. For each loop it casts an
 * upward ray from below the element's bounding box, just to one side of the first curve's
 * midpoint. When that ray hits a face of the element, the loop is reversed. A temporary isometric
 * 3D view is created for the ray cast and deleted afterwards, so the call needs an open
 * transaction on the element's document.
 */
namespace PasteCurb.Entities.CurveLoopDirectionAnalyserNS
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using JetBrains.Annotations;
    using Autodesk.Revit.DB;
    using Common.Enumerations;
    using Utils.GeomUtilsNS;

    /// <summary>
    ///     Анализатор направление контуров <see cref="ProfileSide" />
    /// </summary>
    public class CurveLoopDirectionAnalyser : ICurveLoopDirectionAnalyser
    {
        /// <summary>
        /// Both fields are reset on every OrientByElement call and read by the private helpers it
        /// calls.
        /// </summary>
        private Document myDoc;
        private double myBase3DViewMinPointZ;

        public CurveLoopDirectionAnalyser()
        {
        }

        /// <summary>
        ///     В списке новых контуров меняет направление тех кривых, у которых подстилаемая ими поверхность не так же ориентирована
        ///     с BasisZ как и для заданной element.
        ///     <remarks>
        ///         Используется для правильного создания <see cref="Element" />
        ///     </remarks>
        /// </summary>
        public IList<List<Curve>> OrientByElement(IList<List<Curve>> curveLoops, Element elem)
        {
            myDoc = elem.Document;
            var view = Create3DView();
            // The ray starts one unit below the element's lowest bounding-box point in that view,
            // so an upward ray crosses the element's full height.
            myBase3DViewMinPointZ = Get3DViewMinPointZ(elem, view) - 1;
            // Without a 3D view type no ray can be cast, and the loops come back unchanged in the
            // same list.
            if(view == null)
            {
                return curveLoops;
            }

            var res = ReorderCurvesInConformityWith(elem, curveLoops, view);
            // The view is deleted only after every loop has been processed.
            Delete3DView(view);
            return res;
        }

        private double Get3DViewMinPointZ(Element elem, View3D view)
        {
            return elem.get_BoundingBox(view).Min.Z;
        }

        [NotNull]
        private IList<List<Curve>> ReorderCurvesInConformityWith(
            Element elem,
            IList<List<Curve>> newLoops,
            View3D view)
        {
            // Limits hits to faces of this one element as seen in the temporary view.
            var referenceIntersector = new ReferenceIntersector(elem.Id, FindReferenceTarget.Face, view);
            return newLoops.Select(loop => ReorderCurvesInConformityWith(loop, referenceIntersector)).ToList();
        }

        private List<Curve> ReorderCurvesInConformityWith(List<Curve> loop, ReferenceIntersector referenceIntersector)
        {
            var dirToFirstCurve = FindDirToFirstCurve(loop);
            var origin = GetPointOnTheFirstHorizontalThirdOfEdge(loop, dirToFirstCurve);
            // A valid hit means the side chosen by FindDirToFirstCurve lies under the element, so
            // the loop is reversed. With no hit the loop is left as it is.
            var referenceWithContext = referenceIntersector.FindNearest(origin, XYZ.BasisZ);
            if(!IsValid(referenceWithContext))
            {
                return loop;
            }

            return ReverseNormalDirection(loop);
        }

        private void BuildRayFromOriginPoint(XYZ projectedOrigin)
        {
            // Draws a DirectShape line ten units straight up from the given point.
            GeomUtils.CreateDirectShape(myDoc, Line.CreateBound(projectedOrigin, projectedOrigin + 10.0 * XYZ.BasisZ));
        }

        /// <summary>
        ///     Разворачивает контур в обратном направлении
        /// </summary>
        private List<Curve> ReverseNormalDirection(List<Curve> loop)
        {
            // Reverses each curve and then their order, so the loop runs backwards with each curve
            // still ending where the next one starts. For example, A→B, B→C becomes C→B, B→A.
            return loop.Select(curve => curve.CreateReversed()).Reverse().ToList();
        }

        private bool IsValid(ReferenceWithContext referenceWithContext)
        {
            return referenceWithContext != null && referenceWithContext.IsValidObject;
        }

        [NotNull]
        private XYZ GetPointOnTheFirstHorizontalThirdOfEdge([NotNull] List<Curve> newLoop, XYZ dirToFirstHorCurve)
        {
            var centerPt = newLoop.First().Evaluate(0.5, true);
            var origin = new XYZ(centerPt.X, centerPt.Y, myBase3DViewMinPointZ);
            // Shifts the midpoint 0.0001 toward the chosen side so the ray starts just off the
            // curve itself.
            return origin + (dirToFirstHorCurve * 0.0001);
        }

        private XYZ FindDirToFirstCurve(List<Curve> newLoop)
        {
            // Tangent at the middle of the first curve (normalized parameter 0.5), with its Z part
            // dropped in the next line.
            var deriv = newLoop.First().ComputeDerivatives(0.5, true).BasisX;
            var horizontalVec = new XYZ(deriv.X, deriv.Y, 0);
            // Z crossed with the horizontal tangent turns it 90 degrees counter-clockwise, so
            // tangent (1,0,0) gives (0,1,0), the left side when walking the curve.
            var dirToFirstHorCurve = XYZ.BasisZ.CrossProduct(horizontalVec).Normalize();
            return dirToFirstHorCurve;
        }

        private void Delete3DView(View3D view)
        {
            myDoc.Delete(view.Id);
        }

        /// <summary>
        ///     Создание 3D вида
        /// </summary>
        private View3D Create3DView()
        {
            var viewFamilyTypeDefault = new FilteredElementCollector(myDoc)
                                        .OfClass(typeof(ViewFamilyType))
                                        .Cast<ViewFamilyType>()
                                        .FirstOrDefault(type =>
                                         {
                                             // Chooses the first view family type whose ViewFamily
                                             // name starts with ThreeDimensional.
                                             bool containsBackgroundPlanView = type.ViewFamily.ToString().StartsWith("ThreeDimensional");
                                             return containsBackgroundPlanView;
                                         })
                                     ;
            if(viewFamilyTypeDefault == null)
            {
                return null;
            }

            var create = View3D.CreateIsometric(myDoc, viewFamilyTypeDefault.Id);
            return create;
        }
    }
}
