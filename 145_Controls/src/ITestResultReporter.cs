using System.Collections.Generic;
using UltimateTopographyEditTool.Tests.Common;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Takes a lazy sequence of test results.
/// </summary>
internal interface ITestResultReporter
{
    void ReportResults(IEnumerable<TestResult> results);
}
