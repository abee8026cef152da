using Autodesk.Revit.DB;

using CurveDrawerNS.Entities.Data;

namespace CurveDrawerNS.Entities.PreviewNS.SequencesManagerNS.Entities.Data
{
    /// <summary>
    /// Holds one control point's position and the curve settings that go with it.
    /// </summary>
    public class ControlPointData
    {
        /// <summary>
        /// Position stays null until it is assigned; settings start out as a fresh default
        /// instance.
        /// </summary>
        private XYZ _position = null;
        private CurveSettings _curveSettings= new CurveSettings();



        public ControlPointData() { }

        public XYZ Position { get => _position; set => _position = value; }
        public CurveSettings CurveSettings { get => _curveSettings; set => _curveSettings = value; }
        /// <summary>The Guid of the alignment's control point this data stands for (empty for a new point).</summary>
        public System.Guid Guid { get; set; }

    }
}
