// Stand-in for the host (Revit API): thrown when the host fails inside one of its own calls.
namespace Autodesk.Revit.Exceptions
{
    public class InternalException : ApplicationException
    {
        public InternalException() { }

        public InternalException(string message) : base(message) { }
    }
}
