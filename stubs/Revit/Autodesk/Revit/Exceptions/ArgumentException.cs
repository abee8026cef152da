// Stand-in for the host (Revit API): thrown when an argument is not valid.
namespace Autodesk.Revit.Exceptions
{
    public class ArgumentException : ApplicationException
    {
        public ArgumentException() { }

        public ArgumentException(string message) : base(message) { }
    }
}
