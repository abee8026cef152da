using System;
using System.Text;

namespace PointCloudAnalyzer.PointCloudToTopography.Processing.MinimumBoundingBox
{
    /// <summary>
    /// The Vector2d class represents a two-dimensional vector
    /// and provides common mathematical operations
    /// on a vector like addition, subtraction and computation
    /// of length.
    /// </summary>
    public class Vector2d : IComparable
    {
        #region Constructors
        /// <summary>
        /// Constructor for creation of a zero Vector object
        /// </summary>
        public Vector2d()
        { }

        /// <summary>
        /// Copy constructor for a Vector object
        /// </summary>
        /// <param name="v">To be copied instance</param>
        public Vector2d(Vector2d v)
            : this()
        {
            X = v.X;
            Y = v.Y;
        }

        /// <summary>
        /// Constructor for creation of the vector associated
        /// with the specified components.
        /// </summary>
        /// <param name="x">The x component</param>
        /// <param name="y">The y component</param>
        public Vector2d(double x, double y)
            : this()
        {
            X = x;
            Y = y;
        }
        #endregion

        #region Getters & Setters
        /// <summary>
        /// Gets or sets the x.
        /// </summary>
        /// <value>
        /// The x.
        /// </value>
        public double X { get; set; }
        /// <summary>
        /// Gets or sets the y.
        /// </summary>
        /// <value>
        /// The y.
        /// </value>
        public double Y { get; set; }
        /// <summary>
        /// Gets or sets the <see cref="System.Double"/> with the specified i.
        /// </summary>
        /// <value>
        /// The <see cref="System.Double"/>.
        /// </value>
        /// <param name="i">The i.</param>
        public double this[int i]
        {
            // Any index other than 0 reads Y, so an out-of-range index such as 5 or -1 never
            // throws.
            get { return (i == 0) ? X : Y; }
            set
            {
                // Any index other than 0 writes Y; this mirrors the getter.
                if (i == 0)
                    X = value;
                else
                    Y = value;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Copy this instance.
        /// </summary>
        public Vector2d Copy()
        {
            var copied = new Vector2d(X, Y);
            return copied;
        }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            var str = string.Format("( {0} , {1} )", X, Y);
            return str;
        }

        /// <summary>
        /// Determines whether the specified <see cref="System.Object" />, is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="System.Object" /> to compare with this instance.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="System.Object" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            var p = obj as Vector2d;

            if (p == null) return false;

            var equal = true;

            // Components are compared through GeoAlgos.IsDoubleEqual, not with ==, so two vectors
            // can count as equal while their raw doubles differ.
            if (!GeoAlgos.IsDoubleEqual(X, p.X) ||
                !GeoAlgos.IsDoubleEqual(Y, p.Y))
                equal = false;

            return equal;
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table. 
        /// </returns>
        public override int GetHashCode()
        {
            // The hash starts at 1 and mixes X and then Y with the factor 31, so swapping X and Y
            // normally gives a different hash.
            var hash = 1;

            // Only the high four bytes of each double's eight-byte form (sign, exponent and leading
            // mantissa bits) feed the hash, so values differing only in low-order bits hash alike;
            // values straddling a rounding boundary can still hash differently.
            hash = 31 * hash + BitConverter.ToInt32(BitConverter.GetBytes(X), 4);
            hash = 31 * hash + BitConverter.ToInt32(BitConverter.GetBytes(Y), 4);

            return hash;
        }
        #endregion

        #region Vector Operations
        /// <summary>
        /// Vector addition.
        /// </summary>
        /// <param name="v">The second vector</param>
        /// <returns>The sum of this and the argument vectors</returns>
        public Vector2d Add(Vector2d v)
        {
            var result = new Vector2d(X + v.X, Y + v.Y);
            return result;
        }

        /// <summary>
        /// Vector subtraction.
        /// </summary>
        /// <param name="v">The second vector</param>
        /// <returns>The difference of this and the argument vectors</returns>
        public Vector2d Subtract(Vector2d v)
        {
            var result = new Vector2d(X - v.X, Y - v.Y);
            return result;
        }

        /// <summary>
        /// Scalar multiplication.
        /// </summary>
        /// <param name="s">The scalar</param>
        /// <returns>The product of this vector and the scalar</returns>
        public Vector2d Multiply(double s)
        {
            var result = new Vector2d(X * s, Y * s);
            return result;
        }

        /// <summary>
        /// Scalar division.
        /// </summary>
        /// <param name="s">The scalar</param>
        /// <returns>The quotient of scalar division</returns>
        public Vector2d Divide(double s)
        {
            // Dividing by zero does not throw for doubles; it yields infinities or NaN.
            var result = new Vector2d(X / s, Y / s);
            return result;
        }

        /// <summary>
        /// Vector length (or magnitude).
        /// </summary>
        /// <returns>The length of the vector</returns>
        public double Length()
        {
            var sum = X * X + Y * Y;
            // The cast is redundant because Math.Sqrt already returns double.
            var norm = (double)Math.Sqrt(sum);
            return norm;
        }

        /// <summary>
        /// Dot product of two vectors.
        /// </summary>
        /// <param name="v">The other Vector</param>
        /// <returns>The dot product</returns>
        public double Dot(Vector2d v)
        {
            var dot = X * v.X + Y * v.Y;
            return dot;
        }

        /// <summary>
        /// Vector cross product operation (defined for vectors in 2D)
        /// </summary>
        /// <param name="v">The second vector</param>
        /// <returns>The scalar result of the cross product operation</returns>
        public double Cross(Vector2d v)
        {
            // This is the z component of the 3D cross product; its sign shows whether v lies
            // counter-clockwise (positive) or clockwise (negative) from this vector.
            var cross = (X * v.Y - Y * v.X);
            return cross;
        }

        /// <summary>
        /// Vector distance function (finds the euclidean distance between two vectors)
        /// </summary>
        /// <param name="v">The second argument</param>
        /// <returns>The euclidean distance</returns>
        public double Distance(Vector2d v)
        {
            var dx = X - v.X;
            var dy = Y - v.Y;

            var dist = (double)Math.Sqrt(dx * dx + dy * dy);
            return dist;
        }

        /// <summary>
        /// Finds the coincidence between two vectors by calculating the sum of the squared difference
        /// between all of the vector's components.
        /// </summary>
        /// <param name="v">The second vector input</param>
        /// <returns>The sum of the squared difference between components</returns>
        public double Coincidence(Vector2d v)
        {
            // This is the squared distance; for (0,0) and (3,4) it gives 25 where Distance gives
            // 5, which avoids the square root when only comparing.
            var res = (X - v.X) * (X - v.X) + (Y - v.Y) * (Y - v.Y);
            return res;
        }

        /// <summary>
        /// Normalizes the vector (by making it's length equal to one).
        /// </summary>
        /// <returns>A vector in the same direction as the original vector with the unit length.</returns>
        public Vector2d Normalize()
        {
            var len = Length();

            // A zero-length vector, or one whose length is already 1 within double.Epsilon, comes
            // back as a copy instead of being divided, so (0,0) never turns into NaN.
            if (Math.Abs(len) > double.Epsilon && Math.Abs(len - 1) > double.Epsilon)
                return Divide(len);

            // A new instance is returned even when nothing changes, so the caller never aliases
            // this vector.
            return new Vector2d(this);
        }

        /// <summary>
        /// Calculates the (x , y) tuple raised to the certain power.
        /// </summary>
        /// <param name="power">The power.</param>
        /// <returns>The powered vector</returns>
        public Vector2d Pow(double power = 2.0)
        {
            // Math.Pow applies to each component on its own; (−2, 3) with the default power 2
            // gives (4, 9), and a fractional power of a negative component gives NaN.
            var poweredVector = new Vector2d(Math.Pow(X, power), Math.Pow(Y, power));
            return poweredVector;
        }
        #endregion

        #region Operators
        /// <summary>
        /// Operator overloading for vector addition
        /// </summary>
        /// <param name="v1">The first vector</param>
        /// <param name="v2">The second vector</param>
        /// <returns>The sum of the two vectors</returns>
        public static Vector2d operator +(Vector2d v1, Vector2d v2)
        {
            var res = v1.Add(v2);
            return res;
        }

        /// <summary>
        /// Operator overloading for vector subtraction
        /// </summary>
        /// <param name="v1">The first vector</param>
        /// <param name="v2">The second vector</param>
        public static Vector2d operator -(Vector2d v1, Vector2d v2)
        {
            var res = v1.Subtract(v2);
            return res;
        }

        /// <summary>
        /// Operator overloading for scalar multiplication
        /// </summary>
        /// <param name="v1">The vector</param>
        /// <param name="s">The scalar</param>
        /// <returns>The product of multiplication</returns>
        public static Vector2d operator *(Vector2d v1, double s)
        {
            var res = v1.Multiply(s);
            return res;
        }

        /// <summary>
        /// Operator overloading for scalar division
        /// </summary>
        /// <param name="v1">The vector</param>
        /// <param name="s">The scalar</param>
        /// <returns>The quotient of division</returns>
        public static Vector2d operator /(Vector2d v1, double s)
        {
            var res = v1.Divide(s);
            return res;
        }

        /// <summary>
        /// Operator overloading for dot product
        /// </summary>
        /// <param name="v1">The first vector</param>
        /// <param name="v2">The second vector</param>
        /// <returns>The product of multiplication</returns>
        public static double operator *(Vector2d v1, Vector2d v2)
        {
            var res = v1.Dot(v2);
            return res;
        }
        #endregion
        #region Comparator

        /// <summary>
        /// Orders by X first and uses Y only to break ties, with both compared through the same
        /// tolerance as Equals, so sorting groups nearly equal points together.
        /// </summary>
        public int CompareTo(object obj)
        {
            var b = obj as Vector2d;

            // Comparing with null or with a type other than Vector2d throws instead of returning
            // an order.
            if (b == null)
                throw new ArgumentException();

            var a = this;

            if (!GeoAlgos.IsDoubleEqual(a.X, b.X)) return a.X < b.X ? -1 : 1;

            if (!GeoAlgos.IsDoubleEqual(a.Y, b.Y)) return a.Y < b.Y ? -1 : 1;

            return 0;
        }

        #endregion
    }
}
