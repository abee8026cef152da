using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using ExportLandXmlIoC.Entities;

namespace ExportLandXmlIoC.Commands
{
    [Transaction(TransactionMode.Manual)]
    public partial class ExportLandXmlCommand : IExternalCommand
    {
    }
}
