/*
 * Holds one point picked on the model with the Reference and Element it came from, its real
 * coordinates, coordinates set as easting, northing and elevation strings, their internal form, a
 * target elevation and Z-flattened copies of these points. FlatPoint and UnFlatPoint work as a
 * pair. The first makes Z=0 copies of the real and set points, and the second rebuilds full points
 * from the flat X and Y while keeping each stored Z.
 */
using Autodesk.Revit.DB;

namespace SetProjectBasePoint.ProjectBasePoint
{
    /// <summary>
    /// Выбранная точка на модели
    /// </summary>
    public class PickedPoint
    {
        private Reference reference;
		private Element referenceElement;
		private XYZ realCoords;
		private XYZ realCoordsFlat;
		private XYZ targetCoordsInternalFlat;
		/// <summary>
		/// Kept as text, one string per axis, separate from the numeric SettedCoordsInternal.
		/// </summary>
		private (string easting, string northing, string elevation) settedCoords;
        private XYZ settedCoordsInternal;
		private XYZ settedCoordsInternalFlat;
        private double targetElevation;

		public XYZ RealCoords
        {
            get => realCoords;
            set => realCoords = value;
        }
        public (string easting, string northing, string elevation) SettedCoords
        {
            get => settedCoords;
            set => settedCoords = value;
        }
        public XYZ SettedCoordsInternal
        {
            get => settedCoordsInternal;
            set => settedCoordsInternal = value;
        }
        public double TargetElevation
        {
            get => targetElevation;
            set => targetElevation = value;
        }
		public Element ReferenceElement
        {
            get => referenceElement;
            set => referenceElement = value;
        }
		public Reference Reference
        {
            get => reference;
            set => reference = value;
        }
		public XYZ RealCoordsFlat
        {
            get => realCoordsFlat;
            set => realCoordsFlat = value;
        }
		public XYZ TargetCoordsInternalFlat
        {
            get => targetCoordsInternalFlat;
            set => targetCoordsInternalFlat = value;
        }
		public XYZ SettedCoordsInternalFlat
        {
            get => settedCoordsInternalFlat;
            set => settedCoordsInternalFlat = value;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public PickedPoint()
        {
            referenceElement = null;
            reference = null;
            realCoords = null;
            settedCoordsInternal = null;
            realCoordsFlat = null;
            settedCoordsInternalFlat = null;
            targetCoordsInternalFlat = null;
            settedCoords = (string.Empty, string.Empty, string.Empty);
            targetElevation = 0;
        }
        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="toCopy">PickedPoint</param>
        public PickedPoint(PickedPoint toCopy)
        {
            // Copies each field as is, so the Reference, Element and XYZ objects are shared with
            // the source, not cloned.
            this.reference = toCopy.reference;
            this.referenceElement = toCopy.referenceElement;
            this.settedCoords = toCopy.settedCoords;
            this.targetCoordsInternalFlat = toCopy.targetCoordsInternalFlat;
            this.realCoords = toCopy.realCoords;
            this.settedCoordsInternalFlat = toCopy.settedCoordsInternalFlat;
            this.realCoordsFlat = toCopy.realCoordsFlat;
            this.targetElevation = toCopy.targetElevation;
            this.settedCoordsInternal = toCopy.settedCoordsInternal;
        }

        public void FlatPoint()
        {
            // A null source is skipped, which leaves any earlier flat copy in place.
            if (realCoords != null)
                realCoordsFlat = new XYZ(realCoords.X, realCoords.Y, 0);

            if (settedCoordsInternal != null)
                settedCoordsInternalFlat = new XYZ(settedCoordsInternal.X, settedCoordsInternal.Y, 0);
        }
        /// <summary>
        /// Needs realCoords, realCoordsFlat, settedCoordsInternal and settedCoordsInternalFlat all
        /// non-null, or it throws, and it leaves targetCoordsInternalFlat untouched. For example,
        /// realCoords (10, 20, 5) with realCoordsFlat (12, 18, 0) becomes (12, 18, 5).
        /// </summary>
        public void UnFlatPoint()
        {
            realCoords = new XYZ(realCoordsFlat.X, realCoordsFlat.Y, realCoords.Z);
            settedCoordsInternal = new XYZ(settedCoordsInternalFlat.X, settedCoordsInternalFlat.Y, settedCoordsInternal.Z);
        }
    }
}
