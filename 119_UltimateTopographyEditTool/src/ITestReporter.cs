/// <summary>
/// Reports a sequence of test results.
/// </summary>
internal interface ITestReporter
{
    void Report(System.Collections.Generic.IEnumerable<UltimateTopographyEditTool.Tests.Common.TestResult> results);
}
