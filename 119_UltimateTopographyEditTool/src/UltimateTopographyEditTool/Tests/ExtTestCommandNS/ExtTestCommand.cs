/*
 * Declares the unit-test external command as a partial class with an empty constructor. Manual
 * transaction mode makes its code open its own transactions.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Tests.Common;

namespace UltimateTopographyEditTool.Tests.ExtTestCommandNS
{
    /// <summary>
    /// 单元测试命令
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public partial class ExtTestCommand : IExternalCommand
    {
        public ExtTestCommand()
        {

        }
    }
}
