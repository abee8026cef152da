namespace MeshProcessing.CGAL
{
    /// <summary>
    /// Flags describing which parts of the model have to be updated.
    /// </summary>
    public class UpdateInfo
    {
        /// <summary>
        /// Update geometry flag.
        /// </summary>
        private bool _updateGeometry;

        /// <summary>
        /// Update visualization flag.
        /// </summary>
        private bool _updateVisualisation;

        /// <summary>
        /// Update visual traingules flag.
        /// </summary>
        private bool _updateVisualTriangules;

        /// <summary>
        /// Update visual edges flag.
        /// </summary>
        private bool _updateVisualEdges;

        /// <summary>
        /// Update visual isogyps flag.
        /// </summary>
        private bool _updateVisualIsogyps;

        /// <summary>
        /// Update splines flag.
        /// </summary>
        private bool _updateSplines;

        /// <summary>
        /// Initializes a new instance of the <see cref="UpdateInfo"/> class.
        /// </summary>
        public UpdateInfo()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UpdateInfo"/> class.
        /// </summary>
        /// <param name="updateGeometry">Update geometry flag.</param>
        /// <param name="updateVisualisation">Update visualization flag.</param>
        /// <param name="updateVisualTriangules">Update visual traingules flag.</param>
        /// <param name="updateVisualEdges">Update visual edges flag.</param>
        /// <param name="updateVisualIsogyps">Update visual isogyps flag.</param>
        /// <param name="updateSplines">Update splines flag.</param>
        public UpdateInfo(bool updateGeometry, bool updateVisualisation, bool updateVisualTriangules, bool updateVisualEdges, bool updateVisualIsogyps, bool updateSplines)
        {
            // Each value goes through its property, which only stores it, so this matches writing
            // the fields directly. The six booleans are positional, in the order geometry,
            // visualisation, triangles, edges, isogyps, splines. Swapping two at a call site still
            // compiles and marks the wrong part for refresh. The parameterless constructor leaves
            // every flag false, so that instance asks for no update at all.
            this.UpdateGeometry = updateGeometry;
            this.UpdateVisualisation = updateVisualisation;
            this.UpdateVisualTriangules = updateVisualTriangules;
            this.UpdateVisualEdges = updateVisualEdges;
            this.UpdateVisualIsogyps = updateVisualIsogyps;
            this.UpdateSplines = updateSplines;
        }

        /// <summary>
        /// Gets or sets a value indicating whether update geometry flag.
        /// </summary>
        public bool UpdateGeometry { get => this._updateGeometry; set => this._updateGeometry = value; }

        /// <summary>
        /// Gets or sets a value indicating whether update visualization flag.
        /// </summary>
        public bool UpdateVisualisation { get => this._updateVisualisation; set => this._updateVisualisation = value; }

        /// <summary>
        /// Gets or sets a value indicating whether update visual traingles flag.
        /// </summary>
        public bool UpdateVisualTriangules { get => this._updateVisualTriangules; set => this._updateVisualTriangules = value; }

        /// <summary>
        /// Gets or sets a value indicating whether update visual edges flag.
        /// </summary>
        public bool UpdateVisualEdges { get => this._updateVisualEdges; set => this._updateVisualEdges = value; }

        /// <summary>
        /// Gets or sets a value indicating whether update visual isogyps flag.
        /// </summary>
        public bool UpdateVisualIsogyps { get => this._updateVisualIsogyps; set => this._updateVisualIsogyps = value; }

        /// <summary>
        /// Gets or sets a value indicating whether update splines flag.
        /// </summary>
        public bool UpdateSplines { get => this._updateSplines; set => this._updateSplines = value; }

        /// <summary>
        /// Gets an instance of the <see cref="UpdateInfo"/> with all flags set to true.
        /// </summary>
        /// <returns> an instance of the <see cref="UpdateInfo"/> class.</returns>
        public static UpdateInfo Everything()
        {
            // A fresh instance is built on every call, so a caller may clear single flags on the
            // result without changing what later calls return. Because all six arguments are true,
            // their order does not matter here.
            return new UpdateInfo(true, true, true, true, true, true);
        }
    }
}
