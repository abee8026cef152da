// Stand-in for the host (Revit API): thrown when the user cancels a pick (the stand-in's picks always answer so).
namespace Autodesk.Revit.Exceptions
{
    public class OperationCanceledException : ApplicationException
    {
        public OperationCanceledException() { }

        public OperationCanceledException(string message) : base(message) { }
    }
}
