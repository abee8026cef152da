/*
 * Tracks an axis-aligned 2D bounding box as a value type that can be grown around circles and
 * tested for containment with a clearance margin. A box starts from Empty, whose infinite bounds
 * mark it as empty. Extend returns a new box rather than changing the current one, so callers must
 * keep the returned value. Equality, hashing and deconstruction cover the four bounds only.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace DisperseElementsNew.Common.Geometry.PointsPlacement.CirclePacking
{
    public struct BoundingBoxElement : IEquatable<BoundingBoxElement>
    {
        public BoundingBoxElement(double MinX, double MaxX, double MinY, double MaxY)
        {
            this.MinX = MinX;
            this.MaxX = MaxX;
            this.MinY = MinY;
            this.MaxY = MaxY;
        }

        public double MinX { get; set; }
        public double MaxX { get; set; }
        public double MinY { get; set; }
        public double MaxY { get; set; }

        /// <summary>
        /// Only MinX is checked: Empty sets it to positive infinity, and the first Extend replaces
        /// it with a finite value.
        /// </summary>
        public bool IsEmpty { get => double.IsPositiveInfinity(MinX); }
        /// <summary>
        /// Empty boxes report zero size instead of the negative infinity that MaxX - MinX would
        /// give.
        /// </summary>
        public double Width { get => IsEmpty ? 0 : MaxX - MinX; }
        public double Height { get => IsEmpty ? 0 : MaxY - MinY; }

        public static BoundingBoxElement Empty
        {
            get => new BoundingBoxElement(
                MinX: double.PositiveInfinity,
                MaxX: double.NegativeInfinity,
                MinY: double.PositiveInfinity,
                MaxY: double.NegativeInfinity);
        }

        /// <summary>
        /// Grows the box to cover a circle of the given radius around (x, y). Example: Empty
        /// extended by (1, 2, 0.5) gives X 0.5..1.5 and Y 1.5..2.5; extending that by (3, 2, 1)
        /// gives X 0.5..4 and Y 1..3.
        /// </summary>
        public BoundingBoxElement Extend(double x, double y, double radius)
        {
            BoundingBoxElement boundingBox;

            if (IsEmpty)
            {
                boundingBox = new BoundingBoxElement(
                    MinX: x - radius,
                    MaxX: x + radius,
                    MinY: y - radius,
                    MaxY: y + radius);
            }
            else
            {
                double MinX = Math.Min(this.MinX, x - radius);
                double MaxX = Math.Max(this.MaxX, x + radius);
                double MinY = Math.Min(this.MinY, y - radius);
                double MaxY = Math.Max(this.MaxY, y + radius);
                boundingBox = new BoundingBoxElement(
                    MinX: MinX,
                    MaxX: MaxX,
                    MinY: MinY,
                    MaxY: MaxY);
            }

            return boundingBox;
        }

        /// <summary>
        /// True only when both boxes are non-empty and other fits inside with at least margin on
        /// every side. Example: a 0..10 box contains 1..9 with margin 1, since 0 &lt;= 1 - 1 and 10
        /// &gt;= 9 + 1, but not with margin 1.5.
        /// </summary>
        public bool Contains(BoundingBoxElement other, double margin = 0)
        {
            bool result = !IsEmpty && !other.IsEmpty &&
                MinX <= other.MinX - margin && MaxX >= other.MaxX + margin &&
                MinY <= other.MinY - margin && MaxY >= other.MaxY + margin;
            return result;
        }

        /// <summary>
        /// Copies a g3 box's corners into this struct's bounds.
        /// </summary>
        public static BoundingBoxElement FromAxisAlignedBox2d(g3.AxisAlignedBox2d box)
        {
            return new BoundingBoxElement(
                MinX: box.Min.x,
                MaxX: box.Max.x,
                MinY: box.Min.y,
                MaxY: box.Max.y);
        }

        /// <summary>
        /// Prints all four bounds followed by IsEmpty, Width and Height.
        /// </summary>
        public override string ToString()
        {
            var builder = new StringBuilder();
            builder.Append("BoundingBox {");
            if (PrintMembers(builder))
            {
                builder.Append(' ');
            }
            builder.Append('}');
            return builder.ToString();
        }

        private bool PrintMembers(StringBuilder builder)
        {
            builder.Append("X = ");
            builder.Append(MinX.ToString());
            builder.Append("; Y = ");
            builder.Append(MaxX.ToString());
            builder.Append("; Offset = ");
            builder.Append(MinY.ToString());
            builder.Append("; Size = ");
            builder.Append(MaxY.ToString());
            builder.Append("; IsEmpty = ");
            builder.Append(IsEmpty.ToString());
            builder.Append("; Width = ");
            builder.Append(Width.ToString());
            builder.Append("; Height = ");
            builder.Append(Height.ToString());
            return true;
        }

        public static bool operator !=(BoundingBoxElement left, BoundingBoxElement right) => !(left == right);

        /// <summary>
        /// Both operators delegate to Equals, so two Empty boxes compare equal.
        /// </summary>
        public static bool operator ==(BoundingBoxElement left, BoundingBoxElement right) => left.Equals(right);

        /// <summary>
        /// Combines the four bound hashes with a fixed multiplier, so boxes that are equal under
        /// Equals share a hash.
        /// </summary>
        public override int GetHashCode()
        {
            return (((EqualityComparer<double>.Default.GetHashCode(MinX) * -1521134295 + EqualityComparer<double>.Default.GetHashCode(MaxX)) * -1521134295 + EqualityComparer<double>.Default.GetHashCode(MinY)) * -1521134295) + EqualityComparer<double>.Default.GetHashCode(MaxY);
        }

        public override bool Equals(object obj)
        {
            return obj is BoundingBoxElement element && this.Equals(element);
        }

        /// <summary>
        /// EqualityComparer&lt;double&gt;.Default treats NaN as equal to NaN, unlike the ==
        /// operator on doubles.
        /// </summary>
        public bool Equals(BoundingBoxElement other)
        {
            return EqualityComparer<double>.Default.Equals(MinX, other.MinX) &&
                EqualityComparer<double>.Default.Equals(MaxX, other.MaxX) &&
                EqualityComparer<double>.Default.Equals(MinY, other.MinY) &&
                EqualityComparer<double>.Default.Equals(MaxY, other.MaxY);
        }

        /// <summary>
        /// Lets a box be split into its four bounds with tuple syntax, in MinX, MaxX, MinY, MaxY
        /// order.
        /// </summary>
        public void Deconstruct(out double MinX, out double MaxX, out double MinY, out double MaxY)
        {
            MinX = this.MinX;
            MaxX = this.MaxX;
            MinY = this.MinY;
            MaxY = this.MaxY;
        }
    }
}
