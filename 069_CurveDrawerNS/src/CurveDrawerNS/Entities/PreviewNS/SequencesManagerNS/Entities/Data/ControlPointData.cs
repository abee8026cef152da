/*
 * Per-point data pairing a position with its own CurveSettings. Each instance starts with a fresh
 * CurveSettings object, while Position stays null until assigned.
 */
using Autodesk.Revit.DB;
using CurveDrawerNS.Entities.Data;

namespace CurveDrawerNS.Entities.PreviewNS.SequencesManagerNS.Entities.Data
{
    public class ControlPointData 
    {
        private XYZ _position;
        private CurveSettings _curveSettings = new CurveSettings();

        public ControlPointData()
        {

        }
        /// <summary>
        /// The setter accepts null.
        /// </summary>
        public XYZ Position
        {
            get => _position;
            set => _position = value;
        }
        public CurveSettings CurveSettings
        {
            get => _curveSettings;
            set => _curveSettings = value;
        }
    }
}
