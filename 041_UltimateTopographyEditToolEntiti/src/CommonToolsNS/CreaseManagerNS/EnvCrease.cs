/*
 * Models a crease segment between two 3D points on a topography: it draws the segment as a
 * DirectShape curve raised slightly above the surface and switches that curve's line style between
 * the normal, hover and selected states. Each constructor goes through CreateFromPoints, which
 * rejects zero-length input and otherwise builds the line, its RTree rectangle and the display
 * curve. Unless an element id is passed in, Show creates the DirectShape, and Mark records the
 * link between that element and this crease. Screen-space hit testing uses a separate line
 * supplied through SetScreenLine.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CreaseManagerNS.EntitiesNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.DirectShapeCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.HighlightedPointsManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InterfaceManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.RectangleCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointsCollectorNS;
using UltimateTopographyEditTool.Entities.StoragesNS.EnvCreaseMarkStorageNS;
using UltimateTopographyEditTool.IoC;
using Point = System.Drawing.Point;
using Rectangle = RTree.Rectangle;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.CreaseManagerNS
{
    internal class EnvCrease : IHighlightElement
    {
        /// <summary>
        /// Stays null until Show runs or the id-taking constructor sets it; IsValidId treats null
        /// as having no element.
        /// </summary>
        private ElementId _dirShapeId;
        private IDirectShapeCreator _directShapeCreator;
        private Line _line;
        private IInterfaceManager _interfaceManager;
        private Document _doc;
        private Curve _curveToShow;
        private XYZ _secondPosition;
        private XYZ _firstPosition;
        private bool _isHighlighted;
        private Line _screenLine;
        
        public Rectangle Rectangle { get; private set; }

        public Line Line => _line;

        /// <summary>
        /// Nullable because the SlabShapeCrease constructor reads the id by reflection, and that
        /// read can find nothing.
        /// </summary>
        public int? Id { get; private set;  }

        public bool IsValid { get; private set; }

        public EnvCrease(Document doc, Line line, int id)
        {
            Id = id;
            CreateFromPoints(doc, line.GetEndPoint(0), line.GetEndPoint(1));
        }

        public EnvCrease(Document doc, XYZ firstPosition, XYZ secondPosition, int id, ElementId elementId)
        {
            Id = id;
            _dirShapeId = elementId;
            CreateFromPoints(doc, firstPosition, secondPosition);
        }

        private void CreateFromPoints(Document doc, XYZ firstPosition, XYZ secondPosition)
        {
            _doc = doc;
            // A zero-length crease is kept but marked invalid, and its line, rectangle, display
            // curve and services stay null; Show and the highlight methods return early on it. The
            // positions are still stored first, so GetElevation and IsEndPoint keep working for
            // it.
            IsValid = firstPosition.DistanceTo(secondPosition) > 0;
            _secondPosition = secondPosition;
            _firstPosition = firstPosition;

            if (!IsValid)
                return;

            _interfaceManager = IoCContainer.ResolveMain<IInterfaceManager>();
            _directShapeCreator = IoCContainer.ResolveMain<IDirectShapeCreator>();

            _line = Line.CreateBound(firstPosition, secondPosition);
            Rectangle = CalculateRectangle();
            DefineCurveToShow();
        }

        private Rectangle CalculateRectangle()
        {
            var rectangleCreator = IoCContainer.ResolveMain<IRectangleCreator>();
            return rectangleCreator.GetRectangle(_line);
        }

        private void DefineCurveToShow()
        {
            // Only the display copy is lifted along Z, by 0.1 divided by
            // UnitsConverter.FromMilimetersToFeet; _line keeps the true geometry that the
            // rectangle and AreSame callers use.
            _curveToShow = _line.CreateTransformed(
                Transform.CreateTranslation(XYZ.BasisZ * 0.1 / UnitsConverter.FromMilimetersToFeet));

            // A freshly built display curve always starts in the unhighlighted style, which is why
            // SetNewLine applies the highlight again afterwards.
            _interfaceManager.SetLineStyle(_curveToShow, InnerLineStyle.In3DNoSettings);
        }

        private void Mark()
        {
            // Marking needs a live element, so nothing is stored before Show or after the
            // DirectShape has been deleted.
            if (!IsValidId())
                return;

            //создаем отметку
            IoCContainer.ResolveMain<IEnvCreaseMarkStorage>().Mark(_doc.GetElement(_dirShapeId), this);
        }

        public void Show()
        {
            if (!IsValid)
                return;

            // Each call creates a new DirectShape and replaces any id held before, including one
            // given to the constructor.
            _dirShapeId = _directShapeCreator.Create(_curveToShow, true);
            Mark();
        }

        public EnvCrease(Document doc, SlabShapeCrease crease)
        {
            // Only the first two vertex positions are used, in the order the crease lists them.
            var ends = crease.EndPoints.Cast<SlabShapeVertex>().Select(s => s.Position).ToList();
            Id = GetIdFromCrease(crease);
            CreateFromPoints(doc, ends[0], ends[1]);
        }

        private int? GetIdFromCrease(SlabShapeCrease slabShapeCrease)
        {
            // The property named "Id" is tried first and the private field "m_uid" second; each
            // returns null if the member is absent or its value is not an int.
            return GetIdFromInternalProperty(slabShapeCrease) ?? GetIdFromPrivateField(slabShapeCrease);
        }

        private int? GetIdFromInternalProperty(SlabShapeCrease slabShapeCrease)
        {
            var flags = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
            var property = typeof(SlabShapeCrease).GetProperty("Id", flags);

            return property?.GetValue(slabShapeCrease) as int?;
        }

        private int? GetIdFromPrivateField(SlabShapeCrease slabShapeCrease)
        {
            var flags = BindingFlags.NonPublic | BindingFlags.Instance;
            var field = typeof(SlabShapeCrease).GetField("m_uid", flags);

            return (field?.GetValue(slabShapeCrease)) as int?;
        }

        public void Highlight()
        {
            if (!IsValid)
                return;

            // Selected state: Presel style, the shape is redrawn with the restyled curve, and the
            // flag is set so that later hover changes restore it.
            _interfaceManager.SetLineStyle(_curveToShow, InnerLineStyle.Presel);
            var visibleElements = new List<GeometryObject> { _curveToShow };
            _directShapeCreator.SetShapeForAbsoluteVisibility(_doc.GetElement(_dirShapeId) as DirectShape,
                visibleElements);
            _isHighlighted = true;
        }

        public void RemovePreHighlight()
        {
            if (!IsValid)
                return;

            // Ending a hover goes back to Presel when the crease is selected and to the default
            // style otherwise, so the selection survives the pointer moving away.
            var lineStyle = IsHighlighted ? 
                InnerLineStyle.Presel : 
                InnerLineStyle.In3DNoSettings;

            _interfaceManager.SetLineStyle(_curveToShow, lineStyle);
            var visibleElements = new List<GeometryObject> { _curveToShow };
            _directShapeCreator.SetShapeForAbsoluteVisibility(_doc.GetElement(_dirShapeId) as DirectShape,
                visibleElements);
        }

        public bool IsHighlighted => _isHighlighted;

        public TopoHighlightedElementType Type => TopoHighlightedElementType.Crease;

        public void Unhighlight()
        {
            if (!IsValid)
                return;

            _interfaceManager.SetLineStyle(_curveToShow, InnerLineStyle.In3DNoSettings);
            var visibleElements = new List<GeometryObject> { _curveToShow };
            _directShapeCreator.SetShapeForAbsoluteVisibility(_doc.GetElement(_dirShapeId) as DirectShape,
                visibleElements);
            _isHighlighted = false;
        }

        public double? GetElevation()
        {
            // A level is reported only when both ends share a height within MathUtils.Epsilon; for
            // example, Z values 10.0 and 10.0 give 10.0, while 10.0 and 12.0 give null.
            return Math.Abs(_firstPosition.Z - _secondPosition.Z) < MathUtils.Epsilon ? 
                _firstPosition.Z : 
                (double?) null;
        }

        public ElementId GetMainElemId()
        {
            // Callers get InvalidElementId instead of a stale id once the element is gone.
            if (!IsValidId())
                return ElementId.InvalidElementId;

            return _dirShapeId;
        }

        public void PreHighlight()
        {
            if (!IsValid)
                return;

            // Hover uses Presel2 and leaves _isHighlighted unchanged, so RemovePreHighlight can
            // tell which style to return to.
            _interfaceManager.SetLineStyle(_curveToShow, InnerLineStyle.Presel2);
            var visibleElements = new List<GeometryObject> { _curveToShow };
            _directShapeCreator.SetShapeForAbsoluteVisibility(_doc.GetElement(_dirShapeId) as DirectShape,
                visibleElements);
        }

        public IList<ITopoPoint> GetTopoPoints()
        {
            var topoPointsCollector = IoCContainer.ResolveMain<ITopoPointsCollector>();
            // Each end is looked up as a topo point and misses are dropped, so the list holds
            // zero, one or two points.
            return new List<XYZ> { _firstPosition, _secondPosition }
                .Select(topoPointsCollector.GetTopoPointByPoint)
                .Where(x => x != null).ToList();
        }

        public Reference Reference
        {
            get
            {
                if (!IsValidId())
                    return null;

                return new Reference(_doc.GetElement(_dirShapeId));
            }
        }

        public void RecalculatePoints()
        {
        }

        private bool IsValidId()
        {
            // An id counts only if the document still resolves it to an element that is valid.
            if (_dirShapeId == null || _dirShapeId.Equals(ElementId.InvalidElementId))
                return false;

            var element = _doc.GetElement(_dirShapeId);
            return element == null ? false : element.IsValidObject;
        }

        public bool AreSame(EnvCrease crease)
        {
            var ends = Enumerable
                .Range(0, 2).Select(s => crease.Line.GetEndPoint(s)).ToList();

            // Ends are matched in either order, so a crease and its reversed copy count as the
            // same.
            if (_secondPosition.DistanceTo(ends[1]) < MathUtils.Epsilon &&
                _firstPosition.DistanceTo(ends[0]) < MathUtils.Epsilon)
                return true;

            if (_secondPosition.DistanceTo(ends[0]) < MathUtils.Epsilon && 
                _firstPosition.DistanceTo(ends[1]) < MathUtils.Epsilon)
                return true;

            return false;
        }

        public bool IsEndPoint(XYZ point)
        {
            // Uses Epsilons.EpsForFilter, a different tolerance from the MathUtils.Epsilon used by
            // AreSame.
            return new List<XYZ>()
            {
                _firstPosition,
                _secondPosition
            }.Any(x => x.DistanceTo(point) < Epsilons.EpsForFilter);
        }

        public void SetNewLine(Line line)
        {
            // IsValid is not recomputed here; for a crease that was invalid from the start, only
            // the line is stored and nothing else is rebuilt.
            _line = line;

            if (IsValid)
            {
                Rectangle = CalculateRectangle();

                _secondPosition = line.GetEndPoint(1);
                _firstPosition = line.GetEndPoint(0);
                DefineCurveToShow();

                var visibleElements = new List<GeometryObject> { _curveToShow };
                _directShapeCreator.SetShapeForAbsoluteVisibility(_doc.GetElement(_dirShapeId) as DirectShape,
                    visibleElements);
                // The mark is written again after the geometry changes, keeping the stored link in
                // step with the moved crease.
                Mark();
            }

            // DefineCurveToShow has reset the style to the default, so a selected crease has its
            // Presel look applied again.
            if (IsHighlighted)
                Highlight();
        }

        public void SetScreenLine(Line line)
        {
            _screenLine = line;
        }

        public double? GetScreenDistanceWithEndChecking(Point point)
        {
            if(_screenLine == null)
                return null;

            // The screen point is placed at Z 0. Because Project on a bound line returns the
            // closest point within its ends, a point beyond an end is measured to that end.
            var originalPoint = new XYZ(point.X, point.Y, 0);
            double distance = _screenLine.Project(originalPoint).XYZPoint.DistanceTo(originalPoint);
            return distance;
        }

        public Line GetScreenLine()
        {
            return _screenLine;
        }
    }
}
