/*
 * Abstract test with a name, a preparation step, a run that returns a TestResult, and disposal;
 * the constructor ignores its arguments.
 */
using Autodesk.Revit.DB.Visual;
using Autodesk.Revit.UI;
using System;

namespace UltimateTopographyEditTool.Tests.Common
{
    public abstract class EnvTest : IDisposable
    {
        public EnvTest(UIApplication uiApp, int testCase)
        {
        }

        public abstract TestResult Run();

        public abstract void Prepare();

        public abstract void Dispose();

        public abstract string Name
        { get; }
    }
}
