namespace CurveDrawerNS.Entities.CurveElementManagerNS
{
    using Autodesk.Revit.DB;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using CurveDrawerNS.Entities.Data;

    public partial class EnvCurveElement
    {
        /// <summary>
        /// Session used to create and update the DirectShape.
        /// </summary>
        private readonly IGeometryShapeBuilder _directShapeManager;
        /// <summary>
        /// DirectShape instance.
        /// </summary>
        private readonly DirectShape _directShape;
        /// <summary>
        /// Graphics style ID of the first point.
        /// </summary>
        private readonly ElementId _category;
        /// <summary>
        /// Curve ID.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly ElementId _id;
        /// <summary>
        /// Curve of construction.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Curve _originalCurve;
        /// <summary>
        /// Additional parameters for a curve.
        /// </summary>
        private CurveSettings _curveSettings;

        /// <summary>
        /// The shape builder comes from the drawer's container, and a closed curve's seam point is
        /// drawn in the preview line style.
        /// </summary>
        private EnvCurveElement()
        {
            _directShapeManager = ServiceLocator.Get<IGeometryShapeBuilder>();
            _category = ServiceLocator.Get<ILineDrawer>().ResolveStyle(CurveDrawerNS.Misc.LineStyle.Preview);
        }

        /// <summary>
        /// Initializes a new instance of the/<see cref="EnvCurveElement"/>class.
        /// </summary>
        /// <param name="document">Document.</param>
        /// <param name="curve">Curve instance.</param>
        public EnvCurveElement(Document document, Curve curve)
            : this()
        {
            // Null unless the curve is a closed, bound arc or ellipse; the null is filtered out
            // before the shape is created.
            Point point = GetFirstPoint(curve);
            _directShape = _directShapeManager.BuildShape(document, new List<GeometryObject> { curve, point }.Where(x => x != null).ToList()) as DirectShape;
            _id = _directShape.Id;
            // A clone is kept so that later changes to the caller's curve do not alter the stored
            // original.
            SetOriginalCurve(curve.Clone());
        }

        /// <summary>
        /// Initializes a new instance of the/<see cref="EnvCurveElement"/>class.
        /// </summary>
        /// <param name="directShape">DirectShape instance.</param>
        public EnvCurveElement(DirectShape directShape)
            : this()
        {
            _directShape = directShape;
            _id = directShape.Id;
            IList<Curve> curves = GetCurvesFromSolid(directShape);
            // Null when the pieces do not form exactly one chain or cannot be merged.
            SetOriginalCurve(SetCurves(curves));
        }

        public ElementId Id => _id;

        public Curve OriginalCurve => _originalCurve;

        private void SetOriginalCurve(Curve curve) => _originalCurve = curve;

        /// <summary>
        /// Gets the curve DirectShape.
        /// </summary>
        public DirectShape DirectShape => _directShape;

        /// <summary>
        /// Gets or sets additional parameters for a curve.
        /// </summary>
        public CurveSettings CurveSettings
        {
            get => _curveSettings;
            // Assigning null stores a new default settings object, so the getter does not return
            // null after any assignment.
            set => _curveSettings = value ?? new CurveSettings();
        }

        /// <summary>
        /// Gets the first point based on the curve type and its bounds.
        /// </summary>
        /// <param name="curve">The curve instance.</param>
        /// <returns>A Revit API Point instance if the curve meets the specified conditions, otherwise null.</returns>
        private Point GetFirstPoint(Curve curve)
        {
            // A point is added only for full closed arcs and ellipses, whose start and end
            // coincide, giving the shape a marker for the seam.
            bool isValidCurve = (curve is Arc || curve is Ellipse) && curve.IsBound && CurveExtensions.IsClosedCurve(curve);
            Point point = isValidCurve ? Point.Create(curve.GetEndPoint(0), _category)
                                       : null;
            return point;
        }

        /// <summary>
        /// Sets new curve.
        /// </summary>
        /// <param name="curve">Curve.</param>
        public void SetNewCurve(Curve curve)
        {
            Point point = GetFirstPoint(curve);
            _directShapeManager.BuildShape(_directShape, new List<GeometryObject> { curve, point }.Where(x => x != null).ToList());
            SetOriginalCurve(curve.Clone());
        }

        private Curve SetCurves(IList<Curve> curves)
        {
            // Several chains would mean the stored geometry is not a single curve, so nothing is
            // rebuilt.
            IList<IList<Curve>> orderedCurves = CurveDrawerNS.Utils.GeomUtils.OrderCurves(curves);
            if (orderedCurves.Count != 1)
            {
                return null;
            }

            IList<Curve> list = orderedCurves[0];
            Curve curve = SetCurve(list);
            return curve;
        }

        private Curve SetCurve(IList<Curve> list)
        {
            if (list.Count == 1)
            {
                return list[0];
            }

            // When a line is present, the pieces are merged into an arc, not an ellipse.
            if (list.Any(x => x is Line))
            {
                return SetCurveIfThereIsALine(list);
            }

            bool hasEllipse = list.Any(x => x is Ellipse);
            if (hasEllipse)
            {
                return SetCurveIfThereIsAnEllipse(list);
            }

            return null;
        }

        private Curve SetCurveIfThereIsAnEllipse(IList<Curve> list)
        {
            Curve ellipse;
            bool isClosedCurve = IsClosedCurve(list);
            if (!isClosedCurve)
            {
                ellipse = CreateEllipseFromClosedCurve(list);
                // The endpoints are projected onto a full ellipse to read their angles.
                double startParameter = ellipse.Project(list.FirstOrDefault().GetEndPoint(0)).Parameter;
                double endParameter = ellipse.Project(list.LastOrDefault().GetEndPoint(1)).Parameter;
                // Keeps the range increasing when it crosses the seam, e.g. start 5.5 and end 0.5
                // become 5.5 to 6.78.
                if (endParameter < startParameter)
                {
                    endParameter += 2 * Math.PI;
                }

                // Assumes the first piece is an ellipse; the loop above only confirms that some
                // piece is.
                Ellipse originalEllipse = list[0] as Ellipse;
                Curve curve = Ellipse.CreateCurve(originalEllipse.Center, originalEllipse.RadiusX, originalEllipse.RadiusY, originalEllipse.XDirection, originalEllipse.YDirection, startParameter, endParameter);
                return curve;
            }
            else
            {
                ellipse = CreateEllipseFromClosedCurve(list);
                return ellipse;
            }
        }

        private Curve CreateEllipseFromClosedCurve(IList<Curve> list)
        {
            Ellipse firstEllipse = list.FirstOrDefault(x => x is Ellipse) as Ellipse;
            if (firstEllipse == null)
            {
                return null;
            }

            return Ellipse.CreateCurve(firstEllipse.Center, firstEllipse.RadiusX, firstEllipse.RadiusY, firstEllipse.XDirection, firstEllipse.YDirection, 0, 2 * Math.PI);
        }

        private Curve SetCurveIfThereIsALine(IList<Curve> list)
        {
            Curve arc;
            bool isClosedCurve = IsClosedCurve(list);
            if (!isClosedCurve)
            {
                // Three-point arc through the chain start, the first piece's end and the chain
                // end; the middle point must differ from both ends.
                XYZ startPoint = list.FirstOrDefault().GetEndPoint(0);
                XYZ endPoint = list.LastOrDefault().GetEndPoint(1);
                XYZ pointOnArc = list.FirstOrDefault().GetEndPoint(1);
                arc = Arc.Create(startPoint, endPoint, pointOnArc);
                return arc;
            }

            // A closed chain cannot define an arc by three points, so a full circle is built from
            // the first arc piece's center, radius and axes.
            var arc1 = CreateArcFromClosedCurve(list);
            return arc1;
        }

        private Curve CreateArcFromClosedCurve(IList<Curve> list)
        {
            Arc firstArc = list.FirstOrDefault(x => x is Arc) as Arc;
            if (firstArc == null)
            {
                return null;
            }

            // The arc is rebuilt from 0 to 2π, discarding the original start parameter.
            return Arc.Create(firstArc.Center, firstArc.Radius, 0, 2 * Math.PI, firstArc.XDirection, firstArc.YDirection);
        }

        private bool IsClosedCurve(IList<Curve> list)
        {
            // Ends within 1e-05 in internal units count as joined; an empty list throws here.
            bool isClosed = list.FirstOrDefault().GetEndPoint(0).DistanceTo(list.LastOrDefault().GetEndPoint(1)) < 1e-05;
            return isClosed;
        }

        /// <summary>
        /// Retrieves the curves from the DirectShape geometry.
        /// </summary>
        /// <param name="directShape">The DirectShape object to extract curves from.</param>
        /// <returns>A list of copies of the Autodesk.Revit.DB.Curve objects of the geometry.</returns>
        private IList<Curve> GetCurvesFromSolid(DirectShape directShape)
        {
            var curves = directShape.get_Geometry(new Options())
                                            .OfType<Curve>()
                                            .Select(x => x.Clone())
                                            .ToList();
            return curves;
        }
    }
}
