// Stand-in for the host (Revit API): the kinds of parameter value before specs replaced them (only those the callers name).
namespace Autodesk.Revit.DB
{
    public enum ParameterType
    {
        Invalid = 0,
        Length = 2,
    }
}
