using System.Collections.Generic;
using System.Linq;
using Converters;
using UltimateTopographyEditTool.Tests.Common;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Shows results in a modal window; Report blocks until it is closed.
/// </summary>
internal sealed class TestResultsPresenter : ITestReporter
{
    public TestResultsPresenter()
    {
    }

    public void Report(IEnumerable<TestResult> results)
    {
        // Results are materialised once so the view model does not re-enumerate the source.
        BlankWindow window = new BlankWindow
        {
            DataContext = new TestResultsViewModel(results.ToList())
        };

        window.ShowDialog();
    }
}
