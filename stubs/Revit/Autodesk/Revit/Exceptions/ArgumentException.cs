// Stand-in for the host (Revit API): thrown when an argument is not valid.
namespace Autodesk.Revit.Exceptions
{
    public class ArgumentException : ApplicationException
    {
        public ArgumentException() { }

        public ArgumentException(string message) : base(message) { }

        public ArgumentException(string message, string paramName) : base(message)
        {
            ParamName = paramName;
        }

        /// <summary>The name of the argument that is not valid.</summary>
        public string ParamName { get; }
    }
}
