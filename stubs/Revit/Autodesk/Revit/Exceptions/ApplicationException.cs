// Stand-in for the host (Revit API): the base of the host's exceptions.
namespace Autodesk.Revit.Exceptions
{
    public class ApplicationException : System.ApplicationException
    {
        public ApplicationException() { }

        public ApplicationException(string message) : base(message) { }
    }
}
