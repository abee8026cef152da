/*
 * Records one model element for a move: its ElementId, its name, category and built-in category as
 * text, a curve type as text, and three numbers for the bounding box minimum Z before and after
 * plus a difference. Each field sits behind a plain read-write property, and the class never
 * computes one value from another.
 */
using Autodesk.Revit.DB;

namespace SetProjectBasePoint.ProjectBasePoint
{
    /// <summary>
    /// Перемещаемый элемент
    /// </summary>
    public class MovingElement
    {
        private ElementId id;
		private string name;
		private string categoryName;
		private string builtInCategory;
		private string curveType;
		private double boundingBoxMinZOld;
		private double boundingBoxMinZNew;
		/// <summary>
		/// Stored as given; nothing in this class derives it from the old and new minimum Z.
		/// </summary>
		private double boundingBoxDelta;

		public ElementId Id
        {
            get => id;
            set => id = value;
        }
		public double BoundingBoxMinZOld
        {
            get => boundingBoxMinZOld;
            set => boundingBoxMinZOld = value;
        }
		public double BoundingBoxMinZNew
        {
            get => boundingBoxMinZNew;
            set => boundingBoxMinZNew = value;
        }
		public string Name
        {
            get => name;
            set => name = value;
        }
		public string CategoryName
        {
            get => categoryName;
            set => categoryName = value;
        }
		public double BoundingBoxDelta
        {
            get => boundingBoxDelta;
            set => boundingBoxDelta = value;
        }
		public string BuiltInCategory
        {
            get => builtInCategory;
            set => builtInCategory = value;
        }
        public string CurveType
        {
            get => curveType;
            set => curveType = value;
        }

        public MovingElement()
		{
			// InvalidElementId marks an instance not yet tied to a model element, and the text
			// fields start empty rather than null.
			id = ElementId.InvalidElementId;
			builtInCategory = string.Empty;
			categoryName = string.Empty;
			name = string.Empty;
			curveType = string.Empty;
			boundingBoxMinZOld = 0;
			boundingBoxMinZNew = 0;
			boundingBoxDelta = 0;
		}
	}
}
