// Stand-in for the host (Revit API): the data types of parameters before specs replaced them (only those the callers name).
namespace Autodesk.Revit.DB
{
    public enum ParameterType
    {
        Invalid = 0,
        Text = 1,
        Length = 2,
    }
}
