using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;

namespace AlignmentCreator.Commands
{
    [Transaction(TransactionMode.Manual)]
    public partial class ExtractTopoFromAlignmentCommand : IExternalCommand
    {
    }
}
