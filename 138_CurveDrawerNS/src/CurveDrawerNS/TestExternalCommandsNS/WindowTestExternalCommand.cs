using CurveDrawerNS.Extensions.RevitStyled;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using CurveDrawerNS.Extensions.SystemNumerics;


namespace CurveDrawerNS.TestExternalCommandsNS
{
    /// <summary>
    /// A test command; manual mode means any change to the document must be made in an explicit
    /// transaction.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class WindowTestExternalCommand : IExternalCommand
    {
        

        public WindowTestExternalCommand()
        {
        }
    }
}
