/*
 * Drives a second pick along an edge chosen earlier: only the element with the given id can be
 * hovered, and each hovered point is projected onto that edge. When the projection lies far enough
 * from the first point, the segment between the two edge parameters is drawn as a coloured line
 * through a DirectShape. The parameters and projected points are kept for the caller to read after
 * the pick. The DirectShape is created once per filter instance and reshaped on later hovers.
 * AllowReference returns true for every reference, so it drives the preview rather than
 * restricting the pick.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System;
using System.Dynamic;

namespace CurbRampCreator.SelectionFilters
{
    public class PickSecondPointOnEdgeSelectionFilter : ISelectionFilter
    {
        private UIDocument _uiDocument = null;
        private Document _document = null;
        /// <summary>
        /// Compared with the string form of each element's ElementId, so only that single element
        /// can be hovered.
        /// </summary>
        private string _elementId = null;
        private Curve _selectedEdge;
        private XYZ _firstPoint = XYZ.Zero;
        private XYZ _firstProjectedPoint = XYZ.Zero;
        private XYZ _secondPoint = XYZ.Zero;
        private double _firstParam = 0;
        private double _secondParam = 0;
        private DirectShape _pickedLine;

        public PickSecondPointOnEdgeSelectionFilter(Document doc, string elementId, Curve pickedEdge, XYZ firstPoint)
        {
            _document = doc;
            _elementId = elementId;
            _uiDocument = new UIDocument(_document);
            _selectedEdge = pickedEdge;
            _firstPoint = firstPoint;
            _pickedLine = null;

        }
        public XYZ SecondPoint
        {
            get { return _secondPoint; }
            set { _secondPoint = value; }
        }
        public double FirstParameter
        {
            get { return _firstParam; }
            set { _firstParam = value; }
        }
        public double SecondParameter
        {
            get { return _secondParam; }
            set { _secondParam = value; }
        }
        public XYZ FirstPointProjected
        {
            get { return _firstProjectedPoint; }
            set { _firstProjectedPoint = value; }
        }
        public bool AllowElement(Element elem)
        {
            if (elem.Id.ToString() == _elementId)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        public bool AllowReference(Reference reference, XYZ position)
        {
            try
            {
                // The first point is projected again on every call, which keeps
                // FirstPointProjected and the first parameter current.
                IntersectionResult first = _selectedEdge.Project(_firstPoint);
                var fParam = 0.0;
                if (first is not null)
                {
                    fParam = first.Parameter;
                    _firstProjectedPoint = first.XYZPoint;

                    XYZ secondPoint = reference.GlobalPoint;

                    if (secondPoint is not null)
                    {
                        IntersectionResult second = _selectedEdge.Project(secondPoint);

                        double sParam = 0;
                        if (second is not null)
                        {
                            sParam = second.Parameter;
                            XYZ projection = second.XYZPoint;
                            var curve = _selectedEdge.Clone();
                            // Equal parameters would give an empty segment, so nothing is stored
                            // or drawn.
                            if (sParam != fParam)
                            {
                                // The distance runs from the unprojected first point to the new
                                // projection and must exceed twice the short-curve tolerance for
                                // the segment to be stored and drawn.
                                if (_firstPoint.DistanceTo(projection) > _document.Application.ShortCurveTolerance * 2)
                                {
                                    _secondPoint = projection;
                                    _firstParam = fParam;
                                    _secondParam = sParam;

                                    // MakeBound needs the start below the end, so a first
                                    // parameter of 5 and a second of 2 bound the clone to (2, 5),
                                    // just as 2 and 5 do.
                                    if (fParam > sParam)
                                    {
                                        curve.MakeBound(sParam, fParam);
                                    }
                                    else
                                    {
                                        curve.MakeBound(fParam, sParam);
                                    }
                                    using Transaction tr = new(_document);
                                    // Each qualifying hover commits one "Highlight edge"
                                    // transaction, so the document is modified while the pick is
                                    // still in progress.
                                    tr.Start("Highlight edge");
                                    if (_pickedLine is null)
                                    {
                                        _pickedLine = DirectShape.CreateElement(_document, new ElementId(BuiltInCategory.OST_GenericModel));
                                    }
                                    _pickedLine.SetShape(new GeometryObject[] { curve });
                                    var activeView = _document.ActiveView;
                                    // The colour and line-weight 6 override is applied only where
                                    // the active view allows graphic overrides; the shape is
                                    // updated either way.
                                    if (activeView.AreGraphicsOverridesAllowed())
                                    {
                                        var overrides = activeView.GetElementOverrides(_pickedLine.Id);
                                        overrides.SetProjectionLineColor(new Color(140, 67, 236));
                                        overrides.SetProjectionLineWeight(6);
                                        activeView.SetElementOverrides(_pickedLine.Id, overrides);
                                    }
                                    tr.Commit();
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
            // Exceptions are discarded and the hovered reference is still accepted, while the
            // stored points and parameters keep their last values.
            return true;
        }
    }
}
