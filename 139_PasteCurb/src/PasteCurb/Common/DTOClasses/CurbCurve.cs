/*
 * Pairs a curve with the id of its host element; both are fixed at construction.
 */
using Autodesk.Revit.DB;

namespace PasteCurb.Common.DTOClasses
{
    public class CurbCurve
    {
        private readonly ElementId _hostId;
        private readonly Curve _curve;
        public CurbCurve(ElementId hostId, Curve curve)
        {
            _hostId = hostId;
            _curve = curve;
        }

        public ElementId HostId => _hostId;
        public Curve Curve => _curve;
    }
}
