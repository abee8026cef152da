using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Services.Common;
using ResultingSurfaceIoC.Utils;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;

// ReSharper disable All

namespace ResultingSurfaceIoC.Entities.LineNS {
	/// <summary>Класс линии</summary>
	public class EnvLine : IRevitLine {
		/// <summary>Конечная точка линии</summary>
		private EnvPoint endPoint;

		/// <summary>Начальная точка линии</summary>
		private EnvPoint startPoint;

		/// <summary>Линия</summary>
		private Line line;

		/// <summary>Направляющий вектор линии</summary>
		private EnvPoint direction;

		/// <summary>Длина линии</summary>
		private double length;

		/// <summary>Линия является ограниченной?</summary>
		private bool isBound;

		/// <summary>Хэш для ускорения поиска одинаковых объектов.</summary>
		private int hash;

		/// <summary>Создает ограниченную линию</summary>
		/// <param name="startPoint">Начальня точка линии</param>
		/// <param name="endPoint">Конечная точка линии</param>
		public EnvLine( EnvPoint startPoint, EnvPoint endPoint ) : this( startPoint, endPoint, isBound: true ) { }

		/// <summary>The bound line between the curve's ends.</summary>
		public EnvLine( Curve curve ) : this( curve.GetEndPoint( 0 ).ToEnvPoint(), curve.GetEndPoint( 1 ).ToEnvPoint() ) { }

		/// <summary>Создает линию</summary>
		/// <param name="startPoint">Начальня точка линии</param>
		/// <param name="endPoint">Конечная точка линии</param>
		/// <param name="isBound">Линия ограниченная</param>
		public EnvLine( EnvPoint startPoint, EnvPoint endPoint, bool isBound ) {
			// IsBound must be set before the direction, length and hash are computed, because the
			// getters for EndPoint and Length depend on it.
			IsBound = isBound;
			this.endPoint = endPoint;
			this.startPoint = startPoint;
			InitHashAndDirectionAndLengthIfBound();
			// Every new instance takes a fresh Id from the line counter, so Clone, CreateOffset
			// and CreateTransformed never keep the Id of the source line.
			Id = DependencyContainer.GetCounter().GetCounter( CounterType.Line );
		}

		/// <summary>Возвращает линию</summary>
		public Line Line { get => line ?? ( line = GetLine() ); }

		/// <summary>Возващает конечную точку линии</summary>
		public EnvPoint EndPoint {
			get {
				if ( !IsBound ) {
					return null;
				}
				return endPoint;
			}
		}

		/// <summary>Возващает начальную точку линии</summary>
		public EnvPoint StartPoint => startPoint;

		/// <summary>Возвращает вектор направления линии</summary>
		public EnvPoint Direction { get => direction; private set => direction = value; }

		/// <summary>Возвращает длину линии</summary>
		public double Length {
			get {
				if ( !IsBound ) {
					return calculateLengthError();
				}
				return length;
			}
			private set => length = value;
		}

		/// <summary>Сообщает, что длина недоступна для бесконечной линии</summary>
		private double calculateLengthError() {
			throw new Exception( "Свойство \"Length\" не доступно для бесконечных линий." );
		}

		/// <summary>Линия является ограниченной?</summary>
		public bool IsBound { get => isBound; private set => isBound = value; }

		/// <summary>Вычисляет точку на прямой, зная параметр точки на прямой</summary>
		/// <param name="param">Параметр точки</param>
		/// <param name="isNormal">True - параметр - это часть длины линии</param>
		/// <returns>Найденная точка</returns>
		public EnvPoint Evaluate( double param, bool isNormal ) {
			// For an unbound line a normalised parameter has no length to scale by, so this
			// throws; a raw parameter is measured in units of Direction, which is normalised.
			if ( !IsBound & isNormal ) {
				calculateLengthError();
			}
			// With isNormal the parameter is a fraction of the length: on a line 10 long, param
			// 0.25 gives a point 2.5 from the start.
			EnvPoint localPoint = isNormal ? Direction * param * Length : Direction * param;
			return StartPoint + localPoint;
		}

		/// <summary>Клонирует линию</summary>
		/// <returns>Склонированная линия</returns>
		public IRevitLine Clone() {
			// The private endPoint is passed rather than EndPoint, because EndPoint returns null
			// for an unbound line and the clone still needs the second point to rebuild its
			// direction.
			return new EnvLine( StartPoint, endPoint, IsBound );
		}

		/// <summary>Делает линию обрезанной</summary>
		/// <param name="param1">Параметр начальной точки</param>
		/// <param name="param2">Параметр конечной точки</param>
		public void MakeBound( double param1, double param2 ) {
			IsBound = true;
			// Both points are evaluated on the old geometry with raw parameters before the fields
			// are replaced, so param2 is still measured from the old start point.
			EnvPoint startPoint = Evaluate( param1, isNormal: false );
			EnvPoint endPoint = Evaluate( param2, isNormal: false );
			this.startPoint = startPoint;
			this.endPoint = endPoint;
			InitHashAndDirectionAndLengthIfBound();
			line = null;
		}

		/// <summary>Вычисляет нормализованный параметр</summary>
		/// <param name="rawParam">Параметр не на кривой</param>
		/// <returns>Параметр</returns>
		public double ComputeNormalizedParameter( double rawParam ) {
			if ( !IsBound ) {
				calculateLengthError();
			}
			// The distance is unsigned, so a raw parameter before the start point gives a positive
			// result, the same as the point mirrored past the start.
			return Evaluate( rawParam, isNormal: false ).DistanceTo( startPoint ) / Length;
		}

		/// <summary>Создает офсет</summary>
		/// <param name="distance">Растояние офсета</param>
		/// <param name="referenceVector">Оффсетируется в сторону референсного вектора</param>
		public IRevitLine CreateOffset( double distance, EnvPoint referenceVector ) {
			// The offset goes along Direction × referenceVector, at right angles to both; a
			// reference vector parallel to the line gives a zero cross product before normalising.
			EnvPoint planeNormal = Direction.CrossProduct( referenceVector ).Normalize();
			return new EnvLine( StartPoint + ( planeNormal * distance ), endPoint + ( planeNormal * distance ),
				IsBound );
		}

		/// <summary>Хэш для ускорения поиска одинаковых объектов.</summary>
		public int Hash { get => hash; private set => hash = value; }

		/// <summary>Проверяет являются ли линии одинаковыми</summary>
		/// <param name="intersectionLine">Линия для сравнения</param>
		/// <param name="tolerance">Чувствительность проверки</param>
		/// <returns></returns>
		public bool AreSame( IRevitLine intersectionLine, double tolerance = 1e-05 ) {
			if ( intersectionLine.IsBound != IsBound ) {
				return false;
			}
			if ( !IsBound ) {
				return sameNotBoundCase( intersectionLine, tolerance );
			}
			return sameBoundCase( intersectionLine, tolerance );
		}

		/// <summary>Проверяет являются ли линии, которые без обрезки, одинаковыми</summary>
		/// <param name="intersectionLine">Линия для сравнения</param>
		/// <param name="tolerance">Чувствительность проверки</param>
		/// <returns></returns>
		private bool sameNotBoundCase( IRevitLine intersectionLine, double tolerance ) {
			return StartPoint.DistanceTo( intersectionLine.StartPoint ) < tolerance &&
			       Direction.IsAlmostEqualTo( intersectionLine.Direction );
		}

		/// <summary>Проверяет являются ли обрезанные линии одинаковыми</summary>
		/// <param name="intersectionLine">Линия для сравнения</param>
		/// <param name="tolerance">Чувствительность проверки</param>
		/// <returns></returns>
		private bool sameBoundCase( IRevitLine intersectionLine, double tolerance ) {
			// Hash is a cheap pre-check: lines that are the same within tolerance can still differ
			// in hash when an X coordinate lies across an integer boundary, by at most
			// floor(tolerance) + 1 for each end.
			if ( Math.Abs( (long)Hash - intersectionLine.Hash ) > 2 * ( (long)Math.Floor( tolerance ) + 1 ) ) {
				return false;
			}
			// The comparison ignores orientation: a line matches both its copy and its reversed
			// copy.
			return StartPoint.DistanceTo( intersectionLine.StartPoint ) < tolerance &&
			       EndPoint.DistanceTo( intersectionLine.EndPoint ) < tolerance ||
			       StartPoint.DistanceTo( intersectionLine.EndPoint ) < tolerance &&
			       EndPoint.DistanceTo( intersectionLine.StartPoint ) < tolerance;
		}

		/// <summary>Проверяет ссылаются ли линии на одну и ту же линию</summary>
		/// <param name="intersectionLine">Линия для сравнения</param>
		/// <returns>True - ссылаются на одинаковый объект</returns>
		public bool AreSameByReference( IRevitLine intersectionLine ) {
			if ( intersectionLine.IsBound != IsBound ) {
				return false;
			}
			if ( !IsBound ) {
				return sameByReferenceNotBoundCase( intersectionLine );
			}
			return sameByReferenceBoundCase( intersectionLine );
		}

		/// <summary>Проверяет ссылаются ли не ограниченные прямые на одну линию</summary>
		/// <param name="intersectionLine">Линия для сравнения</param>
		/// <returns>True - ссылаются на одинаковый объект</returns>
		private bool sameByReferenceNotBoundCase( IRevitLine intersectionLine ) {
			// For unbound lines only the start point is compared by reference; direction is not
			// checked.
			return ReferenceEquals( StartPoint, intersectionLine.StartPoint );
		}

		/// <summary>Проверяет ссылаются ли ограниченные прямые на одну линию</summary>
		/// <param name="intersectionLine">Линия для сравнения</param>
		/// <returns>True - ссылаются на одинаковый объект</returns>
		private bool sameByReferenceBoundCase( IRevitLine intersectionLine ) {
			if ( intersectionLine is null ) {
				return false;
			}
			if ( Hash != intersectionLine.Hash ) {
				return false;
			}
			return ReferenceEquals( StartPoint, intersectionLine.StartPoint ) && ReferenceEquals( EndPoint, intersectionLine.EndPoint ) ||
			       ReferenceEquals( StartPoint, intersectionLine.EndPoint ) && ReferenceEquals( EndPoint, intersectionLine.StartPoint );
		}

		/// <summary>Индентификатор линии</summary>
		public uint Id { get; set; }

		/// <summary>Вычисляет пересечение ДВУХ ОГРАНИЧЕННЫХ ЛИНИЙ</summary>
		/// <param name="revitLine">Вторая линия</param>
		/// <returns>Точка пересечения</returns>
		public EnvPoint Intersect( IRevitLine revitLine ) {
			if ( revitLine is not EnvLine secondEnvLine ) {
				return null;
			}

			var aa = this.StartPoint;
			// The direction vectors are not normalised here, so the parameters t and s below run
			// from 0 to 1 between the end points.
			var va = this.endPoint - this.StartPoint;
			var bb = secondEnvLine.StartPoint;
			var vb = secondEnvLine.endPoint - secondEnvLine.StartPoint;

			if ( !isIntersectionPossible( va, vb ) ) {
				return null;
			}

			// Calculating possible intersection point on \"this\" line
			EnvPoint cb = bb - aa;
			var vc = va.CrossProduct( vb );
			// Closest-point parameter on this line: t = ((b − a) × vb) · (va × vb) / |va × vb|².
			var t = cb.CrossProduct( vb ).DotProduct( vc ) / Math.Pow( vc.GetLength(), 2 );

			// A parameter slightly outside [0, 1], within 1e-10, is accepted and then clamped onto
			// the end point.
			if ( this.IsBound && !isValidParameter( t ) ) {
				return null;
			}

			if ( IsBound ) {
				t = ensureParameterWithinBoundaries( t );
			}

			// Calculating possible intersection point on \"revitLine\" line
			var s = cb.CrossProduct( va ).DotProduct( vc ) / Math.Pow( vc.GetLength(), 2 );

			if ( secondEnvLine.IsBound && !isValidParameter( s ) ) {
				return null;
			}

			if ( secondEnvLine.IsBound ) {
				s = ensureParameterWithinBoundaries( s );
			}

			var ptA = aa + ( t * va );
			var ptB = bb + ( s * vb );

			// The final distance check rejects skew lines, whose closest points do not meet.
			if ( ptA.DistanceTo( ptB ) < 1e-10 ) {
				return ptA;
			}
			return null;
		}

		/// <summary>Ensures if the parameter is within line boundaries</summary>
		/// <param name="parameter">Параметр</param>
		private double ensureParameterWithinBoundaries( double parameter ) {
			// Clamps the parameter to the segment range [0, 1].
			if ( parameter > 1 ) { return 1; }
			if ( parameter < 0 ) { return 0; }
			return parameter;
		}

		/// <summary>Перемещает линию (преобразует координаты)</summary>
		/// <param name="transform">Параметры для перемещения линии</param>
		/// <returns>Перемещенная линия</returns>
		public IRevitLine CreateTransformed( EnvTransform transform ) {
			return new EnvLine( transform.OfPoint( StartPoint ), transform.OfPoint( endPoint ), IsBound );
		}

		/// <summary>Возвращает параметры конечных точек</summary>
		/// <param name="end">Параметр, определяющий начало или конец</param>
		/// <returns></returns>
		public EnvPoint GetEndPoint( int end ) {
			if ( !IsBound ) {
				calculateLengthError();
			}
			switch ( end ) {
				case 1:
					return endPoint;
				case 0:
					return startPoint;
				default: return null;
			}
		}

		/// <summary>Параметр ограниченного конца линии: или начало или конец</summary>
		/// <param name="end">Параметр, определяющий начало или конец</param>
		/// <returns>Параметр заданного конца линии</returns>
		public double GetEndParameter( int end ) {
			if ( !IsBound ) {
				calculateLengthError();
			}
			if ( end == 0 ) {
				return 0;
			}
			return Length;
		}

		/// <summary>Проецирует точку на прямую</summary>
		/// <param name="point">Точка для проекции</param>
		/// <returns>Спроецированная точка</returns>
		public (EnvPoint Point, double Param) Project( EnvPoint point ) {
			var proj = ( point - StartPoint ).DotProduct( Direction );
			// For a bound line the projection is clamped onto the end points, so Distance gives
			// the distance to the segment and not to the infinite line.
			if ( IsBound && proj < 0 ) { return ( StartPoint, 0 ); }
			if ( IsBound && proj > Length ) { return ( EndPoint, Length ); }
			return ( StartPoint + ( proj * Direction ), proj );
		}

		/// <summary>Расстояние от точки до прямой</summary>
		/// <param name="point">Точка для проекции</param>
		/// <returns>Расстояние</returns>
		public double Distance( EnvPoint point ) {
			return Project( point ).Point.DistanceTo( point );
		}

		/// <summary>Выдает точки прямой</summary>
		/// <returns>Точки прямой</returns>
		public IList<EnvPoint> Tessellate() {
			if ( !IsBound ) {
				calculateLengthError();
			}
			return new List<EnvPoint> { StartPoint, EndPoint };
		}

		/// <summary>Меняет местами начальную и конечную точку кривой</summary>
		/// <returns>Кривая с соответсвующими изменениями</returns>
		public IRevitLine CreateReversed() {
			if ( !IsBound ) { return createReversedUnboundCase(); }
			return createReversedBoundCase();
		}

		/// <summary>Меняет местами начальную и конечную точку кривой НЕОГРАНИЧЕННОЙ кривой</summary>
		/// <returns>Кривая с соответсвующими изменениями</returns>
		private IRevitLine createReversedUnboundCase() {
			// An unbound line stores its second point one Direction unit from the start, so the
			// reversed line is built from the negated direction.
			return new EnvLine( StartPoint, StartPoint + Direction.Negate(), IsBound );
		}

		/// <summary>Меняет местами начальную и конечную точку кривой ОГРАНИЧЕННОЙ кривой</summary>
		/// <returns>Кривая с соответсвующими изменениями</returns>
		private IRevitLine createReversedBoundCase() {
			return new EnvLine( endPoint, startPoint, IsBound );
		}

		/// <summary>Можно ли искать пересечение с заданным параметром</summary>
		/// <param name="value">Параметр точки пересечения</param>
		/// <returns>
		///   <see langword="true" /> - смотрим дальше, <see langword="false" /> - данная пара линий не пересекается
		/// </returns>
		private bool isValidParameter( double value ) { return -1e-10 < value && value < 1 + 1e-10; }

		/// <summary>
		///   Checks if intersection of two lines is possible by comparing
		///   directions of passed vectors.
		/// </summary>
		/// <param name="va">Vector a</param>
		/// <param name="vb">Vector b</param>
		/// <returns><see langword="true" /> - vectors can have intersection point</returns>
		private bool isIntersectionPossible( EnvPoint va, EnvPoint vb ) {
			var cProduct = va.CrossProduct( vb );
			var res = Math.Abs( cProduct.GetLength() ) > 1e-10;
			return res;
		}

		/// <summary>Вычисляет хэш для линии</summary>
		private int hashing() {
			// The casts truncate toward zero, so points with X of 0.9 and −0.9 both give 0; the
			// hash is unchanged when the end points are swapped.
			return (int)StartPoint.X + (int)endPoint.X;
		}

		private void InitHashAndDirectionAndLengthIfBound() {
			// Called for unbound lines as well: their second point lies one unit along the
			// direction, so Length there is the length of the direction vector.
			Direction = ( endPoint - startPoint ).Normalize();
			Length = startPoint.DistanceTo( endPoint );
			Hash = hashing();
		}

		/// <summary>Возвращает линию Revit</summary>
		/// <returns>Ревитная линию</returns>
		private Line GetLine() {
			if ( !IsBound ) {
				return getLineIfNotBound();
			}
			return getLineIfBound();
		}

		/// <summary>Возвращает линию Revit ЕСЛИ МЫ СОЗДАЕМ НЕОГРАНИЧЕННУЮ ревитную линию</summary>
		/// <returns>Ревитная линию или <see langword="null"/> - если направление линии нулевой длинны</returns>
		private Line getLineIfNotBound() {
			// Revit cannot build a line from a zero direction, so null is returned.
			if ( Direction.IsZeroLength() ) { return null; }
			return Line.CreateUnbound( StartPoint.ToXYZ(), Direction.ToXYZ() );
		}

		/// <summary>Возвращает линию Revit ЕСЛИ МЫ СОЗДАЕМ ОГРАНИЧЕННУЮ ревитную линию</summary>
		/// <returns>Ревитная линия или <see langword="null"/> - если длинна линии меньше минимальной длины линии в ревите</returns>
		private Line getLineIfBound() {
			// Revit refuses lines shorter than its minimum length, so callers must handle null
			// here.
			if ( startPoint.DistanceTo( endPoint ) < GlobalTolerance.RevitMinLineLength ) { return null; }
			return Line.CreateBound( startPoint.ToXYZ(), endPoint.ToXYZ() );
		}

		/// <summary>
		///   Создает бесконечную линия, для этого подставляет в конечную точку линии
		///   начальную точку + вектора (читай формулу NewEnvLine.Evaluate)
		/// </summary>
		/// <param name="origin">Начальнаыя точка линии</param>
		/// <param name="direction">Вектор для вычисления конечной точки</param>
		/// <returns>Бесконечная линия</returns>
		public static IRevitLine CreateUnbound( EnvPoint origin, EnvPoint direction ) {
			// The direction is not normalised here; InitHashAndDirectionAndLengthIfBound
			// normalises it.
			return new EnvLine( origin, origin + direction * 1, isBound: false );
		}

		/// <summary>Перемножает линию и число</summary>
		/// <returns>Линия перемноженная на число</returns>
		public static EnvLine operator *( EnvLine line, double multiplicator ) {
			// Both end points are scaled about the origin; for example, (1,0,0)–(3,0,0) times 2
			// gives (2,0,0)–(6,0,0). The result is always bound, and null when shorter than
			// MinLineLength.
			var ends = Enumerable.Range( 0, 2 ).Select( line.GetEndPoint ).Select( p => p * multiplicator ).ToList();

			if ( ends[ 1 ].DistanceTo( ends[ 0 ] ) < GlobalTolerance.MinLineLength ) { return null; }
			return new EnvLine( ends[ 0 ], ends[ 1 ] );
		}

		/// <summary>Перемножает линию и число</summary>
		/// <returns>Линия перемноженная на число</returns>
		public static EnvLine operator *( double multiplicator, EnvLine line ) {
			var ends = Enumerable.Range( 0, 2 ).Select( line.GetEndPoint ).Select( p => multiplicator * p ).ToList();

			if ( ends[ 1 ].DistanceTo( ends[ 0 ] ) < GlobalTolerance.MinLineLength ) { return null; }
			return new EnvLine( ends[ 0 ], ends[ 1 ] );
		}
	}
}
