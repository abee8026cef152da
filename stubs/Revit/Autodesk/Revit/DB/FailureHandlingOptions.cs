// Stand-in for the host (Revit API): how a transaction handles the failures posted in it.

namespace Autodesk.Revit.DB
{
    public class FailureHandlingOptions
    {
        public bool ForcedModalHandling { get; private set; } = true;

        public FailureHandlingOptions SetForcedModalHandling(bool value)
        {
            ForcedModalHandling = value;
            return this;
        }
    }
}
