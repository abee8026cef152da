// Stand-in for the host (Revit API): the id of an element in a document.
using System;

namespace Autodesk.Revit.DB
{
    public class ElementId : IEquatable<ElementId>, IComparable<ElementId>
    {
        public ElementId(int id)
        {
            Value = id;
        }

        public ElementId(long id)
        {
            Value = id;
        }

        public ElementId(BuiltInCategory category)
        {
            Value = (long)category;
        }

        public ElementId(BuiltInParameter parameter)
        {
            Value = (long)parameter;
        }

        public int Compare(ElementId other) => CompareTo(other);

        public int CompareTo(ElementId other) => Value.CompareTo(other?.Value ?? long.MinValue);

        public override bool Equals(object obj) => Equals(obj as ElementId);

        public bool Equals(ElementId other) => !(other is null) && other.Value == Value;

        public override int GetHashCode() => Value.GetHashCode();

        public int IntegerValue => (int)Value;

        public static ElementId InvalidElementId => new ElementId(-1);

        public bool IsValidObject => true;

        /// <summary>The id written by ToString, read back.</summary>
        public static ElementId Parse(string value) => new ElementId(long.Parse(value, System.Globalization.CultureInfo.InvariantCulture));

        public override string ToString() => Value.ToString();

        public static bool TryParse(string value, out ElementId id)
        {
            id = long.TryParse(value, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out long number) ? new ElementId(number) : null;
            return id != null;
        }

        public long Value { get; }

        public static bool operator ==(ElementId left, ElementId right) => left is null ? right is null : left.Equals(right);

        public static bool operator !=(ElementId left, ElementId right) => !(left == right);

        public static bool operator <(ElementId left, ElementId right) => left.CompareTo(right) < 0;

        public static bool operator >(ElementId left, ElementId right) => left.CompareTo(right) > 0;
    }
}
