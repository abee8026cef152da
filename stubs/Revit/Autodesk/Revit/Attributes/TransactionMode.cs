// Stand-in for the host (Revit API): the transaction modes of a command.
namespace Autodesk.Revit.Attributes
{
    public enum TransactionMode
    {
        Automatic = 0,
        Manual = 1,
        ReadOnly = 2,
    }
}
