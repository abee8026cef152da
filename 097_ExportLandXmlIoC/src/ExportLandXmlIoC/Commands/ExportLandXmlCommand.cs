using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;

namespace ExportLandXmlIoC.Commands
{
    [Transaction(TransactionMode.Manual)]
    public partial class ExportLandXmlCommand : IExternalCommand
    {
    }
}
