/*
 * Holds an axis-aligned 2D rectangle as four doubles and grows it around squares. A box starts
 * from Empty(), whose infinite bounds mark it as holding nothing. Each ExpandToIncludeSquare call
 * returns a new, larger box rather than changing the current one. Width, Height and
 * ContainsWithMargin test for emptiness first, so the infinite bounds never reach their
 * arithmetic.
 */
namespace PlantingFamilyManager; // the tool's own global classes: other parts hold global classes of the same names
    internal struct BoundingBox2d : System.IEquatable<BoundingBox2d>
    {
        [System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        private double minX;

        [System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        private double maxX;

        [System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        private double minY;

        [System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        private double maxY;

        /// <summary>
        /// Stores the bounds as given with no check, so minX may exceed maxX; only a minX of
        /// positive infinity makes the box count as empty.
        /// </summary>
        public BoundingBox2d(double minX, double maxX, double minY, double maxY)
        {
            this.minX = minX;
            this.maxX = maxX;
            this.minY = minY;
            this.maxY = maxY;
        }

        public readonly double GetMinX() => this.minX;

        /// <summary>
        /// Setters change this instance in place; called on a copy, such as one returned by value,
        /// they leave the original untouched.
        /// </summary>
        public void SetMinX(double value)
        {
            this.minX = value;
        }

        public readonly double GetMaxX() => this.maxX;

        public void SetMaxX(double value)
        {
            this.maxX = value;
        }

        public readonly double GetMinY() => this.minY;

        public void SetMinY(double value)
        {
            this.minY = value;
        }

        public readonly double GetMaxY() => this.maxY;

        public void SetMaxY(double value)
        {
            this.maxY = value;
        }

        /// <summary>
        /// Only minX is checked, so any box whose minX is positive infinity counts as empty
        /// whatever its other bounds hold.
        /// </summary>
        public bool IsEmpty()
        {
            return double.IsPositiveInfinity(this.GetMinX());
        }

        /// <summary>
        /// Returns 0 for an empty box instead of the negative infinity that maxX minus minX would
        /// give.
        /// </summary>
        public double Width() => !this.IsEmpty() ? this.GetMaxX() - this.GetMinX() : 0.0;

        public double Height() => !this.IsEmpty() ? this.GetMaxY() - this.GetMinY() : 0.0;

        /// <summary>
        /// Inverted infinite bounds that any real coordinate would replace under Min/Max.
        /// </summary>
        public static BoundingBox2d Empty() => new BoundingBox2d(double.PositiveInfinity, double.NegativeInfinity, double.PositiveInfinity, double.NegativeInfinity);

        public BoundingBox2d ExpandToIncludeSquare(double centerX, double centerY, double halfSize)
        {
            BoundingBox2d result;
            // Example: expanding Empty() around centre (2, 3) with halfSize 1 gives X 1..3 and Y
            // 2..4. Expanding that around (5, 3) with halfSize 0.5 gives X 1..5.5 and keeps Y
            // 2..4, since 2.5..3.5 already lies inside.
            if (this.IsEmpty())
            {
                result = new BoundingBox2d(centerX - halfSize, centerX + halfSize, centerY - halfSize, centerY + halfSize);
            }
            else
            {
                double min = System.Math.Min(this.GetMinX(), centerX - halfSize);
                double max = System.Math.Max(this.GetMaxX(), centerX + halfSize);
                double min2 = System.Math.Min(this.GetMinY(), centerY - halfSize);
                double max2 = System.Math.Max(this.GetMaxY(), centerY + halfSize);
                result = new BoundingBox2d(min, max, min2, max2);
            }
            return result;
        }

        /// <summary>
        /// True only when both boxes are non-empty and this box reaches at least margin past other
        /// on all four sides. With this box at 0..10 by 0..10 and other at 1..9 by 1..9, a margin
        /// of 1 passes on equality and a margin of 1.5 fails. A negative margin lets other stick
        /// out by that much.
        /// </summary>
        public bool ContainsWithMargin(BoundingBox2d other, double margin)
        {
            return !this.IsEmpty() && !other.IsEmpty() && this.GetMinX() <= other.GetMinX() - margin && this.GetMaxX() >= other.GetMaxX() + margin && this.GetMinY() <= other.GetMinY() - margin && this.GetMaxY() >= other.GetMaxY() + margin;
        }

        public static BoundingBox2d FromBox2d(g3.AxisAlignedBox2d box) => new BoundingBox2d(box.Min.x, box.Max.x, box.Min.y, box.Max.y);

        public override string ToString()
        {
            global::System.Text.StringBuilder stringBuilder = new global::System.Text.StringBuilder("(BoundsTwo) = {");
            stringBuilder.Append("MemberValues: ");
            if (this.PrintMembers(stringBuilder))
            {
                stringBuilder.Append(' ');
            }
            stringBuilder.Append('}');
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Always returns true, so ToString always adds a space before the closing brace; the
        /// DeltaX and DeltaY shown are Width and Height, which are 0 when the box is empty.
        /// </summary>
        private bool PrintMembers(global::System.Text.StringBuilder builder)
        {
            builder.Append("MinX = ");
            builder.Append(this.GetMinX().ToString());
            builder.Append(", MaxX = ");
            builder.Append(this.GetMaxX().ToString());
            builder.Append(", MinY = ");
            builder.Append(this.GetMinY().ToString());
            builder.Append(", MaxY = ");
            builder.Append(this.GetMaxY().ToString());
            builder.Append(", IsEmpty = ");
            builder.Append(this.IsEmpty().ToString());
            builder.Append(", DeltaX = ");
            builder.Append(this.Width().ToString());
            builder.Append(", DeltaY = ");
            builder.Append(this.Height().ToString());
            return true;
        }

        public static bool operator !=(BoundingBox2d left, BoundingBox2d right) => !(left == right);

        public static bool operator ==(BoundingBox2d left, BoundingBox2d right) => left.Equals(right);

        public override readonly int GetHashCode() => ((global::System.Collections.Generic.EqualityComparer<double>.Default.GetHashCode(this.minX) * -1521134295 + global::System.Collections.Generic.EqualityComparer<double>.Default.GetHashCode(this.maxX)) * -1521134295 + global::System.Collections.Generic.EqualityComparer<double>.Default.GetHashCode(this.minY)) * -1521134295 + global::System.Collections.Generic.EqualityComparer<double>.Default.GetHashCode(this.maxY);

        public override readonly bool Equals(object obj) => obj is BoundingBox2d && this.Equals((BoundingBox2d)obj);

        /// <summary>
        /// Compares the four raw fields with double.Equals, so two Empty() boxes are equal and NaN
        /// bounds match each other, unlike the == operator on plain doubles.
        /// </summary>
        public readonly bool Equals(BoundingBox2d other) => global::System.Collections.Generic.EqualityComparer<double>.Default.Equals(this.minX, other.minX) && global::System.Collections.Generic.EqualityComparer<double>.Default.Equals(this.maxX, other.maxX) && global::System.Collections.Generic.EqualityComparer<double>.Default.Equals(this.minY, other.minY) && global::System.Collections.Generic.EqualityComparer<double>.Default.Equals(this.maxY, other.maxY);

        public readonly void Deconstruct(out double minX, out double maxX, out double minY, out double maxY)
        {
            minX = this.GetMinX();
            maxX = this.GetMaxX();
            minY = this.GetMinY();
            maxY = this.GetMaxY();
        }
    }
