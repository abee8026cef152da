using CurveDrawerNS.Extensions.RevitStyled;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CurveDrawerNS.Extensions.SystemNumerics;

namespace CurveDrawerNS.TestExternalCommandsNS
{
    /// <summary>
    /// Manual transaction mode: the command has to open its own transactions for any change to the
    /// model.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class CoordinateTransformerTestExtCommand : IExternalCommand
    {
        public CoordinateTransformerTestExtCommand() 
        {
        }
    }
}
