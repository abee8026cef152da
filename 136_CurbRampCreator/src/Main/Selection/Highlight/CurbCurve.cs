/*
 * Pairs a Revit curve with the id of its host element; both are fixed at construction.
 */
using Autodesk.Revit.DB;

namespace CurbRampCreator.Main.Selection.Highlight
{
    public class CurbCurve
    {
        public CurbCurve(ElementId hostId, Curve curve)
        {
            HostId = hostId;
            Curve = curve;
        }

        public ElementId HostId { get; }

        public Curve Curve { get; }
    }
}
