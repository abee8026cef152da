namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Reports a sequence of test results.
/// </summary>
internal interface ITestReporter
{
    void Report(System.Collections.Generic.IEnumerable<UltimateTopographyEditTool.Tests.Common.TestResult> results);
}
