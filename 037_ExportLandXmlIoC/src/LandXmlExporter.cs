namespace ExportLandXmlIoC; // the export's own classes: other parts hold global classes of the same names

internal sealed partial class LandXmlExporter
{
    private sealed partial class ExportDelegateCache
    {
        /// <summary>
        /// The host's own elements go through the mesh export.
        /// </summary>
        public bool Evaluate(SurfaceReference element) => !element.IsLinked();

        /// <summary>
        /// References into links go to the surface exporter.
        /// </summary>
        public bool EvaluateLinked(SurfaceReference element) => element.IsLinked();

        /// <summary>
        /// A face names its points by id, and the ids start at 1: vertex index i is point i + 1.
        /// </summary>
        public uint Evaluate(uint index) => index + 1;

        /// <summary>
        /// No point has the id 0.
        /// </summary>
        public bool IsInvalidIndex(uint id) => id == 0;
    }
}
