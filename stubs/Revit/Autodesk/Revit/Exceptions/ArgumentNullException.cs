// Stand-in for the host (Revit API): thrown when an argument that must be given is null.
namespace Autodesk.Revit.Exceptions
{
    public class ArgumentNullException : ArgumentException
    {
        public ArgumentNullException() { }

        public ArgumentNullException(string message) : base(message) { }
    }
}
