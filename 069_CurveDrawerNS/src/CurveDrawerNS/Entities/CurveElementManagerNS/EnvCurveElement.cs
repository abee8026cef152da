using Autodesk.Revit.DB;
using CurveDrawerNS.Entities.Data;
using CurveDrawerNS.Misc;
using CurveDrawerNS.Utils.WPF;
using CurveDrawerNS.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CurveDrawerNS.Entities.CurveElementManagerNS
{
	public partial class EnvCurveElement
	{
		private readonly IGeometryElementFactory _general;
		/// <summary>
		/// We have to know this DirectShape, because we have a lot of them.
		/// </summary>


		private readonly DirectShape _directShape;
		private readonly ElementId _ElementId;
		private readonly ElementId _categoryID;

		private Curve _originalCurve;
		/// <summary>
		/// Constructor by element
		/// </summary>
		public EnvCurveElement(Document document, Curve curve) : this()
		{
			var point = CreatePointByCurve(curve);
			// Null entries are removed because the marker point exists only for bound closed arcs
			// and ellipses.
			_directShape = _general.Build(document, new List<GeometryObject>() { curve, point }.Where(x => x != null).ToList()) as DirectShape; // <== now this EnvCurveElement class do not hold family instance

			_ElementId = _directShape.Id;

			// The passed curve is cloned, so later edits by the caller do not change
			// OriginalCurve.
			SetCurve(curve.Clone()); // we will get the original curve bacuse we don t have to know the _curve fromthe Element, we have the element which we passed to the constructor

		}

		/// <summary>
		/// Constructor by DirectShape
		/// </summary>
		/// <param name="directShape"></param>
		public EnvCurveElement(DirectShape directShape) : this()
		{
			_directShape = directShape; // <== now this EnvCurveElement  do not hold family instance
			_ElementId = directShape.Id;
			var curves = GetCurveEnum(directShape);
			// The result can be null when the geometry does not form exactly one ordered chain or
			// matches no known shape.
			SetCurve(SetCurveByCorrectOneFromCurveEnum(curves));
		}



	   
		/// <summary>
		/// We have to know his Id, because this id is used to set _curveProperties.
		/// </summary>
		public ElementId Id
		{
			get { return _ElementId; }
		}
		
		/// <summary>
		/// This value is 
		///  1. The curve provided during the construction ( intent )
		///  or we get the correct ( not corrupted) curve by combining the curves from the elements geometry an return one complicated ( compound ) curve, instead of 3 simpler(arc /line/arc)
		/// </summary>
		public Curve OriginalCurve
		{
			get {
				
				return _originalCurve; 
			}
		}

		private void SetCurve(Curve curve)
		{
			_originalCurve = curve;
		}

		public DirectShape DirectShape
		{
			get { return _directShape; }
		}
		 

		private CurveSettings? _curveSettings;

		/// <summary>
		/// We have to know this propertie because of the guizmos drawplanes auto enagement. Every EnvCurveElements has his own or when was created or somewhere insight the Solver.IsAlighnedToCurveProrpertiesEnum  
		/// </summary>
		public CurveSettings? CurveSettings
		{
			get { return _curveSettings; }
			set
			{
				// Assigning null stores a fresh default instead, so reading this property after
				// any assignment never gives null.
				_curveSettings = value ?? new CurveSettings();
			}

		}


		private Point CreatePointByCurve(Curve curve)
		{
			// Only bound closed arcs and ellipses get a point at their start, which keeps the
			// start on a full circle visible; every other curve returns null.
			if (curve is Arc || curve is Ellipse)
			{
				if (curve.IsBound && curve.IsClosed())
				{

					return Point.Create(curve.GetEndPoint(0), _categoryID);
				}

			}
			return null;
		}

		public void SetNewCurve(Curve curve)
		{
			
			Point point = CreatePointByCurve(curve);
			// This rebuilds the geometry of the existing shape, so the Id stays the same.
			_general.Build(_directShape,new List<GeometryObject>() { curve, point}.Where(x => x != null).ToList());
			
			SetCurve(curve.Clone());

		}

		private Curve SetCurveByCorrectOneFromCurveEnum(IList<Curve> curves)
		{

			// **** this order matters ***

			var curvesListList = GeomUtils.OrderCurves(curves);

			// Several separate chains cannot be merged into one curve, so null is returned.
			if (curvesListList.Count != 1) // should not happen
			{
				return null;
			}
			var curveList = curvesListList[0];

			var curveByCorrectOneFromCurveEnum = GetCurveProcessed(curveList);
			return curveByCorrectOneFromCurveEnum;

		}

		private Curve GetCurveProcessed(IList<Curve> curvesGroupedByOrderBySingle)
		{


			if (curvesGroupedByOrderBySingle.Count == 1)
			{
				return curvesGroupedByOrderBySingle[0];
			}


			// Lines are checked before ellipses, so a chain holding both is rebuilt as an arc.
			if (curvesGroupedByOrderBySingle.Any(x => x is Line))
			{
				return GetClosedLineCurve(curvesGroupedByOrderBySingle);

			}

			if (curvesGroupedByOrderBySingle.Any(z => z is Ellipse))
			{
				return GetClosedEllipseCurve(curvesGroupedByOrderBySingle);

			}
			return null;
		}

		private Curve GetClosedEllipseCurve(IList<Curve> curves)
		{
			if (IsClosed(curves))
			{
				return GetClosedEllipse(curves);
			}

			var first = curves.FirstOrDefault();
			var last = curves.LastOrDefault();

			// Both ends are projected onto the full ellipse to get their parameters.
			var firstProjectionParamter = GetClosedEllipse(curves).Project(first.GetEndPoint(0)).Parameter;
			var lastProjectionParameter = GetClosedEllipse(curves).Project(last.GetEndPoint(1)).Parameter;

			// When the end parameter is smaller, the span crosses zero, so a full turn is added;
			// for example 5.5 to 0.5 becomes 5.5 to 0.5 + 2π ≈ 6.78.
			if (lastProjectionParameter < firstProjectionParamter)
			{
				lastProjectionParameter = lastProjectionParameter + 2 * Math.PI;
			}



			Ellipse ellipse = curves[0] as Ellipse;

			return Ellipse.CreateCurve(ellipse.Center, ellipse.RadiusX, ellipse.RadiusY, ellipse.XDirection, ellipse.YDirection, firstProjectionParamter, lastProjectionParameter);



		}

		private Curve GetClosedEllipse(IList<Curve> curves)
		{
			var oldEllipse = curves.FirstOrDefault(x => x is Ellipse) as Ellipse;
			if (oldEllipse == null)
			{
				return null;
			}
			var newEllipse = Ellipse.CreateCurve(oldEllipse.Center, oldEllipse.RadiusX, oldEllipse.RadiusY, oldEllipse.XDirection, oldEllipse.YDirection, 0, 2 * Math.PI);
			return newEllipse;


		}

		private Curve GetClosedLineCurve(IList<Curve> curves)
		{
			if (IsClosed(curves))
			{
				return GetClosedLine(curves);
			}
			// The arc passes through the chain start, the end of the first segment and the chain
			// end, so those three points must not lie on one line.
			var start = curves.FirstOrDefault().GetEndPoint(0);
			var end = curves.LastOrDefault().GetEndPoint(1);
			var mi1dPoint = curves.FirstOrDefault().GetEndPoint(1);
			return Arc.Create(start, end, mi1dPoint);
		}

		private Curve GetClosedLine(IList<Curve> curves)
		{
			// A closed chain is rebuilt as a full circle from the first arc found; null if the
			// chain has no arc.
			var oldArc = curves.FirstOrDefault(x => x is Arc) as Arc;
			if (oldArc == null)
			{
				return null;
			}
			return Arc.Create(oldArc.Center, oldArc.Radius, 0, 2 * Math.PI, oldArc.XDirection, oldArc.YDirection);
		}

		private bool IsClosed(IList<Curve> curves)
		{
			// The chain counts as closed when its start and end are within 1e-05 of each other; an
			// empty list throws here.
			return (curves.FirstOrDefault().GetEndPoint(0).DistanceTo(curves.LastOrDefault().GetEndPoint(1)) < 1e-05);
		}

		private IList<Curve> GetCurveEnum(DirectShape directShape)
		{
			// The curves are cloned so the returned list does not hold the element's own geometry
			// objects.
			var curves = directShape.get_Geometry(new Options()).OfType<Curve>().Select(x => x.Clone());


			return curves.ToList();



		}
	}
}
