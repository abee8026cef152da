/*
 * Pairs a Revit curve with the id of its host element; both are set once in the constructor and
 * exposed only through read-only properties.
 */
namespace CurbRampCreator.Main.Selection.Highlight
{
    using System.Diagnostics;
    using Autodesk.Revit.DB;

    public class CurbCurve
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly ElementId _hostId;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly Curve _curve;

        public CurbCurve(ElementId hostId, Curve curve)
        {
            this._hostId = hostId;
            this._curve = curve;
        }

        public ElementId HostId => this._hostId;
        public Curve Curve => this._curve;
    }
}
