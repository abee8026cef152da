// Stand-in for the host (Revit API): thrown when arguments are each valid but do not fit together.
namespace Autodesk.Revit.Exceptions
{
    public class ArgumentsInconsistentException : ArgumentException
    {
        public ArgumentsInconsistentException() { }

        public ArgumentsInconsistentException(string message) : base(message) { }
    }
}
