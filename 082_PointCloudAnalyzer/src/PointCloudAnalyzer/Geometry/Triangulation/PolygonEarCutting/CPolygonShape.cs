using System;
using System.Collections;
namespace PointCloudAnalyzer.Geometry.Triangulation.PolygonEarCutting
{
	/// <summary>
	/// CPolygonShape represents a shape constructed from some polygons.
	/// </summary>
	public class CPolygonShape
	{
		#region Attributes

		/// <summary>
		/// Original points of the shape.
		/// </summary>
		private CPoint2D[] points;

		/// <summary>
		/// Points of the shape in counter-clockwise direction. The points may change during the cutting.
		/// </summary>
		private CPoint2D[] tempPoints;

		/// <summary>
		/// Polygons. Every ear polygon has three points; the last one holds the points left.
		/// </summary>
		private CPoint2D[][] polygons = null;
		
		private ArrayList arrEars = new ArrayList();

		#endregion

		#region Constructor and Destructor

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="vertices">Vertices of the shape.</param>
		public CPolygonShape( CPoint2D[] vertices )
		{
			int nSides = vertices.Length;

			// With fewer than three vertices nothing is stored, so points and tempPoints stay
			// null.
			if ( nSides < 3 )
			{
				return;
			}

			// points keeps the caller's order; makeCounterClockwise reorders only its own copy in
			// tempPoints.
			this.points = new CPoint2D[ nSides ];
			for ( int i = 0; i < nSides; i++ )
			{
				this.points[ i ] = vertices[ i ];
			}

			this.makeCounterClockwise();
		}

		#endregion

		#region Properties

		/// <summary>
		/// A readonly property. Returns the number of polygons in the shape.
		/// </summary>
		public int NumberOfPolygons
		{
			// polygons is only filled by CutEar, so this property can only be read after CutEar
			// has run.
			get
			{
				// Return the length of the array.
				return this.polygons.Length;
			}
		}

		/// <summary>
		/// Polygon [ index ].
		/// </summary>
		/// <param name="index">Index of the polygon.</param>
		/// <returns>An array of points in the polygon.</returns>
		public CPoint2D[] Polygons( int index )
		{
			// An index past the end gives null rather than an exception.
			if ( index >= this.polygons.Length )
			{
				// The index is out of bounds.
				return null;
			}

			return this.polygons[ index ];
		}

		#endregion

		#region Methods

		private void makeCounterClockwise()
		{
			int nVertices = this.points.Length;
			this.tempPoints = new CPoint2D[ nVertices ];
			for ( int i = 0; i < nVertices; i++ )
			{
				this.tempPoints[ i ] = this.points[ i ];
			}

			if ( 
				CPolygon.PointsDirection( this.tempPoints ) == PolygonDirection.Clockwise )
			{
				// Make the direction counter-clockwise.
				CPolygon.ReversePointsDirection( this.tempPoints );
			}
		}

		/// <summary>
		/// Returns true when pointTest lies inside the triangle, lies on one of its edges, or
		/// equals a corner tested by the loop below.
		/// </summary>
		private bool isEar( CPoint2D[] triangle, CPoint2D pointTest )
		{
			if ( triangle.Length != 3 )
			{
				return false;
			}

			for ( int i = triangle.GetLowerBound( 0 ); i < triangle.GetUpperBound( 0 ); ++ i )
			{
				// Check to see if the testing point is one of vertices.
				// If it is, return true.
				if ( pointTest.EqualsPoint( triangle[ i ] ) )
				{
					return true;
				}
			}

			bool result = false;

			CLineSegment ab = new CLineSegment( triangle[ 0 ], triangle[ 1 ] );
			CLineSegment bc = new CLineSegment( triangle[ 1 ], triangle[ 2 ] );
			CLineSegment ca = new CLineSegment( triangle[ 2 ], triangle[ 0 ] );
			if ( pointTest.InLine( ab ) ||
				pointTest.InLine( bc ) ||
				pointTest.InLine( ca ) )
			{
				result = true;
			}
			else
			{
				double areaABP = CPolygon.PolygonArea( 
					new CPoint2D[]{ triangle[ 0 ], triangle[ 1 ], pointTest } );
				double areaBCP = CPolygon.PolygonArea( 
					new CPoint2D[]{ triangle[ 1 ], triangle[ 2 ], pointTest } );
				double areaCAP = CPolygon.PolygonArea( 
					new CPoint2D[]{ triangle[ 2 ], triangle[ 0 ], pointTest } );

				// The point is inside when all three sub-triangle areas have the same sign, which
				// holds for either winding. A zero area off the edges gives false.
				if ( areaABP > 0.0 )
				{
					if ( areaBCP > 0.0 && areaCAP > 0.0 )
					{
						result = true;
					}
				}
				else if ( areaABP < 0.0 )
				{
					if ( areaBCP < 0.0 && areaCAP < 0.0 )
					{
						result = true;
					}
				}
			}

			return result;
		}

		/// <summary>
		/// A vertex is an ear when it is convex and no other vertex of tempPoints lies inside or on
		/// the triangle formed by the previous vertex, the vertex and the next vertex.
		/// </summary>
		private bool isEar( CPoint2D pointTest )
		{
			CPolygon pg = new CPolygon( this.tempPoints );

			if ( pg.PolygonVertex( pointTest ) )
			{
				if ( pg.PolygonVertexType( pointTest ) == VertexType.ConvexPoint )
				{
					CPoint2D A = pointTest;
					CPoint2D B = pg.PreviousPoint( pointTest );
					CPoint2D C = pg.NextPoint( pointTest );

					for ( int i = this.tempPoints.GetLowerBound( 0 ); 
						i <= this.tempPoints.GetUpperBound( 0 ); ++ i )
					{
						CPoint2D D = this.tempPoints[ i ];
						// The corners of the candidate triangle are skipped so they don't count as
						// blocking it.
						if ( !( D.EqualsPoint( A ) || D.EqualsPoint( B ) || D.EqualsPoint( C ) ) )
						{
							bool res = 
								isEar( new CPoint2D[] { B, A, C }, this.tempPoints[ i ] );
							if ( res )
							{
								return false;
							}
						}
					}
				}
				else
				{
					return false;
				}

				return true;
			}

			return false;
		}

		private void constructPolygons()
		{
			int nEars = this.arrEars.Count;
			// There is one slot per ear plus a last slot for the points left, which is the final
			// triangle after a full cut.
			this.polygons = new CPoint2D[ nEars + 1 ][];
			
			for ( int i = 0; i < nEars; i ++ )
			{
				CPoint2D[] vertices = ( CPoint2D[] )( this.arrEars[ i ] );
				this.polygons[ i ] = new CPoint2D[ 3 ];
				this.polygons[ i ][ 0 ] = vertices[ 0 ];
				this.polygons[ i ][ 1 ] = vertices[ 1 ];
				this.polygons[ i ][ 2 ] = vertices[ 2 ];
			}

			// The last polygon in polygons is the polygon left.
			this.polygons[ nEars ] = new CPoint2D[ this.tempPoints.Length ];
			for ( int i = 0; i < this.tempPoints.Length; i ++ )
			{
				this.polygons[ nEars ][ i ] = this.tempPoints[ i ];
			}
		}

		/// <summary>
		/// Records the ear triangle (previous, ear, next) from the current ring before the ear is
		/// dropped.
		/// </summary>
		private void removePoint( CPoint2D pointTest )
		{
			ArrayList arrPoints = new ArrayList();
			for ( int i = 0; i < this.tempPoints.Length; i ++ )
			{
				if ( pointTest.EqualsPoint( this.tempPoints[ i ] ) && arrPoints.Count == i )
				{
					CPolygon pg = new CPolygon( this.tempPoints );
					CPoint2D A = pointTest; // the ear point

					CPoint2D B = pg.PreviousPoint( pointTest );
					CPoint2D C = pg.NextPoint( pointTest );
					CPoint2D[] triangle = new CPoint2D[ 3 ];
					triangle[ 0 ] = B;
					triangle[ 1 ] = A;
					triangle[ 2 ] = C;
					this.arrEars.Add( triangle );
				}
				else
				{
					arrPoints.Add( this.tempPoints[ i ] );
				}
			}

			// Only the first matching entry is recorded as an ear and dropped; later copies of
			// the same point stay in the ring, so tempPoints shrinks by one.
			if ( this.tempPoints.Length - arrPoints.Count == 1 )
			{
				this.tempPoints = new CPoint2D[ this.tempPoints.Length - 1 ];
				for ( int i = 0; i < arrPoints.Count; i ++ )
				{
					this.tempPoints[ i ] = ( CPoint2D )arrPoints[ i ];
				}
			}
		}

		/// <summary>
		/// Cut ears until only a triangle is left.
		/// </summary>
		public void CutEar()
		{
			CPolygon pgOrg = new CPolygon( this.tempPoints );
			CPoint2D pointEar;

			bool bLastTriangle = false;
			// A triangle input needs no cuts and yields a single polygon.
			if ( this.tempPoints.Length == 3 )
			{
				bLastTriangle = true;
			}
			
			pointEar = new CPoint2D();
			while ( !bLastTriangle )
			{
				int i = 0;
				bool found = true;
				while ( found && i < this.tempPoints.Length )
				{
					pointEar = this.tempPoints[ i ];
					if ( this.isEar( pointEar ) )
					{
						found = false;
					}
					else
					{
						i ++;
					}
				}

				// If no vertex qualifies, pointEar is the last vertex tested and is still cut.
				if ( pointEar != null )
				{
					this.removePoint( pointEar );
				}

				CPolygon pgTemp = new CPolygon( this.tempPoints );
				if ( this.tempPoints.Length == 3 /* Triangle */ )
				{
					// We still need to process the last triangle.
					bLastTriangle = true;
				}
			}
			// end of while

			this.constructPolygons();
		}

		#endregion
	}
}
