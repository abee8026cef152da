using UltimateTopographyEditTool.Tests.Common;

/// <summary>
/// Takes a lazy sequence of test results.
/// </summary>
internal interface ITestResultReporter
{
    void ReportResults(IEnumerable<TestResult> results);
}
