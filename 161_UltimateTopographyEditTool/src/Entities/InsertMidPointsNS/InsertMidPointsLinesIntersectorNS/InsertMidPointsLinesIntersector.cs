/*
 * Finds where a curve crosses a set of already-flattened topography lines and returns those
 * crossings as normalized positions along the flattened curve. GetIntersectionPoints checks for a
 * topography and flattens the input curve, then hands off to GetIntersectionParameters. That
 * method indexes the lines in an R-tree by rectangle and runs exact Revit intersection only on
 * nearby candidates.
 */
using System.Collections.Generic ;
using System.Linq ;
using Autodesk.Revit.DB ;
using Autodesk.Revit.DB.Structure ;
using RTree ;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory ;
using UltimateTopographyEditTool.Entities.CommonToolsNS.RectangleCreatorNS ;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoManagerNS ;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS ;
using UltimateTopographyEditTool.Tools ;

namespace UltimateTopographyEditTool.Entities.InsertMidPointsNS.InsertMidPointsLinesIntersectorNS
{
	internal class InsertMidPointsLinesIntersector : IInsertMidPointsLinesIntersector
	{
		public InsertMidPointsLinesIntersector( IRTreeXYZComparer comparer, IRectangleCreator rectangleCreator, ITopoManager topoManager )
		{
			_comparer = comparer ;
			_topoManager = topoManager ;
			_rectangleCreator = rectangleCreator ;
		}

		public IList<double> GetIntersectionPoints( IList<Curve> flatTopoLines, Curve curve )
		{
			// With no topography present, callers get an empty list rather than null.
			if ( _topoManager.IsTopoExist() == false ) return new List<double>() ;

			var topoLine = GeomUtils.FlatCurve( curve ) ;

			if ( topoLine is null ) return new List<double>() ;

			var intersections = GetIntersectionParameters( topoLine, flatTopoLines ) ;

			return intersections ;
		}

		private IList<double> GetIntersectionParameters( Curve mainCurve, IList<Curve> curves )
		{
			var rTree = new RTree<Curve>() ;

			foreach ( var curve in curves ) {


				// Each line is indexed by its rectangle, so the exact intersection test runs only
				// on lines whose rectangles meet the main curve's rectangle.
				var rectangle1 = _rectangleCreator.GetRectangle( curve,null ) ;
				rTree.Add( rectangle1, curve ) ;
			}

			var mainCurveRectangle = _rectangleCreator.GetRectangle( mainCurve, null ) ;

			// Union merges both query results and drops any curve returned by both queries, so no
			// line is tested twice.
			var containedElements =
				rTree.Intersects( mainCurveRectangle ).Union( rTree.Contains( mainCurveRectangle ) )
					.ToList() ;

			IList<double> intersectionParameters = new List<double>() ;

			foreach ( var element in containedElements ) {

				var comparisonResult = mainCurve.Intersect( element, out IntersectionResultArray? results ) ;

				// Only Overlap is treated as a crossing; all other results are skipped.
				if ( !comparisonResult.Equals( SetComparisonResult.Overlap ) ) continue ;
				if ( results is null ) continue ;

				for ( int i = 0 ; i < results.Size ; i++ ) {
					var intersectionPoint = results[i].XYZPoint ;

					// Projecting and then normalizing gives a 0–1 position, so a crossing at the
					// middle of a bound curve yields 0.5.
					var mainParameter = mainCurve.Project( intersectionPoint ).Parameter ;

					var normalizedParameter = mainCurve.ComputeNormalizedParameter( mainParameter ) ;
					intersectionParameters.Add( normalizedParameter ) ;
				}

			}

			// Results are sorted ascending; equal values from lines crossing at one point are
			// kept.
			return intersectionParameters.OrderBy( x => x ).ToList() ;
		}

		private readonly IRTreeXYZComparer _comparer ;
		private readonly IRectangleCreator _rectangleCreator ;
		private readonly ITopoManager _topoManager ;
	}
}
