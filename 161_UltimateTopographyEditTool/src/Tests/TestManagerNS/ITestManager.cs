/*
 * Public test entry point: Run takes the Revit UIApplication and returns nothing.
 */
using System.Windows;
using Autodesk.Revit.UI;

namespace UltimateTopographyEditTool.Tests.TestManagerNS
{
    public interface ITestManager
    {
        void Run(UIApplication uiApp);
    }
}
