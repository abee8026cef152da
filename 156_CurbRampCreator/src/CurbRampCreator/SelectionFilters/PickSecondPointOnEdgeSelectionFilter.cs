using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System;

namespace CurbRampCreator.SelectionFilters
{
    /// <summary>
    /// Selection filter class to select the second point over an
    /// edge of the solid
    /// </summary>
    public class PickSecondPointOnEdgeSelectionFilter : ISelectionFilter
    {
        /// <summary>
        /// Contructor. Initializes a new instance of the <see cref="PickSecondPointOnEdgeSelectionFilter"/> class
        /// </summary>
        /// <param name="doc">Revit current document</param>
        /// <param name="elementId">Idenfier for the second point of this line.</param>
        /// <param name="pickedEdge">The curve edge.</param>
        /// <param name="firstPoint">First point of this line.</param>
        public PickSecondPointOnEdgeSelectionFilter(Document doc, string elementId, Curve pickedEdge, XYZ firstPoint)
        {
            _doc = doc;
            _elementId = elementId;
            _uiDoc = new UIDocument(_doc);
            _firstEdge = pickedEdge;
            p1 = firstPoint;
            _innerCircle = null;
        }

        UIDocument _uiDoc = null;
        Document _doc = null;
        string _elementId = null;
        Curve _firstEdge = null;
        XYZ p1 = XYZ.Zero;
        XYZ p1projected = XYZ.Zero;
        XYZ p2 = XYZ.Zero;
        double p1parameter = 0;
        double p2parameter = 0;
        DirectShape _innerCircle;

        /// <summary>
        /// Second point information over the edge curve
        /// </summary>
        /// <value>The second point.</value>
        public XYZ SecondPoint { get => p2; set => p2 = value; }

        /// <summary>
        /// Curve edge parameter related to the first point.
        /// </summary>
        /// <value>The first parameter.</value>
        public double FirstParameter { get => p1parameter; set => p1parameter = value; }

        /// <summary>
        /// Curve edge parameter related to the second point.
        /// </summary>
        /// <value>The second parameter.</value>
        public double SecondParameter { get => p2parameter; set => p2parameter = value; }

        /// <summary>
        /// First point projected to the edge curve.
        /// </summary>
        /// <value>The first point projected.</value>
        public XYZ FirstPointProjected { get => p1projected; set => p1projected = value; }

        /// <summary>
        /// Filter element
        /// </summary>
        /// <param name="elem">Element to allow selection</param>
        /// <returns>True if element is allowed</returns>
        public bool AllowElement(Element elem)
        {
            // Only the element whose Id string equals the one given in the constructor can be
            // picked.
            if (elem.Id.ToString() == _elementId)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Additional filter for reference
        /// </summary>
        /// <param name="reference">reference</param>
        /// <param name="position">position</param>
        /// <returns>True if reference is allowed</returns>
        public bool AllowReference(Reference reference, XYZ position)
        {
            try
            {
                double param1, param2;
                // The first point is projected onto the edge again on each hover; if that fails
                // nothing is updated.
                IntersectionResult projection = _firstEdge.Project(p1);
                param1 = 0;
                if (projection != null)
                {
                    param1 = projection.Parameter;
                    p1projected = projection.XYZPoint;
                    var xyz = reference.GlobalPoint;
                    if (xyz != null)
                    {
                        var p11 = _firstEdge.Project(xyz);
                        param2 = 0;
                        if (p11 != null)
                        {
                            param2 = p11.Parameter;
                            var p11projected = p11.XYZPoint;
                            var curve = _firstEdge.Clone();
                            // A second point at the same parameter would give a zero-length curve.
                            if (param2 != param1)
                            {
                                var distance = p1.DistanceTo(p11projected);
                                // Twice the short-curve tolerance keeps the preview curve long
                                // enough for Revit to accept.
                                if (distance > this._doc.Application.ShortCurveTolerance * 2)
                                {
                                    p2 = p11projected;
                                    p1parameter = param1;
                                    p2parameter = param2;
                                    // MakeBound needs the smaller parameter first, whichever way
                                    // the user moved.
                                    if (param1 > param2)
                                    {
                                        curve.MakeBound(param2, param1);
                                    }
                                    else
                                    {
                                        curve.MakeBound(param1, param2);
                                    }
                                    // Each accepted hover opens its own transaction to redraw the
                                    // preview segment.
                                    using (var trans = new Transaction(this._doc))
                                    {
                                        trans.Start("Show selection Circle");
                                        if (_innerCircle == null)
                                        {
                                            // Created once and reused, so later hovers replace the
                                            // shape rather than add elements.
                                            _innerCircle = DirectShape.CreateElement(this._doc, new ElementId(BuiltInCategory.OST_GenericModel));
                                        }

                                        _innerCircle.SetShape(new GeometryObject[] { curve });
                                        var view = this._doc.ActiveView;
                                        // Views that disallow overrides show the preview without
                                        // the colour and weight.
                                        if (view.AreGraphicsOverridesAllowed())
                                        {
                                            var overrideSettings = view.GetElementOverrides(_innerCircle.Id);
                                            overrideSettings.SetProjectionLineColor(new Color(140, 67, 236));
                                            overrideSettings.SetProjectionLineWeight(6);
                                            view.SetElementOverrides(_innerCircle.Id, overrideSettings);
                                        }
                                        trans.Commit();
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            // Always true, even when the projection fails or an exception is swallowed, so the
            // pick is never blocked.
            return true;
        }
    }
}
